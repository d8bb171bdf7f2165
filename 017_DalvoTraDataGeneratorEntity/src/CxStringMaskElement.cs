/*
 * Definition object with three persisted properties, Pattern, Value and Count, which ToString
 * renders into one text fragment.
 */
using System;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Entity
{
    public class CxStringMaskElement : CxAbstractDefinition
    {
        protected int m_Count;
        protected string m_Pattern = "";
        protected string m_Value = "";

        public CxStringMaskElement()
        {
        }

        [AxDefinitionProperty()]
        public string Pattern
        {
            get { return m_Pattern; }
            set { m_Pattern = value; }
        }
        [AxDefinitionProperty()]
        public string Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }
        
        [AxDefinitionProperty()]
        public int Count
        {
            get { return m_Count; }
            set { m_Count = value; }
        }

        /// <summary>
        /// Patterns "6" and "7" produce a negated bracket: Value "abc" with Count 3 gives
        /// ^[^(abc)]^{3}. Pattern "4" with a Value shorter than two characters emits the value
        /// bare, so "x" with 3 gives x^{3}. Every other case is bracketed, so "abc" with 3 gives
        /// ^[abc]^{3}. Doubled braces in the formats are literal braces.
        /// </summary>
        public override string ToString()
        {
            string str = String.Empty;

            if (Pattern == "6" || Pattern == "7")
            {
                str = String.Format("^[^({0})]^{{{1}}}", Value, Count);
            }
            else
            {
                if (Pattern == "4" && Value.Length < 2)
                {
                    str = Value;
                }
                else
                {
                    str = String.Format("^[{0}]", Value);
                }

                str += String.Format("^{{{0}}}", Count);
            }

            return str;
        }
    }
}
