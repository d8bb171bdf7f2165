/*
 * Represents one use of a template: it binds a template and one of its alternatives to a table of
 * argument values, and renders the alternative's text by replacing %name% placeholders with
 * formatted values. GetProperty and SetProperty route argument names to that table and hand every
 * other name to the base class. The static Create methods pick the concrete subclass from the
 * template's configured class name, finding the template by name, kind and type or from XML
 * attributes. Switching alternatives resets the arguments to their defaults, and the limit and
 * validate methods clamp or check flagged arguments against a field length or a range.
 */
using DalvoTra.DataGenerator.Functions;
using DalvoTra.Utils;
using System;
using System.Globalization;
using System.Xml;

namespace DalvoTra.DataGenerator.Entity
{
    public class CxTemplateExpression : CxAbstractDefinition
    {
        #region Clone

        /// <summary>
        /// Recreates the expression through the factory, so its subclass follows the template's
        /// class name and its arguments start at their defaults, then passes it to CopyTo.
        /// </summary>
        override public object Clone()
        {
            CxTemplateExpression clone = (CxTemplateExpression)Create(m_Template, m_Alternative.Name);
            CopyTo(clone);
            return clone;
        }

        #endregion


        #region Protected fields
        protected CxTemplate m_Template;
        protected CxTemplateAlternative m_Alternative;
        /// <summary>
        /// Argument values keyed by the current alternative's argument names; its key set decides
        /// which names GetProperty, SetProperty, GetPropertyOption and GetPropertyType treat as
        /// arguments.
        /// </summary>
        protected System.Collections.Hashtable m_Values = new System.Collections.Hashtable();
        #endregion

        #region Error messages
        /// <summary>
        /// Both messages are resolved once per instance and used as format strings, taking the
        /// argument caption as {0} and the length as {1}.
        /// </summary>
        private string m_TemplateStringExceeded = ExResourceMsg.CreateMessage("DG_ENTITY_002").Message;
        private string m_TemplateNumberExceeded = ExResourceMsg.CreateMessage("DG_ENTITY_003").Message;

        protected string TEMPLATE_STRING_LENGTH_EXCEEDED
        {
            get
            {
                return m_TemplateStringExceeded;
            }
        }

