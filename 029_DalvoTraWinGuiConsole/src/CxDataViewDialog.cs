/*
 * Shows a modal preview of database rows, either from a query or from selected columns of a table,
 * inside an embedded data-view frame. The static View and TableView helpers each create a dialog,
 * call the matching Show method and dispose the dialog once it closes. Each Show method first
 * copies its arguments onto the frame and then calls ShowDialog. Overloads that take a caption use
 * it when it is not empty. Overloads without one build the caption from the frame's total record
 * count.
 */
#region Using directives

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace DalvoTra.WinGuiConsole
{
	public class CxDataViewDialog : PrileRexForm
	{
		/// <summary>
		/// {0} is the source name, {1} the number of rows shown and {2} the total. With topRecords
		/// 1000 and 250 total rows, {1} is min(1000, 250) = 250, giving "First 250 of 250 records".
		/// </summary>
		private const string TEMPLATE_CAPTION = "{0} Data Preview (First {1} of {2} records)";
    private System.Windows.Forms.Panel pnBottom;
    private System.Windows.Forms.StatusBar sbBottom;
    private System.Windows.Forms.Button btClose;
    private System.Windows.Forms.GroupBox gbSplitter;
		private DalvoTra.WinGuiConsole.UserControls.CxDataViewFrame ucViewData;
    private System.ComponentModel.IContainer components;

    public CxDataViewDialog()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }

    protected override void Dispose( bool disposing )
    {
      // The designer container is released only on an explicit Dispose, not on finalization.
      if( disposing && components != null )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

		#region Query Dialog

		public void ShowQueryData(string connectionString, string queryText, int topRecords,
			bool isFiltered, string caption)
		{
			ucViewData.ConnectionString = connectionString;
			ucViewData.Query = queryText;
			ucViewData.InitialRecordNumber = topRecords;
			ucViewData.IsFilterUsed = isFiltered;
			// An empty or null caption leaves the designer title "View Data" in place.
			if (DalvoTra.Utils.CxUtils.NotEmpty(caption))
				this.Text = caption;
			this.ShowDialog();
		}

		public void ShowQueryData(string connectionString, string queryText, int topRecords,
			bool isFiltered)
		{
			ucViewData.ConnectionString = connectionString;
			ucViewData.Query = queryText;
			ucViewData.InitialRecordNumber = topRecords;
			ucViewData.IsFilterUsed = isFiltered;
			// TotalRecords is read only after the connection, query and options have been assigned
			// to the frame.
			ucViewData.IsInforming = false;
			int totalRows = ucViewData.TotalRecords;

			this.Text = String.Format(TEMPLATE_CAPTION, "Query Result", 
				(topRecords < totalRows) ? topRecords : totalRows, totalRows);
			this.ShowDialog();
		}

		#endregion

		#region Data Dialog

		public void ShowTableData(string connectionString, string tableName, ArrayList columnList, 
			int topRecords, bool isFiltered, string caption)
		{
			ucViewData.ConnectionString = connectionString;
			ucViewData.TableName = tableName;
			ucViewData.ColumnList = columnList;
			ucViewData.InitialRecordNumber = topRecords;
			ucViewData.IsFilterUsed = isFiltered;
			if (DalvoTra.Utils.CxUtils.NotEmpty(caption))
				this.Text = caption;
			this.ShowDialog();
		}

		public void ShowTableData(string connectionString, string tableName, ArrayList columnList, 
			int topRecords, bool isFiltered)
		{
			ucViewData.ConnectionString = connectionString;
			ucViewData.TableName = tableName;
			ucViewData.ColumnList = columnList;
			ucViewData.InitialRecordNumber = topRecords;
			ucViewData.IsFilterUsed = isFiltered;
			ucViewData.IsInforming = false;
			int totalRows = ucViewData.TotalRecords;

			// The table name fills the caption's source slot, where the query overload uses "Query
			// Result".
			this.Text = String.Format(TEMPLATE_CAPTION, tableName, 
				(topRecords < totalRows) ? topRecords : totalRows, totalRows);
			this.ShowDialog();
		}

		#endregion


		public static void TableView(string connectionString, string tableName, ArrayList columnList, 
			int topRecords, bool isFiltered, string caption)
		{
			// ShowDialog does not dispose a modal form when it closes, so the using block disposes
			// the dialog after it returns.
			using (CxDataViewDialog dlg = new CxDataViewDialog())
				dlg.ShowTableData(
					connectionString, 
					tableName,
					columnList,
					topRecords, 
					isFiltered,
					caption);
		}

		public static void TableView(string connectionString, string tableName,ArrayList columnList, 
			int topRecords, bool isFiltered)
		{
			using (CxDataViewDialog dlg = new CxDataViewDialog())
				dlg.ShowTableData(
					connectionString, 
					tableName,
					columnList,
					topRecords, 
					isFiltered);
		}

		/// <summary>
		/// Query counterpart of TableView: each call opens a new dialog and blocks until the user
		/// closes it.
		/// </summary>
		public static void View(string connectionString, string queryText, int topRecords, bool isFiltered, string caption)
		{
			using (CxDataViewDialog dlg = new CxDataViewDialog())
				dlg.ShowQueryData(
					connectionString, 
					queryText, 
					topRecords, 
					isFiltered,
					caption);
		}

		public static void View(string connectionString, string queryText, int topRecords, bool isFiltered)
		{
			using (CxDataViewDialog dlg = new CxDataViewDialog())
				dlg.ShowQueryData(
					connectionString, 
					queryText, 
					topRecords, 
					isFiltered);
		}

		#region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CxDataViewDialog));
      this.pnBottom = new System.Windows.Forms.Panel();
      this.gbSplitter = new System.Windows.Forms.GroupBox();
      this.btClose = new System.Windows.Forms.Button();
      this.sbBottom = new System.Windows.Forms.StatusBar();
      this.ucViewData = new DalvoTra.WinGuiConsole.UserControls.CxDataViewFrame();
      this.pnBottom.SuspendLayout();
      this.SuspendLayout();
      // 
      // pnBottom
      // 
      this.pnBottom.Controls.AddRange(new System.Windows.Forms.Control[] {
																														this.gbSplitter,
																														this.btClose,
																														this.sbBottom});
      this.pnBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.pnBottom.Location = new System.Drawing.Point(0, 283);
      this.pnBottom.Name = "pnBottom";
      this.pnBottom.Size = new System.Drawing.Size(542, 40);
      this.pnBottom.TabIndex = 4;
      // 
      // gbSplitter
      // 
      this.gbSplitter.Dock = System.Windows.Forms.DockStyle.Top;
      this.gbSplitter.Name = "gbSplitter";
      this.gbSplitter.Size = new System.Drawing.Size(542, 2);
      this.gbSplitter.TabIndex = 5;
      this.gbSplitter.TabStop = false;
      // 
      // btClose
      // 
      this.btClose.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
      this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btClose.Location = new System.Drawing.Point(465, 10);
      this.btClose.Name = "btClose";
      this.btClose.Size = new System.Drawing.Size(68, 22);
      this.btClose.TabIndex = 5;
      this.btClose.Text = "Close";
      // 
      // sbBottom
      // 
      this.sbBottom.Dock = System.Windows.Forms.DockStyle.Fill;
      this.sbBottom.Name = "sbBottom";
      this.sbBottom.Size = new System.Drawing.Size(542, 40);
      this.sbBottom.TabIndex = 4;
      // 
      // ucViewData
      // 
      this.ucViewData.ColumnList = null;
      this.ucViewData.ConnectionString = null;
      this.ucViewData.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ucViewData.InitialRecordNumber = 1000;
      this.ucViewData.IsFilterUsed = true;
      this.ucViewData.IsInforming = true;
      this.ucViewData.Name = "ucViewData";
      this.ucViewData.Query = null;
      this.ucViewData.Size = new System.Drawing.Size(542, 283);
      this.ucViewData.TabIndex = 5;
      this.ucViewData.TableName = null;
      // 
      // CxDataViewDialog
      // 
      this.AcceptButton = this.btClose;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.btClose;
      this.ClientSize = new System.Drawing.Size(542, 323);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																this.ucViewData,
																																this.pnBottom});
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MinimumSize = new System.Drawing.Size(340, 250);
      this.Name = "CxDataViewDialog";
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "View Data";
      this.pnBottom.ResumeLayout(false);
      this.ResumeLayout(false);

    }
		#endregion

	}

}
