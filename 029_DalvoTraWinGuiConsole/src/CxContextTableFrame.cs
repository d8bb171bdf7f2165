/*
 * Builds a panel of bold header labels and clickable link labels from an XML document whose root
 * element is named Data. Column children are laid out left to right, and their Header and Link
 * rows top to bottom. CreateControls clears the earlier build, reads margins from the root and
 * from each column, and passes every row to CreateRowControl. CreateRowControl creates the
 * control, names it, records any Target attribute in m_Targets and places it through
 * LayoutControl. The layout cursor and the running extents are fields shared by these steps, so
 * they must run in this order within one build. A link click finds its CxTarget by control name
 * and executes it.
 */
using System.Windows.Forms;
using DalvoTra.Utils;
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Xml;


namespace DalvoTra.WinGuiConsole {
	/// <summary>
	/// Summary description for CxContextTableFrame.
	/// </summary>
	public class CxContextTableFrame : PrileRexFrame {
		#region Nested classes
		/// <summary>
		/// CxTarget class.
		/// </summary>
		public class CxTarget {
			#region Constants
			/// <summary>
			/// A target that starts with one of these three prefixes is taken as it stands; any
			/// other target is appended to the frame's TargetBase. The match is case-sensitive.
			/// </summary>
			public const string HTTP_PREFIX = "http://";
			public const string FILE_PREFIX = "file://";
			public const string HELP_PREFIX = "help://";
			/// <summary>
			/// Replaced when EffectiveTarget is read, so Target keeps the raw text with the
			/// placeholder.
			/// </summary>
			public const string APP_FOLDER = "%_AppFolder_%";
			#endregion Constants
			#region Public data members
			/// <summary>
			/// Keeps the enum default None when the combined string has neither a URL nor a help
			/// prefix; Execute then does nothing.
			/// </summary>
			public NxTargetType TargetType;
			public string Target = "";
			public CxContextTableFrame ParentFrame;
			#endregion Public data members
			#region Public functions
			/// <summary>
			/// CxTarget constructor.
			/// </summary>
			/// <param name="frame">parent frame.</param>
			/// <param name="target">target string.</param>
			/// <param name="targetBase">base string.</param>
			public CxTarget(CxContextTableFrame frame, string target, string targetBase) {
				target = CxUtils.Nvl(target);
				// Example: a target "page.htm" with a TargetBase that begins with the help prefix
				// becomes base plus "page.htm". A target that already begins with a prefix ignores
				// the base.
				if (target.StartsWith(HTTP_PREFIX) || target.StartsWith(FILE_PREFIX) || target.StartsWith(HELP_PREFIX)) {
					Target = target;
				} else {
					Target = CxUtils.Nvl(targetBase) + target;
				}
				// The type is chosen from the combined string, so the base's prefix decides the
				// type of a relative target.
				if (Target.StartsWith(HTTP_PREFIX) || Target.StartsWith(FILE_PREFIX)) {
					TargetType = NxTargetType.Url;
				} else if (Target.StartsWith(HELP_PREFIX)) {
					TargetType = NxTargetType.Help;
				}
				ParentFrame = frame;
			} // CxTarget()
			/// <summary>
			/// Target execution..
			/// </summary>
			public void Execute() {
				// The placeholder is resolved again on every execution.
				string target = EffectiveTarget;
				if (CxUtils.NotEmpty(target)) {
					if (TargetType == NxTargetType.Url) {
						// URL and file targets are passed to Process.Start.
						Process.Start(target);
					} else if (TargetType == NxTargetType.Help && ParentFrame != null) {
						// A help target needs a parent frame and a help controller; if either is
						// missing, the click is ignored. Only the part after the help prefix is
						// passed as the location in the application help file.
						IxHelpController helpController = ParentFrame.GetHelpController();
						if (helpController != null) {
							helpController.ShowHelp(ParentFrame.FindForm(), new CxHelpLocation(helpController.GetApplicationHelpFile(), CxUtils.TrimPrefix(target, HELP_PREFIX)));
						}
					}
				}
			} // Execute()
			#endregion Public functions
			#region Protected functions
			/// <summary>
			/// Replaces placeholders in source string.
			/// </summary>
			/// <param name="sourceString">input string.</param>
			/// <returns>string with replaced placeholders.</returns>
			protected string ReplacePlaceHolders(string sourceString) {
				string result = sourceString;
				if (CxUtils.NotEmpty(result)) {
					// String.Replace substitutes every occurrence of the placeholder.
					result = result.Replace(APP_FOLDER, CxUtils.RemoveBackSlash(CxUtils.GetAppFolder()));
				}
				return result;
			} // ReplacePlaceHolders()
			#endregion Protected functions
			#region Public properties
			/// <summary>
			/// Target string witn all replacements.
			/// </summary>
			public string EffectiveTarget {
				get {
					return ReplacePlaceHolders(Target);
				}
			} // EffectiveTarget()
			#endregion Public properties
		} // CxTarget

