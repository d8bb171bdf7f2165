/*
 * Models one smart-population rule: a filter on data type, column-name pattern and constraint
 * kind, plus the expression (plain text or a template) and the null percentage applied to fields
 * that pass it. A rule is built from an XmlElement or a DataRow, then DoAfterInit makes IsUnique
 * and the PrimaryOrUnique constraint agree, and it can be written back with CopyToXmlElement or
 * CopyToDataRow. GetIsMatch combines the three filters against a CxRunField, GetIsIgnored drops
 * rules by RuleKind under option flags, and CompareTo and CompareRuleLists detect changes by
 * comparing every setting and the effective expression.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Xml;
using System.Data;

using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Entity
{
	#region CxPopulationRule
	public class CxPopulationRule {
		// Constants
		public const string DATA_TYPE_ATTR="DataType";
		public const string IS_LOGICAL_TYPE_ATTR="IsLogicalType";
		public const string COLUMN_NAME_ATTR="ColumnName";
		public const string CONSTRAINT_ATTR="Constraint";
		public const string IS_UNIQUE_ATTR="IsUnique";
		public const string IS_ACTIVE_ATTR="IsActive";
		public const string EXPRESSION_ATTR="Expression";
		public const string TEMPLATE_TAG="Template";
		public const string NULL_PERCENT_ATTR="NullPercent";
		public const string DISPLAY_EXPRESSION_ATTR="DisplayExpression";
		public const string TEMPLATE_EXPRESSION_ATTR="TemplateExpression";

		// Internals
		protected string m_DataType="";
		protected bool m_IsLogicalType=false;
		protected string m_ColumnName="";
		protected NxPopulationConstraintMatch m_Constraint=NxPopulationConstraintMatch.None;
		protected bool m_IsUnique=false;
		protected bool m_IsActive=true;

		/// <summary>
		/// Expression and TemplateExpression are kept mutually exclusive: the constructors and both
		/// property setters clear one whenever the other is set.
		/// </summary>
		protected string m_Expression="";
		protected CxTemplateExpression m_TemplateExpression=null;
		protected int m_NullPercent=0;

		// Constructors
		public CxPopulationRule() {}
		/// <summary>
		/// Missing IsActive falls back to true and a NullPercent that does not parse falls back to
		/// 0, while a missing Constraint becomes Any through StrToConstraint.
		/// </summary>
		public CxPopulationRule(XmlElement e) {
			m_DataType=CxXmlUtils.GetAttr(e, DATA_TYPE_ATTR);
			m_IsLogicalType=CxUtils.ParseBool(CxXmlUtils.GetAttr(e, IS_LOGICAL_TYPE_ATTR));
			m_ColumnName=CxXmlUtils.GetAttr(e, COLUMN_NAME_ATTR);
			m_Constraint=StrToConstraint(CxXmlUtils.GetAttr(e, CONSTRAINT_ATTR));
			m_IsUnique=CxUtils.ParseBool(CxXmlUtils.GetAttr(e, IS_UNIQUE_ATTR));
			m_IsActive=CxUtils.ParseBool(CxXmlUtils.GetAttr(e, IS_ACTIVE_ATTR),true);
			m_Expression=CxXmlUtils.GetAttr(e, EXPRESSION_ATTR);
			m_NullPercent=CxUtils.ParseInt(CxXmlUtils.GetAttr(e, NULL_PERCENT_ATTR), 0);

			// A child Template element takes precedence over the Expression attribute, which is
			// then blanked.
			XmlElement templateElem=e[TEMPLATE_TAG];
			if (templateElem!=null) {
				m_TemplateExpression=CxTemplateExpression.Create(templateElem);
				m_Expression="";
			}

			// Must run after both Constraint and IsUnique are read, since it reconciles the two.
			DoAfterInit();
		}
		/// <summary>
		/// The row's table must have every column named by these constants. Unlike the XML
		/// constructor, IsActive has no explicit default here.
		/// </summary>
		public CxPopulationRule(DataRow row) {
			m_DataType=row[DATA_TYPE_ATTR].ToString();
			m_IsLogicalType=CxUtils.ParseBool(row[IS_LOGICAL_TYPE_ATTR]);
			m_ColumnName=row[COLUMN_NAME_ATTR].ToString();
			m_Constraint=StrToConstraint(row[CONSTRAINT_ATTR].ToString());
			m_IsUnique=CxUtils.ParseBool(row[IS_UNIQUE_ATTR]);
			m_IsActive=CxUtils.ParseBool(row[IS_ACTIVE_ATTR]);

			// CopyToDataRow stores the template object itself in this column, or DBNull when there
			// is none; DBNull fails the type test and sends control to the plain Expression
			// branch.
			if (row[TEMPLATE_EXPRESSION_ATTR] is CxTemplateExpression) {
				m_TemplateExpression=(CxTemplateExpression)row[TEMPLATE_EXPRESSION_ATTR];
				m_Expression="";
			}
			else {
				m_Expression=row[EXPRESSION_ATTR].ToString();
				m_TemplateExpression=null;
			}
			m_NullPercent=CxUtils.ParseInt(row[NULL_PERCENT_ATTR].ToString(), 0);

			DoAfterInit();
		}

		// Init utils
		protected void DoAfterInit() {
			// if the is unique flag is active this can only affect
			// the value PrimaryOrUnique
			if (m_IsUnique && m_Constraint==NxPopulationConstraintMatch.None) {
				// Only an explicit None is promoted: IsUnique="Y" with Constraint="None" becomes
				// PrimaryOrUnique, but IsUnique="Y" with a missing Constraint stays Any.
				m_Constraint=NxPopulationConstraintMatch.PrimaryOrUnique;
			}

			// if the constraint match is PrimaryOrUnique, set the unique flag
			if (m_Constraint==NxPopulationConstraintMatch.PrimaryOrUnique && !m_IsUnique) {
				// Example: Constraint="PrimaryOrUnique" with IsUnique="N" ends with IsUnique true.
				m_IsUnique=true;
			}
		}

		// Copy
		public void CopyToXmlElement(XmlElement e) {
			// RemoveAll clears old attributes and children first, so a stale Template element is
			// not left behind when the rule no longer has one.
			e.RemoveAll();
			e.SetAttribute(DATA_TYPE_ATTR, m_DataType);
			e.SetAttribute(IS_LOGICAL_TYPE_ATTR, m_IsLogicalType ? "Y" : "N");
			e.SetAttribute(COLUMN_NAME_ATTR, m_ColumnName);
			// Written as the enum name, which StrToConstraint parses back case-insensitively.
			e.SetAttribute(CONSTRAINT_ATTR, m_Constraint.ToString());
			e.SetAttribute(IS_UNIQUE_ATTR, m_IsUnique ? "Y" : "N");
			e.SetAttribute(IS_ACTIVE_ATTR, m_IsActive ? "Y" : "N");
			e.SetAttribute(EXPRESSION_ATTR, m_Expression);
			e.SetAttribute(NULL_PERCENT_ATTR, m_NullPercent.ToString());

			// write the template expression if specified
			if (m_TemplateExpression!=null) {
				XmlElement templateElem=CxXmlUtils.CreateElement(e, TEMPLATE_TAG);
				m_TemplateExpression.WriteXml(templateElem);
			}
		}
		/// <summary>
		/// Booleans and NullPercent are stored as native values rather than "Y"/"N" strings.
		/// </summary>
		public void CopyToDataRow(DataRow row) {
			row[DATA_TYPE_ATTR]=m_DataType;
			row[IS_LOGICAL_TYPE_ATTR]=m_IsLogicalType;
			row[COLUMN_NAME_ATTR]=m_ColumnName;
			row[CONSTRAINT_ATTR]=m_Constraint.ToString();
			row[IS_UNIQUE_ATTR]=m_IsUnique;
			row[IS_ACTIVE_ATTR]=m_IsActive;
			row[EXPRESSION_ATTR]=m_Expression;
			row[NULL_PERCENT_ATTR]=m_NullPercent;

			if (m_TemplateExpression!=null) {
				row[TEMPLATE_EXPRESSION_ATTR]=m_TemplateExpression;
			} else {
				row[TEMPLATE_EXPRESSION_ATTR]=DBNull.Value;
			}

			// display expression
			row[DISPLAY_EXPRESSION_ATTR]=DisplayExpression;
		}

		// Utils
		public static NxPopulationConstraintMatch StrToConstraint(string s) {
			// try to convert the string to an enum value
			if (CxUtils.NotEmpty(s)) {
				// Empty input and any string Enum.Parse rejects both yield Any.
				try {
					NxPopulationConstraintMatch constraint=(NxPopulationConstraintMatch)Enum.Parse(typeof(NxPopulationConstraintMatch), s, true);
					return constraint;
				} catch {}
			}

			// if we failed, return any
			return NxPopulationConstraintMatch.Any;
		}
		/// <summary>
		/// Comparison is case-insensitive: rule "varchar" matches field type "VARCHAR". With
		/// IsLogicalType the field's population type from CxDbTypeMap is compared; otherwise either
		/// the raw field type or its common name may match.
		/// </summary>
		public bool GetIsDataTypeMatch(CxRunField field) {
			// if the data type rule is empty (default) return true
			if (CxUtils.IsEmpty(DataType)) {
				return true;
			}

			// caps
			string dataTypeCaps=DataType.ToUpper();

			// check if we need or not to do the logical type translation
			if (IsLogicalType) {
				return CxUtils.Nvl(CxDbTypeMap.GetPopulationType(field)).ToUpper()==dataTypeCaps;
			} else {
				return CxUtils.Nvl(field.DataType).ToUpper()==dataTypeCaps || CxDbTypeMap.GetDbTypeCommonName(field.DataType).ToUpper()==dataTypeCaps;
			}
		}
		/// <summary>
		/// Regex.Escape leaves % and _ untouched, so they survive to be replaced. Example:
		/// "CUST_%ID" becomes "CUST_.*ID" and then "CUST..*ID".
		/// </summary>
		protected string GetColumnNamePattern(string columnName) {
			// Transform the SQL pattern (with % and _) to a .NET pattern
			// which uses .* and .
			string retVal=Regex.Escape(columnName);
			retVal=retVal.Replace("%", ".*").Replace("_", ".");
			return retVal;
		}
		public bool GetIsColumnNameMatch(CxRunField field) {
			// if the column name rule is empty (default) return true
			if (CxUtils.IsEmpty(ColumnName)) {
				return true;
			}

			// use a simple wild card search
			string pattern=GetColumnNamePattern(ColumnName);
			return CxUtils.RegexValidate(field.Name, pattern, RegexOptions.IgnoreCase);
		}
		/// <summary>
		/// Check, Primary and Unique need a non-empty list of record-set constraints of that type
		/// on the field; a null list counts as no match. Any, like every value not tested here,
		/// falls through to false.
		/// </summary>
		public bool GetIsConstraintMatch(CxRunField field) {
			// if the constraint is none return true
			if (Constraint==NxPopulationConstraintMatch.None) {
				return true;
			}

			// primary or unique
			if (this.Constraint==NxPopulationConstraintMatch.PrimaryOrUnique && field.IsPartOfUnique) {
				return true;
			}

			// reference
			if (this.Constraint==NxPopulationConstraintMatch.Reference && CxSmartPopulation.GetIsReference(field)) {
				return true;
			}

			// check
			if (this.Constraint==NxPopulationConstraintMatch.Check) {
				IList checkConstraints=field.GetRecordSetConstraintsByType(NxConstraintType.Check);
				if (checkConstraints!=null && checkConstraints.Count>0) {
					return true;
				}
			}

			// primary
			if (this.Constraint==NxPopulationConstraintMatch.Primary) {
				IList constraints=field.GetRecordSetConstraintsByType(NxConstraintType.PrimaryKey);
				if (constraints!=null && constraints.Count>0) {
					return true;
				}
			}

			// unique
			if (this.Constraint==NxPopulationConstraintMatch.Unique) {
				IList constraints=field.GetRecordSetConstraintsByType(NxConstraintType.Unique);
				if (constraints!=null && constraints.Count>0) {
					return true;
				}
			}

			/* all */
			return false;
		}

		/// <summary>
		/// All three filters must hold; &amp;&amp; stops at the first one that fails.
		/// </summary>
		public bool GetIsMatch(CxRunField field) {
			return
				GetIsDataTypeMatch(field) &&
				GetIsColumnNameMatch(field) &&
				GetIsConstraintMatch(field);
		}

		/// <summary>
		/// options is a flag set; each flag drops rules of one RuleKind, and Unknown rules are
		/// never dropped.
		/// </summary>
		public bool GetIsIgnored(NxSmartPopulationOptions options) {
			if ((options & NxSmartPopulationOptions.IgnoreDataTypeRules)!=0 && this.RuleKind==NxPopulationRuleKind.DataType) {
				return true;
			}

			if ((options & NxSmartPopulationOptions.IgnoreColumnNameRules)!=0 && this.RuleKind==NxPopulationRuleKind.ColumnName) {
				return true;
			}

			if ((options & NxSmartPopulationOptions.IgnoreReferences)!=0 && this.RuleKind==NxPopulationRuleKind.Reference) {
				return true;
			}

			return false;
		}

		// misc
		public bool CompareTo(CxPopulationRule rule) {
			// Compares EffectiveExpression, so a plain Expression and a template whose Expression
			// has the same text compare equal. A null argument gives false.
			return (rule!=null
				&& this.DataType==rule.DataType
				&& this.IsLogicalType==rule.IsLogicalType
				&& this.ColumnName==rule.ColumnName
				&& this.Constraint==rule.Constraint
				&& this.IsUnique==rule.IsUnique
				&& this.IsActive==rule.IsActive
				&& this.NullPercent==rule.NullPercent
				&& this.EffectiveExpression==rule.EffectiveExpression);
		}
		/// <summary>
		/// Order-sensitive pairwise comparison. Two non-null empty lists return true through the
		/// loop branch, both null return true, and one null or differing counts return false.
		/// </summary>
		public static bool CompareRuleLists(IList list1, IList list2) {
			// two valid list ?
			if (list1!=null && list2!=null && list1.Count==list2.Count) {
				for (int i=0; i<list1.Count; i++) {
					CxPopulationRule rule1=(CxPopulationRule)list1[i];
					CxPopulationRule rule2=(CxPopulationRule)list2[i];

					// if the two rules dont't match, return false
					if (!rule1.CompareTo(rule2)) {
						return false;
					}
				}

				// if all the rules of the two lists match, return true
				return true;
			}

			// two empty list? -> return true
			else if (list1==null && list2==null) {
				return true;
			}
			else {
				// return false in all the other cases
				return false;
			}
		}

		/// <summary>
		/// Returns true if the constraint refers to a reference
		/// </summary>
		/// <param name="constraint"></param>
		/// <returns></returns>
		public static bool GetIsReferenceConstraint(NxPopulationConstraintMatch constraint) {
			// Every value not listed, such as None, Any or Check, returns false.
			switch(constraint) {
				case NxPopulationConstraintMatch.Primary:
				case NxPopulationConstraintMatch.PrimaryOrUnique:
				case NxPopulationConstraintMatch.Unique:
				case NxPopulationConstraintMatch.Reference:
					return true;
			}

			return false;
		}

		// Properties
		public bool IsEmpty {
			// Looks only at DataType and ColumnName; constraint and expression are ignored.
			get {
				return CxUtils.IsEmpty(DataType) && CxUtils.IsEmpty(ColumnName);
			}
		}
		/// <summary>
		/// Priority is constraint, then column name, then data type: a rule with a ColumnName and a
		/// Unique constraint is classed as Reference.
		/// </summary>
		public NxPopulationRuleKind RuleKind {
			get {
				// foreign key are defined by leaving the DataType and ColumnName empty
				// and by applying a match on Reference or on PrimaryOrUnique
				if (GetIsReferenceConstraint(this.m_Constraint)) {
					return NxPopulationRuleKind.Reference;
				}

				// check for column names
				if (CxUtils.NotEmpty(this.ColumnName)) {
					return NxPopulationRuleKind.ColumnName;
				}

				// check for data type rules
				if (CxUtils.NotEmpty(this.DataType)) {
					return NxPopulationRuleKind.DataType;
				}

				// otherwise return unknown
				return NxPopulationRuleKind.Unknown;
			}
		}
		public string DataType {
			get {
				return m_DataType;
			}
			set {
				m_DataType=value;
			}
		}
		public bool IsLogicalType {
			get {
				return m_IsLogicalType;
			}
			set {
				m_IsLogicalType=value;
			}
		}
		public string ColumnName {
			get {
				return m_ColumnName;
			}
			set {
				m_ColumnName=value;
			}
		}
		public NxPopulationConstraintMatch Constraint {
			get {
				return m_Constraint;
			}
			set {
				m_Constraint=value;
			}
		}
		public bool IsUnique {
			get {
				return m_IsUnique;
			}
			set {
				m_IsUnique=value;
			}
		}
		public bool IsActive {
			get {
				return m_IsActive;
			}
			set {
				m_IsActive=value;
			}
		}
		public string Expression {
			get {
				return m_Expression;
			}
			set {
				m_Expression=value;
				// Assigning a plain expression discards any template.
				m_TemplateExpression=null;
			}
		}
		public CxTemplateExpression TemplateExpression {
			get {
				return m_TemplateExpression;
			}
			set {
				m_TemplateExpression=value;
				// Assigning null here leaves the rule with no template and an empty Expression.
				m_Expression="";
			}
		}

		public int NullPercent {
			get {
				return m_NullPercent;
			}
			set {
				m_NullPercent=value;
			}
		}

		/// <summary>
		/// The text CompareTo compares, whichever of the two expression forms is set.
		/// </summary>
		public string EffectiveExpression {
			get {
				return TemplateExpression==null ? Expression : TemplateExpression.Expression;
			}
		}

		public string DisplayExpression  {
			get {
				return TemplateExpression==null ? Expression : TemplateExpression.DisplayExpression;
			}
		}
	}
	#endregion // CxPopulationRule
}
