/*
 * Represents a flow variable as a repository object whose fields (Value, DataType, Scope,
 * TypeValue, Comment and others) live in the base indexer under their property names. It also
 * turns a variable's name, data type and value into script text. The static emitters build a
 * declaration from two private helpers: GetTypeString supplies the type annotation and
 * GetValueString supplies the initializer. GetSignature qualifies the name according to the kind
 * of object two levels up in the repository tree.
 */
using System;
using DalvoTra.Utils;
using DalvoTra.Repository;
using System.Text;
using DalvoTra.DataGenerator.Functions;

namespace DalvoTra.DataGenerator.Entity
{
    public class CxFlowObjectVariable : CxDGRepositoryObject, IxDGExpression
    {
        /// <summary>
        /// DataType is compared with these names by exact, case-sensitive string equality, so any
        /// other spelling falls through to the empty-text branches.
        /// </summary>
        public const string VAR_DATATYPE_STRING  = "String";
        public const string VAR_DATATYPE_INTEGER = "Integer";
        public const string VAR_DATATYPE_DECIMAL = "Decimal";
        public const string VAR_DATATYPE_DATETIME = "Datetime";
        public const string VAR_DATATYPE_BINARY  = "Binary";

        public CxFlowObjectVariable(CxRepositoryObjectDesc objDesc)
            : base(objDesc)
        {
        }

        /// <summary>
        /// Joins the stored Scope, Name and TypeValue with single spaces and ends with CRLF. For
        /// example, Scope "Batch", Name "Total" and TypeValue "x" give "Batch Total x\r\n". It does
        /// not use the type or value helpers.
        /// </summary>
        public string GetCSharpString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Scope);
            sb.Append(" ");
            sb.Append(Name);
            sb.Append(" ");
            sb.Append(TypeValue);
            sb.Append("\r\n");
            return sb.ToString();
        }

        private string GetTypeString()
        {
            return GetTypeString(DataType);
        }

        /// <summary>
        /// Integer maps to long rather than int. Binary and any unrecognised type get an empty
        /// annotation.
        /// </summary>
        private static string GetTypeString(string type)
        {
            if (type == VAR_DATATYPE_STRING)
            {
                return ": String";
            }
            else if (type == VAR_DATATYPE_INTEGER)
            {
                return ": long";
            }
            else if (type == VAR_DATATYPE_DECIMAL)
            {
                return ": Decimal";
            }
            else if (type == VAR_DATATYPE_DATETIME)
            {
                return ": System.DateTime";
            }
            return "";
        }

        private string GetValueString(object val)
        {
            return GetValueString(DataType, val);
        }

        /// <summary>
        /// An empty value, as judged by CxUtils.IsEmpty, yields no initializer at all, so the
        /// emitted declaration has only a name and a type.
        /// </summary>
        private static string GetValueString(string type, object val)
        {
            if (!CxUtils.IsEmpty(val))
            {
                string valString = val.ToString();
                if (type == VAR_DATATYPE_STRING)
                {
                    // The value is put between quotes with its backslashes and quotes escaped.
                    return " = new String (\"" + valString.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\")";
                }
                else if (type == VAR_DATATYPE_INTEGER)
                {
                    // The integer text is inserted verbatim, so a value of 42 gives " = 42".
                    return " = " + valString;
                }
                else if (type == VAR_DATATYPE_DECIMAL)
                {
                    // Floating and decimal values go through double and CxUtils.ToString before
                    // formatting. Any other value, such as a string, keeps its own ToString text.
                    if (val is decimal || val is double || val is float)
                    {
                        valString = CxUtils.ToString ((double)Convert.ToDouble(val));
                    }
                    return " = new Decimal (" + valString + ")";
                }
                else if (type == VAR_DATATYPE_DATETIME)
                {
                    if (val is DateTime)
                    {
                        DateTime dt = (DateTime)val;
                        // Year through Millisecond are passed to the seven-argument constructor.
                        // The time therefore round-trips to millisecond precision, and finer ticks
                        // are dropped.
                        return " = new System.DateTime( " + dt.Year + "," + dt.Month + "," + dt.Day + "," + dt.Hour + "," + dt.Minute + "," + dt.Second + ","+dt.Millisecond+")";
                    }
                    else
                        return " = System.DateTime.Parse('" + valString + "')";
                }
            }
            // Reached for an empty value and for every type without a branch, Binary included.
            return "";
        }


        #region Properties
        public object Value
        {
            get { return this["Value"]; }
            set { this["Value"] = value; }
        }

        public string DataType
        {
            get { return (string)this["DataType"]; }
            set { this["DataType"] = value; }
        }

        public string Scope
        {
            get { return (string)this["Scope"]; }
            set { this["Scope"] = value; }
        }

        public string TypeValue
        {
            get { return (string)this["TypeValue"]; }
            set { this["TypeValue"] = value; }
        }

        public bool IsAdvancedMode
        {
            get { return (bool)this["IsAdvancedMode"]; }
            set { this["IsAdvancedMode"] = value; }
        }
        #endregion

        /// <summary>
        /// Prefix for generated names, for example "Object_" when ClassCaption is empty.
        /// </summary>
        protected override string GetNewNamePart()
        {
            return (CxUtils.IsEmpty (ClassCaption) ? "Object" : ClassCaption) + "_";
        }


        #region ScriptComponent substitution from the exported batch functions

        /// <summary>
        /// Produces a full declaration line. For example, name "n", type Integer and value 5 give
        /// "var n: long = 5;\r\n". With an empty value the result is "var n: long;\r\n".
        /// </summary>
        public static string GetCSharpString(string name, string type, object val)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("var ");
            sb.Append(name);
            sb.Append(GetTypeString(type));
            sb.Append(GetValueString(type, val));
            sb.Append(";\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// Works like the static GetCSharpString but without "var" and the name, and with no line
        /// break. For example, type Integer and value 7 give ": long = 7;".
        /// </summary>
        public static string GetTypeValueString(string type, object val)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(GetTypeString(type));
            sb.Append(GetValueString(type, val));
            sb.Append(";");
            return sb.ToString();
        }

        #endregion

        #region IxDGExpression Members
        public string ExpressionDescription
        {
            // Lists the object's properties separated by newlines.
            get { return GetPropertyListDescription("\n", true); }
        }

        string IxDGExpression.Name
        {
            get { return this.Name; }
            set { this.Name = value; }
        }        

        /// <summary>
        /// The prefix depends on the grandparent in the repository tree. A variable "Count" two
        /// levels below a batch yields "Batch.Count", one below a project yields "Project.Count",
        /// and one below a run or any other owner yields the bare "Count".
        /// </summary>
        public virtual string GetSignature()
        {
            if (Parent.Parent is CxRun)
                return Name;
            if (Parent.Parent is CxBatch)
                return "Batch." + Name;
            if (Parent.Parent is CxProject)
                return "Project." + Name;
            return Name;
        }

        public string Comment
        {
            get { return (string)this["Comment"]; }
            set { this["Comment"] = value; }
        }

        #endregion
    }
}
