/*
 * Contract for a validator that checks one run and returns its validation result record.
 */
using DalvoTra.DataGenerator.Entity;

namespace DalvoTra.DataGenerator.Engine.RAL
{
	public interface IxRunValidator
	{
		CxEngineValidationResultRecord Validate(CxRALRun run);
	}
}
