namespace DalvoTra.LookUpLibrary.PerstImpl
{
	/// <summary>
	/// Search key of a CxLookUpIndex: filter values held as strings the way CxLookUpRecord holds
	/// record values, so null and DBNull become "".
	/// </summary>
	public class CxLookUpRecordKey
	{
		private string[] m_KeyValues;

		/// <summary>
		/// One string for each filter value, in the order of the index's fields.
		/// </summary>
		public string[] StringKeyValues
		{
			get{return m_KeyValues;}
		}

		/// <summary>
		/// The key needs nothing of the buffer it searches: record values are strings already.
		/// </summary>
		public CxLookUpRecordKey(CxLookUpSourceBuffer buffer,object[] values)
		{
			m_KeyValues=new string[values.Length];
			for(int i=0;i!=values.Length;i++)
			{
				m_KeyValues[i]=(values[i]==null) ? "" : values[i].ToString();
			}
		}
	}
}
