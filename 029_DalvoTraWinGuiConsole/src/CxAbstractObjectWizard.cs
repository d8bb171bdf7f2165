using System;
using System.ComponentModel;
using System.Windows.Forms;
using DalvoTra.Utils ;
using DalvoTra.Repository ;
using DevExpress.XtraBars ;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Provides base logic for wizards that allow the user to 
	/// view and change the attributes of RepositoryObjects
	/// in the context of a repository action.
	/// </summary>
	public class CxAbstractObjectWizard : CxAbstractWizard, IxObjectActionDialog
	{
		protected CxRepositoryAction m_Action ;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public CxAbstractObjectWizard()
		{
			
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		protected virtual CxRepositoryObject GetObject()
		{
			// The cast throws if Definition holds anything other than a CxRepositoryObject, which
			// SetDefinition prevents by rejecting such values.
			return (CxRepositoryObject) Definition ; 
		}

		protected virtual void SetObject( CxRepositoryObject obj )
		{
			Definition = obj ;
		}
		
		protected override void SetDefinition( IxDefinition value )
		{
			// Every definition assigned here must be a repository object, so Object and the layout
			// suffix can rely on the cast.
			if( (value is CxRepositoryObject) == false )
				throw new ExException( "CxAbstractObjectWizard: Invalid Definition property value." ) ;
			base.SetDefinition( value ) ;
		}
		
		protected virtual void SetAction( CxRepositoryAction action )
		{
			m_Action = action ;
		}
		
		public virtual bool Edit( CxRepositoryObject obj, CxRepositoryAction action )
		{
			// The action is stored before the controller is built and before the base Edit runs,
			// so both see the action being applied.
			Action = action ;
			m_Controller = new CxObjectDialogController( this, obj, action ) ;
			return Edit( (IxDefinition) obj ) ; 
		}

		protected override string GetFormLayoutNameSuffix()
		{
			// With no object the suffix is empty, so the layout is saved under the shared form
			// name instead of a per-class name.
			if( Object == null )
				return "" ;
			// Layout is stored per object class, so all objects of one class share a single
			// layout.
			return Object.ClassCd ;
		}

		protected override object GetFormHelpContextObject()
		{
			// Help is looked up from the edited object, so the same wizard can show different help
			// per object.
			return Object ;
		}

        #region Accessors

        //------------------------------------------------------------
		// Accessor:   Object
		// Property:   Getter/Setter
		//
		/// <summary>
		/// Gets or sets the CxRepositoryObject being edited in the Form.
		/// </summary>
		/// <value>The CxRepositoryObject being edited in the Form.</value>
        public CxRepositoryObject Object 
		{
			get
			{
				return GetObject() ; 
			}
			set
			{ 
				SetObject( value ) ;
			}
		}

		//------------------------------------------------------------
		// Accessor:   Action
		// Property:   Getter/Setter
		//
		/// <summary>
		/// Gets or sets the CxRepositoryAction corresponding to this dialog.
		/// </summary>
		/// <value>The CxRepositoryAction corresponding to this dialog.</value>
        public CxRepositoryAction Action 
		{
			get
			{
				return m_Action ; 
			}
			set
			{
				SetAction( value ) ;
			}
		}

        #endregion

        #region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
