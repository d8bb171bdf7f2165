using System.Collections;

using DalvoTra.Utils;
using DalvoTra.Repository;

using DalvoTra.DataGenerator.Entity;

using DalvoTra.DataGenerator.Functions;
using DalvoTra.DataGenerator.Engine.Common;
using CxSequence = DalvoTra.DataGenerator.Entity.CxSequence;

namespace DalvoTra.DataGenerator.Engine.RAL
{
	// class CxRALProject
	//
	// PURPOSE: This class represents project from the engine's point of view. The engine needs
	//					a view that differs from user one, which main difference is the order of components
	//					in collections and some more details
	//					So, converting is done on this stage.
	// INVARIANTS:
	// ? RALProject can only be created for a given project, which does not need more information
	//   to answer who it is.
	public class CxRALProject : CxRALFlow
	{
		#region DATA MEMBERS

		private CxProject m_Project;
		private ArrayList m_Connections;
		private ArrayList m_CustomFunctions;
		private ArrayList m_LookUps;
		private ArrayList m_CustomLists;

		private CxRALSequence[] m_Sequences;
		// A hashtable containing all CxRALSequence objects for fast retriving
		// objects by user friendly name.
		private Hashtable m_SequencesByName;

		#endregion // DATA MEMBERS

		#region PUBLIC PROPERTIES

		/// <summary>
		/// Always reports unlocked and ignores any assignment.
		/// </summary>
		public bool IsLocked
		{
			get{return false;}
			set{}
		}


		// property Connections
		//
		// PURPOSE: It returns all connections from the project.
		// OUTPUT: an instance of ICollection
		public ICollection Connections
		{
			get
			{
				if (m_Connections != null)
					return m_Connections;
				else
				{
					m_Connections = new ArrayList();
					foreach (CxAbstractNativeConnection connection in m_Project.Connections)
					{
						m_Connections.Add(new CxRALConnection(connection, Repository));
					}
					return(m_Connections);
				}
			}          
		}

		// property CustomFunctions()
		//
		// PURPOSE: returns all custom functions in the project (local + included) as an instance of ICollection from cache
		public ICollection CustomFunctions
		{
			get
			{
				if(m_CustomFunctions != null)
				{
					return(m_CustomFunctions);
				}
				// Keyed by name, so of two functions with the same name only the later one is
				// kept; the order of the result is whatever Hashtable gives.
				Hashtable uniqueFunctions = new Hashtable();
				foreach(CxCustomFunction customFunction in m_Project.CustomFunctions)
				{
					uniqueFunctions[customFunction.Name] = new CxRALCustomFunction(customFunction, Repository, false);
				}
				m_CustomFunctions = new ArrayList(uniqueFunctions.Values);
				return(m_CustomFunctions);
			}
		}

		// property LookUps()
		//
		// PURPOSE: returns all lookups in the project (local + included) as an instance of ICollection from cache
		public ICollection LookUps
		{
			get
			{
				if(m_LookUps != null)
				{
					return(m_LookUps);
				}
				// Repository lookups go in first with Add, which throws if the repository holds a
				// name twice; project lookups then replace repository ones with the same name.
				Hashtable uniqueLookups = new Hashtable();
				foreach(CxRALLookUp lookUp in Repository.LookUps)
				{
					uniqueLookups.Add(lookUp.Name, lookUp);
				}
				foreach(CxLookUp  lookUp in m_Project.LookUps)
				{
					uniqueLookups[lookUp.Name] = new CxRALLookUp(lookUp, Repository, false);
				}
				m_LookUps = new ArrayList(uniqueLookups.Values);
				return(m_LookUps);
			}
		}

		public ICollection CustomListLookUpSources
		{
			get
			{
				if(m_CustomLists != null)
				{
					return(m_CustomLists);
				}
				m_CustomLists = new ArrayList();
				foreach(CxCustomList customList in m_Project.CustomLists)
				{
					m_CustomLists.Add(new CxRALLookUpCustomListSource(customList, Repository, false));
				}
				return(m_CustomLists);
			}
		}

		/// Gets sequences
		///
		public override CxRALSequence[] Sequences
		{
			get
			{
				if (m_Sequences != null)
					return m_Sequences;

				LoadSequences();

				return m_Sequences;
			}
		}

		#endregion // PUBLIC PROPERTIES

		#region CONSTRUCTORS

		/// Constructs RAL project
		///
		public CxRALProject(CxProject project, CxRALRepository repository) : 
			base(project, repository, null)
		{
			m_Project = project;
			m_Connections = null;
			m_CustomFunctions = null;
			m_LookUps = null;
			m_Sequences = null;
		}

