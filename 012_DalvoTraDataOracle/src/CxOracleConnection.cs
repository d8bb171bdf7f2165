/*
 * Adapts the generic .NET data layer to Oracle through System.Data.OracleClient. The
 * three-argument constructor parses a connection description and rebuilds an OracleClient
 * connection string, which CreateConnection and Clone reuse. Statements built by
 * CxOracleStorageInserter and CxOracleStorageUpdater use positional placeholders ":0", ":1" and so
 * on. SetParameterValues fills the matching parameters one record at a time, asking
 * SetParameterType for an explicit OracleType before it falls back to the server's DbType mapping.
 * CreateParameters builds named parameters from CxParam values and turns GUID strings into RAW
 * bytes in textual order.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.OracleClient;
using DalvoTra.Data;
using DalvoTra.Data.NetProvider;
using DalvoTra.Data.DbSchemaDescription;
using DalvoTra.Data.Servers;
using DalvoTra.Utils;
using System.Data.Common;

namespace DalvoTra.Data.Oracle
{
	/// <summary>
	/// Oracle implementation of CxAbstractConnection
	/// </summary>
	public class CxOracleConnection : CxAbstractNetConnection
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="messager">IxMessager</param>
		/// <param name="server">Server's name. Not used in OleDb connection. </param>
		public CxOracleConnection(IxMessager messager, string server):base(messager, server){}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="messager">IxMessager</param>
		/// <param name="server">Type of the server</param>
		/// <param name="oleDbConnectionString">OleDb Connection string.</param>
		public  CxOracleConnection(IxMessager messager, string server, 
                                string oleDbConnectionString):base(messager, server, oleDbConnectionString)	
		{
			// Only the keys below are written into the new string, in a fixed order; the catalog
			// is kept in a field but not written. For data source ORCL and user scott, with no
			// password or security flag, the result is "Data Source=ORCL;User
			// ID=scott;Pooling=false;".
			CxDbConnectionDescription dbDesc = new CxDbConnectionDescription(oleDbConnectionString);
			m_Provider = null;
			m_InitialCatalog = dbDesc.Catalog;
            m_DataSource = dbDesc.DataSource;
			m_User = dbDesc.User;
			m_Password = dbDesc.Password;
			
			m_ConnectionString = "";

            if (!CxUtils.IsEmpty(dbDesc.PersistSecurityInfo))
		        m_ConnectionString += "Persist Security Info=" + dbDesc.PersistSecurityInfo + ";";			
			if (!CxUtils.IsEmpty(m_DataSource)) 
			{
                // Quoted values are normalized so that any number of enclosing double quotes
                // becomes exactly one pair.
                m_DataSource = this.RemoveMultiQuote(m_DataSource);
				m_ConnectionString += "Data Source=" + m_DataSource + ";";
			}
			if (!CxUtils.IsEmpty(m_User)) 
			{
                m_User = this.RemoveMultiQuote(m_User);
				m_ConnectionString += "User ID=" + m_User + ";";
			}
			
			if (!CxUtils.IsEmpty(m_Password))
			{
                m_Password = this.RemoveMultiQuote(m_Password);
                m_ConnectionString += "Password=" + m_Password + ";";
			}
            // This is appended in every case, so every connection built here opens without
            // pooling.
            m_ConnectionString += "Pooling=false;";
		}

		#region Implementation

		/// <summary>
		///  Creats new instance of CxOracleStorageInserter
		/// </summary>
		/// <param name="storageName">Table name</param>
		/// <param name="columns">ICollection of columns to be inserted.</param>
		/// <returns>CxOracleStorageInserter instance</returns>
		protected override CxAbstractNetStorageInserter CreateInserter(
																	string storageName, 
                        ICollection columns)
		{
			CxOracleStorageInserter inserter = new CxOracleStorageInserter(this, 
					storageName, columns);
			return inserter;
		}
		/// <summary>
		///  Creats new instance of CxOracleStorageUpdater
		/// </summary>
		/// <param name="storageName">Table name</param>
		/// <param name="modifiedColumns">ICollection of columns to be updated.</param>
		/// <param name="pkColumns">Primary key columns</param>
		/// <returns>CxOracleStorageUpdater</returns>
		protected override CxAbstractNetStorageUpdater CreateUpdater(string storageName, 
		       ICollection modifiedColumns, ICollection pkColumns)
		{
			CxOracleStorageUpdater updater = new CxOracleStorageUpdater(this, storageName, 
			                                            modifiedColumns, pkColumns);
			return updater;
		}

		/// <summary>
		/// Returns clone of itself.</summary>
		/// <returns>CxAbstractConnection</returns>
		public override CxAbstractConnection Clone()
		{
			// The clone goes through the parsing constructor again, using this connection's server
			// type and ConnectionString.
			return new CxOracleConnection(this.Messager, this.ServerType, this.ConnectionString); 
		}

		/// <summary>
		///  Opens OracleConnection with specified connection string.
		/// </summary>
		/// <returns>OracleConnection</returns>
		protected override IDbConnection CreateConnection()
		{
			return new OracleConnection(this.ConnectionString);
		}

		/// <summary>
		/// Adjusts Command's Parameters values to values in currentRecord array
		/// </summary>
		/// <param name="command">OracleCommand</param>
		/// <param name="currentRecord">Current record</param>
		/// <param name="affectedColumns">Affected columns</param>
		public void SetParameterValues(IDbCommand command, Object[] currentRecord, CxColumn[] affectedColumns)
		{
			// An empty collection means the command is being used for the first time, so
			// parameters are created once and named ":0", ":1" and so on in record order, to match
			// the placeholders in the built statements. Later calls only replace values by
			// position, so the record and affectedColumns must keep the same order and length from
			// call to call.
			if (command.Parameters.Count == 0)
			{
				command.Parameters.Clear();
				for(int i = 0; i < currentRecord.Length; i++)
				{
					CxColumn column = affectedColumns[i];

					IDbDataParameter parameter = command.CreateParameter();
					OracleParameter oracleParameter = (OracleParameter)parameter;
					// A false result means no Oracle-specific type applies, so the DbType from the
					// server mapping is used instead.
					if (!SetParameterType(oracleParameter, column))
                        parameter.DbType = this.Server.ToDbType(column);
					parameter.Direction = ParameterDirection.Input;
					parameter.ParameterName = ":"+i;
                    parameter.Value = this.Server.ToCSharpType(currentRecord[i], column);
					//Hack for empty strings
					if (parameter.Value is DBNull)
						parameter.Size = 1;
					else
						parameter.Size = 0;					
					command.Parameters.Add(parameter);
				}
			}
			else
			{
				int num = 0;
				foreach(IDbDataParameter parameter in command.Parameters)
				{
                    parameter.Value = this.Server.ToCSharpType(currentRecord[num], affectedColumns[num]);
					//Hack for empty strings
					if (parameter.Value is DBNull)
						parameter.Size = 1;
					else
						parameter.Size = 0;
					num++;
				}
			}
		}
        /// <summary>
        /// Strips every enclosing pair of double quotes and, if at least one pair was removed,
        /// wraps the result in a single pair. "\"\"scott\"\"" goes through the loop twice and comes
        /// back as "\"scott\"". "scott" and a lone quote are returned unchanged, because the loop
        /// needs a length above one and quotes at both ends.
        /// </summary>
        protected string RemoveMultiQuote(string str)
        {


            int i = 0;
            while (str.Length > 1 && str[0] == '\"' && str[str.Length - 1] == '\"')
            {
                str = str.Substring(1, str.Length - 2);
                i++; 
            }
            if (i > 0)
                return "\"" + str + "\"";

            return str;
        }
		/// <summary>
		/// Picks an OracleType from the native type name, compared case-insensitively, and returns
		/// true only when it sets one. The order of the tests matters. BFILE, ROWID and UROWID
		/// match only Blob fields, while LONG and the two interval names match any logical type. A
		/// Character field maps to VarChar for CHAR, VARCHAR, VARCHAR2 and CLOB, and to NVarChar
		/// for any other native name.
		/// </summary>
		public static bool SetParameterType(OracleParameter oraParam, IxField field)
		{
			if (field.LogicalDataType == NxLogicalDataType.Blob && field.BaseNativeDataType.ToUpper() == "BFILE")
			{
				oraParam.OracleType = OracleType.BFile;
			}
			else if (field.BaseNativeDataType.ToUpper() == "LONG")
			{
				oraParam.OracleType = OracleType.LongVarChar;
			}
			else if (field.BaseNativeDataType.ToUpper() == "INTERVAL YEAR")
			{
				oraParam.OracleType = OracleType.IntervalYearToMonth;
			}
			else if (field.BaseNativeDataType.ToUpper() == "INTERVAL DAY")
			{
				oraParam.OracleType = OracleType.IntervalDayToSecond;
			}
			else if (field.LogicalDataType == NxLogicalDataType.Character)
			{
				if(field.BaseNativeDataType.ToUpper() == "CHAR" 
					|| field.BaseNativeDataType.ToUpper() == "VARCHAR"
					|| field.BaseNativeDataType.ToUpper() == "VARCHAR2" 
					|| field.BaseNativeDataType.ToUpper() == "CLOB")
					oraParam.OracleType = OracleType.VarChar;
				else 
					oraParam.OracleType = OracleType.NVarChar;
			}
			else if(field.LogicalDataType == NxLogicalDataType.Blob
				&& (field.BaseNativeDataType.ToUpper() == "ROWID" || field.BaseNativeDataType.ToUpper() == "UROWID"))
			{
				oraParam.OracleType = OracleType.RowId;
			}
			else
				return false;
			return true;
		}


		/// <summary>
		///  Creates CxOracleServer instance
		/// </summary>
		/// <returns>Server</returns>
		protected override IxServer GetServer()
		{
			// These are the two server type names listed in CxOracleAssemblyInfo; any other value
			// yields null.
			if (m_ServerType == "ORACLE8")
				return new CxOracleServer(this);
			if (m_ServerType == "ORACLE9")
				return new CxOracle9Server(this);
			return null;
		}
		#endregion

		/// <summary>
		/// With UsePref, the name gets a leading colon unless it already starts with one, so "id"
		/// and ":id" both become ":id". Without UsePref, the name is used as given.
		/// </summary>
		protected override DbParameter CreateParameters(CxParam prm, bool UsePref)
		{
			OracleParameter oraParm = new OracleParameter();
			if (UsePref)
			{
				if (prm.ParamName.IndexOf(":") == 0)
					oraParm.ParameterName = prm.ParamName;
				else
					oraParm.ParameterName = ":" + prm.ParamName;
			}
			else
				oraParm.ParameterName = prm.ParamName;

			// Any DbType not listed falls to VarChar and is sent as text.
			switch (prm.ParamType)
			{
				case DbType.String:
					oraParm.OracleType = OracleType.VarChar;
					// For string-like types a null value is left unassigned here; after the switch
					// any null becomes DBNull.
					if (prm.Value != null)
						oraParm.Value = prm.Value.ToString();
					break;

				case DbType.DateTime:
					oraParm.OracleType = OracleType.DateTime;
					oraParm.Value = prm.Value;
					break;

				case DbType.Guid:
					oraParm.OracleType = OracleType.Raw;
					if (prm.Value != null)
						oraParm.Value = GetValidGuidByte(prm.Value.ToString());
					break;
				
				case DbType.StringFixedLength:
					oraParm.OracleType = OracleType.Char;
					if (prm.Value != null)
						oraParm.Value = prm.Value.ToString();
					break;

				case DbType.Decimal:
					oraParm.OracleType = OracleType.Number;
					oraParm.Value = prm.Value;
					break;
				case DbType.Binary:
					oraParm.OracleType = OracleType.Blob;
					oraParm.Value = prm.Value;
					break;
				default:
					oraParm.OracleType = OracleType.VarChar;
					if (prm.Value != null)
						oraParm.Value = prm.Value.ToString();
					break;

			}
			// This turns two kinds of null into DBNull: the string-like cases that skipped a null
			// value, and a null DateTime, Decimal or Binary value that was assigned directly.
			if (oraParm.Value == null)
				oraParm.Value = DBNull.Value;
			// Size is set only for positive values; otherwise the provider's default stays.
			if (prm.Size > 0)
				oraParm.Size = prm.Size;
			oraParm.Direction = prm.Direction;
			return oraParm;
		}
		/// <summary>
		/// Guid.ToByteArray stores the first three groups little-endian, and the swaps put those
		/// bytes back in text order. "00010203-0405-0607-0809-0a0b0c0d0e0f" gives 03 02 01 00 05 04
		/// 07 06 08 ... before the swaps and 00 01 02 ... 0f after. A string that is not a valid
		/// GUID makes the Guid constructor throw.
		/// </summary>
		private Byte[] GetValidGuidByte(string id)
		{
			Guid tmpGuid = new Guid(id.ToLower());
			byte[] idBytes = tmpGuid.ToByteArray();
			ChangeByteLoc(idBytes, 0, 3);
			ChangeByteLoc(idBytes, 1, 2);
			ChangeByteLoc(idBytes, 4, 5);
			ChangeByteLoc(idBytes, 6, 7);
			return idBytes;
		}

		private void ChangeByteLoc(Byte[] bb, int firstpos, int secondpos)
		{
			Byte tmp =  bb[firstpos];
			bb[firstpos] = bb[secondpos];
			bb[secondpos] = tmp;

		}
		/// <summary>
		/// The command must be an OracleCommand, or the cast throws InvalidCastException.
		/// </summary>
		public override System.Data.Common.DbDataAdapter  CreateDataAdapter(IDbCommand  cmd)
		{
			return new OracleDataAdapter((OracleCommand)cmd);
		}


    }
}
