/*
 * Specializes the string property so its value length comes from its descriptor.
 */
using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	public class CxMemoProperty : CxStringProperty
	{
		public CxMemoProperty(CxRepositoryObject owner,CxPropertyDesc desc) : base(owner,desc)
		{
				 	}


		protected override int GetValueLength()
		{
			// Any negative descriptor length, for example -1, is reported as 0.
			if (m_Desc.ValueLength >= 0)
				return m_Desc.ValueLength;
			else
				return 0;
		}


	} //class CxMemoProperty
} //namespace 
