/*
 * Signals that an object cannot be refreshed. The message is the object's caption, " cannot be
 * refreshed.", a line break, then the reason.
 */
using DalvoTra.Data;
using DalvoTra.Utils;
using System.Xml.XPath;

namespace DalvoTra.Repository {
	public class ExObjectRefreshException : ExBaseRepositoryObjectException {
		public ExObjectRefreshException(CxRepositoryObject obj, string reason) :
			base(obj, GetObjectDisplayCaption(obj) + " cannot be refreshed.\r\n" + reason ) {
		}
	}
}
