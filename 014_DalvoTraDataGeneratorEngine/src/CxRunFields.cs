/*
 * Hashtable that maps each field name to its position in a fixed-size value array. The indexer
 * reads and writes FieldValues through that position, so only names given to the constructor can
 * be used.
 */
using System;
using System.Collections;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Engine
{	
    internal class CxRunFields : Hashtable
    {
        object[] m_Values;
        public object[] FieldValues { get { return m_Values; } }

        public override object this [object key]
        {
            get {
                    Object obj = base[key];
                    // An unknown name raises ENGINE_018 with the field name, instead of returning
                    // null or adding an entry.
                    if (obj == null)
                        Raise(key);

                    return m_Values[(int)obj];
                }
            set {
                    Object obj = base[key];
                    if (obj == null)
                        Raise(key);
                    m_Values[(int)obj] = value;
                }
        }

        public CxRunFields(ICollection fields)
        {
            int i = 0;
            foreach (string field in fields)
            {
                // Positions follow the collection's order: for fields A and B the map holds A to 0
                // and B to 1, and the array gets two slots. A repeated name keeps its later index,
                // while the array still gets one slot per entry.
                base[field] = i;
                ++i;
            }
            m_Values = new object[fields.Count];
        }
        
        private void Raise(object key)
        {
            ExResourceMsg exception = ExResourceMsg.CreateMessage("ENGINE_018");
            exception.SetParameter("FIELD_NAME", key.ToString());
            throw exception;
        }
    }
}
