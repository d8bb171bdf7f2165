/*
 * Names the two console commands: generating data and deleting data.
 */
namespace DalvoTra.DataGenerator.DGC
{

public enum NxConsoleCommand
{
	GenerateData ,
	DeleteData,
}
}
