/*
 * Property exception whose message ComposeErrorMessage builds from the property and the given
 * text.
 */
using DalvoTra.Utils;

namespace DalvoTra.Repository {
	public class ExRepositoryPropertyException : ExBaseRepositoryPropertyException {

		public ExRepositoryPropertyException(CxAbstractProperty property, string errorMessage) : 
			base(property, ComposeErrorMessage(property, errorMessage)) {
		}
	}
}
