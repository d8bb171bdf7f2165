/*
 * Keeps a registry of the bar items of a DevExpress BarManager, so that actions can be looked up
 * by action code and runtime items can be added, compared and removed. The constructor records
 * every designer item in m_BarItems and m_BarItemsList. It also notes the highest item id,
 * collects clipboard items and the accelerator characters of sub-items, and locates the object
 * category, toolbar and sub-item. Runtime items go through AddChildItem, AddObjectItem or
 * AddProviderItem, each of which registers the item in the shared added list and table, in its own
 * group list and table, and in the manager. The Remove methods undo this per group and dispose the
 * items, and Dispose removes all three groups before clearing the remaining collections.
 */
using System;
using System.Collections;

using DevExpress.XtraEditors;
using DevExpress.XtraBars;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Menu;

using DalvoTra.Repository;
using DalvoTra.WinUtils;
using DalvoTra.Utils;

namespace DalvoTra.WinGuiConsole
{
  /// <summary>
  /// Helps to retrieve, add and remove actions
  /// </summary>
  public class CxBarManagerController
  {
    /// <summary>
    /// Prefix for any bar item name
    /// </summary>
    public const string BAR_ITEM_PREFIX = "mi";

    /// <summary>
    /// Category name of object actions.
    /// This category holds all actions, provided for current selected object(s).
    /// </summary>
    public const string OBJECT_CATEGORY_NAME = "Object";

    /// <summary>
    /// The name of toolbar that holds all actions, provided for current selected object(s).
    /// </summary>
    public const string OBJECT_TOOLBAR_NAME = "tbObject";

    /// <summary>
    /// The name of bar subitem that holds all actions, provided for current selected object(s).
    /// </summary>
    public const string OBJECT_SUBITEM_NAME = "miObjectSubItem";

    /// <summary>
    /// The action code for bar subitem that holds all actions, provided for current selected object(s).
    /// </summary>
    public const string OBJECT_SUBITEM_CODE = "ObjectSubItem";

    /// <summary>
    /// the bar manager.
    /// </summary>
    protected BarManager m_BarManager;
    
    /// <summary>
    /// the object toolbar
    /// </summary>
    protected Bar m_ObjectToolbar;

    /// <summary>
    /// the object subitem
    /// </summary>
    protected BarSubItem m_ObjectSubItem;

    /// <summary>
    /// Maximum of all menu item ids
    /// </summary>
    protected int m_MaxId;

    /// <summary>
    /// Holds all original (designer!) bar items
    /// (don't include added during runtime)
    /// </summary>
    protected Hashtable m_BarItems = new Hashtable();

    /// <summary>
    /// Holds all original (designer!) bar items
    /// (don't include added during runtime)
    /// </summary>
    protected ArrayList m_BarItemsList = new ArrayList();

    /// <summary>
    /// The index of category of object actions
    /// </summary>
    protected int m_ObjectCategoryIndex = -1;

    /// <summary>
    /// Every item added at runtime, whatever its group, kept as an ordered list plus a table keyed
    /// by action code; GetNewItemId and FindBarItem read it.
    /// </summary>
    protected ArrayList m_AddedItemsList = new ArrayList();
    protected Hashtable m_AddedItemsTable = new Hashtable();

    /// <summary>
    /// Items added by AddChildItem; the list keeps insertion order for CompareChildActions and the
    /// table is keyed by action code.
    /// </summary>
    protected ArrayList m_AddedChildItemsList = new ArrayList();
    protected Hashtable m_AddedChildItemsTable = new Hashtable();

    /// <summary>
    /// Items added by AddObjectItem, kept in insertion order for CompareObjectActions and in a
    /// table keyed by action code.
    /// </summary>
    protected ArrayList m_AddedObjectItemsList = new ArrayList();
    protected Hashtable m_AddedObjectItemsTable = new Hashtable();

