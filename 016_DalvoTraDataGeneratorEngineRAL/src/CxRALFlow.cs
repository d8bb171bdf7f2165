using System.Collections;

using DalvoTra.Utils;

using DalvoTra.Data;
using DalvoTra.Data.DbSchemaDescription;

using DalvoTra.DataGenerator.Entity;
using DalvoTra.DataGenerator.Functions;
using DalvoTra.DataGenerator.Engine.Common;

namespace DalvoTra.DataGenerator.Engine.RAL
{
	/// <summary>
	/// Represents flow element in Engine
	/// </summary>
	public class CxRALFlow : CxRALFlowObject
	{
		private IxFlow m_Flow;
		private ICollection m_FlowObjects;
		private IxExpressionValidator m_GlobalsValidator;

		public override IxExpressionValidator ExpressionValidator
		{
			// Null unless a constructor taking a validator was used.
			get { return(m_GlobalsValidator); }
		}

		/// <summary>
		/// Gets a value indicating whether it is concurrent flow.
		/// </summary>
		/// <value><c>true</c> if this instance is concurrent; otherwise, <c>false</c>.</value>
		public bool IsConcurrent
		{
			get { return(m_Flow.IsConcurrent); }
		}

		#region PUBLIC PROPERTIES

		/// <summary>
		/// Gets the sequence of flow objects contained in the flow in appropriate order (as they should be executed).
		/// </summary>
		/// <value>The sequence of <see cref="CxRALFlowObject"/> contained in the flow</value>
		public ICollection FlowObjects
		{
			get
			{
				if(m_FlowObjects == null)
				{
					// Converted on first read and cached; the flow's objects are not re-read
					// afterwards, so later changes to the underlying flow are not seen.
					m_FlowObjects = ConvertFlowObjects(m_Flow.FlowObjects);
				}
				return m_FlowObjects;
			}
		}

		#endregion // PUBLIC PROPERTIES

		#region CONSTRUCTORS

		/// <summary>
		/// Constructs an instance of <c>CxRALFlow</c> object
		/// </summary>
		/// <param name="batch">instance of <see cref="IxFlow"/></param>
		/// <param name="repository">instance of <see cref="CxRALRepository"/> where the flow takes its context</param>
		public CxRALFlow(CxBatch batch, CxRALRepository repository) :
			base((IxFlow) batch, repository)
		{
			m_Flow = (IxFlow) batch;
			m_FlowObjects = null;
			m_GlobalsValidator = null;
		}

		public CxRALFlow(CxBatch batch, CxRALRepository repository, IxExpressionValidator validator) :
			base((IxFlow) batch, repository)
		{
			m_Flow = (IxFlow) batch;
			m_FlowObjects = null;
			m_GlobalsValidator = validator;
		}

		public CxRALFlow(CxProject project, CxRALRepository repository, IxExpressionValidator validator) :
			base((IxFlow) project, repository)
		{
			m_Flow = (IxFlow) project;
			m_FlowObjects = null;
			m_GlobalsValidator = validator;
		}

		#endregion // CONSTRUCTORS

		/// <summary>
		/// A missing name stops validation at once, because the full name used in every later
		/// message cannot be built without it.
		/// </summary>
		public override CxEngineValidationResultRecord ValidateSelf(string parentFullName)
		{
			CxRALValidationResultRecord validationResult = new CxRALValidationResultRecord(ObjectId, Name);
			if(CxValidationChecks.IsEmptyString(Name))
			{
				ExResourceMsg msg = ExResourceMsg.CreateMessage("RAL_011", "PROJECT_NAME", parentFullName);
				validationResult.Errors.Add(msg);
				return(validationResult);
			}
			string fullName = MakeFullName(parentFullName);
			// Reading FlowObjects here triggers the lazy conversion if it has not run yet.
			if(FlowObjects.Count == 0)
			{
				ExResourceMsg msg = ExResourceMsg.CreateMessage("RAL_012", "BATCH_NAME", fullName);
				validationResult.Errors.Add(msg);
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
			
			// Children are skipped when the name is empty, since they are validated with this
			// flow's name as their parent.
			if(CxValidationChecks.IsEmptyString(Name))
			{
				// Returns null rather than an empty list when nothing was found; callers test for
				// null.
				return((resultList.Count == 0) ?  null : resultList);
			}
			
			foreach(CxRALFlowObject flowObj in FlowObjects)
			{
				// Inactive flow objects are never validated.
				if(!flowObj.IsActive) continue;

				IList chList = flowObj.ValidateAll(Name);
				if(chList != null)
				{
					AddToContext(chList);
					resultList.AddRange(chList);
				}
			}
			return((resultList.Count == 0) ? null : resultList);
		}
	} // end of class CxRALFlow
} // end of namespace
