/*
 * Models a batch: a repository object that groups run children (class code "DGRun") and takes part
 * in flow ordering inside a project. Its settings are read and written through the object's
 * indexer-backed property bag. Forerunner batches are stored as one semicolon-joined id string and
 * are resolved back through Repository.FindObjectById when read. Sequence numbers tie the pieces
 * together: UpdateRunsOrder renumbers active runs and removes run forerunners that are not
 * earlier, lookups offer only batches with a lower number, and adding or deleting a batch under a
 * CxBatchesFolder makes the folder reorder its batches.
 */
using System;
using System.Collections;
using DalvoTra.BaseEntityClasses.Entity;
using DalvoTra.Repository;
using DalvoTra.Utils;
using System.Xml;
using DalvoTra.DataGenerator.Utils;
namespace DalvoTra.DataGenerator.Entity
{
	#region  CxBatch
	public class CxBatch : CxFlow, IxSynchronizeable
	{

		#region  Constructor
		public CxBatch ( CxRepositoryObjectDesc objDesc ) : base (objDesc)
		{
		}
		#endregion

		#region  Events 

		public override void CreatePredefinedChildren()
		{
			base.CreatePredefinedChildren();
		}

		#endregion

		#region  Fields

		/// <summary>
		/// Static, so it is shared by every CxBatch: setting IsInactiveRunHidden on one batch
		/// changes it for all of them.
		/// </summary>
		protected static bool m_IsInactiveRunHidden = false;


		#endregion

		#region  Properties 
		public string Comments
		{
			get{ return (string) this["Comment"]; }
			set{ this["Comment"] = value; }
		}

		public override bool IsActiveInFlow
		{
			get{ return (bool) this["Active"];}
			set{ this["Active"] = value; }
		}

		public override bool IsPseudoRandom
		{
			// The value is stored as the text "PSEUDO" or "REAL". Any stored text other than
			// "PSEUDO" reads as false.
			get{ return this["PseudoRandom"].ToString() == "PSEUDO";}
			set{ if ( value ) this["PseudoRandom"] = "PSEUDO"; else this["PseudoRandom"] = "REAL";}
		}
		public CxBatch[] Forerunners
		{
			get
			{
				// An empty id string gives an empty array, not null.
				if ( CxUtils.IsEmpty (ForerunnerIds) ) return new CxBatch[0];

				// Ids are resolved in their stored order. Ids that no longer resolve, inactive
				// objects and non-batch objects are skipped without error, so the result can be
				// shorter than the id list; "A;B;C" with B deleted gives [A, C].
				string[] IDs = ForerunnerIds.Split(';');
				ArrayList objs = new ArrayList(IDs.Length);

				for ( int i = 0; i != IDs.Length; i ++ )
				{
					CxRepositoryObject obj = Repository.FindObjectById ( IDs[i]);
					if ( obj != null && obj.IsActive && obj is CxBatch ) objs.Add (obj);
				}

				return (CxBatch[]) objs.ToArray( typeof (CxBatch) );
			}
			set
			{
				// A null or empty array clears the stored ids to null rather than writing an empty
				// string.
				if ( value == null || value.Length == 0) 
				{
					ForerunnerIds = null;
					return;
				}
			
				string ids = "";

				// Null entries are skipped, and a separator is written only between ids that are
				// kept, so [X, null, Y] is stored as "X;Y".
				for ( int i = 0; i != value.Length; i ++)
				{
					if ( value[i] != null ) 
					{
						if ( ids != "" ) ids += ";";
						ids += value[i].Id;
					}
				}
				ForerunnerIds = ids;
			}
		}

		private string ForerunnerIds
		{
			get{ return (string) this["ForerunnerIds"]; }
			set{ this["ForerunnerIds"] = value; }
		}

		public override IxFlow Flow
		{
			get
			{
				// The cast expects the batch to sit exactly two levels below a CxProject. Any
				// other grandparent makes it throw InvalidCastException.
				CxProject project = (CxProject) Parent.Parent;
				return project;
			}
		}
	
		public override bool IsConcurrent
		{
			get
			{
				return ((bool) this["IsConcurrent"]) ;
			}
		}

		public override ICollection ForerunnersFlowObjects
		{
			get
			{
				return Forerunners;
			}
		}

