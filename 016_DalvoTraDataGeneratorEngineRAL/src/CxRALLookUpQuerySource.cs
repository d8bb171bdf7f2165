/*
 * Validates a lookup source that draws its values from a query. The query text comes from the
 * wrapped entity, and validation merges this object's own findings with those of the base lookup
 * source.
 */
using System.Collections;
using DalvoTra.Utils;
using DalvoTra.DataGenerator.Entity;

namespace DalvoTra.DataGenerator.Engine.RAL
{
	public class CxRALLookUpQuerySource : CxRALAbstractLookUpSource {
		private CxLookUpQuerySource m_Source;

		public string Query
		{
			get
			{
				return m_Source.Query; 
			}
		}

		public CxRALLookUpQuerySource(CxLookUpQuerySource source, CxRALRepository repository)
			:base(source,repository)
		{
			m_Source = source;
		}

		public override CxEngineValidationResultRecord ValidateSelf(string parentFullName)
		{
			CxRALValidationResultRecord result = new CxRALValidationResultRecord(ObjectId,Name);

			// Only an empty query is checked, and the message names the parent lookup through
			// parentFullName.
			if(CxValidationChecks.IsEmptyString(Query))
			{
				ExResourceMsg error = ExResourceMsg.CreateMessage("RAL_034");
				error.SetParameter("LOOKUP_NAME",parentFullName);
				result.Errors.Add(error);
			}

			return result;
		}

		public override IList ValidateAll(string parentFullName)
		{
			CxEngineValidationResultRecord localResult = ValidateSelf(parentFullName);
			ArrayList resultList = new ArrayList();
			if(!localResult.IsEmpty)
			{
				resultList.Add(localResult);
			}

			IList res;
			res = base.ValidateAll(parentFullName);
			if(res != null)
			{
				// Base results are tagged with this object's context before merging; a null from
				// the base means it found nothing.
				AddToContext(res);
				resultList.AddRange(res);
			}

			// Callers get null, not an empty list, when there are no findings.
			if(resultList.Count == 0)
				return null;

			return resultList;
		}
	}
}
