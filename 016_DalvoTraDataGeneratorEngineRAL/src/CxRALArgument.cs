using DalvoTra.Utils;

using DalvoTra.Repository;
using DalvoTra.DataGenerator.Entity;
using DalvoTra.DataGenerator.Engine.Common;

namespace DalvoTra.DataGenerator.Engine.RAL
{
	/// <summary>
	/// Represents a RAL of a custom function argument.
	/// </summary>
	public class CxRALArgument : CxRALMemoryRALObject
	{
		private CxCustomFunctionArgument m_Arg;

		// CxRALArgument(CxCustomFunctionArgument, CxRALRepository)
		//
		// PURPOSE: a constructor
		//
		public CxRALArgument(CxCustomFunctionArgument arg, CxRALRepository repository)
			: base(arg, repository)
		{
			// The name-based constructor leaves m_Arg null.
			m_Arg = arg;
		}

		public CxRALArgument(string name, CxRALRepository repository) : 
			base(name, repository)
		{
			m_Arg = null;
		}

		// CxEngineValidationResultRecord ValidateSelf(string)
		//
		// PURPOSE: It verifies the self object only.
		public override CxEngineValidationResultRecord ValidateSelf(string parentFullName)
		{
			CxRALValidationResultRecord validationResult = new CxRALValidationResultRecord(this);
			// An empty name returns at once; the message gets the function's name from the parent.
			if (CxValidationChecks.IsEmptyString(Name))
			{
				ExResourceMsg msg = ExResourceMsg.CreateMessage("RAL_028", "FUNCTION_NAME", parentFullName);
				validationResult.Errors.Add(msg);
				return(validationResult);
			}
			// The result is not used; only the empty-name check raises messages.
			MakeFullName(parentFullName);
			return(validationResult);
		}

	} // end of class CxRALArgument
} // end of namespace
