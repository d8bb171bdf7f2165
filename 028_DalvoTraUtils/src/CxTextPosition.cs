namespace DalvoTra.Utils
{
	/// <summary>
	/// Start and end positions of a piece of text.
	/// </summary>
	public class CxTextPosition
	{
		protected int m_Start;
		protected int m_End;

		public CxTextPosition(int start, int end)
		{
			m_Start = start;
			m_End = end;
		}

		public int Start
		{
			get { return m_Start; }
		}

		public int End
		{
			get { return m_End; }
		}
	}
}
