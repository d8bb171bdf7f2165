/*
 * Range constraint that stores its Low and High bounds as strings and renders them as a BETWEEN
 * clause for display.
 */
using System.Windows;
using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.DataGenerator.Entity
{
    public class CxBetweenConstraint:CxAbstractFieldConstraint
    {
        #region Public Properties
        public CxBetweenConstraint(CxRepositoryObjectDesc objDesc)
            : base(objDesc)
        {
            // Every instance gets the Between type at construction, even before Init copies
            // another constraint's values.
            ConstraintType = NxConstraintType.Between;
        }
        public string High
        {
            get { return (string)this["High"]; }
            set { this["High"]=value; }
        }
        public string Low
        {
            get { return (string)this["Low"]; }
            set { this["Low"] = value; }
        }

        protected override string GetText()
        {
            // Bounds are inserted verbatim inside single quotes. For example, Low "1" and High
            // "10" give BETWEEN '1' AND '10', and null bounds become empty quotes.
            return @"BETWEEN '" + Low + @"' AND '" + High + @"'";
        }

        /// <summary>
        /// The base call copies the name, type and comment. The bounds are copied only when the
        /// source is also a between constraint.
        /// </summary>
        public override void Init(CxAbstractConstraint constraint)
        {
            base.Init(constraint);
            if (constraint is CxBetweenConstraint)
            {
                CxBetweenConstraint obj = (CxBetweenConstraint)constraint;
                High = obj.High;
                Low = obj.Low;
            }
        }


        #endregion
    }
}
