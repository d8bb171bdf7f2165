using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Text;
using System.Reflection;
using Microsoft.Win32;
using ADODB;
using MSDASC;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Microsoft.Samples.WinForms.Extras;
using ComboBox = System.Windows.Forms.ComboBox;

using DalvoTra.Utils;

namespace DalvoTra.WinUtils
{
	/// <summary>
	/// Пользовательские утилиты Windows
	/// </summary>
	public partial class CxWinUtils
	{
		/// <summary>
		/// Главная форма приложения
		/// </summary>
		public static Form MainForm
		{
			get { return m_MainForm; }
			set { m_MainForm = value; }
		}
		
		/// <summary>
		/// Это режим разработки?
		/// </summary>
		public static bool IsDesignerMode
		{
			get { return GetDesignerMode(); }
		}
		
		/// <summary>
		/// Сделать доступными/недоступными дочерние элементы управления
		/// </summary>
		/// <param name="parent">родитель дочерних элементов</param>
		/// <param name="enabled">признак доступности</param>
		/// <param name="clear">true если требуется очищать содержимое недоступных элементов управления (для удобства понимания пользователем того, что это не данные)</param>
		public static void SetControlEnabled( Control parent, bool enabled, bool clear )
		{
			IList childControls = ListAllChildControls( parent );
			SetControlEnabled( childControls, enabled, clear );
		}

		/// <summary>
		/// Сделать доступными/недоступными элементы управления
		/// </summary>
		/// <param name="controls">элементы управления</param>
		/// <param name="enabled">признак доступности</param>
		/// <param name="clear">true если требуется очищать содержимое недоступных элементов управления (для удобства понимания пользователем того, что это не данные)</param>
		public static void SetControlEnabled( IList controls, bool enabled, bool clear )
		{
			foreach ( Control c in controls )
			{
				c.Enabled = enabled;
				// Contents are cleared only when disabling. Enabling leaves the values as they
				// are.
				if ( clear && ! enabled )
				{
					if ( IsControlEdit(c) )
						c.Text = "";
					if ( c is ComboBox )
						((ComboBox)c).SelectedIndex = -1;
					else if ( c is CheckBox )
						((CheckBox)c).Checked = false;
					else if ( c is ListView )
						((ListView)c).Items.Clear();
				}
			}
		}

		/// <summary>
		/// Возвратить список всех дочерних элементов управления для заданного родителя
		/// </summary>
		/// <param name="parent">родитель дочерних элементов</param>
		/// <returns>список всех дочерних элементов управления для заданного родителя</returns>
		public static IList ListAllChildControls( Control parent )
		{
			ArrayList list = new ArrayList();
			ListAllChildControls( parent, list );
			return list;
		}

		/// <summary>
		/// Заполнить список list всеми дочерними элементами управления для заданного родителя
		/// </summary>
		/// <param name="parent">родитель дочерних элементов</param>
		/// <param name="list">список дочерних элементов</param>
		protected static void ListAllChildControls( Control parent, IList list )
		{
			// Depth-first: each control comes right before its own children.
			foreach ( Control c in parent.Controls )
			{
				list.Add( c );
				ListAllChildControls( c, list );
			}
		}
		
		/// <summary>
		/// Выполнить все действия, связанные с потерей фокуса основным компонентом табличного просмотра
		/// </summary>
		/// <param name="gv"></param>
		public static void HandleGridViewLostFocus( GridView gv )
		{
			if ( gv == null )
				return;
			// The editor value is posted first, so the row update includes the cell being edited.
			gv.PostEditor();
			try
			{
				// If the row cannot be updated, its changes are cancelled. Exceptions from both
				// calls are swallowed, so losing focus never throws.
				gv.UpdateCurrentRow();
			}
			catch
			{
				// No active row - suppress exceptions for clean exit
				try
				{
					gv.CancelUpdateCurrentRow();
				}
				catch
				{
					// No active row - suppress exceptions for clean exit
				}
			}
		}
		
		/// <summary>
		/// Выполнить удаление всех кнопок, начиная с заданного индекса
		/// </summary>
		/// <param name="edit">кнопочный редактор</param>
		/// <param name="startFrom">начальный индекс удаления</param>
		public static void DeleteExtraButtons( ButtonEdit edit, int startFrom )
		{
			// startFrom must be between 0 and the item count. If it equals the count, nothing is
			// removed.
			edit.Properties.Buttons.RemoveRange( startFrom, edit.Properties.Buttons.Count - startFrom );
		}
		
		/// <summary>
		/// Выполнить удаление дополнительных элементов комбинированного списка с заданного индекса
		/// </summary>
		/// <param name="combo">комбинированный список</param>
		/// <param name="startFrom">начальный индекс удаления</param>
		public static void DeleteExtraComboItems( RepositoryItemComboBox combo, int startFrom )
		{
			// startFrom must be between 0 and the item count. If it equals the count, nothing is
			// removed.
			combo.Properties.Items.RemoveRange( startFrom, combo.Properties.Items.Count - startFrom );
		}
		
		/// <summary>
		/// Выполнить удаление дубликатов в комбинированном списке
		/// </summary>
		/// <param name="combo">комбинированный список</param>
		public static void DeleteDuplicatedComboItems( RepositoryItemComboBox combo )
		{
			for ( int i = 0; i < combo.Properties.Items.Count; i++ )
			{
				ComboBoxItem c1 = combo.Properties.Items[i];
				// The inner loop runs from the end toward i. Removing an item then never shifts
				// the indexes still to be visited. The first occurrence of each text is kept.
				// Example: A, B, A, C, B gives A, B, C.
				for ( int j = combo.Properties.Items.Count - 1; j > i; j-- )
				{
					ComboBoxItem c2 = combo.Properties.Items[j];
					// Items are compared by their text, not by the objects they hold.
					if ( c2.ToString() == c1.ToString() )
						combo.Properties.Items.Remove( c2 );
				}
			}
		}

		/// <summary>
		/// Заполнить выпадающий список элементов управления
		/// </summary>
		/// <param name="comboBox">выпадающий список</param>
		/// <param name="list">список возможных объектов</param>
		public static void PopulateComboBox( ComboBox comboBox, IList list )
		{
			comboBox.Items.Clear();
			foreach ( object o in list )
				comboBox.Items.Add( o );
		}

		/// <summary>
		/// Заполнить выпадающий список библиотеки элементов классов DevExpress
		/// </summary>
		/// <param name="comboBox">выпадающий список</param>
		/// <param name="list">список возможных объектов</param>
		public static void PopulateDxComboBox( DevExpress.XtraEditors.ComboBox comboBox, IList list )
		{
			comboBox.Properties.Items.Clear();
			ArrayList sortedList = new ArrayList();
			sortedList.AddRange( list );
			// The items are sorted with their default comparison, so all items must be comparable
			// with each other.
			sortedList.Sort();
			foreach ( object o in sortedList )
				comboBox.Properties.Items.Add( new ComboBoxItem(o) );
		}

		/// <summary>
		/// Получить таблицу объектов типа Shortcut по их именам
		/// </summary>
		/// <returns>таблица объектов типа Shortcut</returns>
		protected static Hashtable GetShortcutTable()
		{
			Hashtable table = new Hashtable();
			// Add throws if two Shortcut members print the same name.
			foreach ( Shortcut s in Enum.GetValues(typeof(Shortcut)) )
				table.Add( s.ToString(), s );
			return table;
		}

		/// <summary>
		/// Получить объект типа Shortcut по его имени
		/// </summary>
		/// <param name="name">имя объекта типа Shortcut</param>
		/// <returns>объект типа Shortcut</returns>
		public static Shortcut GetShortcut( string name )
		{
			// An unknown name gives Shortcut.None instead of throwing.
			object o = (object)m_ShortcutTable[name];
			if ( o != null )
				return (Shortcut)o;
			return Shortcut.None;
		}

		/// <summary>
		/// Получить таблицу основных клавиш
		/// </summary>
		/// <returns>таблица основных клавиш</returns>
		protected static Hashtable GetKeysTable()
		{
			Hashtable table = new Hashtable();
			foreach ( Keys k in Enum.GetValues(typeof(Keys)) )
				table[ k.ToString() ] = k;
			return table;
		}

		/// <summary>
		/// Получить объект типа Keys по его имени
		/// </summary>
		/// <param name="name">имя объекта типа Keys</param>
		/// <returns>объект типа Keys</returns>
		public static Keys GetKeys( String name )
		{
			Keys result = Keys.None;
			if ( CxUtils.NotEmpty(name) )
			{
				// Names are split on "+" and combined with bitwise OR. Example: "Control+S" gives
				// Keys.Control | Keys.S. Unknown parts are ignored, and an empty or null name
				// gives Keys.None.
				IList parts = CxUtils.DecomposeWithSeparator( name, "+" );
				foreach ( string s in parts )
				{
					// The lookup is case-sensitive, because Hashtable uses the default string
					// comparison.
					object o = (object)m_KeysTable[s];
					if ( o != null )
						result |= (Keys)o;
				}
			}
			return result;
		}

		/// <summary>
		/// Выполнить системный диалог "Select Data Link" для получения строки соединения с базой данных
		/// </summary>
		/// <param name="ConnectionString">строка соединения с базой данных</param>
		/// <returns>признак успешного выполнения операции</returns>
		public static bool PromptADOConnection( ref string ConnectionString )
		{
			return PromptADOConnection( MainForm, ref ConnectionString );
		}

		/// <summary>
		/// Выполнить системный диалог "Select Data Link" для получения строки соединения с базой данных
		/// </summary>
		/// <param name="ownerForm">родительская форма</param>
		/// <param name="connectionString">строка соединения с базой данных</param>
		/// <returns>признак успешного выполнения операции</returns>
		public static bool PromptADOConnection( Form ownerForm, ref string connectionString )
		{
			// A zero handle means the dialog has no owner window.
			int wndHandle = 0;
			if ( ownerForm != null )
				wndHandle = ownerForm.Handle.ToInt32();
			return PromptADOConnection( wndHandle, ref connectionString );
		}

