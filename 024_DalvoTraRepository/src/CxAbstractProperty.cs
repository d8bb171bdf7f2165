/*
 * Base class for one typed property value on a repository object: it holds the property's
 * descriptor, its owning object and a per-property state record, and sends every read and write
 * through overridable hooks. A static factory picks the concrete subclass from the descriptor's
 * property class code. Writes go through SetValue, which lets the owner transform, veto and
 * observe the change, and records the first pre-change value as the old value until Commit resets
 * the baseline. Edit, Cancel and Post form a separate snapshot cycle: Edit saves the current
 * value, Cancel restores it, and Post marks the edit as finished.
 */
using System;
using System.Data;
using System.Collections;
using System.Xml.Serialization;
using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	public abstract class CxAbstractProperty
	{
    public const string DEFAULT_PROPERTY_GROUP_NAME = "General";
    public const int DEFAULT_PROPERTY_GROUP_ORDER = 0;
	  /// <summary>
	  /// Descriptor supplying name, class codes, flags, caption, format and default value; most
	  /// getters below delegate to it, so it must be set before they are read.
	  /// </summary>
	  protected CxPropertyDesc m_Desc;
    /// <summary>
    /// Owning object, whose hooks can override captions, defaults, read-only and hidden state, and
    /// can transform or veto value changes.
    /// </summary>
    protected CxRepositoryObject m_Owner;
    /// <summary>
    /// Per-property mutable state: the modified and posted flags, the loading and cancelling
    /// guards, the modified flag saved by Edit, and the display order.
    /// </summary>
    protected CxPropertyBase m_PropertyBase;
	  
		#region Properties

    public string Name { get { return m_Desc.Name; } }
    public object Value { get { return GetValue(); } set { SetValue(value); } }
    public object OldValue { get { return GetOldValue(); } }
    public object DbValue { get { return GetDbValue(); } }
    public object SavedValue { get { return GetSavedValue(); } }
    public string StorableValue { get { return GetStorableValue(); } set { SetStorableValue(value); } }
    public bool IsModified { get { return m_PropertyBase.ValueModified; } }
    public bool IsObjectReference { get { return m_Desc.IsObjectReference; } }
    public bool IsStorable { get { return GetIsStorable(); } }
    public CxRepositoryObject Owner { get { return m_Owner; } }
    public bool IsReadOnly { get { return GetIsReadOnly(); } }
    public bool IsHidden { get { return GetIsHidden(); } }
    public bool IsMandatory { get { return GetIsMandatory(); } }
    public bool IsInLookupList { get { return GetIsInLookupList(); } }
    public bool IsCalculated { get { return GetIsCalculated(); } }
    public bool IsDescription { get { return GetIsDescription(); } }
    public bool IsLongText { get { return GetIsLongText(); } }
    public bool IsMemo { get { return m_Desc.IsMemo; } }
    public bool IsNotImported { get { return m_Desc.IsNotImported; } }
    public bool IsEmptyValueInList { get { return m_Desc.IsEmptyValueInList; } }
    public string DisplayText { get { return GetDisplayText(); } set { SetDisplayText(value); } }
    public short Order { get { return m_PropertyBase.Order; } set { m_PropertyBase.Order = value; } }
    public string Caption { get { return GetCaption(); } }
	  public string AssemblyName { get { return m_Desc.AssemblyName; } }
	  public string ClassCd { get { return m_Desc.ClassCd; } }
		public string PropertyClassCd { get { return m_Desc.PropertyClassCd; } }
	  public string DomainCd { get { return m_Desc.DomainCd; } }
	  public bool IsDomain { get { return CxUtils.NotEmpty(DomainCd); } }
		public string FormatString { get { return GetFormatString(); } }
		public string RefClassCd { get { return m_Desc.RefClassCd; } }
    public bool IsPredefined { get { return GetIsPredefined(); } }
    public CxRepository Repository { get { return Owner.Repository; } }
    public bool IsPosted { get { return m_PropertyBase.IsPosted; } }
    public bool IsChangedAfterEdit { get { return GetIsChangedAfterEdit(); } }
    public bool IsExistMinValue { get { return GetIsExistMinValue(); } }
    public bool IsExistMaxValue { get { return GetIsExistMaxValue(); } }
    public int DisplayWidth { get { return m_Desc.DisplayWidth; } }
    public int ValueLength { get { return GetValueLength(); } }
    public string GroupName { get { return GetGroupName(); } }
    public int GroupOrder { get { return GetGroupOrder(); } }
    public string Description { get { return GetDescription(); } }
    public bool IsNull { get { return GetIsNull(); } }
    public string DefaultValue { get { return GetDefaultValue(); } }

		#endregion

    /// <summary>
    /// The match is case-sensitive, so "String" gives CxStringProperty but "string" does not; any
    /// unlisted code, null included, falls to the default branch and throws ExException.
    /// </summary>
    protected internal static CxAbstractProperty Create(CxRepositoryObject owner, CxPropertyDesc desc)
    {
      switch(desc.PropertyClassCd)
      {
        case "String": return new CxStringProperty(owner, desc);
        case "Int32": return new CxInt32Property(owner, desc);
        case "Int64": return new CxInt64Property(owner, desc);
        case "Decimal": return new CxDecimalProperty(owner, desc);
        case "DateTime": return new CxDateTimeProperty(owner, desc);
        case "Date": return new CxDateProperty(owner, desc);
        case "Bool": return new CxBoolProperty(owner, desc);
        case "ObjectRef": return new CxObjectReferenceProperty(owner, desc);
        case "Domain": return new CxDomainProperty(owner, desc);
        case "Memo": return new CxMemoProperty(owner, desc);
        default: throw new ExException("Property class code '" + desc.PropertyClassCd + "' could not be found.");
      }
    }

    /// <summary>
    /// Storage slots each subclass provides for the current value, the value before the first
    /// uncommitted change, and the snapshot taken by Edit.
    /// </summary>
    protected abstract object InternalValue { get; set; }
    protected abstract object InternalOldValue { get; set; }
    protected abstract object InternalSavedValue { get; set; }

		protected CxAbstractProperty()
		{ 
		}
    public CxAbstractProperty(CxRepositoryObject owner)
      : this()
    {
      m_Owner = owner;
    }
		/// <summary>
		/// Builds a minimal descriptor from just a name, taking the class code from the owner and
		/// marking it as not an object reference, before applying any default.
		/// </summary>
		public CxAbstractProperty(CxRepositoryObject owner, string name)
		  : this(owner)
		{
      m_Desc = new CxPropertyDesc(owner.Repository);
      m_Desc.Name = name;
      m_Desc.IsObjectReference = false;
      m_Desc.ClassCd = owner.ClassCd;
      InitDefaultValue();
		}
		public CxAbstractProperty(CxRepositoryObject owner, CxPropertyDesc desc)
		  : this(owner)
		{
			// Init must run before InitDefaultValue, because the default is read from the
			// descriptor that Init stores.
			Init(desc);
			InitDefaultValue();
		}
    protected internal virtual void Dispose()
    {
    }
		
		/// <summary>
		/// Copies the descriptor's Order into the property state, so setting Order later changes
		/// only this property's state, not the descriptor.
		/// </summary>
		protected virtual void Init(CxPropertyDesc desc)  
		{
			m_Desc = desc;
      m_PropertyBase.Order = desc.Order;
		}
    /// <summary>
    /// Applies the default through InternalSetStorableValue, which skips owner hooks, the mandatory
    /// check and modified tracking, so a fresh property does not count as modified; an empty
    /// default leaves the internal value untouched.
    /// </summary>
    protected virtual void InitDefaultValue()
    {
      string defaultValue = GetDefaultValue();
      if (!CxUtils.IsEmpty(defaultValue))
        InternalSetStorableValue(defaultValue);
    }
    protected virtual string GetDefaultValue()
    {
      return m_Owner.GetPropertyDefaultValue(this, m_Desc.DefaultValue);
    }
		
    protected internal static string GetPropertyName(DataRow row)
    {
      return row["Property_Cd"].ToString();
    }
    /// <summary>
    /// Fills the key columns of a row shaped by CreateDataTable; Ref_Object_Id is written only for
    /// object-reference properties, from the storable value passed through
    /// CxUtils.GetValueForField, and is left unchanged otherwise.
    /// </summary>
    public void WriteValueToDataRow(DataRow row)
    {
      row["Object_Id"] = Owner.Id;
      row["Class_Cd"] = ClassCd;
      row["Property_Cd"] = Name;
      if (IsObjectReference)
        row["Ref_Object_Id"] = CxUtils.GetValueForField(StorableValue);
    }

    public static DataTable CreateDataTable() 
		{
      DataTable objectPropertyTab = new DataTable();
      objectPropertyTab.Columns.Add(new DataColumn("Object_Id", typeof(string)));
      objectPropertyTab.Columns.Add(new DataColumn("Class_Cd", typeof(string)));
      objectPropertyTab.Columns.Add(new DataColumn("Property_Cd", typeof(string)));
      objectPropertyTab.Columns.Add(new DataColumn("Ref_Object_Id", typeof(string)));
      return objectPropertyTab;
    }

    /// <summary>
    /// Subclasses return their value type; InternalSetValue converts incoming values to it and
    /// GetIsLongText checks it for string.
    /// </summary>
    public virtual Type GetValueType() { return typeof (object); }

		/// <summary>
		/// Calculated properties ignore the stored value and ask the owner on each read.
		/// </summary>
		protected virtual object GetValue()
    {
      if(IsCalculated)
        return GetCalculatedValue();
      return InternalGetValue();
    }
    protected virtual object InternalGetValue()
    { 
      return InternalValue;
    }
		protected virtual object GetOldValue()
		{
			return InternalOldValue;
		}
		protected virtual void SetOldValue(object val)
    {
			InternalOldValue = val;
		}
    protected virtual object GetSavedValue()
		{
			return InternalSavedValue;
		}
		protected virtual void SetSavedValue(object val)
    {
			InternalSavedValue = val;
		}

    /// <summary>
    /// Gives the value as it stands in the database: only for owners in the Modified or Deleted
    /// update state, returning OldValue when there are uncommitted changes and Value otherwise; any
    /// other update state yields null.
    /// </summary>
    protected object GetDbValue()
    {
      if (m_Owner.UpdateState == NxRepositoryObjectUpdateState.Modified
        || m_Owner.UpdateState == NxRepositoryObjectUpdateState.Deleted)
      {
        return IsModified ? OldValue : Value;
      }
      else
        return null;
    }

    protected virtual object GetCalculatedValue()
    {
			return m_Owner.GetPropertyCalculatedValue(this);
    }

    protected internal virtual void LoadValue(string storableValue)
    {
      // The LoadingValue flag marks the write as a load rather than an edit, and the finally
      // clears it even when conversion throws.
      m_PropertyBase.LoadingValue = true;
      try
      {
        InternalSetStorableValue(storableValue);
      }
      finally
      {
        m_PropertyBase.LoadingValue = false;
      }
    }

    /// <summary>
    /// Empty values become null, except an empty string kept as-is when GetValueType is string;
    /// values already of that type are stored directly; anything else goes through
    /// Convert.ChangeType, so with GetValueType Int32 the string "42" becomes 42 and "abc" throws
    /// FormatException.
    /// </summary>
    protected internal virtual void InternalSetValue(object objectValue)
    {
      if (CxUtils.IsEmpty(objectValue))
      {
        if (objectValue != null
          && GetValueType() == typeof(string)
          && objectValue.GetType() == typeof(string)
          && objectValue.ToString() == String.Empty)
        {
          InternalValue = objectValue;
        }
        else
          InternalValue = null;
      }
      else if (objectValue.GetType() == GetValueType())
      {
        InternalValue = objectValue;
      }
      else
      {
        InternalValue = Convert.ChangeType(objectValue, GetValueType());
      }
    }
    protected internal virtual void InternalSetStorableValue(string strValue)
    {
      InternalSetValue(strValue);
    }
    /// <summary>
    /// Order matters: the owner transforms the value, then may veto it, then the mandatory check
    /// runs, and only then is the value stored. Tracking compares the value read back after
    /// conversion with the pre-change value, so writing an equal value flags nothing and fires no
    /// event.
    /// </summary>
    protected virtual void SetValue(object objectValue, bool setStorable)
    {
      object oldValue = GetValue();
      //pokud je Property odkaz, object závsilej na globálních nastavench, pak v tét operaci dojde defakto ke zmn seetn mBj.
      //tata operace have bt ped CxObject::DoAllowPropertyChange.
      objectValue = m_Owner.ChangePropertyValue(this, objectValue);

      if (!m_Owner.AllowPropertyChange(this, oldValue, objectValue)) return;
      // The Cancelling guard lets Cancel restore an empty saved value into a mandatory property
      // without throwing.
      if (IsMandatory && CxUtils.IsEmpty(objectValue) && !m_PropertyBase.Cancelling)
        throw new ExRepositoryPropertyMandatoryException(this);

      if (setStorable)
        InternalSetStorableValue(CxUtils.Nvl(objectValue, "").ToString());
      else
        InternalSetValue(objectValue);
      if (!CxUtils.CompareObjects(GetValue(), oldValue))
      {
        // OldValue is captured only on the first change since the last Commit, so after A to B to
        // C it still holds A.
        if (!m_PropertyBase.ValueModified)
          SetOldValue(oldValue);
        SetValueModified(true);
        m_Owner.DoOnPropertyChanged(this, oldValue, objectValue);
      }
    }
    protected virtual void SetValue(object objectValue)
    {
      SetValue(objectValue, false);
    }
		
    public virtual void SetStorableValue(string stringValue)
    {
      SetValue(stringValue, true);
    }
		public virtual string GetStorableValue()
		{
			 return ToString();
		}

		public override string ToString()
		{
      return CxUtils.Nvl(GetValue(), "").ToString();
		}

    protected internal void SetValueModified(bool modified)
    {
      m_PropertyBase.ValueModified = modified;
    }

    protected virtual void Validate()
    { 
    }

    /// <summary>
    /// Accepts the current value as the new baseline: OldValue becomes it and the modified flag
    /// clears, so GetDbValue then returns the current value.
    /// </summary>
    protected internal void Commit()
    {
      SetOldValue(GetValue());
      SetValueModified(false);
    }

    
		protected virtual bool GetIsStorable()
		{
		  return !IsCalculated;
		}
		/// <summary>
		/// Calculated properties are read-only; otherwise the descriptor flag or a closed owner
		/// gives the proposed state, and the owner decides the final answer.
		/// </summary>
		protected virtual bool GetIsReadOnly()
		{
		  if(IsCalculated)
		    return true;
      bool readOnly = m_Desc.IsReadOnly || m_Owner.IsClosed;
			return m_Owner.GetIsPropertyReadOnly(this, readOnly);
		}
		protected virtual bool GetIsHidden()
		{
      // Two owner hooks run in sequence: the first maps the descriptor's hidden flag, the second
      // decides from that mapped value.
      bool hidden = m_Owner.GetPropertyMappedHiddenState(this, m_Desc.IsHidden);
			return m_Owner.GetIsPropertyHidden(this, hidden);
		}
    protected virtual bool GetIsInLookupList()
    {
      return m_Desc.IsInLookupList;
    }
		protected virtual string GetDisplayText()
		{
			return ToString();
		}
		protected virtual void SetDisplayText(string displayText)
		{
		  SetValue(displayText);
		}
    protected virtual string GetCaption()
    {
      return m_Owner.GetPropertyCaption(this, m_Desc.Caption);
    }
		protected virtual string GetFormatString()
		{
		  return m_Desc.FormatString;
		}
    protected virtual bool GetIsPredefined()
    {
      return false;
    }
		protected virtual bool GetIsMandatory()
		{
		  return m_Desc.IsMandatory;
		}
    /// <summary>
    /// Saves the current value and modified flag for Cancel and marks the edit as not yet posted.
    /// </summary>
    protected internal virtual void Edit()
    {
      SetSavedValue(GetValue());
      m_PropertyBase.SavedValueModified = m_PropertyBase.ValueModified;
      m_PropertyBase.IsPosted = false;
    }
    protected internal virtual void Post()
    {
      m_PropertyBase.IsPosted = true;
    }
    protected internal virtual void Cancel()
    {
      m_PropertyBase.Cancelling = true;
      try
      {
        // Restoring runs the full SetValue path, which may set the modified flag, so the flag
        // saved by Edit is reapplied afterwards.
        SetValue(GetSavedValue());
        SetValueModified(m_PropertyBase.SavedValueModified);
      }
      finally
      {
        m_PropertyBase.Cancelling = false;
      }
      m_PropertyBase.IsPosted = true;
    }
    protected bool GetIsChangedAfterEdit()
    {
      return !CxUtils.CompareObjects(GetValue(), GetSavedValue());
    }
    protected virtual bool GetIsExistMinValue()
    {
      return CxUtils.NotEmpty(m_Desc.MinValue);
    }
    protected virtual bool GetIsExistMaxValue()
    {
      return CxUtils.NotEmpty(m_Desc.MaxValue);
    }
    public string FindAttr(string attrName)
    {
      // Null means either no attribute collection or no such name; GetAttr turns it into an
      // exception and HasAttr into false.
      if (m_Desc.Attr == null) return null;
      return m_Desc.Attr[attrName];
    }
    public string GetAttr(string attrName)
    {
      string attrValue = FindAttr(attrName);
      if (attrValue == null)
        throw new ExRepositoryPropertyException(this, "Console attribute \"" + attrName + "\" not found.");
      return attrValue;
    }
    public bool HasAttr(string attrName)
    {
      return (FindAttr(attrName) != null);
    }
    public bool HasNotEmptyAttr(string attrName)
    {
      return HasAttr(attrName) && CxUtils.NotEmpty(GetAttr(attrName));
    }
    /// <summary>
    /// Fallback for mixed or non-comparable types: this property ranks first.
    /// </summary>
    protected virtual int CompareForSortNotNull(object value)
    {
      return -1;
    }
    /// <summary>
    /// Nulls sort last: null against a value gives 1, a value against null gives -1, two nulls 0.
    /// Two strings compare case-insensitively, so "abc" and "ABC" give 0; other values of one
    /// IComparable type use CompareTo.
    /// </summary>
    public virtual int CompareForSort(object value)
    {
      object propValue = GetValue();

      if (CxUtils.IsNull(propValue) && CxUtils.IsNull(value)) return 0;
      
      if (CxUtils.IsNull(propValue) && !CxUtils.IsNull(value)) return 1;

      if (!CxUtils.IsNull(propValue) && CxUtils.IsNull(value)) return -1;
      
      if (propValue.GetType() == typeof(string) && value.GetType() == typeof(string))
      {
        IComparer comp = CaseInsensitiveComparer.Default;
        return comp.Compare(propValue, value);
      }

      if (propValue.GetType() == value.GetType() && propValue is IComparable && value is IComparable)
      {
        return ((IComparable)propValue).CompareTo(value);
      }
      else
      {
        return CompareForSortNotNull(value);
      }
    }
    protected virtual bool GetIsCalculated()
    {
      return m_Desc.IsCalculated;
    }
    protected virtual string GetGroupName()
    {
      return CxUtils.Nvl(m_Desc.GroupName, DEFAULT_PROPERTY_GROUP_NAME);
    }
    protected virtual int GetGroupOrder()
    {
      // The group order goes through Nvl with 0 as fallback, then is cast to int.
      return (int)CxUtils.Nvl(m_Desc.GroupOrder, DEFAULT_PROPERTY_GROUP_ORDER);
    }
    protected virtual string GetDescription()
    {
      return CxRepositoryObject.ReplaceCaptionParams(Owner, m_Desc.Description);
    }
    protected virtual bool GetIsDescription()
    {
      return m_Desc.IsDescription;
    }
    protected virtual bool GetIsLongText()
    {
      // Long text needs both a long-text or memo flag and a string value type.
      return (m_Desc.IsLongText || m_Desc.IsMemo) && GetValueType() == typeof(string);
    }
    protected virtual bool GetIsNull()
    {
      return CxUtils.IsNull(Value);
    }

    /// <summary>
    /// Joins the class caption (only when non-empty and unlike the display name), the display name
    /// with ": ", and the caption or else the name; class "Order", display name "A1", caption
    /// "Date" gives "Order A1: Date".
    /// </summary>
    public string GetFullCaption() 
    { 
      return (CxUtils.NotEmpty(Owner.ClassCaption) && Owner.ClassCaption != Owner.DisplayName ? Owner.ClassCaption + " " : "")
        + (CxUtils.NotEmpty(Owner.DisplayName) ? Owner.DisplayName + ": " : "")
        + (CxUtils.NotEmpty(Caption) ? Caption : Name);
    }

    /// <summary>
    /// Writes the text directly, bypassing owner hooks, the mandatory check and modified tracking.
    /// </summary>
    public void UpdateStorableValue(string newValue)
    {
      InternalSetStorableValue(newValue);
    }
    /// <summary>
    /// A zero or negative descriptor length falls back to 2000.
    /// </summary>
    protected virtual int GetValueLength()
    {
      if (m_Desc.ValueLength > 0)
        return m_Desc.ValueLength;
      return 2000;
    }
	}
}
