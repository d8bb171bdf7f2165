/*
 * Represents a data-generator project. On top of the base project it adds static folders for
 * connections, batches, custom lists, custom functions and lookups, and exposes their contents as
 * collections. Flow state is delegated to a CxProjectFlow that is created on first use. Some
 * property values are computed text: global names, sequence names and a count of population rules.
 * Lookup editing uses a children table and is meant to run as EditLookUps followed by PostLookUps
 * or CancelLookUps. Synchronize runs the repository synchronization and then deletes registered
 * objects that only the connections folder still references.
 */
using System;
using System.Collections;
using DalvoTra.DataGenerator.Functions;
using DalvoTra.Repository;
using DalvoTra.Data;
using DalvoTra.Utils;
using DalvoTra.BaseEntityClasses.Entity;
using BrireTor;

namespace DalvoTra.DataGenerator.Entity
{
	public class CxProject: DalvoTra.BaseEntityClasses.Entity.CxProject, IxFlow, IxFlowObject, IxSynchronizeable
	{

		// Properties
		public bool IsActiveInFlow 
		{
			get 
			{
				// Each flow member forwards to GetProjectFlow, which creates the helper on first
				// access.
				return GetProjectFlow().IsActiveInFlow;
			}
			set
			{
				GetProjectFlow().IsActiveInFlow = value;
			}
		}
		public bool IsPseudoRandom 
		{
			get 
			{
				// The value is stored as a string. Only "PSEUDO" reads as true, and the setter
				// writes either "PSEUDO" or "REAL".
				return this["PseudoRandom"].ToString() == "PSEUDO";
			}
			set 
			{
				if (value) 
				{
					this["PseudoRandom"] = "PSEUDO";
				} 
				else 
				{
					this["PseudoRandom"] = "REAL";
				}
			}
		}
		public bool IsConcurrent 
		{
			get 
			{
				return (bool)this["IsConcurrent"];
			}
		}

		public IxFlow Flow
		{
			get
			{
				return GetProjectFlow().Flow;
			}
		}

		public ICollection FlowObjects
		{
			get
			{
				return GetProjectFlow().FlowObjects;
			}
		}

		public ICollection ForerunnersFlowObjects
		{
			get
			{
				return GetProjectFlow().ForerunnersFlowObjects;
			}
		}

		public ICollection Connections
		{
			get
			{
				CxRepositoryObject conns = this.ConnectionsFolder;
				// Returns null when the folder is missing. Connections and LookUps use
				// ActiveInEditModeObjects, while custom lists, functions and batches use
				// ActiveObjects.
				if (conns == null)
				{
					return null;
				}

				return conns.ActiveInEditModeObjects;
			}
		}

		public ICollection CustomLists
		{
			get
			{
				CxRepositoryObject customListsFolder = this.CustomListsFolder;
				if (customListsFolder == null)
				{
					return null;
				}

				return customListsFolder.ActiveObjects;
			}
		}

		public ICollection CustomFunctions
		{
			get
			{
				CxRepositoryObject customListsFolder = this.CustomFunctionsFolder;
				if (customListsFolder == null)
				{
					return null;
				}

				return customListsFolder.ActiveObjects;
			}
		}

		public ICollection Batches
		{
			get
			{
				CxRepositoryObject batchesFolder = this.BatchesFolder;
				if (batchesFolder == null)
				{
					return null;
				}

				return batchesFolder.ActiveObjects;
			}
		}

		public ICollection LookUps
		{
			get
			{
				CxRepositoryObject lookUpsFolder = this.LookUpsFolder;
				if (lookUpsFolder == null)
				{
					return null;
				}

				return lookUpsFolder.ActiveInEditModeObjects;
			}
		}

        public CxProject(CxRepositoryObjectDesc objDesc)
            : base(objDesc)
        {
            m_ProjectFlow = null;
        }

