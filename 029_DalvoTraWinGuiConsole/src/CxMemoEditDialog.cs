/*
 * Shows a modal dialog around a memo editor for editing, or only viewing, a multi-line text value.
 * The value is either tied to a repository property or passed in as a string with a title,
 * read-only flag, length limit and help code. Each Edit overload resets the success flag, stores
 * its settings in fields, loads the text through InitValue, applies them in InitDialog and then
 * blocks in ShowDialog. Only the OK path sets m_Success; afterwards Edit either copies the editor
 * text into m_Text, which EditValue and EditText return, or calls DoCancelActions. Labels at the
 * bottom show the caret's line and column, refreshed on click and key release.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using DalvoTra.Repository;
using DalvoTra.Utils;
using DalvoTra.WinUtils;

namespace DalvoTra.WinGuiConsole
{
  public class CxMemoEditDialog : PrileRexForm, IxPropertyEditDialog
  {
    protected DevExpress.XtraEditors.MemoEdit meText;
    protected string m_Text = "";
    /// <summary>
    /// Set to true only by DoOnOkButtonClick; closing the window any other way leaves it false.
    /// </summary>
    protected bool m_Success = false;
    protected CxAbstractProperty m_Property = null;
    protected object   m_Sender = null;
    protected bool     m_IsReadOnly = false;
    /// <summary>
    /// Zero or less means InitDialog leaves the editor's own length limit untouched.
    /// </summary>
    protected int      m_MaxLength = 0;
    protected string m_HelpCode = null;
    protected System.Windows.Forms.Button btOk;
    protected System.Windows.Forms.Button btCancel;
    protected System.Windows.Forms.CheckBox cxWordWrap;
    private System.Windows.Forms.Label lbMSSanSerif;
    private System.Windows.Forms.Label lbCourierNew;
    protected System.Windows.Forms.Label lbLine;
    protected System.Windows.Forms.Label lbPosition;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Read in the constructor to show or hide the line/position labels, and again on every caret
    /// update.
    /// </summary>
    protected bool m_isTextPositionProcessed = true;

    public CxMemoEditDialog()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      lbLine.Visible = m_isTextPositionProcessed;
      lbPosition.Visible = m_isTextPositionProcessed;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if( components != null )
          components.Dispose();
      }
      base.Dispose( disposing );
    }

    /// <summary>
    /// Used only by the property-based Edit; the string-based overloads take the read-only flag
    /// from the caller.
    /// </summary>
    protected virtual bool GetIsReadOnly()
    {
      return CxPropertyEditor.IsPropertyReadOnly( m_Sender, m_Property );
    }

    protected virtual void InitValue( string text )
    {
      m_Text = text;
      meText.Text = m_Text;
    }

    protected virtual void SaveValue()
    {
      m_Text = meText.Text;
    }

    protected void InitDialog()
    {
      btOk.Enabled = !m_IsReadOnly;
      btOk.Visible = !m_IsReadOnly;
      btCancel.Text = m_IsReadOnly ? "Close" : "Cancel";
      CxWinUtils.SetMemoEditReadOnly( meText, m_IsReadOnly );

      if( m_MaxLength > 0 )
        meText.Properties.MaxLength = m_MaxLength;
    }

    /// <summary>
    /// A null property throws before anything is shown; the maximum length comes from the
    /// property's ValueLength.
    /// </summary>
    public virtual bool Edit( object sender, CxAbstractProperty prop, object initialValue )
    {
      m_Success = false;
      m_Sender = sender;
      m_Property = prop;
      if( m_Property == null )
        throw new ExException( "CxMemoEditDialog: NULL property." );
      m_IsReadOnly = GetIsReadOnly();
      m_MaxLength = m_Property.ValueLength;
      // GetFormTitle reads m_IsReadOnly, so the read-only check above must run before the title is
      // built.
      this.Text = GetFormTitle();
      // A null initial value becomes an empty string before ToString is called.
      InitValue( CxUtils.Nvl( initialValue, "" ).ToString() );
      InitDialog();
      // Blocks until the dialog closes; m_Success then decides whether the edited text replaces
      // m_Text.
      base.ShowDialog();
      if ( m_Success )
        SaveValue();
      else
        DoCancelActions();
      return m_Success;
    }

    /// <summary>
    /// Title, read-only flag, length limit and help code come straight from the caller, with no
    /// property lookup.
    /// </summary>
    public virtual bool Edit( string initialValue, string title, bool isReadOnly, int maxLength, string helpCode )
    {
      m_Success = false;
      m_IsReadOnly = isReadOnly;
      m_MaxLength = maxLength;
      m_HelpCode = helpCode;
      this.Text = title;
      InitValue( CxUtils.Nvl( initialValue, "" ) );
      InitDialog();
      base.ShowDialog();
      if ( m_Success )
        SaveValue();
      else
        DoCancelActions();
      return m_Success;
    }

    public virtual bool Edit( string initialValue, string title, bool isReadOnly )
    {
      // A maximum length of 0 applies no limit, and a null help code leaves no custom help code.
      return Edit( initialValue, title, isReadOnly, 0, null );
    }
		
    public virtual bool Edit( string initialValue, string title )
    {
      return Edit( initialValue, title, false );
    }

    public static bool IsButtonVisibleWhenReadOnly()
    {
      return true;
    }

    protected virtual string GetText()
    {
      return m_Text;
    }

    protected virtual void DoValidate()
    {
      // Throwing here stops DoOnOkButtonClick before m_Success is set, so that click does not
      // close the dialog.
      if ( m_Property != null && m_Property.IsMandatory && CxUtils.IsEmpty( meText.Text ) )
        throw new ExRepositoryPropertyMandatoryException( m_Property );
    }

    protected virtual void DoOkActions()
    {
    }


    protected virtual void DoCancelActions()
    {
    }

    /// <summary>
    /// Validation and the subclass OK actions run first; an exception from either skips setting
    /// success and closing.
    /// </summary>
    protected virtual void DoOnOkButtonClick()
    {
      DoValidate();
      DoOkActions();
      m_Success = true;
      this.Close();
    }

    protected virtual string GetFormTitle()
    {
      // With caption "Notes" and read-only set, the title becomes "Notes (Read-Only)"; m_Property
      // must be non-null here.
      return m_Property.GetFullCaption() + ( m_IsReadOnly ? " (Read-Only)" : "" );
    }

    /// <summary>
    /// With wrapping off, both scroll bars are shown so long lines can be scrolled horizontally;
    /// with it on, only the vertical one is needed.
    /// </summary>
    protected void SetWordWrap( bool value )
    {
      if( value )
        {
        meText.Properties.WordWrap = true;
        meText.Properties.ScrollBars = ScrollBars.Vertical;
        }
      else
        {
        meText.Properties.WordWrap = false;
        meText.Properties.ScrollBars = ScrollBars.Both;
        }
    }

    protected override void SaveLayout( System.Collections.Specialized.NameValueCollection layout )
      {
      base.SaveLayout( layout );
      // The word-wrap checkbox state is stored and restored together with the form layout.
      CxWinUtils.SaveCheckBoxState( cxWordWrap, layout );
      }

    protected override void RestoreLayout( System.Collections.Specialized.NameValueCollection layout )
      {
      base.RestoreLayout( layout );
      CxWinUtils.RestoreCheckBoxState( cxWordWrap, layout );
      }

    protected override object GetFormHelpContextObject()
      {
      return m_Property;
      }

    protected override string GetFormHelpContextCustomCode()
      {
      return m_HelpCode;
      }

    public object EditValue
    {
      get{ return GetText(); }
    }

    public string EditText
    {
      get{ return GetText(); }
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CxMemoEditDialog));
			this.meText = new DevExpress.XtraEditors.MemoEdit();
			this.btOk = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.cxWordWrap = new System.Windows.Forms.CheckBox();
			this.lbMSSanSerif = new System.Windows.Forms.Label();
			this.lbCourierNew = new System.Windows.Forms.Label();
			this.lbLine = new System.Windows.Forms.Label();
			this.lbPosition = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.meText)).BeginInit();
			this.SuspendLayout();
			// 
			// meText
			// 
			this.meText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.meText.Location = new System.Drawing.Point(10, 10);
			this.meText.Name = "meText";
			this.meText.Size = new System.Drawing.Size(460, 285);
			this.meText.TabIndex = 0;
			this.meText.Click += new System.EventHandler(this.meText_Click);
			this.meText.KeyUp += new System.Windows.Forms.KeyEventHandler(this.meText_KeyUp);
			// 
			// btOk
			// 
			this.btOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btOk.Location = new System.Drawing.Point(315, 305);
			this.btOk.Name = "btOk";
			this.btOk.TabIndex = 1;
			this.btOk.Text = "OK";
			this.btOk.Click += new System.EventHandler(this.btOk_Click);
			// 
			// btCancel
			// 
			this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(395, 305);
			this.btCancel.Name = "btCancel";
			this.btCancel.TabIndex = 2;
			this.btCancel.Text = "Cancel";
			// 
			// cxWordWrap
			// 
			this.cxWordWrap.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cxWordWrap.Checked = true;
			this.cxWordWrap.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cxWordWrap.Location = new System.Drawing.Point(10, 305);
			this.cxWordWrap.Name = "cxWordWrap";
			this.cxWordWrap.TabIndex = 3;
			this.cxWordWrap.Text = "Word Wrap";
			this.cxWordWrap.CheckedChanged += new System.EventHandler(this.cxWordWrap_CheckedChanged);
			// 
			// lbMSSanSerif
			// 
			this.lbMSSanSerif.Location = new System.Drawing.Point(130, 305);
			this.lbMSSanSerif.Name = "lbMSSanSerif";
			this.lbMSSanSerif.Size = new System.Drawing.Size(70, 15);
			this.lbMSSanSerif.TabIndex = 4;
			this.lbMSSanSerif.Text = "MSSanSerif";
			this.lbMSSanSerif.Visible = false;
			// 
			// lbCourierNew
			// 
			this.lbCourierNew.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lbCourierNew.Location = new System.Drawing.Point(205, 305);
			this.lbCourierNew.Name = "lbCourierNew";
			this.lbCourierNew.Size = new System.Drawing.Size(75, 15);
			this.lbCourierNew.TabIndex = 5;
			this.lbCourierNew.Text = "MSSanSerif";
			this.lbCourierNew.Visible = false;
			// 
			// lbLine
			// 
			this.lbLine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lbLine.Location = new System.Drawing.Point(128, 305);
			this.lbLine.Name = "lbLine";
			this.lbLine.Size = new System.Drawing.Size(64, 24);
			this.lbLine.TabIndex = 6;
			this.lbLine.Text = "Line: 1";
			this.lbLine.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lbPosition
			// 
			this.lbPosition.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lbPosition.Location = new System.Drawing.Point(192, 305);
			this.lbPosition.Name = "lbPosition";
			this.lbPosition.Size = new System.Drawing.Size(80, 24);
			this.lbPosition.TabIndex = 7;
			this.lbPosition.Text = "Position: 0";
			this.lbPosition.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// CxMemoEditDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(477, 333);
			this.Controls.Add(this.lbPosition);
			this.Controls.Add(this.lbLine);
			this.Controls.Add(this.lbCourierNew);
			this.Controls.Add(this.lbMSSanSerif);
			this.Controls.Add(this.cxWordWrap);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOk);
			this.Controls.Add(this.meText);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(320, 160);
			this.Name = "CxMemoEditDialog";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "CxMemoEditDialog";
			((System.ComponentModel.ISupportInitialize)(this.meText)).EndInit();
			this.ResumeLayout(false);

		}
    #endregion

    private void btOk_Click(object sender, System.EventArgs e)
    {
      DoOnOkButtonClick();
    }

    private void cxWordWrap_CheckedChanged(object sender, System.EventArgs e)
    {
      // Re-wrapping a long text can take time, so a wait cursor is shown until the setting is
      // applied.
      using( CxWaitCursor waitCursor = new CxWaitCursor() )
        SetWordWrap( cxWordWrap.Checked );
    }
    //------------------------------------------------
    public Font TextFont
    {
      get
      {
        if( meText != null )
          return meText.Properties.Style.Font;
        return null;
      }
      set
      {
        if( meText != null )
          meText.Properties.Style.Font = value;
      }
    }
    //------------------------------------------------
    public void SetMonoSpaceFont()
    {
      // The fonts come from two hidden labels: lbCourierNew supplies the monospace font and
      // lbMSSanSerif the default one.
      if( meText != null )
        meText.Properties.Style.Font = lbCourierNew.Font;
    }
    //------------------------------------------------
    public void ResetMonoSpaceFont()
    {
      if( meText != null )
        meText.Properties.Style.Font = lbMSSanSerif.Font;
    }
    //------------------------------------------------
    protected void SetText( string text )
    {
      // Text shown through this method always switches the editor to the monospace font.
      SetMonoSpaceFont();
      if( meText != null )
        {
        meText.Properties.AcceptsReturn = true;
        meText.Text = text;
        }
    }
    //------------------------------------------------
    public void ShowText( string text, string caption )
      {
      // Bypasses InitDialog and does not reset m_Success; it only makes the editor read-only
      // before showing the dialog.
      if( meText != null )
        {
        this.Text = caption;
        meText.Properties.ReadOnly = true;
        SetText( text );
        ShowDialog();
        }
      }
    //------------------------------------------------
    public void ShowText( string text )
    {
      ShowText( text, "View Text File" );
    }

    private void meText_Click(object sender, System.EventArgs e)
    {
      SetPosLabelsText();
    }

    private void meText_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      SetPosLabelsText();    
    }

    /// <summary>
    /// Gives a 1-based line number and a 0-based column by scanning for newline sequences up to the
    /// caret.
    /// </summary>
    private void SetPosLabelsText()
    {
      if (!m_isTextPositionProcessed) return;

      // Starting one newline length before index 0 makes the first pass give currentPos 0 and
      // search from index 0.
      int currentPos = -Environment.NewLine.Length;
      int iLine = 0;
      int nextPos = -Environment.NewLine.Length;
      do
      {
        currentPos = nextPos + Environment.NewLine.Length;
        nextPos = meText.Text.IndexOf( Environment.NewLine, nextPos + Environment.NewLine.Length );
        iLine++;
      }    
      while (nextPos < meText.SelectionStart && nextPos != -1);

      lbLine.Text = "Line: " + Convert.ToString(iLine);
      lbPosition.Text = "Position: " + Convert.ToString(meText.SelectionStart - currentPos);
    }

  }
}
