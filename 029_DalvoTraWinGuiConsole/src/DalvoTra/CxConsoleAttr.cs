/* CxConsoleAttr.cs:  attributes supported by WinGuiConsole utility */

namespace DalvoTra
{
	namespace WinGuiConsole
	{
		/// <summary>
		/// Holds only public const string values. C# copies const values into every assembly that
		/// reads them, so a changed value here reaches other assemblies only after they are
		/// rebuilt. All the values are distinct, and any new constant must keep them distinct so
		/// that no two keys share the same text.
		/// </summary>
		public class CxConsoleAttr
		{
			public const string CONSOLE_CODE = "WinGuiConsole";
			/// <summary>
			/// This key and the three after it share the "IconIndex" suffix and differ only by
			/// their leading state word.
			/// </summary>
			public const string ICON_INDEX = "IconIndex";
			public const string CLOSED_ICON_INDEX = "ClosedIconIndex";
			public const string INVALID_ICON_INDEX = "InvalidIconIndex";
			public const string WARNING_ICON_INDEX = "WarningIconIndex";
			/// <summary>
			/// The image form class, assembly and image list keys here have action-specific
			/// counterparts further down, where an extra folder key is added.
			/// </summary>
			public const string IMAGE_FORM_CLASS_NAME = "ImageFormClassName";
			public const string IMAGE_FORM_ASSEMBLY_NAME = "ImageFormAssemblyName";
			public const string ICON_IMAGE_LIST_NAME = "IconImageListName";
			/// <summary>
			/// This and the next two constants form a folder, assembly-name and class-name set. The
			/// same three-part set repeats for children, property, property-page and editor
			/// inspectors, application events, actions, action image forms, action dialogs and
			/// property edit dialogs.
			/// </summary>
			public const string OBJECT_INSPECTOR_ASSEMBLY_FOLDER = "ObjectInspectorAssemblyFolder";
			public const string OBJECT_INSPECTOR_ASSEMBLY_NAME = "ObjectInspectorAssemblyName";
			public const string OBJECT_INSPECTOR_CLASS_NAME = "ObjectInspectorClassName";
			public const string CHILDREN_INSPECTOR_ASSEMBLY_FOLDER = "ChildrenInspectorAssemblyFolder";
			public const string CHILDREN_INSPECTOR_ASSEMBLY_NAME = "ChildrenInspectorAssemblyName";
			public const string CHILDREN_INSPECTOR_CLASS_NAME = "ChildrenInspectorClassName";
			public const string CHILDREN_INSPECTOR_IS_HIDDEN = "ChildrenInspectorIsHidden";
			public const string CHILDREN_INSPECTOR_POPUP_MENU = "ChildrenInspectorPopupMenu";
			public const string CHILDREN_INSPECTOR_COLUMN_NAMES = "ChildrenInspectorColumnNames";
			public const string PROPERTY_INSPECTOR_ASSEMBLY_FOLDER = "PropertyInspectorAssemblyFolder";
			public const string PROPERTY_INSPECTOR_ASSEMBLY_NAME = "PropertyInspectorAssemblyName";
			public const string PROPERTY_INSPECTOR_CLASS_NAME = "PropertyInspectorClassName";
			public const string PROPERTY_PAGE_INSPECTOR_ASSEMBLY_FOLDER = "PropertyPageInspectorAssemblyFolder";
			public const string PROPERTY_PAGE_INSPECTOR_ASSEMBLY_NAME = "PropertyPageInspectorAssemblyName";
			public const string PROPERTY_PAGE_INSPECTOR_CLASS_NAME = "PropertyPageInspectorClassName";
			/// <summary>
			/// The identifier says PROPERTY_EDITOR but the text begins with "ObjectPropertyEditor",
			/// so search by the string value, not the constant name, when tracing where this key
			/// appears.
			/// </summary>
			public const string PROPERTY_EDITOR_ASSEMBLY_FOLDER = "ObjectPropertyEditorAssemblyFolder";
			public const string PROPERTY_EDITOR_ASSEMBLY_NAME = "ObjectPropertyEditorAssemblyName";
			public const string PROPERTY_EDITOR_CLASS_NAME = "ObjectPropertyEditorClassName";
			public const string SHOW_DESC_IN_CHILD_INSPECTOR = "ShowDescInChildInspector";
			/// <summary>
			/// The abbreviation OBJ in the identifier is spelled out as "Object" in the value, and
			/// the same holds for the next constant.
			/// </summary>
			public const string SHOW_OBJ_DATE_IN_CHILD_INSPECTOR = "ShowObjectDateInChildInspector";
			public const string SHOW_OBJ_DATE_IN_OBJ_INSPECTOR = "ShowObjectDateInObjectInspector";
			public const string SHOW_STATE_IMAGE_IN_CHILD_INSPECTOR = "ShowStateImageInChildInspector";
			public const string IS_HIDDEN_IN_TREE = "IsHiddenInTree";
			public const string IS_LAST_TREE_LEVEL = "IsLastTreeLevel";
			public const string HIDDEN_PROPERTIES = "HiddenProperties";
			public const string VISIBLE_PROPERTIES = "VisibleProperties";
			/// <summary>
			/// APP in the identifier becomes "Application" in the value for this key and the next
			/// two.
			/// </summary>
			public const string APP_EVENTS_ASSEMBLY_FOLDER = "ApplicationEventsAssemblyFolder";
			public const string APP_EVENTS_ASSEMBLY_NAME = "ApplicationEventsAssemblyName";
			public const string APP_EVENTS_CLASS_NAME = "ApplicationEventsClassName";
			/// <summary>
			/// The action set lists class name, assembly name and folder in reverse order from the
			/// inspector sets above. Declaration order has no effect on the values.
			/// </summary>
			public const string ACTION_CLASS_NAME = "ActionClassName";
			public const string ACTION_ASSEMBLY_NAME = "ActionAssemblyName";
			public const string ACTION_ASSEMBLY_FOLDER = "ActionAssemblyFolder";
			public const string ACTION_ICON_INDEX = "ActionIconIndex";
			public const string ACTION_IMAGE_FORM_CLASS_NAME = "ActionImageFormClassName";
			public const string ACTION_IMAGE_FORM_ASSEMBLY_NAME = "ActionImageFormAssemblyName";
			public const string ACTION_IMAGE_FORM_ASSEMBLY_FOLDER = "ActionImageFormAssemblyFolder";
			public const string ACTION_IMAGE_LIST_NAME = "ActionImageListName";
			public const string ACTION_SHORT_CUT = "ActionShortCut";
			public const string ACTION_OBJECT_DIALOG_CLASS_NAME = "ActionObjectDialogClassName";
			public const string ACTION_OBJECT_DIALOG_ASSEMBLY_NAME = "ActionObjectDialogAssemblyName";
			public const string ACTION_OBJECT_DIALOG_ASSEMBLY_FOLDER = "ActionObjectDialogAssemblyFolder";
			public const string ACTION_DO_NOT_ATTACH_TO_MAIN_MENU = "ActionDoNotAttachToMainMenu";
			public const string ACTION_IS_HIDDEN_IN_CONTEXT_MENU = "ActionIsHiddenInContextMenu";
			public const string ACTION_IS_HIDDEN_IN_GRID_MENU = "ActionIsHiddenInGridMenu";
			public const string ACTION_IS_HIDDEN_ON_TOOLBAR = "ActionIsHiddenOnToolbar";
			public const string ACTION_MENU_LOCATION = "ActionMenuLocation";
			public const string ACTION_GRID_TARGET = "ActionGridTarget";
			public const string ACTION_SHOW_TEXT_ON_TOOLBAR = "ActionShowTextOnToolbar";
			/// <summary>
			/// The identifier ends in MENU but the value ends in "InMainMenu", so the two spellings
			/// differ.
			/// </summary>
			public const string ACTION_REFLECT_HIDDEN_STATE_IN_MENU = "ActionReflectHiddenStateInMainMenu";
			public const string ACTION_CUSTOM_CAPTION = "ActionCustomCaption";
			public const string ACTION_USE_OBJECT_IMAGE = "ActionUseObjectImage";
			public const string PROPERTY_EDIT_DIALOG_CLASS_NAME = "PropertyEditDialogClassName";
			public const string PROPERTY_EDIT_DIALOG_ASSEMBLY_NAME = "PropertyEditDialogAssemblyName";
			public const string PROPERTY_EDIT_DIALOG_ASSEMBLY_FOLDER = "PropertyEditDialogAssemblyFolder";
			public const string PROPERTY_IS_HIDDEN_IN_CHILDREN_INSPECTOR = "PropertyIsHiddenInChildrenInspector";
			public const string PROPERTY_IS_UP_DOWN_ARROW_HIDDEN = "PropertyIsUpDownArrowHidden";
			public const string PROPERTY_SPIN_EDIT_INCREMENT = "PropertySpinEditIncrement";
			public const string PROPERTY_GRID_COLUMN_FIXED_WIDTH = "PropertyGridColumnFixedWidth";
			/// <summary>
			/// Together with the preceding property keys, these names all start with "Property" in
			/// both identifier and value.
			/// </summary>
			public const string PROPERTY_GRID_COLUMN_ORDER = "PropertyGridColumnOrder";
		}
	}
}
