/*
 * An ExPlannedException that carries a title, returned through GetTitle, and optional details
 * text. The details stay an empty string when the two-argument constructor is used.
 */
namespace DalvoTra.WinGuiConsole
{
	public class ExInfoException : ExPlannedException
	{
		protected string m_Title = "";
		protected string m_Details = "";
	

		public ExInfoException(string message, string title) : base(message) 
		{
			m_Title = title;
		}

		public ExInfoException(string message, string title, string details) : base(message) 
		{
			m_Title = title;
			m_Details = details;
		}

		protected override string GetTitle()
		{
			return m_Title;
		}

		public string Details
		{
			get
			{
				return m_Details;
			}
		}
	}
}
