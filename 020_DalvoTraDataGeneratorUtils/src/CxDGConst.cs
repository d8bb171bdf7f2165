/*
 * Holds the fixed strings the data generator shares: property keys for projects, connections,
 * tables, flat files, batches, runs, fields, sequences, lookups and custom lists, plus class
 * codes, client action codes, option keys, domain values and two format templates. Every member is
 * a public const string except the static TimeUnits array. The sealed class with only a private
 * constructor cannot be instantiated or extended, so callers reach everything through the class
 * name. C# copies const values into every assembly that references them at compile time, so
 * changing a value here means rebuilding those assemblies too. Several constants under different
 * names carry the same string, so code that compares values cannot tell them apart.
 */
using System;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Utils
{
	/// <summary>
	/// Members are read as CxDGConst.NAME. Because they are constants, they can serve as switch
	/// case labels and attribute arguments, which TimeUnits, being a field, cannot; a switch that
	/// lists two constants with equal values fails to compile with a duplicate case label.
	/// </summary>
	public sealed class CxDGConst
	{
		#region Const
		//Table Operation
		public const string TABLE_OPERATION_INSERT		= "INSERT";
		/// <summary>
		/// These three hold the same strings as DOMAIN_VALUE_REPLACE, DOMAIN_VALUE_APPEND and
		/// DOMAIN_VALUE_UPDATE further down, so a value stored under one set of names compares
		/// equal to the other; for example, TABLE_OPERATION_INSERT == DOMAIN_VALUE_REPLACE is true.
		/// </summary>
		public const string TABLE_OPERATION_APPEND		= "APPEND";
		public const string TABLE_OPERATION_UPDATE		= "UPDATE";

		//Syntax function group
		public const string FUNCTION_GROUP_ADVANCED_FUNCTIONS = "Advanced Functions";
		/// <summary>
		/// The group labels contain spaces and capitals, and string == is ordinal and
		/// case-sensitive, so "advanced functions" does not equal
		/// FUNCTION_GROUP_ADVANCED_FUNCTIONS.
		/// </summary>
		public const string FUNCTION_GROUP_OPERATORS = "Operators";
		public const string FUNCTION_GROUP_CONSTANTS = "Constants";

		/// <summary>
		/// These four lookup source field keys reuse strings found elsewhere: "IsSchemaPK" matches
		/// RUN_FIELD_PROPERTY_NAME_IS_SCHEMA_PK, and "DataType" matches
		/// RUN_FIELD_PROPERTY_NAME_DATA_TYPE and FIELD_PROPERTY_NAME_DATA_TYPE.
		/// </summary>
		public const string LOOKUP_SOURCE_FIELD_PROPERTY_NAME_PARAMETER_NAME = "ParameterName";
		public const string LOOKUP_SOURCE_FIELD_PROPERTY_NAME_IS_SCHEMA_PK = "IsSchemaPK";
		public const string LOOKUP_SOURCE_FIELD_PROPERTY_NAME_DATATYPE = "DataType";
		public const string LOOKUP_SOURCE_FIELD_PROPERTY_NAME_SOURCE_FIELD = "SourceField";

		/// <summary>
		/// The stored value is "DONT_DELETE" even though the constant name reads DONOTDELETE, so
		/// stored data or a text search must use the value and not the name. The four values are
		/// all distinct, so a switch over them has no clashes.
		/// </summary>
		public const string ENUM_DELETE_ONSTART_DONOT_DELETE = "DONT_DELETE";
		public const string ENUM_DELETE_ONSTART_TRUNCATE = "TRUNCATE";
		public const string ENUM_DELETE_ONSTART_DELETE = "DELETE";
		public const string ENUM_DELETE_ONSTART_DELETE_CASCADE = "DELETE_CASCADE";

		/// <summary>
		/// DG_CLASS_CD is "DataGenerator" and does not share the "DG" prefix used by every
		/// CLASS_CODE_ value below. The two default batch strings are plain text with spaces.
		/// </summary>
		public const string DG_CLASS_CD				= "DataGenerator";
		public const string DEFAULT_BATCH_NAME		= "Batch 1";
		public const string DEFAULT_BATCH_COMMENTS	= "Default batch";

		/// <summary>
		/// The constant name says DESCRIPTION, but the key it produces is "Comment"; lookups by key
		/// must use "Comment".
		/// </summary>
		public const string PROPERTY_CODE_DESCRIPTION = "Comment";

		//PROPERTIES
		public const string FOLDER_OBJECT_INSPECTOR_PROPERTY_ICON_INDEX = "ObjectInspectorIconIndex";
		/// <summary>
		/// "PseudoRandom" and "IsConcurrent" also appear as BATCH_PROPERTY_NAME_IS_PSEUDORANDOM,
		/// BATCH_PROPERTY_NAME_IS_CONCURRENT and RUN_PROPERTY_NAME_IS_PSEUDORANDOM, so projects,
		/// batches and runs use identical key strings for these settings.
		/// </summary>
		public const string PROJECT_PROPERTY_NAME_SEQUENCES_TEXT = "SequencesText";
		public const string PROJECT_PROPERTY_NAME_DISPLAY_POPULATION_RULES = "DisplayPopulationRules";
		public const string PROJECT_PROPERTY_NAME_IS_PSEUDORANDOM = "PseudoRandom";
		public const string PROJECT_PROPERTY_NAME_IS_CONCURRENT = "IsConcurrent";

		/// <summary>
		/// "Text" is also the value of ABSTRACT_RECORDSET_PROPERTY_NAME_TEXT,
		/// ABSTRACT_CONNECTION_PROPERTY_NAME_TEXT and ABSTRACT_FIELD_PROPERTY_NAME_TEXT, and "Type"
		/// matches ABSTRACT_CONNECTION_PROPERTY_NAME_TYPE. The owning object, not the key, is what
		/// tells these apart.
		/// </summary>
		public const string ABSTRACT_CONSTRAINT_PROPERTY_NAME_TEXT = "Text";
		public const string ABSTRACT_CONSTRAINT_PROPERTY_NAME_TYPE = "Type";

		public const string ENUMERATION_CONSTRAINT_PROPERTY_NAME_VALUES = "Values";

		/// <summary>
		/// Low and High are separate keys, so each bound of a between constraint is read and
		/// written on its own.
		/// </summary>
		public const string BETWEEN_CONSTRAINT_PROPERTY_NAME_LOW = "Low";
		public const string BETWEEN_CONSTRAINT_PROPERTY_NAME_HIGH = "High";

		/// <summary>
		/// ReferencedTable and ReferencedFields are independent keys; nothing here ties the table
		/// name to the field list.
		/// </summary>
		public const string FOREIGN_KEY_CONSTRAINT_PROPERTY_NAME_REFERENCED_TABLE = "ReferencedTable";
		public const string FOREIGN_KEY_CONSTRAINT_PROPERTY_NAME_REFERENCED_FIELDS = "ReferencedFields";

		public const string CHECK_CONSTRAINT_PROPERTY_NAME_CHECK_CLAUSE = "CheckClause";

		public const string ABSTRACT_RECORDSET_CONSTRAINT_PROPERTY_NAME_FIELDS = "Fields";

		public const string ABSTRACT_RECORDSET_PROPERTY_NAME_TEXT = "Text";

		public const string ABSTRACT_CONNECTION_PROPERTY_NAME_TEXT = "Text";
		public const string ABSTRACT_CONNECTION_PROPERTY_NAME_TYPE = "Type";

		/// <summary>
		/// Field keys used for schema fields. "References", "ReferencedBy", "UniqueKeys" and
		/// "Default" recur in the RUN_FIELD_ and FIELD_ groups with the same strings.
		/// </summary>
		public const string ABSTRACT_FIELD_PROPERTY_NAME_TEXT = "Text";
		public const string ABSTRACT_FIELD_PROPERTY_NAME_COMMON_DATA_TYPE = "CommonDataType";
		public const string ABSTRACT_FIELD_PROPERTY_NAME_LENGTH = "Length";
		public const string ABSTRACT_FIELD_PROPERTY_NAME_SCALE = "Scale";
		public const string ABSTRACT_FIELD_PROPERTY_NAME_PRECISION = "Precision";
		public const string ABSTRACT_FIELD_PROPERTY_NAME_ORDINAL_NUMBER = "OrdinalNumber";
		/// <summary>
		/// "ReferencedByNames" and "ReferencedBy" differ only by suffix. Keys are compared whole,
		/// so one never matches the other.
		/// </summary>
		public const string ABSTRACT_FIELD_PROPERTY_NAME_REFERENCED_BY_NAMES = "ReferencedByNames";
		public const string ABSTRACT_FIELD_PROPERTY_NAME_REFERENCES = "References";
		public const string ABSTRACT_FIELD_PROPERTY_NAME_REFERENCED_BY = "ReferencedBy";
		public const string ABSTRACT_FIELD_PROPERTY_NAME_UNIQUE_KEYS = "UniqueKeys";
		public const string ABSTRACT_FIELD_PROPERTY_NAME_ALLOW_NULLS = "AllowNulls";
		public const string ABSTRACT_FIELD_PROPERTY_NAME_BASE_NATIVE_DATA_TYPE = "BaseNativeDataType";
		public const string ABSTRACT_FIELD_PROPERTY_NAME_NATIVE_DATA_TYPE = "NativeDataType";

		/// <summary>
		/// "AllowNullsText" is a separate key from "AllowNulls" above, so setting one does not
		/// change the other.
		/// </summary>
		public const string ABSTRACT_FIELD_PROPERTY_NAME_ALLOW_NULLS_TEXT = "AllowNullsText";
		public const string ABSTRACT_FIELD_PROPERTY_NAME_DEFAULT = "Default";
		public const string ABSTRACT_FIELD_PROPERTY_NAME_IS_UNIQUE = "IsUnique";
		public const string ABSTRACT_FIELD_PROPERTY_NAME_IS_PART_OF_UNIQUE = "IsPartOfUnique";
		/// <summary>
		/// These three names leave out the _NAME_ segment that most neighbours use, but their
		/// values are key strings of the same kind.
		/// </summary>
		public const string ABSTRACT_FIELD_PROPERTY_IS_SERVER_HANDLED = "IsServerHandled";
		public const string ABSTRACT_FIELD_PROPERTY_MAX_VALUE = "MaxValue";
		public const string ABSTRACT_FIELD_PROPERTY_MIN_VALUE = "MinValue";

		/// <summary>
		/// Same string as ABSTRACT_FIELD_PROPERTY_NAME_NATIVE_DATA_TYPE, so both constants address
		/// one key.
		/// </summary>
		public const string ABSTRACT_NATIVE_FIELD_PROPERTY_NAME_NATIVE_DATA_TYPE = "NativeDataType";

		public const string ABSTRACT_NATIVE_RECORDSET_PROPERTY_NAME_PHYSICAL_NAME = "PhysicalName";

		/// <summary>
		/// These are only key names; the connection string, user id, password and other values live
		/// wherever the keys are used, not in this class.
		/// </summary>
		public const string DB_CONNECTION_PROPERTY_NAME_CONNECTION_STRING = "ConnectionString"; 
		public const string DB_CONNECTION_PROPERTY_NAME_RDBMS = "RDBMS"; 
		public const string DB_CONNECTION_PROPERTY_NAME_TECHNOLOGY = "Technology";
		/// <summary>
		/// The display keys ("DisplayRDBMS", "DisplayTechnology") are separate strings from "RDBMS"
		/// and "Technology", so a displayed value and a stored value are kept under different keys.
		/// </summary>
		public const string DB_CONNECTION_PROPERTY_DISPLAY_NAME_RDBMS = "DisplayRDBMS";
		public const string DB_CONNECTION_PROPERTY_DISPLAY_NAME_TECHNOLOGY = "DisplayTechnology";
		public const string DB_CONNECTION_PROPERTY_NAME_USER_ID = "UserID"; 
		public const string DB_CONNECTION_PROPERTY_NAME_DATA_SOURCE = "DataSource"; 
		public const string DB_CONNECTION_PROPERTY_NAME_DATABASE = "Database"; 
		public const string DB_CONNECTION_PROPERTY_NAME_PASSWORD = "Password"; 
		public const string DB_CONNECTION_PROPERTY_NAME_CONNECTION_TYPE = "ConnectionType"; 
		public const string DB_CONNECTION_PROPERTY_NAME_PROVIDER = "Provider"; 

		/// <summary>
		/// The only key specific to text connections.
		/// </summary>
		public const string TEXT_CONNECTION_PROPERTY_NAME_DIRECTORY = "Directory";

		/// <summary>
		/// Separators, quote and null characters are stored under their own keys; the strings give
		/// no default for any of them.
		/// </summary>
		public const string FLAT_FILE_PROPERTY_NAME_RECORD_SEPARATOR = "RecordSeparator";
		public const string FLAT_FILE_PROPERTY_NAME_FIELD_SEPARATOR = "FieldSeparator";
		public const string FLAT_FILE_PROPERTY_NAME_QUOTE_CHARACTER = "QuoteCharacter";
		public const string FLAT_FILE_PROPERTY_NAME_FIELD_NAMES_IN_FIRST_LINE = "FieldNamesInFirstLine";
		public const string FLAT_FILE_PROPERTY_NAME_NULL_CHARACTER = "NullCharacter";
		public const string FLAT_FILE_PROPERTY_FILE_TYPE = "FileType";
		/// <summary>
		/// The constant name is spelled ALINGMENT while its value is "Alignment"; code must refer
		/// to the name as written.
		/// </summary>
		public const string FLAT_FILE_PROPERTY_ALINGMENT = "Alignment";
		public const string FLAT_FILE_PROPERTY_PADDING_CHARACTER = "PaddingCharacter";


		/// <summary>
		/// "PhysicalLength" and "FormatMask" are flat file field keys placed just ahead of the
		/// table keys.
		/// </summary>
		public const string FLAT_FILE_FIELD_PROPERTY_NAME_PHYSICAL_LENGTH = "PhysicalLength";
		public const string FLAT_FILE_FIELD_PROPERTY_NAME_FORMAT_MASK = "FormatMask";
		/// <summary>
		/// "CatalogOveride" and "OwnerOveride" are spelled this way in the values themselves, so
		/// stored keys must match that exact spelling.
		/// </summary>
		public const string DB_TABLE_PROPERTY_NAME_CATALOG = "Catalog";
		public const string DB_TABLE_PROPERTY_NAME_OWNER = "Owner";
		public const string DB_TABLE_PROPERTY_NAME_DB_TYPE = "DbType"; 
		public const string DB_TABLE_PROPERTY_NAME_CATALOG_OVERIDE = "CatalogOveride"; 
		public const string DB_TABLE_PROPERTY_NAME_OWNER_OVERIDE = "OwnerOveride"; 

        /// <summary>
        /// The only key in this class for the DB_FIELD_ group.
        /// </summary>
        public const string DB_FIELD_PROPERTY_REFERENCED_BY_AS_STRING = "ReferencedByAsString"; 

		/// <summary>
		/// "ForerunnersText" and "ForerunnerIds" repeat as RUN_PROPERTY_NAME_FORERUNNERS_TEXT and
		/// RUN_PROPERTY_NAME_FORERUNNER_IDS, and "Active" and "SequenceNumber" repeat for runs, so
		/// batch and run objects share these key strings.
		/// </summary>
		public const string BATCH_PROPERTY_NAME_ACTIVE = "Active"; 
		public const string BATCH_PROPERTY_NAME_SEQUENCE_NUMBER = "SequenceNumber";
		public const string BATCH_PROPERTY_NAME_IS_PSEUDORANDOM = "PseudoRandom";
		public const string BATCH_PROPERTY_NAME_IS_CONCURRENT = "IsConcurrent";
		public const string BATCH_PROPERTY_NAME_FORERUNNERS_TEXT = "ForerunnersText";
		public const string BATCH_PROPERTY_NAME_FORERUNNER_IDS = "ForerunnerIds";

		/// <summary>
		/// Run keys. The name and first-name pairs ("TargetName", "FirstTargetName", "SourceName",
		/// "FirstSourceName") are four distinct strings.
		/// </summary>
		public const string RUN_PROPERTY_NAME_SEQUENCE_NUMBER = "SequenceNumber"; 
		public const string RUN_PROPERTY_NAME_ACTIVE = "Active"; 
		public const string RUN_PROPERTY_NAME_TARGET = "Target";
		public const string RUN_PROPERTY_NAME_SOURCE = "Source"; 
		public const string RUN_PROPERTY_NAME_TARGET_NAME = "TargetName"; 
		public const string RUN_PROPERTY_NAME_SOURCE_NAME = "SourceName"; 
		public const string RUN_PROPERTY_NAME_FIRST_TARGET_NAME= "FirstTargetName"; 
		public const string RUN_PROPERTY_NAME_FIRST_SOURCE_NAME= "FirstSourceName"; 
		public const string RUN_PROPERTY_NAME_OPERATION = "Operation"; 
		public const string RUN_PROPERTY_NAME_TABLE_CREATION = "TableCreation"; 
		public const string RUN_PROPERTY_NAME_RECORD_COUNT = "RecordCount"; 
		public const string RUN_PROPERTY_NAME_COMMIT_COUNT = "CommitCount"; 
		/// <summary>
		/// "PrecedingScript", "QuitExpression" and "SkipExpression" are distinct keys with no
		/// shared prefix, so each must be named in full.
		/// </summary>
		public const string RUN_PROPERTY_NAME_PRECEDING_SCRIPT = "PrecedingScript"; 
		public const string RUN_PROPERTY_NAME_QUIT_EXPRESSION = "QuitExpression"; 
		public const string RUN_PROPERTY_NAME_SKIP_EXPRESSION = "SkipExpression"; 
		public const string RUN_PROPERTY_NAME_GLOBALS = "Globals";
		/// <summary>
		/// Each SQL step has two keys, for example "PreSQL" and "PreSQLText". The strings alone do
		/// not say how the two relate.
		/// </summary>
		public const string RUN_PROPERTY_NAME_PRE_SQL = "PreSQL"; 
		public const string RUN_PROPERTY_NAME_PRE_SQL_TEXT = "PreSQLText"; 
		public const string RUN_PROPERTY_NAME_POST_SQL = "PostSQL"; 
		public const string RUN_PROPERTY_NAME_POST_SQL_TEXT = "PostSQLText"; 
		/// <summary>
		/// "SourceConnection" also serves as FIELD_PROPERTY_NAME_SOURCE_CONNECTION.
		/// </summary>
		public const string RUN_PROPERTY_NAME_TARGET_CONNECTION = "TargetConnection";
		public const string RUN_PROPERTY_NAME_SOURCE_CONNECTION = "SourceConnection";
		/// <summary>
		/// This name has no _NAME_ segment, unlike its neighbours; its value is "UseParallelism".
		/// </summary>
		public const string RUN_PROPERTY_USE_PARALLELISM = "UseParallelism";
		public const string RUN_PROPERTY_NAME_FORERUNNERS_TEXT = "ForerunnersText";
		public const string RUN_PROPERTY_NAME_FORERUNNER_IDS = "ForerunnerIds";

		/// <summary>
		/// Run field keys. "Expression", "TemplateExpression" and "DisplayExpression" are three
		/// separate keys, and "PopulationRule" and "IsSimpleDisabled" match the FIELD_ group.
		/// </summary>
		public const string RUN_FIELD_PROPERTY_NAME_ACTIVE = "Active"; 
		public const string RUN_FIELD_PROPERTY_NAME_EXPRESSION = "Expression"; 
		public const string RUN_FIELD_PROPERTY_NAME_TEMPLATE_EXPRESSION = "TemplateExpression"; 
		public const string RUN_FIELD_PROPERTY_NAME_DISPLAY_EXPRESSION = "DisplayExpression"; 
		public const string RUN_FIELD_PROPERTY_NAME_NULL_PERCENT = "NullPercent"; 
		public const string RUN_FIELD_PROPERTY_NAME_DATA_TYPE = "DataType"; 
		public const string RUN_FIELD_PROPERTY_NAME_DEFAULT = "Default";
		public const string RUN_FIELD_PROPERTY_NAME_REFERENCED_BY = "ReferencedBy";
		public const string RUN_FIELD_PROPERTY_NAME_REFERENCES = "References";
		public const string RUN_FIELD_PROPERTY_NAME_UNIQUE_KEYS = "UniqueKeys";
		public const string RUN_FIELD_PROPERTY_NAME_POPULATION_RULE = "PopulationRule";
		public const string RUN_FIELD_PROPERTY_NAME_IS_SIMPLE_DISABLED = "IsSimpleDisabled";
		public const string RUN_FIELD_PROPERTY_NAME_TARGET_FIELD = "TargetField"; 
		public const string RUN_FIELD_PROPERTY_NAME_SOURCE_FIELD = "SourceField"; 
		public const string RUN_FIELD_PROPERTY_NAME_IS_PK = "IsPK"; 
		/// <summary>
		/// "IsPkUserModified" uses a lower-case "k", while "IsPK" and "IsSchemaPK" use capitals;
		/// ordinal comparison treats the casing as significant.
		/// </summary>
		public const string RUN_FIELD_PROPERTY_NAME_IS_PK_USER_MODIFIED = "IsPkUserModified"; 
		public const string RUN_FIELD_PROPERTY_NAME_IS_SCHEMA_PK = "IsSchemaPK"; 
		public const string RUN_FIELD_PROPERTY_NAME_LOOKUP = "Lookup";

		/// <summary>
		/// Set apart from the other RUN_ keys, but its value "PseudoRandom" equals the project and
		/// batch keys of the same meaning.
		/// </summary>
		public const string RUN_PROPERTY_NAME_IS_PSEUDORANDOM = "PseudoRandom";

		//CUSTOM LIST
		public const string CUSTOM_LIST_PROPERTY_NAME_FIELDS = "Fields";
		/// <summary>
		/// Custom list keys. "Fields" and "RecordCount" also appear as
		/// ABSTRACT_RECORDSET_CONSTRAINT_PROPERTY_NAME_FIELDS and RUN_PROPERTY_NAME_RECORD_COUNT.
		/// </summary>
		public const string CUSTOM_LIST_PROPERTY_NAME_RECORD_COUNT = "RecordCount";
		public const string CUSTOM_LIST_PROPERTY_NAME_SOURCE_TYPE = "SourceType";
		public const string CUSTOM_LIST_PROPERTY_NAME_SOURCE_CONNECTION_STRING = "SourceConnectionString";
		public const string CUSTOM_LIST_PROPERTY_NAME_SOURCE_TABLE_NAME = "SourceTableName";
		public const string CUSTOM_LIST_PROPERTY_NAME_EXTERNAL_TABLE_NAME = "ExternalTableName";
		public const string CUSTOM_LIST_PROPERTY_NAME_DATA_SCHEMA = "DataSchema";
		public const string CUSTOM_LIST_PROPERTY_NAME_DATA = "Data";
		public const string CUSTOM_LIST_PROPERTY_NAME_SYNCHRONIZED = "Synchronized";

		/// <summary>
		/// "Active" and "IsActive" are both present and are different keys.
		/// </summary>
		public const string FIELD_PROPERTY_NAME_ACTIVE = "Active";
		public const string FIELD_PROPERTY_NAME_ARGUMENTS = "Arguments";
		public const string FIELD_PROPERTY_NAME_CONNECTION = "Connection";
		public const string FIELD_PROPERTY_NAME_CUSTOM_LIST = "CustomList";
		public const string FIELD_PROPERTY_NAME_DATA_TYPE = "DataType";
		public const string FIELD_PROPERTY_NAME_DICTIONARY = "Dictionary";
		public const string FIELD_PROPERTY_NAME_IS_ACTIVE = "IsActive";
		public const string FIELD_PROPERTY_NAME_IS_AUTO_SCROLLED = "IsAutoScrolled";
		public const string FIELD_PROPERTY_NAME_IS_CACHED = "IsCached";
		public const string FIELD_PROPERTY_NAME_IS_USED = "IsUsed";
		public const string FIELD_PROPERTY_NAME_FIELD_LENGTH = "FieldLength";
		/// <summary>
		/// "Nulls" and "NullPercent" are separate keys; "NullPercent" also matches
		/// RUN_FIELD_PROPERTY_NAME_NULL_PERCENT.
		/// </summary>
		public const string FIELD_PROPERTY_NAME_NULLS = "Nulls";
		public const string FIELD_PROPERTY_NAME_NULL_PERCENT = "NullPercent";
		/// <summary>
		/// "MaxRunRecords" and "MinRunRecords" reappear as LOOKUP_PROPERTY_NAME_MAX_RUN_RECORDS and
		/// LOOKUP_PROPERTY_NAME_MIN_RUN_RECORDS.
		/// </summary>
		public const string FIELD_PROPERTY_NAME_MAX_RUN_RECORDS = "MaxRunRecords";
		public const string FIELD_PROPERTY_NAME_MIN_RUN_RECORDS = "MinRunRecords";
		public const string FIELD_PROPERTY_NAME_IS_MEASURED = "IsMeasured";
		public const string FIELD_PROPERTY_NAME_DEFAULT = "Default";
		public const string FIELD_PROPERTY_NAME_EXPRESSION = "Expression";
		public const string FIELD_PROPERTY_NAME_IS_SIMPLE_DISABLED = "IsSimpleDisabled";
		public const string FIELD_PROPERTY_NAME_QUERY = "Query";
		public const string FIELD_PROPERTY_NAME_REFERENCED_BY = "ReferencedBy";
		public const string FIELD_PROPERTY_NAME_REFERENCES = "References";
		public const string FIELD_PROPERTY_NAME_RETURN_TYPE = "ReturnType";
		public const string FIELD_PROPERTY_NAME_SOURCE_CONNECTION = "SourceConnection";
		public const string FIELD_PROPERTY_NAME_SOURCE_TYPE = "SourceType";
		public const string FIELD_PROPERTY_NAME_SOURCE = "Source";
		public const string FIELD_PROPERTY_NAME_TABLE = "Table";

		/// <summary>
		/// "ReferencesTableName" and "ReferencesColumnName" split a reference into two keys, unlike
		/// the single "References" key above.
		/// </summary>
		public const string FIELD_PROPERTY_NAME_UNIQUE_KEYS = "UniqueKeys";
		public const string FIELD_PROPERTY_NAME_IS_UNIQUE = "IsUnique";
		public const string FIELD_PROPERTY_NAME_POPULATION_RULE = "PopulationRule";
		public const string FIELD_PROPERTY_NAME_REFERENCES_TABLE_NAME = "ReferencesTableName";
		public const string FIELD_PROPERTY_NAME_REFERENCES_COLUMN_NAME = "ReferencesColumnName";
		public const string FIELD_PROPERTY_NAME_EXPRESSION_TEMPLATE_REFERENCE = "ExpressionTemplateReference";

		//SEQUENCE
		public const string SEQUENCE_PROPERTY_NAME_START = "Start";
		/// <summary>
		/// Sequence keys; "IsUsed" equals FIELD_PROPERTY_NAME_IS_USED.
		/// </summary>
		public const string SEQUENCE_PROPERTY_NAME_STEP = "Step";
		public const string SEQUENCE_PROPERTY_NAME_CURRENT_VALUE = "CurrentValue";
		public const string SEQUENCE_PROPERTY_NAME_IS_USED = "IsUsed";

		//CUSTOM LIST LOOKUP
		public const string LOOKUP_PROPERTY_NAME_CONNECTION_NAME = "ConnectionName";
		/// <summary>
		/// Lookup keys. "SubsetPCT" ends in capitals, and "IsMeasured" and "IsUnique" match the
		/// FIELD_ group strings.
		/// </summary>
		public const string LOOKUP_PROPERTY_NAME_SOURCE_NAME = "SourceName";
		public const string LOOKUP_PROPERTY_NAME_SOURCE_TYPE = "SourceType";
		public const string LOOKUP_PROPERTY_NAME_IS_MEASURED = "IsMeasured";
		public const string LOOKUP_PROPERTY_NAME_IS_UNIQUE = "IsUnique";
		public const string LOOKUP_PROPERTY_NAME_MIN_RUN_RECORDS = "MinRunRecords";
		public const string LOOKUP_PROPERTY_NAME_MAX_RUN_RECORDS = "MaxRunRecords";
		public const string LOOKUP_PROPERTY_NAME_DISTRIBUTION = "Distribution";
		public const string LOOKUP_PROPERTY_NAME_SUBSET_PCT = "SubsetPCT";

		//LOOK UP
		public const string LOOKUP_SOURCE_PROPERTY_NAME_CONNECTION = "Connection";
		/// <summary>
		/// "Query" is also the value of LOOKUP_SOURCE_QUERY, FIELD_PROPERTY_NAME_QUERY and
		/// FIELD_PROPERTY_NAME_QUERY's lookup counterparts, so a bare "Query" string can mean
		/// either a key or a source kind.
		/// </summary>
		public const string LOOKUP_SOURCE_PROPERTY_NAME_RECORD_SET = "RecordSet";
		public const string LOOKUP_SOURCE_PROPERTY_NAME_QUERY = "Query";

		// Code Classes in xml Data.xsd
		public const string CLASS_CODE_ABSTRACT_CONNECTION						= "DGAbstractConnection";
		/// <summary>
		/// Every CLASS_CODE_ value starts with "DG".
		/// </summary>
		public const string CLASS_CODE_ABSTRACT_CONSTRAINT						= "DGAbstractConstraint";
		public const string CLASS_CODE_ABSTRACT_FIELD							= "DGAbstractField";
		public const string CLASS_CODE_ABSTRACT_NATIVE_FIELD					= "DGAbstractNativeField";
		public const string CLASS_CODE_DB_FIELD									= "DGDbField";
		public const string CLASS_CODE_FLAT_FILE_FIELD							= "DGFlatFileField";		
		public const string CLASS_CODE_FLOW_OBJECT_VARIABLE						= "DGFlowObjVariable";
		public const string CLASS_CODE_FLOW_OBJECT_VARIABLE_FOLDER				= "DGFlowObjVariablesFolder";
		public const string CLASS_CODE_SEQUENCES_FOLDER							= "DGSequencesFolder";

		//Abstract - DGAbstractRecordSetConstraint Family Classes
		public const string CLASS_CODE_ABSTRACT_FIELD_CONSTRAINT				= "DGAbstractFieldConstraint";
		/// <summary>
		/// The record set and constraint class codes, for example "DGAbstractRecordSet" and
		/// "DGBetweenConstraint", are distinct from one another.
		/// </summary>
		public const string CLASS_CODE_ABSTRACT_RECORDSET						= "DGAbstractRecordSet";
		public const string CLASS_CODE_ABSTRACT_NATIVE_RECORDSET				= "DGAbstractNativeRecordSet";
		public const string CLASS_CODE_ABSTRACT_RECORDSET_CONSTRAINT			= "DGAbstractRecordSetConstraint";
		public const string CLASS_CODE_BETWEEN_CONSTRAINT						= "DGBetweenConstraint";
		public const string CLASS_CODE_ENUMERATION_CONSTRAINT					= "DGEnumerationConstraint";
		public const string CLASS_CODE_PRIMARY_KEY_CONSTRAINT					= "DGPrimaryKeyConstraint";
		public const string CLASS_CODE_FOREIGN_KEY_CONSTRAINT					= "DGForeignKeyConstraint";
		public const string CLASS_CODE_UNIQUE_CONSTRAINT						= "DGUniqueConstraint";
		public const string CLASS_CODE_CHECK_CONSTRAINT							= "DGCheckConstraint";

        /// <summary>
        /// Folder class codes end in "Folder". This group is indented with spaces while the lines
        /// around it use tabs.
        /// </summary>
        public const string CLASS_CODE_ABSTRACT_CONSTRAINTS_FOLDER = "DGAbstractRecordSetConstraintsFolder";
        public const string CLASS_CODE_ABSTRACT_FIELDS_FOLDER							= "DGAbstractFieldsFolder";
        public const string CLASS_CODE_DB_FIELDS_FOLDER							= "DGDbFieldsFolder";
        public const string CLASS_CODE_FILE_FIELDS_FOLDER							= "DGFlatFileFieldsFolder";
		public const string CLASS_CODE_CUSTOM_FUNCTION_ARGUMENT					= "DGCustomFunctionArgument";
		public const string CLASS_CODE_ARGUMENTS_FOLDER							= "DGArgumentsFolder";
		public const string CLASS_CODE_BATCH									= "DGBatch";
		public const string CLASS_CODE_BATCHES_FOLDER							= "DGBatchesFolder";
		public const string CLASS_CODE_CONSTRAINT								= "DGConstraint";
		public const string CLASS_CODE_CONSTRAINTS_FOLDER						= "DGConstraintsFolder";
		public const string CLASS_CODE_CUSTOM_FUNCTION							= "DGCustomFunction";
		public const string CLASS_CODE_CUSTOM_FUNCTIONS_FOLDER					= "DGCustomFunctionsFolder";
		public const string CLASS_CODE_CUSTOM_LIST								= "DGCustomList";
		public const string CLASS_CODE_CUSTOM_LIST_FIELD						= "DGCustomListField";
		public const string CLASS_CODE_CUSTOM_LISTS_FOLDER						= "DGCustomListsFolder";
		public const string CLASS_CODE_CUSTOM_LIST_FIELDS_FOLDER				= "DGCustomListFieldsFolder";
		/// <summary>
		/// "LookUp" with a capital U here and in "DGLookUp", but "DGLookupsFolder" further down
		/// uses a lower-case u; exact-case comparisons must follow each value as written.
		/// </summary>
		public const string CLASS_CODE_CUSTOM_LIST_LOOKUP						= "DGCustomListLookUp";
		public const string CLASS_CODE_CUSTOM_LIST_LOOKUPS_FOLDER 				= "DGCustomListLookUpsFolder";
		public const string CLASS_CODE_DATA_FOLDER								= "DGDataFolder";
		public const string CLASS_CODE_DIC_LOOKUPS_FOLDER  						= "DGDictionaryLookUpsFolder";
		public const string CLASS_CODE_DB_CONNECTION							= "DGDbConnection";
		public const string CLASS_CODE_TEXT_CONNECTION							= "DGTextConnection";
		public const string CLASS_CODE_DB_CONNECTIONS_FOLDER					= "DGDbConnectionsFolder";
		/// <summary>
		/// Same value as CLASS_CODE_CUSTOM_FUNCTIONS_FOLDER, so the two names are interchangeable
		/// when compared by value.
		/// </summary>
		public const string CLASS_CODE_DG_CUSTOM_FNCTIONS_FOLDER 				= "DGCustomFunctionsFolder";
		public const string CLASS_CODE_DEF_CONNECTIONS_FOLDER  					= "DGDefaultConnectionsFolder";
		public const string CLASS_CODE_FOLDER									= "DGFolder";
		public const string CLASS_CODE_FUNCTIONS_FOLDER  						= "DGFunctionsFolder";
		public const string CLASS_CODE_LOOKUP									= "DGLookUp";
		public const string CLASS_CODE_LOOKUPS_FOLDER							= "DGLookupsFolder";
		public const string CLASS_CODE_LOOKUP_BASE_SOURCE						= "DGBaseLookUpSource";
		public const string CLASS_CODE_LOOKUP_QUERY_SOURCE						= "DGLookUpQuerySource";
		public const string CLASS_CODE_LOOKUP_FIELD								= "DGLookUpSourceField";
		public const string CLASS_CODE_LOOKUP_FIELDS_FOLDER						= "DGLookUpSourceFieldsFolder";
		public const string CLASS_CODE_OPTIONS									= "DGOptions";
		public const string CLASS_CODE_PROJECT									= "DGProject";
		public const string CLASS_CODE_PROJECTS_FOLDER							= "DGProjectsFolder";
		public const string CLASS_CODE_RUN										= "DGRun";
		public const string CLASS_CODE_RUN_FIELD								= "DGRunField";
		public const string CLASS_CODE_RUN_FIELDS_FOLDER						= "DGRunFieldsFolder";
		public const string CLASS_CODE_RUN_CONSTRAINTS_FOLDER					= "DGRunConstraintsFolder";
		public const string CLASS_CODE_LOG_CONNECTION							= "DGSessionLogConnection";
		public const string CLASS_CODE_TABLE									= "DGTable";
		public const string CLASS_CODE_FLAT_FILE								= "DGFlatFile";
		public const string CLASS_CODE_TREND									= "DGTrend";
		public const string CLASS_CODE_TRENDS_FOLDER							= "DGTrendsFolder";
		public const string CLASS_CODE_DICTIONARIES_FOLDER						= "DGDictionariesFolder";
		public const string CLASS_CODE_DICTIONARY								= "DGDictionary";
		public const string CLASS_CODE_SESSIONS_LOG_FOLDER						= "DGSessionsLogFolder";
		/// <summary>
		/// Same value as CLASS_CODE_DB_CONNECTIONS_FOLDER, "DGDbConnectionsFolder".
		/// </summary>
		public const string CLASS_CODE_CONNECTIONS_FOLDER						= "DGDbConnectionsFolder";
		public const string CLASS_CODE_PROJECT_LOOKUP							= "DGProjectLookUp";

		//Lookup Sources
		public const string LOOKUP_SOURCE_TABLE_VIEW = "Table/View";
		/// <summary>
		/// The source kinds are human-readable text containing "/" and spaces; "Query" matches
		/// LOOKUP_SOURCE_PROPERTY_NAME_QUERY.
		/// </summary>
		public const string LOOKUP_SOURCE_CUSTOM_LIST_DICTIONARY = "Custom List/Dictionary";
		public const string LOOKUP_SOURCE_QUERY = "Query";

		//Client Actions Codes
		public const string ACTION_CODE_RUN = "Run";
		/// <summary>
		/// Client action codes are distinct from one another, so a switch over them has no
		/// duplicate labels.
		/// </summary>
		public const string ACTION_CODE_SYNCHRONIZE = "Synchronize";
		public const string ACTION_CODE_SMART_POPULATION = "SmartPopulation";
		public const string ACTION_CODE_ARRANGE = "Arrange";
		public const string ACTION_CODE_CLEAR_GENERATION_RULES = "ClearGenerationRules";
		public const string ACTION_CODE_SHOW_HIDE_INACTIVE = "ShowHideInactive";
		public const string ACTION_CODE_CHECK_ALL = "CheckAll";
		public const string ACTION_CODE_UNCHECK_ALL = "UncheckAll";
		public const string ACTION_CODE_VIEW_DATA = "ViewData";		
		public const string ACTION_CODE_DELETE_DATA = "DeleteData";		

		/// <summary>
		/// The project "new object" actions share the "ProjectNew" prefix, followed by the kind of
		/// object.
		/// </summary>
		public const string ACTION_CODE_PROJECT_NEW_PROJECT = "ProjectNewProject";
		public const string ACTION_CODE_PROJECT_NEW_CONNECTION = "ProjectNewConnection";
		public const string ACTION_CODE_PROJECT_NEW_BATCH = "ProjectNewBatch";
		public const string ACTION_CODE_PROJECT_NEW_RUN = "ProjectNewRun";
		public const string ACTION_CODE_PROJECT_NEW_CUSTOM_LIST = "ProjectNewCustomList";
		public const string ACTION_CODE_PROJECT_NEW_LOOKUP = "ProjectNewLookUp";
		public const string ACTION_CODE_PROJECT_NEW_CUSTOM_FUNCTION = "ProjectNewCustomFunction";

		/// <summary>
		/// The only action code for reports.
		/// </summary>
		public const string ACTION_CODE_EXCEL_REPORT = "ExcelReport";
		
		//Options: Used to persists options in xml file
		public const string OPTION_RUN_MAIN_WIZARD_ON_STARTUP				= "RunMainWizardOnStartup";
		/// <summary>
		/// Option keys. Some values differ from their names: OPTION_AUTO_SAVE_RUN is
		/// "AutoSaveBeforeRun", OPTION_AUTO_SWITCH_LOG is "AutoSwitchLogFolder", and
		/// OPTION_RUN_PROPERTIES_LOG_ENABLED is "LogGenerationProperties".
		/// </summary>
		public const string OPTION_SHOW_MAIN_WIZARD_WELCOME_PAGE			= "ShowMainWizardWelcomePage";
		public const string OPTION_SHOW_MAIN_WIZARD_FINISH_PAGE 			= "ShowMainWizardFinishPage";
		public const string OPTION_DEFAULT_TOP_RECORDS						= "DefaultTopRecords";
		public const string OPTION_DEFAULT_RECORD_COUNT						= "DefaultRecordCount";
		public const string OPTION_DEFAULT_COMMIT_COUNT						= "DefaultCommitCount";
		public const string OPTION_SESSION_LAST_DAYS						= "SessionLastDays";
		public const string OPTION_LAST_SESSION_COUNT						= "LastSessionCount";
		public const string OPTION_SYNCHRONIZE_OPEN_PROJECT					= "SynchronizeOpenProject";
		public const string OPTION_LOG_AUTO_REFRESH_ENABLED					= "LogAutoRefreshEnabled";
		public const string OPTION_LOG_AUTO_REFRESH_INTERVAL				= "LogAutoRefreshInterval";
		/// <summary>
		/// Persisted options are found by these values, so renaming a value leaves previously saved
		/// options under the old key.
		/// </summary>
		public const string OPTION_AUTO_SAVE_RUN							= "AutoSaveBeforeRun";
		public const string OPTION_AUTO_SWITCH_LOG							= "AutoSwitchLogFolder";
		public const string OPTION_RUN_PROPERTIES_LOG_ENABLED				= "LogGenerationProperties";
        public const string OPTION_RUN_PROPERTIES_LOG_PATH					= "GenerationPropertiesLogFile";
		public const string OPTION_AUTO_TRUNCATE							= "AutoTruncate";
		public const string OPTION_SHOW_CONFIRMATION_DEBUG_DIALOG			= "ShowConfirmationDebugDialog";
		public const string OPTION_SHOW_CONFIRMATION_EXPRESSION_DIALOG		= "ShowConfirmationExpressionDialog";
		public const string OPTION_SHOW_GENERATING_COMPLETED_MESSAGE		= "ShowGeneratingCompletedMessage";
		public const string OPTION_TEMPORARY_DIRECTORY						= "TemporaryDirectory";
		/// <summary>
		/// "ServerSettings" sits alongside "ServerName" and "ServerPort"; SERVER_SETTINGS_TEMPLATE
		/// below joins a name and a port.
		/// </summary>
		public const string OPTION_SERVER_SETTINGS							= "ServerSettings";
		public const string OPTION_SERVER_NAME								= "ServerName";
		public const string OPTION_SERVER_PORT								= "ServerPort";
		/// <summary>
		/// Flat file defaults are kept as options, separate from the FLAT_FILE_PROPERTY_ keys that
		/// belong to each flat file.
		/// </summary>
		public const string OPTION_FLAT_FILE_TYPE							= "FlatFileType";
		public const string OPTION_FLAT_FILE_FIELD_NAMES_IN_FIRST_LINE		= "FlatFileFieldNamesInFirstLine";
		public const string OPTION_FLAT_FILE_FIELD_DELIMITER				= "FlatFileFieldDelimiter";
		public const string OPTION_FLAT_FILE_TEXT_QUALIFIER					= "FlatFileTextQualifier";
		public const string OPTION_FLAT_FILE_ROW_DELIMITER					= "FlatFileRowDelimiter";
		public const string OPTION_FLAT_FILE_REPLACE_NULL					= "FlatFileReplaceNull";
		public const string OPTION_FLAT_FILE_EXTENSION						= "FlatFileExtension";
		public const string OPTION_FLAT_FILE_FIELD_DATETIME_FORMAT_MASK		= "FlatFileFieldDatetimeFormatMask";

		//Templates arguments
		public const string TEMPLATE_ARG_NAME_LOOKUP		= "LookUpName";

		//Contextual Help: base help in client ini file
		public const string HELP_CUSTOM_CODE_FUNCTION		= "name={0};kind={1};type={2}";

		/// <summary>
		/// DOMAIN_RUN_OPERATION names the domain whose values follow. DOMAIN_VALUE_REPLACE holds
		/// "INSERT", not "REPLACE"; "SCRAMBLING" is the one value here with no TABLE_OPERATION_
		/// counterpart.
		/// </summary>
		public const string DOMAIN_RUN_OPERATION = "DGTableOperation";
		public const string DOMAIN_VALUE_APPEND = "APPEND";
		public const string DOMAIN_VALUE_REPLACE = "INSERT";
		public const string DOMAIN_VALUE_UPDATE = "UPDATE";
		public const string DOMAIN_VALUE_SCRAMBLING = "SCRAMBLING";
		/// <summary>
		/// DOMAIN_TABLE_CREATION names the domain that takes "REAL" or "PSEUDO".
		/// </summary>
		public const string DOMAIN_TABLE_CREATION = "DGTableCreation";
		public const string DOMAIN_VALUE_REAL = "REAL";
		public const string DOMAIN_VALUE_PSEUDO = "PSEUDO";

		/// <summary>
		/// There are nine entries, ordered from smallest to largest unit; index 0 is
		/// "Milliseconds", index 2 is "Minutes" and index 8 is "Years". "Quarter" is singular while
		/// the others are plural. As a static field rather than a const, the array is created once
		/// and shared, so writing an element changes it for every reader.
		/// </summary>
		public static string[] TimeUnits = new String[] {
															"Milliseconds",
															"Seconds",
															"Minutes",
															"Hours",
															"Days",
															"Weeks",
															"Months",
															"Quarter",
															"Years"
														};
		/// <summary>
		/// The braces are part of the text. Used as a string.Format format string, it would throw
		/// FormatException, because "{Binary Data}" is not a valid placeholder.
		/// </summary>
		public const string TEXT_BINARY_DATA = "{Binary Data}";
		/// <summary>
		/// With string.Format, {0} takes the server name and {1} the port; "localhost" and 8080
		/// give "localhost:8080".
		/// </summary>
		public const string SERVER_SETTINGS_TEMPLATE = "{0}:{1}";
		#endregion Const



		/// <summary>
		/// The class has no instance members, so an instance would carry no data.
		/// </summary>
		private CxDGConst()
		{
		}
	}
}
