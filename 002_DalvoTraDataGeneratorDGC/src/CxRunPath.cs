/*
 * Holds a batch name and a run name as two public fields.
 */
namespace DalvoTra.DataGenerator.DGC
{
	public class CxRunPath 
	{
        public string BatchName;
		public string RunName;
	}
}
