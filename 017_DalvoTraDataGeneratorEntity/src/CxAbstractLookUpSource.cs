/*
 * Abstract base for look-up sources held in the repository. Each source gets a predefined fields
 * folder child when it is created. FieldsFolder locates that folder, and Fields lists its active
 * members. Subclasses supply the source kind, name, table and query.
 */
using System;
using System.Collections;
using DalvoTra.Utils;

using DalvoTra.Repository;
using DalvoTra.BaseEntityClasses.Entity;

namespace DalvoTra.DataGenerator.Entity
{
	public abstract class CxAbstractLookUpSource : CxDGRepositoryObject
	{
		public CxAbstractLookUpSource(CxRepositoryObjectDesc objDesc) : base(objDesc)
		{
		}

		/// <summary>
		/// Compares only runtime types; subclasses can add property checks. Source must not be
		/// null.
		/// </summary>
		public virtual bool IsPropertyIdentical(CxAbstractLookUpSource source)
		{
			if (this.GetType() != source.GetType())
				return false;

			return true;
		}

		public override void CreatePredefinedChildren()
		{
			base.CreatePredefinedChildren();

			AddStaticChild("DGLookUpSourceFieldsFolder");
		}

		public virtual CxFolder FieldsFolder
		{
			get
			{
				// Returns the first folder that is active or active in edit mode and inherits from
				// the predefined name, otherwise null.
				foreach(CxRepositoryObject obj in Objects)
				{
					if (obj is CxFolder)
					{
						if (obj.IsActive || obj.IsActiveInEditMode)
						{
							if (obj.IsInheritedFrom("DGLookUpSourceFieldsFolder"))
								return (CxFolder)obj;
						}

					}
				}

				return null;
			}
		}

		public abstract NxLookUpSourceType SourceType
		{
			get;
		}

		public abstract string SourceName
		{
			get;
		}

		public abstract string Table
		{
			get;
			set;
		}

		public abstract string Query
		{
			get;
			set;
		}

		public ICollection Fields
		{
			get
			{
				// Keeps folder order, skips inactive fields and returns a copied array. Needs
				// FieldsFolder to be found.
				ArrayList result2 = new ArrayList();

					foreach(CxRepositoryObject fld in FieldsFolder.Objects)
					{
						if (fld.IsActive || fld.IsActiveInEditMode)
						{
							result2.Add(fld);
						}
					}

					CxRepositoryObject[] result = new CxRepositoryObject[result2.Count];
					result2.CopyTo(result);
					return result;
			}
		}

	}
}
