/*
 * Keeps DevExpress bar managers and popup menus in step with the repository actions of whatever
 * object the owner reports as active, and routes clicks on those items back into action execution.
 * Items are built from CxRepositoryAction definitions and carry their action (or, for provider
 * items, the source item) in Tag, which later lookups rely on. Per-BarManager state lives in
 * CxBarManagerController instances created lazily in m_BarManagerTable. SynchronizeBarManager and
 * FillPopupMenu rebuild items only when the wanted list differs from what is shown, and otherwise
 * update the existing items in place. Owner, Repository and ImageController are set through
 * properties; without a valid repository, synchronization and clicks do nothing.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

using System.ComponentModel;
using System.Windows.Forms;
 
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;
using DevExpress.XtraGrid; 

using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.WinUtils;

namespace DalvoTra.WinGuiConsole
{
    /// <summary>
    /// Bridges repository actions and DevExpress bars: it creates and refreshes bar items, places
    /// them in menus and toolbars, and executes the matching action when one is clicked.
    /// </summary>
    public class CxActionController
	{
		public CxActionController()
		{
		}

        /// <summary>
        /// Only the name is stored here; owner, repository and image controller are assigned
        /// through the properties.
        /// </summary>
        public CxActionController(string name)
		{
			m_Name = name;
		}

		public const string CACHED_IMAGE_INDEX = "CachedImageIndex"; 

		/// <summary>
		/// Free-form name, stored and returned by the Name property only.
		/// </summary>
		protected string m_Name;
		/// <summary>
		/// Supplies the active action owner for a given action code and, through
		/// GetBarItemClickLockObject, the form used to block nested clicks.
		/// </summary>
		protected IxActionControllerOwner m_Owner;
		protected CxRepository m_Repository;
		/// <summary>
		/// When null, image indices come straight from the ActionIconIndex attribute or the
		/// provider item and are not mapped into a shared image list.
		/// </summary>
		protected CxImageController m_ImageController;

		/// <summary>
		/// Public delegate fields raised synchronously by DoAction just before and just after
		/// CxDefaultAction runs, each time with a new CxActionEventArgs.
		/// </summary>
		public CxActionEventHandler BeforeAction;
		public CxActionEventHandler AfterAction;
 
	 	/// <summary>
	 	/// Bar managers that FillBarManager has rebuilt; Dispose disposes every item in each of
	 	/// them.
	 	/// </summary>
	 	protected ArrayList m_BarManagerList = new ArrayList();
		/// <summary>
		/// Popup menus whose links FillPopupMenu has rebuilt; Dispose clears their links.
		/// </summary>
		protected ArrayList m_PopupMenuList = new ArrayList(); 
		/// <summary>
		/// Maps each BarManager to its CxBarManagerController; entries are added on first use by
		/// GetBarManagerController.
		/// </summary>
		protected Hashtable m_BarManagerTable = new Hashtable();
 
		/// <summary>
		/// Popup menu links are cleared before the bar manager items they point to are disposed,
		/// and the controllers go last. The table is then set to null, so a second Dispose skips
		/// that block, but GetBarManagerController must not run after Dispose.
		/// </summary>
		public virtual void Dispose()
		{
			ClearPopupMenus();
			ClearBarManagers(); 

			if( m_BarManagerTable != null )
			{ 
				foreach( CxBarManagerController bmc in m_BarManagerTable.Values )
				{ 
					bmc.Dispose();
				}

				m_BarManagerTable.Clear();
				m_BarManagerTable = null;
			}
		}
		protected void ClearBarManagers()
		{
			foreach( BarManager bm in m_BarManagerList )
			{
				ClearBarManager(bm);
			}
			m_BarManagerList.Clear();
		}

		/// <summary>
		/// Disposes every item by index and then empties the collection, so the manager is left
		/// without items.
		/// </summary>
		protected void ClearBarManager(BarManager barManager)
		{
			for(int i=0;i<barManager.Items.Count;i++)
			{
				barManager.Items[i].Dispose();
			}

			barManager.Items.Clear();
		} 

		/// <summary>
		/// Only the links are removed; the BarItems belong to the manager and are disposed by
		/// ClearBarManager.
		/// </summary>
		protected void ClearPopupMenu(PopupMenu popupMenu)
		{
			if( popupMenu != null )
			{
				popupMenu.ClearLinks();
			}
		}

		protected void ClearPopupMenus()
		{
			foreach( PopupMenu pm in m_PopupMenuList )
			{
				ClearPopupMenu(pm);
			}
			m_PopupMenuList.Clear();
		} 

		/// <summary>
		/// The Hashtable indexer gives null for a key that is missing, so the controller is created
		/// and added once per BarManager and reused after that.
		/// </summary>
		protected CxBarManagerController GetBarManagerController(BarManager barManager)
		{
			CxBarManagerController bmc = (CxBarManagerController)m_BarManagerTable[barManager];

			if( bmc == null )
			{
				bmc = new CxBarManagerController(barManager);
				m_BarManagerTable.Add(barManager,bmc);
			}

			return bmc;
		}

		/// <summary>
		/// Listeners on BeforeAction see the action before it runs and listeners on AfterAction see
		/// it after CxDefaultAction.DoAction returns; nothing is raised when no handler is
		/// attached.
		/// </summary>
		public void DoAction(CxRepositoryAction action)
		{
			if( BeforeAction != null )
			{
				BeforeAction(this,new CxActionEventArgs(action));
			}

			CxDefaultAction.DoAction(action); 

			if( AfterAction != null )
			{
				AfterAction(this,new CxActionEventArgs(action));
			}
		}

		/// <summary>
		/// A null owner does nothing; otherwise whatever FindAction returns for the code is passed
		/// to DoAction.
		/// </summary>
		public void DoAction(IxRepositoryActionOwner obj, string actionCd)
		{
			if( obj != null )
			{
				DoAction(obj.FindAction(actionCd));
			}
		}

		/// <summary>
		/// Runs, in collection order, only the actions whose LaunchMode equals the requested mode;
		/// a null collection does nothing.
		/// </summary>
		public void DoActions(CxRepositoryActionCollection actions, NxActionLaunchMode launchMode)
		{
			if( actions != null )
			{
				foreach( CxRepositoryAction action in actions )
				{
					if( action.LaunchMode == launchMode )
					{
						DoAction(action);
					}
				}
			}
		}

 		/// <summary>
 		/// An action with visible children becomes a BarSubItem so it can hold child links; any
 		/// other action becomes a clickable BarButtonItem. The Id is the caller's index:
 		/// FillBarManager passes the position in the list, other callers a new id from the
 		/// controller.
 		/// </summary>
 		protected BarItem CreateBarItem(CxRepositoryAction action, int index)
		{
			BarItem item;
			if( action.HasVisibleChildren )
			{
				item = new BarSubItem();
			}
			else
			{
				item = new BarButtonItem();
			}

			item.Id = index;

			UpdateCreatedBarItem(item,action); 

			return item;
		}

		/// <summary>
		/// Detaching BarItemClick before the branch keeps at most one subscription when the same
		/// item is refreshed again and again. Sub-items get no click handler and lose their
		/// shortcut, since they only open children. Tag is set to the action, which FindSubItem,
		/// FillBarManager and GetBarItemsForPopupMenu later cast back.
		/// </summary>
		protected void UpdateCreatedBarItem(BarItem item, CxRepositoryAction action)
		{
			item.ItemClick -= new ItemClickEventHandler(BarItemClick);

			if( action.HasVisibleChildren )
			{
				ClearItemShortCut(item);
			}
			else
			{
				SetShortCutFromAction(item, action, true); 
				item.ItemClick += new ItemClickEventHandler(BarItemClick);
			}

			UpdateBarItemPaintStyle(item,action); 

			item.Caption = action.MenuName;
			item.Name = "mi" + action.Code;
			item.Enabled = GetIsActionEnabled(action); 
			item.ImageIndex = GetImageIndex(action, -1); 
			item.Hint = action.Description; 
			item.Tag = action;

			// Check-box actions turn a button into a toggle that shows the action's checked state.
			UpdateCheckBoxItem(action, item);
		}

		/// <summary>
		/// True only when the ActionShowTextOnToolbar attribute parses as true; a null action gives
		/// false.
		/// </summary>
		protected bool GetIsTextDisplayedOnToolbar(CxRepositoryAction action)
		{
			return action != null && CxUtils.ParseBool(action.FindAttr("ActionShowTextOnToolbar"));
		}

		/// <summary>
		/// With ActionShowTextOnToolbar, both kinds of item show caption and glyph. Otherwise a
		/// sub-item shows its caption only in menus, and a plain button uses the standard style.
		/// </summary>
		protected void UpdateBarItemPaintStyle(BarItem item, CxRepositoryAction action)
		{
			if( action.HasVisibleChildren )
			{
				if( GetIsTextDisplayedOnToolbar(action) )
				{
					item.PaintStyle = BarItemPaintStyle.CaptionGlyph;
				}
				else
				{
					item.PaintStyle = BarItemPaintStyle.CaptionInMenu;
				}
			}
			else
			{
				if( GetIsTextDisplayedOnToolbar(action) )
				{
					item.PaintStyle = BarItemPaintStyle.CaptionGlyph;
				}
				else
				{
					item.PaintStyle = BarItemPaintStyle.Standard;
				}
			}
		}

		/// <summary>
		/// Only sub, button and edit items are copied; for any other type null is returned and the
		/// caller skips the item. The provider initialises the new item before the common
		/// properties are copied.
		/// </summary>
		protected BarItem CopyBarItem(CxBarManagerController bmc, IxBarItemProvider barItemProvider, BarItem item)
		{
			BarItem newItem = null;

			if( item is BarSubItem )
			{
				newItem = new BarSubItem();
			}
			else if( item is BarButtonItem )
			{
			    newItem = new BarButtonItem();
			}
			else if( item is BarEditItem )
			{
				newItem = new BarEditItem();
			}

			if( newItem != null )
			{
				barItemProvider.DoProvidedItemInit(bmc.BarManager,newItem,item);
				UpdateCreatedBarItem(bmc,barItemProvider,newItem,item); 
			}

			return newItem;
		}

		/// <summary>
		/// The Shortcut enum form takes precedence over a BarShortcut, and a source with neither
		/// clears the target's shortcut.
		/// </summary>
		protected void CopyShortCutFromItem(BarItem item, BarItem fromItem)
		{
			if( item != null && fromItem != null )
			{
				if( fromItem.ShortCut != Shortcut.None )
				{
					item.ShortCut = fromItem.ShortCut;
				}
				else if( fromItem.ItemShortcut != null )
				{
					item.ItemShortcut = fromItem.ItemShortcut;
				}
				else
				{
					ClearItemShortCut(item);
				}
			}
		}

		/// <summary>
		/// Unlike the action overload, Tag holds the provider's source item rather than an action,
		/// and the click handler comes from the provider and is registered through the controller.
		/// The provider's update hook runs last, after all copied values are set.
		/// </summary>
		protected void UpdateCreatedBarItem(CxBarManagerController bmc, IxBarItemProvider barItemProvider, BarItem item, BarItem fromItem)
		{
			if( barItemProvider == null || item == null || fromItem == null )
			{
				return;
			}

			item.Caption = fromItem.Caption;
			item.Name = fromItem.Name;
			item.Enabled = fromItem.Enabled;
			item.ImageIndex = GetImageIndex(barItemProvider,fromItem);
			item.Hint = fromItem.Hint;
			item.PaintStyle = fromItem.PaintStyle; 

			CopyShortCutFromItem(item,fromItem);
			
			item.Tag = fromItem;

			ItemClickEventHandler ie = barItemProvider.GetBarItemClickEventHandler();
			bmc.SetProviderItemClickEventHandler(item,ie);

			barItemProvider.DoProvidedItemUpdate(bmc.BarManager,item,fromItem);
		}

 		/// <summary>
 		/// Only child actions have a parent. The search relies on every BarSubItem in the manager
 		/// carrying a CxRepositoryAction in Tag, as items made by CreateBarItem do, and returns the
 		/// first sub-item whose action code equals the parent code.
 		/// </summary>
 		protected BarSubItem FindSubItem(BarManager barManager, CxRepositoryAction action)
		{
			if( action.IsChild )
			{
				foreach( BarItem item in barManager.Items )
				{
					if( item is BarSubItem )
					{
					    if( ((CxRepositoryAction)item.Tag).Code == action.ParentCode )
					    {
						    return (BarSubItem)item;
					    }
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Linear search by action code; returns the first match, or null when none matches.
		/// </summary>
		protected BarItem FindBarItem(BarManager barManager, CxRepositoryAction action)
		{
			foreach( BarItem item in barManager.Items )
			{
				if( GetActionCode(item) == action.Code )
				{
					return item;
				}

			}

			return null;
		}

		/// <summary>
		/// For the Object target, the owner's action list is returned as is. For the grid target,
		/// the parent's actions marked ActionGridTarget=Parent are merged with the owner's own
		/// actions that are not parent-targeted, keyed by code, and the result is sorted. Example:
		/// a parent-targeted Refresh on the parent and a default-target Refresh on the object give
		/// one entry, the object's, because it is written to the table after the parent's.
		/// </summary>
		protected IList GetPopupMenuActionList(IxRepositoryActionOwner obj, NxPopupMenuTarget target, CxRepositoryObject gridParent)
		{
			if( obj != null )
			{
				if( target == NxPopupMenuTarget.Object )
				{
					return obj.GetActions();
				}
				else
				{
					Hashtable h = new Hashtable();

					// Without an explicit grid parent, a repository object's own Parent is used.
					if( gridParent == null && obj is CxRepositoryObject )
					{
						gridParent = ((CxRepositoryObject)obj).Parent;
					}

					if( gridParent != null )
					{
						foreach( CxRepositoryAction action in gridParent.GetActions() )
						{ 
							if( GetGridTarget(action) == NxActionGridTarget.Parent && GetIsActionIncludedToGridPopupMenu(action) )
							{
								// A parent action that the parent itself redirects to its own
								// parent is left out of the grid menu.
								if( ! GetIsActionRedirectedToParent(gridParent,action.Code) )
								{
									h[action.Code] = action;
								}
							}
						}
					}

					foreach( CxRepositoryAction action in obj.GetActions() )
					{
						if( GetGridTarget(action) != NxActionGridTarget.Parent && GetIsActionIncludedToGridPopupMenu(action) )
						{
							h[action.Code] = action;
						}
					}

					ArrayList al = new ArrayList(h.Values);
					return CxRepositoryAction.SortActionList(al);
				}
			}

			return null;
		}

		/// <summary>
		/// An action is excluded only when ActionIsHiddenInGridMenu is present and parses as true;
		/// a null action counts as included.
		/// </summary>
		protected bool GetIsActionIncludedToGridPopupMenu(CxRepositoryAction action)
		{
			if( action != null )
			{
				if( action.HasAttr("ActionIsHiddenInGridMenu") && CxUtils.ParseBool(action.GetAttr("ActionIsHiddenInGridMenu")) )
				{ 
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Hidden actions are dropped. The default action is moved to the front only when it is
		/// present but not already first: IndexOf gives -1 when it is absent and 0 when it is
		/// already first, and both leave the order unchanged. obj cannot be null here, because the
		/// list is null for a null owner.
		/// </summary>
		protected IList GetActionsForFillBarManager(IxRepositoryActionOwner obj, NxPopupMenuTarget target, CxRepositoryObject gridParent)
		{
			IList actions = GetPopupMenuActionList(obj,target,gridParent);

			ArrayList l = new ArrayList();
			if( actions != null )
			{
				foreach( CxRepositoryAction action in actions )
				{
					if( ! action.IsHidden )
					{
						l.Add(action);
					}
				}

				if( obj.DefaultAction != null )
				{
					int index = l.IndexOf(obj.DefaultAction);
					if( index > 0 )
					{
						l.RemoveAt(index);
						l.Insert(0,obj.DefaultAction);
					}
				}				
			}

			return l;
		}

		/// <summary>
		/// Lists match only when they have the same count and the same action code at each
		/// position, so a reorder counts as a difference.
		/// </summary>
		protected bool CompareBarManagerItemsWithActions(IList items, IList actions)
		{
			if( items.Count != actions.Count )
			{
				return false;
			}

			for(int i=0;i<items.Count;i++)
			{
				BarItem item = (BarItem)items[i];
				CxRepositoryAction action = (CxRepositoryAction)actions[i];
				if( GetActionCode(item) != action.Code )
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// When the items still match the actions position by position, each item is refreshed in
		/// place. Otherwise the manager is emptied and rebuilt, with item Ids equal to list
		/// positions. Remove followed by Add keeps a single entry per manager in m_BarManagerList,
		/// moved to the end.
		/// </summary>
		protected void FillBarManager(IxRepositoryActionOwner obj, BarManager barManager, NxPopupMenuTarget target, CxRepositoryObject gridParent)
		{
			IList actions = GetActionsForFillBarManager(obj,target,gridParent);

			bool isSame = CompareBarManagerItemsWithActions(barManager.Items,actions);
			if( ! isSame )
			{
				ClearBarManager(barManager);

				m_BarManagerList.Remove(barManager);
				m_BarManagerList.Add(barManager);
			}

			bool hasChildActions = false;
			for(int i=0;i<actions.Count;i++)
			{
				CxRepositoryAction action = (CxRepositoryAction)actions[i]; 
 
				if( ! isSame )
				{
					BarItem item = CreateBarItem(action, i);
 
					barManager.Items.Add(item); 
				}
				else
				{
					UpdateCreatedBarItem(barManager.Items[i],action);
				}

				if( action.IsChild )
				{
					hasChildActions = true;
				}
			}

			// Child items are linked under their parent sub-item after all items exist, so parents
			// are found whatever the order. The FindBarItemLink check stops duplicate links when
			// an unchanged manager is filled again.
			if( hasChildActions )
			{
				foreach( BarItem item in barManager.Items )
				{
					CxRepositoryAction action = (CxRepositoryAction)item.Tag;

					BarSubItem subItem = FindSubItem(barManager,action);
 
					if( subItem != null && subItem != item )
					{
						BarItemLink link = CxWinUtils.FindBarItemLink(subItem.ItemLinks,item);

						if( link == null )
						{
							subItem.AddItem(item);
						}
					}
				}
			}
		}

		/// <summary>
		/// ActionIconIndex is read when an image controller is present or the default is negative,
		/// with the current value as fallback. Example: with no controller and a default of 5, the
		/// 5 is kept; with a default of -1 and the attribute set to 3, the result is 3. With a
		/// controller, ActionUseObjectImage can switch the source to the object's or child class's
		/// icon. The controller then maps the chosen source and index to the final index.
		/// </summary>
		protected int GetImageIndex(CxRepositoryAction action, int defaultIndex)
		{
			int imageIndex = defaultIndex;

			if( action != null )
			{
				if( m_ImageController != null || imageIndex < 0 )
				{
					imageIndex = CxUtils.ParseInt(action.GetAttr("ActionIconIndex"),imageIndex);
				}

				if( m_ImageController != null )
				{
					string imageFormAssemblyFolder = action.GetAttr("ActionImageFormAssemblyFolder");
					string imageFormAssemblyName = action.GetAttr("ActionImageFormAssemblyName");
					string imageFormClassName = action.GetAttr("ActionImageFormClassName");
					string imageListName = action.GetAttr("ActionImageListName");

					NxUseObjectImage useObjectImage = GetIsObjectImageUsed(action);
					// The object's own icon replaces the action's source only when its IconIndex
					// is 0 or more.
					if( useObjectImage == NxUseObjectImage.This )
					{
						int objectImageIndex = CxUtils.ParseInt(action.Object.GetConsoleAttr("IconIndex"),-1);
						if( objectImageIndex >= 0 )
						{
							imageFormAssemblyFolder = action.Object.GetApplication().Folder;
 							imageFormAssemblyName = action.Object.GetConsoleAttr("ImageFormAssemblyName");
							imageFormClassName = action.Object.GetConsoleAttr("ImageFormClassName");
							imageListName = action.Object.GetConsoleAttr("IconImageListName");
							imageIndex = objectImageIndex;
						}
					}
					else if( useObjectImage == NxUseObjectImage.Child && CxUtils.NotEmpty(action.Object.ChildClassCd) )
					{
						NameValueCollection nvc = action.Object.Repository.GetClassConsoleAttrList(action.Object.ChildClassCd);
						int objectImageIndex = CxUtils.ParseInt(nvc["IconIndex"],-1);
						if( objectImageIndex >= 0 )
						{
							imageFormAssemblyFolder = action.Object.GetApplication().Folder;
 							imageFormAssemblyName = nvc["ImageFormAssemblyName"];
							imageFormClassName = nvc["ImageFormClassName"];
							imageListName = nvc["IconImageListName"];
							imageIndex = objectImageIndex;
						}
					}
  
					imageIndex = m_ImageController.GetImageIndex(
						imageFormAssemblyFolder,
						imageFormAssemblyName,
						imageFormClassName,
						imageListName,
						imageIndex);
				}
			}

			return imageIndex;
		}

		/// <summary>
		/// Returns -1 for a null provider or item. The provider item's index is mapped through the
		/// controller only when both an image list and a controller exist; otherwise it is returned
		/// unchanged.
		/// </summary>
		protected int GetImageIndex(IxBarItemProvider barItemProvider, BarItem barItem)
		{
			if( barItemProvider == null || barItem == null )
			{
				return -1;
			}

			int imageIndex = barItem.ImageIndex;

			ImageList il = barItemProvider.GetProvidedBarItemsImageList();
			string ilName = barItemProvider.GetProvidedBarItemsImageListName();

			if( il != null && m_ImageController != null )
			{
				imageIndex = m_ImageController.GetImageIndex(
					barItemProvider,
					il,
					ilName,
					imageIndex);
			}

			return imageIndex;
		}

		/// <summary>
		/// ActionShortCut is first read as a Shortcut enum value and, when that fails, as a Keys
		/// combination wrapped in a BarShortcut. clearExistingShortCut decides whether an empty or
		/// unreadable attribute clears the item's shortcut: UpdateCreatedBarItem passes true, while
		/// UpdateBarItem passes false so that an existing shortcut survives.
		/// </summary>
		protected void SetShortCutFromAction(BarItem item, CxRepositoryAction action, bool clearExistingShortCut)
		{ 
			if( item != null && action != null )
			{
				string shortCut = action.GetAttr("ActionShortCut");
				if( CxUtils.NotEmpty(shortCut) )
				{
					Shortcut sc = CxWinUtils.GetShortcut(shortCut);
					BarShortcut bsc = null;

					if( sc == Shortcut.None )
					{
						Keys keys = CxWinUtils.GetKeys(shortCut);
						if( keys != Keys.None )
						{
							bsc = new BarShortcut(keys);
						}
					}

					if( sc != Shortcut.None )
					{
						item.ShortCut = sc;
					}
					else if( bsc != null )
					{
						item.ItemShortcut = bsc;
					}
					else if( clearExistingShortCut )
					{
						ClearItemShortCut(item);
					}
				}
				else if( clearExistingShortCut )
				{
					ClearItemShortCut(item);
				}
			}
		}

		/// <summary>
		/// Resets the Shortcut enum form only; ItemShortcut is not touched here.
		/// </summary>
		protected void ClearItemShortCut(BarItem item)
		{
			if( item != null )
			{
				item.ShortCut = Shortcut.None;
			}
		}

		/// <summary>
		/// A visible child reuses an item the controller already knows by code; otherwise a new
		/// item with a fresh id is created and registered as a child item. It is then linked under
		/// the sub-item unless it is already linked there.
		/// </summary>
		protected void AddChildActionItems(CxBarManagerController bmc, BarSubItem subItem, CxRepositoryAction action)
		{
			foreach( CxRepositoryAction childAction in action.Children )
			{
				if( ! childAction.IsHidden )
				{
					BarItem childItem = bmc.FindBarItem(childAction.Code);

					if( childItem == null )
					{
						childItem = CreateBarItem(childAction,bmc.GetNewItemId());
						bmc.AddChildItem(childItem);
					}

					if( CxWinUtils.FindBarItemLink(subItem.ItemLinks,childItem) == null )
					{
					    subItem.AddItem(childItem);
					}
				}
			}
		}

		/// <summary>
		/// Builds a replacement with the same Id, whose type (sub-item or button) follows
		/// HasVisibleChildren, and has the controller swap it in. Tag, set by CreateBarItem, is
		/// cleared again. Callers must go on with the returned item, since the old one has been
		/// replaced.
		/// </summary>
		protected BarItem UpdateChildHolderBarItem(CxBarManagerController bmc, BarItem item, CxRepositoryAction action)
		{
			BarItem newItem = CreateBarItem(action,item.Id);
			newItem.Tag = null;
			bmc.ReplaceBarItems(item,newItem);

			return newItem;
		}

		/// <summary>
		/// The object toolbar is hidden when it has no links, and the object sub-item is never
		/// shown when it is empty.
		/// </summary>
		protected void UpdateObjectMenu(string subItemCaption, Bar objectBar, BarSubItem objectSubItem)
		{ 
			objectBar.Visible = objectBar.ItemLinks.Count > 0;
			objectSubItem.Visibility = objectSubItem.ItemLinks.Count > 0 ? BarItemVisibility.Always : BarItemVisibility.Never;
			objectSubItem.Caption = subItemCaption;
		}

		/// <summary>
		/// Collects visible owner actions that are attached to the main menu and not already shown
		/// as original or child items. Each is resolved again through GetAction for its code.
		/// Global actions meeting the same rules are added after them unless their code is already
		/// in the table. The list is sorted only when a global action was added; otherwise the
		/// owner's order is kept.
		/// </summary>
		protected IList GetObjectActionList(CxBarManagerController bmc, IxRepositoryActionOwner obj)
		{
			ArrayList l = new ArrayList();

			if( obj != null )
			{
				Hashtable hActions = new Hashtable();

				foreach( CxRepositoryAction a in obj.GetActions() )
				{
					if( ! a.IsHidden )
					{
						if( bmc.FindOriginalBarItem(a.Code) == null )
						{
							if( bmc.FindAddedChildBarItem(a.Code) == null )
							{
								if( IsActionAttachedToMainMenu(a) )
								{ 
									CxRepositoryAction action = GetAction(a.Code);
									if( action != null )
									{
										l.Add(action);
										hActions[action.Code] = action;
									}
								}
							}
						}
					}
				}

				{
					bool hasGlobalActions = false;

					foreach( CxRepositoryAction a in obj.GetGlobalActions() )
					{
						if( ! hActions.ContainsKey(a.Code) && ! a.IsHidden && bmc.FindOriginalBarItem(a.Code) == null && bmc.FindAddedChildBarItem(a.Code) == null && IsActionAttachedToMainMenu(a) )
						{

							CxRepositoryAction action = GetAction(a.Code);

							if( action != null )
							{
								l.Add(action);
								hActions[action.Code] = action;

								hasGlobalActions = true;
							}
						}
					}

					if( hasGlobalActions )
					{
						return CxRepositoryAction.SortActionList(l);
					}
				}
			}

			return l;
		}

		/// <summary>
		/// Keeps visible provider sub and button items whose code is not already used by an
		/// original, child or object item and is not an action of obj.
		/// </summary>
		protected IList GetProviderBarItems(CxBarManagerController bmc, IxBarItemProvider barItemProvider, IxRepositoryActionOwner obj)
		{
			IList barItems = barItemProvider.GetProvidedBarItems();
			ArrayList l = new ArrayList();

			if( barItems != null )
			{
				string actionCode;

				foreach( BarItem item in barItems )
				{
					actionCode = GetActionCode(item);

					if( item.Visibility != BarItemVisibility.Never )
					{
						if( item is BarSubItem || item is BarButtonItem )
						{
							if( bmc.FindOriginalBarItem(actionCode) == null )
							{
								if( bmc.FindAddedChildBarItem(actionCode) == null )
								{
									if( bmc.FindAddedObjectBarItem(actionCode) == null )
									{
										if( obj == null || obj.FindAction(actionCode) == null )
										{
											l.Add(item);
										}
									}
								}
							}
						}
					}
				}
			}

			return l;
		}

		/// <summary>
		/// Does nothing unless this manager's controller holds object actions. When the object
		/// action list has changed, both object and provider items are removed, so the provider
		/// items are added again after the new object items. The object sub-item caption is updated
		/// at the end.
		/// </summary>
		protected void AddObjectActionItems(BarManager barManager, IxBarItemProvider barItemProvider)
		{ 
			CxBarManagerController bmc = GetBarManagerController(barManager);

			if( ! bmc.IsObjectActionsHolder )
			{
				return;
			}
			 
			IxRepositoryActionOwner obj = GetActionOwner();

			IList actions = GetObjectActionList(bmc,obj);

			bool isSame = bmc.CompareObjectActions(actions);
			if( ! isSame )
			{
				bmc.RemoveObjectItems();
				bmc.RemoveProviderItems(barItemProvider);
			}
 
			string groupCode = "";

			foreach( CxRepositoryAction action in actions )
			{ 
				if( ! isSame )
				{
					// New object items go into the object category. A child action is linked under
					// its parent sub-item first; failing that, under ActionMenuLocation; failing
					// that, at the end of the object sub-item.
					BarItem item = CreateBarItem(action,bmc.GetNewItemId());
					item.CategoryIndex = bmc.ObjectCategoryIndex;
  
					bmc.AddObjectItem(item);

					BarItemLink iLink = null;
					if( action.IsChild )
					{ 
						BarItem parentItem = bmc.FindBarItem(action.ParentCode);
						if( parentItem is BarSubItem )
						{
							iLink = ((BarSubItem)parentItem).AddItem(item);
 						}
					}

					if( iLink == null && action.HasNonEmptyAttr("ActionMenuLocation") )
					{ 
						iLink = InsertObjectActionMenuLink(bmc,action,item);
					}
					
					if( iLink == null )
					{
						iLink = bmc.ObjectSubItem.AddItem(item);
						// A separator starts each new group. Example: group codes A, A, B put
						// BeginGroup only on the third link; the first link never gets one,
						// because groupCode is still empty.
						iLink.BeginGroup = groupCode != "" && groupCode != action.GroupCode;
					}

					// The menu link is cleared so that toolbar placement starts from scratch.
					iLink = null;

					// Only items with an image, or whose action asks for toolbar text, appear on
					// the toolbar, and never those hidden there by ActionIsHiddenOnToolbar.
					if( item.ImageIndex >= 0 || GetIsTextDisplayedOnToolbar(action) )
					{
						if( ! IsActionHiddenOnMainToolbar(action) )
						{
							if( action.HasNonEmptyAttr("ActionMenuLocation") )
							{ 
								iLink = InsertObjectActionToolbarLink(bmc,action,item);
							}

							if( iLink == null )
							{
								iLink = bmc.ObjectToolbar.AddItem(item);
								iLink.BeginGroup = groupCode != "" && groupCode != action.GroupCode;
							}
						}
					}

					groupCode = action.GroupCode;
					UpdateMainMenuCustomCaptions(action,item);
				}
				else
				{
					BarItem item = bmc.FindAddedObjectBarItem(action.Code);

					UpdateCreatedBarItem(item,action);
					UpdateMainMenuCustomCaptions(action,item);
				}
			} 


			IList providerBarItems;

			if( barItemProvider != null )
			{
			    // With no active owner, no provider items are shown.
			    providerBarItems = (obj != null) ? GetProviderBarItems(bmc,barItemProvider,obj) : new ArrayList();
 
				isSame = bmc.CompareProviderItems(providerBarItems);
				if( ! isSame )
				{
					bmc.RemoveProviderItems(barItemProvider);
				}

				foreach( BarItem item in providerBarItems )
				{
					if( ! isSame )
					{
						BarItem newItem = CopyBarItem(bmc,barItemProvider,item);
						if( newItem != null )
						{ 
							newItem.CategoryIndex = bmc.ObjectCategoryIndex;
							newItem.Id = bmc.GetNewItemId();
							bmc.AddProviderItem(newItem); 

							// A provider item goes into the object menu only when it has a
							// caption, and onto the toolbar when it has an image or is an edit
							// item.
							if( item is BarSubItem || item is BarButtonItem )
							{
								if( CxUtils.NotEmpty(item.Caption) )
								{
									BarItemLink iLink = bmc.ObjectSubItem.AddItem(newItem);
									iLink.BeginGroup = barItemProvider.GetProvidedItemBeginGroup(item);
								}
							}

							if( newItem.ImageIndex >= 0 || item is BarEditItem )
							{
								BarItemLink iLink = bmc.ObjectToolbar.AddItem(newItem);
								iLink.BeginGroup = barItemProvider.GetProvidedItemBeginGroup(item);
							}
						
						}
					}
					else
					{
						// The copy is found by the source item's code and refreshed from it.
						BarItem newItem = bmc.FindAddedProviderBarItem(GetActionCode(item));
						UpdateCreatedBarItem(bmc,barItemProvider,newItem,item); 
					}
				}
			}
			else
			{
				bmc.RemoveProviderItems(barItemProvider);
				providerBarItems = new ArrayList();
			}

			{
				// Caption precedence: the provider's sub-item name, then the owner's object menu
				// name, then the current caption. The controller then applies its accelerator to
				// the result.
				string overridingSubItemCaption = bmc.ObjectSubItem.Caption;

				string providedSubItemName = (barItemProvider != null) ? barItemProvider.GetProvidedSubItemName() : null;
			
				if( CxUtils.IsEmpty(providedSubItemName) )
				{
					string sc = (obj != null) ? obj.GetObjectMenuName() : null;
					if( CxUtils.NotEmpty(sc) )
					{
						overridingSubItemCaption = sc;
					}
				}
				else
				{
					overridingSubItemCaption = providedSubItemName;
				}

				overridingSubItemCaption = bmc.GetAcceleratedObjectSubItemCaption(overridingSubItemCaption);
				UpdateObjectMenu(overridingSubItemCaption,bmc.ObjectToolbar,bmc.ObjectSubItem); 
			} 
		}

		/// <summary>
		/// Reads MenuSubItemName, MenuItemName, MenuItemPlacement and MenuBeginGroup from
		/// ActionMenuLocation. Placement "After" inserts after the named item, and any other value
		/// inserts before it. Example: links New, Open, Save with anchor Open give index 2 for
		/// "After", inserting before Save, or index 1 otherwise, inserting before Open. It returns
		/// null when a name, the sub-item or the anchor is missing, and the caller falls back to
		/// the default placement.
		/// </summary>
		protected BarItemLink InsertObjectActionMenuLink(CxBarManagerController bmc, CxRepositoryAction action, BarItem item)
		{
			NameValueCollection nvc = CxUtils.SplitNameValueCollection(action.GetAttr("ActionMenuLocation"));

			string menuSubItemName = nvc["MenuSubItemName"];
			string menuItemName = nvc["MenuItemName"];
			string menuItemPlacement = nvc["MenuItemPlacement"];
			bool menuBeginGroup = CxUtils.ParseBool(nvc["MenuBeginGroup"]);

			if( CxUtils.NotEmpty(menuSubItemName) && CxUtils.NotEmpty(menuItemName) )
			{
				bool isAfter = ( menuItemPlacement == "After" );

				BarItem iLink = bmc.FindBarItem(menuSubItemName);
				if( iLink is BarSubItem )
				{
					BarSubItem subItem = (BarSubItem)iLink;

					iLink = bmc.FindBarItem(menuItemName);
					if( iLink != null )
					{
						int index = -1;
						for(int i=0;i<subItem.ItemLinks.Count;i++)
						{
							BarItemLink iLink2 = (BarItemLink)subItem.ItemLinks[i];
							if( iLink2.Item == iLink )
							{
								if( isAfter )
								{
									index = i + 1;
									break;
								}
								else
								{
									index = i;
									break;
								}
							}
						}
 
						if( index >= 0 )
						{
							BarItemLink followingLink = null;

							// An index equal to the link count means the anchor is last and
							// "After" was asked, so the item is appended.
							if( index < subItem.ItemLinks.Count )
							{
								followingLink = subItem.ItemLinks[index];
							}

							BarItemLink newLink = null;

							if( followingLink != null )
							{
								newLink = subItem.InsertItem(followingLink,item);
							}
							else
							{
								newLink = subItem.AddItem(item);
							}

							if( newLink != null )
							{
								newLink.BeginGroup = menuBeginGroup;
							}

							return newLink;
						}
					}
				}
			}


			return null;
		}

		/// <summary>
		/// Looks up the toolbar by name in the manager's Bars and the anchor's link on it. "After"
		/// inserts before the next link, or appends when the anchor is last. It returns null when
		/// the toolbar, the anchor or its link is missing, and the caller then adds the item to the
		/// object toolbar.
		/// </summary>
		protected BarItemLink InsertObjectActionToolbarLink(CxBarManagerController bmc, CxRepositoryAction action, BarItem item)
		{
			NameValueCollection nvc = CxUtils.SplitNameValueCollection(action.GetAttr("ActionMenuLocation"));

			string toolBarName = nvc["ToolBarName"];
			string toolBarItemName = nvc["ToolBarItemName"];
			string toolBarItemPlacement = nvc["ToolBarItemPlacement"];
			bool toolBarBeginGroup = CxUtils.ParseBool(nvc["ToolBarBeginGroup"]);

			if( CxUtils.NotEmpty(toolBarName) && CxUtils.NotEmpty(toolBarItemName) )
			{
				bool isAfter = ( toolBarItemPlacement == "After" );

				Bar toolBar = bmc.BarManager.Bars[toolBarName];

				if( toolBar != null )
				{
					BarItem iLink = bmc.FindBarItem(toolBarItemName);
					BarItemLink iLink2 = CxWinUtils.FindBarItemLink(iLink,toolBar);

					if( iLink2 != null )
					{
						int index = toolBar.ItemLinks.IndexOf(iLink2);

						if( isAfter )
						{
							if( index >= 0 && index + 1 < toolBar.ItemLinks.Count )
							{
								iLink2 = toolBar.ItemLinks[index+1];
							}
							else
							{
								iLink2 = null;
							}
						}

						BarItemLink newLink = null;

						if( iLink2 != null )
						{
							newLink = toolBar.InsertItem(iLink2,item);
						}
						else
						{
							newLink = toolBar.AddItem(item);
						}

						if( newLink != null )
						{
							newLink.BeginGroup = toolBarBeginGroup;
						}

						return newLink;
					}
				}
			}


  
			return null;
		}

		/// <summary>
		/// A repository object that has already been disposed is treated as having no active owner.
		/// </summary>
		protected IxRepositoryActionOwner GetActionOwner()
		{
			IxRepositoryActionOwner obj = (m_Owner != null) ? m_Owner.GetActiveObject(null) : null;

			if( obj != null && obj is CxRepositoryObject && ((CxRepositoryObject)obj).IsDisposed )
			{
				obj = null;
			}

			return obj;
		}

		/// <summary>
		/// Same as the parameterless overload, but the owner may pick a different active object
		/// depending on the action code.
		/// </summary>
		protected IxRepositoryActionOwner GetActionOwner(string actionCd)
		{
			IxRepositoryActionOwner obj = (m_Owner != null) ? m_Owner.GetActiveObject(actionCd) : null;

			if( obj != null && obj is CxRepositoryObject && ((CxRepositoryObject)obj).IsDisposed )
			{
				obj = null;
			}

			return obj;
		}

 
		/// <summary>
		/// Resolves the code through the owner for that code, so the result can come from a
		/// different object than the active one; null when there is no owner.
		/// </summary>
		protected CxRepositoryAction GetAction(string actionCd)
		{
			IxRepositoryActionOwner obj = GetActionOwner(actionCd);

			if( obj == null )
			{
				return null;
			}

			return obj.FindAction(actionCd);
		}

		/// <summary>
		/// Refresh for an item that already exists. Unlike UpdateCreatedBarItem, it keeps the
		/// current image as fallback, keeps an existing shortcut when ActionShortCut is empty, and
		/// keeps the hint when the description is empty.
		/// </summary>
		protected void UpdateBarItem(BarManager barManager, BarItem item, CxRepositoryAction action)
		{
			item.Enabled = GetIsActionEnabled(action);
			item.Caption = action.MenuName;

			item.ImageIndex = GetImageIndex(action, item.ImageIndex); 

			item.ItemClick -= new ItemClickEventHandler(BarItemClick);

			if( ! action.HasVisibleChildren )
			{
				SetShortCutFromAction(item, action, false); 
				item.ItemClick += new ItemClickEventHandler(BarItemClick);
			}

			if( CxUtils.NotEmpty(action.Description) )
			{
				item.Hint = action.Description; 
			}

			UpdateCheckBoxItem(action,item);
 
			UpdateBarItemPaintStyle(item,action);
			UpdateMainMenuCustomCaptions(action,item);
		}

		/// <summary>
		/// Used when no owner supplies the action: the item comes from the repository-wide
		/// definition and is shown disabled. Callers check Repository.Actions.Contains first,
		/// because the indexer is used directly.
		/// </summary>
		protected void UpdateBarItem(BarManager barManager, BarItem item, string actionCd)
		{ 
			CxRepositoryAction action = this.Repository.Actions[actionCd];

			item.Enabled = false;
			item.Caption = action.MenuName;

			item.ImageIndex = GetImageIndex(action, item.ImageIndex); 

			item.ItemClick -= new ItemClickEventHandler(BarItemClick);
 
			item.ItemClick += new ItemClickEventHandler(BarItemClick);

			if( CxUtils.NotEmpty(action.Description) )
			{
				item.Hint = action.Description; 
			}

			UpdateCheckBoxItem(action,item);
 
			UpdateBarItemPaintStyle(item,action);
			UpdateMainMenuCustomCaptions(action,item);
		}

		/// <summary>
		/// Removes only the child items whose parent is Cut, Copy or Paste. They are collected
		/// first and removed in one call after the loop, so AddedChildItems is not changed while it
		/// is being enumerated.
		/// </summary>
		protected void RemoveClipboardChildItems(CxBarManagerController bmc)
		{
			ArrayList l = new ArrayList();

			foreach( object o in bmc.AddedChildItems )
			{
				BarItem item = (BarItem)o;
				CxRepositoryAction action = this.Repository.Actions.Find(GetActionCode(item));
				if( action != null && IsClipboardActionCode(action.ParentCode) )
				{
					l.Add(item);
				}
			}

			bmc.RemoveChildItems(l);
		}

		/// <summary>
		/// Locks on the bar manager, which FillPopupMenu also uses, so the two never work on the
		/// same manager at once. A full run brackets all changes in BeginUpdate/EndUpdate, with
		/// EndUpdate in finally. It drops every child item, refreshes each original item and then
		/// adds object and provider items. The clipboard-only run touches just the clipboard items
		/// and their children.
		/// </summary>
		public void SynchronizeBarManager(BarManager barManager, IxBarItemProvider barItemProvider, bool clipboardActionsOnly)
		{
			if( ! IsValidRepository  || barManager == null )
			{
				return;
			}
 
	  		lock( barManager )
			{
				if( ! clipboardActionsOnly )
				{
					CxWinUtils.BarManagerBeginUpdate(barManager);
				}

				try
				{
					CxBarManagerController bmc = GetBarManagerController(barManager); 

					if( ! clipboardActionsOnly )
					{ 
						bmc.RemoveChildItems();
					}
					else
					{ 
						RemoveClipboardChildItems(bmc);
					}

					IList barItems = (clipboardActionsOnly) ? bmc.ClipboardItems : bmc.BarItemsList;

					for(int i=0;i<barItems.Count;i++)
					{
						BarItem item = (BarItem)barItems[i];

						string actionCode = GetActionCode(item);
 
						if( this.Repository.Actions.Contains(actionCode) )
						{
							CxRepositoryAction action = GetAction(actionCode);

							if( action != null )
							{
								// Item type follows the action: a plain item whose action now has
								// visible children becomes a sub-item, and a sub-item whose action
								// has none becomes a plain item.
								if( action.HasVisibleChildren )
								{ 
									if( ! (item is BarSubItem) )
									{
										item = UpdateChildHolderBarItem(bmc,item,action); 
									}
 
									// The cast holds because the item was converted to a sub-item
									// just above when needed.
									AddChildActionItems(bmc,(BarSubItem)item,action); 
								}
								else if( item is BarSubItem )
								{ 
									item = UpdateChildHolderBarItem(bmc,item,action);
								}

								UpdateBarItem(barManager,item,action);

								// With ActionReflectHiddenStateInMainMenu, the action's hidden
								// state becomes the item's visibility; otherwise visibility is
								// left alone.
								if( GetIsHiddenStateReflectedInMenu(action) )
								{ 
									if( action.IsHidden )
									{
										item.Visibility = BarItemVisibility.Never;
									}
									else
									{
										item.Visibility = BarItemVisibility.Always;
									}
								}
							}
							else
							{
								// No active owner supplies this action, so the repository
								// definition is used and the item is shown disabled, and hidden
								// when the attribute asks for it.
								if( item is BarSubItem )
								{ 
									item = UpdateChildHolderBarItem(bmc,item,this.Repository.Actions[actionCode]); 
								}

 								UpdateBarItem(barManager,item,actionCode);

								if( GetIsHiddenStateReflectedInMenu(this.Repository.Actions[actionCode]) )
								{ 
									item.Visibility = BarItemVisibility.Never;
								}
							}

							// For Cut, Copy and Paste, the enabled state depends on the control
							// that PrileRexForm reports as focused, when that control handles
							// clipboard actions itself.
							if( IsClipboardActionCode(actionCode) )
							{
								Control c = PrileRexForm.ActiveFocusedControl;
								if( IsClipboardActionControl(c,actionCode) )
								{
									item.Enabled = IsClipboardActionEnabled(c,actionCode); 
								}
							}

							if( item.Enabled && IsPasteActionCode(actionCode) )
							{
								object data = null;
								try
								{
									// Clipboard.GetDataObject can throw, for example when another
									// process holds the clipboard; that case is treated like an
									// empty clipboard and disables Paste.
									data = Clipboard.GetDataObject();
								}
								catch
								{
									data = null;
								}
						
								if( data == null )
								{
									item.Enabled = false;
								}
							}
 
						}
					}

					if( ! clipboardActionsOnly )
					{
						AddObjectActionItems(barManager,barItemProvider);
					}
				}
				finally
				{
					if( ! clipboardActionsOnly )
					{
						 CxWinUtils.BarManagerEndUpdate(barManager);
					}
				}
			}
		}

		public void SynchronizeBarManager(BarManager barManager, IxBarItemProvider barItemProvider)
		{
			SynchronizeBarManager(barManager, barItemProvider, false);
		}

		public void SynchronizeBarManager(BarManager barManager)
		{
			SynchronizeBarManager(barManager, null);
		}

		public void SynchronizeClipboardActions(BarManager barManager)
		{
			SynchronizeBarManager(barManager, null, true);
		}

		public static string GetActionCode(BarItem barItem)
		{
			return CxBarManagerController.GetActionCode(barItem);
		}

 
		/// <summary>
		/// Only top-level items go into the popup menu, since children appear through their
		/// sub-item. Items whose action has ActionIsHiddenInContextMenu set to "Y" are left out.
		/// Every item's Tag must hold an action.
		/// </summary>
		protected IList GetBarItemsForPopupMenu(PopupMenu popupMenu)
		{
			ArrayList l = new ArrayList();

			foreach( BarItem item in popupMenu.Manager.Items )
			{
				CxRepositoryAction action = (CxRepositoryAction)item.Tag;
				if( ! action.IsChild && action.GetAttr("ActionIsHiddenInContextMenu") != "Y" )
				{
					l.Add(item);
				}
			}

			return l;
		}

		/// <summary>
		/// Compares by reference and position, so the same items in another order count as
		/// different.
		/// </summary>
		protected bool CompareBarItemsWithPopupMenuLinks(IList items, IList links)
		{
			if( items.Count != links.Count )
			{
				return false;
			}

			for(int i=0;i<items.Count;i++)
			{
				BarItem item = (BarItem)items[i];
				BarItemLink link = (BarItemLink)links[i];
				if( link.Item != item )
				{
					return false;
				}
			}

			return true;
		}

		public void FillPopupMenu(IxRepositoryActionOwner obj,PopupMenu popupMenu)
		{
			FillPopupMenu(obj,popupMenu,NxPopupMenuTarget.Object,null);
		}

		/// <summary>
		/// Skips a null owner or menu, a menu without a manager, and a disposed repository object.
		/// It fills the manager first, so the items exist before links are made. The links are
		/// rebuilt only when they no longer match the items one to one; otherwise only the
		/// context-menu captions are refreshed.
		/// </summary>
		public void FillPopupMenu(IxRepositoryActionOwner obj,PopupMenu popupMenu, NxPopupMenuTarget menuTarget, CxRepositoryObject gridParent)
		{
			if( obj == null || popupMenu == null || popupMenu.Manager == null )
			{
				return;
			}

			if( obj is CxRepositoryObject && ((CxRepositoryObject)obj).IsDisposed )
			{
				return;
			}

			BarManager barManager = popupMenu.Manager;

			lock( barManager )
			{  
				popupMenu.BeginUpdate();
				try
				{
					FillBarManager(obj,barManager,menuTarget,gridParent); 

					IList barItems = GetBarItemsForPopupMenu(popupMenu);

					bool isSame = CompareBarItemsWithPopupMenuLinks(barItems,popupMenu.ItemLinks);

					if( ! isSame )
					{
						ClearPopupMenu(popupMenu);

						m_PopupMenuList.Remove(popupMenu);
						m_PopupMenuList.Add(popupMenu);

						string groupCode = "";

						foreach( BarItem item in barItems )
						{
							CxRepositoryAction action = (CxRepositoryAction)item.Tag;
							BarItemLink link = popupMenu.AddItem(item);
							link.BeginGroup = groupCode != "" && groupCode != action.GroupCode;
							groupCode = action.GroupCode;
 
							UpdatePopupMenuCustomCaption(action,link);
						}
					}
					else
					{
						foreach( BarItemLink link in popupMenu.ItemLinks )
						{
							if( link.Item != null && link.Item.Tag != null )
							{
								CxRepositoryAction action = (CxRepositoryAction)link.Item.Tag;
								UpdatePopupMenuCustomCaption(action,link);
							}
						}
					}
				}
				finally
				{
					popupMenu.EndUpdate();
				}
			}
		}

		/// <summary>
		/// Returns the owner itself when it is a form, otherwise the form that contains it, and
		/// null when there is neither.
		/// </summary>
		protected virtual object GetBarItemClickLockObject()
		{
			if( m_Owner != null )
			{
				if( m_Owner is Form )
				{
					return m_Owner;
				}
				else if( m_Owner is Control )
				{
					return ((Control)m_Owner).FindForm();
				}
			}

			return null;
		}

		/// <summary>
		/// Runs only when CxWinUtils.LockBarItemClick accepts the lock object; the finally block
		/// releases it on every path, including the early return. Cut, Copy and Paste aimed at a
		/// control that handles them go straight to that control. Any other code is resolved
		/// through the owner and executed. Exceptions are passed to Application.OnThreadException
		/// instead of leaving the event handler.
		/// </summary>
		public void BarItemClick(object sender, ItemClickEventArgs e)
		{
			object lockObject = GetBarItemClickLockObject();
 
			if( e != null && e.Item != null && m_Owner != null && IsValidRepository && CxWinUtils.LockBarItemClick(lockObject) )
			{
				try
				{
					string cdAction = GetActionCode(e.Item); 
					if( IsClipboardActionCode(cdAction) )
					{
						Control c = PrileRexForm.ActiveFocusedControl;
						if( IsClipboardActionControl(c,cdAction) )
						{
							DoClipboardAction(c,cdAction);
							return;
						}
					}

					IxRepositoryActionOwner obj = m_Owner.GetActiveObject(cdAction); 
 
					if( obj != null )
					{  
						CxRepositoryAction action = obj.FindAction(cdAction);

						if( action != null )
						{
							DoAction(action);
						}
					}
 

				}
				catch(Exception ex)
				{
					Application.OnThreadException(ex);
				}
				finally
				{
					CxWinUtils.UnLockBarItemClick(lockObject);
				}
			}
		}

		public bool HasDefaultAction(IxRepositoryActionOwner obj)
		{
			return obj != null && obj.DefaultAction != null;
		}

		public void DoDefaultAction(IxRepositoryActionOwner obj)
		{ 
			if( obj != null && obj.DefaultAction != null )
			{
				DoAction(obj.DefaultAction);
			}
		}
 

		/// <summary>
		/// An action is attached unless ActionDoNotAttachToMainMenu is exactly "Y"; a null action
		/// is never attached.
		/// </summary>
		public static bool IsActionAttachedToMainMenu(CxRepositoryAction action)
		{
			return action != null && action.GetAttr("ActionDoNotAttachToMainMenu") != "Y";
		}

		/// <summary>
		/// True only when ActionIsHiddenOnToolbar is present and exactly "Y".
		/// </summary>
		public static bool IsActionHiddenOnMainToolbar(CxRepositoryAction action)
		{
			return action != null && action.HasAttr("ActionIsHiddenOnToolbar") && action.GetAttr("ActionIsHiddenOnToolbar") == "Y";
		}

		/// <summary>
		/// Action codes handled by the focused control rather than by a repository action.
		/// </summary>
		protected static string[] m_ClipboardActions = new string[]{"Cut","Copy","Paste"};

		/// <summary>
		/// Text boxes and TextEdit controls always handle clipboard actions. A grid handles one
		/// only when its inspector frame supplies no object for that action; a grid without a frame
		/// also counts as handling it.
		/// </summary>
		public bool IsClipboardActionControl(Control c, string actionCode)
		{
			if( c is TextBoxBase )
			{
				return true;
			}
			if( c is TextEdit )
			{
				return true;
			}
			else if( c is GridControl )
			{
				GridControl grid = (GridControl)c;

				CxAbstractInspectorFrame frame = CxAbstractInspectorFrame.FindInspector(grid);

				IxRepositoryActionOwner obj = (frame != null) ? frame.GetObjectForClipboardAction(GetActionOwner(actionCode),actionCode) : null;

				return obj == null;
			}

			return false;
		}

		protected void DoClipboardAction(Control c, string actionCode)
		{
			if( actionCode == "Cut" )
			{
				CutControlText(c);
			}
			else if( actionCode == "Copy" )
			{
				CopyControlText(c);
			}
			else if( actionCode == "Paste" )
			{
				PasteControlText(c);
			}
		}

		/// <summary>
		/// For a grid, Cut and Paste are always disabled and Copy is enabled only when the view has
		/// at least one row. Every other control and code is enabled.
		/// </summary>
		protected bool IsClipboardActionEnabled(Control c, string actionCode)
		{
			if( c is GridControl )
			{
				if( actionCode == "Cut" || actionCode == "Paste" )
				{
					return false;
				}
				else if( actionCode == "Copy" )
				{
					if( CxWinUtils.GetGridViewRowCount((GridControl)c) <= 0 )
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// For actions marked IsDisabledIfNotAssigned, the owner active for that code must itself
		/// hold the action. Repository objects and applications are checked through their Actions
		/// collections, and any other owner, including null, through action.Owner. Failing that
		/// gives false; otherwise the action's own IsEnabled decides.
		/// </summary>
		protected bool GetIsActionEnabled(CxRepositoryAction action)
		{
			if( action != null )
			{ 
				IxRepositoryActionOwner obj = GetActionOwner(action.Code);

				if( action.IsDisabledIfNotAssigned )
				{
					if( obj is CxRepositoryObject )
					{
						if( ! ((CxRepositoryObject)obj).Actions.Contains(action.Code) )
						{
							return false;
						}
					}
					else if( obj is CxRepositoryApplication )
					{
						if( ! ((CxRepositoryApplication)obj).Actions.Contains(action.Code) ) 
						{
							return false;
						}
					}
					else
					{
						if( action.Owner != obj )
						{
							return false;
						}
					}
				}

				return action.IsEnabled;
			}
			return false;
		}

		/// <summary>
		/// Only BarButtonItems can show a checked state; sub-items are left as they are.
		/// </summary>
		protected void UpdateCheckBoxItem(CxRepositoryAction action, BarItem item)
		{
			if( action != null && action.IsCheckBox && item is BarButtonItem )
			{
				BarButtonItem bbi = (BarButtonItem)item;
				bbi.ButtonStyle = BarButtonStyle.Check;
				bbi.Down = action.IsChecked;
			}
		}

		/// <summary>
		/// Grids are not handled here, matching IsClipboardActionEnabled, which disables Cut for
		/// grids.
		/// </summary>
		public static void CutControlText(Control c)
		{
			if( c is TextBoxBase )
			{
				((TextBoxBase)c).Cut();
			}
			else if( c is TextEdit )
			{
				((TextEdit)c).Cut();
			}
		}

		/// <summary>
		/// For a grid, only the focused cell is copied.
		/// </summary>
		public static void CopyControlText(Control c)
		{
			if( c is TextBoxBase )
			{
				((TextBoxBase)c).Copy();
			}
			else if( c is TextEdit )
			{
				((TextEdit)c).Copy();
			}
			else if( c is GridControl )
			{
				CxWinUtils.CopyFocusedGridCell((GridControl)c);
			}
		}

		public static void PasteControlText(Control c)
		{
			if( c is TextBoxBase )
			{
				((TextBoxBase)c).Paste();
			}
			else if( c is TextEdit )
			{
				((TextEdit)c).Paste();
			}
		}

		/// <summary>
		/// Exact, case-sensitive match against Cut, Copy and Paste.
		/// </summary>
		public static bool IsClipboardActionCode(string actionCode)
		{
			return Array.IndexOf(m_ClipboardActions,actionCode) >= 0;
		}

		public static bool IsClipboardAction(CxRepositoryAction action)
		{
			return action != null && IsClipboardActionCode(action.Code);
		}
 
		public static bool IsPasteActionCode(string actionCode)
		{
			return actionCode == "Paste";
		}

 

 	
		/// <summary>
		/// Needed for clicks to run: BarItemClick does nothing while it is null, and GetActionOwner
		/// then returns null.
		/// </summary>
		public IxActionControllerOwner Owner
		{
			get
			{
				return m_Owner;
			}
			set
			{
				m_Owner = value;
			}
		}

 
		public CxImageController ImageController
		{
			get
			{
				return m_ImageController;
			}
			set
			{
				m_ImageController = value;
			}
		}

		public CxRepository Repository
		{
			get
			{
				return m_Repository;
			}
			set
			{
				m_Repository = value;
			}
		}

		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
			}
		}
					   
		/// <summary>
		/// Clicks and synchronization do nothing unless a repository is set and not yet disposed.
		/// </summary>
		public bool IsValidRepository
		{
			get
			{
				return m_Repository != null && ! m_Repository.IsDisposed;
			}
		}

		/// <summary>
		/// Parent only when ActionGridTarget equals the enum name "Parent"; any other value, or
		/// none, gives Default.
		/// </summary>
		public static NxActionGridTarget GetGridTarget(CxRepositoryAction action)
		{
			if( action != null && action.FindAttr("ActionGridTarget") == NxActionGridTarget.Parent.ToString() )
			{
				return NxActionGridTarget.Parent;
			}
			else
			{
				return NxActionGridTarget.Default;
			}
		}

		public static bool GetIsHiddenStateReflectedInMenu(CxRepositoryAction action)
		{
			return action != null && CxUtils.ParseBool(action.FindAttr("ActionReflectHiddenStateInMainMenu"));
		}

		/// <summary>
		/// ActionCustomCaption is split into name-value pairs. MainMenu sets the caption of links
		/// inside sub-items or on the main menu bar, and ToolBar sets it on any other bar except
		/// the status bar. Only link captions change; the item caption stays as it is.
		/// </summary>
		protected void UpdateMainMenuCustomCaptions(CxRepositoryAction action, BarItem item)
		{
			string customCaption = action.FindAttr("ActionCustomCaption");

			if( CxUtils.NotEmpty(customCaption) )
			{
				NameValueCollection nvc = CxUtils.SplitNameValueCollection(customCaption);

				string mainMenuCustomCaption = nvc["MainMenu"];
				string toolbarCustomCaption = nvc["ToolBar"]; 

				if( mainMenuCustomCaption != null || toolbarCustomCaption != null )
				{
					foreach( BarItemLink iLink in item.Links )
					{
						BarLinksHolder iLink2 = CxWinUtils.GetBarLinksHolder(iLink);

						if( iLink2 is BarSubItem )
						{
							if( mainMenuCustomCaption != null )
							{
								iLink.Caption = mainMenuCustomCaption;
							}
						}
						else if( iLink2 is Bar )
						{
							Bar bar = (Bar)iLink2;
							if( bar.IsMainMenu && mainMenuCustomCaption != null )
							{ 
								iLink.Caption = mainMenuCustomCaption;
							}
							if( ! bar.IsMainMenu && ! bar.IsStatusBar && toolbarCustomCaption != null )
							{
								iLink.Caption = toolbarCustomCaption;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses the ContextMenu entry of ActionCustomCaption and changes only the link, so the item
		/// keeps its own caption elsewhere.
		/// </summary>
		protected void UpdatePopupMenuCustomCaption(CxRepositoryAction action, BarItemLink link)
		{
			string customCaption = action.FindAttr("ActionCustomCaption");

			if( CxUtils.NotEmpty(customCaption) )
			{
				NameValueCollection nvc = CxUtils.SplitNameValueCollection(customCaption);

				string contextMenuCustomCaption = nvc["ContextMenu"];

				if( CxUtils.NotEmpty(contextMenuCustomCaption) )
				{
					link.Caption = contextMenuCustomCaption;
				}
			}
		}
		   
		/// <summary>
		/// False when the object is null or does not have an action with that code.
		/// </summary>
		public static bool GetIsActionRedirectedToParent(CxRepositoryObject obj, string actionCode)
		{
			if( obj != null )
			{
				CxRepositoryAction action = obj.Actions.Find(actionCode);
				if( action != null )
				{
					return action.IsRedirectedToParent;
				}
			}

			return false;
		}
 
		/// <summary>
		/// The attribute must match an NxUseObjectImage name exactly. Anything else, or an action
		/// without an object, gives No.
		/// </summary>
		public static NxUseObjectImage GetIsObjectImageUsed(CxRepositoryAction action)
		{
			if( action != null && action.Object != null )
			{
			    string iu = action.FindAttr("ActionUseObjectImage");
			    if( CxUtils.NotEmpty(iu) )
			    {
				    foreach( NxUseObjectImage ui in Enum.GetValues(typeof(NxUseObjectImage)) )
				    {
					    if( ui.ToString() == iu )
					    {
						    return ui;
					    }
				    }
			    }
			}

			return NxUseObjectImage.No;
		}
	}
}
