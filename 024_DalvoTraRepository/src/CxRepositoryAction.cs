/*
 * Represents one action that belongs to a repository object, to an application, or only to an
 * action collection, and is built from a CxActionDesc. Each constructor assigns the owner fields,
 * runs Init, and then adds the action to the owning collection; Dispose removes it again. The
 * name, description and hidden and disabled state are recomputed on every read. Each starts from
 * descriptor flags and the object's state, then passes through per-action attributes, the owner's
 * overrides and an optional controller class loaded by reflection. Handlers are also found by
 * reflection and named "Do" plus the action code. Fixed-width string keys put rows and actions in
 * group and sequence order.
 */
using System;
using System.Data;
using System.Reflection;
using System.Collections;
using System.Collections.Specialized;

using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	public class CxRepositoryAction
	{
		/// <summary>
		/// Names of attributes read through FindAttr. Together, the three controller attributes
		/// pick the class whose GetActionState can override the hidden and disabled results.
		/// </summary>
		public const string ATTR_CONTROLLER_CLASS_NAME    = "ActionControllerClassName";
		public const string ATTR_CONTROLLER_ASSEMBLY_NAME = "ActionControllerAssemblyName";
		public const string ATTR_CONTROLLER_ASSEMBLY_FOLDER = "ActionControllerAssemblyFolder";
		public const string ATTR_IS_HIDDEN                = "ActionIsHidden";

		public const string GET_STATE_METHOD_NAME         = "GetActionState";
		// "public bool GetActionState(CxRepositoryAction action, NxActionState state, bool stateValue);" 

		public const string ACTION_HANDLER_METHOD_PREFIX  = "Do";
		// "public void ActionHandlerName(CxRepositoryAction action);"

		protected CxActionDesc                  m_Desc;
		/// <summary>
		/// Overrides for the descriptor's name and description; null means the descriptor value is
		/// used.
		/// </summary>
		protected string                        m_Name;
		protected string                        m_Description;
		/// <summary>
		/// Starts from the descriptor's checked flag, which the owner may change in Init; after
		/// that it changes only through IsChecked.
		/// </summary>
		protected bool                          m_IsChecked;
		protected CxRepository                  m_Repository;
		protected CxRepositoryObject            m_Object;
		protected CxRepositoryApplication       m_Application;
		protected IxRepositoryActionOwner       m_Owner;
		/// <summary>
		/// Per-action attribute overrides, created by SetAttr when first needed and consulted
		/// before the descriptor's attributes.
		/// </summary>
		protected NameValueCollection           m_Attr;
		/// <summary>
		/// Built on first access by GetChildren and reused on every later call.
		/// </summary>
		protected CxRepositoryActionCollection  m_Children;
		/// <summary>
		/// The collection this action joins when constructed and leaves in Dispose; it stays null
		/// if only the protected parameterless constructor runs.
		/// </summary>
		protected CxRepositoryActionCollection  m_OwnerCollection = null;
		protected Hashtable                     m_ExtendedProperties;
		/// <summary>
		/// Cached answer for HasChildren; Default means it has not been computed yet.
		/// </summary>
		protected NxBoolEx                      m_HasChildren = NxBoolEx.Default;

		// ---------- CONSTRUCTORS ----------

		protected CxRepositoryAction() : base()
		{
		}

		/// <summary>
		/// The object is both Object and Owner. m_Owner must be set before Init so the object can
		/// adjust the initial checked state, and the action is added to the object's Actions only
		/// after Init.
		/// </summary>
		protected internal CxRepositoryAction(CxRepositoryObject owner, CxActionDesc desc) : this()
		{
            m_Object          = owner;
			m_Owner           = owner;
			m_OwnerCollection = owner.Actions;
			m_Repository      = owner.Repository;
			Init(desc);
			m_OwnerCollection.Add(this);
		}

		/// <summary>
		/// For an action owned by an application, Object stays null, so every check that depends on
		/// the object is skipped.
		/// </summary>
		protected internal CxRepositoryAction(CxRepositoryApplication owner, DataRow descRow) : this()
		{
			m_Application     = owner;
			m_Owner           = owner;
			m_OwnerCollection = owner.Actions;
			m_Repository      = owner.Repository;
			CxActionDesc desc = new CxActionDesc(m_Repository);
			desc.Init(descRow);
			Init(desc);
			m_OwnerCollection.Add(this);
		}

		/// <summary>
		/// With no owner, Init keeps the descriptor's checked flag, and names and descriptions come
		/// back without owner adjustment.
		/// </summary>
		protected internal CxRepositoryAction(CxRepository repository, CxRepositoryActionCollection owner, DataRow descRow) : this()
		{
			m_OwnerCollection = owner;
			m_Repository      = repository;
			CxActionDesc desc = new CxActionDesc(m_Repository);
			desc.Init(descRow);
			Init(desc);
			m_OwnerCollection.Add(this);
		}

        /// <summary>
        /// Only unregisters from the owning collection; all fields keep their values.
        /// </summary>
        protected internal virtual void Dispose()
        {
            if (m_OwnerCollection != null)
            {
                m_OwnerCollection.Remove(this);
            }
        }

		protected void Init(CxActionDesc desc)
		{
			m_Desc = desc;
			m_IsChecked = m_Desc.IsChecked;
			if (m_Owner != null)
			{
				m_IsChecked = m_Owner.GetIsActionInitiallyChecked(this, m_IsChecked);
			}
		}

		// ---------- METHODS ----------

		public static string GetCode(DataRow row)
		{
			return row["Action_Cd"].ToString();
		}

		/// <summary>
		/// Zero-padding the numeric columns on the left makes string order match numeric order:
		/// "00009" sorts before "00010", whereas "9" would sort after "10". Rows end up ordered by
		/// group sequence, then group name, then action sequence, then code.
		/// </summary>
		protected internal static string GetSortKey(DataRow row)
		{
			return 
				CxUtils.FixedPadLeft (row["Action_Group_Sqk"].ToString(), '0',  5) + // 0   - 5 - numeric
				CxUtils.FixedPadRight(row["Action_Group_Name"].ToString(), ' ' , 20) + // 5   - 20 - char
				CxUtils.FixedPadLeft (row["Action_Sqk"].ToString(), '0' ,  5) + //25   - 5 - numeric
				CxUtils.FixedPadRight(row["Action_Cd"].ToString(), ' ', 20); //30   - 20 - char
		}

		/// <summary>
		/// Same layout as the row-based key but read from the descriptor, so sorted rows and sorted
		/// actions agree.
		/// </summary>
		protected internal string GetSortKey()
		{
			return 
				CxUtils.FixedPadLeft (m_Desc.GroupSqk.ToString(), '0',  5) + // 0   - 5 - numeric
				CxUtils.FixedPadRight(m_Desc.GroupName, ' ' , 20) + // 5   - 20 - char
				CxUtils.FixedPadLeft (m_Desc.Sqk.ToString(), '0' ,  5) + //25   - 5 - numeric
				CxUtils.FixedPadRight(m_Desc.Code, ' ', 20); //30   - 20 - char
		}

		/// <summary>
		/// Array.Sort(keys, rows) reorders the rows in place together with their keys; the ref
		/// array itself is not replaced.
		/// </summary>
		protected internal static void SortActionDescRows(ref DataRow[] rows)
		{
			string[] keys = new string[rows.Length];
			for (int i = 0; i < rows.Length; i++)
			{
				keys[i] = GetSortKey(rows[i]);
			}
			System.Array.Sort(keys, rows);
		}

		/// <summary>
		/// With two or more actions, returns a new sorted array and leaves the input list
		/// untouched. Otherwise it returns the same list, which may be null.
		/// </summary>
		public static IList SortActionList(IList actionList)
		{
			if ((actionList != null) && (actionList.Count > 1))
			{
				CxRepositoryAction[] array = new CxRepositoryAction[actionList.Count];
				actionList.CopyTo(array, 0);
				string[] keys = new string[array.Length];
				for (int i = 0; i < array.Length; i++)
				{
					keys[i] = array[i].GetSortKey();
				}
				System.Array.Sort(keys, array);
				return array;
			}
			else
			{
				return actionList;
			}
		}

		// ---------- GETTERS AND SETTERS BODY ----------

		protected string GetName()
		{
		    // Removes every '&' from the replaced name; MenuName keeps them.
		    return GetCleanedName(GetReplacedName(GetOriginalName()));
		}

		protected void SetName(string value)
		{
			m_Name = value;
		}

		protected string GetMenuName()
		{
			return GetReplacedName(GetOriginalName());
		}

		protected string GetReplacedName(string name)
		{
			return CxRepositoryObject.ReplaceCaptionParams(m_Object, name);
		}

		protected string GetCleanedName(string name)
		{
		    return name == null ? null : name.Replace("&", "");
		}

		protected string GetOriginalName()
		{
			// A name set through Name takes precedence over the descriptor's, and the owner then
			// gets the last word.
			string res = m_Name != null ? m_Name : m_Desc.Name;
			if (m_Owner == null)
			{
				return res;
			}
			return m_Owner.GetActionName(this, res);
		}

		protected string GetDescription()
		{
		    return CxRepositoryObject.ReplaceCaptionParams(m_Object, GetOriginalDescription());
		}

		protected void SetDescription(string value)
		{
			m_Description = value;
		}

		protected string GetOriginalDescription()
		{
			string res = m_Description != null ? m_Description : m_Desc.Description;
			if (m_Owner == null)
			{
				return res;
			}
			return m_Owner.GetActionDescription(this, res);
		}

		protected bool GetIsHidden()
		{
		    // Hidden if the descriptor hides it, if the launch mode is anything but Immediate, or
		    // if the read-only state is Hidden on a permanently read-only object.
		    bool res = m_Desc.IsActionHidden || m_Desc.IsHidden || (m_Desc.LaunchMode != NxActionLaunchMode.Immediate)
		        || ((ReadOnlyState == NxActionReadOnlyState.Hidden) && (Object != null) && Object.IsPermanentReadOnly);

			// A closed object hides the action only when its closed-state setting is Default.
			if(!res && (Object != null) && Object.IsClosed && (m_Desc.StateForClosed == NxActionStateForClosed.Default))
				res = true;

			// An explicit ActionIsHidden attribute overrides the result so far: "Y" hides, "N"
			// shows, and any other value leaves it unchanged.
			if(HasAttr(ATTR_IS_HIDDEN))
			{
				string attrVal = GetAttr(ATTR_IS_HIDDEN);
				if(attrVal == "Y")
					res = true;
				else if(attrVal == "N")
					res = false;
			}

		    // The owner may override next. The controller runs last, so its answer is applied on
		    // top of the owner's.
		    res = m_Owner == null ? res : m_Owner.GetActionState(this, NxRepositoryActionState.Hidden, res);

			NxBoolEx resEx = GetControllerActionState(NxRepositoryActionState.Hidden, res);
		    res = resEx.GetBool(res);

            return res;
		}

		protected bool GetIsDisabled()
		{
			// Because && binds tighter than ||, this reads: descriptor-disabled, or Disabled
			// read-only state on a permanently read-only object, or disabled-for-locked on an
			// object locked by another user.
			bool res = (m_Desc.IsDisabled ||
			            (ReadOnlyState == NxActionReadOnlyState.Disabled) && (Object != null) && Object.IsPermanentReadOnly
			            || (IsDisabledForLocked && (Object != null) && Object.IsLockedByAnotherUser));

			// A closed object disables the action only when its closed-state setting is Disabled.
			if(!res && (Object != null) && Object.IsClosed && (m_Desc.StateForClosed == NxActionStateForClosed.Disabled))
				res = true;

		    res = m_Owner == null ? res : m_Owner.GetActionState(this, NxRepositoryActionState.Disabled, res);

			NxBoolEx resEx = GetControllerActionState(NxRepositoryActionState.Disabled, res);
			res = resEx.GetBool(res);

            return res;
		}

		/// <summary>
		/// An override that is null falls through to the descriptor's attributes. The method
		/// returns null when neither source has the name.
		/// </summary>
		public string FindAttr(string attrName)
		{
			string val = null;
			if(m_Attr != null)
			{
				val = m_Attr[attrName];
				if(val != null)
					return val;
			}
			return m_Desc.Attr[attrName];
		}

		/// <summary>
		/// Throws only when the attribute is absent; an empty value is returned as it is.
		/// </summary>
		public string GetAttr(string attrName)
		{
			string val = FindAttr(attrName);

			if(val == null)
				throw new ExRepositoryActionException(this, "Console attribute \"" + attrName + "\" not found.");

			return val;
		}

		public void SetAttr(string attrName, string newValue)
		{
			// Stores an override only when the value differs from the current effective one, so
			// the override collection is created only when needed. A stored null counts as absent
			// in FindAttr, so the descriptor value shows through again.
			if(FindAttr(attrName) != newValue)
			{
				if(m_Attr == null)
					m_Attr = new NameValueCollection();
				m_Attr[attrName] = newValue;
			}
		}

		public bool HasAttr(string attrName)
		{
			return FindAttr(attrName) != null;
		}

		public bool HasNonEmptyAttr(string attrName)
		{
			return FindAttr(attrName).NotEmpty();
		}

		/// <summary>
		/// Returns Default unless the controller class name is non-empty and the assembly name and
		/// folder attributes exist. Each IsHidden or IsDisabled read therefore creates a new
		/// controller instance. Its GetActionState must take (CxRepositoryAction,
		/// NxRepositoryActionState, bool) and return bool; otherwise ExRepositoryActionException is
		/// thrown.
		/// </summary>
		protected NxBoolEx GetControllerActionState(NxRepositoryActionState state, bool stateValue)
		{
			NxBoolEx result = NxBoolEx.Default;
			if (HasAttr(ATTR_CONTROLLER_CLASS_NAME) && GetAttr(ATTR_CONTROLLER_CLASS_NAME).NotEmpty()
				&& HasAttr(ATTR_CONTROLLER_ASSEMBLY_NAME) && HasAttr(ATTR_CONTROLLER_ASSEMBLY_FOLDER))
			{
				string className = GetAttr(ATTR_CONTROLLER_CLASS_NAME);
				string assemblyName = GetAttr(ATTR_CONTROLLER_ASSEMBLY_NAME);
				string assemblyFolder = GetAttr(ATTR_CONTROLLER_ASSEMBLY_FOLDER);

				object instance = CxUtils.CreateInstance(assemblyFolder, assemblyName, className);
				MethodInfo getStateMethod = instance.GetType()
					.GetMethod(GET_STATE_METHOD_NAME,
					           BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static,
					           null,
					           new Type[] {typeof (CxRepositoryAction), typeof (NxRepositoryActionState), typeof (bool)},
					           null);
				if (getStateMethod == null)
				{
					throw new ExRepositoryActionException(this, "Action handler \""
						+ GET_STATE_METHOD_NAME + "\" is not found in class \"" + className + "\", assembly \"" + assemblyName + "\", folder \"" + assemblyFolder + "\".");
				}
				// The binding flags also match a static method, and Invoke ignores the instance
				// for static methods.
				object methodResult = getStateMethod.Invoke(instance, new object[] {this, state, stateValue});
				if (!(methodResult is bool))
				{
					throw new ExRepositoryActionException(this, "Invalid return result of action handler \"" +
						GET_STATE_METHOD_NAME + "\", class \"" + className + "\", assembly \"" + assemblyName + "\", folder \"" + assemblyFolder + "\".");
				}
				result = ((bool)methodResult) ? NxBoolEx.True : NxBoolEx.False;
			}
			return result;
		}

		/// <summary>
		/// Returns without doing anything when the action is not executable. Otherwise the class
		/// must have a public method named "Do" plus the code that takes one CxRepositoryAction;
		/// for example, code "Save" needs DoSave. The instance is disposed even when the lookup or
		/// the handler throws.
		/// </summary>
		public void InvokeActionHandler(string className, string assemblyName, string assemblyFolder)
		{
			if(!GetIsExecutable())
				return;

			object instance = CxUtils.CreateInstance(assemblyFolder, assemblyName, className);
			try
			{
				string handlerName = ACTION_HANDLER_METHOD_PREFIX + Code;
				MethodInfo handlerMethod = instance.GetType()
					.GetMethod(handlerName,
					           BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static,
					           null,
					           new Type[] {typeof (CxRepositoryAction)},
					           null);
			    if (handlerMethod == null)
			    {
			        throw new ExRepositoryActionException(this, "Action handler \"" + handlerName + "\" is not found in class \""
			                                                  + className + "\", assembly \"" + assemblyName + "\", folder \""
			                                                  + assemblyFolder
			                                                  + "\".");
			    }
			    handlerMethod.Invoke(instance, new object[] {this});
			}
			finally
			{
				CxUtils.DisposeObject(instance);
			}

		}

		/// <summary>
		/// Both parts are recomputed on each read, which can reach the owner and the controller.
		/// </summary>
		protected bool GetIsEnabled()
		{
		    return (!IsDisabled && !IsHidden);
		}

		protected bool GetIsExecutable()
		{
		    // A disabled action still runs when its launch mode is anything other than OnDemand;
		    // for example, a disabled Immediate action is executable.
		    return (IsEnabled || (LaunchMode != NxActionLaunchMode.OnDemand));
		}

        protected bool GetIsValidForChildren()
        {
            return m_Desc.IsValidForChildren;
        }

		protected bool GetIsDisabledIfNotAssigned()
		{
		    return m_Desc.IsDisabledIfNotAssigned;
		}

		protected NxActionStateForClosed GetStateForClosed()
		{
		    return m_Desc.StateForClosed;
		}

		/// <summary>
		/// Scans the owner's actions for another action whose ParentCode equals this Code, stops at
		/// the first match and caches the answer. An action without an owner has no children.
		/// </summary>
		protected bool GetHasChildren()
		{
            if (m_HasChildren == NxBoolEx.Default)
            {
            	m_HasChildren = NxBoolEx.False;
            	if (Owner != null)
            	{
            		foreach (CxRepositoryAction action in Owner.GetActions())
            		{
            			if(action != this && action.ParentCode == Code)
            			{
            				m_HasChildren = NxBoolEx.True;
            				break;
            			}
            		}
            	}
            }
            return m_HasChildren.GetBool();
		}

		protected bool GetHasVisibleChildren()
		{
		    // HasChildren is checked first, which skips building the Children collection when
		    // there are none.
		    return HasChildren && GetHasVisibleChildrenIfHasChildren();
		}

	    private bool GetHasVisibleChildrenIfHasChildren()
	    {
	        // Returns true at the first child that is not hidden.
	        foreach(CxRepositoryAction action in Children)
	        {
	            if(!action.IsHidden)
	                return true;
	        }
	        return false;
	    }

	    /// <summary>
	    /// Collects every other owner action whose ParentCode equals this Code.
	    /// </summary>
	    protected CxRepositoryActionCollection GetChildren()
		{
		    if (m_Children == null)
		    {
		        m_Children = new CxRepositoryActionCollection();
		        if (Owner != null)
		        {
		            foreach (CxRepositoryAction action in Owner.GetActions())
		            {
		                if ((action != this) && (action.ParentCode == Code))
		                {
		                    m_Children.Add(action);
		                }
		            }
		        }
		    }
		    return m_Children;
		}

		/// <summary>
		/// For callers that need an object; application and ownerless actions have no Object and
		/// throw here.
		/// </summary>
		public CxRepositoryObject GetObjectOrThrow()
		{
			if (Object == null)
			{
				throw new ExRepositoryActionException(this, "Repository object action owner is empty");
			}
			return Object;
		}

		protected bool GetIsNameContainsPlaceholders()
		{
		    return CxRepositoryObject.ContainsPlaceholders(OriginalName);
		}

		protected bool GetIsNameContainsClassCaption()
		{
		    // Returns exactly the placeholder test on the original name.
		    return IsNameContainsPlaceholders;
		}

        public bool IsActionCode(string actionCd)
        {
            // Looks in the repository-wide action collection, not in this action's owner.
            return Repository.Actions.Contains(actionCd);
        }

		// ---------- PROPERTIES DECLARATION ----------

		public string Code
		{
			get { return m_Desc.Code; }
		}

		public string Name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		public string OriginalName
		{
			get { return GetOriginalName(); }
		}

		public string MenuName
		{
			get { return GetMenuName(); }
		}

		public string Description
		{
			get { return GetDescription(); }
			set { SetDescription(value); }
		}

		public string GroupCode
		{
			get { return m_Desc.GroupCode; }
		}

		public string GroupName
		{
			get { return m_Desc.GroupName; }
		}

		public string ParentCode
		{
			get { return m_Desc.ParentCode; }
		}

		public bool IsHidden
		{
			get { return GetIsHidden(); }
		}

		public bool IsDisabled
		{
			get { return GetIsDisabled(); }
		}

		public bool IsEnabled
		{
			get { return GetIsEnabled(); }
		}

		public bool IsValidForChildren
		{
			get { return GetIsValidForChildren(); }
		}

		public bool IsDisabledIfNotAssigned
		{
			get { return GetIsDisabledIfNotAssigned(); }
		}

		public NxActionStateForClosed StateForClosed
		{
			get { return GetStateForClosed(); }
		}

		public CxRepositoryObject Object
		{
			get { return m_Object; }
		}

		public CxRepositoryApplication Application
		{
			get { return m_Application; }
		}

		public IxRepositoryActionOwner Owner
		{
			get { return m_Owner; }
		}

		public CxRepository Repository
		{
			get { return m_Repository; }
		}

		public NxActionLaunchMode LaunchMode
		{
			get { return m_Desc.LaunchMode; }
		}

		public bool IsChild
		{
			// Any action with a non-empty ParentCode counts as a child.
			get { return ParentCode.NotEmpty(); }
		}

		public bool HasChildren
		{
			get { return GetHasChildren(); }
		}

        public bool HasVisibleChildren
        {
            get { return GetHasVisibleChildren(); }
        }

        public CxRepositoryActionCollection Children
		{
			get { return GetChildren(); }
		}

		public bool IsNameContainsPlaceholders
		{
		    get { return GetIsNameContainsPlaceholders(); }
		}

		public bool IsNameContainsClassCaption
		{
			get { return GetIsNameContainsClassCaption(); }
		}

		public Hashtable ExtendedProperties
		{
			get
			{
				// Created on first access, so actions that never use extended properties never
				// allocate the table.
				if (m_ExtendedProperties == null)
				{
					m_ExtendedProperties = new Hashtable();
				}
				return m_ExtendedProperties;
			}
		}

		public NxActionReadOnlyState ReadOnlyState
		{
			get { return m_Desc.ReadOnlyState; }
		}

		public bool IsCheckBox
		{
			get { return m_Desc.IsCheckBox; }
		}

		public bool IsChecked
		{
			get { return m_IsChecked; }
			set { m_IsChecked = value; }
		}

	    public bool IsRedirectedToParent
	    {
	        get { return m_Desc.IsRedirectedToParent; }
	    }

		public bool IsDisabledForLocked
		{
			get { return m_Desc.IsDisabledForLocked; }
		}

	}
}
