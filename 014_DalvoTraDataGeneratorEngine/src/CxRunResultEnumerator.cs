/*
 * Steps a CxAbstractRunnable one record at a time and presents the results as an enumerator. Each
 * MoveNext first tells every run lookup that the record changes, then generates the next record,
 * then asks the runnable whether the run is finished. The runnable's resources are released both
 * when the run ends and when it fails. Current returns the runnable's RECORD, so values are read
 * from the runnable after each step. The schema is built once from the run's fields and then
 * cached.
 */
using System;
using System.Data;
using RAL = DalvoTra.DataGenerator.Engine.RAL;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Engine
{
	public class CxRunResultEnumerator : CxAbstractResultEnumerator
	{
		private CxAbstractRunnable m_Runnable;
		private int m_RecordCount;

		private DataTable m_Schema;

		#region properties
		public override object Current {get {return m_Runnable.RECORD;}}
		public override bool IsCurrentForSkip
		{
			get
			{
				try
				{
					// If IsSkip raises a runtime error, resources are released first, and the
					// error is then rethrown as a message that carries the current record counter.
					return this.m_Runnable.IsSkip();
				}
				catch(ExRuntimeError error)
				{
					m_Runnable.ReleaseResources();
					ExResourceMsg runtimeException = m_Runnable.MakeRuntimeMessage(error, m_RecordCount);
					throw runtimeException;
				}
			}
		}

		public override DataTable Schema
		{
			get
			{
				if(this.m_Schema != null)
					return this.m_Schema;

				// Column order matters here: readers take the name from position 0 and the type
				// name from position 1.
				this.m_Schema = new DataTable();
				this.m_Schema.Columns.Add("ColumnName", typeof(string));
				this.m_Schema.Columns.Add("ColumnType", typeof(string));
				this.m_Schema.Columns.Add("ColumnSize", typeof(string));
				this.m_Schema.Columns.Add("Precision", typeof(string));
				this.m_Schema.Columns.Add("Scale", typeof(string));
				this.m_Schema.Columns.Add("Identity", typeof(string));
				this.m_Schema.Columns.Add("IsNull", typeof(string));

				DataRow row = null;

				foreach(RAL.CxRALField field in m_Runnable.Run.Fields)
				{
					row = this.m_Schema.NewRow();
					row[0] = field.Name;
					// Every column reports System.Object as its type name, whatever the field
					// holds.
					row[1] = typeof(Object).ToString();
					row[2] = field.FieldLength;
					row[3] = 0;
					row[4] = 0;
					row[5] = false;
					row[6] = false;
					this.m_Schema.Rows.Add(row);
				}			 

				return this.m_Schema;
			}
		}

		public override int Count {get {return m_Runnable.Run.RecordCount;}}
		/// <summary>
		/// The counter starts at 1 and is incremented after each generation, so this gives the
		/// number of records generated so far. For example, after the first MoveNext the counter is
		/// 2 and this returns 1.
		/// </summary>
		public int CurrentRecordCount {get {return m_RecordCount-1;}}
		#endregion

		public CxRunResultEnumerator(CxAbstractRunnable runnable)
		{
			m_Runnable = runnable;

			m_RecordCount = 1;
		}

		#region methods
		public override bool MoveNext()
		{
			try
			{
				// Lookups are notified before generation, so any per-record state they hold is
				// updated before the new record is built.
				foreach(CxAbstractLookUp lookUp in m_Runnable.RunLookUps)
					lookUp.OnRunRecordChange();
				m_Runnable.GenerateNext();
				
				m_RecordCount++;
				
				// IsFinished receives a count that includes the record just generated. When it
				// returns true, MoveNext returns false, and a caller looping on MoveNext stops
				// without reading that record.
				if(m_Runnable.IsFinished(this.CurrentRecordCount))
				{
					m_Runnable.ReleaseResources();
					return false;
				}
				return true;
			}
			catch(ExStopGeneration e)
			{
				m_Runnable.ReleaseResources();
				ExResourceMsg stopMessage;
				// A stop exception ends the run without throwing: the message is reported through
				// CxSession.DetailMessage and false is returned. When the exception is bound to an
				// object, its message is rebuilt with the record counter.
				if(e.IsBindToObject)
				{
					stopMessage = m_Runnable.MakeRuntimeMessage(e, m_RecordCount);
				}
				else
					stopMessage = e.OriginalMessage;
				CxSession.DetailMessage(stopMessage, false);
				return false;
			}
			catch(ExRuntimeError error)
			{
				m_Runnable.ReleaseResources();
				ExResourceMsg runtimeException = m_Runnable.MakeRuntimeMessage(error, m_RecordCount);
				// Runtime errors, unlike stop requests, propagate to the caller as an
				// ExResourceMsg.
				throw runtimeException;
			}
		}

		public override void Reset()
		{
		}
		#endregion
	}
}
