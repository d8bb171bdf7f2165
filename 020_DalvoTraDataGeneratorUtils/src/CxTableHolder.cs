/*
 * Moves table contents through XML text. Load runs a query into a DataSet and returns either the
 * schema and rows as separate strings or one string with the schema inline. Unload reverses the
 * two-string form: it rebuilds the DataSet, makes the target table match the schema, empties it
 * and inserts every row.
 */
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Text;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Utils
{
	/// <summary>
	/// Copies tables.
	/// </summary>
	public class CxTableHolder
	{
		/// <summary>
		/// Loads the specified table.
		/// </summary>
		public static void Load( string connectionString, string sql, out string schema, out string data )
		{
			DataSet ds = new DataSet();
			using ( OleDbDataAdapter da = new OleDbDataAdapter( sql, connectionString ) )
			{
				da.Fill( ds );
			}

			schema = ds.GetXmlSchema();
			data = ds.GetXml();
		} // Load

		/// <summary>
		/// Loads the specified table.
		/// </summary>
		public static void Load( string connectionString, string sql, out string data )
		{
			DataSet ds = new DataSet();
			using ( OleDbDataAdapter da = new OleDbDataAdapter( sql, connectionString ) )
			{
				da.Fill( ds );
			}

			StringBuilder sb = new StringBuilder();
			// WriteSchema puts the schema inline ahead of the rows, so the single string can be
			// read back on its own.
			ds.WriteXml( new StringWriter( sb ), XmlWriteMode.WriteSchema );
			data = sb.ToString();
		} // Load

        /// <summary>
        /// Unloads the specified table.
        /// </summary>
        public static void Unload( string connectionString, string tableName, string schema, string data )
        {
            DataSet ds = new DataSet();
            ds.ReadXmlSchema( new StringReader( schema ) );
            if ( !CxUtils.IsEmpty( data ) )
            {
                // With empty data only the schema is read, so the table is still checked and
                // emptied but nothing is inserted.
                ds.ReadXml( new StringReader( data ) );
            }

			using ( OleDbConnection con = new OleDbConnection( connectionString ) )
			{
				con.Open();
                CxDGUtils.EnsureTableValidity( con, tableName, ds );
                CxDGUtils.TruncateTable( connectionString, tableName );
   		        // TruncateTable and this adapter each open their own connection from the string,
   		        // so con serves only the schema check.
   		        using ( OleDbDataAdapter insertdata = new OleDbDataAdapter( "select * from [" + CxDGUtils.EscapeIdentifier( tableName ) + "]", connectionString ) )
		        {
			        using ( OleDbCommandBuilder cb = new OleDbCommandBuilder( insertdata ) )
			        {
				        cb.QuotePrefix = "[";
				        cb.QuoteSuffix = "]";
				        insertdata.InsertCommand = cb.GetInsertCommand();
				        insertdata.Update( ds );
			        }
		        }
				con.Close();
			}
		} // Unload 
	} // CxTableHolder
} // namespace
