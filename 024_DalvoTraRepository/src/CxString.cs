using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	/// <summary>
	/// A string that compares and hashes without regard to case, for use as a Hashtable key.
	/// </summary>
	public class CxString
	{
		protected string m_Value;

		public CxString(string value)
		{
			m_Value = Nvl(value);
		}

		/// <summary>
		/// Returns "" for null.
		/// </summary>
		public static string Nvl(string s)
		{
			return CxUtils.Nvl(s);
		}

		public override bool Equals(object obj)
		{
			return obj is CxString && string.Compare(m_Value, ((CxString)obj).m_Value, true) == 0;
		}

		public override int GetHashCode()
		{
			return m_Value.ToUpperInvariant().GetHashCode();
		}

		public override string ToString()
		{
			return m_Value;
		}
	}
}