    /// <summary>
    /// Items added by AddProviderItem; RemoveProviderItems hands each one and its Tag back to the
    /// provider.
    /// </summary>
    protected ArrayList m_AddedProviderItemsList = new ArrayList();
    protected Hashtable m_AddedProviderItemsTable = new Hashtable();
    /// <summary>
    /// Click handler currently attached to each provider item, keyed by the item itself, so it can
    /// be detached before a new one is set or the item is removed.
    /// </summary>
    protected Hashtable m_ProviderItemEvents = new Hashtable();

    /// <summary>
    /// Designer items whose action code CxActionController.IsClipboardActionCode accepts;
    /// ReplaceBarItems keeps this list current when an item is swapped.
    /// </summary>
    protected ArrayList m_ClipboardItemsList = new ArrayList();
    protected string m_TopAccelerators = ""; // top level menu, stored from original bar, used in GetAcceleratedObjectSubItemCaption
    
    //--------------------------------------------------------------------------

    public CxBarManagerController(BarManager barManager)
    {
      m_BarManager = barManager;

      m_ObjectCategoryIndex = FindObjectCategoryIndex();
      // FindObjectToolbar returns null when no bar is named OBJECT_TOOLBAR_NAME;
      // IsObjectActionsHolder checks this result together with the category index and the
      // sub-item.
      m_ObjectToolbar = FindObjectToolbar();

      foreach (BarItem barItem in m_BarManager.Items)
      {
        string actionCode = GetActionCode(barItem);
        // Hashtable.Add throws ArgumentException when two designer items yield the same action
        // code, so designer names must map to distinct codes.
        m_BarItems.Add(actionCode, barItem);
        m_BarItemsList.Add(barItem);
        // m_MaxId starts at 0, so it ends as the largest designer id, or stays 0 when the manager
        // has no items; GetNewItemId counts up from it.
        if (barItem.Id > m_MaxId)
        {
          m_MaxId = barItem.Id;
        }
        if (CxActionController.IsClipboardActionCode(actionCode))
        {
          m_ClipboardItemsList.Add(barItem);
        }
        if (barItem is BarSubItem) // get accelerators of top level menu
        {
          // A result of (char)0 means no accelerator; otherwise the character is appended, so
          // sub-items with accelerators F and E give "FE".
          char acc = CxWinUtils.GetAccelerator(barItem);
          if (acc != (char)0)
          {
            m_TopAccelerators += acc;
          }
        }
      }
      // The indexer returns null for a missing code, and the is test rejects both null and an item
      // that is not a sub-item, leaving m_ObjectSubItem null.
      BarItem item = (BarItem)m_BarItems[OBJECT_SUBITEM_CODE];
      if (item is BarSubItem)
      {
        m_ObjectSubItem = (BarSubItem)item;
      }
    }

    public virtual void Dispose()
    {
      // Each group is removed from the manager before its collections are nulled, and the null
      // checks let a repeated call skip what is already released.
      if (m_AddedProviderItemsList != null)
      {
        RemoveProviderItems();
        m_AddedProviderItemsList = null;
        m_AddedProviderItemsTable = null;
      }
      if (m_AddedObjectItemsList != null)
      {
        RemoveObjectItems();
        m_AddedObjectItemsList = null;
        m_AddedObjectItemsTable = null;
      }
      if (m_AddedChildItemsList != null)
      {
        RemoveChildItems();
        m_AddedChildItemsList = null;
        m_AddedChildItemsTable = null;
      }
      if (m_ProviderItemEvents != null)
      {
        m_ProviderItemEvents.Clear();
        m_ProviderItemEvents = null;
      }
      if (m_BarItems != null)
      {
        m_BarItems.Clear();
        m_BarItems = null;
      }
      if (m_BarItemsList != null)
      {
        m_BarItemsList.Clear();
        m_BarItems = null;
      }
      if (m_ClipboardItemsList != null)
      {
        m_ClipboardItemsList.Clear();
        m_ClipboardItemsList = null;
      }
    }

