/*
 * Drives a bulk copy of rows into one table through native bulk-copy calls, each made on the
 * handle returned by m_Connection.Process(). InitBcp starts the copy for m_TableName, and
 * BindColumn ties each column to a pointer slot in the unmanaged array m_MarshaledCurrentRecord.
 * Commit flushes a batch, and Close ends the copy and frees the buffers. Row counts returned by
 * the batch and finish calls accumulate in m_Commited. Every native failure is turned into
 * ExMSSqlDirectError, carrying a message from CxMSQLConnection.BuildErrorMessage.
 */
using System;
using System.Runtime.InteropServices;

namespace DalvoTra.MSSqlDirect
{
    public unsafe partial class CxBcpInserter
    {
        private Int32 m_Processed;
        /// <summary>
        /// Running total of rows that the batch and finish calls report as committed.
        /// </summary>
        private Int32 m_Commited;

        // Private members
        private CxMSQLConnection m_Connection;

        /// <summary>
        /// Close sets this false before anything else, so a second Close does nothing.
        /// </summary>
        private Boolean m_IsOpened;
        private String m_TableName;
        private Object[] m_CurrentRecord;
        private CxColumn[] m_Columns;
        /// <summary>
        /// Unmanaged array with one pointer slot per column; slot inx sits at byte offset inx *
        /// sizeof(byte*).
        /// </summary>
        private unsafe byte** m_MarshaledCurrentRecord;

        /// <summary>
        /// One-byte buffer, allocated when first needed and shared by every variable-length column
        /// slot.
        /// </summary>
        private unsafe byte* m_SampleByte;
        DateTime m_ZeroDateTime;
        private Boolean m_IsInError;

        /////////////////// PROPerties ////////////////////
        public Object[] CurrectRecord
        {
            get { return m_CurrentRecord; }
        }

        ///
///////////////////// Public Methods /////////////////////
///
        public void Commit()
        {
            // The returned count is added to m_Commited; -1 means failure and is thrown instead.
            Int32 processed = Module1.bcp_batch(
                m_Connection.Process()
            );

            if( processed == -1 )
            {
                throw new ExMSSqlDirectError(
                    CxMSQLConnection.BuildErrorMessage(
                        2, m_Connection.Process(), 1
                    )
                );
            }

            m_Commited += processed;
        }


        public void Close()
        {
            if( m_IsOpened )
            {
                // Cleared first, so that if the finish call below throws, a later Close cannot
                // release the buffers a second time.
                m_IsOpened = false;
                // Buffers are released before the finish call, so its -1 result is thrown only
                // after they are gone.
                ReleaseDynamicBuffers();
                ReleaseStaticBuffers();

                Int32 processed = Module1.bcp_done(
                    m_Connection.Process()
                );

                if( processed == -1 )
                {
                    throw new ExMSSqlDirectError(
                        CxMSQLConnection.BuildErrorMessage(
                            2, m_Connection.Process(), 1
                        )
                    );
                }

                m_Commited += processed;
            }
        }

        ///
///////////////////// Private Routines /////////////////////
        ///
        private void InitBcp()
        {
            unsafe
            {
                IntPtr pTableName = Marshal.StringToHGlobalAnsi( m_TableName );

                Int16 res;
                // Null data and error file names mean rows come from the bound buffers; any result
                // other than 1 is a failure.
                res = Module1.bcp_initA(
                    m_Connection.Process(), (SByte*)pTableName.ToPointer(), 
                    null, null, 1
                );

                if( res != 1 )
                {
                    throw new ExMSSqlDirectError(
                        CxMSQLConnection.BuildErrorMessage(
                            2, m_Connection.Process(), 1
                        )
                    );
                }
            
            }
        }

