namespace DalvoTra.NativeUtils
{
	/// <summary>
	/// A named measuring point of the given detail level.
	/// </summary>
	public class TProfiler
	{
		private string m_Name;
		private int m_Level;

		public TProfiler(string name, int level)
		{
			m_Name = name;
			m_Level = level;
		}
	}
}