        #region PrileRexProject Members
        /// <summary>
        /// Adds five static folders after the base children. The connections folder always gets its
        /// predefined children. The batches folder gets them only when no import is executing.
        /// </summary>
        public override void CreatePredefinedChildren()
        {
            base.CreatePredefinedChildren();

            CxRepositoryObject connectionsFolder = AddStaticChild("DGDbConnectionsFolder");
            connectionsFolder.CreatePredefinedChildren();

            CxRepositoryObject batchesFolder = AddStaticChild("DGBatchesFolder");
            if (!IsImportExecuting)
            {
                batchesFolder.CreatePredefinedChildren();
            }

            AddStaticChild("DGCustomListsFolder");
            AddStaticChild("DGCustomFunctionsFolder");
            AddStaticChild("DGCustomListLookUpsFolder");
        }
		/// <summary>
		/// IsConcurrent is hidden unless the application is multithreaded. Any property still
		/// visible is then hidden if a Registration exists and its RegisterProperty returns false.
		/// </summary>
		protected override bool GetIsPropertyHidden(CxAbstractProperty prop, bool currentValue) 
		{
			bool result = false;
			
			if (prop.Name == "IsConcurrent") 
			{
				result = !((CxDataGeneratorApplication)this.Application).IsMultiThread;
			}
			else 
			{
				result = base.GetIsPropertyHidden(prop, currentValue);
			}

			if (!result && this.Registration != null) 
			{
				result = !this.Registration.RegisterProperty(prop);
			}
			return result;
		}
		#endregion

        /// <summary>
        /// Gathers the registered objects of every active connection. An object whose references
        /// all come from inside the connections folder (or have no owner) becomes a candidate for
        /// deletion. The object-reference properties pointing at candidates are saved and cleared,
        /// then the candidates are deleted. Finally the saved references are restored where both
        /// ends still exist.
        /// </summary>
        protected void CleanupTables()
        {
            ArrayList registeredList = new ArrayList();
            ArrayList candidatedTablesList = new ArrayList();
            Hashtable referencesValues = new Hashtable();

            //1. Take all registered objects
            CxRepositoryObject connections = this.ConnectionsFolder;
            // Without a connections folder the list stays empty and nothing is deleted.
            if (connections != null)
            {
                foreach (CxRepositoryObject conn in connections.ActiveInEditModeObjects)
                {
                    CxAbstractConnection dgConn = (CxAbstractConnection)conn;
                    registeredList.AddRange(dgConn.RegisteredObjects);
                }
            }

            //2. Find candidated objects for deleting
            foreach (CxRepositoryObject child in registeredList)
            {
                Repository.ProgressIndicator.SetProgressValue("Refreshing " + child.Name + "...");

                //2.a. Take all references to this children
                ICollection refs = child.FindReferencePropertiesRecurrentForSelfAndChildren();

                //2.b. Check if they are from the same connection
                bool hasMoreReferences = false;
                foreach (CxAbstractProperty prop in refs)
                {
                    // One reference owned outside the connections folder is enough to keep the
                    // object.
                    if (prop.Owner != null && !prop.Owner.IsChildOf(connections))
                    {
                        hasMoreReferences = true;
                        break;
                    }
                }

                //2.c. If no more refs, save for delete
                if (!hasMoreReferences)
                {
                    candidatedTablesList.Add(child);

                    foreach (CxAbstractProperty prop in refs)
                    {
                        //remove only filled reference-type props!
                        if (prop is CxObjectReferenceProperty)
                        {
                            // Only object-reference properties are cleared and restored. The table
                            // is keyed by property, so each property is restored to one saved
                            // value.
                            referencesValues[prop] = prop.Value;
                        }
                    }

                }
            }

            foreach (CxObjectReferenceProperty prop in referencesValues.Keys)
            {
                // The values are cleared before any Delete runs. The finally block restores them
                // even if a Delete throws partway.
                prop.Value = null;
            }

            //3. Remove unreferenced children
            try
            {
                foreach (CxRepositoryObject candidate in candidatedTablesList)
                {
                    candidate.Delete();
                }
            }
            finally
            {
                //4. Restore all references - it is enough because if not, the reference is lost
                foreach (CxObjectReferenceProperty propRef in referencesValues.Keys)
                {
                    // A reference is restored only when both its owner and its saved target are
                    // still active. References into deleted candidates stay null.
                    if (propRef.Owner != null && propRef.Owner.IsActive)
                    {
                        CxRepositoryObject value = (CxRepositoryObject)referencesValues[propRef];
                        if (value != null && value.IsActive)
                        {
                            propRef.Value = value;
                        }
                    }
                }
            }

        }

		private CxProjectFlow m_ProjectFlow;

