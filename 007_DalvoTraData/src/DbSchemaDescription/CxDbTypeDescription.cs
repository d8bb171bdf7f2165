/*
 * Holds the description of one database type as it was handed to the constructor. Every property
 * is stored as the raw string it was given, with no parsing. The one exception is the search
 * ability, which the constructor turns from a numeric string code into an NxDbTypeSearchAbility
 * value. The public properties only read, so outside code cannot change an instance after it is
 * built.
 */
using System.Data.Common;

namespace DalvoTra.Data.DbSchemaDescription {
    /// <summary>
    /// Описание одного типа базы данных
    /// </summary>
    public class CxDbTypeDescription {
        /// <summary>
        /// The flag and size fields keep the caller's text unchanged, null included. A value such
        /// as IsNullable is therefore whatever text the source supplied, not a parsed boolean.
        /// </summary>
        protected string m_Name;
        protected string m_Code;
        protected string m_ColumnSize;
        protected string m_IsNullable;
        protected string m_IsCaseSensitive;
        protected string m_IsUnsigned;
        protected string m_IsFixedPrecisionAndScale;
        protected string m_IsCanBeAutoincrementing;
        protected string m_LocalTypeName;
        protected string m_MinimumScale;
        protected string m_MaximumScale;
        protected string m_IsLong;
        protected string m_IsBestMatch;
        protected string m_IsFixedLength;

        /// <summary>
        /// The only field converted to a typed value. It is set once in the constructor from the
        /// searchAbility code.
        /// </summary>
        protected NxDbTypeSearchAbility m_SearchAbility;

        /// <summary>
        /// Copies each argument into its field as given, then maps searchAbility. Nothing here is
        /// validated, so null or empty strings are accepted for every parameter.
        /// </summary>
        public CxDbTypeDescription(string name,
            string code,
            string columnSize,
            string isNullable,
            string isCaseSensitive,
            string isUnsigned,
            string isFixedPrecisionAndScale,
            string isCanBeAutoincrementing,
            string localTypeName,
            string minimumScale,
            string maximumScale,
            string isLong,
            string isBestMatch,
            string isFixedLength,
            string searchAbility) {
            m_Name = name;
            m_Code = code;
            m_ColumnSize = columnSize;
            m_IsNullable = isNullable;
            m_IsCaseSensitive = isCaseSensitive;
            m_IsUnsigned = isUnsigned;
            m_IsFixedPrecisionAndScale = isFixedPrecisionAndScale;
            m_IsCanBeAutoincrementing = isCanBeAutoincrementing;
            m_LocalTypeName = localTypeName;
            m_MinimumScale = minimumScale;
            m_MaximumScale = maximumScale;
            m_IsLong = isLong;
            m_IsBestMatch = isBestMatch;
            m_IsFixedLength = isFixedLength;
            // The match is exact on the strings "1" to "4". For example, "3" gives
            // DB_ALL_EXCEPT_LIKE, while " 3", "0" or a null string fall to the default case and
            // give DB_UNKNOWN.
            switch (searchAbility) {
                case "1":
                    m_SearchAbility = NxDbTypeSearchAbility.DB_UNSEARCHABLE;
                    break;
                case "2":
                    m_SearchAbility = NxDbTypeSearchAbility.DB_LIKE_ONLY;
                    break;
                case "3":
                    m_SearchAbility = NxDbTypeSearchAbility.DB_ALL_EXCEPT_LIKE;
                    break;
                case "4":
                    m_SearchAbility = NxDbTypeSearchAbility.DB_SEARCHABLE;
                    break;
                default:
                    m_SearchAbility = NxDbTypeSearchAbility.DB_UNKNOWN;
                    break;
            }
        }
        /// <summary>
        /// The getters below only return the stored fields; subclasses can still write the
        /// protected fields directly.
        /// </summary>
        public string Name {
            get {
                return m_Name;
            }
        }
        public string Code {
            get {
                return m_Code;
            }
        }
        public string ColumnSize {
            get {
                return m_ColumnSize;
            }
        }
        public string IsNullable {
            get {
                return m_IsNullable;
            }
        }
        public string IsCaseSensitive {
            get {
                return m_IsCaseSensitive;
            }
        }
        public string IsUnsigned {
            get {
                return m_IsUnsigned;
            }
        }
        public string IsFixedPrecisionAndScale {
            get {
                return m_IsFixedPrecisionAndScale;
            }
        }
        public string IsCanBeAutoincrementing {
            get {
                return m_IsCanBeAutoincrementing;
            }
        }
        public string LocalTypeName {
            get {
                return m_LocalTypeName;
            }
        }
        public string MinimumScale {
            get {
                return m_MinimumScale;
            }
        }
        /// <summary>
        /// Returns the value stored from the maximumScale constructor argument.
        /// </summary>
        public string MaximimScale {
            get {
                return m_MaximumScale;
            }
        }
        public string IsLong {
            get {
                return m_IsLong;
            }
        }
        public string IsBestMatch {
            get {
                return m_IsBestMatch;
            }
        }
        public string IsFixedLength {
            get {
                return m_IsFixedLength;
            }
        }

        /// <summary>
        /// Result of the constructor's mapping, never the raw code string, so callers cannot
        /// recover an unrecognised code from it.
        /// </summary>
        public NxDbTypeSearchAbility SearchAbility {
            get {
                return m_SearchAbility;
            }
        }
    }
}
