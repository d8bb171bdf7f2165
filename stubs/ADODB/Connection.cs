// Stand-in for the ADO COM library (ADODB): a connection that only carries its connection string.
using System;
using System.Data.Common;

namespace ADODB
{
	/// <summary>
	/// An ADO connection as the data-link dialog edits it: the connection string and the
	/// provider named in it. It is never opened.
	/// </summary>
	public class Connection
	{
		private string m_ConnectionString = "";

		public string ConnectionString
		{
			get { return m_ConnectionString; }
			set { m_ConnectionString = value == null ? "" : value; }
		}

		/// <summary>
		/// The Provider part of the connection string, empty when it has none.
		/// </summary>
		public string Provider
		{
			get
			{
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
				builder.ConnectionString = m_ConnectionString;
				object provider;
				return builder.TryGetValue("Provider", out provider) ? provider.ToString() : "";
			}
		}
	}
}
