/*
 * Checks user-edited expressions by compiling them with a CxJSCodeGenerator bound to the
 * validator's CxRALProject, without saving the edits to the stored entities. These expressions
 * include custom functions, globals, run fields, quit and skip conditions, and auto-generation
 * rules. Most methods wrap the entity in its RAL counterpart, put the candidate text into a Tmp
 * property, compile, and clear that property in a finally block, so a rejected draft does not
 * remain on the object. Only Validate(CxRALRun) catches ExCompilationError; it turns the error
 * into a result record through BuildRALValidationMessage. The other methods do not catch compile
 * exceptions, so these reach the caller.
 */
using System.Collections;

using DalvoTra.DataGenerator.Entity;
using DalvoTra.DataGenerator.Engine.RAL;
using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.DataGenerator.Engine
{
	/// <summary>
	/// CxExpressionValidator
	/// </summary>
	public class CxExpressionValidator : IxExpressionValidator
	{
		/// <summary>
		/// Shared by every instance method of this validator, so anything written to it, such as
		/// TmpGlobals, is seen by later compilations.
		/// </summary>
		private CxRALProject m_Project;
		private CxRALProject RALProject
		{
			get
			{
				return m_Project;
			}
		}

		/// <summary>
		/// Builds a repository from the project and then the RAL project over it, so each validator
		/// created this way has its own RAL model.
		/// </summary>
		public CxExpressionValidator(CxProject project)
		{
			CxRALRepository repository = new CxRALRepository(project);
			m_Project = new CxRALProject(project, repository);
		}
		/// <summary>
		/// Reuses a RAL project the caller already holds, so Tmp values set here are written to the
		/// caller's object.
		/// </summary>
		public CxExpressionValidator(CxRALProject project)
		{
			m_Project = project;
		}

		/// <summary>
		/// Returns null when the run compiles. On ExCompilationError it returns a record, keyed by
		/// the run's id and name, that holds one error message. Other exceptions propagate.
		/// </summary>
		public CxEngineValidationResultRecord Validate(CxRALRun run)
		{
			CxJSCodeGenerator codeGenerator = new CxJSCodeGenerator(RALProject, null);
			try
			{
				codeGenerator.CompileRuns(new object[] {run});
			}
			catch (ExCompilationError ex)
			{
				ExResourceMsg errorMessage = BuildRALValidationMessage(ex);
				CxEngineValidationResultRecord record = new CxEngineValidationResultRecord(run.ObjectId,run.Name);
				record.Errors.Add(errorMessage);
				return record;
			}
			return null;
		}

		/// <summary>
		/// Static, because it builds its own repository from the function and does not need this
		/// validator's project.
		/// </summary>
		public static void ValidateRepositoryCustomFunction(CxCustomFunction function, string newExpression, ICollection newArgNames)
		{
			CxRALRepository repository = new CxRALRepository(function);

			CxRALCustomFunction ralFunction = new CxRALCustomFunction(function,repository,true);
			ralFunction.TmpExpression = newExpression;
			// When newArgNames is null, TmpArgs is not set.
			if (newArgNames != null)
			{
				ArrayList argList = new ArrayList ();
				foreach (string arg in newArgNames)
					argList.Add(new CxRALArgument(arg, repository));
				ralFunction.TmpArgs = argList;
			}
			try
			{
				CxJSCodeGenerator.CompileRepositoryCustomFunction(ralFunction);
			}
			finally
			{
				// Only the draft expression is cleared. The RAL function is local, so the draft
				// argument list is dropped with it.
				ralFunction.TmpExpression = null;
			}
		}

		public void ValidateProjectCustomFunction(CxCustomFunction function, string newExpression, ICollection newArgNames)
		{
			CxJSCodeGenerator codeGenerator = new CxJSCodeGenerator(RALProject, null);
			CxRALCustomFunction ralFunction = new CxRALCustomFunction(function, RALProject.Repository, false);
			ralFunction.TmpExpression = newExpression;
			if (newArgNames != null)
			{
				ArrayList argList = new ArrayList ();
				foreach (string arg in newArgNames)
					argList.Add(new CxRALArgument(arg,RALProject.Repository));
				ralFunction.TmpArgs = argList;
			}
			try
			{
				codeGenerator.CompileProjectCustomFunction(ralFunction);
			}
			finally
			{
				ralFunction.TmpExpression = null;
			}
		}

		/// <summary>
		/// IsGlobal chooses between the repository-level check, which uses its own repository, and
		/// the project-level check, which uses RALProject.Repository.
		/// </summary>
		public void ValidateCustomFunction(CxCustomFunction function, string newExpression, ICollection newArgNames, bool IsGlobal)
		{
			if (IsGlobal)
				ValidateRepositoryCustomFunction(function, newExpression, newArgNames);
			else
				ValidateProjectCustomFunction(function, newExpression, newArgNames);
		}

		public void ValidateProjectGlobals(string newExpression)
		{
			CxJSCodeGenerator codeGenerator = new CxJSCodeGenerator(RALProject, null);
			// This writes to the shared project object, so the finally block below is what keeps a
			// rejected globals draft from affecting later compilations by this validator.
			RALProject.TmpGlobals = newExpression;

			try
			{
				codeGenerator.CompileFlowGlobals(RALProject);
			}
			finally
			{
				RALProject.TmpGlobals = null;
			}
		}

		public void ValidateBatchGlobals(CxBatch batch, string newExpression)
		{
			CxJSCodeGenerator codeGenerator = new CxJSCodeGenerator(RALProject, null);
			CxRALFlow ralBatch = new CxRALFlow(batch, RALProject.Repository);
			ralBatch.TmpGlobals = newExpression;

			try
			{
				codeGenerator.CompileFlowGlobals(ralBatch);
			}
			finally
			{
				ralBatch.TmpGlobals = null;
			}
		}

		public void ValidateRunGlobals(CxRun run, string newExpression)
		{
			CxJSCodeGenerator codeGenerator = new CxJSCodeGenerator(RALProject, null);
			CxRALRun ralRun = new CxRALRun(run, RALProject.Repository);
			ralRun.TmpGlobals = newExpression;

			try
			{
				codeGenerator.CompileRunGlobals(ralRun);
			}
			finally
			{
				ralRun.TmpGlobals = null;
			}
		}

		public void ValidateRunField(CxRun run, CxRunField field, string newExpression)
		{
			CxJSCodeGenerator codeGenerator = new CxJSCodeGenerator(RALProject, null);
			CxRALRun ralRun = new CxRALRun(run, RALProject.Repository);
			// The field is wrapped on its own and carries the draft. The run is passed alongside
			// it as context for CompileRunField.
			CxRALField ralField = new CxRALField(field, RALProject.Repository);
			ralField.TmpExpression = newExpression;

			try
			{
				codeGenerator.CompileRunField(ralRun, ralField);
			}
			finally
			{
				ralField.TmpExpression = null;
			}
		}

		public void ValidateRunQuit(CxRun run, string newExpression)
		{
			CxJSCodeGenerator codeGenerator = new CxJSCodeGenerator(RALProject, null);
			CxRALRun ralRun = new CxRALRun(run, RALProject.Repository);
			ralRun.TmpQuitExpression = newExpression;

			try
			{
				codeGenerator.CompileRunQuit(ralRun);
			}
			finally
			{
				ralRun.TmpQuitExpression = null;
			}
		}

		public void ValidateRunSkip(CxRun run, string newExpression)
		{
			CxJSCodeGenerator codeGenerator = new CxJSCodeGenerator(RALProject, null);
			CxRALRun ralRun = new CxRALRun(run, RALProject.Repository);
			ralRun.TmpSkipExpression = newExpression;

			try
			{
				codeGenerator.CompileRunSkip(ralRun);
			}
			finally
			{
				ralRun.TmpSkipExpression = null;
			}
		}

		/// <summary>
		/// No Tmp property is involved, because the expression is passed straight to the compiler.
		/// </summary>
		public void ValidateAutoGenerationRule(string expression)
		{
			CxJSCodeGenerator codeGenerator = new CxJSCodeGenerator(RALProject, null);
			codeGenerator.CompileProjectAutoGenerationRule(expression);
		}

		public void ValidateRuns(ICollection runs)
		{
			CxJSCodeGenerator codeGenerator = new CxJSCodeGenerator(RALProject, null);
			ArrayList ralRuns = new ArrayList();
			// Every element of runs must be a CxRun, or the foreach cast throws
			// InvalidCastException.
			foreach (CxRun l in runs)
			{
				CxRALRun ralRun = new CxRALRun(l, RALProject.Repository);
				ralRuns.Add(ralRun);
			}
			codeGenerator.CompileRuns(ralRuns);
		}

		public void ValidateProjectFunctions()
		{
			CxJSCodeGenerator codeGenerator = new CxJSCodeGenerator(RALProject, null);
			codeGenerator.CompileProjectFunctions();
		}

		/// <summary>
		/// A known position is reported when either BodyLine or BodyColumn is not -1. The message
		/// id is chosen by the section where the error occurred (Body, Quit, Rule, or other), and
		/// the name parameter is chosen by the object type. For example, an error with BodyLine 3
		/// and BodyColumn -1 in a run's Quit section gives ENGINE_014 with RUN_NAME, LINE "3" and
		/// POSITION "-1". When both values are -1, the message is ENGINE_013 and carries only
		/// ERROR_TEXT.
		/// </summary>
		private ExResourceMsg BuildRALValidationMessage(ExCompilationError error)
		{
			ExResourceMsg message;
			if (error.BodyColumn != -1 || error.BodyLine != -1)
			{
				if (error.ObjectSection == NxSectionType.Body)
					message = ExResourceMsg.CreateMessage("ENGINE_015");
				else if (error.ObjectSection == NxSectionType.Quit)
					message = ExResourceMsg.CreateMessage("ENGINE_014");
				else if (error.ObjectSection == NxSectionType.Rule)
					message = ExResourceMsg.CreateMessage("ENGINE_016");
				else
					message = ExResourceMsg.CreateMessage("ENGINE_022");

				if (error.ObjectType == NxObjectType.Run)
					message.SetParameter("RUN_NAME", error.ObjectName);
				else if (error.ObjectType == NxObjectType.Field)
					message.SetParameter("FIELD_NAME", error.ObjectName);
				else
					message.SetParameter("FUNCTION_NAME", error.ObjectName);

				// The source is wrapped in CRLF pairs so it appears on its own lines within the
				// message text.
				message.SetParameter("SOURCE", "\r\n" + error.ObjectBody + "\r\n");
				message.SetParameter("LINE",error.BodyLine.ToString());
				message.SetParameter("POSITION",error.BodyColumn.ToString());
			}
			else
			{
				message = ExResourceMsg.CreateMessage("ENGINE_013");
			}
			message.SetParameter("ERROR_TEXT", error.Message);
			return message;
		}
	}
}
