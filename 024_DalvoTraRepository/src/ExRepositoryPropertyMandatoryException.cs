/*
 * Signals that a property must not be empty. The message quotes the property's caption.
 */
using DalvoTra.Utils;

namespace DalvoTra.Repository {
	public class ExRepositoryPropertyMandatoryException : ExBaseRepositoryPropertyException {

		public ExRepositoryPropertyMandatoryException(CxAbstractProperty prop) : 
			base(prop, "Property \"" + GetPropertyCaption(prop) + "\" could not be empty." ) {
		}
	}
}
