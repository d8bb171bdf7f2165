/*
 * Describes one property of a repository class, filled from a metadata DataRow by Init. Init
 * copies text columns through ToString and turns flag columns into booleans. It converts the order
 * and group order with Convert, and parses display width and value length with a fallback of 0.
 * Last, it asks the owning CxRepository for the property's console attributes, keyed by property
 * class, owning class and property name. It must do that after those three fields are set, which
 * the order of its steps ensures.
 */
using System;
using System.Data;
using System.Collections.Specialized;

namespace DalvoTra.Repository
{
public class CxPropertyDesc
{
	protected CxRepository m_Repository;

	public CxPropertyDesc(CxRepository r)
	{
		m_Repository = r;
	}

	public void Init(DataRow row)
	{
		ClassCd = row["Class_Cd"].ToString();
		Name = row["Property_Cd"].ToString();
		// Convert.ToInt16 throws on DBNull or non-numeric text, unlike the ParseInt calls below,
		// so Property_Sqk must hold a number within short range.
		Order = Convert.ToInt16(row["Property_Sqk"]);
		PropertyClassCd = row["Property_Class_Cd"].ToString();
		GroupName = row["Property_Group_Cd"].ToString();
		// Group order likewise has no fallback and must be a number that fits an int.
		GroupOrder = Convert.ToInt32(row["Property_Group_Sqk"]);
		Description = row["Property_Desc"].ToString();
		RefClassCd = row["Ref_Class_Cd"].ToString();
		// Only an exact "Y" counts as true. "y", "N", empty text and DBNull, whose ToString is
		// empty, all give false; the same holds for every flag below.
		IsObjectReference = row["Is_Object_Ref"].ToString() == "Y";
		DefaultValue = row["Default_Value"].ToString();
		Caption = row["Property_Caption"].ToString();
		AssemblyName = row["Property_Class_Assembly"].ToString();
		IsReadOnly = row["Is_Read_Only"].ToString() == "Y";
		IsHidden = row["Is_Hidden"].ToString() == "Y";
		IsInLookupList = row["Is_In_Lookup_List"].ToString() == "Y";
		IsMandatory = row["Is_Mandatory"].ToString() == "Y";
		IsCalculated = row["Is_Calculated"].ToString() == "Y";
		IsDescription = row["Is_Description"].ToString() == "Y";
		IsLongText = row["Is_Long_Text"].ToString() == "Y";
		IsMemo = row["Is_Memo"].ToString() == "Y";
		IsNotImported = row["Is_Not_Imported"].ToString() == "Y";
		IsEmptyValueInList = row["Is_Empty_Value_In_List"].ToString() == "Y";
		DomainCd = row["Domain_Cd"].ToString();
		FormatString = row["Format_String"].ToString();
		MinValue = row["Min_Value"].ToString();
		MaxValue = row["Max_Value"].ToString();
		DisplayWidth = DalvoTra.Utils.CxUtils.ParseInt(row["Display_Width"], 0);
		ValueLength = DalvoTra.Utils.CxUtils.ParseInt(row["Value_Length"], 0);
		Attr = m_Repository.GetPropertyConsoleAttrList(PropertyClassCd, ClassCd, Name);
	}

	public string	ClassCd;
	public string	Name;
	public string	PropertyClassCd;
	public string	GroupName;
	public int		GroupOrder;
	public string	Description;
	public short	Order;
	public string	RefClassCd;
	public bool		IsObjectReference;
	public string	DefaultValue;
	public string	MinValue;
	public string	MaxValue;
	public string	Caption;
	public bool		IsReadOnly;
	public bool		IsHidden;
	public bool		IsInLookupList;
	public bool		IsMandatory;
	public bool		IsCalculated;
	public bool		IsDescription;
	public bool		IsLongText;
	public bool		IsMemo;
	public bool		IsNotImported;
	public bool		IsEmptyValueInList;
	public string	AssemblyName;
	public string	DomainCd;
	public string	FormatString;
	public int		DisplayWidth;
	public int		ValueLength;
	public NameValueCollection Attr;
	/// <summary>
	/// Init leaves SortDirection at its default value.
	/// </summary>
	public DalvoTra.Utils.NxSortDirection SortDirection;
}
}
