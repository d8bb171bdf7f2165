// Stand-in for Sybase's ASE data provider (Sybase.Data.AseClient).
namespace Sybase.Data.AseClient
{
	/// <summary>
	/// ASE's own types a parameter can be sent as.
	/// </summary>
	public enum AseDbType
	{
		BigInt,
		Binary,
		Bit,
		Char,
		Date,
		DateTime,
		Decimal,
		Image,
		Integer,
		Money,
		NChar,
		NVarChar,
		Numeric,
		Real,
		SmallDateTime,
		SmallInt,
		Text,
		Time,
		TinyInt,
		UniChar,
		UniText,
		UniVarChar,
		UnsignedBigInt,
		VarBinary,
		VarChar
	}
}
