/*
 * Resolves the batches and runs named on input to objects in a project's flow. Locate first
 * indexes the project's direct child flows by name. It then looks up each specified batch name and
 * each "batch.run" path in that index, and throws an ENGINE_005 or ENGINE_006 resource message for
 * the first name it cannot find. Found objects collect in hashtables that are never cleared, so
 * Locate runs once per instance: a second call re-adds the same keys and Hashtable.Add throws.
 * When nothing was specified, the project itself is the only result.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

using DalvoTra.Utils;
using DalvoTra.DataGenerator.Engine.RAL;

namespace DalvoTra.DataGenerator.Engine
{
	public class CxLocator
	{
		private CxRALProject m_Project;
		private ICollection m_SpecifiedBatches;
		private ICollection m_SpecifiedRuns;
		private Hashtable m_ProjectBatches;
		private Hashtable m_FoundBatches;
		private Hashtable m_FoundRuns;
		
		/// <summary>
		/// Null collections become empty lists, so the Locate steps can enumerate them without null
		/// checks.
		/// </summary>
		public CxLocator(CxRALProject project, ICollection batches, ICollection runs)
		{
			m_Project = project;
			if (batches != null )
				m_SpecifiedBatches = batches;
			else 
				m_SpecifiedBatches = new ArrayList();
			if (runs != null)
				m_SpecifiedRuns = runs;
			else 
				m_SpecifiedRuns = new ArrayList();
			m_ProjectBatches = new Hashtable();
			m_FoundBatches = new Hashtable();
			m_FoundRuns = new Hashtable();
		}

		public ICollection Locate()
		{
			LocateProjectBatches();
			LocateSpecifiedBatches();
			LocateSpecifiedRuns();
			ArrayList locateResults = new ArrayList();
			locateResults.AddRange(m_FoundBatches.Values);
			locateResults.AddRange(m_FoundRuns.Values);
			// Missing names throw before this point, so an empty result means no batches or runs
			// were specified and the whole project is the target.
			if (locateResults.Count == 0)
			{
				locateResults.Add(m_Project);
			}
			return locateResults;
		}
		
		private void LocateProjectBatches()
		{
			// The project must be a CxRALFlow. Only its flow-typed children count as batches,
			// keyed by their raw Name, and two children with the same name make Add throw.
			foreach (CxRALFlowObject flowObject in ((CxRALFlow)m_Project).FlowObjects)
			{
				if (flowObject is CxRALFlow)
				{
					m_ProjectBatches.Add(((CxRALObject)flowObject).Name, flowObject);
				}
			}
		}

		private void LocateSpecifiedBatches()
		{
			string batchName;
			CxRALFlowObject batch;
			foreach (string cmdBatchName in m_SpecifiedBatches)
			{
				// Specified names are trimmed and unquoted, so " 'B1' " becomes "B1". Project keys
				// are not cleaned, so they must match the cleaned name exactly.
				batchName = CleanName(cmdBatchName);
				batch = (CxRALFlowObject)m_ProjectBatches[batchName];
				if (batch != null)
				{
					// The same batch named twice makes Add throw.
					m_FoundBatches.Add(batchName, batch);
				}
				else
				{
					throw ExResourceMsg.CreateMessage("ENGINE_005", "BATCH_NAME", batchName, "PROJECT_NAME", ((CxRALObject)m_Project).Name);
				}
			}
		}

		private void LocateSpecifiedRuns()
		{
			string cmdRunPath;
			string batchName;
			string runName;
			CxRALFlow batch;
			bool runFound;
			foreach (string cmdRun in m_SpecifiedRuns)
			{
				cmdRunPath = cmdRun;
				//check run batch
				batchName = "";
				runName = "";
				ParseRunPath(cmdRunPath, ref batchName, ref runName);
				batch = (CxRALFlow)m_ProjectBatches[batchName];
				if (batch == null)
				{
					throw ExResourceMsg.CreateMessage("ENGINE_005", "BATCH_NAME", batchName, "PROJECT_NAME", ((CxRALObject)m_Project).Name);
				}
				//check run form batch
				runFound = false;
				foreach (CxRALFlowObject run in batch.FlowObjects)
				{
					if (((CxRALObject)run).Name == runName)
					{
						// Keyed by the path as given, so a repeated path overwrites its entry
						// instead of throwing.
						m_FoundRuns[cmdRunPath] = run;
						runFound = true;
						break;
					}
				}
				if (!runFound)
				{
					throw ExResourceMsg.CreateMessage("ENGINE_006", "BATCH_NAME", batchName, "PROJECT_NAME", ((CxRALObject)m_Project).Name, "RUN_NAME", runName);
				}
			}
		}

		/// <summary>
		/// Group 2 holds the first name and group 8 the second, each with its quotes if it has
		/// them. For example, "'Big Batch'.R1" gives batch "Big Batch" and run "R1". The path must
		/// contain such a pair, otherwise matches[0] throws.
		/// </summary>
		public static void ParseRunPath(string runPath, ref string batchName, ref string runName)
		{
			string normName = @"((\w|\d)+)";
			string quoteName = @"('(.+)')";
			string aName = @"(" + quoteName + "|" + normName + ")";
			string pattern = @"((" + aName + @")\.(" + aName + "))";
			Regex regEx = new Regex(pattern);
			MatchCollection matches = regEx.Matches(runPath);
			Match m = matches[0];
			batchName = runPath.Substring(m.Groups[2].Index, m.Groups[2].Length);
			batchName = CleanName(batchName);
			runName = runPath.Substring(m.Groups[8].Index, m.Groups[8].Length);
			runName = CleanName(runName);
		}

		public static string CleanName(string name)
		{
			name = name.Trim();
			// At most one quote is stripped from each end after trimming. A lone "'" becomes
			// empty, and the length check then skips the second strip.
			if (name.Length > 0 && name[0] == '\'')
			{
				name = name.Substring(1, name.Length - 1);
			}
			if (name.Length > 0 && name[name.Length-1] == '\'')
			{
				name = name.Substring(0, name.Length - 1);
			}
			return name;
		}
	}
}
