using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

using DevExpress.XtraGrid.Columns;

using DalvoTra.Data;
using DalvoTra.Utils;

namespace DalvoTra.WinGuiConsole.UserControls
{
	/// <summary>
	/// Shows the first rows of a table (all or the listed columns) or of a query, read through the
	/// data provider the connection string names (Service and Technology, or an OLE DB provider). With
	/// IsInforming the frame tells how many of the records it shows; with
	/// IsFilterUsed the user can narrow the rows shown with a filter expression on their columns.
	/// </summary>
	public class CxDataViewFrame : PrileRexFrame
	{
		protected string m_ConnectionString;
		protected string m_Query;
		protected string m_TableName;
		protected ArrayList m_ColumnList;
		protected int m_InitialRecordNumber = 1000;
		protected bool m_IsFilterUsed = true;
		protected bool m_IsInforming = true;
		/// <summary>
		/// Number of records of the table or query; -1 until counted.
		/// </summary>
		protected int m_TotalRecords = -1;
		protected DataTable m_DataTable;

		protected System.Windows.Forms.Panel pnFilter;
		protected System.Windows.Forms.Label lbFilter;
		protected System.Windows.Forms.TextBox edFilter;
		protected System.Windows.Forms.Label lbInfo;
		protected DevExpress.XtraGrid.GridControl gdMain;
		protected DevExpress.XtraGrid.Views.Grid.GridView gvMain;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CxDataViewFrame()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (m_DataTable != null)
				{
					m_DataTable.Dispose();
					m_DataTable = null;
				}
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		protected override void FrameLoad()
		{
			base.FrameLoad();
			pnFilter.Visible = IsFilterUsed;
			if (CxUtils.NotEmpty(ConnectionString) && (CxUtils.NotEmpty(Query) || CxUtils.NotEmpty(TableName)))
			{
				LoadData();
			}
		}

		#region Data
		/// <summary>
		/// Statement selecting the rows: the query, or the listed columns (all without a list) of the
		/// table.
		/// </summary>
		protected virtual string GetSelectStatement()
		{
			if (CxUtils.NotEmpty(Query))
			{
				return Query;
			}
			string columns = "";
			if (ColumnList != null)
			{
				foreach (object column in ColumnList)
				{
					columns += (columns == "" ? "" : ", ") + column.ToString();
				}
			}
			return "SELECT " + (columns == "" ? "*" : columns) + " FROM " + TableName;
		}

		protected virtual string GetCountStatement()
		{
			if (CxUtils.NotEmpty(Query))
			{
				return "SELECT COUNT(*) FROM (" + Query + ") q";
			}
			return "SELECT COUNT(*) FROM " + TableName;
		}

		protected virtual CxAbstractConnection CreateConnection()
		{
			return CxConnectionImplDesc.CreateByConnectionString(ConnectionString);
		}

		/// <summary>
		/// Reads the first InitialRecordNumber rows into the grid.
		/// </summary>
		public virtual void LoadData()
		{
			DataTable table = new DataTable();
			using (new PrileRexForm.CxWaitCursor())
			{
				CxAbstractConnection connection = CreateConnection();
				try
				{
					using (IDataReader reader = connection.OpenReader(GetSelectStatement()))
					{
						table.BeginLoadData();
						for (int i = 0; i < reader.FieldCount; i++)
						{
							table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
						}
						object[] values = new object[reader.FieldCount];
						while (table.Rows.Count < InitialRecordNumber && reader.Read())
						{
							reader.GetValues(values);
							table.Rows.Add(values);
						}
						table.EndLoadData();
					}
				}
				finally
				{
					connection.Close();
				}
			}
			SetDataTable(table);
		}

		/// <summary>
		/// Shows the rows of the table in the grid, one column for each of its columns.
		/// </summary>
		protected virtual void SetDataTable(DataTable table)
		{
			if (m_DataTable != null)
			{
				m_DataTable.Dispose();
			}
			m_DataTable = table;
			gdMain.BeginUpdate();
			try
			{
				GridColumn[] columns = new GridColumn[table.Columns.Count];
				for (int i = 0; i < columns.Length; i++)
				{
					columns[i] = new GridColumn();
					columns[i].FieldName = table.Columns[i].ColumnName;
					columns[i].Caption = table.Columns[i].ColumnName;
					columns[i].Options = ColumnOptions.CanFocused | ColumnOptions.CanMoved | ColumnOptions.CanResized |
						ColumnOptions.CanSorted | ColumnOptions.ShowCaption | ColumnOptions.NonEditable;
					columns[i].VisibleIndex = i;
				}
				gvMain.Columns.AddRange(columns);
				gdMain.DataSource = table.DefaultView;
			}
			finally
			{
				gdMain.EndUpdate();
			}
			UpdateInfo();
		}

		/// <summary>
		/// Counts the records of the table or query.
		/// </summary>
		protected virtual int CountRecords()
		{
			CxAbstractConnection connection = CreateConnection();
			try
			{
				using (IDataReader reader = connection.OpenReader(GetCountStatement()))
				{
					return reader.Read() ? Convert.ToInt32(reader.GetValue(0)) : 0;
				}
			}
			finally
			{
				connection.Close();
			}
		}

