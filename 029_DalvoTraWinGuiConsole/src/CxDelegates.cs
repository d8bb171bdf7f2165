/*
 * Declares the delegate types shared across the console. Some are callbacks that let a tree or
 * selection control ask its owner for an object's image index and text, the current selection, the
 * children of a tree level, and whether a level or object may be used. Others are event handler
 * signatures for selection, inspector-row and editor-value events.
 */
using System;
using System.Collections;

using DalvoTra.Utils;
using DalvoTra.Repository;

using DevExpress.XtraBars;

namespace DalvoTra.WinGuiConsole
{
    public delegate int DxGetObjectImageIndex(object obj);
    public delegate string DxGetObjectText(object obj);
    public delegate IList DxGetSelection();
    public delegate bool DxIsAvailableLevel(object obj);
    public delegate bool DxIsLastAvaliableLevel(object obj);
    public delegate bool DxIsClearParent(object obj);
    public delegate bool DxIsAllowAddAll(object obj);
    public delegate bool DxIsMayBeSelected(object obj);
    public delegate IList DxGetTreeLevel(object parent);

    /// <summary>
    /// This and DxBeforeObjectSelectedEventHandler take the same CxBeforeObjectSelectedEventArgs,
    /// so one handler method fits both.
    /// </summary>
    public delegate void DxBeforeExpandEventHandler(object sender, CxBeforeObjectSelectedEventArgs e);
    public delegate void DxBeforeObjectSelectedEventHandler(object sender, CxBeforeObjectSelectedEventArgs e);
    public delegate void DxAfterSelectionChangedEventHandler(object sender, CxAfterSelectionChangedEventArgs e);
    public delegate void DxChildInspectorRowChanged(object sender, CxChildInspectorRowChangedEventArgs e);
	public delegate void DxAfterSetEditorValueEventHandler(object sender, CxAfterSetEditorValueEventArgs e);

    public delegate DalvoTra.Utils.NxBoolEx DxHelpIndexAttributeMatch(string attrName, string attrValue);
    public delegate void DxApplyFilterDelegate();

    /// <summary>
    /// Arguments arrive as a params array, so a caller can pass any number of values of any type.
    /// </summary>
    public delegate void DxFormCallBackMethod(params object[] parameters);

    public delegate void CxActionEventHandler(object sender, CxActionEventArgs e);

    public delegate bool CxFixingDeedDelegate();
}