		/// <summary>
		/// Lazily created. The constructor sets the field to null, so the first flow access builds
		/// the helper.
		/// </summary>
		private CxProjectFlow GetProjectFlow() 
		{
			if (m_ProjectFlow == null) 
			{
				m_ProjectFlow = new CxProjectFlow(this);
			}
			return m_ProjectFlow;
		}
        public CxFolder ConnectionsFolder
        {
            get
            {
                return (CxFolder)Repository.FindObjectByClass(this.Objects, "DGDbConnectionsFolder");
            }
        }
        public CxFolder BatchesFolder
        {
            get
            {
                return (CxFolder)Repository.FindObjectByClass(this.Objects, "DGBatchesFolder");
            }
        }

        public CxFolder LookUpsFolder
        {
            get
            {
                return (CxFolder)Repository.FindObjectByClass(this.Objects, "DGCustomListLookUpsFolder");
            }
        }

		public CxRepositoryObject CustomListsFolder 
		{
			get
			{
                return Repository.FindObjectByClass(this.Objects, "DGCustomListsFolder");
			}
		}

		/// <summary>
		/// Returns the first active custom list whose Name equals the given name exactly, or null.
		/// obj must belong to a data-generator project, because prj is dereferenced directly.
		/// </summary>
		public static CxCustomList GetCustomListByName(CxRepositoryObject obj, string name)
		{
			CxProject prj = CxProject.FindProject(obj);
            CxRepositoryObject folder = prj.CustomListsFolder;
            if (folder != null)
            {
                foreach (CxRepositoryObject child in folder.ActiveObjects)
                {
                    CxCustomList list = (CxCustomList)child;
                    if (list.Name == name)
                    {
                        return list;
                    }
                }
            }
            return null;
		}
		
		public CxFolder TrendsFolder 
		{
			get
			{
				return (CxFolder)Repository.FindObjectByClass(this.Objects, "DGTrendsFolder");
			}
		}

        public CxFolder CustomFunctionsFolder
        {
            get
            {
                return (CxFolder)Repository.FindObjectByClass(this.Objects, "DGCustomFunctionsFolder");
            }
        }

		/// <summary>
		/// Returns null when the base lookup finds no project or finds a project of a different
		/// class.
		/// </summary>
		public static CxProject FindProject(CxRepositoryObject child)
		{
            CxRepositoryObject proj = DalvoTra.BaseEntityClasses.Entity.CxProject.FindProject(child);

			return (proj is CxProject ? (CxProject)proj : null);
		}

        protected CxRepositoryObjectsTable m_LookUpsTable = null;
        protected bool m_IsLookupsInEditState = false;

        /// <summary>
        /// Creates the lookup children table and puts it into edit only once; later calls reuse it.
        /// Then every active lookup not already editing its fields starts editing them. Nothing
        /// happens when the lookups folder is missing.
        /// </summary>
        public void EditLookUps()
        {
            if (LookUpsFolder != null)
            {
                if (m_LookUpsTable == null)
                {
                    m_LookUpsTable = LookUpsFolder.CreateChildrenTable();
                    if (m_LookUpsTable != null)
                    {
                        m_LookUpsTable.Edit();
                    }
                }
                CxRepositoryObject[] lookUps = LookUpsFolder.ActiveInEditModeObjects;
                foreach (CxRepositoryObject obj in lookUps)
                {
                    CxLookUp lookUp = (CxLookUp)obj;
                    if (!lookUp.GetFieldsEditState())
                    {
                        lookUp.EditFields();
                    }
                }
                m_IsLookupsInEditState = true;
            }
        }

        public void PostLookUps()
        {
            if (LookUpsFolder != null)
            {
                // Works on a snapshot of all Objects, not only active ones. Each lookup's fields
                // are posted before the lookup itself.
                ArrayList list = new ArrayList(LookUpsFolder.Objects);
                foreach (CxLookUp lookUp in list)
                {
                    if (lookUp.GetFieldsEditState())
                    {
                        lookUp.PostFields();
                    }
                    if (!lookUp.IsPosted)
                    {
                        lookUp.Post();
                    }
                }
                // The table is posted after the lookups, then disposed and forgotten, so the next
                // EditLookUps creates a new one.
                if (m_LookUpsTable != null)
                {
                    if (m_LookUpsTable.IsInEditState)
                    {
                        m_LookUpsTable.Post();
                    }
                    LookUpsFolder.DisposeChildrenTable();
                    m_LookUpsTable = null;
                }
                m_IsLookupsInEditState = false;
            }
        }