        private void BindColumn(CxColumn column, Int32 inx)
        {
            unsafe
            {
                Int32 curr_rec_offset, column_length;
                Int16 bind_res;

                // All variable-length columns bind to the shared one-byte buffer with length 1.
                if( !column.IsFixedLength )
                {
                    if( m_SampleByte == null )
                    {
                        byte* bt = (byte*)Module1.mf( sizeof( byte ) );
                        
                        m_SampleByte = bt;
                    }

                    // With 4-byte pointers, inx 3 gives offset 12, which is the fourth slot.
                    curr_rec_offset = inx * sizeof( byte* );
                    *(int*)( curr_rec_offset + (UInt32)(m_MarshaledCurrentRecord) ) = (int)m_SampleByte;
                    column_length = 1;
                }
                else
                {
                    // Each fixed-length column gets its own buffer sized by the column and binds
                    // with column.Length.
                    curr_rec_offset = inx * sizeof( byte* );
                    *( (int*)( curr_rec_offset + (UInt32)m_MarshaledCurrentRecord ) ) = (Int32)AllocValueStorage( column );
                    column_length = column.Length;
                }

                // Binds the pointer just stored in the slot to server column column.Index with its
                // SqlType; a result of 0 means failure.
                bind_res = Module1.bcp_bind(
                    m_Connection.Process(),
                    (byte*)*( (int*)( curr_rec_offset + (UInt32)m_MarshaledCurrentRecord ) ),
                    0, column_length, null, 0, column.SqlType, column.Index );

                if( bind_res == 0 )
                {
                    throw new ExMSSqlDirectError(
                        CxMSQLConnection.BuildErrorMessage(
                            2, m_Connection.Process(), 1
                        )
                    );
                    
                }
            }
        }

        private unsafe void* MarshalAnsiString(Object val, int* length)
        {
            // val must not be null, since ToString is called on it; *length receives the character
            // count.
            String val_str = val.ToString();
            *length = val_str.Length;
            IntPtr Ptr;
            Ptr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(
                val.ToString()
            );
            // The block comes from the HGlobal heap and must be released with Marshal.FreeHGlobal.
            return Ptr.ToPointer();
        }

        private unsafe void* MarshalUniString(Object val, int* length)
        {
            String val_str = val.ToString();
            *length = val_str.Length << 1;
            IntPtr Ptr;
            Ptr = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(
                val.ToString()
            );
            
            return Ptr.ToPointer();
        }

        private unsafe byte* AllocValueStorage(CxColumn column)
        {
            if( column.IsFixedLength )
            {
                return column.AllocBuffer();
            }
            else
            {
                // Non-fixed columns get a one-byte block, the same size used for the shared sample
                // byte.
                return (byte*)Module1.mf( sizeof( byte ) );
            }
        }


        // Deletes allocated in unmanaged code memory
        // and zeroes remembered handles
        private unsafe void ReleaseDynamicBuffers()
        {
            for( Int32 inx = 0; inx != m_Columns.Length; ++inx )
            {
                // Zero marks no buffer, and resetting each entry afterwards means a repeated call
                // frees nothing twice.
                if( m_Columns[inx].DynamicBufferPtr != new IntPtr(0) )
                {
                    Marshal.FreeHGlobal( m_Columns[inx].DynamicBufferPtr );
                }
                m_Columns[inx].DynamicBufferPtr = new IntPtr(0);
            }
        }

        private unsafe void ReleaseStaticBuffers()
        {
            for( int iter = 0; iter != m_Columns.Length; ++iter )
            {
                // Only fixed-length slots own their buffers; the other slots hold the shared
                // sample byte pointer.
                if( m_Columns[iter].IsFixedLength )
                {
                    byte** ColumnBuf = (byte**)( iter * sizeof( byte* ) + (UInt32)( m_MarshaledCurrentRecord ) );

                    if( (Int32)(*ColumnBuf) != 0 )
                        Module1.delete( (void*)*ColumnBuf );
                }
            }
            // The pointer array itself is deleted last, after its slots have been read.
            Module1.delete( m_MarshaledCurrentRecord );
        }

        public void Dispose()
        {
            // This only suppresses finalization; Close, not this method, releases the buffers and
            // ends the bulk copy.
            GC.SuppressFinalize( this );
        }
    }
}
