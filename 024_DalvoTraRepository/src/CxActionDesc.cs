/*
 * Builds an action descriptor from one data row: codes, names, ordering keys, group data and flags
 * decoded from single-letter columns. The constructor only stores the repository. Init must run
 * next to fill the fields, and its last step uses that repository to load the console attribute
 * list. The list is keyed by class code when one was passed, otherwise by application code. Names
 * and descriptions come from the class-level or base column through CxUtils.Nvl. A non-empty
 * application-level column then replaces them.
 */
using System.Data;
using DalvoTra.Utils;
using System.Collections.Specialized;

namespace DalvoTra.Repository {
	public class CxActionDesc {
		/// <summary>
		/// Used only at the end of Init to fetch the Attr list.
		/// </summary>
		protected CxRepository m_Repository;
		public string Code;
		/// <summary>
		/// Stays empty when the single-argument Init is used, which sends the Attr lookup to the
		/// application-level list.
		/// </summary>
		public string ClassCd = "";
		public string ApplicationCd = "";
		public string Name;
		public string Description;
		public int Sqk;
		public string GroupCode;
		public string GroupName;
		public int GroupSqk;
		public string ParentCode;
		public bool IsHidden;
		public bool IsDisabled;
		public bool IsActionHidden;
		public bool IsValidForChildren;
		public bool IsDisabledIfNotAssigned;
		public NxActionStateForClosed StateForClosed;
		/// <summary>
		/// Keeps its previous value when the launch-mode column holds none of the three words
		/// matched in Init.
		/// </summary>
		public NxActionLaunchMode LaunchMode;
		public NameValueCollection Attr;
		/// <summary>
		/// Assigned only for "D" or "H". Any other column value leaves it unchanged.
		/// </summary>
		public NxActionReadOnlyState ReadOnlyState;
		/// <summary>
		/// True only for check state "C" or "U". IsChecked means something only when this is true.
		/// </summary>
		public bool IsCheckBox;
		public bool IsChecked;
		public bool IsRedirectedToParent;
		public bool IsDisabledForLocked;

		public CxActionDesc(CxRepository r) {
			m_Repository = r;
		}
		public void Init(DataRow row) {
			// An empty class code makes Init take the application-level attribute list.
			Init(row, "");
		}
		public void Init(DataRow row, string classCd) {
			Code = row["Action_Cd"].ToString();
			ClassCd = classCd;
			ApplicationCd = CxUtils.GetFieldValue(row, "Application_Cd");
			Name = CxUtils.Nvl(CxUtils.GetFieldValue(row, "Class_Action_Name"), row["Action_Name"].ToString());
			// A non-empty application-specific name wins over the class-level and base names
			// chosen just above.
			string s = CxUtils.GetFieldValue(row, "Application_Action_Name");
			if (CxUtils.NotEmpty(s)) {
				Name = s;
			}
			Description = CxUtils.Nvl(CxUtils.GetFieldValue(row, "Class_Action_Desc"), row["Action_Desc"].ToString());
			s = CxUtils.GetFieldValue(row, "Application_Action_Desc");
			if (CxUtils.NotEmpty(s)) {
				Description = s;
			}
			// The text is parsed with 0 passed as the fallback, used when the column cannot be
			// read as a number.
			Sqk = CxUtils.ParseInt(row["Action_Sqk"].ToString(), 0);
			GroupCode = row["Action_Group_Cd"].ToString();
			GroupName = row["Action_Group_Name"].ToString();
			GroupSqk = CxUtils.ParseInt(row["Action_Group_Sqk"].ToString(), 0);
			ParentCode = CxUtils.GetFieldValue(row, "Parent_Action_Cd");
			// These flags are true only on an exact "Y". A missing column is read as the default
			// "N".
			IsHidden = CxUtils.GetFieldValue(row, "Is_Hidden", "N") == "Y";
			IsActionHidden = CxUtils.GetFieldValue(row, "Is_Action_Hidden", "N") == "Y";
			IsDisabled = CxUtils.GetFieldValue(row, "Is_Disabled", "N") == "Y";
			switch(CxUtils.GetFieldValue(row, "Action_Launch_Mode")) {
				case "BeforeLoad":
					LaunchMode = NxActionLaunchMode.BeforeLoad;
					break;
				case "AfterLoad":
					LaunchMode = NxActionLaunchMode.AfterLoad;
					break;
				case "FromCode":
					LaunchMode = NxActionLaunchMode.FromCode;
					break;
			}
			string IsValidForChildrenValue = CxUtils.GetFieldValue(row, "Is_Valid_For_Children", "N");
			// "Y" sets IsValidForChildren only, "D" sets both flags, and anything else clears
			// both.
			IsValidForChildren = IsValidForChildrenValue == "Y" || IsValidForChildrenValue == "D";
			IsDisabledIfNotAssigned = IsValidForChildrenValue == "D";
			string IsValidForClosedValue = CxUtils.GetFieldValue(row, "Is_Valid_For_Closed", "N");
			// A non-empty override column replaces the base closed-state value before it is
			// decoded.
			string ovr = CxUtils.GetFieldValue(row, "Is_Valid_For_Closed_Override");
			if (CxUtils.NotEmpty(ovr)) {
				IsValidForClosedValue = ovr;
			}
			// "Y" means Valid and "D" means Disabled. Any other value, including the default "N",
			// means Hidden.
			if (IsValidForClosedValue == "Y") {
				StateForClosed = NxActionStateForClosed.Valid;
			}
			else if (IsValidForClosedValue == "D") {
				StateForClosed = NxActionStateForClosed.Disabled;
			}
			else {
				StateForClosed = NxActionStateForClosed.Hidden;
			}

			string rostate = CxUtils.GetFieldValue(row, "Read_Only_State");
			if (rostate == "D") {
				ReadOnlyState = NxActionReadOnlyState.Disabled;
			}
			else if (rostate == "H") {
				ReadOnlyState = NxActionReadOnlyState.Hidden;
			}
			string checkState = CxUtils.GetFieldValue(row, "Check_State");
			// "C" yields a checked checkbox and "U" an unchecked one. Other values leave both
			// flags unchanged.
			if (checkState == "C" || checkState == "U") {
				IsCheckBox = true;
				IsChecked = (checkState == "C");
			}
			IsRedirectedToParent = CxUtils.ParseBool(CxUtils.GetFieldValue(row, "Is_Redirected_To_Parent"));
			IsDisabledForLocked = CxUtils.ParseBool(CxUtils.GetFieldValue(row, "Is_Disabled_For_Locked"));
			// A non-empty class code selects the class-level list, otherwise the application-level
			// one is used.
			if (CxUtils.NotEmpty(ClassCd)) {
				Attr = m_Repository.GetClassActionConsoleAttrList(ClassCd, Code);
			}
			else {
				Attr = m_Repository.GetAppActionConsoleAttrList(ApplicationCd, Code);
			}
		}
	}
}
