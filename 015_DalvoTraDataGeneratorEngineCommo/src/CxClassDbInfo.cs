/*
 * Holds the database mapping for one class: the table name, a map from property names to column
 * names, the subset of that map that forms the primary key, and a storage object passed to the
 * connection unchanged. The three column arrays are resolved lazily from the connection's schema
 * in one pass and then cached, so whichever getter runs first fills all three.
 */
using System;
using System.Collections;
using DalvoTra.Data;
using DalvoTra.Data.DbSchemaDescription;

namespace DalvoTra.DataGenerator.Engine.Common
{

    public class CxClassDbInfo
	{
		private String m_TableName = "";
		public String TableName
		{
			get
			{
				return m_TableName;
			}
		}

		/// <summary>
		/// Keys are property or field names and values are column names. The key order of this
		/// Hashtable is the order used for the column arrays.
		/// </summary>
		private Hashtable m_PropertyColMap = null;
		public Hashtable PropertyColMap
		{
			get
			{
				return m_PropertyColMap;
			}
		}

		private Hashtable m_PkPropertyColMap = null;
		public Hashtable PkPropertyColMap
		{
			get
			{
				return m_PkPropertyColMap;
			}
		}

		private CxColumn[] m_PropertyColumns = null;
		private CxColumn[] m_PkPropertyColumns = null;
		private CxColumn[] m_PropertyUpdateColumns = null;

		private Object m_StorageInfo = null;
		public Object StorageInfo
		{
			get
			{
				return m_StorageInfo;
			}
		}
		/// <summary>
		/// Starts with two empty maps, which can be filled through PropertyColMap and
		/// PkPropertyColMap.
		/// </summary>
		public CxClassDbInfo(String tableName)
			: this(tableName, new Hashtable(), new Hashtable())
		{
		}

		public CxClassDbInfo(String tableName, Hashtable propertyColMap, Hashtable pkPropertyColMap)
			: this(tableName, propertyColMap, pkPropertyColMap, null)
		{
		}

		public CxClassDbInfo(String tableName, Hashtable propertyColMap, Hashtable pkPropertyColMap, 
								Object storageInfo)
		{
			m_TableName = tableName;
			m_PropertyColMap = propertyColMap;
			m_PkPropertyColMap = pkPropertyColMap;
			m_StorageInfo = storageInfo;
		}

		public CxColumn[] GetPropertyColumns(CxAbstractConnection connection)
		{
			if (m_PropertyColumns != null)
				return m_PropertyColumns;
			GetStorageColumns(connection);
			return m_PropertyColumns;
		}

		public CxColumn[] GetPkPropertyColumns(CxAbstractConnection connection)
		{
			if (m_PkPropertyColumns != null)
				return m_PkPropertyColumns;
			GetStorageColumns(connection);
			return m_PkPropertyColumns;
		}

		public CxColumn[] GetPropertyUpdateColumns(CxAbstractConnection connection)
		{
			if (m_PropertyUpdateColumns != null)
				return m_PropertyUpdateColumns;
			GetStorageColumns(connection);
			return m_PropertyUpdateColumns;
		}

		private void GetStorageColumns(CxAbstractConnection connection)
		{
			// Columns are matched by name ignoring case via ToUpper, e.g. a map value 'CustId'
			// matches schema column 'CUSTID'. A mapped name with no schema column is left out of
			// every array.
			CxColumn[] storageCoumns = connection.GetSchema(TableName, StorageInfo);
			ArrayList propCols = new ArrayList();
			ArrayList pkPropCols = new ArrayList();
			ArrayList updCols = new ArrayList();
			foreach (String propName in m_PropertyColMap.Keys)
			{
				String colName = (String)m_PropertyColMap[propName];
				for (int i = 0; i != storageCoumns.Length; i++)
				{
					if (storageCoumns[i].Name.ToUpper() == colName.ToUpper())
					{
						propCols.Add(storageCoumns[i]);
						// Update columns exclude key properties, which the updater receives
						// separately.
						if (!m_PkPropertyColMap.ContainsKey(propName))
							updCols.Add(storageCoumns[i]);
						break;
					}
				}
			}
			foreach (String propName in m_PkPropertyColMap.Keys)
			{
				String colName = (String)m_PkPropertyColMap[propName];
				for (int i = 0; i != storageCoumns.Length; i++)
				{
					// This loop does not stop at the first match, so every schema column matching
					// the name is added.
					if (storageCoumns[i].Name.ToUpper() == colName.ToUpper())
					{
						pkPropCols.Add(storageCoumns[i]);
					}
				}
			}	
			m_PropertyColumns = (CxColumn[])propCols.ToArray(typeof(CxColumn));
			m_PkPropertyColumns = (CxColumn[])pkPropCols.ToArray(typeof(CxColumn));
			m_PropertyUpdateColumns = (CxColumn[])updCols.ToArray(typeof(CxColumn));
		}		

	}
}
