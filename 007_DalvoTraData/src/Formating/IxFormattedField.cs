/*
 * A field description that also carries a format mask string.
 */
namespace DalvoTra.Data.Formating
{
	public interface IxFormattedField : IxField
	{
		string					FormatMask							{get;}
	}
}
