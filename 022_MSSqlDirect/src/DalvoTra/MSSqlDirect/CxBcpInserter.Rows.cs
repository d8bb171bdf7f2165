/*
 * Sends rows to a SQL Server table through the ODBC bulk copy calls. The constructor starts the
 * copy and binds each given column to its own slot of the marshaled record. It binds every other
 * table column to a null value. After that, each Process call reads CurrentRecord, writes fixed
 * length values into their bound slots, points variable length columns at buffers made for that
 * row, and sends the row. Per-row buffers are released after each send, whether it succeeds or
 * not, and m_Processed counts only rows that were sent.
 */
using System;
using System.Runtime.InteropServices;

namespace DalvoTra.MSSqlDirect
{
    public unsafe partial class CxBcpInserter
    {
        /// <summary>
        /// This length is passed to bcp_bind and bcp_collen to mark a value as null.
        /// </summary>
        const int SQL_NULL_DATA = -1;

        /// <summary>
        /// Starts a bulk copy into the table and binds the columns, each to the slot of its
        /// position in CurrectRecord; the other columns of the table's schemaWidth ones are sent
        /// as null.
        /// </summary>
        public CxBcpInserter(String tableName, CxMSQLConnection connection, CxColumn[] columns, Int32 schemaWidth)
        {
            m_TableName = tableName;
            m_Connection = connection;
            m_Columns = columns;
            m_CurrentRecord = new Object[columns.Length];
            m_ZeroDateTime = new DateTime(1900, 1, 1);
            // The block holds one pointer per column, and every pointer is cleared below so no
            // slot holds a stale pointer before BindColumn runs.
            m_MarshaledCurrentRecord = (byte**)Module1.@new((uint)(columns.Length * sizeof(byte*)));
            for (Int32 i = 0; i != columns.Length; i++)
            {
                m_MarshaledCurrentRecord[i] = null;
            }
            // The bulk copy must be started before any column is bound, so InitBcp comes before
            // both binding loops.
            InitBcp();
            m_IsOpened = true;
            for (Int32 i = 0; i != columns.Length; i++)
            {
                // RecordIndex ties the column to slot i of CurrentRecord and of the marshaled
                // record before the column is bound.
                columns[i].RecordIndex = i;
                BindColumn(columns[i], i);
            }
            // Table ordinals are 1-based up to schemaWidth, and those matched by no column's Index
            // get a null binding. For example, columns with Index 1 and 3 in a 4-column table
            // leave ordinals 2 and 4 bound as null for every row.
            for (Int32 ordinal = 1; ordinal <= schemaWidth; ordinal++)
            {
                if (Array.Exists(columns, c => c.Index == ordinal))
                {
                    continue;
                }
                // A zero result is taken as failure and turned into an exception carrying the
                // connection's error message.
                if (Module1.bcp_bind(m_Connection.Process(), null, 0, SQL_NULL_DATA, null, 0, CxColumn.SQLCHARACTER, ordinal) == 0)
                {
                    throw new ExMSSqlDirectError(CxMSQLConnection.BuildErrorMessage(2, m_Connection.Process(), 1));
                }
            }
        }

        /// <summary>
        /// Sends CurrectRecord as one row: fixed length values are written into their bound
        /// buffers, the others are marshaled for this row only.
        /// </summary>
        public void Process()
        {
            void* proc = m_Connection.Process();
            try
            {
                for (Int32 i = 0; i != m_Columns.Length; i++)
                {
                    CxColumn column = m_Columns[i];
                    Object val = m_CurrentRecord[i];
                    // A null reference and DBNull both send the column as null for this row only,
                    // and the binding stays in place for later rows.
                    if (val == null || val is DBNull)
                    {
                        Module1.bcp_collen(proc, SQL_NULL_DATA, column.Index);
                    }
                    else if (column.IsFixedLength)
                    {
                        WriteFixedValue(m_MarshaledCurrentRecord[i], column, val);
                        Module1.bcp_collen(proc, column.FixedSize, column.Index);
                    }
                    else
                    {
                        Int32 length;
                        void* data;
                        if (val is Byte[])
                        {
                            Byte[] bytes = (Byte[])val;
                            length = bytes.Length;
                            // At least one byte is allocated, so an empty array still gets a
                            // buffer while its length of 0 is what gets sent.
                            data = Marshal.AllocHGlobal(Math.Max(length, 1)).ToPointer();
                            Marshal.Copy(bytes, 0, (IntPtr)data, length);
                        }
                        else if (column.SqlType == CxColumn.SQLNCHAR)
                        {
                            data = MarshalUniString(val, &length);
                        }
                        else
                        {
                            data = MarshalAnsiString(val, &length);
                        }
                        // The buffer is recorded on the column so it can be released once the row
                        // is done.
                        column.DynamicBufferPtr = (IntPtr)data;
                        Module1.bcp_colptr(proc, (byte*)data, column.Index);
                        Module1.bcp_collen(proc, length, column.Index);
                    }
                }
                // Any result other than 1 marks the inserter as in error and throws, and
                // m_Processed is then not incremented.
                if (Module1.bcp_sendrow(proc) != 1)
                {
                    m_IsInError = true;
                    throw new ExMSSqlDirectError(CxMSQLConnection.BuildErrorMessage(2, proc, 1));
                }
                m_Processed++;
            }
            finally
            {
                // This runs after every row, also when marshaling or sending throws.
                ReleaseDynamicBuffers();
            }
        }

        /// <summary>
        /// Converts val to the column's SQL type and writes it into the bound buffer; a type not
        /// listed leaves the buffer untouched. A GUID is copied as its 16-byte ToByteArray form.
        /// </summary>
        private void WriteFixedValue(byte* buffer, CxColumn column, Object val)
        {
            switch (column.SqlType)
            {
                case CxColumn.SQLINT1: *buffer = Convert.ToByte(val); break;
                case CxColumn.SQLBIT: *buffer = (byte)(Convert.ToBoolean(val) ? 1 : 0); break;
                case CxColumn.SQLINT2: *(Int16*)buffer = Convert.ToInt16(val); break;
                case CxColumn.SQLINT4: *(Int32*)buffer = Convert.ToInt32(val); break;
                case CxColumn.SQLINT8: *(Int64*)buffer = Convert.ToInt64(val); break;
                case CxColumn.SQLFLT4: *(Single*)buffer = Convert.ToSingle(val); break;
                case CxColumn.SQLFLT8: *(Double*)buffer = Convert.ToDouble(val); break;
                case CxColumn.SQLUNIQUEID: Marshal.Copy(((Guid)val).ToByteArray(), 0, (IntPtr)buffer, 16); break;
                // Example: 3 January 1900 at 12:00 gives a span of 2.5 days, so the day word is 2
                // and the time word is 0.5 × 86400 × 300 = 12,960,000.
                case CxColumn.SQLDATETIME:
                    // DBDATETIME: days since 1 January 1900, then three-hundredths of a second.
                    TimeSpan span = Convert.ToDateTime(val) - m_ZeroDateTime;
                    *(Int32*)buffer = (Int32)Math.Floor(span.TotalDays);
                    *(UInt32*)(buffer + 4) = (UInt32)Math.Round((span.TotalDays - Math.Floor(span.TotalDays)) * 86400 * 300);
                    break;
            }
        }
    }
}
