/*
 * Copies validation results from engine records into a caller-supplied list. Each error or warning
 * message on an engine record becomes its own CxValidationResultRecord for the repository object
 * that the record names, found by id in the repository. AddMessages runs the warning pass before
 * the error pass, so all warnings added in one call come before all errors in smResult.
 */
using System.Collections;

using DalvoTra.Utils;
using DalvoTra.Repository;

using DalvoTra.DataGenerator.Functions;
using DalvoTra.DataGenerator.Utils;

namespace DalvoTra.DataGenerator.Entity
{
	public class CxEntityUtils
	{
		public static bool AddMessages(CxRepository repo,IList smResult,IList ralResult)
		{
			AddWarnings(repo, smResult, ralResult);
			// Only the error pass decides the returned flag, so a batch with warnings but no
			// errors still yields true.
			bool result = AddErrors(repo, smResult, ralResult);
			return result;
		}
		public static bool AddErrors(CxRepository repo,IList smResult,IList ralResult)
		{
			bool result=true;
			CxEngineValidationResultRecord ralRecord=null;
			CxValidationResultRecord smRecord=null;
			CxRepositoryObject obj=null;
			string msg="";

			// Nothing is added and true is returned when either list is null or the engine list is
			// empty.
			if(ralResult != null && smResult != null && ralResult.Count > 0)
			{
				for(int i=0;i<ralResult.Count;i++)
				{
					ralRecord=(CxEngineValidationResultRecord)ralResult[i];
					if(ralRecord != null && ralRecord.Errors != null && ralRecord.Errors.Count > 0)
					{
						// False as soon as one engine record carries at least one error, whatever
						// the other records hold.
						result=false;
						for(int j=0;j<ralRecord.Errors.Count;j++)
						{
							// One output record per message: an engine record with three errors
							// adds three records, each pointing at the same object.
							obj= repo.GetObjectById(ralRecord.ObjectId);
							msg=((ExResourceMsg)ralRecord.Errors[j]).Message;
							smRecord=new CxValidationResultRecord(obj);
							smRecord.Errors.Add(msg);
							smResult.Add(smRecord);
						}
					}
				}
			}

			return result;
		}
		public static bool AddWarnings(CxRepository repo,IList smResult,IList ralResult)
		{
			bool result=true;
			CxEngineValidationResultRecord ralRecord=null;
			CxValidationResultRecord smRecord=null;
			CxRepositoryObject obj=null;
			string msg="";

			if(ralResult != null && smResult != null && ralResult.Count > 0)
			{
				for(int i=0;i<ralResult.Count;i++)
				{
					ralRecord=(CxEngineValidationResultRecord)ralResult[i];
					if(ralRecord != null && ralRecord.Warnings != null && ralRecord.Warnings.Count > 0)
					{
						result=false;
						for(int j=0;j<ralRecord.Warnings.Count;j++)
						{
							obj=repo.GetObjectById(ralRecord.ObjectId);
							msg=((ExResourceMsg)ralRecord.Warnings[j]).Message;
							smRecord = new CxValidationResultRecord(obj);
							smRecord.Warnings.Add(msg);
							smResult.Add(smRecord);
						}
					}
				}
			}

			return result;
		}
	}
}
