/*
 * A tabbed inspector frame in which subclasses list pages through GetPages and build each page's
 * content through CreatePageFrame, while only the selected tab holds a live frame. FrameLoad
 * builds the tabs and then opens either the remembered page or the first one. Switching tabs posts
 * and disposes the old frame before a new one is created for the new tab. A shared counter mutes
 * the tab control's SelectedIndexChanged handler whenever code changes tabs itself. Action,
 * clipboard and tree requests go to the selected page's inspector unless the tab strip has focus,
 * and the selected page index is saved and restored through state objects.
 */
using System;
using System.Drawing;
using System.Data;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole
{
	public class CxAbstractPagedInspectorFrame : CxAbstractInspectorFrame
	{
		/// <summary>
		/// Construct this in a using block: the constructor raises the frame's disable count and
		/// Dispose lowers it. Because it is a count rather than a flag, nested guards keep
		/// IsSelectPageEventDisabled true until the outermost block ends. A null frame does
		/// nothing.
		/// </summary>
		public class CxSelectPageEventDisabler : IDisposable
		{
			protected CxAbstractPagedInspectorFrame m_Frame;

			public CxSelectPageEventDisabler(CxAbstractPagedInspectorFrame frame)
			{
				m_Frame = frame;
				if (m_Frame != null)
					m_Frame.m_SelectPageEventDisableCount++;
			}

			public void Dispose()
			{
				if (m_Frame != null)
					m_Frame.m_SelectPageEventDisableCount--;
			}
		}

		/// <summary>
		/// Describes one tab: Name becomes the tab's control name as "tp" + Name, and Caption
		/// becomes its text. The descriptor is stored in the tab's Tag and later handed to
		/// CreatePageFrame.
		/// </summary>
		public class CxPageDesc
		{
			public string Name;
			public string Caption;
			public CxRepositoryObject Object;
			public ICollection SelectedGroup;

			public CxPageDesc (string name, string caption)
			{
				Name = name;
				Caption = caption;
			}

			public CxPageDesc (string name, string caption, CxRepositoryObject obj)
				: this(name, caption)
			{
				Object = obj;
			}

			public CxPageDesc (string name, string caption, CxRepositoryObject obj, ICollection selectedGroup)
				: this(name, caption, obj)
			{
				SelectedGroup = selectedGroup;
			}
		}

		protected System.Windows.Forms.Panel pnMain;
		protected System.Windows.Forms.TabControl tcMain;

		/// <summary>
		/// Holds descriptors in the same order as tcMain.TabPages, so a single index addresses
		/// both.
		/// </summary>
		protected ArrayList m_Pages = new ArrayList();
		/// <summary>
		/// -1 means no page is selected. SetStateObject can set this before any tabs exist.
		/// </summary>
		protected int m_SelectedIndex = -1;
		protected int m_SelectPageEventDisableCount = 0;
		protected ICollection m_SelectedGroup = null;
		private System.ComponentModel.Container components = null;

		public CxAbstractPagedInspectorFrame()
		{
			InitializeComponent();
		}

		public CxAbstractPagedInspectorFrame(IxDisplayable obj) : base(obj)
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				DisposeSelectedPageFrame();

				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer Generated Code
		private void InitializeComponent()
		{
			this.pnMain = new System.Windows.Forms.Panel();
			this.tcMain = new System.Windows.Forms.TabControl();
			this.pnMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnMain
			// 
			this.pnMain.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.tcMain});
			this.pnMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnMain.Name = "pnMain";
			this.pnMain.Size = new System.Drawing.Size(260, 150);
			this.pnMain.TabIndex = 0;
			// 
			// tcMain
			// 
			this.tcMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tcMain.Name = "tcMain";
			this.tcMain.SelectedIndex = 0;
			this.tcMain.Size = new System.Drawing.Size(260, 150);
			this.tcMain.TabIndex = 0;
			this.tcMain.SelectedIndexChanged += new System.EventHandler(this.tcMain_SelectedIndexChanged);
			// 
			// CxAbstractPagedChildrenInspectorFrame
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.pnMain});
			this.Name = "CxAbstractPagedChildrenInspectorFrame";
			this.Size = new System.Drawing.Size(260, 150);
			this.pnMain.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Public Properties
		public int PageCount
		{
			get {return m_Pages.Count;}
		}

		public bool IsSelectPageEventDisabled
		{
			get {return m_SelectPageEventDisableCount > 0;}
		}

		/// <summary>
		/// Uses m_SelectedIndex rather than tcMain.SelectedIndex, so during a user tab switch it
		/// still names the old page until SelectPage moves it. Returns null when there is no frame.
		/// </summary>
		public PrileRexFrame SelectedFrame
		{
			get {return GetPageFrame(m_SelectedIndex);}
		}

		public CxAbstractInspectorFrame SelectedInspectorFrame
		{
			get {return (SelectedFrame is CxAbstractInspectorFrame) ? (CxAbstractInspectorFrame) SelectedFrame : null;}
		}
		#endregion

		#region Loading and Clearing Data
		protected override void FrameLoad ()
		{
			base.FrameLoad();
			CreateTabPages();
			if (PageCount > 0)
			{
				// Restores a remembered tab from saved state, otherwise opens the first one. The
				// index is dropped when it is beyond PageCount.
				if (m_SelectedIndex >= PageCount)
					m_SelectedIndex = -1;
				// Both 0 and -1 fall through to the first page.
				if (m_SelectedIndex > 0)
					SelectPage(m_SelectedIndex);
				else
					SelectPage(0);
			}
		}

		protected virtual void CreateTabPages()
		{
			m_Pages.Clear();
			foreach (CxPageDesc pageDesc in GetPages())
				m_Pages.Add(pageDesc);

			// Adding the first tab can change tcMain.SelectedIndex and raise SelectedIndexChanged.
			// The guard keeps that from running SelectPage before FrameLoad chooses the page.
			using (new CxSelectPageEventDisabler(this))
			{
				foreach (CxPageDesc pageDesc in m_Pages)
				{
					TabPage tab = new TabPage();
					tab.Name = "tp" + pageDesc.Name;
					tab.Text = pageDesc.Caption;
					tab.Tag = pageDesc;
					tcMain.TabPages.Add(tab);
				}
			}
		}

		/// <summary>
		/// The default returns no pages, so FrameLoad selects nothing. Each item must be a
		/// CxPageDesc, because the foreach in CreateTabPages casts every item to that type.
		/// </summary>
		protected virtual IList GetPages()
		{
			return new ArrayList();
		}
		#endregion

		#region Various Processing
		/// <summary>
		/// Returns null for an index out of range or a tab whose first control is not a
		/// PrileRexFrame.
		/// </summary>
		protected PrileRexFrame GetPageFrame (int index)
		{
			if (index >= 0 && index < tcMain.TabPages.Count)
			{
				TabPage tab = tcMain.TabPages[index];
				if (tab.Controls.Count > 0 && tab.Controls[0] is PrileRexFrame)
					return (PrileRexFrame) tab.Controls[0];
			}
			return null;
		}

		public PrileRexFrame GetSelectedPageFrame ()
		{
			int selIdx = tcMain.SelectedIndex;
			if (selIdx >= 0 && selIdx < tcMain.TabPages.Count)
				return (PrileRexFrame) GetPageFrame(selIdx);
			return null;
		}

		/// <summary>
		/// Unlike GetPageFrame, this has no range check, so an index outside TabPages throws.
		/// </summary>
		protected CxPageDesc GetPageDesc (int index)
		{
			TabPage page = tcMain.TabPages[index];
			return (page.Tag is CxPageDesc) ? (CxPageDesc) page.Tag : null;
		}

		/// <summary>
		/// The previous frame is posted and disposed first, while m_SelectedIndex still points at
		/// it; only then do both indices move to the new tab. The guard stops the programmatic
		/// SelectedIndex change from calling this method again. The form's focused control is
		/// selected again after the tab content is replaced.
		/// </summary>
		protected virtual void SelectPage (int index)
		{
			DisposeSelectedPageFrame();

			using (new CxSelectPageEventDisabler(this))
			{
				Control oldFocus = null;

				PrileRexForm frm = (PrileRexForm) FindForm();
				if (frm != null)
					oldFocus = frm.FocusedControl;

				tcMain.SelectedIndex = index;
				m_SelectedIndex = index;

				TabPage tab = tcMain.TabPages[index];
				CxPageDesc pageDesc = GetPageDesc(index);
				// CreatePageFrame may return null. InitPageFrame is still called in that case, and
				// the tab is then left empty.
				PrileRexFrame frame = CreatePageFrame(pageDesc);
				InitPageFrame(pageDesc, frame);
				if (frame != null)
				{
					frame.AddToParent(tab);
					DoAfterLoadPageFrame(pageDesc);
				}

				if (oldFocus != null && oldFocus.CanSelect)
					oldFocus.Select();
			}
		}

		protected virtual PrileRexFrame CreatePageFrame (CxPageDesc pageDesc)
		{
			return null;
		}

		/// <summary>
		/// Any inspector page gets this frame's Object as its GridParent.
		/// </summary>
		protected virtual void InitPageFrame (CxPageDesc pageDesc, PrileRexFrame frame)
		{
			if (frame is CxAbstractInspectorFrame)
				((CxAbstractInspectorFrame) frame).GridParent = Object;
		}

		protected virtual void DisposeSelectedPageFrame ()
		{
			// Tabs are not freed: only the frame inside is disposed, and the next selection builds
			// a fresh one.
			// The index may come from a saved state while the frame never loaded its tabs.
			int oldIdx = m_SelectedIndex;
			if (oldIdx >= 0 && oldIdx < tcMain.TabPages.Count)
			{
				TabPage tab = tcMain.TabPages[oldIdx];

				PrileRexFrame frame = GetPageFrame(oldIdx);
				if (frame != null)
				{
					// The frame is detached from the tab before disposal, and its changes are
					// posted before Dispose so pending edits are not lost.
					tab.Controls.Clear();
					frame.PostChanges();
					frame.Dispose();
				}
			}
		}

		protected virtual void DoAfterLoadPageFrame (CxPageDesc pageDesc)
		{}

		/// <summary>
		/// This runs only for tab changes the user makes, since the guard is off. At this point
		/// tcMain.SelectedIndex is already the new tab, while m_SelectedIndex still names the old
		/// one, which SelectPage disposes.
		/// </summary>
		protected virtual void DoOnSelectedIndexChanged()
		{
			SelectPage(tcMain.SelectedIndex);
			SynchronizeActions();
		}

		public override void PostChanges()
		{
			base.PostChanges();
			if (SelectedFrame != null)
				SelectedFrame.PostChanges();
		}

		/// <summary>
		/// When an action code is given and the tab strip itself does not have focus, the selected
		/// page's inspector answers. Otherwise, or when the page is not an inspector, this frame
		/// answers.
		/// </summary>
		public override IxRepositoryActionOwner GetActiveObject (string actionCode)
		{
			if (CxUtils.NotEmpty(actionCode) && PrileRexForm.ActiveFocusedControl != tcMain)
			{
				CxAbstractInspectorFrame insp = SelectedInspectorFrame;
				if (insp != null)
					return insp.GetActiveObject(actionCode);
			}

			return base.GetActiveObject(actionCode);
		}

		public override IxRepositoryActionOwner GetObjectForClipboardAction (IxRepositoryActionOwner activeObject, string actionCode)
		{
			if (PrileRexForm.ActiveFocusedControl != tcMain)
			{
				CxAbstractInspectorFrame insp = SelectedInspectorFrame;
				if (insp != null)
					return insp.GetObjectForClipboardAction(activeObject, actionCode);
			}

			return base.GetObjectForClipboardAction(activeObject, actionCode);
		}

		public override bool NewObjectShouldBeSelectedInTree (CxRepositoryObject obj)
		{
			CxAbstractInspectorFrame insp = SelectedInspectorFrame;
			if (insp != null)
				return insp.NewObjectShouldBeSelectedInTree(obj);
			return base.NewObjectShouldBeSelectedInTree (obj);
		}
		#endregion

		#region State Management
		/// <summary>
		/// Appends a CxPagedInspectorState holding the object's class code and the selected page to
		/// the base state. With no object, only the base state is returned.
		/// </summary>
		public override object[] GetStateObject()
		{
			object[] baseData = base.GetStateObject();
			CxRepositoryObject obj = GetObject();

			if (obj == null) return baseData;

			ArrayList state = (baseData == null ? new ArrayList() : new ArrayList(baseData));
			state.Add(new CxPagedInspectorState(
			                 obj.ClassCd
			                 , m_SelectedIndex
			                 ));

			return state.ToArray();
		}

		public override void SetStateObject(object[] stateObjects)
		{
			base.SetStateObject(stateObjects);
			if (stateObjects == null || stateObjects.Length == 0) return;

			object[] objs = FindObjectsByType(stateObjects, typeof(CxPagedInspectorState));
			if (objs.Length > 0 )
			{
				CxRepositoryObject obj = GetObject();
				if (obj != null)
				{
					CxPagedInspectorState state = (CxPagedInspectorState) objs[0];
					// The class code check stops a page index saved for another class of object
					// from being applied. FrameLoad later drops the index if it is beyond
					// PageCount.
					if (state.ObjectClassCd == obj.ClassCd)
					{
						m_SelectedIndex = state.SelectedPageIndex;
					}
				}
			}

			// Keeps the first collection in which the number of CxRepositoryObject members found
			// equals the collection's count.
			objs = FindObjectsByType(stateObjects, typeof(ICollection));
			if (objs.Length > 0 )
			{
				foreach (ICollection col in objs)
				{
					object[] mems = FindObjectsByType(col, typeof(CxRepositoryObject));
					if (mems.Length == col.Count)
					{
						m_SelectedGroup = col;
						break;
					}
				}
			}
		}
		#endregion

		private void tcMain_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!IsSelectPageEventDisabled)
				DoOnSelectedIndexChanged();
		}
	}
}
