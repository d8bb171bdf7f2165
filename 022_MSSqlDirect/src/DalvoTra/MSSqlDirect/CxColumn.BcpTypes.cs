using System;

namespace DalvoTra.MSSqlDirect
{
    public partial class CxColumn
    {
        // Bulk copy program variable types (SQL Server ODBC driver).
        internal const int SQLCHARACTER = 0x2f;
        internal const int SQLNCHAR = 0xef;
        internal const int SQLBINARY = 0x2d;
        internal const int SQLINT1 = 0x30;
        internal const int SQLBIT = 0x32;
        internal const int SQLINT2 = 0x34;
        internal const int SQLINT4 = 0x38;
        internal const int SQLINT8 = 0x7f;
        internal const int SQLFLT4 = 0x3b;
        internal const int SQLFLT8 = 0x3e;
        internal const int SQLDATETIME = 0x3d;
        internal const int SQLUNIQUEID = 0x24;

        /// <summary>
        /// The bulk copy type of the program variable for values of the .NET type; numbers, dates,
        /// booleans and GUIDs are fixed length, strings (national ones for N... SQL types) and
        /// bytes are not. Decimals go as doubles, other types as their text.
        /// </summary>
        public static Int32 TypeToDbType(Type type, String sqlType, ref Boolean isFixedLength)
        {
            isFixedLength = true;
            if (type == typeof(Int32)) return SQLINT4;
            if (type == typeof(Int16)) return SQLINT2;
            if (type == typeof(Byte)) return SQLINT1;
            if (type == typeof(Int64)) return SQLINT8;
            if (type == typeof(Boolean)) return SQLBIT;
            if (type == typeof(Single)) return SQLFLT4;
            if (type == typeof(Double) || type == typeof(Decimal)) return SQLFLT8;
            if (type == typeof(DateTime)) return SQLDATETIME;
            if (type == typeof(Guid)) return SQLUNIQUEID;
            isFixedLength = false;
            if (type == typeof(Byte[])) return SQLBINARY;
            if (sqlType != null && sqlType.ToUpper().StartsWith("N")) return SQLNCHAR;
            return SQLCHARACTER;
        }

        /// <summary>
        /// Size in bytes of a fixed length value of the column's type.
        /// </summary>
        internal Int32 FixedSize
        {
            get
            {
                switch (m_SqlType)
                {
                    case SQLINT1: case SQLBIT: return 1;
                    case SQLINT2: return 2;
                    case SQLINT4: case SQLFLT4: return 4;
                    case SQLUNIQUEID: return 16;
                    default: return 8;
                }
            }
        }

        /// <summary>
        /// A native buffer for one fixed length value; released with Module1.delete.
        /// </summary>
        public unsafe byte* AllocBuffer()
        {
            return (byte*)Module1.@new((uint)FixedSize);
        }
    }
}
