using System;
using System.Collections;
using DalvoTra.Utils;
using DalvoTra.Data;
using DalvoTra.Data.File;

namespace DalvoTra.Data.DbSchemaDescription{
	/// <summary>
	/// Description for a collection of flat records
	/// </summary>	
	public class CxFlatFileDescription : CxDbObjectDescription, IxReadable,IxFlatFile,IxFieldsContainer {
		/// <summary>
		/// Extension of data file
		/// </summary>
		protected const string DEFAULT_EXTENSION=".dat";
		///<summary>Indicates whether FieldNamesInFirstLine</summary>
		protected bool m_FieldNamesInFirstLine=false;
		///<summary>File type</summary>
		protected NxFileType m_FileType;
		///<summary>The list of saved copies for fields </summary>
		protected IList m_CopyFields=null;
		///<summary>Stores collection of child object during their loading</summary>
		protected IList m_ChildsBuffer=new ArrayList();
		///<summary>File writing connection</summary>
		protected CxFileConnection m_WriterConnection=null;
		///<summary>Alignment for fixed length files</summary>
		protected NxFileFieldAlignment m_Alignment=NxFileFieldAlignment.Left;
		///<summary> Field separator for CSV files</summary>
		protected string m_FieldSeparator="\t";
		///<summary>String that replaces nulls</summary>
		protected string m_NullCharacter="";
		///<summary>Character for padding for Fixed length files</summary>
		protected char m_PaddingCharacter=' ';
		///<summary>Indicates that the flat file is pre-defined flat file</summary>
		protected bool m_IsPredefined=false;
		///<summary>Character for column boundary for CSV files</summary>
		protected string m_QuoteCharacter="\"";
		///<summary> Records separator for both CSV and Fixed length files </summary>
		protected string m_RecordSeparator="\r\n";
		
