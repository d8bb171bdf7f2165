using DalvoTra.DataGenerator.Utils;
using DalvoTra.Repository;

namespace DalvoTra.DataGenerator.Entity
{
	/// <summary>
	/// Helpers for the repository objects a template expression refers to.
	/// </summary>
	public class CxTemplateUtil
	{
		private CxTemplateUtil()
		{
		}

		/// <summary>
		/// The project look-up named by the expression's LookUpName argument, so that a field
		/// keeps a reference to the look-up its rule reads from. Null without a project, an
		/// expression, such an argument, or a look-up of that name.
		/// </summary>
		public static CxRepositoryObject GetTemplateLookUp(CxProject project, CxTemplateExpression expression)
		{
			if (project == null || expression == null || expression.GetArgument(CxDGConst.TEMPLATE_ARG_NAME_LOOKUP) == null)
			{
				return null;
			}
			string name = (string)expression[CxDGConst.TEMPLATE_ARG_NAME_LOOKUP];
			if (project.LookUps != null)
			{
				foreach (CxRepositoryObject lookUp in project.LookUps)
				{
					if (lookUp.Name == name) return lookUp;
				}
			}
			return null;
		}
	}
}
