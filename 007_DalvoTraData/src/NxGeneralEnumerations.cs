using System;

namespace DalvoTra.Data
{
	/// <summary>
	/// Unknown is the value for types that map to none of the others.
	/// Callers name some types in other ways; such a name is an alias of the type with the same
	/// meaning. The names of one value stand together in value order, with the type's own name where
	/// Enum.ToString's binary search over the sorted names lands, so ToString gives Integer, String,
	/// Decimal ... (the names TypeMapper.xml and TypeMap.xml use) on Mono and .NET alike.
	/// </summary>
	public enum NxLogicalDataType
	{
		Int = Integer, Integer = 0, WholeNumber = Integer,
		Char = String, String = 1, Character = String, ldtChar = String,
		Decimal = 2, Number = Decimal,
		Date = Datetime, Datetime = 3, DateTime = Datetime, ldDateTime = Datetime, ldtDateTime = Datetime,
		Blob = Binary, ldtBinary = Binary, Binary = 4,
		Boolean = 5,
		UniqueID = Guid, Guid = 6,
		Unknown = 7, NotSupported = Unknown
	}
	public enum NxFileType					{	CSV							,FixedLength				}

	/// <summary>
	/// The other names are aliases callers use for the same kinds of opening.
	/// </summary>
	public enum NxConnectionOpenType
	{
		Select,Insert,Update,
		Reader = Select, ForReading = Select,
		Inserter = Insert, ForWriting = Insert, Write = Insert, coInsert = Insert, itmStorageInserter = Insert, Manual = Insert,
		Updater = Update, itmStorageUpdater = Update
	}
	public enum NxColumnTypeCompatibility
	{
		/// <summary>
		/// InsufficientLength means the types match but the target is too short for the values.
		/// </summary>
		Compatible,
		Incompatible,
		InsufficientLength
	}
}
