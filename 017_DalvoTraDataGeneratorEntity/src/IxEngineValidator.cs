/*
 * Validation contracts. An engine validator checks itself and returns one record, or checks
 * everything it covers and returns a list, given its parent's full name. Its expression validator
 * checks proposed expression text for custom functions, globals, run fields, run quit and
 * generation rules.
 */
using System.Collections;

namespace DalvoTra.DataGenerator.Entity
{
	public interface IxEngineValidator
	{
		IxExpressionValidator ExpressionValidator
		{
			get;
		}

		CxEngineValidationResultRecord ValidateSelf(string parentFullName);
		IList ValidateAll(string parentFullName);
	}

	public interface IxExpressionValidator
	{
		void ValidateCustomFunction(CxCustomFunction function, string newExpression, ICollection newArgNames, bool IsGlobal);
		void ValidateProjectGlobals(string newExpression);
		void ValidateBatchGlobals(CxBatch batch, string newExpression);
		void ValidateRunGlobals(CxRun run, string newExpression);
		void ValidateRunField(CxRun run, CxRunField field, string newExpression);
		void ValidateRunQuit(CxRun run, string newExpression);
		void ValidateAutoGenerationRule(string expression);
	}
}
