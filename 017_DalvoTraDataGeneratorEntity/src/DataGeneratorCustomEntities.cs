/*
 * Holds the data generator's custom repository entities. An enumeration constraint keeps its
 * allowed values as one comma-joined "Values" property, with a lazily parsed list cached beside
 * it. The abstract native record set has a physical storage name and sends its writes through its
 * native connection. The custom list keeps its rows as XML in a "Data" property and mirrors that
 * into a cached DataSet; the first table of that DataSet supplies the list's columns, row counts
 * and writer connection. A separate helper rewrites a comma-separated argument list by putting
 * macro values in place of matched names.
 */
using System;
using System.IO;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Xml;
using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.BaseEntityClasses.Entity;
using DalvoTra.Data;
using DalvoTra.Data.DbSchemaDescription;
using DalvoTra.Data.DemoProvider;
using DalvoTra.DataGenerator.Utils;
using System.Collections.Generic;

namespace DalvoTra.DataGenerator.Entity
{
	/// <summary>
	/// Shown as IN(...) built from the raw stored string, so the text always matches the property
	/// and never the cached list.
	/// </summary>
	public class CxEnumerationConstraint : CxAbstractFieldConstraint
	{
		/// <summary>
		/// Null means the list has not been parsed yet. Values hands out this same list, so adding
		/// to it directly does not reach the property until SaveValues runs.
		/// </summary>
		protected IList m_Values;

		public CxEnumerationConstraint( CxRepositoryObjectDesc objDesc ) : base( objDesc )
		{
			ConstraintType = NxConstraintType.Enumeration;
		}

		protected override string GetText()
		{
			return "IN(" + ValuesAsString + ")";
		}

		/// <summary>
		/// An empty property gives a new empty ArrayList; otherwise the text is split on commas,
		/// e.g. "A,B" gives [A, B].
		/// </summary>
		protected IList GetValues()
		{
			string strVal = (string)this[ "Values" ];
			if ( CxUtils.IsEmpty( strVal ) ) return new ArrayList( 0 );
			return CxUtils.DecomposeWithSeparator( strVal, "," );
		}

		/// <summary>
		/// Values are copied only from another enumeration constraint, into a fresh list, so the
		/// two constraints never share one list; SaveValues then writes them to this object's
		/// property.
		/// </summary>
		public override void Init( CxAbstractConstraint constraint )
		{
			base.Init( constraint );
			if ( constraint is CxEnumerationConstraint )
			{
				m_Values = new ArrayList();
				CxDGUtils.AddRange( ( ( CxEnumerationConstraint )constraint ).Values, m_Values );
				SaveValues( m_Values );
			}
		}

		/// <summary>
		/// Joins with a trailing comma and then cuts the last character, e.g. [A, B] gives "A,B,"
		/// and then "A,B". A null or empty list stores "".
		/// </summary>
		protected void SaveValues( IList valList )
		{
			string strRes = "";
			if ( valList != null )
				foreach ( string val in valList )
					strRes += val + ",";

			strRes = strRes.Length > 0 ?  strRes = strRes.Substring( 0, strRes.Length - 1 ) : strRes;
			this[ "Values" ] = strRes;
		}

		public void AddValue( string val )
		{
			// The list is loaded lazily from the property. Setting ValuesAsString drops the cached
			// list so that it is loaded again.
			if ( m_Values == null ) m_Values = GetValues();
			m_Values.Add( val );
			SaveValues( m_Values );
		}

		/// <summary>
		/// The setter writes the raw text and drops the cache, so the next read of Values or
		/// AddValue parses the new text again.
		/// </summary>
		public string ValuesAsString
		{
			get
			{
				return ( string )this[ "Values" ];
			}
			set
			{
				this[ "Values" ] = value;
				m_Values = null;
			}
		}

		public IList Values
		{
			get
			{
				if ( m_Values == null ) m_Values = GetValues();
				return m_Values;
			}
		}
	}

	/// <summary>
	/// Record set backed by named physical storage. PhysicalName is also what
	/// GetPhysicalStorageFullName reports.
	/// </summary>
	public abstract class CxAbstractNativeRecordSet : CxAbstractRecordSet
	{
		public abstract void Init( CxDbObjectDescription objDesc );