		/// <summary>
		/// Выполнить системный диалог "Select Data Link" для получения строки соединения с базой данных
		/// </summary>
		/// <param name="wndHandle">дескриптор окна, для которого выполняем операцию</param>
		/// <param name="connectionString">строка соединения с базой данных</param>
		/// <returns>признак успешного выполнения операции</returns>
		public static bool PromptADOConnection( int wndHandle, ref string connectionString )
		{
			// A left button down and up is sent to the owner window before the dialog opens. A
			// zero handle is passed when there is no owner form.
			CxWinUtils.EmulateMouseClick( (IntPtr)wndHandle );
			DataLinksClass dlg = new DataLinksClass();
			dlg.hWnd = wndHandle;
			bool promptOk = false;

			// The current directory is saved here and restored after the dialog, because the data
			// link dialog can change it.
			string currentDirectory = Directory.GetCurrentDirectory();
			Connection conn = null;
			// An empty or null string opens the dialog to create a new connection. A non-empty
			// string is loaded into an ADO Connection so that the dialog edits it.
			if ( connectionString != null && connectionString != "" )
			{
				conn = new Connection();
				conn.ConnectionString = connectionString;
			}
			if ( conn != null )
			{
				object o = (object)conn;
				try
				{
					// PromptEdit changes the Connection object in place. Its ConnectionString is
					// read back below only when the user confirms.
					promptOk = dlg.PromptEdit( ref o );
				}
				catch
				{
					promptOk = false;
					MessageBox.Show( "The '"+conn.Provider+"' provider is not registered on the local machine.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
				}
			}
			else
			{
				// PromptNew returns null when the user cancels, and that counts as failure.
				conn = (Connection)dlg.PromptNew();
				promptOk = conn != null;
			}
			if ( promptOk && conn != null )
				connectionString = (string)conn.ConnectionString;

			// Restored on every path that returns normally, whether the dialog succeeded or not.
			Directory.SetCurrentDirectory( currentDirectory );

			return promptOk;
		}

		/// <summary>
		/// Выполнить системный диалог "Select Data Link" для получения строки соединения с базой данных 
		/// (с последующей дополнительной проверкой возможности подключения)
		/// </summary>
		/// <param name="connectionString">строка соединения с базой данных</param>
		/// <returns>признак успешного выполнения операции</returns>
		public static bool PromptADOConnectionEx( ref string connectionString )
		{
			return PromptADOConnectionEx( MainForm, ref connectionString );
		}

		/// <summary>
		/// Выполнить системный диалог "Select Data Link" для получения строки соединения с базой данных 
		/// (с последующей дополнительной проверкой возможности подключения)
		/// </summary>
		/// <param name="owner">родительская форма</param>
		/// <param name="connectionString">строка соединения с базой данных</param>
		/// <returns>признак успешного выполнения операции</returns>
		public static bool PromptADOConnectionEx( Form owner, ref string connectionString )
		{
			// A null string is turned into "", so the dialog always gets a string.
			connectionString = CxUtils.Nvl( connectionString, "" );
			bool success;
			// The loop repeats until a connection opens (true) or the user cancels the dialog
			// (false). After a failed open, the error is reported and the dialog opens again with
			// the string just entered.
			while ( true )
			{
				try
				{
					success = PromptADOConnection( owner, ref connectionString );
				}
				catch ( Exception exc )
				{
					// The dialog failed. After the error is reported, the user can start over from
					// an empty connection string, or give up.
					Application.OnThreadException( exc );
					if ( MessageBox.Show("Would you like to set connection from blank?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes )
					{
						connectionString = "";
						success = PromptADOConnection( ref connectionString );
					}
					else
						success = false;
				}
				if ( ! success )
					return false;
				try
				{
					string msg = "";
					// Only a real open proves the string works; it is opened through the provider
					// plug-ins (Mono has no OLE DB) and closed right away.
					if ( DalvoTra.Data.CxConnectionImplDesc.CreateByConnectionString( connectionString ).IsValidConnection( out msg ) )
						return true;
					// When the string carries no saved password, the message also tells the user
					// how to keep the password in the string.
					if ( ! CxUtils.CheckConnectionPassword(connectionString) )
						throw new Exception( msg + "\n\nIf the selected database is password protected,\nplease select \"Allow saving password\" option on the \"Connection\" tab." );
					else
						throw new Exception( msg );
				}
				catch ( Exception e )
				{
					// Errors are reported through the application's thread exception handler
					// instead of being thrown, so the loop goes on.
					Application.OnThreadException( new ExException("Error while establishing connection:\n\n"+e.Message, e) );
				}
			}
		}
		
		/// <summary>
		/// Получить признак разработки приложения в среде Visual Studio
		/// </summary>
		/// <returns>признак разработки приложения в среде Visual Studio</returns>
		protected static bool GetDesignerMode()
		{
			// True only when the running executable is Visual Studio (devenv.exe). The comparison
			// ignores case.
			return Application.ExecutablePath != null && Application.ExecutablePath.ToLower().EndsWith( "devenv.exe" );
		}
		
		/// <summary>
		/// Найти объект на выпадающем списке объектов
		/// </summary>
		/// <param name="comboBox">выпадающий список</param>
		/// <param name="obj">объект для поиска</param>
		/// <returns>найденный элемент (или null если искомый элемент не найден)</returns>
		public static object FindComboBoxItemByObject( ComboBox comboBox, object obj )
		{
			foreach ( object o in comboBox.Items )
				if ( o != null && o.Equals( obj ) )
					return o;
			return null;
		}
		
		/// <summary>
		/// Найти элемент в выпадающем списке объектов, строковое представление которого совпадает с name
		/// </summary>
		/// <param name="comboBox">выпадающий список</param>
		/// <param name="name">значение объекта для поиска</param>
		/// <returns>найденный элемент (или null если искомый элемент не найден)</returns>
		public static object FindComboBoxItemByString( ComboBox comboBox, string name )
		{
			foreach ( object o in comboBox.Items )
				if ( o != null && o.ToString() == name )
					return o;
			return null;
		}

		/// <summary>
		/// Отбросить префикс с имени элемента
		/// </summary>
		/// <param name="controlName">имя элемента</param>
		/// <returns>имя элемента без префикса</returns>
		public static string TrimPrefix( string controlName )
		{
			// The first two characters are dropped. Example: "txName" gives "Name". Names of two
			// characters or less are returned unchanged.
			if ( controlName.Length <= 2 )
				return controlName;
			return controlName.Substring( 2 );
		}

		/// <summary>
		/// Этот элемент редактируемым
		/// </summary>
		/// <param name="control">элемент управления</param>
		/// <returns>признак редактируемого элемента управления</returns>
		public static bool IsEditableControl( Control control )
		{
			return 
				control is CheckBox
				|| control is RadioButton
				|| control is BaseEdit 
				|| IsControlEdit( control );
		}

		/// <summary>
		/// Это элемент редактируемого поля?
		/// </summary>
		/// <param name="control">элемент управления</param>
		/// <returns>признак элемента редактируемого элемента управления</returns>
		public static bool IsControlEdit( Control control )
		{
			return
					control is TextBox
					|| control is ComboBox
					|| control is DomainUpDown
					|| control is NumericUpDown
					|| control is RichTextBox
				;
		}
		
		/// <summary>
		/// Выполнить установку фокуса на указанный элемент управления
		/// </summary>
		/// <param name="control">элемент управления</param>
		public static void SetFocus( Control control )
		{
			if ( control == null )
				return;
			// If the control sits on a tab page, that tab is selected first, so the control can
			// take focus.
			TabPage p = (TabPage)FindTypedParent( control, typeof(TabPage) );
			if ( p != null )
				((TabControl)p.Parent).SelectedTab = p;
			control.Focus();
		}

		/// <summary>
		/// Найти родителся у элемента управления, тип которого соответствует параметру type
		/// </summary>
		/// <param name="control">элемент управления</param>
		/// <param name="type">тип элемента управления</param>
		/// <returns>первый найденный родителсь или null, если ни одного родителся с требуемым типом не существует</returns>
		public static Control FindTypedParent( Control control, Type type )
		{
			Control parent = control.Parent;
			if ( parent == null )
				return null;
			if( type.IsInstanceOfType( parent ) )
				return parent;
			// The search goes up through the parents. The control itself is never tested.
			return FindTypedParent( parent, type );
		}

		/// <summary>
		/// Заполнить элемент ListFields выпадающего списка Lookup значениями колонок табличного источника данных
		/// </summary>
		/// <param name="lookupEdit">выпадающий список Lookup</param>
		public static void FillLookupEditListFields( DevExpress.XtraEditors.Persistent.PersistentLookUpEdit lookupEdit, bool updatePopupWidth )
		{
			// Only DataTable sources are handled. For any other source the list fields are left
			// unchanged.
			if ( lookupEdit.LookUpData.DataSource != null && lookupEdit.LookUpData.DataSource is DataTable )
			{
				lookupEdit.LookUpData.ListFields.Clear();
				DataTable dataTable = (DataTable)lookupEdit.LookUpData.DataSource;
				LookUpColumnInfo col;
				int popupWidth = 0;
				for ( int i = 0; i < dataTable.Columns.Count; i++ )
				{
					if ( ! CxUtils.GetIsDataColumnHidden( dataTable.Columns[i] ) )
					{
						col = new LookUpColumnInfo( dataTable.Columns[i].ColumnName );
						// Each visible column gets a pixel width from its display width in
						// characters. The popup width is the sum of these widths.
						int w = GetPixelWidth( CxUtils.CalcDataColumnDisplayWidth( dataTable.Columns[i] ) );
						col.Width = w;
						popupWidth += w;

						lookupEdit.LookUpData.ListFields.Add( col );
					}
				}

				// A lone column narrower than the default maximum column width is widened to it,
				// and the popup width follows.
				int minWidth = GetPixelWidth( CxUtils.MaxDefaultColumnWidth );
				if ( lookupEdit.LookUpData.ListFields.Count == 1 && lookupEdit.LookUpData.ListFields[0].Width < minWidth )
				{
					lookupEdit.LookUpData.ListFields[0].Width = minWidth;
					popupWidth = minWidth;
				}

				// When no column is visible, the popup width is left as it is.
				if ( popupWidth > 0 )
				{
					if ( updatePopupWidth )
						lookupEdit.PopupWidth = popupWidth;
				}

				// Typed search runs on the first listed column.
				lookupEdit.AutoSearchColumnIndex = 0;
			}
		}

		/// <summary>
		/// Заполнить список элементов
		/// </summary>
		/// <param name="items">список элементов</param>
		/// <param name="values">ассоциативный список имен и значений</param>
		public static void FillPickImageItems( PickImageItems items, NameValueCollection values )
		{
			if ( items != null )
			{
				items.Clear();
				if ( values != null )
				{
					for ( int i = 0; i < values.Count; i++ )
					{
						// The display text comes from the value, and the key becomes the item
						// value.
						items.Add( new PickImageItem(values[i], values.GetKey(i)) );
					}
				}
			}
		}

		/// <summary>
		/// Найти ссылку на объект области панлей индикации
		/// </summary>
		/// <param name="links">область элементов панелей инструментов</param>
		/// <param name="item">объект панели инструментов</param>
		public static BarItemLink FindBarItemLink( BarItemLinks links, BarItem item )
		{
			if ( links != null )
			{
				foreach ( BarItemLink link in links )
					if ( link.Item == item )
						return link;
			}
			return null;
		}

		/// <summary>
		/// Найти ссылку на объект в заданном контейнере панели индикации
		/// </summary>
		/// <param name="item">объект панели инструментов</param>
		/// <param name="holder">контейнер</param>
		/// <returns>найденная ссылка или null</returns>
		public static BarItemLink FindBarItemLink( BarItem item, BarLinksHolder holder )
		{
			if ( item != null && holder != null )
			{
				foreach ( BarItemLink link in item.Links )
					if ( GetBarLinksHolder( link ) == holder )
						return link;
			}
			return null;
		}
		
		/// <summary>
		/// Заменить существующую ссылку (oldLink) на объект в рамках контейнера (holder) на новый объект (newItem)
		/// </summary>
		/// <param name="holder">контейнер</param>
		/// <param name="oldLink">старая ссылка</param>
		/// <param name="newItem">новый объект</param>
		public static void ReplaceBarItemLink( BarLinksHolder holder, BarItemLink oldLink, BarItem newItem )
		{
			// The link is replaced only when all arguments are given and the holder actually
			// contains the old link.
			if ( holder != null && oldLink != null && newItem != null && holder.ItemLinks != null && holder.ItemLinks.Contains(oldLink) )
			{
				// The new link goes at the old link's place and keeps its group separator. The old
				// link is then removed and disposed.
				BarItemLink newLink = holder.InsertItem( oldLink, newItem );
				newLink.BeginGroup = oldLink.BeginGroup;
				holder.RemoveLink( oldLink );
				oldLink.Dispose();
			}
		}
		
		/// <summary>
		/// Заменить существующий объект (oldItem) в иерархии панелей инструментов (barManager) на новый объект (newObject)
		/// </summary>
		/// <param name="barManager">основная панель инструментов</param>
		/// <param name="oldItem">старый объект</param>
		/// <param name="newItem">новый объект</param>
		public static void ReplaceBarManagerItems( BarManager barManager, BarItem oldItem, BarItem newItem )
		{
			if ( barManager == null || oldItem == null || newItem == null ) 
				return;
			int index = barManager.Items.IndexOf( oldItem );
			if ( index < 0 ) 
				return;
			// newItem must be in the manager before links to it are inserted.
			barManager.Items.Add( newItem );
			BarItemLink l;
			// Every link of the old item is replaced inside its own container. After that the old
			// item is removed and disposed.
			for ( int i = oldItem.Links.Count - 1; i >= 0; i-- )
			{
				l = oldItem.Links[ i ];
				ReplaceBarItemLink( GetBarLinksHolder( l ), l, newItem );
			}
			barManager.Items.Remove( oldItem );
			oldItem.Dispose();
		}
		
		/// <summary>
		/// Выполнить сохранение изменений всех табличных представлений компонента GridControl
		/// </summary>
		/// <param name="gridControl">компонент GridControl</param>
		public static void PostChangesForGridControl( GridControl gridControl )
		{
			for ( int i = 0; i < gridControl.Views.Count; i++ )
			{
				BaseView gridView = (BaseView)gridControl.Views[i];
				// Each view closes its editor and then updates its current row, so pending edits
				// reach the data source.
				gridView.CloseEditor();
				if ( gridView is ColumnView )
					((ColumnView)gridView).UpdateCurrentRow();
			}
		}

		/// <summary>
		/// Получить ширину в пикселах элемента управления с учетом заданного количества символов
		/// </summary>
		/// <param name="control">элемент управления</param>
		/// <param name="textLength">количество символов</param>
		/// <returns>ширина в пикселах</returns>
		public static int GetPixelWidth( Control control, int textLength )
		{
			int result = 0;
			if ( control != null )
			{
				Graphics g = control.CreateGraphics();
				try
				{
					// The width is the width of "0" in the control's font multiplied by the
					// absolute character count. Example: "0" measuring 7.5 px with 10 characters
					// gives 75. A null control gives 0.
					result = (int)( g.MeasureString("0", control.Font).Width * Math.Abs(textLength) );
				}
				finally
				{
					g.Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// Получить ширину в пикселах для главной формы приложения с учетом заданного количества символов
		/// </summary>
		/// <param name="textLength">количество символов</param>
		/// <returns>ширина в пикселах</returns>
		public static int GetPixelWidth( int textLength )
		{
			// Measured with the main form's font. If MainForm is not set yet, the result is 0.
			return GetPixelWidth( MainForm, textLength );
		}

		/// <summary>
		/// Установить указанную строку в качестве текущей для представления табличных данных
		/// </summary>
		/// <param name="view">компонент представления табличных данных</param>
		/// <param name="rowHandle">индекс строки</param>
		public static void SetGridViewFocusedRowHandle(GridView view, int rowHandle)
		{
			try
			{
				view.FocusedRowHandle = rowHandle;
			}
			catch
			{
				// Suppress exceptions for clean exit
			}
		}

		/// <summary>
		/// Сохраняет положение основного окна визуальных компонентов
		/// </summary>
		/// <param name="barManager">меню</param>
		/// <param name="layout">Новое положение окна приложения</param>
		public static void SaveBarManagerLayout( BarManager barManager, NameValueCollection layout )
		{
			foreach ( Bar toolBar in barManager.Bars )
				SaveToolBarLayout( toolBar, layout );
			foreach ( BarDockWindow wnd in barManager.DockWindows )
				SaveDockWindowLayout( wnd, layout );
		}

		/// <summary>
		/// Сохраняет положение окна компонентов панели окна
		/// </summary>
		/// <param name="toolBar">панель окна</param>
		/// <param name="layout">Новое положение окна приложения</param>
		public static void SaveToolBarLayout( Bar toolBar, NameValueCollection layout )
		{
			string prefix = toolBar.BarName;
			// Keys are prefixed with the bar name, so bars with equal names overwrite each other's
			// entries.
			layout[prefix+".DocStyle"] = toolBar.DockStyle.ToString();
			layout[prefix+".DocCol"] = toolBar.DockCol.ToString();
			layout[prefix+".DocRow"] = toolBar.DockRow.ToString();
			layout[prefix+".FloatLocationX"] = toolBar.FloatLocation.X.ToString();
			layout[prefix+".FloatLocationY"] = toolBar.FloatLocation.Y.ToString();
			layout[prefix+".FloatSizeHeight"] = toolBar.FloatSize.Height.ToString();
			layout[prefix+".FloatSizeWidth"] = toolBar.FloatSize.Width.ToString();
			layout[prefix+".MultiLine"] = toolBar.MultiLine.ToString();
		}

		/// <summary>
		/// Сохраняет положение окна компонентов панели документов
		/// </summary>
		/// <param name="docWnd">панель документов</param>
		/// <param name="layout">Новое положение окна приложения</param>
		public static void SaveDockWindowLayout( BarDockWindow docWnd, NameValueCollection layout )
		{
			// Keyed by the window name. The key names match those read back in
			// RestoreDockWindowLayout.
			string prefix = docWnd.Name;
			layout[prefix+".DocStyle"] = docWnd.DockStyle.ToString();
			layout[prefix+".DocCol"] = docWnd.DockCol.ToString();
			layout[prefix+".DocRow"] = docWnd.DockRow.ToString();
			layout[prefix+".FloatLocationX"] = docWnd.FloatLocation.X.ToString();
			layout[prefix+".FloatLocationY"] = docWnd.FloatLocation.Y.ToString();
			layout[prefix+".FloatSizeHeight"] = docWnd.FloatSize.Height.ToString();
			layout[prefix+".FloatSizeWidth"] = docWnd.FloatSize.Width.ToString();
			layout[prefix+".DockSizeHeight"] = docWnd.DockedSize.Height.ToString();
			layout[prefix+".DockSizeWidth"] = docWnd.DockedSize.Width.ToString();
			layout[prefix+".Visible"] = docWnd.DockWindowVisible.ToString();
			
			// Inner windows are stored by position as InnerWindow0, InnerWindow1 and so on, with
			// the count saved so that restore knows how many keys to read.
			layout[prefix+".InnerWindowsCount"] = docWnd.InnerWindows.Count.ToString();
			if ( docWnd.SelectedInnerWindow != null )
				layout[prefix+".SelectedInnerWindow"] = docWnd.SelectedInnerWindow.Name;
			for ( int j = 0; j < docWnd.InnerWindows.Count; j++ )
				layout[prefix+".InnerWindow"+j] = docWnd.InnerWindows[j].Name;
			
			string docked = bool.TrueString;
			// Tag must hold a boxed bool here. RestoreDockWindowLayout writes it as either true or
			// false.
			if ( ! ((bool)docWnd.Tag) ) docked = bool.FalseString;
			layout[prefix+".DockWindowOpen"] = docked;
		}

		/// <summary>
		/// Восстанавливает значение выбранного компонента
		/// </summary>
		/// <param name="ed">спин компонент</param>
		/// <param name="layout">Новое положение окна приложения</param>
		public static void RestoreSpinEditValue( SpinEdit ed, NameValueCollection layout )
		{
			// Any parse or assignment error leaves the editor value unchanged.
			try
			{
				string val = layout[ed.Name+".EditValue"];
				if(CxUtils.NotEmpty(val))
				{
					decimal newVal = Convert.ToDecimal(val);
					// Only the lower bound is applied. A value below MinValue is raised to
					// MinValue.
					ed.EditValue = newVal < ed.Properties.MinValue ? ed.Properties.MinValue : newVal;
				}
			}
			catch(Exception)
			{
			}
		}
		
		/// <summary>
		/// Восстанавливает положение окна компонентов
		/// </summary>
		/// <param name="barManager">основное меню</param>
		/// <param name="layout">Новое положение окна приложения</param>
		public static void RestoreBarManagerLayout( BarManager barManager, NameValueCollection layout )
		{
			// BeginInit and EndInit wrap the whole restore, so EndInit runs even if restoring one
			// bar fails.
			barManager.BeginInit();
			try
			{
				// Сначала восстанавливаем меню
				foreach ( Bar barToolbar in barManager.Bars )
					RestoreToolBarLayout( barToolbar, layout );
				
				// Each dock window's own layout is restored before its inner windows are attached.
				foreach ( BarDockWindow docWnd in barManager.DockWindows )
				{
					RestoreDockWindowLayout( docWnd, layout );
					RestoreInnerWindows( barManager, docWnd, layout );
				}
				
				barManager.CloseButtonAffectAllTabs = false;
			}
			finally
			{
				barManager.EndInit();
			}
		}

		/// <summary>
		/// Восстановливает положение окна компонентов панели окна
		/// </summary>
		/// <param name="toolBar">панель окна</param>
		/// <param name="layout">Новое положение окна приложения</param>
		public static void RestoreToolBarLayout( Bar toolBar, NameValueCollection layout )
		{
			string prefix = toolBar.BarName;
			
			// A missing value turns multi-line off.
			string val = CxUtils.Nvl( layout[prefix+".MultiLine"], "False" );

			toolBar.BeginUpdate();
			if ( val == bool.TrueString )
				toolBar.SetOption( BarOptionFlags.MultiLine, true );
			else
				toolBar.SetOption( BarOptionFlags.MultiLine, false );

			// A missing value keeps the current dock style.
			val = CxUtils.Nvl( layout[prefix+".DocStyle"], toolBar.DockStyle.ToString() );
			if ( val == BarDockStyle.Bottom.ToString() )
			{
				// The bar is first docked to the opposite side and then to the saved one. This
				// makes the final assignment always a real change, so the bar is re-docked even
				// when it already has the saved style.
				toolBar.DockStyle = BarDockStyle.Top;
				toolBar.DockStyle = BarDockStyle.Bottom;
			}
			else if ( val == BarDockStyle.Top.ToString() )
			{
				toolBar.DockStyle = BarDockStyle.Bottom;
				toolBar.DockStyle = BarDockStyle.Top;
			}
			else if ( val == BarDockStyle.None.ToString() )
				toolBar.DockStyle = BarDockStyle.None;
			else if ( val == BarDockStyle.Right.ToString() )
			{
				// Same two-step re-dock as for Top and Bottom, here on the vertical edges.
				toolBar.DockStyle = BarDockStyle.Left;
				toolBar.DockStyle = BarDockStyle.Right;
			}
			else if ( val == BarDockStyle.Left.ToString() )
			{
				toolBar.DockStyle = BarDockStyle.Right;
				toolBar.DockStyle = BarDockStyle.Left;
			}
			
			// A floating bar gets back its float position and size. A docked bar gets back its
			// column and row. Missing or unparsable values keep the current ones.
			if ( toolBar.DockStyle == BarDockStyle.None )
			{
				toolBar.FloatLocation = new Point
					(
						CxUtils.ParseInt( layout[prefix+".FloatLocationX"], toolBar.FloatLocation.X ),
						CxUtils.ParseInt( layout[prefix+".FloatLocationY"], toolBar.FloatLocation.Y )
					);
				toolBar.FloatSize = new Size
					(
						CxUtils.ParseInt( layout[prefix+".FloatSizeWidth"], toolBar.FloatSize.Width ),
						CxUtils.ParseInt( layout[prefix+".FloatSizeHeight"], toolBar.FloatSize.Height )
					);
			}
			else
			{
				toolBar.DockCol = CxUtils.ParseInt( layout[prefix+".DocCol"], toolBar.DockCol );
				toolBar.DockRow = CxUtils.ParseInt( layout[prefix+".DocRow"], toolBar.DockRow );
			}
			
			toolBar.EndUpdate();
		}
		

		/// <summary>
		/// Восстановливает положение окна компонентов панели документов
		/// </summary>
		/// <param name="docWnd">панель окна</param>
		/// <param name="layout">Новое положение окна приложения</param>
		public static void RestoreDockWindowLayout( BarDockWindow docWnd, NameValueCollection layout )
		{
			string prefix = docWnd.Name;
			// Первыми обязательно надо восстановить размеры (поскольку после попытки перемещения докора ширина может измениться 
			// в зависимости от размещения докоров) - (известная ошибка DevExpress XtraBars v 5.4 SP)

			docWnd.DockedSize = new Size
				(
				CxUtils.ParseInt( layout[prefix+".DockSizeWidth"], docWnd.DockedSize.Width ),
				CxUtils.ParseInt( layout[prefix+".DockSizeHeight"], docWnd.DockedSize.Height )
				);
			
			string val = layout[prefix+".DocStyle"];
			// Same two-step re-dock as for toolbars. An absent or unknown DocStyle value matches
			// no branch and leaves the current dock style as it is.
			if ( val == BarDockStyle.Bottom.ToString() )
			{
				docWnd.DockStyle = BarDockStyle.Top;
				docWnd.DockStyle = BarDockStyle.Bottom;
			}
			else if ( val == BarDockStyle.Top.ToString() )
			{
				docWnd.DockStyle = BarDockStyle.Bottom;
				docWnd.DockStyle = BarDockStyle.Top;
			}
			else if ( val == BarDockStyle.None.ToString() )
			{
				// None is also reached through a Bottom dock first, so the switch to floating is
				// always a real change.
				docWnd.DockStyle = BarDockStyle.Bottom;
				docWnd.DockStyle = BarDockStyle.None;
			}
			else if ( val == BarDockStyle.Right.ToString() )
			{
				docWnd.DockStyle = BarDockStyle.Left;
				docWnd.DockStyle = BarDockStyle.Right;
			}
			else if ( val == BarDockStyle.Left.ToString() )
			{
				docWnd.DockStyle = BarDockStyle.Right;
				docWnd.DockStyle = BarDockStyle.Left;
			}
				
			docWnd.DockCol = CxUtils.ParseInt( layout[prefix+".DocCol"], docWnd.DockCol );
			docWnd.DockRow = CxUtils.ParseInt( layout[prefix+".DocRow"], docWnd.DockRow );
			docWnd.FloatLocation = new Point
				(
				CxUtils.ParseInt( layout[prefix+".FloatLocationX"], docWnd.FloatLocation.X ),
				CxUtils.ParseInt( layout[prefix+".FloatLocationY"], docWnd.FloatLocation.Y )
				);
			docWnd.FloatSize = new Size
				(
				CxUtils.ParseInt( layout[prefix+".FloatSizeWidth"], docWnd.FloatSize.Width ),
				CxUtils.ParseInt( layout[prefix+".FloatSizeHeight"], docWnd.FloatSize.Height )
				);

			// Any value other than the exact "True" gives false.
			val = layout[prefix+".DockWindowOpen"];
			if (val == bool.TrueString) docWnd.Tag = true;
			else docWnd.Tag = false;

			// Visibility is set last, after size, dock and float position are in place.
			docWnd.DockWindowVisible = CxUtils.ParseBool( layout[prefix+".Visible"], docWnd.DockWindowVisible );
		}
		
		/// <summary>
		/// Восстановить состояние всех внутренних окон текущего docking window объекта
		/// </summary>
		/// <param name="barManager">панель инструментов</param>
		/// <param name="docWnd">основное окно</param>
		/// <param name="layout">Новое положение окна приложения</param>
		public static void RestoreInnerWindows( BarManager barManager, BarDockWindow docWnd, NameValueCollection layout )
		{
			string prefix = docWnd.Name;
			// If no count is stored, the current number of inner windows is used.
			int innerWindowsCount = CxUtils.ParseInt( layout[prefix+".InnerWindowsCount"], docWnd.InnerWindows.Count );
			string selectedInnerWindow = layout[prefix+".SelectedInnerWindow"];
			

			for ( int j = 0; j < innerWindowsCount; j++ )
			{
				string innerWindow = layout[prefix+".InnerWindow"+j];
				// Names that no longer match a dock window are skipped.
				BarDockWindow inner = barManager.DockWindows[innerWindow];
				if ( inner != null )
					docWnd.InnerWindows.Add( inner );
			}
			
			// The saved selection is applied only if a window with that name is among the inner
			// windows. Otherwise the selection stays as it is.
			for ( int j = 0; j < docWnd.InnerWindows.Count; j++ )
				if ( docWnd.InnerWindows[j].Name == selectedInnerWindow )
				{
					docWnd.SelectedInnerWindowIndex = j;
					return;
				}
		}
		
		/// <summary>
		/// Получить новый размер размера size с учетом коэффициентов масштабирования w и h
		/// </summary>
		/// <param name="size">исходный размер</param>
		/// <param name="w">коэффициент масштабирования по ширине</param>
		/// <param name="h">коэффициент масштабирования по высоте</param>
		/// <returns>новый размер</returns>
		public static Size GetScaledSize( Size size, double w, double h )
		{
			// Both sides are scaled and truncated, with a minimum of 5 px. Example: 200x100 at 0.5
			// and 0.5 gives 100x50; at 0.01 it gives 5x5.
			int newHeight = (int)(size.Height * h);
			int newWidth = (int)(size.Width * w);
			newHeight = newHeight < 5 ? 5 : newHeight;
			newWidth = newWidth < 5 ? 5 : newWidth;
			return new Size( newWidth, newHeight );
		}

		/// <summary>
		/// Масштабировать window.DockedSize и window.FloatSize
		/// </summary>
		/// <param name="wnd">объект окна</param>
		/// <param name="w">коэффициент масштабирования по ширине</param>
		/// <param name="h">коэффициент масштабирования по высоте</param>
		public static void ScaleDockWindow( BarDockWindow wnd, double w, double h )
		{
			wnd.DockedSize = GetScaledSize( wnd.DockedSize, w, h );
			wnd.FloatSize = GetScaledSize( wnd.FloatSize, w, h );
		}

		/// <summary>
		/// Сохраняет значение выбранного компонента
		/// </summary>
		/// <param name="ed">спин компонент</param>
		/// <param name="layout">Новое положение окна приложения</param>
		public static void SaveSpinEditValue( SpinEdit ed, NameValueCollection layout )
		{
			// Stored as EditValue.ToString() and read back with Convert.ToDecimal, so saving and
			// restoring must use the same culture.
			layout[ed.Name+".EditValue"] = ed.EditValue.ToString();
		}

		/// <summary>
		/// Сохраняет состояние выбранного компонента
		/// </summary>
		/// <param name="cb">чекбокс компонент</param>
		/// <param name="layout">Новое положение окна приложения</param>
		public static void SaveCheckBoxState( CheckBox cb, NameValueCollection layout )
		{
			layout[cb.Name+".Checked"] = cb.Checked.ToString();
		}

		/// <summary>
		/// Восстанавливает состояние выбранного компонента
		/// </summary>
		/// <param name="cb">чекбокс компонент</param>
		/// <param name="layout">Новое положение окна приложения</param>
		public static void RestoreCheckBoxState( CheckBox cb, NameValueCollection layout )
		{
			cb.Checked = CxUtils.ParseBool( layout[cb.Name+".Checked"], cb.Checked );
		}

		/// <summary>
		/// Сохранить координаты и размер элемента управления
		/// </summary>
		/// <param name="control">сохраняемый элемент управления</param>
		/// <param name="layout">результирующий список элементов управления</param>
		public static void SaveControlGeometry( Control control, NameValueCollection layout )
		{
			layout[control.Name+".Left"]   = control.Left.ToString();
			layout[control.Name+".Top"]    = control.Top.ToString();
			layout[control.Name+".Width"]  = control.Width.ToString();
			layout[control.Name+".Height"] = control.Height.ToString();
		}

		/// <summary>
		/// Восстановить координаты и размер элемента управления
		/// </summary>
		/// <param name="control">исходный элемент управления</param>
		/// <param name="layout">коллекция сохраненных положений элементов управления</param>
		public static void RestoreControlGeometry( Control control, NameValueCollection layout )
		{
			control.Location = new Point
				(
				CxUtils.ParseInt( layout[control.Name+".Left"], control.Left ),
				CxUtils.ParseInt( layout[control.Name+".Top"], control.Top )
				);
			control.Size = new Size
				(
				CxUtils.ParseInt( layout[control.Name+".Width"], control.Width ),
				CxUtils.ParseInt( layout[control.Name+".Height"], control.Height )
				);
		}

		/// <summary>
		/// Сохранить признак видимости элемента управления
		/// </summary>
		/// <param name="control">сохраняемый элемент управления</param>
		/// <param name="layout">результирующий список элементов управления</param>
		public static void SaveControlVisibility( Control control, NameValueCollection layout )
		{
			layout[control.Name+".Visible"] = control.Visible.ToString();
		}

		/// <summary>
		/// Восстановить признак видимости элемента управления
		/// </summary>
		/// <param name="control">исходный элемент управления</param>
		/// <param name="layout">коллекция сохраненных положений элементов управления</param>
		public static void RestoreControlVisibility( Control control, NameValueCollection layout )
		{
			control.Visible = CxUtils.ParseBool( layout[control.Name+".Visible"], control.Visible );
		}
		
		/// <summary>
		/// Получить признак видимости дополнительного окна
		/// </summary>
		/// <param name="wnd">окно</param>
		/// <returns>состояние окна - показанное или спрятанное</returns>
		public static bool IsDockWindowVisible( BarDockWindow wnd )
		{
			// The window must be both visible as a control and marked visible as a dock window.
			return wnd != null && wnd.Visible && wnd.DockWindowVisible;
		}
		
		/// <summary>
		/// Получить набор стилей табличных данных WinGuiConsole
		/// </summary>
		/// <param name="styleType">стандартный стиль</param>
		/// <returns>набор стилей</returns>
		public static ViewStyles GetWinGuiConsoleGridStyle( NxStdGridStyle styleType )
		{
			ViewStyles result = new ViewStyles();
			string styleName = null;
			ViewStyle style = null;

			styleName = "ColumnFilterButton";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.Control );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.ControlText );
			style.HAlignment = HorzAlignment.Default;
			style.Options = (StyleOptions)1023;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );

			styleName = "ColumnFilterButtonPressed";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.ControlText );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.Blue;
			style.HAlignment = HorzAlignment.Default;
			style.Options = (StyleOptions)1023;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );

			styleName = "DetailTip";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.Info );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.InfoText );
			style.HAlignment = HorzAlignment.Default;
			style.Options = (StyleOptions)1023;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );

