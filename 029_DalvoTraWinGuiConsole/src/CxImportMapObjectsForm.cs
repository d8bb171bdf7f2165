using System;
using System.Collections;
using System.Windows.Forms;

using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Lets the user map the references of imported objects that the import could not resolve, or
	/// resolved only by a doubtful guess: each row shows the importing object, the reference property,
	/// the referenced object as exported and the object it will refer to; the user may pick another
	/// object of the property's lookup list (or none) for the focused row. OK hands the choices to the
	/// import as each entry's NewValue; Cancel keeps the values the import found.
	/// </summary>
	public class CxImportMapObjectsForm : PrileRexForm
	{
		/// <summary>
		/// Entry shown for "refer to no object" in the list of objects.
		/// </summary>
		protected const string NO_OBJECT_TEXT = "(no object)";

		protected ArrayList m_ObjectsToMap;
		/// <summary>
		/// Object chosen for each entry while the dialog is open.
		/// </summary>
		protected Hashtable m_NewValues = new Hashtable();
		protected bool m_IsComboFilling = false;

		protected System.Windows.Forms.Label lbPrompt;
		protected System.Windows.Forms.ListView lvObjects;
		protected System.Windows.Forms.ColumnHeader chObject;
		protected System.Windows.Forms.ColumnHeader chProperty;
		protected System.Windows.Forms.ColumnHeader chImported;
		protected System.Windows.Forms.ColumnHeader chMapped;
		protected System.Windows.Forms.Panel pnMap;
		protected System.Windows.Forms.Label lbMap;
		protected System.Windows.Forms.ComboBox cbMap;
		protected System.Windows.Forms.Panel pnBottom;
		protected System.Windows.Forms.Button btOk;
		protected System.Windows.Forms.Button btCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CxImportMapObjectsForm()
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
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Shows the entries (CxImportObjectToMap) for mapping; returns false when the user cancelled.
		/// An empty list shows nothing.
		/// </summary>
		public static bool Execute(ArrayList objectsToMap)
		{
			if (objectsToMap == null || objectsToMap.Count == 0)
			{
				return true;
			}
			using (CxImportMapObjectsForm form = new CxImportMapObjectsForm())
			{
				return form.Map(objectsToMap);
			}
		}

		public virtual bool Map(ArrayList objectsToMap)
		{
			m_ObjectsToMap = objectsToMap;
			m_NewValues.Clear();
			lvObjects.Items.Clear();
			foreach (CxImportObjectToMap entry in m_ObjectsToMap)
			{
				m_NewValues[entry] = entry.NewValue;
				ListViewItem item = new ListViewItem(new string[] {
					GetObjectText(entry.Property.Owner), entry.Property.Caption, GetImportedText(entry), ""});
				item.Tag = entry;
				lvObjects.Items.Add(item);
				UpdateItem(item);
			}
			lvObjects.Items[0].Selected = true;
			lvObjects.Items[0].Focused = true;
			if (ShowDialog() != DialogResult.OK)
			{
				return false;
			}
			foreach (CxImportObjectToMap entry in m_ObjectsToMap)
			{
				entry.NewValue = (CxRepositoryObject) m_NewValues[entry];
			}
			return true;
		}

		protected virtual string GetObjectText(CxRepositoryObject obj)
		{
			return obj == null ? "" : obj.GetDisplayPath();
		}

		/// <summary>
		/// The referenced object as exported: its path, else its text, else its id.
		/// </summary>
		protected virtual string GetImportedText(CxImportObjectToMap entry)
		{
			return CxUtils.NotEmpty(entry.Path) ? entry.Path : CxUtils.NotEmpty(entry.Text) ? entry.Text : CxUtils.Nvl(entry.Value, "").ToString();
		}

		protected void UpdateItem(ListViewItem item)
		{
			CxImportObjectToMap entry = (CxImportObjectToMap) item.Tag;
			CxRepositoryObject newValue = (CxRepositoryObject) m_NewValues[entry];
			item.SubItems[3].Text = newValue != null ? newValue.GetDisplayPath() : NO_OBJECT_TEXT;
			// Guesses and references left empty are marked for the user's attention.
			item.ForeColor = (entry.IsDoubtful || newValue == null) ? System.Drawing.Color.Red : System.Drawing.SystemColors.WindowText;
		}

		protected CxImportObjectToMap GetFocusedEntry()
		{
			return lvObjects.SelectedItems.Count > 0 ? (CxImportObjectToMap) lvObjects.SelectedItems[0].Tag : null;
		}

		/// <summary>
		/// Fills the object list with the lookup list of the focused entry's property and selects the
		/// object chosen for it.
		/// </summary>
		protected virtual void FillMapComboBox()
		{
			CxImportObjectToMap entry = GetFocusedEntry();
			m_IsComboFilling = true;
			try
			{
				cbMap.Items.Clear();
				cbMap.Enabled = entry != null;
				if (entry == null)
				{
					return;
				}
				cbMap.Items.Add(NO_OBJECT_TEXT);
				CxRepositoryObject[] objects = entry.Property.Repository.FindLookupListObjects(entry.Property);
				if (objects != null)
				{
					cbMap.Items.AddRange(objects);
				}
				object newValue = m_NewValues[entry];
				if (newValue != null && !cbMap.Items.Contains(newValue))
				{
					cbMap.Items.Add(newValue);
				}
				cbMap.SelectedItem = newValue != null ? newValue : NO_OBJECT_TEXT;
			}
			finally
			{
				m_IsComboFilling = false;
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbPrompt = new System.Windows.Forms.Label();
			this.lvObjects = new System.Windows.Forms.ListView();
			this.chObject = new System.Windows.Forms.ColumnHeader();
			this.chProperty = new System.Windows.Forms.ColumnHeader();
			this.chImported = new System.Windows.Forms.ColumnHeader();
			this.chMapped = new System.Windows.Forms.ColumnHeader();
			this.pnMap = new System.Windows.Forms.Panel();
			this.lbMap = new System.Windows.Forms.Label();
			this.cbMap = new System.Windows.Forms.ComboBox();
			this.pnBottom = new System.Windows.Forms.Panel();
			this.btOk = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.pnMap.SuspendLayout();
			this.pnBottom.SuspendLayout();
			this.SuspendLayout();
			//
			// lbPrompt
			//
			this.lbPrompt.Dock = System.Windows.Forms.DockStyle.Top;
			this.lbPrompt.Name = "lbPrompt";
			this.lbPrompt.Size = new System.Drawing.Size(560, 36);
			this.lbPrompt.TabIndex = 0;
			this.lbPrompt.Text = "Some references of the imported objects could not be found, or were found by name only. " +
				"Select a row and choose the object it should refer to.";
			this.lbPrompt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// lvObjects
			//
			this.lvObjects.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.chObject,
				this.chProperty,
				this.chImported,
				this.chMapped});
			this.lvObjects.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvObjects.FullRowSelect = true;
			this.lvObjects.HideSelection = false;
			this.lvObjects.MultiSelect = false;
			this.lvObjects.Name = "lvObjects";
			this.lvObjects.TabIndex = 1;
			this.lvObjects.View = System.Windows.Forms.View.Details;
			this.lvObjects.SelectedIndexChanged += new System.EventHandler(this.lvObjects_SelectedIndexChanged);
			//
			// chObject
			//
			this.chObject.Text = "Object";
			this.chObject.Width = 140;
			//
			// chProperty
			//
			this.chProperty.Text = "Property";
			this.chProperty.Width = 100;
			//
			// chImported
			//
			this.chImported.Text = "Imported Reference";
			this.chImported.Width = 150;
			//
			// chMapped
			//
			this.chMapped.Text = "Refers To";
			this.chMapped.Width = 150;
			//
			// pnMap
			//
			this.pnMap.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.cbMap,
				this.lbMap});
			this.pnMap.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnMap.DockPadding.All = 4;
			this.pnMap.Name = "pnMap";
			this.pnMap.Size = new System.Drawing.Size(560, 30);
			this.pnMap.TabIndex = 2;
			//
			// lbMap
			//
			this.lbMap.Dock = System.Windows.Forms.DockStyle.Left;
			this.lbMap.Name = "lbMap";
			this.lbMap.Size = new System.Drawing.Size(60, 22);
			this.lbMap.TabIndex = 0;
			this.lbMap.Text = "Refers to:";
			this.lbMap.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// cbMap
			//
			this.cbMap.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cbMap.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbMap.Name = "cbMap";
			this.cbMap.TabIndex = 1;
			this.cbMap.SelectedIndexChanged += new System.EventHandler(this.cbMap_SelectedIndexChanged);
			//
			// pnBottom
			//
			this.pnBottom.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.btOk,
				this.btCancel});
			this.pnBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnBottom.Name = "pnBottom";
			this.pnBottom.Size = new System.Drawing.Size(560, 40);
			this.pnBottom.TabIndex = 3;
			//
			// btOk
			//
			this.btOk.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOk.Location = new System.Drawing.Point(396, 9);
			this.btOk.Name = "btOk";
			this.btOk.Size = new System.Drawing.Size(75, 22);
			this.btOk.TabIndex = 0;
			this.btOk.Text = "OK";
			//
			// btCancel
			//
			this.btCancel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(477, 9);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 22);
			this.btCancel.TabIndex = 1;
			this.btCancel.Text = "Cancel";
			//
			// CxImportMapObjectsForm
			//
			this.AcceptButton = this.btOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(560, 320);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.lvObjects,
				this.pnMap,
				this.lbPrompt,
				this.pnBottom});
			this.MinimizeBox = false;
			this.Name = "CxImportMapObjectsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Map Imported Objects";
			this.pnMap.ResumeLayout(false);
			this.pnBottom.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void lvObjects_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			FillMapComboBox();
		}

		private void cbMap_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			CxImportObjectToMap entry = GetFocusedEntry();
			if (m_IsComboFilling || entry == null)
			{
				return;
			}
			m_NewValues[entry] = cbMap.SelectedItem as CxRepositoryObject;
			UpdateItem(lvObjects.SelectedItems[0]);
		}
	}
}
