using System;

namespace DalvoTra.Data
{
	/// <summary>
	/// Unknown is the value for types that map to none of the others.
	/// </summary>
	public enum NxLogicalDataType			{	Integer						,String						,Decimal					,Datetime					,Binary						,Boolean					,Guid						,Unknown					}
	public enum NxFileType					{	CSV							,FixedLength				}

	public enum NxConnectionOpenType
	{
		Select,Insert,Update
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
