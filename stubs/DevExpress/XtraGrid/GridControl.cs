// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
	/// <summary>
	/// Shows the rows of DataSource (a DataTable, DataView or list) through its MainView, in a
	/// DataGridView it hosts.
	/// </summary>
	public class GridControl : UserControl, ISupportInitialize
	{
		/// <summary>
		/// Row handle of no row.
		/// </summary>
		public const int InvalidRowHandle = -999999;

		private DataGridView m_Grid = new DataGridView();
		private Panel m_GroupPanel = new Panel();
		private object m_DataSource;
		private BaseView m_MainView;
		private BaseViewCollection m_Views = new BaseViewCollection();
		private ViewStyles m_Styles = new ViewStyles();
		private PersistentRepository m_EditorsRepository;
		/// <summary>
		/// Whether the last press's release reached the control.
		/// </summary>
		private bool m_Released;

		/// <summary>
		/// Raised for each key pressed in the grid, before the grid handles it.
		/// </summary>
		public event KeyEventHandler ProcessGridKey;

		public GridControl()
		{
			m_Grid.Dock = DockStyle.Fill;
			m_Grid.AutoGenerateColumns = false;
			m_Grid.VirtualMode = true;
			m_Grid.ReadOnly = true;
			m_Grid.AllowUserToAddRows = false;
			m_Grid.AllowUserToDeleteRows = false;
			m_Grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			m_Grid.BackgroundColor = SystemColors.Window;
			m_Grid.BorderStyle = BorderStyle.None;
			m_Grid.RowHeadersWidth = 24;
			m_Grid.KeyDown += delegate( object sender, KeyEventArgs e )
			{
				if ( ProcessGridKey != null )
					ProcessGridKey( this, e );
				if ( ! e.Handled )
					OnKeyDown( e );
			};
			m_Grid.MouseDown += OnGridMouseDown;
			m_Grid.MouseUp += delegate { m_Released = true; };
			m_Grid.DataError += delegate( object sender, DataGridViewDataErrorEventArgs e ) { e.ThrowException = false; };
			m_GroupPanel.Dock = DockStyle.Top;
			m_GroupPanel.Height = Font.Height + 16;
			m_GroupPanel.BackColor = SystemColors.ControlDark;
			m_GroupPanel.Visible = false;
			m_GroupPanel.MouseDown += delegate( object sender, MouseEventArgs e ) { OnPartMouseDown( m_GroupPanel, e ); };
			m_GroupPanel.MouseUp += delegate { m_Released = true; };
			Controls.Add( m_Grid );
			Controls.Add( m_GroupPanel );
		}

		private void OnGridMouseDown( object sender, MouseEventArgs e )
		{
			OnPartMouseDown( m_Grid, e );
		}

		/// <summary>
		/// A press on the cells or the group panel is the grid control's, at its point of the
		/// control; a handler throws HideException to end the click's handling quietly. Mono
		/// counts a press as a double click's until a release reaches the part, so one whose
		/// release went to a dialog the press opened leaves the next press a single click.
		/// </summary>
		private void OnPartMouseDown( Control part, MouseEventArgs e )
		{
			int clicks = m_Released ? e.Clicks : 1;
			m_Released = false;
			try
			{
				OnMouseDown( new MouseEventArgs(e.Button, clicks, e.X + part.Left, e.Y + part.Top, e.Delta) );
			}
			catch ( HideException )
			{
			}
		}

		internal DataGridView Grid
		{
			get { return m_Grid; }
		}

		/// <summary>
		/// The strip above the column headers, where the view draws its grouped columns.
		/// </summary>
		internal Panel GroupPanel
		{
			get { return m_GroupPanel; }
		}

		public object DataSource
		{
			get { return m_DataSource; }
			set
			{
				m_DataSource = value;
				if ( m_MainView != null )
					m_MainView.Bind();
			}
		}

		public BaseView MainView
		{
			get { return m_MainView; }
			set
			{
				m_MainView = value;
				m_Views.Clear();
				m_Views.Add( value );
				value.Attach( this );
				// The view takes a press on the cells first, so a row pressed is focused when the
				// control raises its MouseDown.
				m_Grid.MouseDown -= OnGridMouseDown;
				m_Grid.MouseDown += OnGridMouseDown;
				value.Bind();
			}
		}

		public BaseViewCollection Views
		{
			get { return m_Views; }
		}

		/// <summary>
		/// Named styles the views draw with: "Row", "FocusedRow", "FocusedCell", "SelectedRow".
		/// </summary>
		public ViewStyles Styles
		{
			get { return m_Styles; }
		}

		public PersistentRepository EditorsRepository
		{
			get { return m_EditorsRepository; }
			set { m_EditorsRepository = value; }
		}

		public bool IsFocused
		{
			get { return ContainsFocus; }
		}

		public void BeginUpdate()
		{
			m_Grid.SuspendLayout();
		}

		public void EndUpdate()
		{
			m_Grid.ResumeLayout();
			m_Grid.Invalidate();
		}

		/// <summary>
		/// Shows the data source anew, after changes it does not report itself.
		/// </summary>
		public void RefreshDataSource()
		{
			if ( m_MainView != null )
				m_MainView.Bind();
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}
}