		/// <summary>
		/// The constructor
		/// </summary>
		/// <param name="name">Flat file name</param>
		/// <param name="description">Description</param>
		/// <param name="parent">The node in the objects tree for this description</param>
		public CxFlatFileDescription(string name,string description,CxDbObjectDescription parent): base(name,description,NxDbSchemaObjectType.DBTable,parent) {
		}
		/// <summary>
		/// The constructor that creates empty description
		/// </summary>
		/// <param name="parent">The node in the tree of objects for this description</param>
		public CxFlatFileDescription(CxDbObjectDescription parent):base(NxDbSchemaObjectType.DBTable,parent) {
			// The assignment round-trips Name through its property accessors; what that does
			// depends on the base class.
			this.Name=this.Name;
		}
		/// <summary>
		/// The constructor
		/// </summary>
		/// <param name="name">Flat file name</param>
		/// <param name="parent">The node in the tree of objects for this description</param>
		public CxFlatFileDescription(string name,CxDbObjectDescription parent):this(name,(string)null,parent) {
		}
		/// <summary>
		/// The constructor
		/// </summary>
		/// <param name="name">Flat file name</param>
		/// <param name="alignment"><see cref="NxFileFieldAlignment" /></param>
		/// <param name="fieldNamesInFirstLine">Indicates that the field names are present in the first line</param>
		/// <param name="fieldSeparator">Separator of the fields</param>
		/// <param name="fileType"><see cref="NxFileType" /></param>
		/// <param name="nullCharacter">A symbols that is used to represent NULL values</param>
		/// <param name="paddingCharacter">A symbol that is used to padd all fixed length fields to their length</param>
		/// <param name="quoteCharacter">A symbol that is used to separete fields containing FieldSeparator</param>
		/// <param name="recordSeparator">A symbol that is used to terminate records</param>
		/// <param name="description">Description</param>
		/// <param name="parent">The node in the tree of objects for this description</param>
		public CxFlatFileDescription(string name,NxFileFieldAlignment alignment,bool fieldNamesInFirstLine,string fieldSeparator,NxFileType fileType,string nullCharacter,char paddingCharacter,string quoteCharacter,string recordSeparator,string description,CxDbObjectDescription parent) : this(name,description,parent) {
			// The chained constructor has already run; these assignments overwrite the field
			// defaults with the caller's flat-file settings.
			this.m_Alignment=alignment;
			this.m_FieldNamesInFirstLine=fieldNamesInFirstLine;
			this.m_FieldSeparator=fieldSeparator;
			this.m_FileType=fileType;
			this.m_NullCharacter=nullCharacter;
			this.m_PaddingCharacter=paddingCharacter;
			this.m_QuoteCharacter=quoteCharacter;
			this.m_RecordSeparator=recordSeparator;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">Flat file name</param>
		/// <param name="flatFile">The source with the flat file description</param>
		/// <param name="description">Description</param>
		/// <param name="parent">The node in the tree of objects for this description</param>
		public CxFlatFileDescription(string name,IxFlatFile flatFile,string description,CxDbObjectDescription parent): this(name,flatFile.Alignment,flatFile.FieldNamesInFirstLine,flatFile.FieldSeparator,flatFile.FileType,flatFile.NullCharacter,flatFile.PaddingCharacter,flatFile.QuoteCharacter,flatFile.RecordSeparator,description,parent) {
			// IsLoaded is set before the fields are added, so AddField does not trigger a lazy
			// load of children while the copy is being built.
			this.IsLoaded=true;
			// Each source field is turned into a new field description whose parent is this file.
			foreach(IxField aField in flatFile.Fields) {
				this.AddField(aField);
			}
			// Descriptions built from another IxFlatFile count as predefined, so IsNewFile is
			// false for them even when the file is absent.
			this.m_IsPredefined=true;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="flatFile">The source with the flat file description</param>
		/// <param name="parent">The node in the tree of objects for this description</param>
		public CxFlatFileDescription(IxFlatFile flatFile,CxDbObjectDescription parent): this(flatFile.Name,flatFile,(string)null,parent) {}
		/// <summary>
		/// Initialization from IxFlatFile
		/// </summary>
		/// <param name="flatFile">The source with the flat file description</param>
		public void Init(IxFlatFile flatFile) {
			// A null source leaves every setting and field unchanged, so Init(null) is a no-op.
			if(flatFile!=null) {
				m_Alignment=flatFile.Alignment;
				m_FieldNamesInFirstLine=flatFile.FieldNamesInFirstLine;
				m_FieldSeparator=flatFile.FieldSeparator;
				m_FileType=flatFile.FileType;
				m_NullCharacter=flatFile.NullCharacter;
				m_PaddingCharacter=flatFile.PaddingCharacter;
				m_QuoteCharacter=flatFile.QuoteCharacter;
				m_RecordSeparator=flatFile.RecordSeparator;
				// InitFields clears the current fields first, so the source's fields replace the
				// existing ones rather than being appended.
				this.InitFields(flatFile.Fields);
			}
		}
		/// <summary>
		/// Initialization fields description from IList
		/// </summary>
		/// <param name="fields">The list of fields</param>
		public void InitFields(IList fields) {
			// Existing children are dropped first; a null list therefore leaves the description
			// with no fields.
			ClearDescription();
			if(fields!=null) {
				foreach(IxField aField in fields) {
					this.AddField(aField);
				}
			}
			// The description is marked loaded and predefined even when the list is null or empty.
			this.IsLoaded=true;
			this.m_IsPredefined=true;
		}
		#region Overrides
		/// <summary>
		/// Evaluete whether two flat file descriptions are equals
		/// </summary>
		/// <param name="obj">An object that this one should be compared to</param>
		/// <returns><c>true</c> if this objects are equals, otherwise <c>false</c></returns>
		public override bool Equals(object obj) {
			bool retVal=false;
			// Two descriptions are equal when their full paths match ignoring case; settings and
			// fields are not compared.
			if((obj!=null) && (obj is CxFlatFileDescription) && (((CxFlatFileDescription) obj).DbSpecificFullName.ToUpper()==this.DbSpecificFullName.ToUpper()))
				retVal=true;
			return retVal;
		}
		/// <summary>
		/// Calculates hash code for the object
		/// </summary>
		/// <returns></returns>
		override public int GetHashCode(){
			// The hash uses the upper-cased path, matching Equals, which ignores case.
			return this.DbSpecificFullName.ToUpper().GetHashCode();
		}
		#endregion
		#region Implementation of abstract members
		/// <summary>
		/// Method returns NO template, because CxFlatFileDescription doesn't have any childs
		/// </summary>
		/// <param name="template"></param>
		/// <returns></returns>
		protected override string[] GetNextLevelTemplate(string[] template) {
			string[] retVal=null;
			// A flat file has no child levels, so the template below it is always empty.
			retVal=new string[0];
			return retVal;
		}
		/// <summary>
		/// Method returns the object invariant:
		/// </summary>
		/// <returns></returns>
		public override string GetFullName() {
			return Name;
		}
		/// <summary>
		/// Method returns the object's name in upper case
		/// </summary>
		/// <returns></returns>
		public override string GetEncodedName() {
			return Name.ToUpper();
		}
		/// <summary>
		/// Method returns the DB engine-specific full name of the file in the file syste,
		/// using as source Name and SchemaDescription
		/// </summary>
		/// <returns></returns>
		public override string GetDbSpecificFullName() {
			// Without a schema, or with an empty directory, the bare Name is the full name.
			string retVal=Name;
			if(SchemaDescription!=null) {
				// The schema is assumed to be a CxFileSystemSchemaDescription; any other schema
				// type throws InvalidCastException here.
				string directory=((CxFileSystemSchemaDescription) this.SchemaDescription).Directory;
				if(directory!=null && directory.Length>0) {
					string ending="";
					// A separator is added only when the directory does not already end with one,
					// e.g. "C:\data" + "x.dat" gives "C:\data\x.dat", and "C:\data\" + "x.dat"
					// gives the same.
					if(directory[directory.Length-1]!='\\' && directory[directory.Length-1]!='/')
						ending="\\";
					retVal=directory+ending+Name;
				}
			}
			return retVal;
		}
		/// <summary>
		/// Method returns empty ArrayList, because CxFlatFileDescription doesn't have any childs 
		/// </summary>
		/// <returns></returns>
		protected override ArrayList LoadChilds() {
			// Fields are added explicitly or through ReloadChilds, never by lazy loading, so this
			// returns an empty list.
			return new ArrayList();
		}
		/// <summary>
		/// Method returns 'File' 
		/// </summary>
		/// <returns>'File'</returns>
		public override string GetBaseName() {
			return "File";
		}
		/// <summary>
		/// Clear the description
		/// </summary>
		public override void ClearDescription() {
			if(this.m_Childs != null)
				this.m_Childs.Clear();
		}
		/// <summary>
		/// Loads the description of the child object from the DDL.
		/// </summary>
		/// <remarks>This method is used mainly for lazy loading</remarks>
		public void ReloadChilds() {
			// The file must exist and its type must yield writer data; otherwise the current
			// fields are kept as they are.
			if(this.IsExists && this.WriterAdditionalData!=null) {
				// A new connection is created on each WriterConnection access.
				CxColumn[] theColumns=WriterConnection.GetSchema(this.Name,this.WriterAdditionalData);
				// The old fields are cleared only once a schema has been read, so a null result
				// does not wipe the description.
				if(theColumns!=null) {
					ClearDescription();
					foreach(CxColumn theColumn in theColumns) {
						this.AddField((IxField)theColumn);
					}
				}
			}
		}
		#endregion
		/// <summary>
		/// Evaluates the existence of the file
		/// </summary>
		/// <returns><c>true</c> if file exists, otherwise <c>false</c></returns>
		public bool GetIsExists() {
			// The path is built the same way as in GetDbSpecificFullName.
			string filename=this.GetDbSpecificFullName();
			return System.IO.File.Exists(filename);
		}
		/// <summary>
		/// This method creates new empty CxFlatFileFieldDescription of the DescriptionFactory. However, it doesn't add it to the Childs.
		/// </summary>
		/// <returns>Empty <see cref="CxFlatFileFieldDescription">CxFlatFileFieldDescription</see> with ParentObject and DescriptionFactory</returns>
		protected CxFlatFileFieldDescription NewField() {
			return new CxFlatFileFieldDescription(this);
		}
		/// <summary>
		/// Find the child with the specified name
		/// </summary>
		/// <param name="fieldName">Field name</param>
		/// <returns>Founded field description or  <c>null</c></returns>
		public CxFlatFileFieldDescription GetField(string fieldName) {
			// The field is looked up as a single-token path under this file; the cast assumes the
			// child found is a flat-file field.
			string[] lookForTokens=new string[]{fieldName};
			return (CxFlatFileFieldDescription) SearchObject(lookForTokens);
		}		
		/// <summary>
		/// Deletes the specified child
		/// </summary>
		/// <param name="field">Collumn descriptoin to be deleted</param>
		public void DeleteField(CxFlatFileFieldDescription field) {
			// Removing a field that is not in the list has no effect on List.Remove; a null field
			// is ignored.
			if(field!=null)
				this.m_Childs.Remove(field);
		}
		/// <summary>
		/// Deletes the specified child
		/// </summary>
		/// <param name="fieldName">The name of the field</param>
		public void DeleteField(string fieldName) {
			string[] lookForTokens=new string[]{fieldName};
			// When no field matches the name, the search result passed on is expected to be null,
			// which DeleteField ignores.
			DeleteField((CxFlatFileFieldDescription) SearchObject(lookForTokens));
		}
		/// <summary>
		/// This method creates new named CxColumnDescription of the DescriptionFactory. However, it doesn't add it to the Childs.
		/// </summary>
		/// <param name="name">The name of the object</param>
		/// <returns>Named <see cref="CxFlatFileFieldDescription"/> with ParentObject and DescriptionFactory</returns>
		protected CxFlatFileFieldDescription NewField(string name) {
			return new CxFlatFileFieldDescription(name,this);
		}
		/// <summary>
		/// This method creates new named CxColumnDescription of the DescriptionFactory. However, it doesn't add it to the Childs.
		/// </summary>
		/// <param name="name">The name of the object</param>
		/// <param name="logicalDataType">The logical data type of the field</param>
		/// <param name="length">The size of the field</param>
		/// <param name="scale"></param>
		/// <param name="precision"></param>
		/// <param name="allowNulls">Indicates whether the field can be NULL</param>
		/// <param name="ordinalPosition">The order position of the field</param>
		/// <param name="defaultValue">The default value of the field</param>
		/// <param name="description">The description</param>
		/// <param name="formatMask">The format mask for display purpose</param>
		/// <returns>Named <see cref="CxFlatFileFieldDescription"/></returns>
		protected CxFlatFileFieldDescription NewField(string name,NxLogicalDataType logicalDataType,int length,int scale,int precision,bool allowNulls,int ordinalPosition,string defaultValue,string description,string formatMask) {
			return new CxFlatFileFieldDescription(name,logicalDataType,length,scale,precision,allowNulls,ordinalPosition,defaultValue,description,formatMask,this);
		}
		/// <summary>
		/// This method creates new CxColumnDescription  from the IxCommonFieldsSrc. However, it doesn't add it to the Childs.
		/// </summary>
		/// <param name="field">The source to create new description from</param>
		/// <returns>Named <see cref="CxFlatFileFieldDescription"/></returns>
		protected CxFlatFileFieldDescription NewField(IxField field) {
			return new CxFlatFileFieldDescription(field,this);
		}
		/// <summary>
		/// This method creates new CxColumnDescription  from the IxCommonFieldsSrc. However, it doesn't add it to the Childs.
		/// </summary>
		/// <param name="field">The source to create new description from</param>
		/// <returns>Named <see cref="CxFlatFileFieldDescription"/></returns>
		protected CxFlatFileFieldDescription NewField(CxFlatFileFieldDescription field) {
			return new CxFlatFileFieldDescription(field,this);
		}
		/// <summary>
		/// Create new empty CxFlatFileFieldDescription and add it to the Childs
		/// </summary>
		/// <returns>Added <see cref="CxFlatFileFieldDescription">CxFlatFileFieldDescription</see></returns>
		public CxFlatFileFieldDescription AddField() {
			// Despite the method name, nothing is added here; the field constructor receives this
			// object as parent, so any attaching happens there.
			CxFlatFileFieldDescription childObj=NewField();
			return childObj;
		}
		/// <summary>
		/// Create new named CxFlatFileFieldDescription and add it to the Childs
		/// </summary>
		/// <param name="name">The name of the object</param>
		/// <returns>Added <see cref="CxFlatFileFieldDescription">CxFlatFileFieldDescription</see></returns>
		public CxFlatFileFieldDescription AddField(string name) {
			CxFlatFileFieldDescription childObj=NewField(name);
			return childObj;
		}
		/// <summary>
		/// Create CxFlatFileFieldDescription and add it to the Childs.
		/// </summary>
		/// <param name="name">The name of the field</param>
		/// <param name="logicalDataType">The logical data type of the field</param>
		/// <param name="length">The length of the field</param>
		/// <param name="scale"></param>
		/// <param name="precision"></param>
		/// <param name="allowNulls">Indicates whether NULL value is allowed for the field</param>
		/// <param name="ordinalPosition">The oredr position of the field</param>
		/// <param name="defaultValue">Teh default value of the field</param>
		/// <param name="description">Description</param>
		/// <param name="formatMask">The format mask that is used for display purpose</param>
		/// <returns>Added <see cref="CxFlatFileFieldDescription">CxFlatFileFieldDescription</see></returns>
		public CxFlatFileFieldDescription AddField(string name,NxLogicalDataType logicalDataType,int length,int scale,int precision,bool allowNulls,int ordinalPosition,string defaultValue,string description,string formatMask) {
			CxFlatFileFieldDescription childObj=NewField(name,logicalDataType,length,scale,precision,allowNulls,ordinalPosition,defaultValue,description,formatMask);
			return childObj;
		}
		/// <summary>
		/// This method creates new CxColumnDescription  from the IxCommonFieldsSrc and add it to the Childs
		/// </summary>
		/// <param name="field">The source to create new description from</param>
		/// <returns>Added <see cref="CxFlatFileFieldDescription">CxFlatFileFieldDescription</see></returns>
		public CxFlatFileFieldDescription AddField(IxField field) {
			CxFlatFileFieldDescription childObj=NewField(field);
			return childObj;
		}
		/// <summary>
		/// This method creates new CxColumnDescription  from the IxCommonFieldsSrc and add it to the Childs
		/// </summary>
		/// <param name="field">The source to create new description from</param>
		/// <returns>Added <see cref="CxFlatFileFieldDescription">CxFlatFileFieldDescription</see></returns>
		public CxFlatFileFieldDescription AddField(CxFlatFileFieldDescription field) {
			CxFlatFileFieldDescription childObj=NewField(field);
			return childObj;
		}
		/// <summary>
		/// Method return instance of "additional" data that is required by CxFileConnection
		/// </summary>
		/// <returns>
		/// CxCSVFileInfo for CSV files and CxFixedLengthFileInfo for fixed length fields if the file is of 
		/// one of these types. Otherwise returns <c>null</c>.
		/// </returns>
		protected object GetWriterAdditionalData() {
			object additionalData=null;
			IList fields=null;
			// An empty child list is passed on as null, not as an empty list.
			if(this.Childs!=null && this.Childs.Count>0)
				fields=Childs;
			// CSV info is built even when there are no fields, so a header-only or
			// schema-discovery read can still go ahead.
			if(FileType==NxFileType.CSV) {
				CxCSVFileInfo addData=new CxCSVFileInfo(Name);
				addData.Columns=fields;
				addData.ColumnSeparator=FieldSeparator;
				addData.NullReplace=NullCharacter;
				addData.HasHeader=this.FieldNamesInFirstLine;
				addData.QuoteCharacter=QuoteCharacter;
				addData.RowSeparator=RecordSeparator;
				additionalData=addData;
			} else if(FileType==NxFileType.FixedLength && fields!=null && fields.Count>0) {
				CxFixedLengthFileInfo addData=new CxFixedLengthFileInfo(Name);
				addData.Alingment=Alignment;
				addData.Columns=fields;
				addData.HasHeader=FieldNamesInFirstLine;
				addData.NullReplace=NullCharacter;
				addData.PaddingCharacter=PaddingCharacter;
				additionalData=addData;
			}
			return additionalData;
		}
		/// <summary>
		/// Method return new instance of CxFileConnection for the file
		/// </summary>
		/// <returns>new instance of CxFileConnection for the file</returns>
		protected CxFileConnection GetWriterConnection() {
			// A new connection object is created on every call and is not cached; Close therefore
			// closes a fresh instance rather than one used earlier.
			return new CxFileConnection(new CxSimpleMessager(),((CxFileSystemSchemaDescription) this.SchemaDescription).Directory);
		}
		/// <summary>
		/// Method returns the number of records in the file
		/// </summary>
		/// <returns><c>-1</c>, the number of records is not evaluated for flat files</returns>
		public int GetRowCount(){
			// -1 means "unknown"; callers must not treat it as a row count.
			return -1;
		}
		/// <summary>
		/// Method creates reader object to read the table from it
		/// </summary>
		/// <param name="timeOut">Maximum time (in seconds) that reading operatoin can take</param>
		/// <returns><see cref="System.Data.IDataReader"/> with data from the file</returns>
		public System.Data.IDataReader OpenReader(int timeOut) {
			System.Data.IDataReader retVal=null;
			// Each property access builds new objects, so the connection and data checked here are
			// not the ones passed to OpenReader.
			if(WriterConnection!=null && WriterAdditionalData!=null) {
				retVal=this.WriterConnection.OpenReader(Name,Childs,timeOut,WriterAdditionalData);				
			}
			return retVal;
		}
		/// <summary>
		/// Method creates reader object to read the table from it using given subset of columns
		/// </summary>
		/// <param name="timeOut">Maximum time (in seconds) that reading operatoin can take</param>
		/// <param name="columns">Ordered list of columns to fetch</param>
		/// <returns><see cref="System.Data.IDataReader"/> with data from the file</returns>
		public System.Data.IDataReader OpenReader(ICollection columns,int timeOut) {
			System.Data.IDataReader retVal=null;
			if(WriterConnection!=null && WriterAdditionalData!=null) {
				retVal=this.WriterConnection.OpenReader(Name,columns,timeOut,WriterAdditionalData);				
			}
			return retVal;
		}
		/// <summary>
		/// Method closes all opened reader connections
		/// </summary>
		public void Close() {
			// WriterConnection returns a new connection on each access, so this closes only the
			// instance it creates.
			if(this.WriterConnection!=null)
				this.WriterConnection.Close();
		}
		#region Properties
		/// <summary>
		/// Indicates whether first line of the file contains names of the columns
		/// </summary>
		[AxDefinitionProperty]
		public bool FieldNamesInFirstLine {
			get {
				return this.m_FieldNamesInFirstLine;
			}
			set {
				m_FieldNamesInFirstLine=value;
			}
		}
		/// <summary>
		/// The type of the file
		/// </summary>
		[AxDefinitionProperty]
		public NxFileType FileType {
			get {
				return this.m_FileType;
			}
			set {
				m_FileType=value;
			}
		}
		/// <summary>
		/// Fields alignment in fixed file
		/// </summary>
		public DalvoTra.Data.File.NxFileFieldAlignment Alignment {
			get {
				return this.m_Alignment;
			}
			set {
				m_Alignment=value;
			}
		}
		/// <summary>
		/// Symbol A that is used to separate fields in CSV files
		/// </summary>
		[AxDefinitionProperty]
		public string FieldSeparator {
			get {
				return this.m_FieldSeparator;
			}
			set {
				m_FieldSeparator=value;
			}
		}
		/// <summary>
		/// The symbol that symbolises NULL values
		/// </summary>
		[AxDefinitionProperty]
		public string NullCharacter {
			get {
				return this.m_NullCharacter;
			}
			set {
				m_NullCharacter=value;
			}
		}
		/// <summary>
		/// Symbol for padding of short fixed length fields up to the full length of the field
		/// </summary>
		[AxDefinitionProperty]
		public char PaddingCharacter {
			get {
				return this.m_PaddingCharacter;
			}
			set {
				m_PaddingCharacter=value;
			}
		}
		/// <summary>
		/// A symbol that is used to separete fields containing FieldSeparator
		/// </summary>
		[AxDefinitionProperty]
		public string QuoteCharacter {
			get {
				return this.m_QuoteCharacter;
			}
			set {
				m_QuoteCharacter=value;
			}
		}
		/// <summary>
		/// A symbol that is used to terminate records
		/// </summary>
		[AxDefinitionProperty]
		public string RecordSeparator {
			get {
				return this.m_RecordSeparator;
			}
			set {
				m_RecordSeparator=value;
			}
		}
		#endregion
		#region IxReadable
		/// <summary>
		/// Returns a new <see cref="CxFileConnection"/> for the file
		/// </summary>
		protected CxFileConnection WriterConnection {
			get {
				return GetWriterConnection();
			}
		}
		/// <summary>
		/// Describes the columns of the table
		/// </summary>
		public IList Fields {
			get {
				return Childs;
			}
		}
		/// <summary>
		/// Gets the additional data for writer connection
		/// </summary>
		protected object WriterAdditionalData {
			get {
				return GetWriterAdditionalData();
			}
		}
		/// <summary>
		/// Indicates whether the file already physically exists
		/// </summary>
		public bool IsExists {
			get {
				return GetIsExists();
			}
		}
		/// <summary>
		/// Indicates whether the file corresponds to any pre-defined FlatFile
		/// </summary>
		public bool IsPredefined {
			get {
				return m_IsPredefined;
			}
		}
		/// <summary>
		/// Indicates the possibility to create new file, all parameters should be correctly specified 
		/// and this file doesn't exist yet
		/// </summary>
		public bool IsNewFile {
			get {
				// Predefined descriptions are never new; other descriptions are new only while the
				// file is missing on disk.
				return !IsPredefined && !IsExists;
			}
		}
		/// <summary>
		/// Returns the number of records in the file, that corresponds to the number of rows in the table
		/// </summary>
		public int RowCount {
			get {
				return GetRowCount();
			}
		}
		/// <summary>
		/// The method returns the schema from the table in the original format
		/// </summary>
		public ICollection CurrentSchema {
			get {
				// Each access opens a new connection and re-reads the schema from disk.
				if(WriterConnection!=null)
					return WriterConnection.GetSchema(this.Name,this.WriterAdditionalData);
				return null;
			}
		}
		/// <summary>
		/// This method returns the full set of columns to fetch from the data sourse in the same order as the columns appear in the source
		/// In contrast to the original schema method returns columns only with the types unified between different database types
		/// </summary>
		public ICollection RegisteredColumns {
			get {
				return this.Childs;
			}
		}
		#endregion
		#region Methods
		/// <summary>
		///  This method finish the editing process of the CxFlatFileDescription, so that the new
		///  version of the of the description is ready to be written to ddl
		/// </summary>
		public override void ApplyUpdate() {
			base.ApplyUpdate();
		}
		/// <summary>
		///  This method initialize the new editing process of the CxFlatFileDescription,
		/// </summary>
		public override void BeginUpdate() {
			base.BeginUpdate();
			if(this.Fields != null) {
				// Deep copies of the fields are taken so that CancelUpdate can restore them after
				// edits.
				this.m_CopyFields = new ArrayList(Fields.Count);
				for(int i=0; i<Fields.Count;i++) {
					// Clone is used so that later edits to the live fields do not change the saved
					// copies.
					CxAbstractDefinition cb = (CxAbstractDefinition) ((CxAbstractDefinition) Fields[i]).Clone();
					this.m_CopyFields.Add(cb);
				}
			}
		}
		/// <summary>
		/// This method cancel the editing process of the CxFlatFileDescription, so that the new
		/// version of the of the description is never save in ddl
		/// </summary>
		public override void CancelUpdate() {
			base.CancelUpdate();
			// return fields to previous state
			if(this.m_CopyFields != null) {
				// The names are collected first because deleting while iterating Fields by index
				// would skip items.
				ArrayList removeFields = new ArrayList();
				for(int i=0; i<Fields.Count; i++) {
					removeFields.Add(((CxFlatFileFieldDescription) Fields[i]).Name);
				}
				for(int i=0; i<removeFields.Count; i++) {
					DeleteField((string) removeFields[i]);
				}
				foreach(CxFlatFileFieldDescription field in this.m_CopyFields) {
					// The saved copy is used as the source, so all its attributes are restored.
					this.AddField(field);
				}
			}
		}
		#endregion
	}
}
