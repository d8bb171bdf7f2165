using System;

using DalvoTra.DataGenerator.Engine.RAL;
using DalvoTra.DataGenerator.Entity;
using DalvoTra.Repository;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Engine
{
	/// <summary>
	/// Import/export services.
	/// </summary>
	public class CxExternalServicesUtils : IxErrorSubscriber
	{
		/// <summary>
		/// Set by ErrorEvent; when several errors arrive, only the last one is kept.
		/// </summary>
		private ExResourceMsg m_ErrorMes;


		private ExResourceMsg ErrorMesssage
		{
			get{return m_ErrorMes;}
		}


		private CxExternalServicesUtils()
		{
			m_ErrorMes = null;
		}


		/// <summary>
		/// Clean target of specified Run 
		/// </summary>
		/// <param name="run">Run</param>
		public static void CleanRunTarget(CxRun run)
		{
			CxSessionRunInfo sessionInfo = CreateRunInfo(run);
			// The run target is quoted as parent and run name, e.g. run R1 of P1 gives 'P1'.'R1'.
			String target = "'" + run.Parent.Name + "'.'" + run.Name + "'";
			sessionInfo.Runs = new String[]{target};
	

			StartSession(sessionInfo);
		}


		/// <summary>
		/// Clean target of specified Batch
		/// </summary>
		/// <param name="batch">Batch</param>
		public static void CleanBatchTarget(CxBatch batch)
		{
			CxSessionRunInfo sessionInfo = CreateRunInfo(batch);
			sessionInfo.Batches = new String[]{batch.Name};
			StartSession(sessionInfo);
		}

		/// <summary>
		/// Clean project targets. It's physical tables for which project's
		/// <see cref="DalvoTra.DataGenerator.Entity.CxProjectData.TargetTableDeleteMode"/>
		/// equals Script
		/// </summary>
		/// <param name="project"></param>
		public static void CleanProjectTargets(CxProject project)
		{
			// No runs or batches are listed, so the clean covers every target of the project.
			CxSessionRunInfo sessionInfo = CreateRunInfo(project);
			StartSession(sessionInfo);
		}
		
		public void ErrorEvent(CxContextData context, ExResourceMsg mes)
		{
			m_ErrorMes = mes;
		}

		/// <summary>
		/// Run session 
		/// </summary>
		/// <param name="runInfo"></param>
		private static void StartSession(CxSessionRunInfo runInfo)
		{
			// A new listener per call keeps errors of one clean from leaking into another.
			CxExternalServicesUtils errorListner = new CxExternalServicesUtils();
			try
			{
				CxSession.SubsribeOnErrorMessage(errorListner);
				CxSession session = CxSession.Run(runInfo);
				// Blocks until the session ends. An error captured through ErrorEvent is rethrown
				// here, on the caller's thread.
				session.WaitFor();
				
				// Session can be stopped not only by error
				if (errorListner.ErrorMesssage != null)
					throw errorListner.ErrorMesssage;
			}
			finally
			{
				// Unsubscribing in finally keeps the listener from staying registered when Run or
				// WaitFor throws.
				CxSession.UnSubsribeOnErrorMessage(errorListner); 
			}
		}

		/// <summary>
		/// Create runInfo
		/// </summary>
		/// <param name="obj">Repository object to determine project.</param>
		private static CxSessionRunInfo CreateRunInfo(CxRepositoryObject obj)
		{
			CxSessionRunInfo runInfo = new CxSessionRunInfo();
			// Local multithreaded fiber session that finishes by itself (AutoDone), so WaitFor can
			// return.
			runInfo.Options = NxSessionOption.MultiThread | NxSessionOption.Fiber | NxSessionOption.Local | NxSessionOption.AutoDone;

			if (((CxDataGeneratorApplication)obj.Application).DebugMode)
				runInfo.DataGeneratorOptions = NxDataGeneratorSessionOption.DemoMode;
            
			runInfo.Steps = NxSessionStep.CascadeClean;
            
			CxRALRepository repository = new CxRALRepository(obj.Repository);
			runInfo.Repository = repository;

			// The project is resolved from any repository object, so runs and batches clean within
			// their owning project.
			CxProject project = CxProject.FindProject(obj);
			runInfo.Project  = project.Name;
			return runInfo;
		}
	}
}
