/// <summary>
/// The native window handle type of the Windows API, handled only through pointers.
/// </summary>
public struct HWND__
{
}