		public string PhysicalName
		{
			get
			{
				return (string)this[ "PhysicalName" ];
			}
			set
			{
				this[ "PhysicalName" ] = value;
			}
		}

		public CxAbstractNativeRecordSet( CxRepositoryObjectDesc objDesc ) : base( objDesc ) { }

		/// <summary>
		/// PhysicalName is copied only when the source is also a native record set, and only after
		/// the base initialization.
		/// </summary>
		public override void Init(CxAbstractRecordSet recordSet, IList fieldNames, NxRecordSetInitOptions options)
		{
			base.Init(recordSet, fieldNames, options);
			if (recordSet != null && recordSet is CxAbstractNativeRecordSet)
			{
				CxAbstractNativeRecordSet nativeRecordSet = (CxAbstractNativeRecordSet)recordSet;
				PhysicalName = nativeRecordSet.PhysicalName;
			}
		}

		/// <summary>
		/// Hides Name in addition to whatever the base hides; CxCustomList overrides this to keep
		/// Name visible.
		/// </summary>
		protected override bool GetIsPropertyHidden( CxAbstractProperty prop, bool currentValue )
		{
			bool retVal = base.GetIsPropertyHidden( prop, currentValue );
			if ( !retVal )	retVal = prop.Name == "Name";
			return retVal;
		}

		/// <summary>
		/// The writer comes from Connection cast to CxAbstractNativeConnection, so any other
		/// connection type throws InvalidCastException here.
		/// </summary>
		protected override DalvoTra.Data.CxAbstractConnection GetWriterConnection()
		{
			return ( ( CxAbstractNativeConnection )Connection ).GetWriterConnection( this );
		}

		public override string GetPhysicalStorageFullName()
		{
			return PhysicalName;
		}

		public virtual string GetClosestPhysicalFullName( string physicalName )
		{
			return physicalName;
		}

		/// <summary>
		/// Finds the demo connection registered under this record set's connection id. If none is
		/// registered, nothing happens; otherwise the storage named by PhysicalStorageFullName is
		/// dropped when that name is not empty.
		/// </summary>
		protected void CleanDemoMemory()
		{
			CxConnectionFolderHandler demoHandler = CxConnectionFolderHandler.GetInstance();
			CxDemoConnection con = demoHandler.GetRegisteredConnection( Connection.Id );
			if ( con == null )  return;
			if ( !CxUtils.IsEmpty( PhysicalStorageFullName ) ) con.DropStorage( PhysicalStorageFullName );
		}
	}

	public class CxCustomList : CxAbstractNativeRecordSet, IxDGExpression
	{
		/// <summary>
		/// Cache parsed from the Data XML. It stays null until GetDataSet first runs, and a rebuild
		/// replaces it with a new instance.
		/// </summary>
		protected DataSet m_DataSet;
		/// <summary>
		/// Set while Data is being written from the DataSet, so DoOnPropertyChanged does not parse
		/// the XML back into a new DataSet. A new DataSet would leave holders of the old table,
		/// such as a writer connection, on a stale copy.
		/// </summary>
		protected bool m_IsUpdatingFromDataSet;

		public CxCustomList( CxRepositoryObjectDesc objDesc ) : base( objDesc )
		{
			// The physical storage name follows the repository object's Id.
			PhysicalName = Id;
		}

		public override NxRecordSetType GetRecordSetType()
		{
			return NxRecordSetType.CustomList;
		}

		protected override string GetText()
		{
			return Name;
		}

		public override void CreatePredefinedChildren()
		{
			base.CreatePredefinedChildren();
			if ( FieldsFolder == null ) AddStaticChild( "DGCustomListFieldsFolder" );
		}

		public CxProject Project
		{
			get
			{
				return ( CxProject )FindParentByType( typeof( CxProject ) );
			}
		}

		public string Data
		{
			get
			{
				return ( string )this[ "Data" ];
			}
			set
			{
				this[ "Data" ] = value;
			}
		}

