/*
 * Read-only description of one column: its name, logical type, length, scale, precision,
 * nullability and native type names.
 */
namespace DalvoTra.Data
{
	public interface IxField
	{
		string				Name								{get;				}
		NxLogicalDataType	LogicalDataType						{get;}
		int				Length								{get;}
		int				Scale								{get;}
		int				Precision							{get;}
		bool				AllowNulls							{get;}
		string				BaseNativeDataType					{get;}
		string				NativeDataType						{get;}
	}
}
