using DalvoTra.Utils;

using DalvoTra.Repository;
using DalvoTra.DataGenerator.Entity;
using DalvoTra.DataGenerator.Engine.Common;

namespace DalvoTra.DataGenerator.Engine.RAL
{
	/// <summary>
	/// Represents a lookup source field RAL object.
	/// </summary>
	public class CxRALLookUpSourceField : CxRALMemoryRALObject
	{
		private CxLookUpSourceField m_Field;
		private bool m_IsUsed;

		/// <summary>
		/// Gets parameter name.
		/// </summary>
		/// <value>Parameter name.</value>
		public string ParameterName
		{
			// Only valid for the field-based constructor; m_Field is null after the name-based
			// one.
			get { return(m_Field.ParameterName); }
		}

		// CxRALLookUpSourceField(CxLookUpSourceField, CxRALRepository)
		//
		// PURPOSE: a constructor
		//
		public CxRALLookUpSourceField(CxLookUpSourceField field, CxRALRepository repository) : 
			base(field, repository)
		{
			m_Field = field;
		}

		/// <summary>
		/// Used for fields built from a bare name, which have no stored field object behind them.
		/// </summary>
		public CxRALLookUpSourceField(string fieldName, bool isUsed, CxRALRepository repository) : 
			base(fieldName, repository)
		{
			m_IsUsed = isUsed;
		}

	} // end of class CxRALLookUpSourceField
} // end of namespace
