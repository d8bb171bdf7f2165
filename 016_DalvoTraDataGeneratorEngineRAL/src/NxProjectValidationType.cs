/*
 * Single-bit values from 1 to 32, so validation kinds can be combined with bitwise OR.
 */
namespace DalvoTra.DataGenerator.Engine.RAL
{
	public enum NxProjectValidationType
	{
		ValidateMinimal = (0x1 << 0),
		ValidateAllTargets = (0x1 << 1),
		ValidateDefaultTargets = (0x1 << 2),
		ValidateSpecifiedTargets = (0x1 << 3),
		ValidateSources = (0x1 << 4),
		ValidateSample = (0x1 << 5)
	}
}
