using System;

namespace DalvoTra.DataGenerator.Entity
{
	public enum NxSmartPopulationMode
	{
		Default,
		AutomaticallyDetect = Default,
		DataGeneration,
		DataScrambling
	}

	/// <summary>
	/// Flags can be combined with bitwise OR, for example OverwriteManual | PromptToOverwrite =
	/// 0x5.
	/// </summary>
	[Flags]
	public enum NxSmartPopulationOptions
	{
		None = 0x0,
		OverwriteManual = 0x1,
		OverwriteAuto = 0x2,
		PromptToOverwrite = 0x04,
		IncludeEqualExpressions = 0x08,
		IgnoreReferences = 0x10,
		IgnoreDataTypeRules = 0x20,
		IgnoreColumnNameRules = 0x40,
	}

	/// <summary>
	/// Combinable flags. All is its own bit rather than the union of the other values.
	/// </summary>
	[Flags]
	public enum NxClearGenerationRuleOptions
	{
		None = 0x0,
		All = 0x1,
		Reference = 0x2,
		DataType = 0x04,
		ColumnName = 0x08,
		Manual = 0x10,
	}

	public enum NxSeparatorType
	{
		None,
		Tabulator,
		Comma,
		Semicolon, 
		Space
	}

	public enum NxPopulationRuleKind
	{
		Unknown,
		Reference,
		DataType,
		ColumnName,
		ServerHandled,
		NotSupported,
		Manual
	}

	public enum NxClearTableDataOptions
	{
		None,
		Truncate,
		Delete,
	}

	/// <summary>
	/// The names after Delete are other callers' names of the same three values.
	/// </summary>
	public enum NxDeleteDataOnStart
	{
		DoNotDelete,
		Truncate,
		Delete,
		None = DoNotDelete,
		No = DoNotDelete,
		All = Truncate,
		TruncateThenInsert = Truncate,
		DeleteThenInsert = Delete,
	}

	public enum NxPopulationConstraintMatch
	{
		Any,
		Primary,
		Unique,
		PrimaryOrUnique,
		Reference,
		Check,
		None
	}

	/// <summary>
	/// Enum values are the indexes into m_ConstraintTypeNames (CxAbstractConstraint); both must
	/// stay in the same order.
	/// </summary>
	public enum NxConstraintType
	{
		Between,
		Enumeration,
		Check,
		ForeignKey,
		Unique,
		PrimaryKey
	}

	public enum NxRecordSetType
	{
		Table,
		FlatFile,
		Run,
		CustomList,
		LookUp
	}//NxRecordSetType

	public enum NxDisplayType
	{
		Text,
		JScript
	}

	[Flags]
	public enum NxMapToRecordSetOptions
	{
		None = 0x0,
		DoNotAddNewFields = 0x1,
	}

	public enum NxPopulationPromptEventResult
	{
		Skip,
		Overwrite,
		SkipAll,
		OverwriteAll,
		Cancel
	}

	/// <summary>
	/// The numeric values rise with severity, so states can be compared to find the worst one.
	/// </summary>
	public enum NxRepositoryObjectState
	{
		Valid = 0,
		Warning = 1,
		Invalid = 2
	}

	public enum NxFieldType
	{
		FlatFileField = 0,
		DbField = 1,
		RunField = 2,
		CustomListField = 3,
		LookUpField = 4,
	}

	/// <summary>
	/// Selects which column of a type map is read or matched.
	/// </summary>
	public enum NxDbTypeMappingTarget
	{
		Database = 0,
		Population = 1,
		Business = 2,
	}

	/// <summary>
	/// The values are the indexes of the stored names (CxRun); Insert and Scramble are the
	/// engine's names of Replace and Scrambling.
	/// </summary>
	public enum NxRunOperation
	{
		Replace,
		Append,
		Update,
		Scrambling,
		Insert = Replace,
		Scramble = Scrambling
	}

	/// <summary>
	/// The values are the indexes of the stored names (CxRun); None and DoNotCreate are other
	/// names of UseExistingTable, DropCreate of AlwaysRecreate.
	/// </summary>
	public enum NxRunTableCreation
	{
		UseExistingTable,
		CreateIfDoesNotExist,
		AlwaysRecreate,
		None = UseExistingTable,
		DoNotCreate = UseExistingTable,
		DropCreate = AlwaysRecreate
	}

	/// <summary>
	/// Default is the same value as OrdinalNumber, 0x02. All is 0x03.
	/// </summary>
	[Flags]
	public enum NxRecordSetFieldInitOptions
	{
		None = 0x00,
		Constraints = 0x01,
		OrdinalNumber = 0x02,
		All = Constraints | OrdinalNumber,
		Default = OrdinalNumber,
	}

	[Flags]
	public enum NxRecordSetInitOptions
	{
		None = 0x00,
		Constraints = 0x01,
		Name = 0x02,
		Description = 0x04,
		All = Constraints | Name | Description,
		/// <summary>
		/// Default and NameAndDescription share the value 0x06.
		/// </summary>
		Default = Name | Description,
		NameAndDescription = Name | Description,
		/// <summary>
		/// Steps of Init that a record set may leave out of its base's Init.
		/// </summary>
		LoadRecordSetData = 0x08,
		LoadRecordSetFields = 0x10,
		LookForSameUser = 0x20,
		WriteRecords = 0x40,
	}

	/// <summary>
	/// The upper-case names are the engine's names, of the same values: the engine reads NA (a
	/// dictionary) as a simple list too. BigTable is a kind of its own that no look-up here has.
	/// </summary>
	public enum NxLookUpSourceType
	{
		Dictionary,
		CustomList,
		Table,
		FlatFile,
		Query,
		Undefined,
		BigTable,
		NA = Dictionary,
		SIMPLE_LIST = CustomList,
		TABLE = Table,
		FILE = FlatFile,
		QUERY = Query
	}

	public enum NxLookUpReturnType
	{
		Sequential,
		Random
	}

	public enum NxAbstractConnectionType
	{
		Db,
		Text,
		Repository,
	}
}
