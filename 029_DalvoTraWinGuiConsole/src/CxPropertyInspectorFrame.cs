/*
 * Builds one inspector page for each group of the displayed object's visible properties, ordered
 * by each group's order value. GetPages collects the distinct group names, sorts them and wraps
 * each in a page descriptor. CreatePageFrame turns a descriptor into an inspector frame whose
 * class is named by the object's console attributes, with the caption and selected group as its
 * state. Subclasses can narrow the visible properties or skip groups through the virtual hooks.
 */
namespace DalvoTra.WinGuiConsole
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;

	using DalvoTra.Repository;
	using DalvoTra.Utils;

	public class CxPropertyInspectorFrame : DalvoTra.WinGuiConsole.CxAbstractPagedInspectorFrame
	{
		private System.ComponentModel.IContainer components;

		public CxPropertyInspectorFrame()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public CxPropertyInspectorFrame(IxDisplayable obj) : base(obj) 
		{
			// This call is required by the Windows.Forms Designer.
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

		#region Pages
		protected override IList GetPages() {
		
			ArrayList pages = new ArrayList();
			// With no object, an empty page list is returned.
			if( m_Object != null ) {
				ArrayList list1 = new ArrayList();
				ArrayList list2 = new ArrayList();
				for (int i=0; i<m_Object.PropertyCount; i++) {
					CxAbstractProperty p = m_Object.GetProperty(i);
					if( GetIsPropertyVisible(p) ) {
						string name = p.GroupName;
						int order = p.GroupOrder;
						// A group keeps the order of the first visible property seen in it; later
						// properties of that group with other orders are ignored.
						int index = list1.IndexOf(name);
						if( index < 0 ) {
							list1.Add( name );
							list2.Add( order );
						}
					}
				}

				//sort group name list by ascending orders
				string[] array1 = new string[ list1.Count ];
				list1.CopyTo( array1 );
				int[] array2 = new int[ list2.Count ];
				list2.CopyTo( array2 );
				// Sorts the names by their order values, so groups "A"(5) and "B"(1) become "B",
				// "A"; ties have no guaranteed order.
				Array.Sort( array2, array1 );

				//create pages
				int number=0;
				foreach( string name in array1 ) {
					if( GetIsPageCreatedFromGroup( name ) ) {
						// Only created pages advance the counter, so skipped groups leave no gap:
						// Page0, Page1 and so on.
						pages.Add( new CxPageDesc("Page"+number.ToString(), name, m_Object, m_SelectedGroup ) );
						number += 1;
					}
				}
			}
			return pages;
		}

		protected virtual bool GetIsPropertyVisible(CxAbstractProperty p) {
			return (p!=null) && (!p.IsHidden) && CxDefaultObjectInspectorFrame.GetIsPropertyVisible(p);
		}

		protected virtual bool GetIsPageCreatedFromGroup( string groupName ) {
			return true;
		}

		protected override PrileRexFrame CreatePageFrame(CxAbstractPagedInspectorFrame.CxPageDesc pageDesc) {
			if( (pageDesc!=null) && (pageDesc.Object!=null) ) {
				return CreatePageInspector(pageDesc.Object, GetPageInspectorOptions(pageDesc) );
			}
			return null;
		}

		protected virtual object[] GetPageInspectorOptions(CxAbstractPagedInspectorFrame.CxPageDesc pageDesc) {
			if( pageDesc==null ) return null;
			object[] options = new object[2];
			options[0]=pageDesc.Caption;
			// The receiving frame reads caption first, then selected group.
			options[1]=pageDesc.SelectedGroup;
			return options;
		}

		public static CxAbstractInspectorFrame CreatePageInspector(IxDisplayable obj, object[] options) {
			string folderName = obj.GetConsoleAttr("PropertyPageInspectorAssemblyFolder");
			string assemblyName = obj.GetConsoleAttr("PropertyPageInspectorAssemblyName");
			string className = obj.GetConsoleAttr("PropertyPageInspectorClassName");
			// The named class needs a constructor taking one IxDisplayable and must derive from
			// CxAbstractInspectorFrame.
			CxAbstractInspectorFrame frame = (CxAbstractInspectorFrame) CxUtils.CreateInstance( folderName, assemblyName, className, new Type[] { typeof(IxDisplayable) }, new object[] { obj } );
			frame.SetStateObject( options );
			return frame; 
		}
		#endregion Pages

		#region #Region Component Designer generated code 
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion #Region Component Designer generated code 

	}
}
