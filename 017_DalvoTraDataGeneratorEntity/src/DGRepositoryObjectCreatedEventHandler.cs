/*
 * Event delegate whose argument is a CxDGRepositoryObjectCreatedEventArgs.
 */
using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.DataGenerator.Entity
{
	public delegate void DxDGRepositoryObjectCreatedEventHandler(object sender, CxDGRepositoryObjectCreatedEventArgs e);
}
