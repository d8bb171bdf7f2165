/*
 * Holds the state of one current lookup record: its id, a sequence index, a run-synchronously
 * flag, its column values by index and the record accessor used with it. The properties are plain
 * get/set storage, and only the constructors set starting values.
 */
namespace DalvoTra.DataGenerator.Engine
{
    using DalvoTra.DataGenerator.Engine.Common;
    using DalvoTra.LookUpLibrary;

    internal class CxLookUpCurRecordDesc
    {
        private int m_RecId;
        private int m_SeqInx;
        private bool m_IsRunSync;
        private object[] m_RecColValuesByInx;
        private CxAbstractLookUpRecordAccessor m_RecordAccessor;

        #region Properties

        public int RecId
        {
            get { return m_RecId; }
            set { m_RecId = value; }
        }
        
        public int SeqInx
        {
            get { return m_SeqInx; }
            set { m_SeqInx = value; }
        }

        public bool IsRunSync
        {
            get { return m_IsRunSync; }
            set { m_IsRunSync = value; }
        }

        public object[] ColValues
        {
            get { return m_RecColValuesByInx; }
            set { m_RecColValuesByInx = value; }
        }

        public CxAbstractLookUpRecordAccessor RecordAccessor
        {
            get { return m_RecordAccessor; }
            set { m_RecordAccessor = value; }
        }
        #endregion

        /// <summary>
        /// Allocates colCount null entries for the record's columns.
        /// </summary>
        public CxLookUpCurRecordDesc(int recId, int colCount, CxAbstractLookUpRecordAccessor recordAccessor)
        : this(recId, new object[colCount], recordAccessor)
        {
        }

        /// <summary>
        /// Keeps the given array itself, not a copy, so changes made through either reference are
        /// shared; SeqInx starts at 0 and IsRunSync at false.
        /// </summary>
        public CxLookUpCurRecordDesc(int recId, object[] colValues, CxAbstractLookUpRecordAccessor recordAccessor)
        {
            m_RecId = recId;
            m_SeqInx = 0;
            m_RecColValuesByInx = colValues;
            m_RecordAccessor = recordAccessor;
        }
    }
}