    public static string GetActionCode(BarItem barItem)
    {
      // A null item yields the empty string rather than null, since Hashtable rejects null keys.
      string actionCode = "";
      if (barItem != null)
      {
        actionCode = CxUtils.TrimPrefix(barItem.Name, BAR_ITEM_PREFIX);
      }
      return actionCode;
    }

    protected int FindObjectCategoryIndex()
    {
      return m_BarManager.Categories.IndexOf(OBJECT_CATEGORY_NAME);
    }

    protected Bar FindObjectToolbar()
    {
      foreach (Bar toolbar in m_BarManager.Bars)
      {
        if (toolbar.BarName == OBJECT_TOOLBAR_NAME)
        {
          return toolbar;
        }
      }
      return null;
    }

    public static bool IsObjectSubItem(BarItem item)
    {
      return item != null && item is BarSubItem && item.Name == OBJECT_SUBITEM_NAME;
    }

    protected BarSubItem FindObjectSubItem()
    {
      foreach (BarItem barItem in m_BarManager.Items)
      {
        if (IsObjectSubItem(barItem))
        {
          return (BarSubItem)barItem;
        }
      }
      return null;
    }

    //---------------------------------------------------

    public void AddChildItem(BarItem item)
    {
      // Action codes must be unique among added items: Hashtable.Add throws on a duplicate after
      // the list entry has already been made.
      m_AddedItemsList.Add(item);
      m_AddedItemsTable.Add(GetActionCode(item), item);
      m_AddedChildItemsList.Add(item);
      m_AddedChildItemsTable.Add(GetActionCode(item), item);
      m_BarManager.Items.Add(item);
    }

    public void AddObjectItem(BarItem item)
    {
      // Same registration as AddChildItem, into the object group.
      m_AddedItemsList.Add(item);
      m_AddedItemsTable.Add(GetActionCode(item), item);
      m_AddedObjectItemsList.Add(item);
      m_AddedObjectItemsTable.Add(GetActionCode(item), item);
      m_BarManager.Items.Add(item);
    }

    public void AddProviderItem(BarItem item)
    {
      // Same registration as AddChildItem, into the provider group.
      m_AddedItemsList.Add(item);
      m_AddedItemsTable.Add(GetActionCode(item), item);
      m_AddedProviderItemsList.Add(item);
      m_AddedProviderItemsTable.Add(GetActionCode(item), item);
      m_BarManager.Items.Add(item);
    }

    protected void RemoveAddedItems(IList items)
    {
      // Unregisters each item from the shared added collections and from the manager, then
      // disposes it; the caller clears its own group collections afterwards.
      foreach (BarItem barItem in items)
      {
        m_AddedItemsList.Remove(barItem);
        m_AddedItemsTable.Remove(GetActionCode(barItem));
        m_BarManager.Items.Remove(barItem);
        barItem.Dispose();
      }
    }

    public void RemoveChildItems()
    {
      RemoveAddedItems(m_AddedChildItemsList);
      m_AddedChildItemsList.Clear();
      m_AddedChildItemsTable.Clear();
    }

    public void RemoveChildItems(IList items)
    {
      // Only the given items leave the child group; they are then detached and disposed through
      // RemoveAddedItems.
      foreach (BarItem item in items)
      {
        m_AddedChildItemsList.Remove(item);
        m_AddedChildItemsTable.Remove(GetActionCode(item));
      }
      RemoveAddedItems(items);
    }

    public void RemoveObjectItems()
    {
      RemoveAddedItems(m_AddedObjectItemsList);
      m_AddedObjectItemsList.Clear();
      m_AddedObjectItemsTable.Clear();
    }

