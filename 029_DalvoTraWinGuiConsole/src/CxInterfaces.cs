/*
 * Contracts that let the console's shared controls hand work to their owners. A grid editor asks
 * its IxGridEditorOwner for custom repository editors, per property or per object and property,
 * and reports each editor after creating it. Action dialogs edit one object or a list for a
 * repository action and return a bool. A help controller resolves and shows help for a form and
 * control. A bar item provider supplies items, images and a click handler for a BarManager and is
 * called back as each created item is initialised, updated or removed. A progress provider exposes
 * a control and its value, typed as object.
 */
using System;
using System.Windows.Forms;
using System.Collections;

using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole
{
    /// <summary>
    /// Implementers must be comparable, so collections of selectable wrappers can be sorted; Object
    /// holds the wrapped item.
    /// </summary>
    public interface IxSelectable : IComparable
    {
        object Object { get; set; }
    }

    public interface IxGridEditorOwner
    {
        RepositoryItem CreateCustomEditor(CxGridEditor sender, CxAbstractProperty prop);
        RepositoryItem CreateObjectCustomEditor(CxGridEditor sender, CxRepositoryObject obj, CxAbstractProperty prop);
        void DoAfterCreateEditor(CxGridEditor sender, CxRepositoryObject obj, CxAbstractProperty prop, RepositoryItem editor);
        NxGridEditorOwnerType GetOwnerType();
    	bool ReadOnly{get;}
    }

    public interface IxActionControllerOwner
    {
        IxRepositoryActionOwner GetActiveObject(string actionCode);
    }

	public interface IxMultiObjectActionDialog
	{
		bool Edit(IList objectList, CxRepositoryAction action);
	}

    public interface IxObjectActionDialog
    {
        bool Edit(CxRepositoryObject obj, CxRepositoryAction action);
    }

    public interface IxExpressionBuilderContainer
    {
        void BuildTree(TreeView tv);
        string GetNodeExpression(TreeNode node);
    }

    public interface IxPropertyEditDialog
    {
        bool Edit(object sender, CxAbstractProperty prop, object initialValue);
        object EditValue { get; }
    }

    public interface IxHelpController
    {
        CxHelpLocation GetHelpLocation(Form form, Control control, object contextObj, string contextCustomCode);
        string GetApplicationHelpFile();
        void ShowHelp(Form form, CxHelpLocation helpLoc);
    }

    public interface IxBarItemProvider
    {
        // provides some BarItems for insertion into BarManager

        IList GetProvidedBarItems();
        bool GetProvidedItemBeginGroup(BarItem item);
        string GetProvidedSubItemName();
        ItemClickEventHandler GetBarItemClickEventHandler();
   		ImageList GetProvidedBarItemsImageList();
    	string GetProvidedBarItemsImageListName();
        /// <summary>
        /// These callbacks receive the BarManager, the item created in it, and the provider's own
        /// item together.
        /// </summary>
        void DoProvidedItemInit(BarManager barManager, BarItem createdItem, BarItem providerItem);
        void DoProvidedItemUpdate(BarManager barManager, BarItem createdItem, BarItem providerItem);
        void DoProvidedItemRemove(BarManager barManager, BarItem createdItem, BarItem providerItem);
    }

    public interface IxProgressControlProvider
    {
        object GetProgressValue();
        void SetProgressValue(object val);
        Control GetProgressControl();
    }
}