        protected string TEMPLATE_NUMBER_VALUE_EXCEEDED
        {
            get
            {
                return m_TemplateNumberExceeded;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// An unknown or empty alternative name falls back to the template's default alternative
        /// instead of failing, unlike SetAlternativeName, which throws.
        /// </summary>
        public CxTemplateExpression(CxTemplate template, string alternativeName)
        {
            m_Template = template;
            // m_Template must already be set, because GetAlternative looks the name up in its
            // Alternatives.
            CxTemplateAlternative alt = GetAlternative(alternativeName);
            if (alt != null)
            {
                m_Alternative = alt;
            }
            else
            {
                m_Alternative = m_Template.DefaultAlternative;
            }
            // Fills the value table with the chosen alternative's defaults, so every argument name
            // is known as a property from construction on.
            SetDefaultArgumentValues();
        }
        #endregion


        #region Factory methods
        /// <summary>
        /// Compares the template's TemplateExpressionClassName with each known type's full name; an
        /// unrecognised name yields the base class, and a null template yields null.
        /// </summary>
        static public CxTemplateExpression Create(CxTemplate template, string alternativeName)
        {
            if (template != null)
            {
                if (template.TemplateExpressionClassName == typeof(CxTemplateExpression).FullName)
                {
                    return new CxTemplateExpression(template, alternativeName);
                }
                else if (template.TemplateExpressionClassName == typeof(CxBinaryTemplateExpression).FullName)
                {
                    return new CxBinaryTemplateExpression(template, alternativeName);
                }
                else if (template.TemplateExpressionClassName == typeof(CxDatetimeTemplateExpression).FullName)
                {
                    return new CxDatetimeTemplateExpression(template, alternativeName);
                }
                else if (template.TemplateExpressionClassName == typeof(CxHistogramTemplateExpression).FullName)
                {
                    return new CxHistogramTemplateExpression(template, alternativeName);
                }
                else if (template.TemplateExpressionClassName == typeof(CxStringMaskTemplateExpression).FullName)
                {
                    return new CxStringMaskTemplateExpression(template, alternativeName);
                }
                else
                {
                    // backward compatibility
                    return new CxTemplateExpression(template, alternativeName);
                }
            }
            return null;
        }

        static public CxTemplateExpression Create(string templateName, string templateKind, string templateType, string alternativeName)
        {
            // The return value is ignored; the call is made before GetTemplate looks the template
            // up by type, kind and name.
            CxFunctionReader.GetTemplateGroups();

            CxTemplate template = CxFunctionReader.GetTemplate(templateType, templateKind, templateName);
            // When the lookup returns null, the other overload returns null too.
            return Create(template, alternativeName);
        }
        /// <summary>
        /// Reads the four identifying attributes and builds the expression, whose constructor sets
        /// the defaults, and only then lets ReadXml load the element, so stored values override
        /// those defaults; when no expression is created, the element is not read.
        /// </summary>
        static public CxTemplateExpression Create(XmlElement e)
        {
            string templateName = CxXmlUtils.GetAttr(e, "TemplateName");
            string templateKind = CxXmlUtils.GetAttr(e, "TemplateKind");
            string templateType = CxXmlUtils.GetAttr(e, "TemplateType");
            string alternativeName = CxXmlUtils.GetAttr(e, "AlternativeName");

            CxTemplateExpression expr = Create(templateName, templateKind, templateType, alternativeName);
            if (expr != null)
            {
                expr.ReadXml(e);
            }
            return expr;
        }
        #endregion

        #region Implementation of CxDefinition
        /// <summary>
        /// Only a real change of alternative resets the argument values, so setting the current
        /// name again keeps edited values; an unknown or empty name throws DG_ENTITY_005 with the
        /// name as its NAME parameter.
        /// </summary>
        protected void SetAlternativeName(string name)
        {
            CxTemplateAlternative alt = GetAlternative(name);
            if (alt != null)
            {
                if (alt != m_Alternative)
                {
                    m_Alternative = alt;
                    SetDefaultArgumentValues();
                }
            }
            else
            {
                throw new ExException(ExResourceMsg.CreateMessage("DG_ENTITY_005", new string[] { "NAME", name }).Message);
            }
        }

        protected void SetDefaultArgumentValues(CxTemplateAlternative alt)
        {
            // Clearing first drops the previous alternative's arguments; a null alternative leaves
            // the table empty, so no names count as arguments.
            m_Values.Clear();
            if (alt != null)
            {
                foreach (CxTemplateArgument arg in alt.Arguments)
                {
                    // The key is added before its default is converted, so the name already counts
                    // as an argument (GetPropertyType checks the table) during that conversion;
                    // Hashtable.Add also throws if one alternative lists the same argument name
                    // twice.
                    m_Values.Add(arg.Name, null);
                    m_Values[arg.Name] = GetPropertyValueFromStorableValue(arg.Name, arg.Default);
                }
            }
        }
        protected void SetDefaultArgumentValues()
        {
            SetDefaultArgumentValues(m_Alternative);
        }
        protected CxTemplateAlternative GetAlternative(string name)
        {
            // Null or empty names return null without a lookup.
            if (!CxUtils.NotEmpty(name)) return null;
            return (CxTemplateAlternative)m_Template.Alternatives[name];
        }
        /// <summary>
        /// Values come out in the order of the alternative's ArgumentNames, read through the
        /// indexer; a null alternative gives null rather than an empty array.
        /// </summary>
        protected object[] GetArgumentValues(CxTemplateAlternative alt)
        {
            if (alt != null)
            {
                object[] values = new object[alt.ArgumentNames.Length];
                for (int i = 0; i < alt.ArgumentNames.Length; i++)
                {
                    values[i] = this[alt.ArgumentNames[i]];
                }
                return values;
            }
            return null;
        }
        protected override object GetProperty(string name)
        {
            if (m_Values.ContainsKey(name))
            {
                return m_Values[name];
            }
            else
            {
                return base.GetProperty(name);
            }
        }

        protected override void SetProperty(string name, object value)
        {
            if (m_Values.ContainsKey(name))
            {
                m_Values[name] = ConvertValue(name, value);
            }
            else
            {
                base.SetProperty(name, value);
            }
        }

        protected override bool GetPropertyOption(string name, NxDefinitionPropertyOptions option)
        {
            if (m_Values.ContainsKey(name))
            {
                // Each argument reports Visible, Enabled and Browsable and nothing else; a
                // combined option is true as soon as any of its bits is one of those three.
                return ((((int)NxDefinitionPropertyOptions.Visible |
                    (int)NxDefinitionPropertyOptions.Enabled |
                    (int)NxDefinitionPropertyOptions.Browsable) & (int)option) != 0);
            }
            else
            {
                return base.GetPropertyOption(name, option);
            }
        }
        protected override Type GetPropertyType(string name)
        {
            if (m_Values.ContainsKey(name))
            {
                // The type comes from the current alternative's argument list; a name that is in
                // the table but not in that list yields null.
                foreach (CxTemplateArgument arg in m_Alternative.Arguments)
                {
                    if (arg.Name == name) return arg.Type;
                }
                return null;
            }
            else
            {
                return base.GetPropertyType(name);
            }
        }

        protected override System.Collections.IList GetAllProperties()
        {
            // The argument names are appended to the list the base returns, after the base
            // properties.
            System.Collections.IList props = base.GetAllProperties();
            foreach (CxTemplateArgument arg in m_Alternative.Arguments)
            {
                props.Add(arg.Name);
            }
            return props;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Defaults to JScript formatting, the form that Expression and SampleExpression use;
        /// display text passes NxDisplayType.Text instead.
        /// </summary>
        public string ReplaceArgumentsWithValues(string text)
        {
            return ReplaceArgumentsWithValues(text, NxDisplayType.JScript);
        }

        public string ReplaceArgumentsWithValues(string text, NxDisplayType displayType)
        {
            string result = text;
            // Each argument replaces every occurrence of its %Name% placeholder in turn; for
            // example, with A = 5 the text "%A%+%A%" becomes "5+5".
            foreach (CxTemplateArgument arg in Arguments)
            {
                object value = this[arg.Name];
                string replacementValue = GetReplacementValue(arg, value, displayType);
                result = result.Replace("%" + arg.Name + "%", replacementValue);
            }
            return result;
        }

        virtual public string GetReplacementValue(CxTemplateArgument arg, object objValue)
        {
            return GetReplacementValue(arg, objValue, NxDisplayType.JScript);
        }
        /// <summary>
        /// Formats by argument type: strings are quoted for JScript unless IsNotQuoted is set,
        /// dates become a DATETIME(...) call or a short date, booleans are lowercased, enums become
        /// Type.Member names, numbers use the invariant culture, and other empty values become ''.
        /// </summary>
        virtual public string GetReplacementValue(CxTemplateArgument arg, object objValue, NxDisplayType displayType)
        {
            if (arg.Type == typeof(string))
            {
                if (arg.IsNotQuoted)
                {
                    return Convert.ToString(objValue);
                }
                else
                {
                    if (displayType == NxDisplayType.JScript)
                    {
                        string value = Convert.ToString(objValue);
                        return CxUtils.GetJScriptString(value);
                    }
                    else
                    {
                        return Convert.ToString(objValue);
                    }
                }
            }
            else if (arg.Type == typeof(DateTime))
            {
                if (displayType == NxDisplayType.JScript)
                {
                    // A non-DateTime value is parsed with the current culture's short-date pattern
                    // "d"; the output has no zero padding and no milliseconds, so day 5 of month 3
                    // at 15:07:09 gives the year followed by 3,5,15,7,9.
                    DateTime dtValue = DateTime.Now;
                    if (objValue is DateTime)
                    {
                        dtValue = (DateTime)objValue;
                    }
                    else
                    {
                        dtValue = DateTime.ParseExact(objValue.ToString(), "d", null);
                    }
                    return "DATETIME(" +
                        dtValue.Year.ToString() + "," +
                        dtValue.Month.ToString() + "," +
                        dtValue.Day.ToString() + "," +
                        dtValue.Hour.ToString() + "," +
                        dtValue.Minute.ToString() + "," +
                        dtValue.Second.ToString() +
                        ")";
                }
                else
                {
                    // In Text form a DateTime is shown as a current-culture short date, and any
                    // other value as its plain string.
                    if (objValue is DateTime)
                    {
                        return ((DateTime)objValue).ToString("d");
                    }
                    else
                    {
                        return Convert.ToString(objValue);
                    }
                }
            }
            else if (arg.Type == typeof(bool))
            {
                // Convert.ToString(true) is "True", so lowercasing yields the script literal
                // "true".
                return Convert.ToString(objValue).ToLower();
            }
            else if (arg.Type.IsEnum == true)
            {
                // An exact member match returns as soon as the loop reaches it; until then every
                // nonzero member whose bits are all set is joined with " | ". For flags A=1 and
                // B=2, value 3 with no member 3 gives "T.A | T.B", and a value that matches
                // nothing gives "0".
                string value = "";
                foreach (object item in Enum.GetValues(arg.Type))
                {
                    if (Convert.ToInt32(objValue) == Convert.ToInt32(item))
                    {
                        return arg.Type.Name + "." + Convert.ToString(item);
                    }
                    else if (Convert.ToInt32(item) != 0 && (Convert.ToInt32(objValue) & Convert.ToInt32(item)) == Convert.ToInt32(item))
                    {
                        value = value + (value != "" ? " | " : "") + arg.Type.Name + "." + Convert.ToString(item);
                    }
                }

                if (value != "")
                {
                    return value;
                }
                else
                {
                    return "0";
                }
            }
            else if (arg.Type.IsNumber())
            {
                // Values that IsEmpty reports become 0; otherwise the invariant culture keeps "."
                // as the decimal separator, so 1.5 stays "1.5" under a comma-decimal culture.
                if (objValue.IsEmpty())
                {
                    return "0";
                }
                else
                {
                    return Convert.ToString(objValue, System.Globalization.NumberFormatInfo.InvariantInfo);
                }
            }
            else if (objValue.IsEmpty())
            {
                // For any other type an empty value becomes the empty quoted literal ''.
                return "''";
            }
            else
            {
                return Convert.ToString(objValue);
            }
        }
        /// <summary>
        /// Searches the current alternative's arguments in order and returns the first name match,
        /// or null.
        /// </summary>
        public CxTemplateArgument GetArgument(string name)
        {
            foreach (CxTemplateArgument arg in Arguments)
            {
                if (arg.Name == name)
                {
                    return arg;
                }
            }
            return null;
        }
        protected System.Collections.IList GetLimitedToFieldLengthArguments()
        {
            System.Collections.ArrayList argList = new System.Collections.ArrayList();
            foreach (CxTemplateArgument arg in Arguments)
            {
                if (arg.IsLimitedToFieldLength)
                {
                    argList.Add(arg);
                }
            }
            return argList;
        }

        protected System.Collections.IList GetLimitedToRangeArguments()
        {
            System.Collections.ArrayList argList = new System.Collections.ArrayList();
            foreach (CxTemplateArgument arg in Arguments)
            {
                if (arg.IsLimitedToRange)
                {
                    argList.Add(arg);
                }
            }
            return argList;
        }
        /// <summary>
        /// For numbers the length acts as an upper bound on the value, not a digit count: 250 with
        /// length 100 becomes 100, and an unparsable value counts as 0 and is returned unchanged.
        /// Longer strings are cut, so "abcdef" with length 4 gives "abcd".
        /// </summary>
        protected virtual object GetLimitedToLengthArgumentValue(CxTemplateArgument arg, int length)
        {
            #region number
            if (arg.Type.IsNumber())
            {
                int value = CxUtils.ParseInt(this[arg.Name], 0);
                if (value > length) return length;
            }
            #endregion
            #region string
            else if (arg.Type.IsString())
            {
                string value = CxUtils.ToString(this[arg.Name]);
                if (value.Length > length) return value.Substring(0, length);
            }
            #endregion

            return this[arg.Name];
        }

        protected virtual object GetLimitedToRangeArgumentValue(CxTemplateArgument arg, string minValue, string maxValue)
        {
            #region number
            // Only stored values whose runtime type is already numeric are clamped; strings and
            // empty values pass through unchanged.
            if (arg.Type.IsNumber() &&
                CxUtils.NotEmpty(this[arg.Name]) &&
                this[arg.Name].GetType().IsNumber())
            {
                double value = Convert.ToDouble(this[arg.Name]);
                if (CxUtils.NotEmpty(minValue))
                {
                    try
                    {
                        double min = double.Parse(minValue, NumberFormatInfo.InvariantInfo);
                        // The minimum is checked first and returns at once. A value below it
                        // becomes ceil(min) in the argument's type, so minimum "1.5" turns 1 into
                        // 2; a bound that fails to parse is skipped by the empty catch.
                        if (value < min) return Convert.ChangeType(Math.Ceiling(min), arg.Type);
                    }
                    catch { }
                }
                if (CxUtils.NotEmpty(maxValue))
                {
                    try
                    {
                        double max = double.Parse(maxValue, NumberFormatInfo.InvariantInfo);
                        // A value above the maximum becomes floor(max), so maximum "9.7" turns 12
                        // into 9.
                        if (value > max) return Convert.ChangeType(Math.Floor(max), arg.Type);
                    }
                    catch { }
                }
            }
            #endregion

            return this[arg.Name];
        }
        /// <summary>
        /// A length of zero or less turns limiting off; otherwise each flagged argument is written
        /// back with its clamped or truncated value.
        /// </summary>
        public void LimitArgumentsToFieldLength(int length)
        {
            if (length > 0)
            {
                System.Collections.IList argList = GetLimitedToFieldLengthArguments();
                foreach (CxTemplateArgument arg in argList)
                {
                    this[arg.Name] = GetLimitedToLengthArgumentValue(arg, length);
                }
            }
        }

        /// <summary>
        /// Runs when at least one bound is given; each bound is then applied on its own, and an
        /// empty one is ignored.
        /// </summary>
        public void LimitArgumentsToRange(string minValue, string maxValue)
        {
            if (CxUtils.NotEmpty(minValue) || CxUtils.NotEmpty(maxValue))
            {

                System.Collections.IList argList = GetLimitedToRangeArguments();
                foreach (CxTemplateArgument arg in argList)
                {
                    this[arg.Name] = GetLimitedToRangeArgumentValue(arg, minValue, maxValue);
                }
            }
        }

        /// <summary>
        /// Numbers report their parsed value (0 if unparsable) and strings their character count,
        /// the same measures ValidateArgument compares; any other type gives -1.
        /// </summary>
        protected virtual int GetArgumentLength(CxTemplateArgument arg)
        {
            int length = -1;
            #region number
            if (arg.Type.IsNumber())
            {
                int value = CxUtils.ParseInt(this[arg.Name], 0);
                length = value;
            }
            #endregion
            #region string
            else if (arg.Type.IsString())
            {
                string value = CxUtils.ToString(this[arg.Name]);
                length = value.Length;
            }
            #endregion

            return length;
        }

        /// <summary>
        /// Uses the same rule as GetLimitedToLengthArgumentValue but throws ExFieldLengthExceeded
        /// instead of clamping; a 12-character string against length 10 throws with the caption and
        /// 10 in the message.
        /// </summary>
        protected virtual void ValidateArgument(CxTemplateArgument arg, int length)
        {
            #region number
            if (arg.Type.IsNumber())
            {
                int value = CxUtils.ParseInt(this[arg.Name], 0);
                if (value > length)
                {
                    throw new ExFieldLengthExceeded(string.Format(TEMPLATE_NUMBER_VALUE_EXCEEDED, arg.Caption, length));
                }
            }
            #endregion
            #region string
            else if (arg.Type.IsString())
            {
                string value = CxUtils.ToString(this[arg.Name]);
                if (value.Length > length)
                {
                    throw new ExFieldLengthExceeded(string.Format(TEMPLATE_STRING_LENGTH_EXCEEDED, arg.Caption, length));
                }
            }
            #endregion
        }

        /// <summary>
        /// A non-positive length skips validation entirely, as in LimitArgumentsToFieldLength.
        /// </summary>
        public void ValidateArgumentsLimitedToFieldLength(int length)
        {
            if (length > 0)
            {
                System.Collections.IList argList = GetLimitedToFieldLengthArguments();
                foreach (CxTemplateArgument arg in argList)
                {
                    ValidateArgument(arg, length);
                }
            }
        }
        /// <summary>
        /// The base implementation checks only field-length-limited arguments; being virtual, it
        /// can be extended by subclasses.
        /// </summary>
        public virtual void Validate(int fieldLength)
        {
            ValidateArgumentsLimitedToFieldLength(fieldLength);
        }

        #endregion

        #region Properties
        public CxTemplate Template
        {
            get
            {
                return m_Template;
            }
        }

        public CxTemplateAlternative Alternative
        {
            get
            {
                return m_Alternative;
            }
        }

        /// <summary>
        /// These attributed property names match the attributes that Create(XmlElement) reads back.
        /// </summary>
        [AxDefinitionProperty]
        public string TemplateName
        {
            get
            {
                return m_Template.Name;
            }
        }
        [AxDefinitionProperty]
        public string TemplateKind
        {
            get
            {
                return m_Template.Kind;
            }
        }
        [AxDefinitionProperty]
        public string TemplateType
        {
            get
            {
                return m_Template.Type;
            }
        }
        [AxDefinitionProperty]
        public string AlternativeName
        {
            get
            {
                return m_Alternative.Name;
            }
            set
            {
                // Setting a name goes through SetAlternativeName, so an unknown name throws and a
                // changed one resets every argument value.
                SetAlternativeName(value);
            }
        }

        public string TemplateCaption
        {
            get
            {
                return m_Template.Caption;
            }
        }

        public System.Collections.IList TemplateAlternativeType
        {
            get
            {
                return m_Template.AlternativeType;
            }
        }

        public string TemplateDescription
        {
            get
            {
                return m_Template.Description;
            }
        }
        public bool IsGroup
        {
            get
            {
                return m_Template is CxTemplateGroup;
            }
        }

        /// <summary>
        /// This and the other argument properties read from the current alternative, so they change
        /// whenever AlternativeName changes.
        /// </summary>
        public System.Collections.IList Arguments
        {
            get
            {
                return m_Alternative.Arguments;
            }
        }
        public string[] ArgumentNames
        {
            get
            {
                return m_Alternative.ArgumentNames;
            }
        }
        public System.Type[] ArgumentTypes
        {
            get
            {
                return m_Alternative.ArgumentTypes;
            }
        }

        public object[] ArgumentValues
        {
            get
            {
                return GetArgumentValues(m_Alternative);
            }
        }

        public string Text
        {
            get
            {
                return m_Alternative.Text;
            }
        }

        public string SampleText
        {
            get
            {
                return m_Alternative.Sample;
            }
        }

        public bool IsSourceValue
        {
            get
            {
                return m_Alternative.IsSourceValue;
            }
        }

        /// <summary>
        /// The alternative's text with arguments in JScript form; SampleExpression does the same
        /// with the sample text.
        /// </summary>
        public string Expression
        {
            get
            {
                return ReplaceArgumentsWithValues(Text);
            }
        }
        public string SampleExpression
        {
            get
            {
                return ReplaceArgumentsWithValues(SampleText);
            }
        }
        public string Comments
        {
            get
            {
                // The alternative's own comments win; the template's comments are used only when
                // the alternative has none.
                string comments = m_Alternative.Comments;
                if (comments.IsEmpty())
                {
                    comments = m_Template.Comments;
                }
                return comments;
            }
        }

        public string DisplayExpression
        {
            get
            {
                return GetDisplayExpression();
            }
        }

        /// <summary>
        /// Virtual hook behind DisplayExpression; the datetime subclass overrides it to fill the
        /// unit placeholder first.
        /// </summary>
        virtual protected string GetDisplayExpression()
        {
            return ReplaceArgumentsWithValues(Comments, NxDisplayType.Text);
        }

        public bool HasLimitedToFieldLengthArguments
        {
            get
            {
                // Each read rebuilds the filtered list just to count it.
                return GetLimitedToFieldLengthArguments().Count > 0;
            }
        }

        public bool HasLimitedToRangeArguments
        {
            get
            {
                return GetLimitedToRangeArguments().Count > 0;
            }
        }

        /// <summary>
        /// The same full type name that Create maps to the base class.
        /// </summary>
        static public string DefaultClassName
        {
            get
            {
                return typeof(CxTemplateExpression).FullName;
            }
        }
        #endregion

    }
}
