/*
 * Callback that takes a progress message text and returns a flag.
 */
namespace DalvoTra.Data
{
	public delegate bool DxProgressHandler(string message);
}
