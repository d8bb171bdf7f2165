using System;

namespace DalvoTra.DataGenerator.Entity
{
	public enum NxSmartPopulationMode
	{
		Default,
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

	public enum NxDeleteDataOnStart
	{
		DoNotDelete,
		Truncate,
		Delete,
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

	public enum NxRunOperation
	{
		Replace,
		Append,
		Update,
		Scrambling
	}

	public enum NxRunTableCreation
	{
		UseExistingTable,
		CreateIfDoesNotExist,
		AlwaysRecreate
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
	}

	public enum NxLookUpSourceType
	{
		Dictionary,
		CustomList,
		Table,
		FlatFile,
		Query,
		Undefined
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
