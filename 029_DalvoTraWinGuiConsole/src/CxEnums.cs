/*
 * Enumerations used by the console's forms, grids, inspectors, wizards and settings storage.
 * Several members are aliases that share another member's value: Opened equals Normal, Interactive
 * equals UserAction, SaveObjects equals BeforeSave, and ERROR and INFO equal Error and
 * Information. Because of this, a switch cannot list both names of a pair as separate cases, and
 * ToString on such a value may give either name.
 */
using System;

using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole
{
	public enum NxAboutDialogMode
	{
		FRAME
		,FORM
	}

    public enum NxActionGridTarget
    {
        Default
        ,Parent
    }

    public enum NxGenericColumnType
    {
    	Varchar
	    ,Number
    	,Date
    }

    public enum NxObjectText
    {
        Name
        ,DisplayName
        ,DisplayPath
    }

    public enum NxUseObjectImage 
    {
        No
        ,This
        ,Child
    }

    public enum NxObjectImageType
    {
        Normal
        ,Closed
        ,Invalid
        ,Warning
        ,Opened = Normal
    }

    public enum NxChangedDirection
    {
        Select
        ,UnSelect
    }

    public enum NxPopupMenuTarget
    {
        Object
        ,Grid
    }

    public enum NxValidateMode
    {
        UserAction,
        BeforeSave,
        Interactive = UserAction,
        SaveObjects = BeforeSave
    }

    public enum NxValidateResult
    {
        Ok
        ,Errors
        ,Warnings
    }

    public enum NxWizardCommand
    {
        Previous
        ,Next
        ,Finish
        ,Cancel
    }

    public enum NxModificationMode
    {
        Add
        ,ClearIf
        ,ClearAlways
    }

    public enum NxInspectorType
    {
        Unknown
        ,Object
        ,Children
        ,Property
    }
    
    public enum NxSelectMode
    {
    	Single
	    ,Multiple
    }

    public enum NxErrorType
    {
    	Error
	    ,Information
	    ,ERROR = Error
	    ,INFO = Information
    }

    public enum NxGridEditorOwnerType
    {
        ObjectInspector
        , ChildrenInspector
        , Custom
    }

    public enum NxStorageType
    {
        IniFile
        ,Registry
    }

    public enum NxStatusBarItemType
    {
        Text
        ,Progress
    }
}
