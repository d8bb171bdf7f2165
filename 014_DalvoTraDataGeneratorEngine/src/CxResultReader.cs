using System;
using System.Data;

namespace DalvoTra.DataGenerator.Engine
{
	/// <summary>
	/// Reader over a result enumerator; each Read advances exactly one record.
	/// </summary>
	public class CxResultReader: CxAbstractResultReader
	{
		private bool m_IsOpened = true;
		private System.Data.DataTable m_SchemaTable;

		public CxResultReader(CxAbstractResultEnumerator en) : base(en)
		{}

		#region properties
		public override bool IsClosed {get{return !m_IsOpened;}}
		public override int RecordsAffected {get {return this.En.Count;}}
		public override int FieldCount
		{
			get
			{
				// Schema is fetched lazily and kept for the reader's lifetime.
				if(m_SchemaTable == null)
					m_SchemaTable = En.Schema;
				return m_SchemaTable.Rows.Count;
			}
		}
		#endregion

		#region methods
		public override void Close(){m_IsOpened = false;}

		public override DataTable GetSchemaTable()
		{
			if(m_SchemaTable == null)
				m_SchemaTable = En.Schema;
			return m_SchemaTable;
		}

		public override bool NextResult()
		{
			if(!En.MoveNext())
				return false;
			// The record array is changed in place, so the enumerator's Current sees the DBNull
			// values too.
			object[] values = (object[])this.En.Current;

			// nulls in result of Current must be replaced by DBNull.Value to make this method right!
			for(int i = 0; i != values.Length; i++)
			{
				if(values[i] == null)
					values[i] = DBNull.Value;
			}
			
			return true;
		}

		public override bool Read(){return NextResult();}

		/// <summary>
		/// This is not the indexer of this class. It's the indexer of additional interface.
		/// </summary>
		public override object this[int i] {get {return ((object[])this.En.Current)[i];}}
		#endregion
	}
}
