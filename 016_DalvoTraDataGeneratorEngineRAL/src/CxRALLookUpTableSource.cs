using System.Collections;
using DalvoTra.Data;

using DalvoTra.Utils;

using DalvoTra.DataGenerator.Entity;

using DalvoTra.DataGenerator.Functions;
using DalvoTra.DataGenerator.Engine.Common;

namespace DalvoTra.DataGenerator.Engine.RAL
{
	/// <summary>
	/// Represents RAL object which describes a lookup source
	/// which is a native SQL table.
	/// </summary> 
	public class CxRALLookUpTableSource : CxRALAbstractLookUpTableSource
	{
		private CxLookUpBaseSource m_Source;
		private CxRALConnection m_Connection;
		private string m_Table;

		public override string Table
		{
			get { return(m_Table); }
		}

		/// <summary>
		/// Constructs an instance of <see cref="CxRALLookUpTableSource"/> object for given parameters
		/// </summary>
		/// <param name="table">name of the table containing lookup values</param>        
		/// <param name="fields">collection of source fields used in the lookup operation</param>
		/// <param name="repository">an instance of <see cref="CxRALRepository"/> object containing environment for the object</param>
		/// <param name="connection">an instance of <see cref="CxRALConnection"/> object that represents parameters for native connection</param>
		public CxRALLookUpTableSource
			(string table, CxRALLookUpSourceField[] fields, CxRALRepository repository, CxRALConnection connection) :
			base(fields, repository)
		{
			m_Table = table;
			m_Connection = connection;
		}

		/// <summary>
		/// Constructs an instance of <see cref="CxRALLookUpTableSource"/> object for an instance of
		/// <see cref="CxLookUpBaseSource"/>.
		/// </summary>
		/// <param name="source">
		/// The description of table to lookup: an instance of <see cref="CxLookUpBaseSource"/>
		/// </param>
		/// <param name="repository">an instance of <see cref="CxRALRepository"/> object containing environment for the object</param>
		public CxRALLookUpTableSource(CxLookUpBaseSource source, CxRALRepository repository) :
			base(source, repository)
		{
			m_Source = (CxLookUpBaseSource) source;
			// The table name is taken from the physical storage full name; this constructor leaves
			// the connection null.
			m_Table = m_Source.SourceRecordSet.PhysicalStorageFullName;
		}
		
		/// <summary>
		/// Only the table name is checked here; field checks come from the base class.
		/// </summary>
		public override CxEngineValidationResultRecord  ValidateSelf(string parentFullName)
		{
			CxRALValidationResultRecord validationResult = new CxRALValidationResultRecord(this);
			if(CxValidationChecks.IsEmptyString(Table))
			{
				// The parent name is passed in as the lookup name, so the message names the owning
				// lookup rather than this source.
				ExResourceMsg msg = ExResourceMsg.CreateMessage("RAL_032");
				msg.SetParameter("LOOKUP_NAME", parentFullName);
				validationResult.Errors.Add(msg);
			}
			return(validationResult);
		}

		public override IList ValidateAll(string parentFullName)
		{
			CxEngineValidationResultRecord validationResult = ValidateSelf(parentFullName);

			ArrayList resultList = new ArrayList();
			if(!validationResult.IsEmpty)
			{
				resultList.Add(validationResult);
			}
			// Own result goes first, base results follow, so the list order matches the check
			// order.
			IList list = base.ValidateAll(parentFullName);
			if (list != null)
			{
				AddToContext(list);
				resultList.AddRange(list);
			}
			// Null when no record was produced.
			return((resultList.Count == 0) ? null : resultList);
		}

	} // end of class CxRALLookUpTableSource
} // end of namespace