		public override ICollection FlowObjects
		{
			get
			{
				// Only active children with class code "DGRun" count as flow objects, whereas Runs
				// is built from all children.
				ArrayList runs = new ArrayList();

				foreach ( CxRepositoryObject obj in ActiveObjects )
				{
					if ( obj.ClassCd == "DGRun" ) runs.Add ( obj );
				}

				return runs;
			}
		}
		
		public string ForerunnersText
		{
			get{ return GetForerunnersText (); }
		}

		private string GetForerunnersText ()
		{
			// Unlike Forerunners, this does not filter by IsActive or by type, so the name of any
			// object that still resolves is listed, joined with ", ". Null ids give null.
			if ( ForerunnerIds == null ) return null;

			string[] IDs = ForerunnerIds.Split(';');
			string forerunners = "";

			for ( int i = 0; i != IDs.Length; i ++ )
			{
				CxRepositoryObject obj = Repository.FindObjectById ( IDs[i]);
				if ( obj != null ) 
				{
					if ( forerunners != "" ) forerunners += ", ";
					forerunners += obj.Name;
				}
			}

			return forerunners;
		}


		#endregion

		#region  Methods 
		protected override bool GetIsPropertyReadOnly(CxAbstractProperty prop, bool currentValue)
		{
			// Only IsActive is forced to read-only. Every other property keeps the value passed
			// in.
			if ( prop.Name !=	"IsActive" ) return currentValue;

			return true;
		}

		protected override bool GetIsPropertyHidden( CxAbstractProperty prop, bool currentValue )
		{
			// These two properties are shown only when the application runs multi-threaded.
			if ( prop.Name == "ForerunnersText" || prop.Name == "IsConcurrent")
			{
				return !((CxDataGeneratorApplication)Application).IsMultiThread;
			}
			else
				return base.GetIsPropertyHidden (prop, currentValue);
		}

		public string GetUniqueRunName( string baseTableName )
		{
			ArrayList runList = new ArrayList();

			// Names of runs that are active or active in edit mode count as taken. Names of
			// inactive runs can be handed out again.
			foreach ( CxRun objRun in Runs ) if ( objRun.IsActive  || objRun.IsActiveInEditMode ) runList.Add ( objRun.Name );

			return CxDGUtils.GetUniqueName ( runList, baseTableName );
		}

		public bool IsRunNameValid (string baseTableName)
		{
			// A null name is invalid. The comparison uses ToUpper on both sides, so "Orders"
			// clashes with an existing "ORDERS".
			bool result = (baseTableName!=null); 
			if  (result) foreach ( CxRun objRun in Runs )
							if (objRun.IsActive  || objRun.IsActiveInEditMode) 
								if (objRun.Name.ToUpper()==baseTableName.ToUpper()) 
								{
									result=false;
									break;
								}
			return result;
		}

		public override bool IsLookupObjectFound(CxRepositoryObject obj, CxObjectReferenceProperty prop)
		{
			if ( obj is CxBatch ) 
			{
				CxBatch batch = (CxBatch) obj;
				// Only batches with a strictly lower sequence number are offered, which excludes
				// this batch itself and every later batch.
				return ( batch.SequenceNumber < this.SequenceNumber);
			}

			return false;
		}
		protected override bool IsLookupObjectFoundMethodImplemented()
		{
			return true;
		}

		protected override void DoOnChildrenOrderChanged(CxRepositoryObject sender, bool refreshChildrenTable)
		{
			base.DoOnChildrenOrderChanged (sender, refreshChildrenTable);
			// Runs are renumbered only after the base class has applied the new child order.
			UpdateRunsOrder ();
		}

		public void UpdateRunsOrder ()
		{
			// The numbering pass must come before the forerunner pass, because the second pass
			// compares the new numbers. Example: active runs A, B, C become 1, 2, 3; if B lists C
			// as a forerunner, C's 3 is not below B's 2, so that entry is nulled before
			// B.Forerunners is reassigned.
			int order = 1;

			foreach ( CxRun run in Runs )
			{
				if ( !run.IsActive) continue;
				run.SequenceNumber = order;
				order ++;
			}
			foreach ( CxRepositoryObject obj in ActiveObjects )
			{
				if ( !(obj is CxRun)) continue;
				CxRun run = (CxRun) obj;
				CxRun[] forerunners = run.Forerunners;

				for ( int i = 0; i != forerunners.Length; i ++ ) 
				{
					if ( forerunners[i].SequenceNumber >= run.SequenceNumber ) forerunners[i] = null;
				}

				run.Forerunners = forerunners;
			}
		}

