using System.Xml;
using DalvoTra.Data;
using DalvoTra.Data.DbSchemaDescription;
using DalvoTra.Repository;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Entity
{
	public class CxDictionariesFolder: CxRecordSetConnection
	{
        public CxDictionariesFolder(CxRepositoryObjectDesc objDesc)
            : base(objDesc)
        {
        }

        /// <summary>
        /// Custom lists read from XML under this folder are loaded as dictionaries.
        /// </summary>
        protected override string GetClassCodeForXmlChild(XmlElement element, string classCd)
        {
			// always treat global items as dictionaries, preventing for exporting global items and their fields in the global update functionality
			if (classCd == "DGCustomList")
			{
				return "DGDictionary";
			}
            return base.GetClassCodeForXmlChild(element, classCd);
        }

        /// <summary>
        /// Returns true for all actions while predefined items cannot be edited.
        /// </summary>
        public override bool GetActionState(CxRepositoryAction action, NxRepositoryActionState state, bool currentState)
        {
            // read-only predefined global items folder
            if (!this.Repository.EditPredefinedItems)
                return true;

            return base.GetActionState(action, state, currentState);
        }
    }
}
