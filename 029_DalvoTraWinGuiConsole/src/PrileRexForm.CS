using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Collections.Specialized;

using DalvoTra.Utils;
using DalvoTra.WinUtils;
using DevExpress.XtraEditors;
using ComboBox = System.Windows.Forms.ComboBox;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraBars;

namespace DalvoTra.WinGuiConsole
{
	public class PrileRexForm : CxAbstractForm
	{

		public static string COMPANY_NAME = "DalvoTra";
		public static string REG_SOFTWARE = "Software";

		public static NxStdGridStyle StdGridStyle = NxStdGridStyle.SingleRow;

		/// <summary>
		/// First window message number free for the application's own messages.
		/// </summary>
		public const int WM_USER = 0x0400;

		public class CxWaitCursor : IDisposable
		{
			private Cursor m_Cursor;

			private static Cursor m_CurrentCursor;

			protected static int m_DisableCount = 0;

			public static int DisableCount
			{
				get {return m_DisableCount;}
			}

			public CxWaitCursor()
			{
				if (m_DisableCount == 0)
				{
					m_Cursor = Cursor.Current;
					CurrentCursor = Cursors.WaitCursor;
				}
			}

			public virtual void Dispose()
			{
				try
				{
					if (m_DisableCount == 0)
						CurrentCursor = m_Cursor;
				}
				catch (Exception) {}
			}

			public static void IncDisable() {m_DisableCount++;}

			public static void DecDisable()
			{
				if (m_DisableCount > 0)
					m_DisableCount--;
			}

			public static Cursor CurrentCursor
			{
				get{return m_CurrentCursor;}
				set
				{
					if (value != null)
					{
						Cursor.Current = value;
						m_CurrentCursor = value;
					}
				}
			}
		}

		public class CxBlockRedraw : IDisposable
		{
			private PrileRexForm m_Form;
			private bool m_FormBlockRedraw;
			private Control m_Control;

			public CxBlockRedraw(PrileRexForm form)
			{
				m_Form = form;
				m_FormBlockRedraw = m_Form.BlockRedraw;
				m_Form.BlockRedraw = true;
			}

			public CxBlockRedraw(Control control)
			{
				m_Control = control;
				CxWinUtils.SetControlRedraw(m_Control, false);
			}

			public virtual void Dispose()
			{
				if (m_Form != null)
					m_Form.BlockRedraw = m_FormBlockRedraw;
				else
					CxWinUtils.SetControlRedraw(m_Control, true);
			}
		}