    public void RemoveProviderItems(IxBarItemProvider provider)
    {
      // Items are detached and disposed first; the loop below then uses each one to drop its
      // stored click handler and to pass it, with its Tag cast to BarItem, to the provider.
      RemoveAddedItems(m_AddedProviderItemsList);
      foreach (BarItem barItem in m_AddedProviderItemsList)
      {
        RemoveProviderEventHandlers(barItem);
        if (provider != null)
        {
          provider.DoProvidedItemRemove(BarManager, barItem, (BarItem)barItem.Tag);
        }
      }
      m_AddedProviderItemsList.Clear();
      m_AddedProviderItemsTable.Clear();
    }

    public void RemoveProviderItems()
    {
      // No provider is passed, so DoProvidedItemRemove is not called; Dispose uses this overload.
      RemoveProviderItems(null);
    }

    //------------------------------

    /// <summary>
    /// Finds new item id to keep them unique
    /// </summary>
    /// <returns></returns>
    public int GetNewItemId()
    {
      // Example: with a designer maximum id of 120 and added items up to id 123, the new id is 124.
      int maxId = m_MaxId;
      // Ids of removed items drop out of m_AddedItemsList, so their numbers can be handed out
      // again.
      foreach (BarItem barItem in m_AddedItemsList)
      {
        if (barItem.Id > maxId)
        {
          maxId = barItem.Id;
        }
      }
      return maxId + 1;
    }

    public BarItem FindBarItem(string actionCode)
    {
      // Designer items take precedence: the added table is consulted only when no original item
      // has the code, and a code found in neither returns null.
      BarItem barItem = (BarItem)m_BarItems[actionCode];
      if (barItem == null)
      {
        barItem = (BarItem)m_AddedItemsTable[actionCode];
      }
      return barItem;
    }

    public BarItem FindOriginalBarItem(string actionCode)
    {
      return (BarItem)m_BarItems[actionCode];
    }

    public BarItem FindAddedBarItem(string actionCode)
    {
      return (BarItem)m_AddedItemsTable[actionCode];
    }

    public BarItem FindAddedChildBarItem(string actionCode)
    {
      return (BarItem)m_AddedChildItemsTable[actionCode];
    }

    public BarItem FindAddedObjectBarItem(string actionCode)
    {
      return (BarItem)m_AddedObjectItemsTable[actionCode];
    }

    public BarItem FindAddedProviderBarItem(string actionCode)
    {
      return (BarItem)m_AddedProviderItemsTable[actionCode];
    }

    //-------------------------------

    protected bool CompareActionsWithItems(IList actions, IList items)
    {
      // Equality means the same count and the same action codes in the same order, so actions with
      // codes A, B match items with codes A, B but not B, A.
      if (actions == null) // only clear items has to be done
      {
        return items.Count == 0;
      }
      if (actions.Count != items.Count) // not the same number of items
      {
        return false;
      }
      for (int i = 0; i < actions.Count; i++) // check for items order and action codes
      {
        if (GetActionCode((BarItem)items[i]) != ((CxRepositoryAction)actions[i]).Code) // order or actions
        {
          return false;
        }
      }
      return true; // equal items
    }

    protected bool CompareItemsWithItems(IList newItems, IList items)
    {
      if (newItems == null) // only clear items has to be done
      {
        return items.Count == 0;
      }
      if (newItems.Count != items.Count) // not the same number of items
      {
        return false;
      }
      for (int i = 0; i < newItems.Count; i++) // check for items order and names
      {
        // Items are compared by Name rather than by reference, so newly built items match existing
        // ones that have the same names in the same order.
        if (((BarItem)items[i]).Name != ((BarItem)newItems[i]).Name) // order or item names
        {
          return false;
        }
      }
      return true; // equal items
    }

    public bool CompareChildActions(IList actions)
    {
      return CompareActionsWithItems(actions, m_AddedChildItemsList);
    }

    public bool CompareObjectActions(IList actions)
    {
      return CompareActionsWithItems(actions, m_AddedObjectItemsList);
    }

    public bool CompareProviderItems(IList newItems)
    {
      return CompareItemsWithItems(newItems, m_AddedProviderItemsList);
    }

