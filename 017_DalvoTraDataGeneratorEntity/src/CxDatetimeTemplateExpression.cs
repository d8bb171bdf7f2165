/*
 * A template expression whose display text first swaps the %DateComponent% placeholder for a
 * readable unit word, then runs the base argument replacement in Text form.
 */
using DalvoTra.DataGenerator.Functions;
using System;

namespace DalvoTra.DataGenerator.Entity
{
    public class CxDatetimeTemplateExpression : CxTemplateExpression
    {
        public CxDatetimeTemplateExpression(CxTemplate template, string alternativeName) : base(template, alternativeName)
        {
        }

        #region Private fields
        private const string DATECOMPONENT_ARGUMENT = "DateComponent";

        /// <summary>
        /// Indexed by the integer value of the DateComponents argument, so the order must line up
        /// with that enum; for example, value 4 picks "day(s)".
        /// </summary>
        private string[] DATECOMPONENT_VALUES = { "millisecond(s)", "second(s)", "minute(s)", "hour(s)", "day(s)", "week(s)", "month(s)", "quarter(s)", "year(s)" };
        #endregion

        protected override string GetDisplayExpression()
        {
            string comments = Comments;
            // The unit word is substituted only when the comments contain the placeholder and the
            // argument holds a value; otherwise the text goes to ReplaceArgumentsWithValues
            // unchanged.
            if (comments.IndexOf(String.Format("%{0}%", DATECOMPONENT_ARGUMENT)) > -1 && this[DATECOMPONENT_ARGUMENT] != null)
            {
                DateComponents dateComponent = (DateComponents)this[DATECOMPONENT_ARGUMENT];
                string dateComponentString = DATECOMPONENT_VALUES[(int)dateComponent];
                comments = comments.Replace(String.Format("%{0}%", DATECOMPONENT_ARGUMENT), dateComponentString);
            }
            return ReplaceArgumentsWithValues(comments, NxDisplayType.Text);
        }
    }
}
