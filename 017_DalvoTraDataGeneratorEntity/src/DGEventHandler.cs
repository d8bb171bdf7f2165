/*
 * Event delegates, one for population prompts and one for general data generator events.
 */
using DalvoTra.Repository;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Entity
{
	public delegate void DxPopulationPromptEventHandler(object sender, CxPopulationPromptEventArgs e);

	public delegate void DxDGEventHandler(object sender, CxDGEventArgs e);
}