		protected IButtonControl m_AcceptButton;
		protected bool m_LayoutRestored = false;
		protected bool m_RestoringLayout;
		protected bool m_FirstActivation = true;
		protected Hashtable m_GridColumnWidthList = new Hashtable();
		protected bool m_BlockRedraw = false;
		protected Control m_FocusedControl;
		protected Cursor m_SavedCursor;
		protected Cursor m_OldCursor = Cursors.Default;
		protected bool m_IsClosed = false;
		protected ArrayList m_ObjectsToDispose = new ArrayList(); //объекты, требующие явного Dispose
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PrileRexForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			if (!CxWinUtils.IsDesignerMode)
				SetStyle(ControlStyles.EnableNotifyMessage, true);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				for (int i = m_ObjectsToDispose.Count-1; i >= 0; i--)
				{
					IDisposable obj = (IDisposable)m_ObjectsToDispose[i];
					m_ObjectsToDispose.RemoveAt(i);
					obj.Dispose();
				}
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.Name = "PrileRexForm";
			this.Text = "PrileRexForm";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.PrileRexForm_Closing);
			this.Load += new System.EventHandler(this.PrileRexForm_Load);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.PrileRexForm_HelpRequested);
			this.Closed += new System.EventHandler(this.PrileRexForm_Closed);
			this.Activated += new System.EventHandler(this.PrileRexForm_Activated);
			this.Deactivate += new System.EventHandler(this.PrileRexForm_Deactivate);
		}

		protected virtual void FormLoad()
		{
			AlterContents();
		}

		protected virtual string GetAssemblyName()
		{
			return GetType().Assembly.GetName().Name;
		}

		protected virtual bool FormCanClose()
		{
			return true;
		}

		public object this[string name]
		{
			get{return GetField(name);}
			set{SetField(name, value);}
		}

		protected virtual object GetField(string name)
		{
			Control control = FindControlOrThrow(name);
			return GetControlValue(control);
		}

		protected virtual void SetField(string name, object value)
		{
			Control control = FindControlOrThrow(name);
			SetControlValue(control, value);
		}

		protected virtual object GetControlValue(Control control)
		{
			if (control is CheckBox)
				return (((CheckBox)control).CheckState == CheckState.Checked);
			else if (control is RadioButton)
				return ((RadioButton)control).Checked;
			else if (control is BaseEdit)
				return ((BaseEdit)control).EditValue;
			else
				return CxUtils.TrimSpace(control.Text);
		}

		protected virtual void SetControlValue(Control control, object value)
		{
			if (control is CheckBox)
				((CheckBox)control).CheckState = (CxUtils.ParseBool(value)) ? CheckState.Checked : CheckState.Unchecked;
			else if (control is RadioButton)
				((RadioButton)control).Checked = CxUtils.ParseBool(value);
			else if ((control is ComboBox) && (((ComboBox)control).DropDownStyle == ComboBoxStyle.DropDownList))
			{
				ComboBox comboBox  = (ComboBox)control;
				object item = CxWinUtils.FindComboBoxItemByObject(comboBox, value);
				if (item != null)
					comboBox.SelectedItem = item;
				else
					comboBox.SelectedIndex = -1;
			}
			else if (control is BaseEdit)
				((BaseEdit)control).EditValue = value;
			else
				control.Text = CxUtils.Nvl(value, "").ToString();
		}

		public virtual Control FindControl(string name)
		{
			foreach (Control control in AllControls)
			{
				if ((CxWinUtils.TrimPrefix(control.Name).ToUpper() == name.ToUpper()) && CxWinUtils.IsEditableControl(control))
					return control;
			}
			return null;
		}

		protected virtual Control FindControlOrThrow(string name)
		{
			Control control = FindControl(name);
			if (control == null)
				throw new ExControlNotFoundException(name);
			return control;
		}

		protected virtual void HandleToolBarButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			string methodName = ((string)e.Button.Tag) + "_Click";
			MethodInfo method = GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
			if (method != null)
				method.Invoke(this, new object[] {sender, e});
			else
				throw new ExException("Method " + methodName + " not found in " + GetType().FullName + " class.");
		}

		public virtual string FindCaption(Control control)
		{
			string result = CxWinUtils.TrimPrefix(control.Name);
			Label label = FindLabel(control);
			if (label != null)
				result = label.Text;
			return result;
		}

		public string GetFieldName(string controlName)
		{
			return CxWinUtils.TrimPrefix(controlName);
		}

		public string GetFieldName(Control control)
		{
			return GetFieldName(control.Name);
		}

		public virtual Label FindLabel(Control control)
		{
			return FindLabel(CxWinUtils.TrimPrefix(control.Name));
		}

		public virtual Label FindLabel(string name)
		{
			string upperName = name.ToUpper();
			foreach (Control control in AllControls)
			{
				if ((control is Label) && (CxWinUtils.TrimPrefix(control.Name).ToUpper() == upperName))
					return (Label)control;
			}
			return null;
		}

		protected virtual void AlterRichTextBoxContents(RichTextBox richEdit)
		{
			richEdit.Enter += new EventHandler(RichEdit_Enter);
			richEdit.Leave += new EventHandler(RichEdit_Leave);
			richEdit.KeyDown += new KeyEventHandler(RichEdit_KeyDown);
			richEdit.DetectUrls = false;
		}

		protected virtual void AlterContents()
		{
			this.ControlAdded += new ControlEventHandler(DoOnControlAdded);
			this.ControlRemoved += new ControlEventHandler(DoOnControlRemoved);
			foreach (Control control in AllControls)
			{
				control.Enter += new EventHandler(ControlEnter);
				control.Leave += new EventHandler(ControlLeave);
				control.ControlAdded += new ControlEventHandler(DoOnControlAdded);
				control.ControlRemoved += new ControlEventHandler(DoOnControlRemoved);
				if ((control is TextBox) && ((TextBox)control).Multiline)
				{
					((TextBox)control).AcceptsReturn = true;
					((TextBox)control).KeyDown += new KeyEventHandler(RichEdit_KeyDown);
				}
				else if (control is RichTextBox)
					AlterRichTextBoxContents((RichTextBox)control);
				else if (control is MemoEdit)
					((MemoEdit)control).KeyDown += new KeyEventHandler(RichEdit_KeyDown);
				else if (control is NumericUpDown)
					((NumericUpDown)control).Leave += new EventHandler(NumericUpDown_Leave);
				else if (control is GridControl)
				{
					GridControl gridControl1 = (GridControl)control;
					for (int i = 0; i < gridControl1.Views.Count; i++)
					{
						if (gridControl1.Views[i] is GridView) 
						{
							GridView gridView1 = (GridView)gridControl1.Views[i];
							gridView1.LostFocus += new EventHandler(GridViewLostFocus);
							gridView1.BehaviorOptions |= BehaviorOptionsFlags.CopyWithHeaders;
							gridView1.ViewOptions &= ~ViewOptionsFlags.HidesSelection;
						}
					}
					CxWinUtils.ApplyGridStyle(gridControl1, CxWinUtils.GetStdGridStyle(StdGridStyle));
					gridControl1.KeyDown += new KeyEventHandler(GridControlKeyDown);
					gridControl1.ProcessGridKey += new KeyEventHandler(GridControlProcessGridKey);
				}
				else if (control is TreeView)
				{
					((TreeView)control).MouseDown += new MouseEventHandler(TreeView_MouseDown);
				}
				else if ((control is Button) && (control.Name == "btHelp"))
				{
					((Button)control).Click += new EventHandler(HelpButtonClick);
				}
			}
			IList barManagers = CxWinUtils.GetBarManagerList(this);
			foreach (BarManager barManager in barManagers)
			{
				SetBarItemHandlers(barManager);
			}
		}

		protected virtual void RichEdit_Enter(object sender, EventArgs e)
		{
			m_AcceptButton = this.AcceptButton;
			this.AcceptButton = null;
		}

		protected virtual void RichEdit_Leave(object sender, EventArgs e)
		{
			this.AcceptButton = m_AcceptButton;
		}

		protected internal virtual void RichEdit_KeyDown(object sender, KeyEventArgs e)
		{
			if ((e.KeyCode == Keys.A) && (e.Modifiers == Keys.Control))
			{
				if (sender is RichTextBox)
					((RichTextBox)sender).SelectAll();
				else if (sender is MemoEdit)
					((MemoEdit)sender).SelectAll();
				else if ((sender is TextBox) && ((TextBox)sender).Multiline)
					((TextBox)sender).SelectAll();
			}
		}

		protected virtual void NumericUpDown_Leave(object sender, EventArgs e)
		{
			NumericUpDown nud = (NumericUpDown)sender;
			if (nud.Value < nud.Minimum)
				nud.Value = nud.Minimum;
			else if (nud.Value > nud.Maximum)
				nud.Value = nud.Maximum;
		}

		public IList AllControls
		{
			get {return GetAllControls();}
		}

		protected virtual IList GetAllControls()
		{
			ArrayList result = new ArrayList();
			ListAllControls(this, result);
			return result;
		}

		public virtual void ListAllControls(Control parent, IList list)
		{
			foreach (Control control in parent.Controls)
			{
				list.Add(control);
				ListAllControls(control, list);
			}
		}

		public void SetEnabledState(MenuItem menuItem1, MenuItem menuItem2, ToolBarButton button, bool enabled)
		{
			if (menuItem1 != null)
				menuItem1.Enabled = enabled;
			if (menuItem2 != null)
				menuItem2.Enabled = enabled;
			if (button != null)
				button.Enabled = enabled;
		}

		public void SetEnabledState(MenuItem menuItem, ToolBarButton button, bool enabled)
		{
			SetEnabledState(menuItem, null, button, enabled);
		}

		protected virtual string GetFormNameForIniFile()
		{
			return Name;
		}

		protected virtual void SaveFormPosition(NameValueCollection layout)
		{
			layout["WindowState"] = ((int)WindowState).ToString();
			if (WindowState == FormWindowState.Normal)
			{
				SaveControlGeometry(this, layout);
			}
		}

		protected virtual void RestoreFormPosition(NameValueCollection layout)
		{
			WindowState = (FormWindowState)CxSettingsStorage.GetIntValue(layout, "WindowState", (int)WindowState);
			if (WindowState == FormWindowState.Normal)
			{
				RestoreControlGeometry(this, layout);
			}
			else if (WindowState == FormWindowState.Minimized)
				WindowState = FormWindowState.Normal;
		}

		protected void SaveControlGeometry(Control control, NameValueCollection layout)
		{
			CxWinUtils.SaveControlGeometry(control, layout);
		}

		protected void RestoreControlGeometry(Control control, NameValueCollection layout)
		{
			CxWinUtils.RestoreControlGeometry(control, layout);
		}

		protected void SaveListViewProps(ListView listView)
		{
			string iniFile = CxIniFile.GetAppIniFileName();
			string section = GetFormNameForIniFile() + "." + listView.Name;
			CxIniFile.DeletePrivateProfileSection(section, iniFile);
			for (int i=0; i<listView.Columns.Count; i++)
			{
				ColumnHeader columnHeader = listView.Columns[i];
				CxIniFile.WritePrivateProfileInt(section, "" + i, columnHeader.Width, iniFile);
			}
		}

		protected void RestoreListViewProps(ListView listView)
		{
			string iniFile = CxIniFile.GetAppIniFileName();
			string section = GetFormNameForIniFile() + "." + listView.Name;
			for (int i=0; i<listView.Columns.Count; i++)
			{
				ColumnHeader columnHeader = listView.Columns[i];
				int width = CxIniFile.GetPrivateProfileInt(section, "" + i, columnHeader.Width, iniFile);
				columnHeader.Width = width;
			}
		}

		protected virtual void DoBeforeShow()
		{
			FixVsNetBugs();
			m_SavedCursor = Cursor.Current;
			Cursor.Current = Cursors.Default;
		}

		protected virtual void FixVsNetBugs()
		{
		}
		public string NameCompany
		{
			get {return COMPANY_NAME;}
		}
		public string GetAppRootPathInRegistry()
		{
			return (REG_SOFTWARE + "\\" + NameCompany
				+ "\\" + System.IO.Path.GetFileNameWithoutExtension(Application.ExecutablePath) + "\\");
		}

		protected virtual void SetBarItemHandlers(BarItemLinks itemLinks)
		{
			ConstructorInfo eventHandlerConstructor = typeof(ItemClickEventHandler).GetConstructor(new Type[] {typeof(object), typeof(IntPtr)});
			foreach (BarItemLink link in itemLinks)
			{
				if (link.Item != null)
				{
					BarItem barItem = link.Item;
					if (barItem is BarSubItem)
						SetBarItemHandlers(((BarSubItem)barItem).ItemLinks);
					else
					{
						object owner = this;
						MethodInfo handlerMethod = GetBarItemHandler(barItem);
						if (handlerMethod == null)
						{
							MessageBox.Show(barItem.Name + " does not have handler");
							Console.WriteLine(barItem.Name);
						}
						else
						{
							ItemClickEventHandler eventHandler = 
								(ItemClickEventHandler)eventHandlerConstructor.Invoke(new object[] {owner, handlerMethod.MethodHandle.GetFunctionPointer()});
							barItem.ItemClick -= eventHandler;
							barItem.ItemClick += new ItemClickEventHandler(BarItemEventHandler);
						}
					}
				}
			}
		}

		protected virtual void SetBarItemHandlers(BarManager barManager)
		{
			if (barManager == null)
				return;
			ConstructorInfo eventHandlerConstructor = typeof(ItemClickEventHandler).GetConstructor(new Type[] {typeof(object), typeof(IntPtr)});
			foreach (BarItem item in barManager.Items)
			{
				object owner = this;
				MethodInfo handlerMethod = GetBarItemHandler(item);
				if (handlerMethod != null)
				{
					ItemClickEventHandler eventHandler = 
						(ItemClickEventHandler)eventHandlerConstructor.Invoke(new object[] {owner, handlerMethod.MethodHandle.GetFunctionPointer()});
					item.ItemClick -= eventHandler;
					item.ItemClick += new ItemClickEventHandler(BarItemEventHandler);
				}
			}
		}

		protected virtual MethodInfo GetBarItemHandler(BarItem item)
		{
			return GetBarItemHandler(this, item);
		}

		protected virtual MethodInfo GetBarItemHandler(object owner, BarItem item)
		{
			string methodName = item.Name + "_ItemClick";
			Type type = owner.GetType();
			MethodInfo result = null;
			while ((result == null) && (type != null) && (type != typeof(Form)))
			{
				result = type.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public,
					null, new Type[] {typeof(object), typeof(ItemClickEventArgs)}, null);
				type = type.BaseType;
			}
			return result;
		}

		protected virtual void BarItemEventHandler(object sender, ItemClickEventArgs e)
		{
			object owner = this;
			if (CxWinUtils.LockBarItemClick(owner))
			{
				try
				{
					try
					{
						MethodInfo handlerMethod = GetBarItemHandler(e.Item);
						if (handlerMethod != null)
							handlerMethod.Invoke(this, new object[] {sender, e});
					}
					catch(Exception ex)
					{
						Application.OnThreadException(ex);
					}
				}
				finally
				{
					CxWinUtils.UnLockBarItemClick(owner);
				}
			}
		}

		protected virtual NxBoolEx GetHelpIndexAttributeMatch(string attrName, string attrValue)
		{
			return NxBoolEx.Undefined;
		}

		public virtual IxHelpController GetHelpController()
		{
			return new CxHelpController(new DxHelpIndexAttributeMatch(GetHelpIndexAttributeMatch));
		}

		protected virtual Form GetHelpContextForm()
		{
			return this;
		}

		protected virtual Control GetHelpContextControl()
		{
			return ActiveFocusedControl;
		}

		protected virtual object GetFormHelpContextObject()
		{
			return null;
		}

		protected virtual object GetFrameHelpContextObject()
		{
			PrileRexFrame frame = PrileRexFrame.FindFrame(ActiveFocusedControl);
			if (frame != null)
				return frame.GetHelpContextObject();
			return null;
		}

		protected virtual object GetHelpContextObject()
		{
			object helpContextObject = GetFrameHelpContextObject();
			if (helpContextObject == null)
				helpContextObject = GetFormHelpContextObject();
			return helpContextObject;
		}

		protected virtual string GetFormHelpContextCustomCode()
		{
			return null;
		}

		protected virtual string GetFrameHelpContextCustomCode()
		{
			PrileRexFrame frame = PrileRexFrame.FindFrame(ActiveFocusedControl);
			if (frame != null)
				return frame.GetHelpContextCustomCode();
			return null;
		}

		protected virtual string GetHelpContextCustomCode()
		{
			string helpContextCustomCode = GetFrameHelpContextCustomCode();
			if (CxUtils.IsEmpty(helpContextCustomCode))
				helpContextCustomCode = GetFormHelpContextCustomCode();
			return helpContextCustomCode;
		}

		protected virtual CxHelpLocation GetHelpLocation()
		{
			CxHelpLocation helpLocation = null;
			IxHelpController helpController = GetHelpController();
			if (helpController != null)
			{
				helpLocation = helpController.GetHelpLocation(GetHelpContextForm(), GetHelpContextControl(),
					GetHelpContextObject(), GetHelpContextCustomCode());
			}
			return helpLocation;
		}

		public virtual void ShowHelp()
		{
			ShowHelp(GetHelpLocation());
		}

		public virtual void ShowHelp(CxHelpLocation helpLoc)
		{
			IxHelpController helpController = GetHelpController();
			if (helpController != null)
				helpController.ShowHelp(this, helpLoc);
		}

		public static string FindControlCaption(Control control)
		{
			return ((PrileRexForm)control.FindForm()).FindCaption(control);
		}

		protected void SetIconFromImage(Image image)
		{
			if ((image != null) && (image is Bitmap))
			{
				Bitmap bitmap = (Bitmap)image;
				this.Icon = System.Drawing.Icon.FromHandle(bitmap.GetHicon());
			}
		}

		public virtual void SaveLayout()
		{
			CxSettingsStorage layoutStorage = GetLayoutStorage();
			if (layoutStorage != null)
			{
				NameValueCollection layout = new NameValueCollection();
				SaveLayout(layout);
				layoutStorage.Write(GetFormLayoutSection(), layout);
			}
		}

		public virtual void RestoreLayout()
		{
			if (m_LayoutRestored)
				return;
			m_RestoringLayout = true;
			try
			{
				SuspendLayout();
				try
				{
					CxSettingsStorage layoutStorage = GetLayoutStorage();
					if (layoutStorage != null)
					{
						NameValueCollection layout = new NameValueCollection();
						layoutStorage.Read(GetFormLayoutSection(), layout);
						RestoreLayout(layout);
					}
				}
				finally
				{
					ResumeLayout();
				}
			}
			finally
			{
				m_RestoringLayout = false;
			}
		}

		protected virtual void SaveLayout(NameValueCollection layout)
		{
			if (FormBorderStyle == FormBorderStyle.Sizable)
				SaveFormPosition(layout);
		}

		protected virtual void RestoreLayout(NameValueCollection layout)
		{
			if (FormBorderStyle == FormBorderStyle.Sizable)
				RestoreFormPosition(layout);
		}

		protected virtual CxSettingsStorage GetLayoutStorage()
		{
			if (CxAbstractMainForm.Instance == null)
				return null;
			return CxAbstractMainForm.Instance.LayoutStorage;
		}

		protected virtual string GetFormLayoutSection()
		{
			return GetAssemblyName() + @"\" + GetFormLayoutName();
		}

		protected virtual string GetFormLayoutNameSuffix()
		{
			return "";
		}

		protected virtual string GetFormLayoutName()
		{
			string suffix = GetFormLayoutNameSuffix();
			return GetType().Name + (CxUtils.NotEmpty(suffix) ? "_" + suffix : suffix);
		}

		protected virtual void SuspendLayoutAll()
		{
			foreach (Control control in AllControls)
				control.SuspendLayout();
		}

		protected virtual void ResumeLayoutAll()
		{
			foreach (Control control in AllControls)
				control.ResumeLayout();
		}

		public bool RestoringLayout
		{
			get {return m_RestoringLayout;}
		}
		protected virtual void ControlEnter(object sender, EventArgs e)
		{
			Control oldControl = m_FocusedControl;
			m_FocusedControl =  (sender is Control) ? (Control)sender : null;
			if (oldControl != m_FocusedControl)
				DoOnFocusedControlChanged(oldControl, m_FocusedControl);
		}

		protected virtual void ControlLeave(object sender, EventArgs e)
		{
			Control oldControl = m_FocusedControl;
			m_FocusedControl = null;
			if (sender is Control)
			{
				Control control = (Control)sender;
				if (control.Parent != null)
				{
					if (control.Parent is GridControl)
						m_FocusedControl = control.Parent;
					else if (control.Parent.Parent is GridControl)
						m_FocusedControl = control.Parent.Parent;
				}
			}
			if (oldControl != m_FocusedControl)
				DoOnFocusedControlChanged(oldControl, m_FocusedControl);
		}

		protected void DoOnControlAdded(object sender, ControlEventArgs e)
		{
			if (e.Control != null)
			{
				ArrayList list = new ArrayList();
				ListAllControls(e.Control, list);
				foreach (Control control in list)
				{
					control.Enter += new EventHandler(ControlEnter);
					control.Leave += new EventHandler(ControlLeave);
					control.ControlAdded += new ControlEventHandler(DoOnControlAdded);
					control.ControlRemoved += new ControlEventHandler(DoOnControlRemoved);
				}
			}
		}

		protected void DoOnControlRemoved(object sender, ControlEventArgs e)
		{
			if (e.Control != null)
			{
				ArrayList list = new ArrayList();
				ListAllControls(e.Control, list);
				foreach (Control control in list)
				{
					control.Enter -= new EventHandler(ControlEnter);
					control.Leave -= new EventHandler(ControlLeave);
					control.ControlAdded -= new ControlEventHandler(DoOnControlAdded);
					control.ControlRemoved -= new ControlEventHandler(DoOnControlRemoved);
				}
			}
		}

		protected virtual Control GetFocusedControl()
		{
			return m_FocusedControl;
		}

		protected virtual void SetFocusedControl(Control c)
		{
			Control oldControl = m_FocusedControl;
			m_FocusedControl = c;
			if (oldControl != m_FocusedControl)
				DoOnFocusedControlChanged(oldControl, m_FocusedControl);
		}

		public Control FocusedControl
		{
			get {return GetFocusedControl();}
			set {SetFocusedControl(value);}
		}

		protected static Control GetActiveFocusedControl()
		{
			if ((Form.ActiveForm != null) && (Form.ActiveForm is PrileRexForm))
				return ((PrileRexForm)Form.ActiveForm).FocusedControl;
			else
				return null;
		}

		protected static void SetActiveFocusedControl(Control c)
		{
			if ((Form.ActiveForm != null) && (Form.ActiveForm is PrileRexForm))
				((PrileRexForm)Form.ActiveForm).FocusedControl = c;
		}

		public static Control ActiveFocusedControl
		{
			get {return GetActiveFocusedControl();}
			set {SetActiveFocusedControl(value);}
		}

		protected virtual void DoOnFocusedControlChanged(Control oldControl, Control newControl)
		{
			if (oldControl != newControl)
			{
				PrileRexFrame oldFrame = PrileRexFrame.FindFrame(oldControl);
				PrileRexFrame newFrame = PrileRexFrame.FindFrame(newControl);
				if (oldFrame != newFrame)
				{
					if (oldFrame != null)
						oldFrame.DoOnFocusedControlChanged(oldControl, newControl);
					if (newFrame != null)
						newFrame.DoOnFocusedControlChanged(oldControl, newControl);
				}
				else if (newFrame != null)
					newFrame.DoOnFocusedControlChanged(oldControl, newControl);
			}
		}

		protected internal virtual void GridControlKeyDown(object sender, KeyEventArgs e)
		{
			if (sender is GridControl)
			{
				GridControl gridControl = (GridControl)sender;
				if ((e.KeyCode == Keys.F4) || (e.KeyCode == Keys.F6))
				{
					if (e.Modifiers == Keys.None)
					{
						GridView gridView = CxWinUtils.FindGridView(gridControl);
						if (gridView != null)
						{
							gridView.ShowEditorByKey(e);
							if ((gridView.ActiveEditor != null) && (gridView.ActiveEditor is ButtonEdit))
								gridView.ActiveEditor.SendKeyUp(e);
						}
					}
				}
			}
		}

		protected internal virtual void GridControlProcessGridKey(object sender, KeyEventArgs e)
		{
			if (sender is GridControl)
			{
				GridControl gridControl = (GridControl)sender;
				if ((e.KeyCode == Keys.C) && (e.Modifiers == Keys.Control) && !(FocusedControl is TextBoxBase))
				{
					CxWinUtils.CopyFocusedGridCell(gridControl);
					e.Handled = true;
				}
			}
		}

		private void PrileRexForm_Load(object sender, System.EventArgs e)
		{
			if (!CxWinUtils.IsDesignerMode)
			{
				Hide();
				try
				{
					FormLoad();
					RestoreLayout();
				}
				finally
				{
					Show();
					DoAfterShow();
				}
			}
		}

		protected virtual void DoAfterShow()
		{
		}

		private void PrileRexForm_Activated(object sender, System.EventArgs e)
		{
			if (m_FirstActivation)
			{
				m_OldCursor = PrileRexForm.CxWaitCursor.CurrentCursor;
				DoBeforeShow();
				m_FirstActivation = false;
			}
		}

		private void PrileRexForm_Deactivate(object sender, System.EventArgs e)
		{
			PrileRexForm.CxWaitCursor.CurrentCursor = m_OldCursor;
		}

		private void PrileRexForm_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			hlpevent.Handled = true;
			ShowHelp();
		}

		protected void GridViewLostFocus(object sender, EventArgs e)
		{
			if (sender is GridView)
				CxWinUtils.HandleGridViewLostFocus((GridView)sender);
		}
		
		private void PrileRexForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			SaveLayout();
			e.Cancel = !FormCanClose();
		}

		public bool BlockRedraw
		{
			get { return m_BlockRedraw; }
			set
			{
				if (m_BlockRedraw != value)
				{
					m_BlockRedraw = value;
					CxWinUtils.SetControlRedraw(this, !m_BlockRedraw);
				}
			}
		}

		public static int GetGridViewColumnWidth(GridView gv)
		{
			int result = 0;
			for (int i=0; i<gv.Columns.Count; i++)
				if (gv.Columns[i].VisibleIndex >= 0)
					result += gv.Columns[i].Width;
			return result;
		}

		public static void SetupGridColumnWidth(GridControl gc, Hashtable widthContainer)
		{
			if (gc != null)
			{
				GridView gv = ((gc.Views.Count > 0) && (gc.Views[0] is GridView)) ? (GridView)gc.Views[0] : null;
				if (gv != null)
				{
					gv.ViewOptions &= ~ViewOptionsFlags.AutoWidth;
					gv.BestFitColumns();
					for (int i=0; i<gv.Columns.Count; i++)
						if (gv.Columns[i].VisibleIndex >= 0)
						{
							gv.Columns[i].MinWidth = System.Math.Min(50, gv.Columns[i].Width);
							gv.Columns[i].Width = System.Math.Min(400, gv.Columns[i].Width);
						}
					widthContainer[gv] = GetGridViewColumnWidth(gv);
					UpdateGridAutoWidth(gc, widthContainer);
				}
			}
		}

		public void SetupGridColumnWidth(GridControl gc)
		{
			SetupGridColumnWidth(gc, m_GridColumnWidthList);
		}

		public static void UpdateGridAutoWidth(GridControl gc, Hashtable widthContainer)
		{
			if (gc != null)
			{
				GridView gv = ((gc.Views.Count > 0) && (gc.Views[0] is GridView)) ? (GridView)gc.Views[0] : null;
				if (gv != null)
				{
					int columnWidth = widthContainer.ContainsKey(gv) ? (int)widthContainer[gv] : 0;
					if (columnWidth > 0)
					{
						if (gc.Width < columnWidth)
							gv.ViewOptions &= ~ViewOptionsFlags.AutoWidth;
						else
							gv.ViewOptions |= ViewOptionsFlags.AutoWidth;
					}
				}
			}
		}

		public void UpdateGridAutoWidth(GridControl gc)
		{
			UpdateGridAutoWidth(gc, m_GridColumnWidthList);
		}

		public static void SelectTreeViewNodeOnRightButtonClick(object sender, MouseEventArgs e)
		{
			if ((e.Button == System.Windows.Forms.MouseButtons.Right) && (sender is TreeView))
			{
				TreeView tv = (TreeView)sender;
				TreeNode node = tv.GetNodeAt(e.X, e.Y);
				if ((node != null) && (node != tv.SelectedNode))
					tv.SelectedNode = node;
			}
		}

		protected void TreeView_MouseDown(object sender, MouseEventArgs e)
		{
			SelectTreeViewNodeOnRightButtonClick(sender, e);
		}

		private void PrileRexForm_Closed(object sender, System.EventArgs e)
		{
			if (!CxWinUtils.IsDesignerMode)
				FormClosed();
		}

		protected virtual void FormClosed()
		{
			UpdateTopForm();
			if (m_SavedCursor != null)
				Cursor.Current = m_SavedCursor;
			if (TopForm != null)
				CxImports.PostMessage(TopForm.Handle, 28, (uint)1, (uint)0);
			m_IsClosed = true;
		}

		protected virtual void CheckShowInTaskbar()
		{
			if (CxWinUtils.MainForm == null || !CxWinUtils.MainForm.Visible)
				ShowInTaskbar = true;
		}

		public bool IsClosed
		{
			get {return m_IsClosed;}
		}

		protected virtual void HelpButtonClick(object sender, EventArgs e)
		{
			ShowHelp();
		}
	}
}