		/// <summary>
		/// RecordCount and Fields are worked out from the current first table rather than stored.
		/// </summary>
		protected override object GetPropertyCalculatedValue( CxAbstractProperty prop )
		{
			switch ( prop.Name )
			{
				case "RecordCount":
					return GetRecordCount();
				case "Fields":
					return GetFieldNames();
				default:
					return base.GetPropertyCalculatedValue( prop );
			}
		}

		protected int GetRecordCount()
		{
			if ( DataTable == null ) return 0;
			return DataTable.Rows.Count;
		}

		/// <summary>
		/// Columns ID and Name give "ID, Name, ", trimmed to "ID, Name"; with no table the result
		/// is "".
		/// </summary>
		protected string GetFieldNames()
		{
			string res = "";
			foreach ( DataColumn column in GetFieldsList() )
				res += column.ColumnName + ", ";

			if ( res.Length > 0 ) res = res.Substring( 0, res.Length - 2 );
			return res;
		}

		public IList GetFieldsList()
		{
			IList list = new ArrayList();
			if ( DataTable != null )
				foreach( DataColumn column	in DataTable.Columns )
					list.Add( column );

			return list;
		}

		/// <summary>
		/// Unlike GetFieldsList, which returns the table's DataColumns, this returns repository
		/// field objects that are active or active in edit mode.
		/// </summary>
		public override IList GetFields()
		{
			IList list = new ArrayList();
			CxFolder folder = FieldsFolder;
			if ( folder != null )
				foreach ( CxAbstractField field in folder.Objects )
					if ( field.IsActive || field.IsActiveInEditMode ) list.Add( field );

			return list;
		}

		public DataSet GetDataSet()
		{
			if ( m_DataSet == null ) UpdateDataSetFromProperty();
			return m_DataSet;
		}

		/// <summary>
		/// Only the first table is used. Null comes back when Data held no tables, for instance
		/// when it is empty.
		/// </summary>
		public DataTable GetDataTable()
		{
			if ( DataSet != null && DataSet.Tables.Count > 0 )
				return DataSet.Tables[ 0 ];

			return null;
		}

		public DataSet DataSet
		{
			get
			{
				return GetDataSet();
			}
		}

		public DataTable DataTable
		{
			get
			{
				return GetDataTable();
			}
		}

		/// <summary>
		/// Writes go into the in-memory DataTable instead of the native connection, so generated
		/// rows end up in Data only after UpdatePropertyFromDataSet.
		/// </summary>
		protected override DalvoTra.Data.CxAbstractConnection GetWriterConnection()
		{
			return new CxDataTableConnection( this, DataTable );
		}

		/// <summary>
		/// Returns -1 when there is no table, where GetRecordCount returns 0.
		/// </summary>
		public override int GetRowCount()
		{
			int res = -1;
			if ( DataTable != null ) return DataTable.Rows.Count;
			return res;
		}

		public override bool GetIsOperationAllowed( NxConnectionOpenType openType )
		{
			// A custom list is written and, as a look-up source, read; its table connection
			// serves readers only.
			return openType == NxConnectionOpenType.Write || openType == NxConnectionOpenType.Reader;
		}

		/// <summary>
		/// A new field defaults to a nullable String, with -1 for length, scale and precision.
		/// </summary>
		public override CxAbstractField AddField()
		{
			CxAbstractField field = base.AddField();
			if (field != null)
			{
				field.LogicalDataType = NxLogicalDataType.String;
				field.Length = -1;
				field.Scale = -1;
				field.Precision = -1;
				field.AllowNulls = true;
			}
			return field;
		}

		public override void Init(CxAbstractRecordSet recordSet, IList fieldNames, NxRecordSetInitOptions options)
		{
			// WriteRecords is stripped so the base does not write the records. The source rows are
			// instead copied into a table here, replace all current tables, and are serialized
			// into Data.
			base.Init(recordSet, fieldNames, options & ~NxRecordSetInitOptions.WriteRecords);
			Data = "";
			if ( recordSet != null )
			{
				DataTable table = CxDataUtils.GetDataTable( recordSet, Fields, -1 );
				DataSet.Tables.Clear();
				DataSet.Tables.Add( table );
				UpdatePropertyFromDataSet();
			}
		}