		/// Constructs RAL project with expression validator.
		///
		public CxRALProject
			(CxProject project, CxRALRepository repository, IxExpressionValidator validator) :
			base(project, repository, validator)
		{
			m_Project = project;
			m_Connections = null;
			m_CustomFunctions = null;
			m_LookUps = null;
		}

		#endregion // CONSTRUCTORS

		#region PUBLIC METHODS

		/// <summary>
		/// Returns null for an unknown name. Loading fills both the array and the table, so either
		/// cache being present means both are.
		/// </summary>
		public CxRALSequence FindSequence(string sequenceName)
		{
			if (m_SequencesByName == null)
			{
				LoadSequences();
			}

			return (CxRALSequence) m_SequencesByName[sequenceName];
		}

		public override CxEngineValidationResultRecord ValidateSelf(string parentFullName)
		{
			CxRALValidationResultRecord validationResult = new CxRALValidationResultRecord(this);
			if(CxValidationChecks.IsEmptyString(Name))
			{
				ExResourceMsg msg = ExResourceMsg.CreateMessage("RAL_003");
				validationResult.Errors.Add(msg);
				return(validationResult);
			}

			if(FlowObjects.Count == 0)
			{
				ExResourceMsg msg = ExResourceMsg.CreateMessage("RAL_004", "PROJECT_NAME", Name);
				validationResult.Errors.Add(msg);
			}
			// A project with no connections gets a warning only, not an error.
			if(Connections.Count == 0)
			{
				ExResourceMsg msg = ExResourceMsg.CreateMessage("RAL_005", "PROJECT_NAME", Name);
				validationResult.Warnings.Add(msg);
			}
			return(validationResult);
		}

		public override IList ValidateAll(string parentFullName)
		{
			CxEngineValidationResultRecord validationResult = ValidateSelf(parentFullName);

			ArrayList resultList = new ArrayList();
			if(!validationResult.IsEmpty)
			{
				resultList.Add(validationResult);
			}

			if(CxValidationChecks.IsEmptyString(Name))
			{
				return((resultList.Count == 0) ? null : resultList);
			}
			// The order is connections, flow objects, functions, then sequences. Unlike CxRALFlow,
			// inactive flow objects are validated here too.
			IList verificationResult;
			foreach(CxRALConnection connection in Connections)
			{
				verificationResult = connection.ValidateAll(Name);
				if(verificationResult != null)
				{
					AddToContext(verificationResult);
					resultList.AddRange(verificationResult);
				}
			}
			foreach(CxRALFlowObject flObject in FlowObjects)
			{
				verificationResult = flObject.ValidateAll(Name);
				if(verificationResult != null)
				{
					AddToContext(verificationResult);
					resultList.AddRange(verificationResult);
				}
			}
			foreach(CxRALCustomFunction function in CustomFunctions)
			{
				verificationResult = function.ValidateAll(Name);
				if(verificationResult != null)
				{
					AddToContext(verificationResult);
					resultList.AddRange(verificationResult);
				}
			}

			foreach (CxRALSequence sequence in Sequences)
			{
				verificationResult = sequence.ValidateAll(Name);
				if(verificationResult != null)
				{
					AddToContext(verificationResult);
					resultList.AddRange(verificationResult);
				}
			}

			return((resultList.Count == 0) ? null : resultList);
		}

		#endregion // PUBLIC METHODS

		#region UTILITIES

		private void LoadSequences()
		{
			// With no folder both caches are set to empty, so later calls do not reload.
			if (m_Project.SequencesFolder == null)
			{
				m_Sequences = new CxRALSequence[0];
				m_SequencesByName = new Hashtable ();
				return;
			}

			// The array is sized from ActiveObjects before the loop; every item is cast to
			// CxSequence, and a duplicate name keeps the last sequence in the table.
			m_Sequences = new CxRALSequence[m_Project.SequencesFolder.ActiveObjects.Length];
			m_SequencesByName = new Hashtable ();

			int sequenceCounter = 0;
			CxSequence sequenceDef;
			foreach (CxRepositoryObject item in m_Project.SequencesFolder.ActiveObjects)
			{
				sequenceDef = (CxSequence) item;
				m_Sequences[sequenceCounter] = new CxRALSequence(sequenceDef, Repository);
				m_SequencesByName[m_Sequences[sequenceCounter].Name] = m_Sequences[sequenceCounter];
				sequenceCounter ++;
			}
		}

		#endregion  // UTILITIES

	} // end of class CxRALProject
} // end of namespace
