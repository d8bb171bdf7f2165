/*
 * Gives a flow object views of its global variables, which are the active children of its child
 * folder of class DGFlowObjVariablesFolder; that folder is looked up again on every access. Each
 * view walks those children and casts every one to CxFlowObjectVariable, so a child of any other
 * type throws. Flow membership and ordering are left to subclasses.
 */
using System;
using System.Collections;
using System.Text;

using DalvoTra.Repository;
using DalvoTra.BaseEntityClasses.Entity;

namespace DalvoTra.DataGenerator.Entity
{
	public abstract class CxFlowObject : CxDGRepositoryObject, IxFlowObject
	{
		public CxFlowObject()
		{
		}

		public CxFlowObject(CxRepositoryObjectDesc objDesc)
			: base(objDesc)
		{
		}


		#region Properties
		public string GetGlobalsText()
		{
			CxFolder folder = GlobalVariablesFolder as CxFolder;
			StringBuilder result = new StringBuilder();
			if (folder != null)
			{
				CxRepositoryObject[] globalVars = folder.ActiveObjects;
				foreach(CxRepositoryObject globalVar in globalVars)
				{
					CxFlowObjectVariable variable = (CxFlowObjectVariable) globalVar;
					result.Append(variable.Name);
					result.Append(", ");
				}
				// Drops the trailing separator: variables A and B give "A, B, ", which is trimmed
				// to "A, B"; an empty folder leaves the builder empty.
				if (result.Length > 2)
				{
					result.Remove(result.Length - 2, 2);
				}
			}
			return result.ToString();
		}

		public string GetGlobals()
		{
			CxFolder folder = GlobalVariablesFolder as CxFolder;
			StringBuilder result = new StringBuilder();
			if (folder != null)
			{
				CxRepositoryObject[] globalVars = folder.ActiveObjects;
				foreach(CxRepositoryObject obj in globalVars)
				{
					CxFlowObjectVariable globalVar = (CxFlowObjectVariable)obj;
					// Each variable's C# text is appended as it is, with no separator added here.
					result.Append(globalVar.GetCSharpString());
				}
			}
			return result.ToString();
		}


		public string Globals
		{
			get
			{
				return GetGlobals();
			}
		}

		public string GlobalsText
		{
			get
			{
				return GetGlobalsText();
			}
		}

		[System.ComponentModel.Browsable(false)]
		public CxRepositoryObject GlobalVariablesFolder
		{
			get
			{
				return Repository.FindObjectByClass(ActiveObjects, "DGFlowObjVariablesFolder");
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

		[System.ComponentModel.Browsable(false)]
		public IList GlobalVariables
		{
			get
			{
				ArrayList result = new ArrayList();

				if (GlobalVariablesFolder != null)
				{
					CxRepositoryObject[] globalVars = GlobalVariablesFolder.ActiveObjects;
					if (globalVars != null)
					{
						foreach(CxRepositoryObject globalVar in globalVars)
						{
							CxFlowObjectVariable variable = (CxFlowObjectVariable)globalVar;
							result.Add(variable);
						}
					}
				}

				// The list is sorted by the variables' own comparison, unlike Globals and
				// GlobalsText, which keep folder order. A new list is built on each call, so
				// changing it leaves the folder untouched.
				result.Sort();
				return result;
			}
		}
		#endregion


		#region IxFlowObject Members

		/// <summary>
		/// These explicit implementations hand IxFlowObject callers the base repository Id and
		/// Name.
		/// </summary>
		string IxFlowObject.Id
		{
			get
			{
				return base.Id;
			}
		}

		string IxFlowObject.Name
		{
			get
			{
				return base.Name;
			}
			set
			{                
				base.Name = value;
			}
		}


		public abstract bool IsActiveInFlow{get;set;}
		public abstract bool IsPseudoRandom{get;set;}

		public abstract IxFlow Flow{get;}
		public abstract bool IsConcurrent{get;}

		public abstract ICollection ForerunnersFlowObjects{get;}
		#endregion
	}
}