			styleName = "Empty";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.Window );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.Window );
			style.HAlignment = HorzAlignment.Default;
			style.Options = (StyleOptions)1023;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );

			styleName = "EvenRow";
			style = new ViewStyle( styleName );
			style.BackColor = Color.LightCyan;
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.WindowText );
			style.HAlignment = HorzAlignment.Default;
			style.Options = (StyleOptions)0;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );

			styleName = "FilterButton";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.Control );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.ControlText );
			style.HAlignment = HorzAlignment.Default;
			style.Options = (StyleOptions)1023;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );

			styleName = "FilterButtonPressed";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.ControlText );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.Window );
			style.HAlignment = HorzAlignment.Default;
			style.Options = (StyleOptions)1023;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );

			styleName = "FilterPanel";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.ControlDark );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.ControlLightLight );
			style.HAlignment = HorzAlignment.Near;
			style.Options = (StyleOptions)1023;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );

			styleName = "FocusedCell";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.Window );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.WindowText );
			style.HAlignment = HorzAlignment.Default;
			style.Options = (StyleOptions)187;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );

			styleName = "FocusedRow";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.Highlight );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.HighlightText );
			style.HAlignment = HorzAlignment.Default;
			style.Options = (StyleOptions)187;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );

			styleName = "FocusedGroup";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.Highlight );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.HighlightText );
			style.HAlignment = HorzAlignment.Near;
			style.Options = (StyleOptions)1;
			style.ParentStyleName = "FocusedRow";
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );
			
			styleName = "FooterPanel";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.Control );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.ControlText );
			style.HAlignment = HorzAlignment.Far;
			style.Options = (StyleOptions)1023;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );

			styleName = "GroupButton";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.Control );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.ControlText );
			style.HAlignment = HorzAlignment.Default;
			style.Options = (StyleOptions)1023;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );
			
			styleName = "GroupFooter";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.Control );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.ControlText );
			style.HAlignment = HorzAlignment.Far;
			style.Options = (StyleOptions)1023;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );
			
			styleName = "GroupPanel";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.ControlDark );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.ControlText );
			style.HAlignment = HorzAlignment.Near;
			style.Options = (StyleOptions)1023;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );
			
			styleName = "GroupRow";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.ControlLight );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.WindowText );
			style.HAlignment = HorzAlignment.Near;
			style.Options = (StyleOptions)1023;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );
			
			styleName = "HeaderPanel";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.Control );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.ControlText );
			style.HAlignment = HorzAlignment.Near;
			style.Options = (StyleOptions)1023;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );
			
			styleName = "HideSelectionRow";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.Info );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.WindowText );
			style.HAlignment = HorzAlignment.Default;
			style.Options = (StyleOptions)187;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );
			
			styleName = "HorzLine";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.ControlLight );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.ControlLight );
			style.HAlignment = HorzAlignment.Default;
			style.Options = (StyleOptions)1023;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );
			
			styleName = "OddRow";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.Window );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.WindowText );
			style.HAlignment = HorzAlignment.Default;
			style.Options = (StyleOptions)0;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );
			
			styleName = "PressedColumn";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.ControlDark );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.ControlLightLight );
			style.HAlignment = HorzAlignment.Near;
			style.Options = (StyleOptions)35;
			style.ParentStyleName = "HeaderPanel";
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );

			styleName = "Preview";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.Window );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.Blue;
			style.HAlignment = HorzAlignment.Near;
			style.Options = (StyleOptions)1023;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = true;
			result.Add( styleName, style );
			
			styleName = "Row";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.Window );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.WindowText );
			style.HAlignment = HorzAlignment.Default;
			style.Options = (StyleOptions)1;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );
			
			styleName = "SelectedRow";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.Highlight );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.HighlightText );
			style.HAlignment = HorzAlignment.Default;
			style.Options = (StyleOptions)187;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );

			styleName = "VertLine";
			style = new ViewStyle( styleName );
			style.BackColor = Color.FromKnownColor( KnownColor.ControlLight );
			style.DrawEndEllipsis = true;
			style.DrawFocusRect = false;
			style.ForeColor = Color.FromKnownColor( KnownColor.ControlLight );
			style.HAlignment = HorzAlignment.Near;
			style.Options = (StyleOptions)1023;
			style.VAlignment = VertAlignment.Center;
			style.WordWrap = false;
			result.Add( styleName, style );
			
			return result;
		}
		
		/// <summary>
		/// Получить стиль, который соответствует указанному стандартному стилю
		/// </summary>
		/// <param name="styleType">стандартный стиль</param>
		/// <returns>стиль</returns>
		public static ViewStyles GetStdGridStyle( NxStdGridStyle styleType  )
		{
			ViewStyles result = null;
			switch ( styleType )
			{
				// Styles that are not handled give null, and ApplyGridStyle does nothing with
				// null.
				case NxStdGridStyle.WinGuiConsole: result = GetWinGuiConsoleGridStyle( styleType ); break;
			}
			return result;
		}

		/// <summary>
		/// Применить стиль к компоненту табличных данных
		/// </summary>
		/// <param name="grid">компонент табличных данных</param>
		/// <param name="style">стиль</param>
		public static void ApplyGridStyle( GridControl grid, ViewStyles style )
		{
			if ( grid != null && style != null )
			{
				// Every incoming style name is removed before any is added back. This way no old
				// entry of the same name survives next to the new one.
				foreach ( string styleName in style.Keys )
					grid.Styles.Remove( styleName );
				foreach ( string styleName in style.Keys )
					grid.Styles.AddReplace( styleName, style[styleName] );
				if ( grid.Views.Count > 0 && grid.Views[0] is GridView )
				{
					GridView view = (GridView)grid.Views[0];
					// When the view draws a focus frame, FocusedCell is made a copy of FocusedRow.
					// The focused cell then looks like the rest of the focused row instead of
					// using its own style.
					if ( (view.BehaviorOptions & DevExpress.XtraGrid.Views.Grid.BehaviorOptions.NoFocusFrame) == 0 )
						CopyGridStyle( grid, "FocusedRow", "FocusedCell" );
				}
			}
		}
		
		/// <summary>
		/// Выполнить настройку компонента ввода в соответствии с заданным признаком
		/// </summary>
		/// <param name="edit">компонент</param>
		/// <param name="value">если true, то невозможно редактирование в текстовом блоке с помощью клавиатуры и мыши, при false разрешено редактирование
		/// </param>
		public static void SetMemoEditReadOnly( MemoEdit edit, bool value )
		{
			if ( edit != null )
			{
				// AcceptsReturn is off while read-only, so Enter goes to the form instead of the
				// memo.
				edit.Properties.ReadOnly = value;
				edit.Properties.AcceptsReturn = ! value;
			}
		}

		/// <summary>
		/// Получить список всех BarManager в компоненте-владельце
		/// </summary>
		/// <param name="owner">компонент-владелец</param>
		/// <returns>список панелей инструментов</returns>
		public static IList GetBarManagerList( Object owner )
		{
			// Only fields declared as BarManager exactly are found, public or not. Each manager is
			// listed once, even if several fields point to it.
			FieldInfo[] fields = owner.GetType().GetFields( BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance );
			ArrayList bm = new ArrayList();
			foreach ( FieldInfo fi in fields )
			{
				if ( fi.FieldType == typeof(BarManager) )
				{
					BarManager m = (BarManager)fi.GetValue( owner );
					if ( m != null && bm.IndexOf(m) < 0 )
						bm.Add( m );
				}
			}
			return bm;
		}

		/// <summary>
		/// Показать окно ввода значения с возможностью отмены операции
		/// </summary>
		/// <param name="Caption">заголовок окна</param>
		/// <param name="Description">название вводимого параметра</param>
		/// <param name="Val">введенное значение</param>
		/// <returns>если true, то операция выполнена успешно (нажата кнопка OK), при false операция отменена пользователем</returns>
		public static bool InputBox( string Caption, string Description, ref string Val )
		{
			return InputBox( Caption, Description, ref Val, false );
		}

		/// <summary>
		/// Показать окно ввода значения с возможностью отмены операции
		/// </summary>
		/// <param name="Caption">заголовок окна</param>
		/// <param name="Description">название вводимого параметра</param>
		/// <param name="Val">введенное значение</param>
		/// <param name="NEmpty">признак обязательного ввода значения</param>
		/// <returns>если true, то операция выполнена успешно (нажата кнопка OK), при false операция отменена пользователем</returns>
		public static bool InputBox( string Caption, string Description, ref string Val, bool NEmpty )
		{
			return InputBox( Caption, Description, ref Val, NEmpty, 0, true );
		}

		/// <summary>
		/// Показать окно ввода значения с возможностью отмены операции
		/// </summary>
		/// <param name="Caption">заголовок окна</param>
		/// <param name="Description">название вводимого параметра</param>
		/// <param name="Val">введенное значение</param>
		/// <param name="NEmpty">признак обязательного ввода значения</param>
		/// <param name="maxLength">максимально возможное количество символов</param>
		/// <param name="showCancelButton">если true, то выводить кнопку CANCEL</param>
		/// <returns>если true, то операция выполнена успешно (нажата кнопка OK), при false операция отменена пользователем</returns>
		public static bool InputBox( string Caption, string Description, ref string Val, bool NEmpty, int maxLength, bool showCancelButton )
		{
			InputBx inputBx = new InputBx( Caption, Description, Val, maxLength, showCancelButton );
			while (true)
			{
				DialogResult dr = inputBx.ShowDialog();
				if ( dr != DialogResult.OK ) 
					return false;
				// When a value is required, an empty entry shows an error and the dialog opens
				// again. Cancel always returns false, and Val is left unchanged.
				if ( ! CxUtils.IsEmpty(inputBx.Value) || ! NEmpty )
					break;
				MessageBox.Show( "Name should be not empty", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
			Val = inputBx.Value;
			return true;
		}

		/// <summary>
		/// Эмулировать нажатие и отпускание левой кнопки мыши в окне
		/// </summary>
		/// <param name="handle">окно</param>
		public static void EmulateMouseClick( IntPtr handle )
		{
			CxImports.SendMessage( handle, WM_LBUTTONDOWN, 0u, uint.MaxValue );
			CxImports.SendMessage( handle, WM_LBUTTONUP, 0u, uint.MaxValue );
		}

		/// <summary>
		/// Включить или выключить перерисовку элемента управления
		/// </summary>
		/// <param name="control">элемент управления</param>
		/// <param name="redraw">признак перерисовки</param>
		public static void SetControlRedraw( Control control, bool redraw )
		{
			// Disposed or null controls are skipped, so their handles are never asked for.
			if ( control != null && ! control.IsDisposed )
			{
				// The control's own handle is used. Child controls are invalidated as well when
				// painting resumes.
				SetWindowRedraw( control.Handle, redraw );
				if ( redraw )
					control.Invalidate( true );
			}
		}

		/// <summary>
		/// Включить или выключить перерисовку окна
		/// </summary>
		/// <param name="hwnd">окно</param>
		/// <param name="redraw">признак перерисовки</param>
		public static void SetWindowRedraw( IntPtr hwnd, bool redraw )
		{
			// WM_SETREDRAW with wParam 0 stops painting and with 1 starts it again. When painting
			// resumes, the whole window is invalidated with erase, so it is repainted.
			CxImports.SendMessage( hwnd, WM_SETREDRAW, new IntPtr( redraw ? 1 : 0 ), IntPtr.Zero );
			if ( redraw )
				CxImports.InvalidateRect( hwnd, 0, 1 );
		}

		/// <summary>
		/// Запросить у пользователя разрешение на перезапись файла, доступного только для чтения
		/// </summary>
		/// <param name="fileName">имя файла</param>
		/// <returns>true, если пользователь разрешил перезапись</returns>
		public static bool PromptOverwriteReadonlyFile( string fileName )
		{
			return MessageBox.Show( Form.ActiveForm, "The file \"" + fileName + "\" is readonly.\r\nDo you want to overwrite it?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning ) == DialogResult.Yes;
		}

		/// <summary>
		/// Найти и сделать текущей строку с заданным значением колонки
		/// </summary>
		/// <param name="gridView">компонент представления табличных данных</param>
		/// <param name="columnName">имя колонки</param>
		/// <param name="columnValue">значение колонки</param>
		/// <returns>true, если строка найдена</returns>
		public static bool LocateGridRow( GridView gridView, string columnName, object columnValue )
		{
			return LocateGridRow( gridView, new string[] { columnName }, new object[] { columnValue } );
		}

		/// <summary>
		/// Найти и сделать текущей строку с заданными значениями колонок
		/// </summary>
		/// <param name="gridView">компонент представления табличных данных</param>
		/// <param name="columnNames">имена колонок</param>
		/// <param name="columnValues">значения колонок</param>
		/// <returns>true, если строка найдена</returns>
		public static bool LocateGridRow( GridView gridView, string[] columnNames, object[] columnValues )
		{
			// Rows are scanned in visible order, and the first match gets focus. GetDataRow is
			// expected to return a row for every visible handle.
			for ( int i = 0; i < gridView.RowCount; i++ )
			{
				int rowHandle = gridView.GetVisibleRowHandle( i );
				DataRow row = gridView.GetDataRow( rowHandle );
				bool found = true;
				for ( int j = 0; j < columnNames.Length; j++ )
				{
					object value = row[columnNames[j]];
					// Null matches only null. When both values are null, the column counts as
					// equal.
					if ( value != null || columnValues[j] != null )
					{
						if ( value == null || ! value.Equals(columnValues[j]) )
						{
							found = false;
							break;
						}
					}
				}
				if ( found )
				{
					gridView.FocusedRowHandle = rowHandle;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Класс окна сообщения
		/// </summary>
		public class MessageBx : Form
		{
			/// <summary>
			/// Метка сообщения
			/// </summary>
			private Label lab;

			/// <summary>
			/// Конструктор
			/// </summary>
			/// <param name="message">сообщение</param>
			public MessageBx( string message )
			{
				FormBorderStyle = FormBorderStyle.FixedDialog;
				StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
				MinimizeBox = false;
				MaximizeBox = false;
				ControlBox = false;
				ShowInTaskbar = false;
				CausesValidation = false;
				TopMost = true;
				Icon = null;
				Size = new Size( 400, 40 );

				lab = new Label();
				lab.Location = new Point( 10, 10 );
				lab.Size = new Size( Size.Width - 25, lab.Height );
				// The label height comes from the measured message wrapped to the label width.
				int length = CxWinUtils.GetTextHeight( lab, message );
				if ( length > 0 )
					lab.Size = new Size( lab.Width, length );
				lab.Text = message;
				Controls.Add( lab );
			}
		}

		/// <summary>
		/// Окно сообщения с вводом значения для обработки
		/// </summary>
		private class InputBx: Form
		{
			/// <summary>
			/// кнопка OK
			/// </summary>
			private System.Windows.Forms.Button button1;
			/// <summary>
			/// кнопка отмены
			/// </summary>
			private System.Windows.Forms.Button button2;
			/// <summary>
			/// метка 
			/// </summary>
			private Label lab;
			/// <summary>
			/// поле ввода
			/// </summary>
			private TextBox edit;

			/// <summary>
			/// Введенное значение
			/// </summary>
			public string Value
			{
				// The value is trimmed, so text made only of spaces counts as empty.
				get{ return CxUtils.Nvl(edit.Text).Trim(); }
			}

			/// <summary>
			/// конструктор
			/// </summary>
			/// <param name="Caption">название</param>
			/// <param name="Description">описание</param>
			/// <param name="Val">значение</param>
			/// <param name="maxLength">максимальная длина</param>
			/// <param name="showCancelButton">показать кнопку отмены</param>
			public InputBx( string Caption, string Description, string Val, int maxLength, bool showCancelButton )
			{
				int y = 20;
				Size = new Size( 400, 300 );
				this.Text = Caption;
				FormBorderStyle = FormBorderStyle.FixedDialog;
				StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
				MinimizeBox = false;
				MaximizeBox = false;
				ShowInTaskbar = false;
				CausesValidation = true;

				lab = new Label();
				lab.Location = new Point( 10, y );
				lab.Size = new Size( Size.Width - 25, lab.Height );
				// The label height comes from the measured text wrapped to the label width. A zero
				// result keeps the default height.
				int linesCount = CxWinUtils.GetTextHeight( lab, Description );
				if ( linesCount > 0 )
					lab.Size = new Size( lab.Width, linesCount );
				lab.Text = Description;
				Controls.Add( lab );

				y += lab.Size.Height + 10;
				edit = new TextBox();
				edit.Location = new Point( 10, y ); edit.Size = new Size( Size.Width - 25, edit.Size.Height );
				if ( maxLength > 0 ) edit.MaxLength = maxLength;
				edit.Text = Val;
				Controls.Add( edit );

				y += edit.Size.Height + 10;
				button1 = new System.Windows.Forms.Button(); button1.Text = "OK";
				// With a Cancel button, OK is moved one button width left so that both fit.
				// Without it, OK is aligned to the right edge.
				button1.Location = showCancelButton
					? new Point( Size.Width - 2 * button1.Width - 25, y )
					: new Point( Size.Width - button1.Width - 15, y );
				button1.DialogResult = DialogResult.OK;
				AcceptButton = button1;
				Controls.Add( button1 );

				if ( showCancelButton )
				{
					button2 = new System.Windows.Forms.Button(); button2.Text = "Cancel";
					button2.Location = new Point( button1.Location.X + button1.Size.Width + 10, button1.Location.Y );
					button2.DialogResult = DialogResult.Cancel;
					CancelButton = button2;
					Controls.Add( button2 );
				}
				else
					ControlBox = false;

				// The form height is set from the laid-out controls plus room for the border.
				y += button1.Size.Height + 35;
				Size = new Size( Size.Width, y );

				edit.Focus();
			}

			/// <summary>
			/// конструктор
			/// </summary>
			/// <param name="Caption">название</param>
			/// <param name="Description">описание</param>
			/// <param name="Val">значение</param>
			public InputBx( string Caption, string Description, string Val ): this( Caption, Description, Val, 0, true )
			{}
		}
		
		public static void CopyFocusedGridCell( GridControl gd )
		{
			if ( gd != null && gd.Views.Count > 0 && gd.Views[0] is GridView )
			{
				GridView view = (GridView)gd.Views[0];
				int rowHandle = view.FocusedRowHandle;
				GridColumn col = view.FocusedColumn;
				// Nothing is copied when there is no focused row or column. An empty display text
				// is not put on the clipboard.
				if ( rowHandle != InvalidRowHandle && col != null )
				{
					string data = "";
					try
					{
						data = view.GetRowCellDisplayText( rowHandle, col );
					}
					catch
					{
						data = "";
					}
					if ( CxUtils.NotEmpty(data) ) Clipboard.SetDataObject( data );
				}
			}
		}
		
		public static DataRow GetFocusedRow( GridControl gd )
		{
			DataRow row = null;
			if ( gd != null && gd.Views.Count > 0 && gd.Views[0] is GridView )
			{
				GridView view = (GridView)gd.Views[0];
				int rowHandle = view.FocusedRowHandle;
				// A failed lookup gives null instead of throwing.
				if ( rowHandle != InvalidRowHandle )
				{
					try
					{
						row = view.GetDataRow( rowHandle );
					}
					catch
					{
						row = null;
					}
				}
			}
			return row;
		}

		/// <summary>
		/// Получить объект редактирования в текущем состоянии из заданного компонента grid
		/// </summary>
		/// <param name="gd">компонент, из которого должна быть получена величина</param>
		/// <returns>объект редактирования c DevExpress</returns>
		public static BaseEdit GetActiveEditor( GridControl gd )
		{
			if ( gd != null && gd.Views.Count > 0 && gd.Views[0] is GridView )
			{
				GridView view = (GridView)gd.Views[0];
				return view.ActiveEditor;
			}
			return null;
		}

		/// <summary>
		/// Получить текстовый объект редактирования в текущем состоянии из заданного компонента grid
		/// </summary>
		/// <param name="gd">компонент, из которого должна быть получена величина</param>
		/// <returns>текстовый объект редактирования c DevExpress</returns>
		public static TextEdit GetActiveTextEditor( GridControl gd )
		{
			DevExpress.XtraEditors.BaseEdit activeEditor = GetActiveEditor( gd );
			if ( activeEditor != null && activeEditor is TextEdit )
			{
				TextEdit edit = (TextEdit)activeEditor;
				// Returned only when the editor is a plain text editor that can be edited and is
				// enabled. Otherwise null.
				if ( edit.Properties.TextEditStyle == TextEditStyles.Standard 
					 && ! edit.Properties.ReadOnly
					 && edit.Properties.Enabled
				   )
					return edit;
			}
			return null;
		}
		
		public static void SaveGridLayout( GridView gridView, NameValueCollection layout )
		{
			if ( gridView.Columns.Count == 0 )
				return;
			XmlDocument doc = CxXmlUtils.CreateDocument( "grid" );
			bool autoWidth = (gridView.ViewOptions & ViewOptionsFlags.ColumnAutoWidth) == ViewOptionsFlags.ColumnAutoWidth;
			doc.DocumentElement.SetAttribute( "autoWidth", autoWidth ? "1" : "0" );
			// Columns are placed into slots by VisibleIndex. Hidden columns (VisibleIndex -1) are
			// left out, and the "index" attribute written below is renumbered from 0 without gaps.
			// Example: visible indexes 0, 2 and 3 are stored as 0, 1 and 2.
			GridColumn[] columns = new GridColumn[gridView.Columns.Count];
			foreach ( GridColumn column in gridView.Columns )
			{
				int displayIndex = column.VisibleIndex;
				if ( displayIndex >= 0 && displayIndex < gridView.Columns.Count )
					columns[displayIndex] = column;
			}
			XmlElement colsElem = CxXmlUtils.CreateElement( doc.DocumentElement, "columns" );
			int index = 0;
			foreach ( GridColumn column in columns )
			{
				if ( column != null )
				{
					XmlElement colElem = CxXmlUtils.CreateElement( colsElem, "column" );
					CxXmlUtils.AddAttributes( colElem,
						"name"     , column.FieldName,
						"width"    , "" + column.VisibleWidth,
						"index"    , "" + index,
						"sortOrder", "" + (int)column.SortOrder,
						"sortIndex", "" + column.SortIndex
						);
					index++;
				}
			}
			string docString = CxXmlUtils.DocToString( doc );
			// NameValueCollection.Add appends to an existing key instead of replacing it. A second
			// save under the same view name joins both documents with a comma.
			layout.Add( "GridLayout_"+gridView.Name, docString );
		}

		public static bool RestoreGridLayout( GridView gridView, NameValueCollection layout )
		{
			string docString = CxUtils.Nvl( layout["GridLayout_"+gridView.Name] );
			if ( CxUtils.IsEmpty(CxUtils.TrimSpace(docString)) )
				return false;
			XmlDocument doc;
			try
			{
				doc = CxXmlUtils.StringToDoc( docString );
			}
			catch
			{
				return false;
			}
			XmlNodeList cols = doc.DocumentElement.SelectNodes( "columns/column" );
			ArrayList columnsFieldNames = new ArrayList();
			foreach ( XmlElement colElem in cols )
			{
				string fieldName = colElem.GetAttribute("name");
				columnsFieldNames.Add( fieldName );
			}
			ArrayList displayedColumnsFields = new ArrayList();
			foreach ( GridColumn column in gridView.Columns )
			{
				if ( column.VisibleIndex >= 0 )
				{
					string fieldName = column.FieldName;
					displayedColumnsFields.Add( fieldName );
				}
			}
			// The saved layout is applied only when it names exactly the same set of fields as the
			// columns visible now. Order does not matter, because both lists are sorted before
			// they are compared. Otherwise the method returns false and nothing is changed.
			if ( columnsFieldNames.Count != displayedColumnsFields.Count )
				return false;
			columnsFieldNames.Sort();
			displayedColumnsFields.Sort();
			for ( int i = 0; i < columnsFieldNames.Count; i++ )
				if ( (string)columnsFieldNames[i] != (string)displayedColumnsFields[i] )
					return false;
			// Every column is hidden first. Only the columns listed in the saved document become
			// visible again, each at its saved index.
			foreach ( GridColumn column in gridView.Columns )
				column.VisibleIndex = -1;
			foreach ( XmlElement colElem in cols )
			{
				try
				{
					string fieldName = colElem.GetAttribute("name");
					int width        = Convert.ToInt32( colElem.GetAttribute("width") );
					int index        = Convert.ToInt32( colElem.GetAttribute("index") );
					int sortOrder    = Convert.ToInt32( colElem.GetAttribute("sortOrder") );
					int sortIndex    = Convert.ToInt32( colElem.GetAttribute("sortIndex") );

					GridColumn column = gridView.Columns.ColumnByFieldName( fieldName );
					column.Width = width;
					column.VisibleIndex = index;
					column.SortOrder = (ColumnSortOrder)sortOrder;
					column.SortIndex = sortIndex;
				}
				catch {}
			}

			// A missing autoWidth attribute counts as "0", so auto width is switched off.
			if ( doc.DocumentElement.GetAttribute("autoWidth") == "1" )
				gridView.ViewOptions = gridView.ViewOptions | ViewOptionsFlags.ColumnAutoWidth;
			else
				gridView.ViewOptions = gridView.ViewOptions & ~ViewOptionsFlags.ColumnAutoWidth;

			return true;
		}

		public static void CopyFocusedGridRow( GridControl grid )
		{
			if ( grid.Views[0] is GridView )
			{
				GridView gridView = (GridView)grid.Views[0];
				string data = ComposeGridRowAstabDelimited( gridView, gridView.FocusedRowHandle );
				// The second argument true keeps the data on the clipboard after the application
				// exits.
				Clipboard.SetDataObject( data, true );
			}
		}

		public static void CopyGridContents( GridControl grid )
		{
			if ( grid.Views[0] is GridView )
			{
				GridView gridView = (GridView)grid.Views[0];
				StringBuilder s = new StringBuilder();
				for ( int i = 0; i < gridView.RowCount; i++ )
				{
					// One line per visible row, in display order, each ending with "\n".
					string rowData = ComposeGridRowAstabDelimited( gridView, gridView.GetVisibleRowHandle(i) );
					s.Append( rowData + "\n" );
				}
				Clipboard.SetDataObject( s.ToString(), true );
			}
		}

		public static string ComposeGridRowAstabDelimited( GridView gridView, int rowHandle )
		{
			ArrayList rowList = new ArrayList();
			for ( int i = 0; i < gridView.VisibleColumnCount; i++ )
			{
				GridColumn column = gridView.GetVisibleColumn(i);
				string value = gridView.GetRowCellDisplayText( rowHandle, column );
				rowList.Add( value );
			}
			// The display texts of the visible columns, in display order, joined with tabs.
			string rowData = CxUtils.ComposeWithSeparator( rowList, "\t" );
			return rowData;
		}

		public static int GetSpinEditValue( SpinEdit edit, int defaultValue )
		{
			try
			{
				int result = Convert.ToInt32( edit.Text );
				// The parsed text is limited to the editor's Min and Max. Example: Min 1, Max 10,
				// text "25" gives 10. Empty or non-numeric text, or a number out of Int32 range,
				// gives defaultValue.
				return Math.Min( Math.Max(result, Convert.ToInt32(edit.Properties.MinValue)), Convert.ToInt32(edit.Properties.MaxValue) );
			}
			catch ( System.ArgumentException )
			{
				return defaultValue;
			}
			catch ( System.FormatException )
			{
				return defaultValue;
			}
			catch ( System.OverflowException )
			{
				return defaultValue;
			}
		}
		
		public static GridView FindGridView( GridControl gd )
		{
			if ( gd != null && gd.Views.Count > 0 && gd.Views[0] is GridView )
			{
				return (GridView)gd.Views[0];
			}
			return null;
		}
		
		public static int GetGridViewRowCount( GridControl gd )
		{
			GridView view = FindGridView( gd );
			if ( view == null )
				return 0;
			return view.RowCount;
		}
		
		public static void BarManagerBeginUpdate( BarManager bm )
		{
			if ( bm != null )
			{
				foreach ( Bar bar in bm.Bars )
					bar.BeginUpdate();
			}
		}

		public static void BarManagerEndUpdate( BarManager bm )
		{
			if ( bm != null )
			{
				foreach ( Bar bar in bm.Bars )
					bar.EndUpdate();
			}
		}
		
		public static System.Windows.Forms.Timer GetTimer( SpinEdit spinEdit )
		{
			return (System.Windows.Forms.Timer)CxUtils.GetFieldValue( spinEdit, "timer" );
		}

		/// <summary>
		/// Начать обновление дерева (с учетом вложенных вызовов)
		/// </summary>
		/// <param name="tv">дерево</param>
		public static void BeginTreeViewUpdate( TreeView tv )
		{
			if ( tv != null )
			{
				// Nested calls are counted per tree. BeginUpdate is called only on the outermost
				// call, and EndUpdate only when the count comes back to zero. Example: Begin,
				// Begin, End, End gives one BeginUpdate and one EndUpdate.
				int count = (int)CxUtils.Nvl( m_TreeViewUpdate[tv], (object)0 );
				if ( count == 0 )
					tv.BeginUpdate();
				count++;
				m_TreeViewUpdate[tv] = count;
			}
		}

		/// <summary>
		/// Завершить обновление дерева (с учетом вложенных вызовов)
		/// </summary>
		/// <param name="tv">дерево</param>
		public static void EndTreeViewUpdate( TreeView tv )
		{
			if ( tv != null )
			{
				int count = (int)CxUtils.Nvl( m_TreeViewUpdate[tv], (object)0 );
				// Calls to this method must be paired with BeginTreeViewUpdate, so that the count
				// reaches zero exactly at the outermost end.
				count--;
				if ( count == 0 )
					tv.EndUpdate();
				m_TreeViewUpdate[tv] = count;
			}
		}

		/// <summary>
		/// Получить текст XML документа
		/// </summary>
		/// <param name="doc">XML документ</param>
		/// <returns>текст документа</returns>
		public static string GetXmlDocumentString( XmlDocument doc )
		{
			// The text comes from the document saved into a StringWriter, so the declared encoding
			// is that of the writer.
			StringWriter writer = new StringWriter();
			doc.Save( writer );
			return writer.GetStringBuilder().ToString();
		}

		/// <summary>
		/// Выбрать первый элемент выпадающего списка Lookup, если значение не задано
		/// </summary>
		/// <param name="edit">выпадающий список Lookup</param>
		public static void SelectFirstLookupItem( LookUpEdit edit )
		{
			// The first row's key is taken only when the value is empty, the source is a
			// DataTable, and the key field exists in it.
			if ( CxUtils.IsEmpty( (object)edit.EditValue )
				&& edit.Properties.LookUpData.DataSource != null
				&& edit.Properties.LookUpData.DataSource is DataTable
				&& CxUtils.NotEmpty( edit.Properties.LookUpData.KeyField ) )
			{
				DataTable table = (DataTable)edit.Properties.LookUpData.DataSource;
				string keyField = edit.Properties.LookUpData.KeyField;
				if ( table.Rows.Count > 0 && table.Columns.IndexOf(keyField) >= 0 )
				{
					object value = table.Rows[0][keyField];
					if ( CxUtils.NotEmpty(value) )
						edit.EditValue = value;
				}
			}
		}

		/// <summary>
		/// Переместить элемент списка на заданную позицию
		/// </summary>
		/// <param name="view">список</param>
		/// <param name="item">элемент</param>
		/// <param name="newIndex">новая позиция</param>
		public static void MoveListViewItem( ListView view, ListViewItem item, int newIndex )
		{
			// Nothing is done for an out-of-range index or when the item is already at that
			// position.
			if ( view != null && item != null && view.Items.Count > 0 && newIndex >= 0 && newIndex < view.Items.Count && item.Index != newIndex )
			{
				// Removing and inserting an item loses its focused and selected state, so both are
				// saved here and restored after the insert.
				bool focused = item.Focused;
				bool selected = item.Selected;
				view.Items.Remove( item );
				view.Items.Insert( newIndex, item );
				item.Focused = focused;
				item.Selected = selected;
			}
		}

		/// <summary>
		/// Переместить выделенные элементы списка на delta позиций
		/// </summary>
		/// <param name="view">список</param>
		/// <param name="delta">смещение</param>
		public static void MoveSelectedItems( ListView view, int delta )
		{
			if ( view != null && delta != 0 )
			{
				ListView.SelectedListViewItemCollection items = view.SelectedItems;
				// The move is done only when both the first and the last selected item stay inside
				// the list. The whole block either moves or nothing moves.
				if ( items.Count > 0
					&& items[0].Index + delta >= 0 && items[0].Index + delta < view.Items.Count
					&& items[items.Count-1].Index + delta >= 0 && items[items.Count-1].Index + delta < view.Items.Count )
				{
					view.BeginUpdate();
					try
					{
						// When moving up, items are handled from the first selected to the last;
						// when moving down, from the last to the first. This way a moved item
						// never lands on a slot that another selected item has yet to leave.
						// Example: with items 2 and 3 selected and delta +1, item 3 goes to 4
						// first, then item 2 goes to 3.
						if ( delta < 0 )
						{
							for ( int i = 0; i < items.Count; i++ )
								MoveListViewItem( view, items[i], items[i].Index + delta );
						}
						else
						{
							for ( int i = items.Count - 1; i >= 0; i-- )
								MoveListViewItem( view, items[i], items[i].Index + delta );
						}
						// Focus is set on the first selected item after the move.
						view.SelectedItems[0].Focused = true;
					}
					finally
					{
						view.EndUpdate();
					}
				}
			}
		}

		/// <summary>
		/// Заблокировать повторную обработку щелчка по объекту
		/// </summary>
		/// <param name="o">объект</param>
		/// <returns>true, если блокировка установлена; false, если объект уже заблокирован</returns>
		public static bool LockBarItemClick( object o )
		{
			// The table is shared by all callers, so checking a key and setting it happen under
			// one lock. This way only one caller gets true for the same object until
			// UnLockBarItemClick is called.
			lock ( m_BarItemClickLockTable )
			{
				// A null object is never locked, and true is always returned for it.
				if ( o != null )
				{
					if ( m_BarItemClickLockTable[o] != null )
						return false;
					m_BarItemClickLockTable[o] = true;
				}
				return true;
			}
		}

		/// <summary>
		/// Снять блокировку обработки щелчка по объекту
		/// </summary>
		/// <param name="o">объект</param>
		public static void UnLockBarItemClick( object o )
		{
			lock ( m_BarItemClickLockTable )
			{
				if ( o != null )
					m_BarItemClickLockTable.Remove( o );
			}
		}

		/// <summary>
		///  Получить фдаг наличия в очереди сообщений превязанных к указанному окну с указанным идентификатором.
		/// </summary>
		/// <param name="handle">окно</param>
		/// <param name="message">сообщение</param>
		/// <returns>признак наличия сообщения в очереди</returns>
		public static bool GetIsMessageInQueue( IntPtr handle, int message )
		{
			CxImports.MSG m;
			// PM_NOREMOVE (0): the message queue is only inspected and stays unchanged.
			bool result = CxImports.PeekMessage( out m, handle, message, message, (uint)0 );
			return result;
		}

		/// <summary>
		/// Выполнить уникальную отправку сообщения окну в очередь (если такого сообщения в очереди еще нет).
		/// </summary>
		/// <param name="handle">приемник сообщения</param>
		/// <param name="message">сообщение</param>
		/// <param name="wparam">sender-определяемый код</param>
		/// <param name="lparam">sender-определяемый код</param>
		public static void PostUniqueMessage( IntPtr handle, int message, uint wparam, uint lparam )
		{
			CxImports.MSG m;
			// The last PeekMessage argument 0 is PM_NOREMOVE, so the check leaves any message it
			// finds in the queue. The message is posted only when no message with this id is
			// already pending for the window.
			bool mInQueue = CxImports.PeekMessage( out m, handle, message, message, 0 );
			if ( ! mInQueue )
				CxImports.PostMessage( handle, message, wparam, lparam );
		}

		/// <summary>
		/// Выполнить уникальную отправку сообщения окну в очередь.
		/// </summary>
		/// <param name="handle">приемник сообщения</param>
		/// <param name="message">сообщение</param>
		public static void PostUniqueMessage( IntPtr handle, int message )
		{
			PostUniqueMessage( handle, message, 0, 0 );
		}
		
		/// <summary>
		/// Выяснить, доступна или нет заданная контрол
		/// </summary>
		/// <param name="control">контрол</param>
		/// <returns>если true, то контрол доступен, false - в противном случае</returns>
		public static bool IsControlEnabled( Control control )
		{
			// A control counts as enabled only if it and every parent are enabled.
			for ( Control c = control; c != null; c = c.Parent ) 
				if ( ! c.Enabled )
					return false;
			return true;
		}
		
		/// <summary>
		/// Выяснить, видна или нет текущая контрол
		/// </summary>
		/// <param name="control">контрол</param>
		/// <returns>если true, то контрол видим, false - в противном случае</returns>
		public static bool IsControlVisible( Control control )
		{
			// A control counts as visible only if it and every parent are visible.
			for ( Control c = control; c != null; c = c.Parent ) 
				if ( ! c.Visible )
					return false;
			return true;
		}

		/// <summary>
		/// Получить ускоритель для заданного объекта Bar
		/// </summary>
		/// <param name="item">объект Bar</param>
		/// <returns>ускоритель</returns>
		public static char GetAccelerator( BarItem item )
		{
			return GetAccelerator( item.Caption );
		}

		/// <summary>
		/// Получить ускоритель для заданного объекта Bar
		/// </summary>
		/// <param name="barItemCaption">объект Bar.Caption</param>
		/// <returns>ускоритель</returns>
		public static char GetAccelerator( string barItemCaption )
		{
			if ( CxUtils.NotEmpty(barItemCaption) )
			{
				int idx = barItemCaption.IndexOf( '&' );
				// The character after the first '&' is the accelerator, in upper case. Example:
				// "&File" gives 'F'. If there is no '&', or it is the last character, '\0' is
				// returned.
				if ( idx >= 0 && idx + 1 < barItemCaption.Length )
					return char.ToUpper( barItemCaption[idx+1] );
			}
			return '\0';
		}


		/// <summary>
		/// Получить подкрепленное ускорителем (&amp;) название из заданного caption, сохраняя заданные ускорители usedAccelerators
		/// </summary>
		/// <param name="caption">название</param>
		/// <param name="usedAccelerators">ускорители</param>
		/// <returns>название с ускорителем</returns>
		public static string GetAcceleratedCaption( string caption, string usedAccelerators )
		{
			// Captions that already contain '&' are returned unchanged.
			if ( CxUtils.NotEmpty(caption) && caption.IndexOf( '&' ) < 0 )
			{
				if( usedAccelerators != null )
					usedAccelerators = usedAccelerators.ToUpper();
				// An '&' is put before the first character that is not yet used, comparing without
				// case. Example: caption "Save" with used "S" gives "S&ave". If every character is
				// already used, the caption is returned unchanged.
				for ( int i = 0; i < caption.Length; i++ )
				{
					char ch = char.ToUpper( caption[i] );
					// With no used accelerators, the first character is taken.
					if ( CxUtils.IsEmpty(usedAccelerators) || usedAccelerators.IndexOf(ch) < 0 )
						return caption.Insert( i, "&" );
				}
			}
			return caption;
		}
		
		public static bool ShowFolderDialog( IWin32Window owner, ref string folderName, string title )
		{
			using ( Microsoft.Samples.WinForms.Extras.FolderBrowser dlg = new Microsoft.Samples.WinForms.Extras.FolderBrowser() )
			{
				// A non-empty folder is expanded to a full path relative to the current directory.
				// An empty one is passed as it is.
				dlg.DirectoryPath = ! CxUtils.IsEmpty( folderName ) ? Path.GetFullPath( folderName ) : folderName; 
				dlg.OnlyFilesystem = true;
				dlg.OnlySubfolders = true;
				dlg.SelectComputer = false;
				dlg.SelectFiles = false;
				dlg.SelectPrinter = false;
				dlg.ShowNetworkFolders = true;
				dlg.ShowTextBox = false;
				dlg.Description = title;
				if ( dlg.ShowDialog(owner) == DialogResult.OK )
				{
					// folderName changes only when the user confirms with OK.
					folderName = dlg.DirectoryPath;
					return true;
				}
				return false;
			}
		}
		
		public static bool ShowFolderDialog( ref string folderName, string title )
		{
			return ShowFolderDialog( null, ref folderName, title );
		}
		
		public static void BrowseForFolder( TextBox edit, string title )
		{
			string newText = edit.Text;
			if ( ShowFolderDialog(ref newText, title) )
				edit.Text = newText;
		}

		public static void BrowseForFolder( ButtonEdit edit, string title )
		{
			string newText = edit.Text;
			if ( ShowFolderDialog(ref newText, title) )
				edit.Text = newText;
		}
		

		/// <summary>
		/// Получить height элемента c - в экранных координатах. 
		/// </summary>
		/// <param name="c">элемент</param>
		/// <param name="text">заголовок</param>
		/// <returns>height элемента</returns>
		public static int GetTextHeight( Control c, string text )
		{
			if ( c != null && text != null )
			{
				using ( Graphics g = c.CreateGraphics() )
				{
					StringFormat strFormat = new StringFormat();
					strFormat.FormatFlags |= 
						StringFormatFlags.FitBlackBox
						| StringFormatFlags.DisplayFormatControl
						| StringFormatFlags.NoFontFallback
						| StringFormatFlags.MeasureTrailingSpaces
						| StringFormatFlags.NoClip;
					SizeF sizef = g.MeasureString( text, c.Font, c.Width, strFormat );
					// The text is measured wrapped to the control width and rounded to whole
					// pixels. Null control or null text gives 0.
					int result = (int)Math.Round( (double)sizef.Height );
					return result;
				}
			}
			else
				return 0;
		}

		/// <summary>
		/// Получить width элемента c - в экранных координатах. 
		/// </summary>
		/// <param name="c">элемент</param>
		/// <param name="text">заголовок</param>
		/// <returns>width элемента</returns>
		public static int GetTextWidth( Control c, string text )
		{
			if ( c != null && text != null )
			{
				using ( Graphics g = c.CreateGraphics() )
				{
					StringFormat strFormat = new StringFormat();
					strFormat.FormatFlags |= 
						StringFormatFlags.FitBlackBox
						| StringFormatFlags.DisplayFormatControl
						| StringFormatFlags.NoFontFallback
						| StringFormatFlags.MeasureTrailingSpaces
						| StringFormatFlags.NoWrap
						| StringFormatFlags.NoClip;
					SizeF sizef = g.MeasureString( text, c.Font, new PointF(c.Left, c.Top), strFormat );
					// The text is measured on a single line (NoWrap) and rounded down to whole
					// pixels.
					int result = (int)Math.Floor( (double)sizef.Width );
					return result;
				}
			}
			else
				return 0;
		}
		
		/// <summary>
		/// Получить активную форму или главную
		/// </summary>
		/// <returns>результирующая форма</returns>
		public static Form GetActiveOrMainForm()
		{
			// The main form is used when no form of this application is active.
			Form form = Form.ActiveForm;
			if ( form == null )
				form = MainForm;
			return form;
		}
		
		/// <summary>
		/// Выполнить перерисовку активной или главной форм
		/// </summary>
		public static void UpdateActiveOrMainForm()
		{
			// Falls back to the main form only when there is no active form.
			if ( ! UpdateForm(Form.ActiveForm) )
				UpdateForm( MainForm );
		}
		
		/// <summary>
		/// Выполнить перерисовку формы
		/// </summary>
		/// <param name="form">форма</param>
		/// <returns>если true, то операция выполнена успешно, false - в противном случае</returns>
		public static bool UpdateForm( Form form )
		{
			if ( form != null )
			{
				form.Update();
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Получить строку данных из компонента представления табличных данных по ее индексу
		/// </summary>
		/// <param name="view">компонент представления табличных данных</param>
		/// <param name="rowHandle">индекс строку</param>
		/// <returns>полученная строка данных</returns>
		public static DataRow GetDataRow( GridView view, int rowHandle )
		{
			// Only handles from 0 to RowCount-1 are looked up. Anything else, including a negative
			// group handle, gives null.
			if ( view != null && rowHandle >= 0 && rowHandle < view.RowCount )
				return view.GetDataRow( rowHandle );
			return null;
		}

		/// <summary>
		/// Переместить текущую строку данных на заданную позицию в компоненте представления табличных данных
		/// </summary>
		/// <param name="view">компонент представления табличных данных</param>
		/// <param name="newIndex">новый индекс для перемещаемой строки данных</param>
		public static void MoveGridRow( GridView view, int newIndex )
		{
			// Works only when the grid is bound directly to a DataTable. The focus moves to
			// newIndex only if the table rows were actually moved.
			if ( view != null && view.GridControl != null && view.GridControl.DataSource is DataTable )
			{
				int currentIndex = view.FocusedRowHandle;
				DataTable table = (DataTable)view.GridControl.DataSource;
				DataRow sourceRow = CxWinUtils.GetDataRow( view, currentIndex );
				DataRow targetRow = CxWinUtils.GetDataRow( view, newIndex );
				// Grid handles are turned into table row indexes, because sort or filter order in
				// the view can differ from the table order.
				int idx1 = CxUtils.GetRowIndex( table, sourceRow );
				int idx2 = CxUtils.GetRowIndex( table, targetRow );
				using ( CxGridViewUpdater lockUpdating = new CxGridViewUpdater(view) )
				{
					if ( CxUtils.MoveDataTableRows(table, idx1, idx2) )
						view.FocusedRowHandle = newIndex;
				}
			}
		}

		/// <summary>
		/// Переместить текущую строку данных вверх на 1 в компоненте представления табличных данных
		/// </summary>
		/// <param name="view">компонент представления табличных данных</param>
		public static void MoveGridRowUp( GridView view )
		{
			if ( view != null )
				MoveGridRow( view, view.FocusedRowHandle-1 );
		}

		/// <summary>
		/// Переместить текущую строку данных вниз на 1 в компоненте представления табличных данных
		/// </summary>
		/// <param name="view">компонент представления табличных данных</param>
		public static void MoveGridRowDown( GridView view )
		{
			if ( view != null )
				MoveGridRow( view, view.FocusedRowHandle+1 );
		}
		
		/// <summary>
		/// Спрятать все кнопки компонента редактирования
		/// </summary>
		/// <param name="edit">редактор</param>
		public static void HideEditorButtons( DevExpress.XtraEditors.Persistent.PersistentButtonEdit edit )
		{
			// Setting each button's width to 0 hides the buttons.
			if ( edit != null && edit.Buttons != null )
				foreach ( EditorButton button in edit.Buttons )
					button.Width = 0;
		}
		
		/// <summary>
		/// Проверить строку rowHandle на допустимость в компоненте представления табличных данных view
		/// </summary>
		/// <param name="view">компонент представления табличных данных</param>
		/// <param name="rowHandle">индекс строки</param>
		/// <returns>если true, то строка допустима, false - в противном случае</returns>
		public static bool IsValidRowHandle( GridView view, int rowHandle )
		{
			// InvalidRowHandle lies outside 0..RowCount-1, so the range test already leaves it
			// out.
			return view != null && view.RowCount > 0 && rowHandle >= 0 && rowHandle < view.RowCount && rowHandle != InvalidRowHandle;
		}

		/// <summary>
		/// Выполнить удаление выделенных строк из компонента представления view c заданными параметрами удаления options
		/// </summary>
		/// <param name="view">компонент представления табличных данных</param>
		/// <param name="options">параметры удаления</param>
		/// <param name="entityName">имя объекта, с которым идет работа</param>
		/// <param name="multipleEntityName">имя объектов</param>
		/// <returns>если true, то операция удаления успешна, false - в противном случае</returns>
		public static bool DeleteSelectedRows( GridView view, NxDeleteRowOptions options, string entityName, string multipleEntityName )
		{
			if ( view != null && view.GridControl != null )
			{
				ArrayList rowHandles = new ArrayList();
				int[] rows = view.GetSelectedRows();
				if ( rows != null )
					rowHandles.AddRange( rows );
				// With no selection, the focused row is used instead.
				if ( rowHandles.Count == 0 )
					rowHandles.Add( view.FocusedRowHandle );
				// Invalid handles are removed from the end backwards, so removals don't shift the
				// entries still to be checked.
				for ( int i = rowHandles.Count-1; i >= 0; i-- )
					if ( ! CxWinUtils.IsValidRowHandle(view, (int)rowHandles[i]) )
						rowHandles.RemoveAt( i );
				if ( rowHandles.Count > 0 )
				{
					string message = "Delete ";
					// Example: 3 rows selected with names "order" and "orders" give "Delete 3
					// selected orders?".
					if ( rowHandles.Count > 1 )
						message = message + rowHandles.Count + " selected " + multipleEntityName;
					else
						message += entityName;
					message += "?";
					if ( MessageBox.Show(view.GridControl.FindForm(), message, "Confirmation", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK )
					{
						// The deletes run inside the updater's using block. Returns true only when
						// the user confirms with OK.
						using ( CxGridViewUpdater lockUpdating = new CxGridViewUpdater(view) )
						{
							foreach ( int rowHandle in rowHandles )
								view.DeleteRow( rowHandle );
						}
						return true;
					}
				}
			}
			return false;
		}
		
		public static bool DeleteSelectedRows( GridView view, NxDeleteRowOptions options, string entityName )
		{
			// The plural is the singular name with "s" added. Example: "item" gives "items".
			return DeleteSelectedRows( view, options, entityName, entityName+"s" );
		}
		
		public static bool DeleteSelectedRows( GridView view, NxDeleteRowOptions options )
		{
			return DeleteSelectedRows( view, options, "row", "rows" );
		}
		
		public static bool DeleteSelectedRows( GridView view )
		{
			return DeleteSelectedRows( view, NxDeleteRowOptions.Confirm );
		}
		
		/// <summary>
		/// Получить ViewStyle для текущей строки данных компонента представления табличных данных view
		/// </summary>
		/// <param name="view">компонент представления табличных данных</param>
		/// <param name="rowHandle">индекс строки</param>
		/// <param name="column">колонка</param>
		/// <param name="rowStyleName">имя стиля строки</param>
		/// <param name="focusedCellStyleName">имя стиля ячейки в фокусе</param>
		/// <param name="focusedRowStyleName">имя стиля строки в фокусе</param>
		/// <param name="selectedRowStyleName">имя стиля выделенной строки</param>
		/// <param name="hideSelectionRowStyleName">имя стиля невыделенной строки</param>
		/// <returns>стиль для текущей строки</returns>
		public static DevExpress.Utils.ViewStyle GetRowCellStyle( GridView view, int rowHandle, GridColumn column, string rowStyleName, string focusedCellStyleName, string focusedRowStyleName, string selectedRowStyleName, string hideSelectionRowStyleName )
		{
			// The focused row is checked first. In a focused grid the focused column gets the cell
			// style and the other cells get the focused-row style. In an unfocused grid the
			// hide-selection style is used.
			if ( rowHandle == view.FocusedRowHandle )
			{
				if ( view.GridControl.IsFocused )
				{
					if ( column == view.FocusedColumn )
						return (DevExpress.Utils.ViewStyle)view.GridControl.Styles[focusedCellStyleName];
					return (DevExpress.Utils.ViewStyle)view.GridControl.Styles[focusedRowStyleName];
				}
				return (DevExpress.Utils.ViewStyle)view.GridControl.Styles[hideSelectionRowStyleName];
			}
			// Selected rows that are not focused use the selected style only while the grid has
			// focus.
			if ( view.IsRowSelected(rowHandle) )
			{
				if ( view.GridControl.IsFocused )
					return (DevExpress.Utils.ViewStyle)view.GridControl.Styles[selectedRowStyleName];
				return (DevExpress.Utils.ViewStyle)view.GridControl.Styles[hideSelectionRowStyleName];
			}
			return (DevExpress.Utils.ViewStyle)view.GridControl.Styles[rowStyleName];
		}
		
		/// <summary>
		/// Получить стандартный ViewStyle для текущей строки данных компонента представления табличных данных view
		/// </summary>
		/// <param name="view">компонент представления табличных данных</param>
		/// <param name="rowHandle">индекс строки</param>
		/// <param name="column">колонка</param>
		/// <returns>стиль для текущей строки</returns>
		public static DevExpress.Utils.ViewStyle GetDefaultRowCellStyle( GridView view, int rowHandle, GridColumn column )
		{
			return GetRowCellStyle( view, rowHandle, column, "Row", "FocusedCell", "FocusedRow", "SelectedRow", "HideSelectionRow" );
		}
		
		/// <summary>
		/// Создать (или изменить существующий) стиль с именем targetStyleName в компоненте табличных данных grid, так чтобы оно было таким, как sourceStyleName
		/// </summary>
		/// <param name="grid">компонент табличных данных</param>
		/// <param name="sourceStyleName">имя исходного стиля</param>
		/// <param name="targetStyleName">имя целевого стиля</param>
		public static DevExpress.Utils.ViewStyle CopyGridStyle( GridControl grid, string sourceStyleName, string targetStyleName )
		{
			DevExpress.Utils.ViewStyle result = new DevExpress.Utils.ViewStyle( targetStyleName );
			// A fresh style is filled from the source and replaces the target under the same name.
			// Changing the result later does not change the source style.
			grid.Styles[sourceStyleName].AssignTo( result );
			grid.Styles.Remove( targetStyleName );
			grid.Styles.AddReplace( targetStyleName, result );
			return result;
		}
		
		/// <summary>
		/// Обработка тройного щелчка
		/// </summary>
		/// <param name="baseEdit">элемент DevExpress</param>
		/// <param name="clickCount">количество обработаных кликов</param>
		/// <param name="prevClickTime">время прошлого обработанного клика</param>
		public static void OnTripleClick( DevExpress.XtraEditors.BaseEdit baseEdit, ref int clickCount, ref DateTime prevClickTime )
		{
			// A click within 500 ms of the previous one adds to the count; a slower click resets
			// it to 0. The text is selected on the third quick click (count 2), and then the count
			// starts over.
			int clickTimeout = 500;
			DateTime timeoutTime = prevClickTime.AddMilliseconds( clickTimeout );
			DateTime now = DateTime.Now;
			if ( timeoutTime.CompareTo( now ) > 0 )
				clickCount++;
			else
				clickCount = 0;

			if ( clickCount == 2 )
			{
				baseEdit.SelectAll();
				clickCount = 0;
			}

			// The time is stored after every click, so the 500 ms limit applies between clicks,
			// not to the whole series.
			prevClickTime = DateTime.Now;
		}
		
		public static string GetClipboardText()
		{
			// Returns "" when the clipboard holds no text.
			IDataObject dataObj = Clipboard.GetDataObject();
			if ( dataObj != null )
			{
				if ( dataObj.GetDataPresent(DataFormats.Text) )
				{
					object o = dataObj.GetData( DataFormats.Text );
					if ( o != null ) return o.ToString();
				}
			}
			return "";
		}
		
		public static void CopyImageList( ImageList source, ImageList target )
		{
			if ( source != null && target != null )
			{
				// The target's images are replaced, and it takes the source image size.
				target.Images.Clear();
				target.ImageSize = new Size( source.ImageSize.Width, source.ImageSize.Height );
				foreach ( Image img in source.Images )
					target.Images.Add( img );
			}
		}

		/// <summary>
		/// Недопустимый индекс строки табличного представления
		/// </summary>
		private const int InvalidRowHandle = -999999;

		/// <summary>
		/// Сообщение нажатия левой кнопки мыши
		/// </summary>
		private const int WM_LBUTTONDOWN = 0x0201;

		/// <summary>
		/// Сообщение отпускания левой кнопки мыши
		/// </summary>
		private const int WM_LBUTTONUP = 0x0202;

		/// <summary>
		/// Сообщение включения/выключения перерисовки окна
		/// </summary>
		private const int WM_SETREDRAW = 0x000B;
		
		/// <summary>
		/// Главная форма
		/// </summary>
		protected static Form m_MainForm = null;

		/// <summary>
		/// Таблица объектов типа Shortcut по их именам
		/// </summary>
		protected static Hashtable m_ShortcutTable = GetShortcutTable();

		/// <summary>
		/// Таблица клавиш по их именам
		/// </summary>
		protected static Hashtable m_KeysTable = GetKeysTable();

		/// <summary>
		/// Счетчики вложенных обновлений деревьев
		/// </summary>
		protected static Hashtable m_TreeViewUpdate = new Hashtable();

		/// <summary>
		/// Таблица заблокированных для обработки щелчка объектов
		/// </summary>
		private static Hashtable m_BarItemClickLockTable = new Hashtable();
	}
}
