/*
 * Describes one column for bulk binding: its managed type, its ordinal in the target table
 * (Index), its position in the record (RecordIndex), its length and an unmanaged buffer pointer.
 * Each constructor stores the given values and then calls AnalyzeType, which derives the SQL type
 * code and the fixed-length flag through TypeToDbType. Constructors that take no length store -10.
 */
using System;
using System.Runtime.InteropServices;

namespace DalvoTra.MSSqlDirect
{
    public partial class CxColumn
    {
        System.Type m_Type;
        Int32 m_Index;
        Int32 m_RecordIndex;
        Int32 m_Length;
        Int32 m_SqlType;
        Boolean m_IsFixedLength;
        IntPtr m_DynamicBufferPtr;

        public CxColumn(System.Type type, Int32 inx, Int32 length, String sqlType)
        {
            m_Index     = inx;
            m_Type      = type;
            m_Length    = length;
            // Zero means no dynamic buffer is held, and ReleaseDynamicBuffers frees only nonzero
            // values.
            m_DynamicBufferPtr = new IntPtr(0);
            // Runs after m_Length is set, so the Guid override of 16 replaces any given length.
            AnalyzeType( type, sqlType );
        }

        public CxColumn(System.Type type, Int32 inx, Int32 length)
        {
            m_Index     = inx;
            m_Type      = type;
            m_Length    = length;
            m_DynamicBufferPtr = new IntPtr(0);
            AnalyzeType( type, null );
        }

        public CxColumn( System.Type type, Int32 inx, String sqlType )
        {
            m_Index     = inx;
            m_Type      = type;
            m_Length    = -10;
            m_DynamicBufferPtr = new IntPtr(0);
            AnalyzeType( type, sqlType );
        }

        public CxColumn(System.Type type, Int32 inx)
        {
            m_Index     = inx;
            m_Type      = type;
            m_Length    = -10;
            m_DynamicBufferPtr = new IntPtr(0);
            AnalyzeType( type, null );
        }

        // COMputed PROPerties
        public System.Type ColumnType
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
            }
        }

        public Int32 Index
        {
            get
            {
                return m_Index;
            }
            set
            {
                m_Index = value;
            }
        }

        public Int32 RecordIndex
        {
            get
            {
                return m_RecordIndex;
            }
            set
            {
                m_RecordIndex = value;
            }
        }

        public Int32 Length
        {
            get
            {
                return m_Length;
            }
        }
    
        public Int32 SqlType
        {
            get
            {
                return m_SqlType;
            }
        }

        public Boolean IsFixedLength
        {
            get { return m_IsFixedLength; }
        }

        public IntPtr DynamicBufferPtr
        {
            get
            {
                return m_DynamicBufferPtr;
            }
            set
            {
                // Any nonzero value set here is later passed to Marshal.FreeHGlobal, so it must
                // come from an HGlobal allocation.
                m_DynamicBufferPtr = value;
            }
        }

    /////////////////////// Private Routines ////////////////////
        private void AnalyzeType(Type type, String sqlType)
        {
            // m_IsFixedLength is set through the ref argument; the constructors that take no
            // sqlType pass null here.
            m_SqlType = TypeToDbType( type, sqlType, ref m_IsFixedLength );

            // A Guid column is always 16 bytes long: new CxColumn(typeof(Guid), 1, 40) ends with
            // Length 16.
            if( type == typeof( Guid ) ) m_Length = 16;
        }

        /// <summary>
        /// Repeats the four-argument constructor's steps on an existing instance.
        /// </summary>
        private void Init(System.Type type, Int32 inx, Int32 length, String sqlType)
        {
            m_Index     = inx;
            m_Type      = type;
            m_Length    = length;
            m_DynamicBufferPtr = new IntPtr(0);
            AnalyzeType( type, sqlType );
        }

    }
}
