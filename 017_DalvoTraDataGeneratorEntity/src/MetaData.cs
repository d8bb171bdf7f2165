/*
 * Named, grouped item with a description and text to insert.
 */
namespace DalvoTra.DataGenerator.Entity
{
	public struct MetaData
	{
		public string name;
		public string description;
		public string textToInsert;
		public string groupName;
	}
}
