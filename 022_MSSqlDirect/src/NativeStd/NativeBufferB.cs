namespace NativeStd
{
    /// <summary>
    /// A native std::wstring of the C++ runtime, handled only through pointers.
    /// </summary>
    public struct NativeBufferB
    {
    }
}
