/*
 * A named object that exposes its list of fields.
 */
using System.Collections;

namespace DalvoTra.Data
{
	public interface IxFieldsContainer
	{
		string					Name								{get;}
		IList					Fields								{get;}
	}
}
