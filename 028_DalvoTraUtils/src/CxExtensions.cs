namespace DalvoTra.Utils
{
	/// <summary>
	/// Extension forms of CxUtils methods.
	/// </summary>
	public static class CxExtensions
	{
		public static bool GetBool(this NxBoolEx value, bool initialValue)
		{
			return CxUtils.GetBool(value, initialValue);
		}

		public static bool GetBool(this NxBoolEx value)
		{
			return CxUtils.GetBool(value);
		}
	}
}