        /// <summary>
        /// Runs in the opposite order to PostLookUps: the table is cancelled and disposed first,
        /// then each lookup's fields and each unposted lookup are cancelled.
        /// </summary>
        public void CancelLookUps()
        {
            if (LookUpsFolder != null)
            {
                if (m_LookUpsTable != null)
                {
                    if (m_LookUpsTable.IsInEditState)
                    {
                        m_LookUpsTable.Cancel();
                    }
                    LookUpsFolder.DisposeChildrenTable();
                    m_LookUpsTable = null;
                }
                ArrayList list = new ArrayList(LookUpsFolder.Objects);
                foreach (CxLookUp lookUp in list)
                {
                    if (lookUp.GetFieldsEditState())
                    {
                        lookUp.CancelFields();
                    }
                    if (!lookUp.IsPosted)
                    {
                        lookUp.Cancel();
                    }
                }
                m_IsLookupsInEditState = false;
            }
        }

		/// <summary>
		/// Joins the names of active sequences with ", " and trims the trailing separator. For
		/// example, A and B become "A, B, " and then "A, B". A missing or empty folder gives "".
		/// </summary>
		private string GetSequencesText()
		{
			CxFolder folder = (CxFolder)SequencesFolder;
			System.Text.StringBuilder seqList = new System.Text.StringBuilder();

			if (folder != null)
			{
				CxRepositoryObject[] seqs = folder.ActiveObjects;
				foreach (CxRepositoryObject obj in seqs)
				{
					CxSequence seq = (CxSequence)obj;
					seqList.Append(seq.Name);
					seqList.Append(", ");
				}
				if (seqList.Length > 2) 
				{
					seqList.Remove(seqList.Length - 2, 2);
				}
			}
			return seqList.ToString();
		}

		private string GetGlobalsText()
		{
			CxFolder folder = (CxFolder)this.GlobalVariablesFolder;
			System.Text.StringBuilder globList = new System.Text.StringBuilder();

			if (folder != null)
			{
				CxRepositoryObject[] glbls = folder.ActiveObjects;
				foreach (CxRepositoryObject obj in glbls)
				{
                    CxFlowObjectVariable glbl = (CxFlowObjectVariable)obj;
					globList.Append(glbl.Name);
					globList.Append(", ");
				}
				if (globList.Length > 2) 
				{
					globList.Remove(globList.Length - 2, 2);
				}
			}
			return globList.ToString();
		}

		public string GlobalsText
		{
			get
			{
				return this.GetGlobalsText();
			}
		}

        /// <summary>
        /// Concatenates the GetCSharpString text of every active global, with no separator.
        /// GlobalsText, by contrast, lists the names.
        /// </summary>
        public string GetGlobals()
        {
            CxFolder folder = (CxFolder)this.GlobalVariablesFolder;
            System.Text.StringBuilder globList = new System.Text.StringBuilder();

            if (folder != null)
            {
                CxRepositoryObject[] glbls = folder.ActiveObjects;
                foreach (CxRepositoryObject obj in glbls)
                {
                    CxFlowObjectVariable glbl = (CxFlowObjectVariable)obj;
                    globList.Append(glbl.GetCSharpString());
                }
            }
            return globList.ToString();
        }

		public string Globals
		{
			get
			{
                return this.GetGlobals();
			}
		}

		public string PrecedingScript
		{
			get
			{
				return (string)this["PrecedingScript"];
			}
			set
			{
				this["PrecedingScript"] = value;
			}
		}

		public CxRepositoryObject GlobalVariablesFolder
		{
			get
			{
				return Repository.FindObjectByClass(ActiveObjects, "DGFlowObjVariablesFolder");
			}
		}

		public CxRepositoryObject[] GetSequences()
		{
			if (SequencesFolder != null)
			{
				return SequencesFolder.ActiveObjects;
			}
			else
			{
				return null;
			}
		}

		public CxRepositoryObject SequencesFolder
		{
			get
			{
				return Repository.FindObjectByClass(ActiveObjects, "DGSequencesFolder");
			}
		}

		/// <summary>
		/// The calculated "Globals" property returns the name list from GetGlobalsText, not the C#
		/// text returned by the Globals member.
		/// </summary>
		protected override object GetPropertyCalculatedValue(CxAbstractProperty prop) 
		{
			switch(prop.Name) 
			{
				case "Globals": 
					return GetGlobalsText();
				case "SequencesText":
					return GetSequencesText();
				case "DisplayPopulationRules":
					return GetDisplayPopulationRulesText();
				default:
					return base.GetPropertyCalculatedValue(prop);
			}
		}

		public string SequencesText 
		{
			get 
			{
				return GetSequencesText();
			}
		}

