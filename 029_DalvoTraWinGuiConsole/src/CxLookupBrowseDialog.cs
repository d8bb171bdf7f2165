/*
 * Modal dialog for choosing the value of an object-reference property from the repository tree.
 * Browse(prop, item) stores the property and its owner's application, then hands control to the
 * base tree dialog. The base dialog calls back GetRepository, GetFirstLevelObjects,
 * GetValidClassCd and IsSelectedItemValid, and every one of them reads m_Property, so m_Property
 * must be set before base.Browse runs. Through IxPropertyEditDialog, Edit sets the read-only mode,
 * the generic Browse checks argument types, and EditValue hands back the chosen object.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole
{
    public class CxLookupBrowseDialog : CxObjectTreeBrowseDialog, IxPropertyEditDialog
    {
        /// <summary>
        /// Null until a Browse overload assigns it, so the overridden callbacks must not run before
        /// that.
        /// </summary>
        protected DalvoTra.Repository.CxObjectReferenceProperty m_Property;

        public CxLookupBrowseDialog()
        {
            InitializeComponent();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// When the property has lookup locations, the tree roots are their parent objects from the
        /// repository. When LookupLocations is null or an empty array, the roots are all objects of
        /// the referenced class in m_Application.
        /// </summary>
        protected override DalvoTra.Repository.CxRepositoryObject[] GetFirstLevelObjects()
        {
            DalvoTra.Repository.CxRepositoryObject[] objs;
            if (m_Property.LookupLocations != null && m_Property.LookupLocations.Length > 0)
            {
                objs = m_Repository.FindLookupListParentObjects (m_Property);
            }
            else
            {
                objs = m_Repository.FindObjectsByClass (m_Application, m_Property.RefClassCd);
            }
            return objs;
        }

        protected override DalvoTra.Repository.CxRepository GetRepository()
        {
            return m_Property.Repository;
        }

        protected override string GetValidClassCd()
        {
            return m_Property.RefClassCd;
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so the owner's lookup check and the cast run only when
        /// the base check passes.
        /// </summary>
        protected override bool IsSelectedItemValid(object selectedItem)
        {
            return base.IsSelectedItemValid(selectedItem) && m_Property.Owner.IsLookupObjectFound ((CxRepositoryObject)selectedItem, m_Property);
        }
        
        public virtual bool Browse (DalvoTra.Repository.CxObjectReferenceProperty prop, DalvoTra.Repository.CxRepositoryObject selectedItem)
        {
            m_Property = prop;
            // The application comes from the property's owner and is used by GetFirstLevelObjects
            // when there are no lookup locations.
            m_Application = prop.Owner.Application;
            
            return base.Browse (selectedItem);
        }

        public virtual bool Browse (DalvoTra.Repository.CxObjectReferenceProperty prop)
        {
            // Preselects the property's current object.
            return Browse (prop, prop.Object);
        }

        #region IxPropertyEditDialog

        public virtual bool Browse (DalvoTra.Repository.CxAbstractProperty prop, object selectedItem)
        {
            // prop must be a CxObjectReferenceProperty. selectedItem must be null-like by
            // CxUtils.IsNull or a CxRepositoryObject, and anything else throws ExException before
            // the dialog opens.
            if (prop as DalvoTra.Repository.CxObjectReferenceProperty == null)
            {
                throw new ExException ("CxLookupBrowseDialog: Property should have CxObjectReferenceProperty type.");
            }
            if (!CxUtils.IsNull (selectedItem) && selectedItem is DalvoTra.Repository.CxRepositoryObject == false)
            {
                throw new ExException ("CxLookupBrowseDialog: Proposed property value should have CxRepositoryObject type.");
            }

            return Browse ((CxObjectReferenceProperty)prop, (CxRepositoryObject)CxUtils.Nvl (selectedItem, null));
        }

        public virtual bool Edit (object sender, DalvoTra.Repository.CxAbstractProperty prop, object initialValue)
        {
            if (prop == null)
            {
                throw new ExException ("CxLookupBrowseDialog: Property is NULL.");
            }
            // The read-only state is set before browsing, so the dialog opens in the mode the
            // editor decides for this sender and property.
            IsReadOnly = CxPropertyEditor.IsPropertyReadOnly (sender, prop);
            return Browse (prop, initialValue);
        }

        public static bool IsButtonVisibleWhenReadOnly ()
        {
            // Always true, so the edit button stays visible even for read-only properties.
            return true;
        }

        public object EditValue
        {
            get
            {
                // Returns the base dialog's SelectedObject, which is meaningful only after Browse
                // has returned.
                return SelectedObject;
            }
        }

        #endregion

        #region Component Designer generated code
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
