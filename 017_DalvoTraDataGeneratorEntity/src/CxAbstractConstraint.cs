/*
 * Base class for constraint repository objects. The constraint kind is stored as a string name in
 * the "Type" property and converted to and from NxConstraintType through a static table by array
 * index. Subclasses provide the rendered "Text", and Init copies the fields common to all
 * constraints from another constraint.
 */
using System;
using System.Windows;
using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.DataGenerator.Entity
{
    public abstract class CxAbstractConstraint:CxDGRepositoryObject
    {
        #region Static Props
        /// <summary>
        /// The array index is the integer value of the NxConstraintType it names. Reordering either
        /// the array or the enum breaks the conversions in both directions.
        /// </summary>
        protected static string[] m_ConstraintTypeNames = 
        {
            "Between",
            "Enumeration",
            "Check",
            "ForeignKey",
            "Unique",
            "PrimaryKey"
        };
        #endregion
        #region Public Methods
        public CxAbstractConstraint(CxRepositoryObjectDesc objDesc)
            : base(objDesc) { }

        /// <summary>
        /// Reads of the calculated "Text" property are answered by the subclass's GetText. All
        /// other properties go to the base class.
        /// </summary>
        protected override object GetPropertyCalculatedValue(CxAbstractProperty prop)
        {
            switch (prop.Name)
            {
                case "Text": return GetText();
                default: return base.GetPropertyCalculatedValue(prop);
            }
        }
        protected  abstract string GetText();
        /// <summary>
        /// Stores the type's name, not its number, so the "Type" property holds a string such as
        /// "Between".
        /// </summary>
        public void SetConstraintType(NxConstraintType type)
        {
            this["Type"] = GetConstraintTypeName(type);
        }
        public NxConstraintType GetConstraintType()
        {

            return GetConstraintTypeByName((string)this["Type"]);
        }
        /// <summary>
        /// A null or unknown name falls back to PrimaryKey. Otherwise the name's index is cast to
        /// the enum, so "Check" becomes the value 2.
        /// </summary>
        public static NxConstraintType GetConstraintTypeByName(string constraintTypeName)
        {
            NxConstraintType res = NxConstraintType.PrimaryKey;
            if (Array.IndexOf(m_ConstraintTypeNames, constraintTypeName) >= 0)
            {
                res = (NxConstraintType)Array.IndexOf(m_ConstraintTypeNames,constraintTypeName);
            }
            return res;
           
        }
        /// <summary>
        /// There is no range check, so an enum value outside 0..5 throws IndexOutOfRangeException.
        /// </summary>
        public static string GetConstraintTypeName(NxConstraintType constraintType)
        {
            return m_ConstraintTypeNames[(int)constraintType];
        }

        /// <summary>
        /// Copies the name, type and comment. Subclass overrides call this first and then copy
        /// their own properties.
        /// </summary>
        public virtual void Init(CxAbstractConstraint constraint)
        {
           
           
            Name = constraint.Name;
            ConstraintType = constraint.ConstraintType;
            Comment = constraint.Comment;


        }

        #endregion
        #region Public Properties
        public string Text
        {
            get { return (string)this["Text"]; }
        }
        /// <summary>
        /// Both accessors go through the string stored in "Type". An unrecognised stored string
        /// therefore reads back as PrimaryKey.
        /// </summary>
        public NxConstraintType ConstraintType
        {
            get { return (NxConstraintType)GetConstraintType(); }
            set { SetConstraintType(value); }
        }
        public string Comment
        {
            get { return (string)this["Comment"]; }
            set { this["Comment"]=value; }
        }
        #endregion
       
    }
}
