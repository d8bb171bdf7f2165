/*
 * Keeps a DevExpress status bar in step with a list of CxStatusBarItem entries supplied by a
 * repository application. Synchronize compares the incoming names, in order, with the bar items it
 * created earlier. If they differ, it disposes every created item and rebuilds them; otherwise it
 * only refreshes captions and progress values in place. Created items are tracked both in a list
 * that keeps their order and in a hashtable keyed by name. New items are inserted before a given
 * anchor item or appended to the bar.
 */
using System;
using System.Drawing;
using System.Collections;

using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

using DalvoTra.Utils;
using DalvoTra.WinUtils;
using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole
{
/// <summary>
///  CxStatusBarItem represents status item as specidfied by the CxRepositoryApplication.
/// </summary>
  public class CxStatusBarItem
  {
    protected string m_Name;
    protected string m_Caption;
    protected int    m_Progress;
    protected NxStatusBarItemType m_ItemType;

    /// <summary>
    /// Leaves ItemType at the enum's default value and Progress at 0; CreateItem builds a static
    /// text item for any type other than Progress.
    /// </summary>
    public CxStatusBarItem(string name, string caption)
    {
      m_Name = name;
      m_Caption = caption;
    }

    /// <summary>
    /// Caption stays null here, and UpdateItem still assigns it to the bar item.
    /// </summary>
    public CxStatusBarItem(string name, int progress)
    {
      m_Name = name;
      m_Progress = progress;
      m_ItemType = NxStatusBarItemType.Progress;
    }

    public string Name
    {
        get { return m_Name; } 
        set { m_Name = value; } 
    }
    public string Caption
    {
        get { return m_Caption; } 
        set { m_Caption = value; } 
    }
    public NxStatusBarItemType ItemType
    {
        get { return m_ItemType; } 
    }
    public int Progress
    {
        get { return m_Progress; } 
        set { m_Progress = value; } 
    }
  }

/// <summary>
///   CxStatusBarController creates and maintains status bar.
/// </summary>
  public class CxStatusBarController
  {
    public const string STATUS_ITEM_PREFIX = "si";

    protected BarManager m_BarManager = null;
    protected Bar        m_StatusBar = null;

    /// <summary>
    /// Anchor item for inserting new items; when null, items are appended to the end of the status
    /// bar.
    /// </summary>
    protected BarItem m_ItemToAddBefore;

    /// <summary>
    /// The list keeps creation order for CompareItems, and the table gives name lookup for
    /// UpdateItems; both are filled in AddItem and cleared together in ClearItems.
    /// </summary>
    protected ArrayList m_AddedBarItemsList = new ArrayList();
    protected Hashtable m_AddedBarItemsTable = new Hashtable();

    /// <summary>
    /// Takes the first bar flagged as a status bar; m_StatusBar stays null if the manager has none.
    /// </summary>
    public CxStatusBarController(BarManager barManager, BarItem itemToAddBefore)
    {
      m_BarManager = barManager;
      foreach (Bar bar in m_BarManager.Bars)
      {
        if (bar.IsStatusBar)
        {
          m_StatusBar = bar;
          break;
        }
      }
      m_ItemToAddBefore = itemToAddBefore;
    }
    
    protected BarItem CreateItem(CxStatusBarItem status)
    {
      BarItem item;
      if (status.ItemType == NxStatusBarItemType.Progress)
      {
        BarEditItem editItem = new BarEditItem();
        editItem.BorderStyle = BarItemBorderStyle.Single;
        editItem.CanOpenEdit = false;
        editItem.EditHeight = 10;
        editItem.Width = 100;
        RepositoryItemProgressBar progressBar = new RepositoryItemProgressBar();
        editItem.Edit = progressBar;
        progressBar.Properties.BorderStyle = BorderStyles.NoBorder;
        progressBar.Properties.ProgressViewStyle = DevExpress.XtraEditors.Persistent.ProgressViewStyle.Solid;
        progressBar.Properties.PercentView = true;
        // The 0 to 100 range matches the clamping in UpdateItem.
        progressBar.Properties.Maximum = 100;
        progressBar.Properties.Minimum = 0;
        progressBar.Properties.Step = 1;
        progressBar.Properties.Style.BackColor = Color.FromKnownColor(KnownColor.Control);

        item = editItem;
      }
      else
      {
        BarStaticItem staticItem = new BarStaticItem();
        item = staticItem;
      }

      // appply constant properties
      item.Name = STATUS_ITEM_PREFIX + status.Name;

      // update new itemt to reflect current state
      UpdateItem(status, item);

      return item;
    }

    /// <summary>
    /// Runs both on creation and on every refresh, so static indents and alignment are reapplied
    /// each time. Progress is clamped before display: 130 becomes 100 and -5 becomes 0.
    /// </summary>
    protected void UpdateItem(CxStatusBarItem status, BarItem item)
    {
      item.Caption = status.Caption;
      if (item is BarStaticItem)
      {
        BarStaticItem statItem = (BarStaticItem)item;
        statItem.LeftIndent = 1;
        statItem.RightIndent = 1;
        statItem.TextAlignment = StringAlignment.Near;
      }
      else if (item is BarEditItem && status.ItemType == NxStatusBarItemType.Progress)
      {
        BarEditItem progItem = (BarEditItem)item;
        int progress = status.Progress;
        if (progress < 0) progress = 0;
        if (progress > 100) progress = 100;
        progItem.EditValue = progress;
      }
    }

    protected string GetBarItemName(BarItem item)
    {
      // Passes the name through CxUtils.TrimPrefix with the prefix that CreateItem adds; the
      // result serves as the table key and is compared with status names in CompareItems.
      return CxUtils.TrimPrefix(item.Name, STATUS_ITEM_PREFIX);
    }
    protected void AddItem(BarItem item)
    {
      m_AddedBarItemsList.Add(item);
      // With duplicate names the list keeps both items, but the table keeps only the later one, so
      // only that item receives updates.
      m_AddedBarItemsTable[GetBarItemName(item)] = item;

      // The item is registered with the manager before a link to it is placed on the bar.
      m_BarManager.Items.Add(item);

      AddItemLink(item);
    }

    protected void AddItemLink(BarItem item)
    {
      if (m_ItemToAddBefore != null)
      {
        // The anchor link is looked up again for each item, so successive items each land just
        // before it and keep their list order.
        BarItemLink itemLink = CxWinUtils.FindBarItemLink(m_StatusBar.ItemLinks, m_ItemToAddBefore);
        m_StatusBar.InsertItem(itemLink, item);
      }
      else
      {
        m_StatusBar.AddItem(item);
      }
    }

    protected void ClearItems()
    {
      foreach (BarItem item in m_AddedBarItemsList)
      {
        m_BarManager.Items.Remove(item);

        // Dispose of associated edit items to remove Repository Items
        if (item is BarEditItem)
        {
          BarEditItem editItem = (BarEditItem)item;
          // Edit is detached before the repository item is disposed, so the bar item no longer
          // refers to it when the item itself is disposed.
          if (editItem.Edit != null){
            RepositoryItem repItem = editItem.Edit;
            editItem.Edit = null;
            repItem.Dispose();
          }
        }
        item.Dispose();
      }

      m_AddedBarItemsList.Clear();
      m_AddedBarItemsTable.Clear();
    }
    protected BarItem FindItem(string name)
    {
      return (BarItem)m_AddedBarItemsTable[name];
    }

    /// <summary>
    /// Returns true only when counts match and names match position by position; a null list counts
    /// as empty. For example, existing [A, B] against new [B, A] returns false and forces a
    /// rebuild.
    /// </summary>
    protected bool CompareItems(IList statusItems)
    {
      if (statusItems == null) 
      {
        return m_AddedBarItemsList.Count == 0;
      }

      if (statusItems.Count != m_AddedBarItemsList.Count) return false;

      for (int i = 0; i < statusItems.Count; i++)
      {
        CxStatusBarItem status = (CxStatusBarItem)statusItems[i];
        BarItem item = (BarItem)m_AddedBarItemsList[i];
        if (status.Name != GetBarItemName(item)) return false;
      }

      return true;
    }

    protected void AddItems(IList statusItems)
    {
      ClearItems();
      if (statusItems != null)
      {
        foreach (CxStatusBarItem status in statusItems)
        {
          AddItem(CreateItem(status));
        }
      }
    }

    /// <summary>
    /// Status entries whose names have no created item are skipped.
    /// </summary>
    protected void UpdateItems(IList statusItems)
    {
      if (statusItems != null)
      {
        foreach (CxStatusBarItem status in statusItems)
        {
          BarItem item = FindItem(status.Name);
          if (item != null)
          {
            UpdateItem(status, item);
          }
        }
      }
    }

    /// <summary>
    ///   Synchronize status bar items with the repository application  
    /// </summary>
    /// <param name="statusItems">new status items to reflect</param>
    public void Synchronize(IList statusItems)
    {
      if (!CompareItems(statusItems)) 
      {
        AddItems(statusItems);
      }
      else
      {
        UpdateItems(statusItems);
      }
    }

    /// <summary>
    ///   Synchronize status bar items with the repository application  
    /// </summary>
    /// <param name="app">repository application </param>
    public void Synchronize(CxRepositoryApplication app)
    {
      // A null app yields a null list, which removes all created items or leaves an empty bar
      // unchanged.
      IList statusItems = (app != null) ? app.GetDisplayStatus() : null;
      Synchronize(statusItems);
    }
  }
}
