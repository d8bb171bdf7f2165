/*
 * Db2 connection over OleDb that copies itself with the same messager and connection string and
 * hands inserts and updates to Db2-specific inserter and updater classes. Two static helpers build
 * SQL text: one fills numbered {n} placeholders of a template, the other turns a column value into
 * a literal chosen by the column's logical type.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using DalvoTra.Data.NetProvider;

namespace DalvoTra.Data.OleDb.Db2
{
	/// <summary>
	/// Summary description for CxOleDbDb2Connection.
	/// </summary>
	public class CxOleDbDb2Connection : CxOleDbConnection
	{
		#region constructor

		public CxOleDbDb2Connection(IxMessager messager) : base(messager)
		{
		}

		public CxOleDbDb2Connection(IxMessager messager, string connectionString) : base(messager,connectionString)
		{
		}

		#endregion

		#region Methods

		public override CxAbstractConnection Clone()
		{
			return new CxOleDbDb2Connection(Messager, ConnectionString);
		}

		protected override CxAbstractNetStorageInserter CreateInserter(string storageName, ICollection columns)
		{
			CxOleDbDb2StorageInserter inserter = new CxOleDbDb2StorageInserter(this, storageName, columns);
			return inserter;
		}
		
		protected override CxAbstractNetStorageUpdater CreateUpdater(string storageName, ICollection modifiedColumns, ICollection pkColumns)
		{
			CxOleDbDb2StorageUpdater updater = new CxOleDbDb2StorageUpdater(this, storageName, modifiedColumns, pkColumns);
			return updater;
		}

		/// <summary>
		/// Puts values[n] in place of each {n} of the template in one pass, so a placeholder inside
		/// a value already put in is left as it is.
		/// </summary>
		public static string FillPlaceholders(string template, string[] values)
		{
			// The delegate runs once per {n} match, so text taken from values is never searched
			// again: template "a={0},b={1}" with values "x{1}" and "y" gives "a=x{1},b=y". An
			// index past the array's end, as {5} with two values, stays as written.
			return Regex.Replace(template, @"\{(\d+)\}", delegate(Match m)
			{
				int n;
				return int.TryParse(m.Groups[1].Value, out n) && n < values.Length ? values[n] : m.Value;
			});
		}

		public static string ValueToStr(CxColumn column, object val, IxMessager messager)
		{
			// Both null and DBNull become the unquoted SQL keyword null before any type check.
			if ((val == null)||(val == DBNull.Value))
			{
				return "null";
			}
			
			string tempV;
			if (column.LogicalDataType == NxLogicalDataType.Binary)
			{
				// Binary values have no literal form here, so the built WRITER_037 error, naming
				// the column, is thrown.
				throw(messager.BuildErrorMessage("WRITER_037", "FIELD_NAME", column.Name));
			}
			
			if (column.LogicalDataType == NxLogicalDataType.Boolean)
			{
				if (val is bool)
				{
					if (((bool) val) == false)
					{
						return  "0";
					}
					else
					{
						return  "1";
					}
				}
				
				// Non-bool values are compared as upper-case text, so "true", "True" and "1" give
				// 1 and anything else, such as "yes", gives 0.
				tempV = val.ToString().ToUpper();
				if ((tempV == "TRUE") || (tempV == "1"))
				{
					return  "1";
				}
				else
				{
					return  "0";
				}
			}
			
			if (column.LogicalDataType == NxLogicalDataType.DateTime)
			{
				if (val is DateTime)
				{
					DateTime valueD = (DateTime) val;
					// Writes date, then hour.minute.second, then three-digit milliseconds, so 5 ms
					// ends as .005.
					return  "'" + valueD.ToString("yyyy-MM-dd-HH.mm.ss") + "."+valueD.Millisecond.ToString("000")+"'";
				}
				else
				{
					return  "'" + val.ToString().Replace("'","''") +"'";
				}   					
			}
			
			if (column.LogicalDataType == NxLogicalDataType.Decimal)
			{
				tempV = val.ToString();
				// A comma decimal separator becomes a dot, so the text 3,5 is written as 3.5.
				tempV =tempV.Replace(",",".");
				return  tempV;
			}
	
			if (column.LogicalDataType == NxLogicalDataType.String)
			{
				return  "'" + val.ToString().Replace("'","''") +"'";
			}
			
			if (column.LogicalDataType == NxLogicalDataType.Integer)
			{
				return val.ToString();
			}

			// Any other logical type is written as a quoted string with single quotes doubled.
			return  "'" + val.ToString().Replace("'","''") + "'";
		}    

		#endregion

	}
}