		/// <summary>
		/// Existing fields are removed, then each given field is added once; a second field with
		/// the same name is skipped. Each added field also gets a column typed from its
		/// NativeDataType. The table then replaces the current tables and is serialized.
		/// </summary>
		public virtual void Init( IList fields )
		{
			CreatePredefinedChildren();
			DataTable table = new DataTable();
			if ( fields != null )
			{
				foreach ( CxAbstractField field in Fields ) RemoveField( field );
				foreach ( IxField field in fields )
				{
					if ( GetField( field.Name ) == null )
					{
						AddField( field );
						table.Columns.Add( field.Name, MapStringToType( field.NativeDataType ) );
					}
				}
			}
			Data = "";
			DataSet.Tables.Clear();
			DataSet.Tables.Add( table );
			UpdatePropertyFromDataSet();
		}

		/// <summary>
		/// The match is case-sensitive, so "DateTime" or any unlisted name falls back to string.
		/// </summary>
		private Type MapStringToType( string stringType )
		{
			switch ( stringType )
			{
				case "String": return typeof( string );
				case "Decimal": return typeof( decimal );
				case "Datetime": return typeof( DateTime );
				case "Integer": return typeof( int );
				default: return typeof( string );
			}
		}

		public override void Init(CxDbObjectDescription objDesc)
		{
		}

		public override CxFolder FieldsFolder
		{
			get
			{
				return ( CxFolder )Repository.FindObjectByClass( Objects, "DGCustomListFieldsFolder" );
			}
		}

		protected override bool GetIsPropertyHidden( CxAbstractProperty prop, bool currentValue )
		{
			if ( prop.Name == "Name" ) return false;

			return base.GetIsPropertyHidden( prop, currentValue );
		}

		/// <summary>
		/// The whole DataSet is written as XML, or "" when it has no tables, while the guard flag
		/// is up; finally clears the flag even if writing throws.
		/// </summary>
		public void UpdatePropertyFromDataSet()
		{
			m_IsUpdatingFromDataSet = true;
			try
			{
				Data = DataSet.Tables.Count > 0 ? CxDataUtils.WriteDataSetToXml( DataSet ) : "";
			}
			finally
			{
				m_IsUpdatingFromDataSet = false;
			}
		}

		/// <summary>
		/// Always starts a new DataSet. Empty Data leaves it with no tables, so DataTable is null;
		/// otherwise the first table is renamed to the list's Name.
		/// </summary>
		protected void UpdateDataSetFromProperty()
		{
			m_DataSet = new DataSet();
			if ( CxUtils.NotEmpty( Data ) )
			{
				m_DataSet.ReadXml( new StringReader( Data ) );
				if ( m_DataSet.Tables.Count > 0 ) m_DataSet.Tables[ 0 ].TableName = Name;
			}
		}

		protected override void InternalRefreshObject()
		{
			base.InternalRefreshObject();
			UpdateDataSetFromProperty();
		}

		/// <summary>
		/// Any change to Data made outside UpdatePropertyFromDataSet rebuilds the cached DataSet.
		/// </summary>
		protected override void DoOnPropertyChanged( CxAbstractProperty property, object oldValue, object newValue )
		{
			base.DoOnPropertyChanged( property, oldValue, newValue );
			if ( property.Name == "Data" && !m_IsUpdatingFromDataSet ) UpdateDataSetFromProperty();
		}

		/// <summary>
		/// Only for the Professional product type: when the single reference is a look-up source,
		/// its look-up is deleted before the base check runs.
		/// </summary>
		protected override void CheckReferencesBeforeDelete()
		{
			if ( !IsDisposed && Application is CxDataGeneratorApplication
				&& ( ( CxDataGeneratorApplication )Application ).Registration.ProductType == NxProductType.Professional )
			{
				CxRepositoryObject[] references = FindReferences();
				if ( references.Length == 1
					&& references[ 0 ] is CxLookUpBaseSource )
				{
					CxLookUp look = ( ( CxLookUpBaseSource )references[ 0 ] ).LookUp;
					if ( look != null ) look.Delete();
				}
			}
			base.CheckReferencesBeforeDelete();
		}

