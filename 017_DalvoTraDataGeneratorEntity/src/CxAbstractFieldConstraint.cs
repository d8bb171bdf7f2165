/*
 * Base class for a constraint that belongs to a single field, whose repository parent is that
 * field.
 */
using System.Windows;
using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.DataGenerator.Entity
{
    public abstract class CxAbstractFieldConstraint:CxAbstractConstraint
    {
        #region Public Methods
        public CxAbstractFieldConstraint(CxRepositoryObjectDesc objDesc) : base(objDesc) { }
        public override void Init(CxAbstractConstraint constraint)
        {
            base.Init(constraint);

        }


        #endregion
        #region Public Properties
        /// <summary>
        /// A parent that is not a CxAbstractField throws InvalidCastException here.
        /// </summary>
        public CxAbstractField Field
        {
            get { return (CxAbstractField)Parent; }
        }
        #endregion


    }
}
