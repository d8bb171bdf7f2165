/*
 * Drives one data-generation session over a repository project. It finds the project and the top
 * flow objects selected by the run info, then, according to the step flags, creates target
 * storage, deletes or truncates target data, and generates data. MainSessionFunc is the entry
 * point. Locate fills m_TopFlowObjects, which every later step walks, and Compile fills
 * m_RunsRunnables, which logging and generation read. So Locate must come first and Compile must
 * come before either of those. Deletion and target creation walk the flow tree in reverse, while
 * generation runs each top object in order and waits for it. Failures surface as ExResourceMsg
 * exceptions built from mnemonic codes.
 */
using System;
using System.Data;
using System.Threading;
using System.Collections;
using System.IO;

using DalvoTra.Utils;
using DalvoTra.Data;
using DalvoTra.DataGenerator.Entity;
using DalvoTra.DataGenerator.Engine.RAL;
using DalvoTra.DataGenerator.Functions;



namespace DalvoTra.DataGenerator.Engine
{
	//--------------------------------------------------------
	internal class CxSessionWorkFlow : CxAbstractSessionWorkFlow
	{
		//--------------------------------------------------------
		public const string CLEANING_STEP_NAME = "Deleting data";
		public const string INITIATE_STEP_NAME = "Initiate";
		public const string GENERATE_STEP_NAME = "Generate";
		public const string CREATING_STEP_NAME = "Creating targets";
		/// <summary>
		/// LogRunsProperties fills these templates; each field line begins with a CRLF and a tab,
		/// so field lines are appended directly after their run line.
		/// </summary>
		public const string RUN_LOG_MESSAGE = "Generator: {0};\tProject: {1};\tBatch: {2}";
		public const string FIELD_LOG_MESSAGE = "\r\n\tField: {0};\tGeneration rule: {1}";
		//--------------------------------------------------------
		private CxSessionRunInfo m_RunInfo = null;
		private CxRALProject m_Project = null;
		/// <summary>
		/// Top-level flow objects returned by CxLocator in Locate; null until Locate runs, and
		/// every later step enumerates it.
		/// </summary>
		private ICollection m_TopFlowObjects = null;
		/// <summary>
		/// Compiled runnables keyed by CxRALRun, filled by Compile; LogRunsProperties casts each
		/// lookup to CxAbstractRunnable.
		/// </summary>
		private Hashtable m_RunsRunnables = null;
		/// <summary>
		/// Created in Compile and handed to the code generator together with the project.
		/// </summary>
		private CxSessionObjectsDispatcher m_ObjectsDispatcher = null;
		//--------------------------------------------------------
		public CxSessionRunInfo RunInfo
		{
			get{return m_RunInfo;}
		}
		//--------------------------------------------------------
		public string ProjectName
		{
			get{return RunInfo.Project;}
			set{m_RunInfo.Project = value;}
		}
		//--------------------------------------------------------
		private CxRALProject Project
		{
			get{return m_Project;}
		}
		//--------------------------------------------------------
		//------------------------------------------------------------------
		public override string SessionName
		{
			// Joins the cleaned batch names and then the run names with ";", and falls back to the
			// project name when both lists are empty or null. Example: batches "A" and "B" with no
			// runs give "A;B". A 300-character result keeps its first 252 characters plus "..",
			// giving 254.
			get
			{
				string runInfoAsStr = RunInfo.Project;
				//
				string batches = "";
				//
				if( RunInfo.Batches != null )
				{
					foreach( string bat in RunInfo.Batches )
					{
						if( batches != "" ) batches += ";";
						batches += CxLocator.CleanName(bat);
					}
				}
				//
				if( RunInfo.Runs != null )
				{
					string gen = "", runName = "";
					foreach( string run in RunInfo.Runs )
					{
						if( batches != "" ) batches += ";";
						// Only the run-name part of each run path is used; gen is overwritten on
						// every pass.
						CxLocator.ParseRunPath(run, ref gen, ref runName);
						batches += runName;
					}
				}
				//
				//
				if( batches == "" ) batches += runInfoAsStr;
				//
				if(batches.Length > 255) batches = batches.Substring(0,252) + "..";
				//
				return batches;
			}
		}
		//-----------------------------------------------------------
		public CxSessionWorkFlow(CxSessionRunInfo runInfo) : base(runInfo)
		{
			m_RunInfo = runInfo;
			m_RunInfo.Options |= DalvoTra.DataGenerator.Engine.NxSessionOption.MultiThread; // allways works in multithread mode
			m_Project = null;
			m_TopFlowObjects = null;
			m_ObjectsDispatcher = null;
		}
		//-----------------------------------------------------------
		public override CxSession CreateSessionObject()
		{
			// EstimateTotalRecords casts Session to CxDGSession, which holds because the session
			// object is created here.
			CxSession s = new CxDGSession(this);
			s.Name = this.SessionName;
			return s;
		}
	
