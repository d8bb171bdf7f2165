namespace DalvoTra.DataGenerator.Entity
{
	/// <summary>
	/// Container which contains one entire SQL query with information,
	/// where the query started.
	/// </summary>
	public class CxSQLQuery
	{
		private string m_Query;
		private int m_Line;
		private int m_LinePos;

		
		/// <summary>
		/// SQL query.
		/// </summary>
		public string Query
		{
			get
			{
				return m_Query;
			}
		}

		
		/// <summary>
		/// Line where the query starts.
		/// </summary>
		public int Line
		{
			get
			{
				return m_Line;
			}
		}

		
		/// <summary>
		/// Column where the query starts.
		/// </summary>
		public int LinePos
		{
			get
			{
				return m_LinePos;
			}
		}

		
		/// <summary>
		/// Line and column are stored as given; whether they count from 0 or 1 is set by the
		/// caller.
		/// </summary>
		public CxSQLQuery(string query, int line, int linePos)
		{
			m_Query = query;
			m_Line = line;
			m_LinePos = linePos;
		}
	}
}