		protected override bool GetCanBeUsedAsImportDependencyObject( XmlElement dependencyElement )
		{
			// Dictionaries skip this check. For a list inside a project, every field name listed
			// under the element's DGCustomListFieldsFolder must exist among this list's fields;
			// extra fields here are allowed. Hashtable.Add throws if two of this list's fields
			// share a name.
			if ( !IsDictionary && dependencyElement != null )
			{
				Hashtable dict = new Hashtable();
				if ( Fields != null )
					foreach ( CxRepositoryObject obj in Fields )
						dict.Add( obj.Name, obj );

				ArrayList inputList = new ArrayList();
				XmlElement fields = dependencyElement[ "DGCustomListFieldsFolder" ];
				if ( fields != null )
					foreach ( XmlNode node in fields.ChildNodes )
						if ( node is XmlElement ) inputList.Add( CxXmlUtils.GetAttr( ( XmlElement )node, "Name" ) );

				foreach ( string t in inputList )
					if ( !dict.ContainsKey( t ) ) return false;

			}

			return base.GetCanBeUsedAsImportDependencyObject( dependencyElement );
		}

		public bool IsDictionary
		{
			get
			{
				// True when no CxProject ancestor is found.
				return Project == null;
			}
		}

		public string ExpressionDescription
		{
			get
			{
				return GetPropertyListDescription( "\n", true );
			}
		}

		public virtual string GetSignature()
		{
			return Name;
		}

		string IxDGExpression.Name
		{
			get
			{
				return Name;
			}
			set
			{
				Name = value;
			}
		}
	}

	/// <summary>
	/// Three parallel lists share one index: the name to find, its default replacement, and the
	/// macro currently used for it.
	/// </summary>
	public class CxArgumentsMacroReplace
	{
		protected string m_Arguments;
		protected ArrayList m_FindList = new ArrayList();
		protected ArrayList m_ReplaceList = new ArrayList();
		protected ArrayList m_MacroList = new ArrayList();

		public CxArgumentsMacroReplace( string arguments )
		{
			m_Arguments = arguments;
		}

		public bool AddStatement( string find, string replace )
		{
			// A duplicate find value is rejected; a new entry's macro starts equal to its
			// replacement.
			if ( m_FindList.IndexOf( find ) != -1 ) return false;

			m_FindList.Add( find );
			m_ReplaceList.Add( replace );
			m_MacroList.Add( replace );
			return true;
		}

		public bool SetMacroReplace( string replace, string macro )
		{
			// Matches the first entry with this replacement, so if two finds share a replacement,
			// only the first gets the macro.
			int ind = m_ReplaceList.IndexOf( replace );
			if ( ind == -1 ) return false;

			m_MacroList[ ind ] = macro;
			return true;
		}

		public void ClearMacro()
		{
			m_MacroList.Clear();
			foreach ( string replace in m_ReplaceList ) m_MacroList.Add( replace );
		}

		public string Arguments
		{
			get
			{
				return m_Arguments;
			}
			set
			{
				m_Arguments = value;
			}
		}

		public IList FindList
		{
			get
			{
				return m_FindList;
			}
		}

		public IList ReplaceList
		{
			get
			{
				return m_ReplaceList;
			}
		}

		public IList MacroList
		{
			get
			{
				return m_MacroList;
			}
		}

		public string DoReplace()
		{
			IList array = CxUtils.DecomposeWithSeparator( Arguments, "," );
			if ( array == null || FindList == null ) return Arguments;
			for ( int i = 0; i < array.Count; i++ )
			{
				string item = array[ i ].ToString().Trim().Replace( "[", "" ).Replace( "]", "" ).Trim();
				int ind = FindList.IndexOf( item );
				if ( ind != -1 && MacroList[ ind ].ToString() != ReplaceList[ ind ].ToString() )
				{
					array[ i ] = array[ i ].ToString().Replace( FindList[ ind ].ToString(), MacroList[ ind ].ToString() );
				}
			}
			string res = "";
			foreach ( string arg in array )
			{
				if ( !CxUtils.IsEmpty( res ) ) res += ",";
				res += arg;
			}
			return res;
		}
	}
}