		/// <summary>
		/// CxParams class.
		/// </summary>
		public class CxParams {
			#region Public data members
			/// <summary>
			/// Defaults to true, which matches the AutoScroll set in InitializeComponent. Building
			/// without a CxParams leaves that value in place.
			/// </summary>
			public bool IsAutoScrolled = true;
			#endregion Public data members
			#region Public functions
			/// <summary>
			/// CxParams constructor.
			/// </summary>
			public CxParams() {
			} // CxParams()
			#endregion Public functions
		} // CxParams

		public enum NxTargetType {None, Url, Help};
		#endregion Nested classes
		#region Constants
		/// <summary>
		/// Element and attribute names of the layout XML. Nothing is built unless the root is named
		/// Data.
		/// </summary>
		protected const string ROOT_ELEMENT = "Data";
		protected const string COLUMN_ELEMENT = "Column";
		protected const string HEADER_ELEMENT = "Header";
		protected const string LINK_ELEMENT = "Link";
		protected const string TEXT_ATTR = "Text";
		protected const string TARGET_ATTR = "Target";
		protected const string TARGET_BASE_ATTR = "TargetBase";
		protected const string LEFT_MARGIN_ATTR = "LeftMargin";
		protected const string TOP_MARGIN_ATTR = "TopMargin";
		protected const string RIGHT_MARGIN_ATTR = "RightMargin";
		protected const string BOTTOM_MARGIN_ATTR = "BottomMargin";
		protected const string DEFAULT_LEFT_MARGIN_ATTR = "DefaultLeftMargin";
		protected const string DEFAULT_TOP_MARGIN_ATTR = "DefaultTopMargin";
		protected const string COLUMN_MARGIN_ATTR = "ColumnMargin";
		/// <summary>
		/// Prefix of the generated control names, which are also the keys of m_Targets.
		/// </summary>
		protected const string NAME_PREFIX = "ctrl_";
		/// <summary>
		/// Also used as the starting width and height of the frame and the panel before any content
		/// is laid out.
		/// </summary>
		protected const int DEFAULT_COLUMN_MARGIN = 20;
		protected const int DEFAULT_CONTROL_LEFT_MARGIN = 0;
		protected const int DEFAULT_CONTROL_TOP_MARGIN = 2;
		#endregion Constants
		#region Protected data members
		protected XmlDocument m_Xml;
		/// <summary>
		/// Controls made by the current build; DisposeControls disposes them.
		/// </summary>
		protected ArrayList m_CreatedControls = new ArrayList();
		/// <summary>
		/// Maps a generated control name to its CxTarget.
		/// </summary>
		protected Hashtable m_Targets = new Hashtable();
		/// <summary>
		/// Padding added to the content extents. Root attributes overwrite these, and the values
		/// carry into later builds when the attributes are absent.
		/// </summary>
		protected int	m_RightMargin = 5;
		protected int	m_BottomMargin = 5;
		protected int m_ColumnMargin = DEFAULT_COLUMN_MARGIN;
		protected int	m_ControlTopMargin = DEFAULT_CONTROL_TOP_MARGIN;
		protected string 	m_TargetBase = "";
		/// <summary>
		/// Layout cursor: the left edge of the current column and the bottom of the last control
		/// placed.
		/// </summary>
		protected int	m_CurrentLeft;
		protected int	m_CurrentTop;
		/// <summary>
		/// Rightmost and lowest edges reached so far. They place the next column and size the
		/// panel.
		/// </summary>
		protected int m_MaxWidth;
		protected int m_MaxHeight;
		/// <summary>
		/// Counter for generated names; it is reset on each rebuild.
		/// </summary>
		protected int m_Sequence;
		protected int m_LeftMargin;
		protected int m_TopMargin;
		protected int m_ControlLeftMargin;
		#endregion Protected data members
		#region Protected controls
		protected System.Windows.Forms.Panel pnMain;
		#endregion Protected controls
		#region Controls variable
		private System.ComponentModel.IContainer components = null;
		#endregion Controls variable
		#region Public functions
		/// <summary>
		/// CxContextTableFrame constructor.
		/// </summary>
		public CxContextTableFrame() {
			InitializeComponent();
		} // CxContextTableFrame()
		/// <summary>
		/// CxContextTableFrame constructor, which receives xml input parameter.
		/// </summary>
		/// <param name="xml">xml - input parameter.</param>
		public CxContextTableFrame(XmlDocument xml): this(xml, null){
		} // CxContextTableFrame()
		/// <summary>
		/// CxContextTableFrame constructor, which receives xml input parameter and CxParams container object.
		/// </summary>
		/// <param name="xml">xml - input parameter</param>
		/// <param name="parameters">parameters - input container object.</param>
		public CxContextTableFrame(XmlDocument xml, CxParams parameters) {
			// AutoScroll must be applied before CreateControls, because CreateControls reads it to
			// decide whether to resize the frame.
			InitializeComponent();
			m_Xml = xml;
			InitFrame(parameters);
			CreateControls();
		} // CxContextTableFrame()
		/// <summary>
		/// Releases the resources.
		/// </summary>
		/// <param name="disposing">true, to release managed and unmanaged resources.</param>
		protected override void Dispose( bool disposing ) {
			if (disposing) {
				// Created controls are disposed before the base class disposes the frame.
				DisposeControls();
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		} // Dispose()
		#endregion Public functions
		#region Protected functions
		/// <summary>
		/// Frame initialization.
		/// </summary>
		protected void InitFrame(CxParams p) {
			if (p != null) {
				this.AutoScroll = p.IsAutoScrolled;
			}
		} // InitFrame()
		/// <summary>
		/// Dispose controls and releases resources.
		/// </summary>
		protected virtual void DisposeControls() {
			// Targets are cleared and the sequence is reset together. A rebuild then starts again
			// at ctrl_1 with an empty map, so no new control picks up a target left from the
			// previous build.
			m_Targets.Clear();
			m_Sequence = 0;
			foreach (Control c in m_CreatedControls) {
				c.Dispose();
			}
			m_CreatedControls.Clear();
			pnMain.Controls.Clear();
		} // DisposeControls()
		/// <summary>
		/// Controls creation.
		/// </summary>
		protected void CreateControls() {
			DisposeControls();
			// A missing root or a root with another name leaves the frame empty after the clear.
			if (m_Xml != null && m_Xml.DocumentElement != null && m_Xml.DocumentElement.Name == ROOT_ELEMENT) {
				XmlElement root = m_Xml.DocumentElement;
				// root element parameters.
				m_LeftMargin = CxUtils.ParseInt(CxXmlUtils.GetAttr(root, LEFT_MARGIN_ATTR), m_LeftMargin);
				m_TopMargin = CxUtils.ParseInt(CxXmlUtils.GetAttr(root, TOP_MARGIN_ATTR), m_TopMargin);
				m_RightMargin = CxUtils.ParseInt(CxXmlUtils.GetAttr(root, RIGHT_MARGIN_ATTR), m_RightMargin);
				m_BottomMargin = CxUtils.ParseInt(CxXmlUtils.GetAttr(root, BOTTOM_MARGIN_ATTR), m_BottomMargin);
				m_TargetBase = CxXmlUtils.GetAttr(root, TARGET_BASE_ATTR);
				m_CurrentLeft = m_LeftMargin;
				m_CurrentTop = m_TopMargin;
				m_MaxWidth = 0;
				m_MaxHeight = 0;
				foreach (XmlNode nd in root.ChildNodes) {
					if (nd is XmlElement && nd.Name == COLUMN_ELEMENT) {
						XmlElement columnElement = (XmlElement)nd;
						// column parameters. 
						m_ColumnMargin = CxUtils.ParseInt(CxXmlUtils.GetAttr(root, COLUMN_MARGIN_ATTR), DEFAULT_COLUMN_MARGIN);
						m_ColumnMargin = CxUtils.ParseInt(CxXmlUtils.GetAttr(columnElement, COLUMN_MARGIN_ATTR), m_ColumnMargin);
						m_ControlLeftMargin = CxUtils.ParseInt(CxXmlUtils.GetAttr(root, DEFAULT_LEFT_MARGIN_ATTR), DEFAULT_CONTROL_LEFT_MARGIN);
						m_ControlLeftMargin = CxUtils.ParseInt(CxXmlUtils.GetAttr(columnElement, DEFAULT_LEFT_MARGIN_ATTR), m_ControlLeftMargin);
						m_ControlTopMargin = CxUtils.ParseInt(CxXmlUtils.GetAttr(root, DEFAULT_TOP_MARGIN_ATTR), DEFAULT_CONTROL_TOP_MARGIN);
						m_ControlTopMargin = CxUtils.ParseInt(CxXmlUtils.GetAttr(columnElement, DEFAULT_TOP_MARGIN_ATTR), m_ControlTopMargin);
						// column elements creation.
						CreateColumnControls(columnElement);
					}
				}
				// Example: a widest edge of 230 with a right margin of 5 gives a panel width of
				// 235.
				pnMain.Width = m_MaxWidth + m_RightMargin;
				pnMain.Height = m_MaxHeight + m_BottomMargin;
				// Without auto-scroll the frame grows to the panel's size; with it the frame keeps
				// its size and scrolls.
				if (!this.AutoScroll) {
					this.Width = pnMain.Width;
					this.Height = pnMain.Height;
				}
			}
		} // CreateControls()
		/// <summary>
		/// Creation one column of controls.
		/// </summary>
		/// <param name="columnElement">column xml element.</param>
		protected void CreateColumnControls(XmlElement columnElement) {
			if (columnElement != null) {
				m_CurrentTop = m_TopMargin;
				// While m_MaxWidth is still 0, a column stays at the root left margin. Later
				// columns start m_ColumnMargin past the widest edge. Example: a control 100 wide
				// at left 10 gives 110, and a margin of 20 puts the next column at 130.
				if (m_MaxWidth > 0) {
					m_CurrentLeft = m_MaxWidth + m_ColumnMargin;
				}
				foreach (XmlNode nd in columnElement.ChildNodes) {
					// Text and comment nodes are skipped.
					if (nd is XmlElement) {
						CreateRowControl((XmlElement)nd);
					}
				}
			}
		} // CreateColumnControls()
		/// <summary>
		/// Row control creation.
		/// </summary>
		/// <param name="element">row element.</param>
		protected Control CreateRowControl(XmlElement element) {
			Control ctrl = null;
			// Other element names yield null. They use no name and do not move the layout cursor.
			if (element.Name == HEADER_ELEMENT) {
				ctrl = CreateHeaderControl(element);
			} else if (element.Name == LINK_ELEMENT) {
				ctrl = CreateLinkControl(element);
			}
			if (ctrl != null) {
				InitControl(element, ctrl);
				m_CreatedControls.Add(ctrl);
			}
			return ctrl;
		} // CreateRowControl()
		/// <summary>
		/// Header control creation.
		/// </summary>
		protected Control CreateHeaderControl(XmlElement element) {
			Label ctrl = new Label();
			ctrl.AutoSize = true;
			ctrl.Font = new Font(ctrl.Font, FontStyle.Bold);
			ctrl.Text = CxXmlUtils.GetAttr(element, TEXT_ATTR);
			// The size is taken after the bold font and the text are set, so LayoutControl works
			// with the real extents.
			ctrl.Width = ctrl.PreferredSize.Width;
			ctrl.Height = ctrl.PreferredSize.Height;
			return ctrl;
		} // CreateHeaderControl()
		/// <summary>
		/// Link control creation.
		/// </summary>
		protected Control CreateLinkControl(XmlElement element) {
			LinkLabel ctrl = new LinkLabel();
			ctrl.Text = CxXmlUtils.GetAttr(element, TEXT_ATTR);
			ctrl.AutoSize = true;
			// The label's Click event is used, not LinkClicked.
			ctrl.Click +=new EventHandler(DoOnLinkClicked);
			ctrl.Width = ctrl.PreferredSize.Width;
			ctrl.Height = ctrl.PreferredSize.Height;
			return ctrl;
		} // CreateLinkControl()
		/// <summary>
		/// New element name.
		/// </summary>
		protected string GetNewName() {
			// The counter is incremented first, so the first name is ctrl_1.
			m_Sequence ++;
			return NAME_PREFIX + m_Sequence.ToString();
		} // GetNewName()
		/// <summary>
		/// Initialization of control created from xml element.
		/// </summary>
		/// <param name="element">xml element.</param>
		/// <param name="ctrl">control.</param>
		protected void InitControl(XmlElement element, Control ctrl) {
			if (element != null && ctrl != null) {
				ctrl.Name = GetNewName();
				string target = CxXmlUtils.GetAttr(element, TARGET_ATTR);
				if (CxUtils.NotEmpty(target)) {
					// A target is recorded only when the attribute is non-empty. It is keyed by
					// the name just assigned.
					m_Targets[ctrl.Name] = new CxTarget(this, target, m_TargetBase);
				}
				LayoutControl(element, ctrl);
				pnMain.Controls.Add(ctrl);
			}
		} // InitControl()
		/// <summary>
		/// Layouting control in Form.
		/// </summary>
		/// <param name="element">xml element.</param>
		/// <param name="ctrl">control.</param>
		protected void LayoutControl(XmlElement element, Control ctrl) {
			// A row's own margins override the defaults of its column.
			int leftMargin = CxUtils.ParseInt(CxXmlUtils.GetAttr(element, LEFT_MARGIN_ATTR), m_ControlLeftMargin);
			int topMargin = CxUtils.ParseInt(CxXmlUtils.GetAttr(element, TOP_MARGIN_ATTR), m_ControlTopMargin);
			ctrl.Left = m_CurrentLeft + leftMargin;
			ctrl.Top = m_CurrentTop + topMargin;
			// Example: cursor at 5, top margin 2, height 13 gives Top 7 and moves the cursor to
			// 20.
			m_CurrentTop = ctrl.Top + ctrl.Height;
			if (m_MaxWidth < ctrl.Left + ctrl.Width) {
				m_MaxWidth = ctrl.Left + ctrl.Width;
			}
			if (m_MaxHeight < m_CurrentTop) {
				m_MaxHeight = m_CurrentTop;
			}
		} // LayoutControl()
		/// <summary>
		/// Click on Link control event handler.
		/// </summary>
		/// <param name="sender">sender.</param>
		/// <param name="e">arguments.</param>
		protected virtual void DoOnLinkClicked(Object sender, EventArgs e) {
			// The Hashtable indexer returns null for a control that has no target, so such clicks
			// do nothing.
			if (sender is Control) {
				string name = ((Control)sender).Name;
				CxTarget target = (CxTarget)m_Targets[name];
				if (target != null) {
					target.Execute();
				}
			}
		} // DoOnLinkClicked()
		#endregion Protected functions
		#region Controls initialization
		/// <summary>
		/// Initializes controls layout.
		/// </summary>
		private void InitializeComponent() {
			this.pnMain = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			//
			// pnMain
			//
			this.pnMain.Name = "pnMain";
			this.pnMain.Size = new System.Drawing.Size(DEFAULT_COLUMN_MARGIN, DEFAULT_COLUMN_MARGIN);
			this.pnMain.TabIndex = 0;
			//
			// CxContextTableFrame
			//
			this.AutoScroll = true;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.pnMain});
			this.Name = "CxContextTableFrame";
			this.Size = new System.Drawing.Size(DEFAULT_COLUMN_MARGIN, DEFAULT_COLUMN_MARGIN);
			this.ResumeLayout(false);
		} // InitializeComponent()
		#endregion Controls initialization
	} // CxContextTableFrame
} // namespace DalvoTra.WinGuiConsole
