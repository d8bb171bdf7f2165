/*
 * Serializable pair of a field index and a value; an array of them describes a filter in which the
 * field at FieldInx must equal FieldValue.
 */
using System;

namespace DalvoTra.LookUpLibrary
{
	/// <summary>
	/// Summary description for CxLookUpParameter.
	/// </summary>
	[Serializable]
	public class CxLookUpParameter
	{
		int m_FieldInx;


		object m_FieldValue;


		public int FieldInx
		{
			get
			{
				return m_FieldInx;
			}
			set
			{
				m_FieldInx = value;
			}
		}


		public object FieldValue
		{
			get
			{
				return m_FieldValue;
			}
			set
			{
				m_FieldValue = value;
			}
		}

		public CxLookUpParameter(int fieldInx, object fieldValue)
		{
			m_FieldInx = fieldInx;
			m_FieldValue = fieldValue;
		}
	}
}
