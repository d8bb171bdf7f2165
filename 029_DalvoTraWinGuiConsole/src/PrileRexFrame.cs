/*
 * A base user control that is docked into a host control on a PrileRexForm, shares that form's key
 * handling and help, and saves its own layout. AddToParent fills the host, shifts tab order and
 * brings the frame to front. At Load, outside designer mode, FrameLoad wires editors, grids, tree
 * views and bar items among the controls the form lists, then RestoreLayout reads settings. Bar
 * item clicks go by reflection to methods named after each item. RemoveFromParent, also run from
 * Dispose, saves the layout before detaching, and Dispose first disposes the registered objects in
 * reverse order.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DalvoTra.WinUtils;
using DalvoTra.Utils;

namespace DalvoTra.WinGuiConsole
{
    public class PrileRexFrame : UserControl
    {
        /// <summary>
        /// Set by AddToParent and cleared by RemoveFromParent; while null, SetTabIndex and
        /// RemoveFromParent do nothing.
        /// </summary>
        protected Control          m_Parent = null;
        /// <summary>
        /// One width table shared by every grid of this frame, passed to PrileRexForm's static
        /// column-width helpers.
        /// </summary>
        protected Hashtable        m_GridColumnWidthList = new Hashtable();
        /// <summary>
        /// Every entry must implement IDisposable, or the cast in Dispose throws; entries are
        /// disposed last-added first.
        /// </summary>
        protected ArrayList        m_ObjectsToDispose = new ArrayList();
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public PrileRexFrame()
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
                // Each entry is removed before its Dispose call, so a nested call to this method
                // cannot reach the same object again.
                for (int i = m_ObjectsToDispose.Count-1; i >= 0; i-- )
                {
                    IDisposable obj = (IDisposable)m_ObjectsToDispose[i];
                    m_ObjectsToDispose.RemoveAt(i);
                    obj.Dispose();
                }

                // A still-hosted frame saves its layout here, before the components are released.
                RemoveFromParent();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// parent must not be null. SetTabIndex runs after m_Parent is set, because it returns
        /// early without it, and BringToFront puts this frame above other controls docked in the
        /// same parent.
        /// </summary>
        public virtual void AddToParent( Control parent )
        {
            m_Parent = parent;
            this.Dock = DockStyle.Fill;
            m_Parent.Controls.Add( this );
            SetTabIndex();
            this.BringToFront();
        }

        /// <summary>
        /// Safe to call repeatedly: after the first call m_Parent is null and nothing happens.
        /// </summary>
        public virtual void RemoveFromParent()
        {
            if (m_Parent != null)
            {
                SaveLayout();
                m_Parent.Controls.Remove( this );
                m_Parent = null;
            }
        }

        /// <summary>
        /// Runs once from the Load handler, before RestoreLayout. Every control comes from
        /// AllControls, which is empty outside a PrileRexForm, so such a frame gets only bar item
        /// wiring.
        /// </summary>
        protected virtual void FrameLoad()
        {
            foreach( Control control in AllControls )
            {
                // A multiline TextBox accepts Enter as a newline; single-line text boxes match no
                // branch and stay untouched.
                if      ( control is TextBox && ((TextBox)control).Multiline )
                {
                    ((TextBox)control).AcceptsReturn = true;
                    ((TextBox)control).KeyDown += new KeyEventHandler( RichEdit_KeyDown );
                }
                else if ( control is RichTextBox )
                {
                    RichTextBox richText = (RichTextBox)control;
                    richText.KeyDown  += new KeyEventHandler( RichEdit_KeyDown );
                }
                else if ( control is MemoEdit )
                {
                    MemoEdit memoRichText = (MemoEdit)control;
                    memoRichText.KeyDown  += new KeyEventHandler( RichEdit_KeyDown );
                }
                else if ( control is GridControl )
                {
                    GridControl grid = (GridControl)control;
                    // Only views that are GridView get the focus handler and option changes; other
                    // view kinds are skipped.
                    for (int i = 0; i < grid.Views.Count; i++)
                    {
                        if (grid.Views[i] is GridView)
                        {
                            GridView view = (GridView)grid.Views[i];
                            view.LostFocus += new EventHandler( GridViewLostFocus );
                            view.BehaviorOptions |= BehaviorOptionsFlags.AllowMultipleEditorsInShowEditorProcessing;
                            // Clears just the AllowToFitWidth bit with AND NOT, leaving other view
                            // options as they were.
                            view.ViewOptions &= ~ViewOptionsFlags.AllowToFitWidth;
                        }
                    }
                    CxWinUtils.ApplyGridStyle( grid, CxWinUtils.GetStdGridStyle( PrileRexForm.StdGridStyle ) );
                    grid.KeyDown      += new KeyEventHandler( GridControlKeyDown );
                    grid.ProcessGridKey += new KeyEventHandler( GridControlProcessGridKey );
                }
                else if ( control is TreeView )
                {
                    TreeView treeView = (TreeView)control;
                    treeView.MouseDown  += new MouseEventHandler( TreeView_MouseDown );
                }
            }
            {
                // Bar managers are collected by CxWinUtils rather than from AllControls.
                IList barManagerList = CxWinUtils.GetBarManagerList( this );
                foreach( BarManager barManager in barManagerList )
                {
                    SetBarItemHandlers( barManager );
                }
            }
        }

        protected virtual void DoOnVisibleChanged()
        {
        }

        /// <summary>
        /// Builds a new list on each call, filled by the host form's ListAllControls.
        /// </summary>
        protected virtual IList GetAllControls()
        {
            ArrayList list = new ArrayList();
            Form form = this.FindForm();

            // Outside a PrileRexForm the list is empty, so FrameLoad wires no handlers and applies
            // no grid styles.
            if (form != null && form is PrileRexForm)
            {
                ((PrileRexForm)form).ListAllControls( this, list );
            }
            return list;
        }

        /// <summary>
        /// Not cached: each read walks the control tree again.
        /// </summary>
        public IList AllControls
        {
            get { return GetAllControls(); }
        }

        public virtual void PostChanges()
        {
        }

        /// <summary>
        /// Example: parent TabIndex 3 gives this frame 4, and every control the form lists with
        /// TabIndex above 3 moves up one, so 4 becomes 5 and 7 becomes 8, while 2 stays.
        /// </summary>
        protected virtual void SetTabIndex()
        {
            if ( m_Parent == null )
            {
                return;
            }
            Form form = this.FindForm();
            if ( form is PrileRexForm )
            {
                this.TabIndex = m_Parent.TabIndex + 1;
                PrileRexForm baseForm = (PrileRexForm)form;
                foreach( Control control in baseForm.AllControls )
                {
                    if ( control.TabIndex > m_Parent.TabIndex )
                    {
                        control.TabIndex += 1;
                    }
                }
            }
        }

        protected void GridViewLostFocus( object sender, EventArgs e )
        {
            if ( sender is GridView )
            {
                CxWinUtils.HandleGridViewLostFocus( (GridView)sender );
            }
        }

        protected virtual MethodInfo GetBarItemHandler( BarItem item )
        {
            return GetBarItemHandler( this, item );
        }

        /// <summary>
        /// Looks for an instance method named item.Name + "_ItemClick" taking (object,
        /// ItemClickEventArgs). Private methods of a base type are not returned through a derived
        /// type, so the loop asks each type from the runtime type upward, stopping before
        /// UserControl. Example: item "bbSave" on a subclass finds bbSave_ItemClick declared
        /// privately in PrileRexFrame. Returns null when no type declares it.
        /// </summary>
        protected virtual MethodInfo GetBarItemHandler( object owner, BarItem item )
        {
            string eventName = item.Name + "_ItemClick";
            Type ownerType = owner.GetType();
            MethodInfo methodInfo = null;
            while ( methodInfo == null && ownerType != null && ownerType != typeof(UserControl) )
            {
                methodInfo = ownerType.GetMethod( eventName,
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                    null,
                    new Type[] { typeof(object), typeof(ItemClickEventArgs) },
                    null );
                ownerType = ownerType.BaseType;
            };
            return methodInfo;
        }

        /// <summary>
        /// Same signature lookup as GetBarItemHandler but only on owner's runtime type, without
        /// walking base types.
        /// </summary>
        public static MethodInfo GetEventHandler( object owner, string methodName, Type eventArgsType )
        {
            Type eventType = owner.GetType();
            MethodInfo methodInfo;

            methodInfo = eventType.GetMethod( methodName,
                        BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                        null,
                        new Type[] { typeof(object), eventArgsType },
                        null );
            return methodInfo;
        }

        /// <summary>
        /// The single handler put on each bar item that has a named method. The lock is keyed on
        /// the host form; when LockBarItemClick returns false the click is dropped.
        /// </summary>
        protected virtual void BarItemEventHandler(object sender, ItemClickEventArgs e)
        {
            object obj = FindForm();
            if ( CxWinUtils.LockBarItemClick( obj ) )
            {
                try
                {
                    MethodInfo methodInfo = GetBarItemHandler( e.Item );
                    if (methodInfo != null)
                    {
                        // The method is looked up again per click and invoked on this frame.
                        methodInfo.Invoke( this, new object[] {sender, e} );
                    }
                }
                catch ( Exception ex )
                {
                    // Exceptions thrown by the invoked method arrive wrapped in
                    // TargetInvocationException and are passed to the application's thread
                    // exception handler instead of propagating.
                    Application.OnThreadException( ex );
                }
                finally
                {
                    CxWinUtils.UnLockBarItemClick( obj );
                }
            }
        }

        /// <summary>
        /// Nothing is written when no storage exists; subclasses fill the collection through the
        /// protected overload.
        /// </summary>
        public virtual void SaveLayout()
        {
            CxSettingsStorage settings = GetLayoutStorage();
            if ( settings != null )
            {
                NameValueCollection layout = new NameValueCollection();
                SaveLayout( layout );
                settings.Write( GetFrameLayoutSection(), layout );
            }
        }

        public virtual void RestoreLayout()
        {
            // Layout is suspended while values are applied, and resumed in finally even if reading
            // the settings throws.
            this.SuspendLayout();
            try
            {
                CxSettingsStorage settings = GetLayoutStorage();
                if ( settings != null )
                {
                    NameValueCollection layout = new NameValueCollection();
                    settings.Read( GetFrameLayoutSection(), layout );
                    RestoreLayout( layout );
                }
            }
            finally
            {
                this.ResumeLayout();
            }
        }

        protected virtual void SaveLayout( NameValueCollection layout )
        {
        }

        protected virtual void RestoreLayout( NameValueCollection layout )
        {
        }

        /// <summary>
        /// Without a main form instance this returns null, which makes SaveLayout and RestoreLayout
        /// no-ops.
        /// </summary>
        protected virtual CxSettingsStorage GetLayoutStorage()
        {
            if ( CxAbstractMainForm.Instance == null )
            {
                return null;
            }
            return CxAbstractMainForm.Instance.LayoutStorage;
        }

        /// <summary>
        /// Example: runtime type OrderFrame in assembly DalvoTra.Orders gives
        /// "DalvoTra.Orders\OrderFrame". Type.Name drops the namespace, so same-named frames in one
        /// assembly share a section.
        /// </summary>
        protected virtual string GetFrameLayoutSection()
        {
            return GetAssemblyName() + @"\" + GetFrameLayoutName();
        }

        protected virtual string GetFrameLayoutSection( Type type )
        {
            return GetAssemblyName(type) + @"\" + GetFrameLayoutName(type);
        }

        protected virtual string GetFrameLayoutName()
        {
            return GetFrameLayoutName( this.GetType() );
        }

        protected virtual string GetFrameLayoutName( Type type )
        {
            return type.Name;
        }

        protected virtual string GetAssemblyName()
        {
            return GetAssemblyName( this.GetType() );
        }

        protected virtual string GetAssemblyName( Type type )
        {
            return type.Assembly.GetName().Name;
        }

        /// <summary>
        /// The delegate built from the raw method pointer equals any direct subscription of that
        /// method on this frame, so removing it takes away such a handler before
        /// BarItemEventHandler is added, routing the click through the lock. Items without a
        /// matching method keep their handlers unchanged.
        /// </summary>
        protected virtual void SetBarItemHandlers( BarManager barManager )
        {
            if ( barManager == null )
            {
                return;
            }
            Type eventHandlerType = typeof(ItemClickEventHandler);
            ConstructorInfo constructor = eventHandlerType.GetConstructor(
                new Type[] { typeof(object), typeof(IntPtr) } );

            foreach( BarItem item in barManager.Items )
            {
                object target = this;
                MethodInfo methodInfo = GetBarItemHandler( item );
                if ( methodInfo != null )
                {
                    ItemClickEventHandler handler = (ItemClickEventHandler)constructor.Invoke( new object[] {target, methodInfo.MethodHandle.GetFunctionPointer()} );
                    item.ItemClick -= handler;
                    item.ItemClick += new ItemClickEventHandler( BarItemEventHandler );
                }
            }
        }

        /// <summary>
        /// Widths are remembered in m_GridColumnWidthList for this frame.
        /// </summary>
        public void SetupGridColumnWidth( GridControl gc )
        {
            PrileRexForm.SetupGridColumnWidth( gc, m_GridColumnWidthList );
        }

        public void UpdateGridAutoWidth( GridControl gc )
        {
            PrileRexForm.UpdateGridAutoWidth( gc, m_GridColumnWidthList );
        }

        /// <summary>
        /// Returns child itself if it is a frame, else the nearest enclosing frame; the walk stops
        /// at the first Form, returning null.
        /// </summary>
        public static PrileRexFrame FindFrame( Control child )
        {
            Control control = child;
            while ( control != null && !(control is Form) )
            {
                if ( control is PrileRexFrame )
                {
                    return (PrileRexFrame)control;
                }
                control = control.Parent;
            }
            return null;
        }

        internal protected virtual void DoOnFocusedControlChanged(Control oldControl, Control newControl)
        {
        }

        /// <summary>
        /// Key events are forwarded to the host form; outside a PrileRexForm they are ignored.
        /// </summary>
        protected virtual void GridControlKeyDown(object sender, KeyEventArgs e)
        {
            Form form = FindForm();
            if ( form is PrileRexForm )
            {
                ((PrileRexForm)form).GridControlKeyDown( sender, e );
            }
        }

        protected virtual void GridControlProcessGridKey(object sender, KeyEventArgs e)
        {
            Form form = FindForm();

            if ( form is PrileRexForm )
            {
                ((PrileRexForm)form).GridControlProcessGridKey( sender, e );
            }
        }

        protected virtual void RichEdit_KeyDown(object sender, KeyEventArgs e)
        {
            Form form = FindForm();
            if ( form is PrileRexForm )
            {
                ((PrileRexForm)form).RichEdit_KeyDown( sender, e );
            }
        }

        /// <summary>
        /// Returns null unless a subclass overrides it.
        /// </summary>
        public virtual object GetHelpContextObject()
        {
            return null;
        }

        public virtual string GetHelpContextCustomCode()
        {
            return null;
        }

        /// <summary>
        /// Returns null when the frame is not on a PrileRexForm.
        /// </summary>
        public IxHelpController GetHelpController()
        {
            Form form = FindForm();
            if ( form is PrileRexForm )
            {
                return ((PrileRexForm)form).GetHelpController();
            }
            return null;
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Name = "PrileRexFrame";
            this.VisibleChanged += new System.EventHandler(this.PrileRexFrame_VisibleChanged);
            this.Load += new System.EventHandler(this.PrileRexFrame_Load);
        }
        #endregion

        private void PrileRexFrame_Load( object sender, EventArgs e )
        {
            // In designer mode neither handlers nor saved layout are applied; otherwise handlers
            // and grid styles come first, then saved layout is applied over them.
            if ( !CxWinUtils.IsDesignerMode )
            {
                FrameLoad();
                RestoreLayout();
            }
        }


        /// <summary>
        /// Forwards to the overridable DoOnVisibleChanged hook, empty here.
        /// </summary>
        private void PrileRexFrame_VisibleChanged(object sender, System.EventArgs e)
        {
            DoOnVisibleChanged();
        }

        protected void TreeView_MouseDown(object sender, MouseEventArgs e)
        {
            // Handled by PrileRexForm's static helper, for every tree view wired in FrameLoad.
            PrileRexForm.SelectTreeViewNodeOnRightButtonClick( sender, e );
        }
    }
}
