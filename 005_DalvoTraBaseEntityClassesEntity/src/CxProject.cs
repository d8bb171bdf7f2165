/*
 * A project node whose validation, modified check and name table also cover outside objects linked
 * to it. FindNonProjectFolderDependencies maps each external object to its first parent and drops
 * duplicates. The validation methods and GetIsModifiedObjectOrChildren reuse that list. It also
 * hides the demo flag and controls its export.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using DalvoTra.Repository;
using DalvoTra.Utils;

namespace DalvoTra.BaseEntityClasses.Entity
{
	public class CxProject : CxRepositoryObject
	{
		public const string DEMO_PROJECT_PROPERTY = "IsDemoProject";

		#region Constructors and Destructor
		public CxProject(CxRepositoryObjectDesc objDesc) : base(objDesc) {}
		#endregion

		#region Public Methods

		public IList FindNonProjectFolderDependencies(bool modifiedObjectsOnly)
		{
			// Choosing the modified-only list narrows the result to dependencies that have
			// changes.
			IList dependsFromExternal = (modifiedObjectsOnly ? FindDependsFromExternalModifiedList() 
				: FindDependsFromExternalList());
			ArrayList result = new ArrayList();
			if (dependsFromExternal != null)
			{
				foreach (CxRepositoryObject obj in dependsFromExternal)
				{
					CxRepositoryObject parent = obj.FindFirstParent();
					// Several external objects can share one top parent, so each parent is added
					// once, compared by IndexOf. A null list gives an empty result.
					if (result.IndexOf(parent) < 0)
						result.Add(parent);
				}
			}
			return result;
		}

		public IList FindNonProjectFolderDependencies()
		{
			return FindNonProjectFolderDependencies(false);
		}

		public bool ValidateBeforeSaveWithDependencies()
		{
			IList dependencies = FindNonProjectFolderDependencies();
			// Cleared before the base check. Messages from the repository's check of the
			// dependencies are appended after it, so both sets end up in one list.
			m_ValidateResult.Clear();
			bool result = base.ValidateBeforeSave();
			// A failure here makes the result false even when the project itself passed.
			if (!this.Repository.ValidateObjectsBeforeSave(dependencies))
			{
				result = false;
				m_ValidateResult.AddRange(this.Repository.ValidateResult);
			}
			return result;
		}

		public bool ValidateWithDependencies()
		{
			IList dependencies = FindNonProjectFolderDependencies();
			m_ValidateResult.Clear();
			// Same flow as ValidateBeforeSaveWithDependencies, but with the plain validation
			// calls.
			bool result = base.Validate();
			if (!this.Repository.ValidateObjects(dependencies))
			{
				result = false;
				m_ValidateResult.AddRange(this.Repository.ValidateResult);
			}
			return result;
		}

		protected override bool GetIsModifiedObjectOrChildren()
		{
			bool result = base.GetIsModifiedObjectOrChildren();
			// The dependency list is built only when the project and its children show no change,
			// and the first modified dependency ends the search.
			if (!result)
			{
				IList dependencies = FindNonProjectFolderDependencies();
				foreach (CxRepositoryObject obj in dependencies)
				{
					if (obj.IsModifiedObjectOrChildren)
						return true;
				}
			}
			return result;
		}

		public static CxProject FindProject(CxRepositoryObject obj)
		{
			// Starts at obj itself, so a project passed in returns itself. Null results when no
			// ancestor is a project.
			for (; obj != null; obj = obj.Parent)
				if (obj is CxProject) return (CxProject)obj;
			return null;
		}

		protected override void AddUsedObjectNamesToTable(Hashtable t)
		{
			base.AddUsedObjectNamesToTable(t);
			// After a rename, both the old and new upper-cased names point to this project. The
			// old name is written only if no other entry holds it.
			if (this.UpdateState == NxRepositoryObjectUpdateState.Renamed)
			{
				string oldName = CxUtils.ToUpper(this.OldName);
				if (t[oldName] == null)
					t[oldName] = this;
				t[CxUtils.ToUpper(this.Name)] = this;
			}
		}
		#endregion

		#region Protected Methods

		protected override bool GetIsPropertyHidden(CxAbstractProperty prop, bool currentValue)
		{
			// The demo flag is hidden unless a repository exists and allows editing predefined
			// items.
			if (prop != null && prop.Name == DEMO_PROJECT_PROPERTY)
				return this.Repository == null || !this.Repository.EditPredefinedItems;
			else
				return base.GetIsPropertyHidden(prop, currentValue);
		}

		protected override void DoAfterGetXml(XmlDocument doc)
		{
			base.DoAfterGetXml(doc);
			// Sets the demo attribute to N on the main exported element only when the export
			// options include the IsPredefinedSetToFalseForPredefinedItems flag.
			if (doc != null && doc.DocumentElement != null
				&& (CxRepositoryObject.m_ExportOptions & NxExportOptions.IsPredefinedSetToFalseForPredefinedItems) != 0)
			{
				XmlElement projectElement = GetMainExportObjectElement(doc);
				if (projectElement != null)
					projectElement.SetAttribute(DEMO_PROJECT_PROPERTY, "N");
			}
		}
		#endregion
		
		#region Public Properties
		
		public bool IsDemoProject
		{
			get
			{
				CxAbstractProperty prop = this.FindProperty(DEMO_PROJECT_PROPERTY);
				// False when the property is missing or is not a boolean property.
				return prop is CxBoolProperty && ((CxBoolProperty)prop).BoolValue;
			}
			set
			{
				CxAbstractProperty prop = this.FindProperty(DEMO_PROJECT_PROPERTY);
				// Setting the value does nothing when the project has no such property.
				if (prop != null)
					prop.Value = value;
			}
		}

		#endregion
	}
}
