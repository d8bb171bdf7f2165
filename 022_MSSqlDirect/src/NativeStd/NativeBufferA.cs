namespace NativeStd
{
    /// <summary>
    /// A native std::string of the C++ runtime, handled only through pointers.
    /// </summary>
    public struct NativeBufferA
    {
    }
}
