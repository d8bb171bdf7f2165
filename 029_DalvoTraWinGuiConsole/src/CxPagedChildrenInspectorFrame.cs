using System;
using System.ComponentModel ;
using System.Collections;

using DalvoTra.Repository ;
using DalvoTra.Utils ;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Paged inspector frame that shows one page for each visible child object.
	/// </summary>
	public class CxPagedChildrenInspectorFrame : CxAbstractPagedInspectorFrame
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		
		public CxPagedChildrenInspectorFrame()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		
		public CxPagedChildrenInspectorFrame( IxDisplayable obj ) : base(obj)
		{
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
		
		protected override IList GetPages ()
		{
			ArrayList al = new ArrayList() ;
			if( m_Object != null )
			{
				CxRepositoryObject[] childObjs = m_Object.ActiveObjects ;
				int i = 0 ;
				CxPageDesc desc ;
				foreach( CxRepositoryObject child in childObjs )
				{
					if( GetIsPageCreatedFromChild( child ) == true )
					{
						// The page name uses a counter that advances only for shown children, so
						// names stay consecutive (Page0, Page1, ...) even when hidden children are
						// skipped.
						desc = new CxPageDesc( "Page" + i.ToString(), child.DisplayName, child ) ;
						al.Add( desc ) ;
						i++ ;
					}
				}
			}
			return al ;
		}

		protected virtual bool GetIsPageCreatedFromChild( CxRepositoryObject child )
		{
			// Null and hidden children get no page; subclasses can override this to change which
			// children appear.
			return ( (child != null ) && ( child.IsHidden == false ) ) ;
		}

		protected override PrileRexFrame CreatePageFrame( CxPageDesc pageDesc ) 
		{
			// A descriptor without an object yields no frame rather than an exception.
			if( ( pageDesc != null ) && ( pageDesc.Object != null ) )
				return CxAbstractInspectorFrame.Create( pageDesc.Object, NxInspectorType.Children, null ) ;
			return null ;
		}		
	}
}
