/*
 * Side used by a flat file's Alignment setting: right or left.
 */
namespace DalvoTra.Data.File
{
	public enum NxFileFieldAlignment	{	Right,	Left		};
}