    protected void ReplaceItems(Hashtable items, string code, BarItem newItem)
    {
      // Only an existing entry is replaced; an absent code is not added.
      if (items.Contains(code))
      {
        items[code] = newItem;
      }
    }

    protected void ReplaceItems(IList items, BarItem item, BarItem newItem)
    {
      // Only the first occurrence is replaced, and an item not in the list leaves it unchanged.
      int index = items.IndexOf(item);
      if (index >= 0)
      {
        items[index] = newItem;
      }
    }

    public void ReplaceBarItems(BarItem item, BarItem newItem)
    {
      CxWinUtils.ReplaceBarManagerItems(m_BarManager, item, newItem);
      // The key is taken from the old item, so the designer table keeps that key even if the new
      // item has another name; added-item collections are not touched.
      string code = GetActionCode(item);
      ReplaceItems(m_BarItems, code, newItem);
      ReplaceItems((IList)m_BarItemsList, item, newItem);
      ReplaceItems((IList)m_ClipboardItemsList, item, newItem);
    }

    public void SetProviderItemClickEventHandler(BarItem item, ItemClickEventHandler handler)
    {
      // The previous handler is detached before the new one is attached, so repeated calls leave
      // at most one stored handler on the item; passing null just unregisters it.
      ItemClickEventHandler oldHandler = (ItemClickEventHandler)m_ProviderItemEvents[item];
      if (oldHandler != null)
      {
        item.ItemClick -= oldHandler;
      }
      if (handler != null)
      {
        m_ProviderItemEvents[item] = handler;
        item.ItemClick += handler;
      }
      else if (oldHandler != null)
      {
        m_ProviderItemEvents.Remove(item);
      }
    }

    public void RemoveProviderEventHandlers(BarItem item)
    {
      // Does nothing when no handler was stored for the item.
      ItemClickEventHandler handler = (ItemClickEventHandler)m_ProviderItemEvents[item];
      if (handler != null)
      {
        item.ItemClick -= handler;
        m_ProviderItemEvents.Remove(item);
      }
    }

    //-----------------------------------------------

    public string GetAcceleratedObjectSubItemCaption(string caption)
    {
      // Passes the accelerator characters gathered from the designer sub-items in the constructor
      // to CxWinUtils.GetAcceleratedCaption.
      return CxWinUtils.GetAcceleratedCaption(caption, m_TopAccelerators);
    }

    //-------------------------------

    #region Properties ...........................................

    public BarManager BarManager
    {
      get { return m_BarManager; }
    }

    public int ObjectCategoryIndex
    {
      get { return m_ObjectCategoryIndex; }
    }

    public Bar ObjectToolbar
    {
      get { return m_ObjectToolbar; }
    }

    public BarSubItem ObjectSubItem
    {
      get { return m_ObjectSubItem; }
    }

    public int MaxId
    {
      get { return m_MaxId; }
    }

    /// <summary>
    /// These properties return the live collections, so changes made through them alter the
    /// controller's own state.
    /// </summary>
    public Hashtable BarItems
    {
      get { return m_BarItems; }
    }

    public IList BarItemsList
    {
      get { return m_BarItemsList; }
    }

    public IList AddedItems
    {
      get { return m_AddedItemsList; }
    }

    public IList AddedChildItems
    {
      get { return m_AddedChildItemsList; }
    }

    public IList AddedObjectItems
    {
      get { return m_AddedObjectItemsList; }
    }

    public IList AddedProviderItems
    {
      get { return m_AddedProviderItemsList; }
    }

    public IList ClipboardItems
    {
      get { return m_ClipboardItemsList; }
    }

    public bool IsObjectActionsHolder
    {
      // True only when the object category, toolbar and sub-item were all found in the
      // constructor.
      get { return m_ObjectCategoryIndex >= 0 && m_ObjectToolbar != null && m_ObjectSubItem != null; }
    }

    #endregion
  }
}
