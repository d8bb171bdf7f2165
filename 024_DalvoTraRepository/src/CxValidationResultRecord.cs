/*
 * Gathers the error and warning messages from validating one repository object. The second
 * constructor adds at most one of each and skips empty messages.
 */
using System.Collections;

using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	public class CxValidationResultRecord
	{
		protected CxRepositoryObject m_Object;
		/// <summary>
		/// Errors and Warnings return these same live lists, so callers can append more messages
		/// through them.
		/// </summary>
		protected ArrayList          m_Errors = new ArrayList();
		protected ArrayList          m_Warnings = new ArrayList();

		public CxValidationResultRecord(CxRepositoryObject obj)
		{
			m_Object = obj;
		}

		public CxValidationResultRecord(CxRepositoryObject obj, string errorMessage, string warningMessage) : this(obj)
		{
			if(errorMessage.NotEmpty())
				m_Errors.Add(errorMessage);
			if(warningMessage.NotEmpty())
				m_Warnings.Add(warningMessage);
		}

		public CxRepositoryObject Object
		{
			get { return m_Object; }
		}

		public IList Errors
		{
			get { return m_Errors; }
		}

		public IList Warnings
		{
			get { return m_Warnings; }
		}
	}
}
