/*
 * Persistent lookup row that keeps every column as a string, storing null as an empty string, and
 * inserts itself into its source buffer when constructed. GetConvertedValues turns the strings
 * back into typed values through that buffer.
 */
using Perst;

namespace DalvoTra.LookUpLibrary.PerstImpl
{
	/// <exclude/>
	public class CxLookUpRecord:Persistent
	{
		private CxLookUpSourceBuffer m_Buffer;
		public int RecordId;
		private string[] m_Values;
		
		public string[] StringValues
		{
			get{return m_Values;}
		}

		public CxLookUpRecord()
		{}
		
		public CxLookUpRecord(CxLookUpSourceBuffer buffer,int recId,object[] colValues)
		{
			m_Buffer=buffer;
			
			m_Values=new string[colValues.Length];
			for(int i=0;i!=colValues.Length;i++)
			{
				if(colValues[i]==null)
				{
					m_Values[i]="";
				}
				else
				{
					m_Values[i]=colValues[i].ToString();
				}
			}
			RecordId=recId;
			m_Buffer.Add(this);
		}

		public void GetConvertedValues(object[] values)
		{
			m_Buffer.ConvertValues(this.StringValues,values);
		}
	}
}