		public bool IsInactiveRunHidden 
		{  
			get 
 
			{ 
				return m_IsInactiveRunHidden; 
			} 
 
			set 
 
			{ 
				m_IsInactiveRunHidden = value; 
			} 
		}
		public IList GetRuns ()
		{
			ArrayList runs = new ArrayList();
			// Reads all children, not only active ones. GetActiveRuns and GetActiveInEditModeRuns
			// filter the result.
			foreach ( CxRepositoryObject obj in this.Objects )
			{
				if ( obj.ClassCd == "DGRun")
					runs.Add(obj);
			}
			return runs;
		}

		public IList GetActiveRuns ()
		{
			ArrayList runs = new ArrayList();
			foreach (CxRun run in Runs)
			{
				if ( run.IsActive) runs.Add ( run);
			}
			return runs;
		}

		public IList GetActiveInEditModeRuns ()
		{
			ArrayList runs = new ArrayList();
			foreach (CxRun run in Runs)
			{
				if ( run.IsActive || run.IsActiveInEditMode ) runs.Add ( run);
			}
			return runs;
		}

		public CxFolder VariablesFolder
		{
			get{ return (CxFolder)Repository.FindObjectByClass( this.Objects, "DGFlowObjVariablesFolder" );}
		}

		protected override object GetPropertyCalculatedValue( CxAbstractProperty prop )
		{
			switch ( prop.Name ) 
			{
				// Globals and ForerunnersText are computed on demand. Every other property falls
				// through to the base class.
				case "Globals": return GetGlobalsText();
				case "ForerunnersText": return GetForerunnersText(); 
			}
			return base.GetPropertyCalculatedValue(prop);
		}

		protected override void DoOnAdded()
		{
			base.DoOnAdded ();
			// Keeps the numbering of sibling batches current whenever a batch is added or removed.
			if ( this.Parent is CxBatchesFolder ) 
				((CxBatchesFolder)this.Parent).UpdateBatchesOrder();

		}

		protected override void DoOnDeleted(bool toBeDisposed)
		{
			base.DoOnDeleted (toBeDisposed);
			if ( this.Parent is CxBatchesFolder ) 
				((CxBatchesFolder)this.Parent).UpdateBatchesOrder();
		}
		#endregion	

		#region  Properties

		public IList Runs
		{
			get{ return GetRuns (); }
		}

		public IList ActiveRuns
		{
			get{ return GetActiveRuns (); }
		}

		public IList ActiveInEditModeRuns
		{
			get{ return GetActiveInEditModeRuns (); }
		}

		public int  SequenceNumber
		{
			// A missing or unparseable stored value reads as 0.
			get {return CxUtils.ParseInt( this["SequenceNumber"], 0 );}
			set {this["SequenceNumber"] = value;}

		}

		protected override bool DoValidate(IList result, out bool childrenValidated)
		{
			// An inactive batch passes validation and its children are reported as validated,
			// unless this batch is itself the root being validated.
			if (!IsActiveInFlow && CxRepositoryObject.RootValidatedObject != this) { childrenValidated = true; return true; }
			return base.DoValidate(result, out childrenValidated);
		}
			
		public void ResetRunsSchemaDescription ()
		{
			foreach ( CxRun run in Runs )
			{
				// Runs without a target connection are skipped. Resetting drops the cached schema,
				// so it is rebuilt on next use.
				if ( run.TargetConnection != null ) run.TargetConnection.ResetSchemaDescription ();
			}
		}

		public bool Synchronize(IList validationResult)
		{
			// Schemas are reset only when this batch is the root of validation. The method returns
			// true in every case.
			if ( CxRepositoryObject.RootValidatedObject == this ) ResetRunsSchemaDescription();

			return true;
		}


		protected override void ValidateXmlElementBeforePut(System.Xml.XmlElement element)
		{
			base.ValidateXmlElementBeforePut (element);

			// For the Basic product type, importing a child element whose class code is "DGBatch"
			// throws ExImportNewObjectException with message DG_ENTITY_008.
			if ( ((CxDataGeneratorApplication)Application).Registration.ProductType == NxProductType.DataGeneratorBasic && GetClassCodeForXmlChild( element, element.Name) == "DGBatch" )
				throw new ExImportNewObjectException ( this, GetExportDisplayPath( element), ExResourceMsg.CreateMessage ("DG_ENTITY_008").Message );

		}
		#endregion


	}
	#endregion
}
