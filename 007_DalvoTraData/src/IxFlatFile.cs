/*
 * Describes a flat file's layout: CSV or fixed-length type, field and record separators, quoting,
 * null marker, padding character, alignment, and whether the first line holds field names.
 */
using DalvoTra.Data.File;

namespace DalvoTra.Data
{
	public interface IxFlatFile : IxFieldsContainer
	{
		string				Name								{get;}
		NxFileFieldAlignment	Alignment							{get;}
		bool				FieldNamesInFirstLine				{get;}
		NxFileType 			FileType							{get;}
		string 				FieldSeparator						{get;}

		string 				NullCharacter						{get;}
		char 				PaddingCharacter					{get;}
		string				QuoteCharacter						{get;}
		string				RecordSeparator						{get;}
	}
}