		//------------------------------------------------------------------
		public override void MainSessionFunc()
		{
			// here we have to detect a generation type
			if( IsStep(RunInfo.Steps, DalvoTra.DataGenerator.Engine.NxSessionStep.Generate) == false)
			{
				// Without the Generate flag only Locate runs, with no validation or compilation,
				// which is enough for creation and cleaning since they need only the flow objects.
				// With Generate, Initiate does the full preparation, then optional target
				// creation, then cleaning always runs before Generate: CascadeClean clears every
				// run, otherwise only runs whose TruncateOnStart is not No are cleared.
				this.RunStepST( new ThreadStart(Locate), INITIATE_STEP_NAME, null);
				if(IsStep(RunInfo.Steps, DalvoTra.DataGenerator.Engine.NxSessionStep.CascadeCreate)) // to create
					this.RunStepST( new ThreadStart(this.CreateTargetsCascade), CREATING_STEP_NAME, null);
				//--------------
				if(IsStep(RunInfo.Steps, DalvoTra.DataGenerator.Engine.NxSessionStep.CascadeClean)) // to clean
					this.RunStepST( new ThreadStart(this.DeleteAllRunsCascade), CLEANING_STEP_NAME, null);
				//--------------
				return;
								
			}

			//------------------------------------------------------------------
			this.RunStepST(new ThreadStart(this.Initiate),  INITIATE_STEP_NAME, null);

			//-------------------------
			if( IsStep(RunInfo.Steps, DalvoTra.DataGenerator.Engine.NxSessionStep.CascadeCreate)) // to create
				this.RunStepST( new ThreadStart(this.CreateTargetsCascade), CREATING_STEP_NAME, null);

			//-------------------------
			if( IsStep(RunInfo.Steps, DalvoTra.DataGenerator.Engine.NxSessionStep.CascadeClean)) // to clean
				this.RunStepST( new ThreadStart(this.DeleteAllRunsCascade), CLEANING_STEP_NAME, null);
			else
				this.RunStepST( new ThreadStart(this.DeleteTruncateOnStartRunsCascade), CLEANING_STEP_NAME, null);

			//------------------------------------------------------------------
			//-------------------------
			Generate();
			//-------------------------
		}
		//------------------------------------------------------------------
		private void Initiate()
		{
			//-------------------------
			Locate();
			//-------------------------
			Validate();
			//-------------------------
			Compile();
			//-------------------------
			EstimateTotalRecords();
			//-------------------------
			LogGenerationRules();
		}
		//------------------------------------------------------------------
		private void Locate()
		{
			// Opens the repository when needed and sets its demo mode from the DemoMode option
			// before the project is searched.
			bool demoMode;

			try
			{
				if( m_RunInfo.Repository.Connected == false )
					m_RunInfo.Repository.Open(); // test connection is an open operation
				//----------
				demoMode = IsDGOption(m_RunInfo.DataGeneratorOptions, NxDataGeneratorSessionOption.DemoMode);
				//----------
				m_RunInfo.Repository.DemoMode = demoMode;
			}
			catch(ExResourceMsg ex)
			{
				throw ex;
			}
			catch(Exception ex)
			{
				// ExResourceMsg errors pass through unchanged; any other exception is wrapped as
				// ENGINE_001 with ERROR_TEXT set to its message.
				string mne = "ENGINE_001";
				string strParams = "ERROR_TEXT";
				string strOfParams = ex.Message;
				throw ExResourceMsg.CreateMessage(mne, strParams, strOfParams);
			}
			//
			ExResourceMsg info = ExResourceMsg.CreateMessage("ENGINE_002");
			// Reported only after the repository is open and demo mode is set.
			DalvoTra.DataGenerator.Engine.CxSession.DetailMessage(info, /*withThreadInfo=*/false);
			//
			//--------------------------
			LocateProject(m_RunInfo.Repository, ProjectName);
			//-------------------------
			CxLocator locator = new CxLocator(Project, RunInfo.Batches, RunInfo.Runs);
			// Replaces any earlier list; the locator receives the project and the selected batches
			// and runs.
			m_TopFlowObjects = locator.Locate();
			//-------------------------
		}
		//------------------------------------------------------------------
		private void EstimateTotalRecords()
		{
			// Whether CascadeClean is set is passed on to CalculateTotalRow for each top object.
			bool isDeleting = IsStep(RunInfo.Steps, DalvoTra.DataGenerator.Engine.NxSessionStep.CascadeClean);
			//
			int total = 0;
			// The sum is stored on the session, which relies on the CxDGSession made by
			// CreateSessionObject, and Notify(true) then publishes it.
			foreach(CxRALFlowObject obj in m_TopFlowObjects)
				total += CxRunRunner.CalculateTotalRow(obj, isDeleting);
			//---
			((CxDGSession)Session).TotalRows = total;
			Session.Notify(true);
		}
		//------------------------------------------------------------------
		private void Validate()
		{
			// Collects validation records from every custom function of the project and every top
			// flow object, skipping null results. SendValidationMessage throws when any record has
			// errors, so Initiate stops before Compile.
			ArrayList arr = new ArrayList();
			IList ii;
			foreach(CxRALCustomFunction ss in this.Project.CustomFunctions)
			{
				ii = ss.ValidateAll("");
				if( ii != null ) arr.AddRange(ii);
			}
			//--------------------------
			foreach(CxRALFlowObject obj in this.m_TopFlowObjects)
			{
				//-------------------------
				ii = obj.ValidateAll("");
				if( ii != null ) arr.AddRange(ii);
				//------------------------
			}
			//--------------------------
			SendValidationMessage(arr);
			//--------------------------
		}
		//------------------------------------------------------------------
		private void Compile()
		{
			// collect all run:
			ArrayList runs = new ArrayList();
			// Flattens the top objects into a list of runs, descending only into active children.
			foreach(CxRALFlowObject obj in m_TopFlowObjects)
				GetRuns(obj, runs);
			//---
			m_ObjectsDispatcher = new CxSessionObjectsDispatcher(this.Project);
			bool stringAutoTruncate = IsDGOption(this.RunInfo.DataGeneratorOptions, DalvoTra.DataGenerator.Engine.NxDataGeneratorSessionOption.StringAutoTruncate);
			string targetTempDir = this.RunInfo.TemporaryDirectory;
			// An empty temporary directory setting falls back to the system temp path, and a
			// missing directory is created before the code generator gets it.
			if( CxUtils.IsEmpty( targetTempDir) ) targetTempDir = Path.GetTempPath();
			if( !Directory.Exists(targetTempDir) ) Directory.CreateDirectory(targetTempDir);
			CxAbstractCodeGenerator gen = new CxJSCodeGenerator(this.Project, this.m_ObjectsDispatcher, stringAutoTruncate, targetTempDir);
			try
			{
				//-------------
				m_RunsRunnables = gen.CompileRuns(runs);
			}
			catch(ExCompilationError compilationException)
			{
				// The message is chosen by object type and section. Globals of a run, batch or
				// project give ENGINE_015, ENGINE_039 or ENGINE_040. Otherwise Quit, Skip and Rule
				// give ENGINE_014, ENGINE_062 and ENGINE_016, and anything else, including Globals
				// on other types, gives ENGINE_022. Function and Assignment share Globals' value,
				// so they follow the Globals checks. The object name goes under PROJECT_NAME,
				// BATCH_NAME, RUN_NAME or FIELD_NAME, and under FUNCTION_NAME for any other type.
				ExResourceMsg mes;
				// With no position, both being -1, only ENGINE_013 with the error text is thrown,
				// without source, line or position.
				if( compilationException.BodyLine == -1 &&  compilationException.BodyColumn == -1)
				{
					mes = ExResourceMsg.CreateMessage("ENGINE_013");
					mes.SetParameter("ERROR_TEXT", compilationException.Message);
					throw mes;
				}
				//
				if( compilationException.ObjectType == NxObjectType.Run && compilationException.ObjectSection == NxSectionType.Globals )
					mes = ExResourceMsg.CreateMessage("ENGINE_015");
				else if( compilationException.ObjectType == NxObjectType.Batch && compilationException.ObjectSection == NxSectionType.Globals )
					mes = ExResourceMsg.CreateMessage("ENGINE_039");
				else if( compilationException.ObjectType == NxObjectType.Project && compilationException.ObjectSection == NxSectionType.Globals )
					mes = ExResourceMsg.CreateMessage("ENGINE_040");
				else if( compilationException.ObjectSection == NxSectionType.Quit )
					mes = ExResourceMsg.CreateMessage("ENGINE_014");
				else if( compilationException.ObjectSection == NxSectionType.Skip )
					mes = ExResourceMsg.CreateMessage("ENGINE_062");
				else if( compilationException.ObjectSection == NxSectionType.Rule )
					mes = ExResourceMsg.CreateMessage("ENGINE_016");
				else
					mes = ExResourceMsg.CreateMessage("ENGINE_022");
				//
				if( compilationException.ObjectType == NxObjectType.Project )
					mes.SetParameter("PROJECT_NAME", compilationException.ObjectName);
				else if( compilationException.ObjectType == NxObjectType.Batch )
					mes.SetParameter("BATCH_NAME", compilationException.ObjectName);
				else if( compilationException.ObjectType == NxObjectType.Run )
					mes.SetParameter("RUN_NAME", compilationException.ObjectName);
				else if( compilationException.ObjectType == NxObjectType.Field )
					mes.SetParameter("FIELD_NAME", compilationException.ObjectName);
				else
					mes.SetParameter("FUNCTION_NAME", compilationException.ObjectName);
				//
				mes.SetParameter("SOURCE", "\r\n"+compilationException.ObjectBody+"\r\n");
				// The failing source is wrapped in CRLFs, and the line and column are sent as
				// decimal strings.
				mes.SetParameter("LINE", compilationException.BodyLine.ToString());
				mes.SetParameter("POSITION", compilationException.BodyColumn.ToString());
				mes.SetParameter("ERROR_TEXT", compilationException.Message);
				throw mes;
			}
			//-------------
		}
		//------------------------------------------------------------------
		/// <summary>
		/// here we generate the body of NxRule and write it to the log file.
		/// </summary>
		private void LogGenerationRules()
		{
			// Needs m_RunsRunnables, so it has to run after Compile.
			foreach(CxRALFlowObject obj in m_TopFlowObjects)
				LogRunsProperties(obj);
		}
		//------------------------------------------------------------------
		/// <summary>
		/// we generate in this function a next log message:
		/// 
		/// Generator: Employee; Project: aa; Batch: Second
		/// 
		/// Field: Imya; generationRule
		/// Field: FName; generationRule
		/// 
		/// Generator: Customer; Project: aa; Batch: Second
		/// 
		/// Field: Phone; generationRule
		/// Field: Address; generationRule
		/// Field: Address1; generationRule
		/// 
		/// 
		/// RUN_LOG_MESSAGE  const = "Generator: {0}; Project: {1}; Batch: {2}";
		/// FIELD_LOG_MESSAGE const = "Field: {0}; Generation rule: {1}";
		/// </summary>
		/// <param name="obj"></param>
		private void LogRunsProperties(CxRALFlowObject obj)
		{
			if( obj is CxRALRun )
			{
				CxRALRun run = (CxRALRun)obj;
				//--------
				CxAbstractRunnable runenbl = (CxAbstractRunnable)m_RunsRunnables[run];
				// Example: run "Customer" whose field Phone has expression "a\r\nb" yields the run
				// line followed by "\r\n\tField: Phone;\tGeneration rule: ab", because CRLFs are
				// removed from each expression.
				string info = String.Format(RUN_LOG_MESSAGE, run.Name, runenbl.PROJECT_NAME, runenbl.BATCH_NAME );
				//--- add every field with it's name and generation rule
				foreach(CxRALField fld in run.Fields) info += string.Format(FIELD_LOG_MESSAGE, fld.Name,fld.Expression.Replace("\r\n",""));
				//---------
				ExResourceMsg mes = ExResourceMsg.CreateMessage("ENGINE_068", "RUN_PROPERTIES", info);
				DalvoTra.DataGenerator.Engine.CxSession.DetailMessage(mes, /*withThreadInfo=*/false);
			}
			else// flow
			{
				// Any object that is not a run is treated as a flow; only its active children are
				// logged.
				CxRALFlow flow = (CxRALFlow)obj;
				foreach(CxRALFlowObject subobj in flow.FlowObjects)
					if( subobj.IsActive )	LogRunsProperties(subobj);
			}
		}
		//------------------------------------------------------------------
		private void Generate()
		{
			// Each top object runs to completion before the next one starts, because RunFlowObject
			// joins its fiber.
			foreach(CxRALFlowObject obj in m_TopFlowObjects)
				RunFlowObject(obj);
		}
		//------------------------------------------------------------------
		private bool DeleteCascade(bool allRuns)
		{
			bool result = false;
			//
			CxRALFlowObject[] invertArray = new CxRALFlowObject[m_TopFlowObjects.Count];
			// Copies the top objects in reverse, so deletion goes from the last top object to the
			// first.
			int index = m_TopFlowObjects.Count-1;
			foreach(CxRALFlowObject obj in m_TopFlowObjects)
				invertArray[index--] = obj;
			//
			bool cur;
			for(int i=0; i!=invertArray.Length; i++)
			{
				cur = DeleteFlowObject(invertArray[i], allRuns, true);
				// Works as a logical OR that still visits every object; the result is true once
				// any object reported that it processed a run.
				result = result ? result : cur;
			}
			//
			return result;
		}
		//------------------------------------------------------------------
		private void DeleteAllRunsCascade()
		{
			// allRuns=true ignores TruncateOnStart; when no run was processed, ENGINE_055 is sent
			// as a detail message instead.
			if( DeleteCascade(true) ) return;
			ExResourceMsg mes = ExResourceMsg.CreateMessage("ENGINE_055");
			DalvoTra.DataGenerator.Engine.CxSession.DetailMessage(mes, true, false);
		}
		//------------------------------------------------------------------
		private void DeleteTruncateOnStartRunsCascade()
		{
			// allRuns=false processes only runs whose TruncateOnStart is not No.
			if( DeleteCascade(false) ) return;
			ExResourceMsg mes = ExResourceMsg.CreateMessage("ENGINE_055");
			DalvoTra.DataGenerator.Engine.CxSession.DetailMessage(mes, true, false);
		}
		//------------------------------------------------------------------
		private IList RecreateCascade(bool allRuns)
		{
			// Only collects one CxRunTargetCreator per active run, walking top objects and flow
			// children in reverse; nothing is created yet.
			ArrayList result = new ArrayList();
			//
			CxRALFlowObject[] invertArray = new CxRALFlowObject[m_TopFlowObjects.Count];
			int index = m_TopFlowObjects.Count-1;
			foreach(CxRALFlowObject obj in m_TopFlowObjects)
				invertArray[index--] = obj;
			//
			IList cur;
			for(int i=0; i!=invertArray.Length; i++)
			{
				cur = RecreateFlowObjectTarget(invertArray[i], allRuns, true);
				result.AddRange(cur);
			}
			//
			return result;
		}
		//------------------------------------------------------------------
		private void CreateTargetsCascade()
		{
			//
			IList createLst = RecreateCascade(/*allRuns=*/false);
			//
			ArrayList realCreationLst = new ArrayList();
			//
			foreach(CxRunTargetCreator obj in createLst)
				try
				{
				// Creators whose CreateStorage returns false are dropped. The finally closes
				// connections even when CreateStorage throws, though the exception still ends the
				// loop.
				if( obj.CreateStorage() )
					realCreationLst.Add(obj);
				}
				finally
				{
					obj.CloseConnections();
				}
			//
			if( realCreationLst.Count == 0 ) // Nothing to create 
			{
				// When nothing was created, constraints are skipped entirely.
				ExResourceMsg mes = ExResourceMsg.CreateMessage("ENGINE_061");
				DalvoTra.DataGenerator.Engine.CxSession.DetailMessage(mes, true, false);
				return;
			}
			// here we have to create constraints
			if( IsDGOption(this.RunInfo.DataGeneratorOptions, NxDataGeneratorSessionOption.CreateConstraints ) == false) return;
			
			// do not want to use ArrayList.Reverse() due to order disconnecting
			CxRunTargetCreator[] invertArray = new CxRunTargetCreator[realCreationLst.Count];
			// The creator list is already in reverse flow order, so reversing it again creates
			// constraints in flow order.
			int index = realCreationLst.Count-1;
			foreach(CxRunTargetCreator obj in realCreationLst) invertArray[index--] = obj;
			//

			foreach(CxRunTargetCreator obj in invertArray)
				try
				{
					obj.CreateConstraints();
				}
				finally
				{
					obj.CloseConnections();
				}
		}
		//------------------------------------------------------------------
		private void LocateProject(CxRALRepository repository, string projectName)
		{
			// Exact, case-sensitive name match; the first matching project wins, and its id is
			// pushed to the session.
			foreach(CxRALProject prj in repository.Projects)
			{
				if( prj.Name == projectName )
				{
					m_Project = prj;
					CxSession sess  = Session;
					sess.ProjectId = prj.ObjectId;
					sess.Notify(true);
					break;
				}
			}
			//
			if(Project == null )
			{
				// m_Project is still null when no project matched.
				ExResourceMsg mes = ExResourceMsg.CreateMessage("ENGINE_003");
				mes.SetParameter("PROJECT_NAME", projectName);
				throw mes;
			}
			//
			ExResourceMsg info = ExResourceMsg.CreateMessage("ENGINE_004");
			info.SetParameter("PROJECT_NAME", projectName);
			DalvoTra.DataGenerator.Engine.CxSession.DetailMessage(info, /*withThreadInfo=*/false);
		}
		//------------------------------------------------------------------
		private void RunFlowObject(CxRALFlowObject obj)
		{
			// Runs one top object as a step named "Generate <name> ..." whose step object has no
			// parent. Join blocks until that step's fiber ends.
			CxRunRunner runner = new CxRunRunner(m_RunsRunnables, obj, this);
			//
			CxCreateFlowObjectStep stp = new CxCreateFlowObjectStep(obj, null);
			//
			CxAbstractSessionFiber fiber = RunStepMT(new ThreadStart(runner.Run), "Generate "+obj.Name+" ...", stp );
			//
			fiber.Join();
		}
		//------------------------------------------------------------------
		private bool DeleteFlowObject(CxRALFlowObject obj, bool allRuns, bool isTopObject)
		{
			// just handle recursively sub-objects
			if( obj is CxRALRun == false ) 
			{
				// For a flow, children are visited in reverse and only active ones are processed;
				// the result is true if any of them processed a run.
				CxRALFlow flow = (CxRALFlow)obj;
				//
				CxRALFlowObject[] invertArray = new CxRALFlowObject[flow.FlowObjects.Count];
				int index = flow.FlowObjects.Count-1;
				foreach(CxRALFlowObject tmpobj in flow.FlowObjects)
					invertArray[index--] = tmpobj;
				//
				bool result = false;
				bool cur;
				for(int i=0; i!=invertArray.Length; i++)
				{
					if( invertArray[i].IsActive ) 
					{
						cur = DeleteFlowObject(invertArray[i], allRuns, /*isTopObject=*/false);
						result = result ? result : cur;
					}
				}
				//
				return result;
			}
			//
			CxRALRun run = (CxRALRun)obj;
			if( isTopObject == false && run.Operation == NxRALRunOperation.GenerateAndUseNxStorage ) return false; // auto created stray must be deleted by top only 
			//
			if( allRuns == false && run.TruncateOnStart == NxDeleteDataOnStart.No ) return false; // this run is told to not be deleted on the next start
			// Every run that reaches this point counts as processed and yields true, whether or
			// not its storage existed.
			DalvoTra.Data.CxAbstractConnection conn = run.GetTargetWriterConnection(new CxMessager());

			string targetName = run.TargetStorageName;
			//
			ExResourceMsg info = ExResourceMsg.CreateMessage("ENGINE_041", "TARGET_NAME", targetName);
			DalvoTra.DataGenerator.Engine.CxSession.DetailMessage(info, /*withThreadInfo=*/false);
			//
			// get additional data if any
			//
			object additionalData = null;
			// Extra writer data comes from the target record set when there is one, otherwise null
			// is passed.
			if(run.TargetRecordSet!=null) additionalData = run.TargetRecordSet.WriterAdditionalData;
			//
			try
			{
				// test if exists:
				if(conn.IsStorageExists(targetName) )
					conn.TruncateStorage(targetName, additionalData);
			}
			catch
			{
				// Any exception from the existence check or truncation falls back to deleting the
				// storage. An exception from DeleteStorage itself propagates after the connection
				// is closed.
				conn.DeleteStorage(targetName, additionalData);
			}
			finally
			{
				if( conn.IsOpened ) conn.Close();
			}
			//
			return true;
		}
		//------------------------------------------------------------------
		private IList RecreateFlowObjectTarget(CxRALFlowObject obj, bool allRuns, bool isTopObject)
		{
			// just handle recursively sub-objects
			if( obj is CxRALRun == false ) 
			{
				CxRALFlow flow = (CxRALFlow)obj;
				//
				ArrayList result = new ArrayList();
				//
				CxRALFlowObject[] invertArray = new CxRALFlowObject[flow.FlowObjects.Count];
				int index = flow.FlowObjects.Count-1;
				foreach(CxRALFlowObject tmpobj in flow.FlowObjects)
					invertArray[index--] = tmpobj;
				//
				IList curLst;
				foreach(CxRALFlowObject cur in invertArray)
					if( cur.IsActive ) 
					{
						curLst = RecreateFlowObjectTarget(cur, allRuns, /*isTopObject=*/false);
						result.AddRange(curLst);
					}
				//
				return result;
			}
			//
			CxRALRun run = (CxRALRun)obj;
			
			// Unlike deletion, no run is filtered here; allRuns is handed to the creator.
			CxRunTargetCreator creator = new CxRunTargetCreator(run, allRuns);
			//
			IList res = new ArrayList();
			res.Add(creator);
			//
			return res;
		}
		//------------------------------------------------------------------
		private void GetRuns(CxRALFlowObject obj, IList runs)
		{
			if( obj is CxRALRun )
			{ 
				runs.Add(obj);
				return;
			}
			//
			CxRALFlow flow = (CxRALFlow)obj;
			// A top object passed in is added even if inactive; only children are filtered by
			// IsActive.
			foreach(CxRALFlowObject subobj in flow.FlowObjects)
				if( subobj.IsActive )	GetRuns(subobj, runs);
		}
		//------------------------------------------------------------------
		public static void SendValidationMessage(IList validationResults)
		{
			string errorsString = "";
			string warningsString = "";
			//
			foreach(CxRALValidationResultRecord rec in validationResults)
			{
				//
				foreach(ExResourceMsg msg in rec.Errors) errorsString += "\r\n"+msg.Message;
				foreach(ExResourceMsg msg in rec.Warnings) warningsString += "\r\n"+msg.Message;
			}

			// Warnings are reported before errors are thrown, so they reach the log even when
			// validation fails. Each message is preceded by a CRLF.
			if( warningsString != "" )
			{
				ExResourceMsg w = ExResourceMsg.CreateMessage("ENGINE_007");
				w.SetParameter("WARNINGS", warningsString);
				//-------------
				DalvoTra.DataGenerator.Engine.CxSession.DetailMessage(w, /*withThreadInfo=*/false);
			}
			if( errorsString != "" )
			{
				ExResourceMsg e = ExResourceMsg.CreateMessage("ENGINE_008");
				e.SetParameter("ERRORS", errorsString);
				//-------------
				throw e;
			}
		}
		//------------------------------------------------------------------
		private static bool IsStep(NxSessionStep flags, NxSessionStep step)
		{
			// Bit test on the flags. Example: Steps = Generate|CascadeCreate = 6 gives 6 & 4 = 4,
			// so true for CascadeCreate, and 6 & 1 = 0, so false for CascadeClean.
			return ( (flags & step) != 0);
		}
		//------------------------------------------------------------------
		public static bool IsDGOption(NxDataGeneratorSessionOption options, NxDataGeneratorSessionOption option)
		{
			// Same bit test for generator options, for example StringAutoTruncate = 1 or
			// CreateConstraints = 4.
			return ( (options & option) != 0);
		}
		//------------------------------------------------------------------
	}
}