		/// <summary>
		/// Builds a new CxSmartPopulation on each call and reports its count as text, for example
		/// "3 active rule(s)".
		/// </summary>
		public string GetDisplayPopulationRulesText()
		{
			CxSmartPopulation sp = new CxSmartPopulation(this, NxSmartPopulationMode.Default);
			return (sp.GetActiveRuleCount().ToString() + " active rule(s)");
		}
        public IList GlobalVariables
        {
            get
            {
                ArrayList globals = new ArrayList();
                if (GlobalVariablesFolder != null)
                {
                    CxRepositoryObject[] chians = GlobalVariablesFolder.ActiveObjects;
                    if (chians != null)
                    {
                        foreach (CxRepositoryObject obj in chians)
                        {
                            CxFlowObjectVariable gloabalChain = (CxFlowObjectVariable)obj;
                            globals.Add(gloabalChain);
                        }
                    }
                }
                // ArrayList.Sort relies on the variable objects being comparable with each other.
                globals.Sort();
                return globals;
            }
        }

		/// <summary>
		/// This interface overload returns true without touching the list. It is the one DoValidate
		/// calls, so validation does not run the full Synchronize below.
		/// </summary>
		public bool Synchronize(IList validationResult) 
		{
			return true;
		}

        /// <summary>
        /// Hides the base Synchronize. It runs the repository synchronization, removes tables
        /// referenced only by connections, then resets the schema description of each native
        /// connection. The result comes from the synchronization step alone.
        /// </summary>
        public new bool Synchronize()
        {
            bool result = CxDGRepositoryObject.Synchronize(this);
            CleanupTables();

            foreach (CxAbstractConnection con in this.Connections)
            {
                if (con is CxAbstractNativeConnection)
                {
                    ((CxAbstractNativeConnection)con).ResetSchemaDescription();
                }
            }
            return result;
        }

        public void CleanupUnusedLookUps()
        {
            // Skipped while the project itself is being deleted.
            if (IsDeleting == false)
            {
                ArrayList lookUpsForDelete = new ArrayList();
                ICollection lookUps = this.LookUps;
                if (lookUps != null)
                {
                    foreach (CxRepositoryObject lu in lookUps)
                    {
                        ICollection refs = lu.FindReferencesForSelfAndChildren();
                        if (refs == null || refs.Count == 0)
                        {
                            lookUpsForDelete.Add(lu);
                        }
                    }

                    // Lookups with no references to themselves or their children are collected
                    // first and deleted afterwards, so the collection is not changed while it is
                    // enumerated.
                    foreach (CxRepositoryObject lu in lookUpsForDelete)
                    {
                        lu.Delete();
                    }
                }
            }
        }

        public void DoBeforeConnectionDelete(CxRepositoryObject connection)
        {
            if (connection != null && connection.IsActive)
            {
                // Unused lookups are cleaned up only for the Passive product type and only while
                // the connection is still active.
                if (this.Registration.ProductType == NxProductType.Passive)
                {
                    CleanupUnusedLookUps();
                }
            }
        }


        public CxRegistration Registration
        {
            get
            {
                // Null when the application is not a data-generator application.
                // GetIsPropertyHidden checks for this.
                if (this.Application is CxDataGeneratorApplication)
                {
                    return ((CxDataGeneratorApplication)this.Application).Registration;
                }
                return null;
            }
        }

        public bool IsLookupsInEditState
        {
            get
            {
                return m_IsLookupsInEditState;
            }
        }
        #region implementation of ValidateChildren
        /// <summary>
        /// The result short-circuits. While CxDGRepositoryObject.IsSynchronizing, base validation
        /// is skipped and childrenValidated stays false.
        /// </summary>
        protected override bool DoValidate(IList validateResult, out bool childrenValidated)
        {
            bool result = true;
            childrenValidated = false;
            result = result && Synchronize(validateResult);

            if (!CxDGRepositoryObject.IsSynchronizing)
            {
                result = result && base.DoValidate(validateResult, out childrenValidated);
            }
            return result;
        }
        #endregion

        #region IxFlowObject Members

        /// <summary>
        /// The explicit interface members forward to the project's own Id and Name.
        /// </summary>
        string IxFlowObject.Id
        {
            get
            {
                return Id;
            }
        }

        string IxFlowObject.Name
        {
            get
            {
                return Name;
            }
            set
            {
                this.Name = value;
            }
        }

        #endregion
	}
}