		protected virtual void UpdateInfo()
		{
			lbInfo.Visible = IsInforming;
			if (IsInforming && m_DataTable != null)
			{
				lbInfo.Text = String.Format("First {0} of {1} records", m_DataTable.Rows.Count, TotalRecords);
			}
		}

		/// <summary>
		/// Applies the filter expression (DataView syntax) to the rows shown; an invalid expression is
		/// reported and leaves all rows shown.
		/// </summary>
		protected virtual void ApplyFilter(string filter)
		{
			if (m_DataTable == null)
			{
				return;
			}
			try
			{
				m_DataTable.DefaultView.RowFilter = filter;
				edFilter.BackColor = System.Drawing.SystemColors.Window;
			}
			catch (Exception)
			{
				m_DataTable.DefaultView.RowFilter = "";
				edFilter.BackColor = System.Drawing.Color.MistyRose;
			}
		}
		#endregion

		#region Properties
		public string ConnectionString
		{
			get { return m_ConnectionString; }
			set { m_ConnectionString = value; m_TotalRecords = -1; }
		}

		/// <summary>
		/// Query whose rows are shown; takes precedence over TableName.
		/// </summary>
		public string Query
		{
			get { return m_Query; }
			set { m_Query = value; m_TotalRecords = -1; }
		}

		public string TableName
		{
			get { return m_TableName; }
			set { m_TableName = value; m_TotalRecords = -1; }
		}

		/// <summary>
		/// Names of the table columns shown; null or empty for all.
		/// </summary>
		public ArrayList ColumnList
		{
			get { return m_ColumnList; }
			set { m_ColumnList = value; }
		}

		/// <summary>
		/// Number of rows read at most.
		/// </summary>
		public int InitialRecordNumber
		{
			get { return m_InitialRecordNumber; }
			set { m_InitialRecordNumber = value; }
		}

		public bool IsFilterUsed
		{
			get { return m_IsFilterUsed; }
			set { m_IsFilterUsed = value; }
		}

		/// <summary>
		/// Whether the frame shows how many of the records it shows.
		/// </summary>
		public bool IsInforming
		{
			get { return m_IsInforming; }
			set { m_IsInforming = value; }
		}

		/// <summary>
		/// Number of records of the table or query (counted on first use).
		/// </summary>
		public int TotalRecords
		{
			get
			{
				if (m_TotalRecords < 0)
				{
					m_TotalRecords = CountRecords();
				}
				return m_TotalRecords;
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
			this.pnFilter = new System.Windows.Forms.Panel();
			this.lbFilter = new System.Windows.Forms.Label();
			this.edFilter = new System.Windows.Forms.TextBox();
			this.lbInfo = new System.Windows.Forms.Label();
			this.gdMain = new DevExpress.XtraGrid.GridControl();
			this.gvMain = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.pnFilter.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gdMain)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gvMain)).BeginInit();
			this.SuspendLayout();
			//
			// pnFilter
			//
			this.pnFilter.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.edFilter,
				this.lbFilter});
			this.pnFilter.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnFilter.DockPadding.All = 2;
			this.pnFilter.Name = "pnFilter";
			this.pnFilter.Size = new System.Drawing.Size(542, 24);
			this.pnFilter.TabIndex = 0;
			//
			// lbFilter
			//
			this.lbFilter.Dock = System.Windows.Forms.DockStyle.Left;
			this.lbFilter.Name = "lbFilter";
			this.lbFilter.Size = new System.Drawing.Size(40, 20);
			this.lbFilter.TabIndex = 0;
			this.lbFilter.Text = "Filter:";
			this.lbFilter.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// edFilter
			//
			this.edFilter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.edFilter.Name = "edFilter";
			this.edFilter.TabIndex = 1;
			this.edFilter.KeyDown += new System.Windows.Forms.KeyEventHandler(this.edFilter_KeyDown);
			this.edFilter.Leave += new System.EventHandler(this.edFilter_Leave);
			//
			// lbInfo
			//
			this.lbInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lbInfo.Name = "lbInfo";
			this.lbInfo.Size = new System.Drawing.Size(542, 18);
			this.lbInfo.TabIndex = 2;
			this.lbInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// gdMain
			//
			this.gdMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gdMain.MainView = this.gvMain;
			this.gdMain.Name = "gdMain";
			this.gdMain.Size = new System.Drawing.Size(542, 241);
			this.gdMain.TabIndex = 1;
			//
			// gvMain
			//
			this.gvMain.Name = "gvMain";
			this.gvMain.ViewOptions = ((DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags)((((DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowColumnHeaders
				| DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowIndicator)
				| DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowHorzLines)
				| DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowVertLines)
				| DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.HideNewItemRow));
			//
			// CxDataViewFrame
			//
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.gdMain,
				this.lbInfo,
				this.pnFilter});
			this.Name = "CxDataViewFrame";
			this.Size = new System.Drawing.Size(542, 283);
			this.pnFilter.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gdMain)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gvMain)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void edFilter_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				ApplyFilter(edFilter.Text);
				e.Handled = true;
			}
		}

		private void edFilter_Leave(object sender, System.EventArgs e)
		{
			ApplyFilter(edFilter.Text);
		}
	}
}
