using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using System.Reflection;
using System.Resources;
using System.Xml;

using DalvoTra.Utils;

namespace DalvoTra.Data {
	/// <summary>
	/// This class is the set of miscelaneous utility methods 
	/// </summary>
	public class CxDataUtils{
		///<summary>The maximum time in seconds that reader can execute. Equal 30 seconds by default</summary>
		public const int DEFAULT_TIME_OUT=30;
		///<summary>The name of the type maps file</summary>
		protected const string TYPE_MAP_FILE="TypeMap.xml";
		/// <summary>
		/// The constructor of the class. Hiden because the class acts like static.
		/// </summary>
		private CxDataUtils() {}
		/// <summary>
		/// Method loads type mapping that defines how to map native/foreign types to and from LogicalDataTypes
		/// </summary>
		/// <returns></returns>
		protected static XmlDocument LoadTypeMap() {
			return CxXmlUtils.LoadXmlFromResource(typeof(CxDataUtils).Assembly,TYPE_MAP_FILE);
		}
		/// <summary>
		/// This method return NxLogicalDataType according to the name of the type.
		/// </summary>
		/// <remarks>Notes:After evaluating length is cut</remarks>
		/// <param name="logicalTypeName"></param>
		/// <returns></returns>
		public static NxLogicalDataType GetLogicalTypeByName(string logicalTypeName) {
			NxLogicalDataType retVal=NxLogicalDataType.Unknown;
			// A name's position in m_LogicalDataTypeNames is its enum value, so the array order
			// must match NxLogicalDataType.
			if(Array.IndexOf(m_LogicalDataTypeNames,logicalTypeName)>=0){
				retVal=(NxLogicalDataType)Array.IndexOf(m_LogicalDataTypeNames,logicalTypeName);
			}
			return retVal;
		}
		/// <summary>
		/// This method return CxLogicalDataType according to the name of the type.
		/// </summary>
		/// <param name="logicalType"></param>
		/// <returns></returns>
		public static string GetLogicalTypeName(NxLogicalDataType logicalType) {
			// An enum value outside the array range throws IndexOutOfRangeException.
			return m_LogicalDataTypeNames[(int)logicalType];
		}
		/// <summary>
		/// Returns NxLogicalDataType value by specified connection type
		/// and base native type name (type name without params, e.g. varchar, not varchar(20))
		/// </summary>
		/// <param name="connectionType">Connection type: DBF, MsSQL, MySQL, Oracle, CSV, FIX.</param>
		/// <param name="baseNativeType"> base native type name (type name without params, e.g. varchar, not varchar(20))</param>
		/// <returns>NxLogicalDataType - logical type</returns>
		public static NxLogicalDataType GetLogicalType(NxConnectionType connectionType,string baseNativeType) {
			NxLogicalDataType retVal=NxLogicalDataType.Unknown;
			if(baseNativeType!=null) {
				// The connection-specific map is searched first, then Common. The native name is
				// lower-cased, so the NativeType attributes in the map must be lower case.
				XmlNode mapNode=TypeMap.DocumentElement.SelectSingleNode("Databases/"+connectionType.ToString()+"/Map[@NativeType=\""+baseNativeType.ToLower()+"\"]");
				if(mapNode==null)
					mapNode=TypeMap.DocumentElement.SelectSingleNode("Databases/Common/Map[@NativeType=\""+baseNativeType.ToLower()+"\"]");
				if(mapNode!=null) {
					XmlNode logicalTypeAttr=mapNode.Attributes["LogicalType"];
					if(logicalTypeAttr!=null)
						retVal=(NxLogicalDataType) Enum.Parse(typeof(NxLogicalDataType),logicalTypeAttr.Value);
				}
			}
			return retVal;
		}
		/// <summary>
		/// This method convert native/foreign type into logical  
		/// </summary>
		/// <param name="nativeType">Native type</param>
		/// <returns>Logical type</returns>
		public static NxLogicalDataType GetLogicalType(string nativeType) {
			NxLogicalDataType retVal=NxLogicalDataType.Unknown;
			if(nativeType!=null) {
				//cut parameters from the type name 
				string typeName=nativeType;
				if(typeName.IndexOf("(")>=0) {
					// Parameters are cut off, e.g. "varchar(20)" becomes "varchar".
					typeName=typeName.Substring(0,typeName.IndexOf("(")).Trim();
				}
				XmlNode mapNode=TypeMap.DocumentElement.SelectSingleNode("Databases/Common/Map[@NativeType=\""+typeName.ToLower()+"\"]");
				if(mapNode==null)
					mapNode=TypeMap.DocumentElement.SelectSingleNode("//Map[@NativeType=\""+typeName.ToLower()+"\"]");
				if(mapNode!=null) {
					XmlNode logicalTypeAttr=mapNode.Attributes["LogicalType"];
					if(logicalTypeAttr!=null)
						retVal=(NxLogicalDataType) Enum.Parse(typeof(NxLogicalDataType),logicalTypeAttr.Value);
				}
			}
			return retVal;
		}
		/// <summary>
		/// Returns <c>true</c> if conversation is allowed and <c>false</c> otherwize
		/// </summary>
		/// <param name="sourceType">Source type</param>
		/// <param name="targetType">Destination type</param>
		/// <returns></returns>
		protected static bool GetIsConvertationAllowed(NxLogicalDataType sourceType,NxLogicalDataType targetType) {
			if(sourceType!=targetType) {
				// Only explicitly listed source/target pairs are allowed; identical types are
				// always allowed.
				XmlNode mapNode=TypeMap.DocumentElement.SelectSingleNode("LogicalMapping/LogicalMap[@SourceType=\""+sourceType+"\" and  @TargetType=\""+targetType+"\"]");
				return mapNode!=null;
			} else
				return true;
		}
		/// <summary>
		/// Returns <c>true</c> if conversation is allowed and <c>false</c> otherwize
		/// </summary>
		/// <param name="sourceField">Source field</param>
		/// <param name="targetField">Destination field</param>
		/// <returns></returns>
		public static bool GetIsConvertationAllowed(IxField sourceField,IxField targetField) {
			// A decimal with scale 0 holds whole numbers, so it may go into an integer even when
			// the map does not list that pair.
			if(sourceField.LogicalDataType==NxLogicalDataType.Decimal && sourceField.Scale==0 && targetField.LogicalDataType==NxLogicalDataType.Integer)
				return true;
			return GetIsConvertationAllowed(sourceField.LogicalDataType,targetField.LogicalDataType);
		}
		/// <summary>
		/// Property returns logical type mappings that are read in the file specified by
		/// <see cref="CxDataUtils.TYPE_MAP_FILE"/> value
		/// </summary>
		protected static XmlDocument TypeMap {
			get {
				// The map is loaded lazily and not under a lock, so concurrent first calls may
				// each load it.
				if(m_TypeMap==null)
					m_TypeMap=LoadTypeMap();
				return m_TypeMap;
			}
		}
		/// <summary>
		/// Gets the data table based on IxReadable object, fetching all data from this IxReadable object
		/// </summary>
		/// <param name="dataObject">Object to fetch data from</param>
		/// <param name="columnList">List of columns to fetch from the source</param>
		/// <param name="topRecord">Specifies the maximum number of rows to fetch from the datasource</param>
		/// <returns>collected And initialized system.Data.DataTable</returns>
		public static DataTable GetDataTable(IxReadable dataObject,IList columnList,int topRecord) {
			return GetDataTable(dataObject,columnList,topRecord,false);
		}
		/// <summary>
		/// Gets the data table based on IxReadable object, fetching all data from this IxReadable object
		/// </summary>
		/// <param name="dataObject">Object to fetch data from</param>
		/// <param name="columnList">List of columns to fetch from the source</param>
		/// <param name="topRecord">Specifies the maximum number of rows to fetch from the datasource</param>
		/// <param name="checkColumns">If <c>true</c> checks for non-existing columns in the source schema</param>
		/// <returns>collected And initialized system.Data.DataTable</returns>
		public static DataTable GetDataTable(IxReadable dataObject,IList columnList,int topRecord,bool checkColumns) {
			if(dataObject==null)
				return null;
			ICollection columns;
			// A null list means all registered columns are fetched.
			if(columnList!=null)
				columns=columnList;
			else
				columns=dataObject.RegisteredColumns;
			if(checkColumns) {
				ICollection realColumns=dataObject.CurrentSchema;
				// Requested columns missing from the current schema are dropped, compared ignoring
				// case.
				columns=GetExistingColumnSubSet(columns,realColumns);
			}
			// With no columns to fetch, null is returned instead of an empty table.
			if(columns.Count==0)
				return null;
			IDataReader reader= dataObject.OpenReader(columns,DEFAULT_TIME_OUT);
			if(reader!=null) {
				DataTable retVal=CxDataUtils.GetDataTable(reader,topRecord);
				reader.Close();
				return retVal;
			} else 
				return null;
		}
		/// <summary>
		/// Gets the data table with all the rows of the reader
		/// </summary>
		/// <param name="reader">Reader to read data from</param>
		/// <returns></returns>
		public static DataTable GetDataTable(IDataReader reader) {
			return GetDataTable(reader,-1);
		}
		/// <summary>
		/// Gets the data table based on IxReadable object, fetching all data from this IxReadable object
		/// </summary>
		/// <param name="reader">Reader to read data from</param>
		/// <param name="topRecord">Specifies the maximum number of rows to fetch from the datasource</param>
		/// <returns></returns>
		public static DataTable GetDataTable(IDataReader reader,int topRecord) {
			DataTable retVal=new DataTable();
			DataTable schema=reader.GetSchemaTable();			
			foreach(DataRow theRow in schema.Rows) {
				// Duplicate column names in the reader schema are added only once, and values are
				// copied by column name, so the first column with that name supplies the value.
				if(!retVal.Columns.Contains(theRow["ColumnName"].ToString())) {
					DataColumn column=new DataColumn();
					column.ColumnName=theRow["ColumnName"].ToString();
					column.DataType=(System.Type) theRow["DataType"];
					column.AllowDBNull=(bool) theRow["AllowDBNull"];
					retVal.Columns.Add(column);
				}
			}
			AppendRows(retVal,reader,topRecord);
			return retVal;
		}
		/// <summary>
		/// This static method fetches the records form the data reader and stores them in the data table object
		/// </summary>
		/// <param name="dataTable">Data Table object to append data into</param>
		/// <param name="reader">Reder to fetch data from</param>	
		/// <param name="topRecord">Specifies the maximum number of rows to fetch from the datasource</param>
		public static void AppendRows(DataTable dataTable,IDataReader reader,int topRecord) {
			int[] ordinals=new int[dataTable.Columns.Count];
			for(int i=0;i != ordinals.Length; i++) {
				ordinals[i]=i;
				try {
					ordinals[i]=reader.GetOrdinal(dataTable.Columns[i].ColumnName);
				} catch (IndexOutOfRangeException) {
				} catch (InvalidOperationException) {
				}
			}
			// A topRecord of -1 means no limit; 0 reads no rows but still calls Read once.
			for(int j=0;reader.Read() && (j<topRecord || topRecord==-1);j++){
				DataRow tempRow=dataTable.NewRow();
				for( int i=0;i != dataTable.Columns.Count; i++) {
					try {
						object theValue=reader[ordinals[i]];
						// Null values from the reader are stored as DBNull.
						tempRow[i]= (theValue==null? Convert.DBNull : theValue);
					} catch (ArgumentOutOfRangeException) {
						tempRow[i] = Convert.DBNull;
					} catch (InvalidOperationException) {
						tempRow[i] = Convert.DBNull;
					}
				}
				dataTable.Rows.Add(tempRow);
			}
		} 
		/// <summary>
		/// Sorts incorrectly sorted by ADO.NET strings according to the C# sort rules
		/// </summary>
		/// <param name="table">A table to sort</param>
		/// <param name="columns">Columns to use in sort</param>
		public static void SortDataTable(DataTable table, DataColumn[] columns) {
			int[] indexes = new int[columns.Length];
			for(int i=0; i != columns.Length; i++) {
				indexes[i] = table.Columns.IndexOf(columns[i]);
			}
			
			// This is an O(n²) exchange sort that swaps row values, so the DataRow objects stay
			// where they are.
			for(int i=0; i<table.Rows.Count-1; i++) {
				DataRow row = table.Rows[i];
				for(int j=i+1; j<table.Rows.Count; j++) {
					DataRow nextRow = table.Rows[j];
					int compRes = -1;
					for(int k=0; k != indexes.Length; k++) {
						int indx = indexes[k];
						object rowObj = row[indx];
						object nextRowObj = nextRow[indx];
						// This is a reference comparison: equal boxed values pass on to CompareTo,
						// while identical references (for example two DBNull values) are skipped
						// as equal.
						if(rowObj != nextRowObj) {
							if(rowObj == DBNull.Value)
								compRes = -1;
							else if(nextRowObj == DBNull.Value)
								compRes = 1;
							else {
								compRes = ((IComparable)row[indx]).CompareTo(nextRow[indx]);
							}
							if(compRes != 0)
								break;
						}
					}
					if(compRes > 0) {
						Object[] temp = row.ItemArray;
						row.ItemArray = nextRow.ItemArray;
						nextRow.ItemArray = temp;
					}
				}
			}
		}
		/// <summary>
		///  Method write data set in the xml string
		/// </summary>
		/// <param name="dataSet">The data set that should be saved in xml</param>
		/// <returns>XML text with schema and data, or <c>null</c> if the data set is <c>null</c></returns>
		public static string WriteDataSetToXml(DataSet dataSet) {
			string retVal=null;
			if(dataSet!=null) {
				StringBuilder sBuilder=new StringBuilder();
				dataSet.WriteXml(new StringWriter(sBuilder),XmlWriteMode.WriteSchema);
				retVal=sBuilder.ToString();
			}
			return retVal;
		}		
		/// <summary>
		/// Method returns a part of list of columns that exists in the second list
		/// </summary>
		/// <param name="columns">First list</param>
		/// <param name="realColumns">Second list</param>
		/// <returns>The list of columns that appears in both lists</returns>
		private static ICollection GetExistingColumnSubSet(ICollection columns,ICollection realColumns) {
			ArrayList retVal=new ArrayList();
			if(columns!=null && realColumns!=null) {
				foreach(IxField column in columns) {
					foreach(IxField realColumn in realColumns) {
						// A column matching several real columns by name is added once per match.
						if(realColumn.Name.ToUpper()==column.Name.ToUpper())
							retVal.Add(column);
					}
				}
			}
			return retVal;
		}
		/// <summary>
		/// Gets the key (in uppercase) for the field.
		/// </summary>
		/// <param name="field">Field to take key</param>
		/// <returns></returns>
		public static string GetFieldKey(IxField field) {
			if(field==null)
				return "";
			// The name is upper-cased so that lookups ignore case; a null field gives the key "".
			return CxUtils.Nvl(field.Name).ToUpper();
		}
		/// <summary>
		/// Gets the hashtable with column names as keys and field description as the values
		/// </summary>
		/// <param name="columnsHolder">Source to collect columns from</param>
		/// <returns>Created hashtable</returns>
		public static Hashtable GetColumnsHashtable(IxReadable columnsHolder) {
			Hashtable retVal=new Hashtable();
			if(columnsHolder!=null && columnsHolder.RegisteredColumns!=null) {
				foreach(IxField field in columnsHolder.RegisteredColumns) {
					// Columns whose names differ only in case collide, and the later one wins.
					retVal[GetFieldKey(field)]=field;
				}				
			}
			return retVal;
		}
		/// <summary>
		/// Compares the sa,e column names sets of two IxReadable objects
		/// </summary>
		/// <param name="source">Source compare</param>
		/// <param name="target">Target to compare</param>
		/// <returns><c>true</c> if compariosn result is equal and <c>false</c> otherwise</returns>
		public static bool CompareColumnNames(IxReadable source,IxReadable target) {
			Hashtable sourceHash=GetColumnsHashtable(source);
			Hashtable targetHash=GetColumnsHashtable(target);
			foreach(string sourceColumnKey in sourceHash.Keys) {
				// The name sets must match in both directions, ignoring case.
				if(targetHash[sourceColumnKey]==null) {
					return false;
				}
			}
			foreach(string targetColumnKey in targetHash.Keys) {
				if(sourceHash[targetColumnKey]==null){
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Compares the logical types of the same columns in two IxReadable objects
		/// </summary>
		/// <param name="source">Source compare</param>
		/// <param name="target">Target to compare</param>
		/// <returns><c>true</c> if compariosn result is equal and <c>false</c> otherwise</returns>
		public static bool CompareColumnLogicalTypes(IxReadable source,IxReadable target) {
			if(source!=null && source.RegisteredColumns!=null) {
				Hashtable targetHash=GetColumnsHashtable(target);
				foreach(IxField sourceColumn in source.RegisteredColumns) {
					IxField targetColumn=(IxField) targetHash[GetFieldKey(sourceColumn)];
					// Columns missing from the target are ignored; only shared names are compared.
					if(targetColumn!=null) {
						if(sourceColumn.LogicalDataType!=targetColumn.LogicalDataType)
							return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Gets the type compatibility between two fields
		/// </summary>
		/// <param name="source">Source compare</param>
		/// <param name="target">Target to compare</param>
		/// <returns><see cref="NxColumnTypeCompatibility"/>value for the columns</returns>
		public static NxColumnTypeCompatibility GetTypeCompatibility(IxField source,IxField target) {
			if(source!=null) {
				// A null source counts as compatible, while a null target is incompatible.
				if(target==null)
					return NxColumnTypeCompatibility.Incompatible;
				if(!GetIsConvertationAllowed(source,target))
					return NxColumnTypeCompatibility.Incompatible;
				// A length of 0 or less means the length is unknown and is not checked, e.g. a
				// source of 50 into a target of 20 gives InsufficientLength.
				if(source.LogicalDataType==NxLogicalDataType.String && target.LogicalDataType==NxLogicalDataType.String
					&& source.Length>0 && target.Length>0
					&& target.Length<source.Length)
					return NxColumnTypeCompatibility.InsufficientLength;
			}
			return NxColumnTypeCompatibility.Compatible;
		}
		/// <summary>
		/// Return the compatibility among column types in two data sources
		/// </summary>
		/// <param name="source">Source compare</param>
		/// <param name="target">Target to compare</param>
		/// <returns>
		/// 	<para><see cref="NxColumnTypeCompatibility.Incompatible"/> if column types are not compatible</para>
		/// 	<para><see cref="NxColumnTypeCompatibility.InsufficientLength"/> if some column in target container is shorter then in the source container</para>
		/// 	<para><see cref="NxColumnTypeCompatibility.Compatible"/> if column types and lengths are fully compatible</para>
		/// </returns>
		public static NxColumnTypeCompatibility GetColumnTypesCompatibility(IxReadable source,IxReadable target) {
			if(source!=null && source.RegisteredColumns!=null) {
				Hashtable targetHash=GetColumnsHashtable(target);
				foreach(IxField sourceColumn in source.RegisteredColumns) {
					IxField targetColumn=(IxField) targetHash[GetFieldKey(sourceColumn)];
					if(targetColumn!=null) {
						NxColumnTypeCompatibility typeCompatibility=GetTypeCompatibility(sourceColumn,targetColumn);
						// The first non-compatible column decides the result; later columns are
						// not checked.
						if(typeCompatibility!=NxColumnTypeCompatibility.Compatible)
							return typeCompatibility;
					}
				}
			}				
			return NxColumnTypeCompatibility.Compatible;
		}
		/// <summary>
		/// The names of the logical types
		/// </summary>
		protected static string[] m_LogicalDataTypeNames=new String[]{"Integer","String","Decimal","Datetime","Binary","Boolean","Guid","Unknown"};
		/// <summary>
		/// The value caches the source to get logical type mappins from
		/// </summary>
		protected static XmlDocument m_TypeMap=null;
	}
}
