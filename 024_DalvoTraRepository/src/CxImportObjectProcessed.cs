using System.Xml;

namespace DalvoTra.Repository
{
	/// <summary>
	/// An object created or reused by an import, with the element it was read from.
	/// </summary>
	public class CxImportObjectProcessed
	{
		public CxRepositoryObject Object;
		public XmlElement Element;

		public CxImportObjectProcessed(CxRepositoryObject obj, XmlElement element)
		{
			Object = obj;
			Element = element;
		}
	}
}
