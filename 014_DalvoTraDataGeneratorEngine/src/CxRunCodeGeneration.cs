/*
 * Supplies DxRowFunction callbacks for a run's rows, one for inserting and one for updating. The
 * insert callback counts rows and asks the runnable whether the current row should be skipped. The
 * update callback copies the incoming row into the runnable's RECORD, advances a
 * CxRunResultEnumerator to decide between normal, skip and cancel, and then copies RECORD back
 * into the caller's buffer. When the run's fields and target fields differ, it remaps columns in
 * both directions.
 */
using System;
using System.Collections;

using DalvoTra.Data;
using DalvoTra.DataGenerator.Entity;
using DalvoTra.DataGenerator.Engine.RAL;
using DalvoTra.Utils;
using DalvoTra.Data.DataManipulation;

namespace DalvoTra.DataGenerator.Engine
{
	/// <summary>
	/// CxRunInsertRowFunction
	/// </summary>
	internal class CxRunInsertRowFunction
	{
		private CxAbstractRunnable m_Runnable;
		/// <summary>
		/// Counts calls starting from 1, so the row number in a runtime error message matches the
		/// failing row.
		/// </summary>
		private int m_RecordCount;

		public DxRowFunction TheFunction
		{
			get
			{
				return new DxRowFunction(Function);
			}
		}

		public CxRunInsertRowFunction(CxAbstractRunnable runnable)
		{
			m_Runnable = runnable;
		}

		/// <summary>
		/// Returns null and reports its outcome only through result. If IsSkip throws
		/// ExRuntimeError on the third call, resources are released and a message reporting row 3
		/// is thrown.
		/// </summary>
		private object[] Function(object[] vals, out NxRowFuncResult result)
		{
			m_RecordCount ++;
			try
			{
				if (m_Runnable.IsSkip())
					result = NxRowFuncResult.SKIP;
				else
					result = NxRowFuncResult.NORMAL;
				return null;
			}
			catch (ExRuntimeError e)
			{
				m_Runnable.ReleaseResources();
				ExResourceMsg message = m_Runnable.MakeRuntimeMessage(e, m_RecordCount);
				throw message;
			}
		}
	}

	/// <summary>
	/// CxRunUpdateRowFunction
	/// </summary>
	internal class CxRunUpdateRowFunction
	{
		private CxAbstractRunnable m_Runnable;
		private CxRunResultEnumerator m_Enumerator;
		private CxColumnMapper m_Mapper;

		public DxRowFunction TheFunction
		{
			get
			{
				return new DxRowFunction(Function);
			}
		}

		public CxRunUpdateRowFunction(CxAbstractRunnable runnable)
		{
			m_Enumerator = new CxRunResultEnumerator(runnable);
			// A mapper is built only when the operation is not OverwriteSeveral, the field counts
			// differ, and a target record set exists. Otherwise values are copied position by
			// position.
			if (runnable.Run.Operation != NxRALRunOperation.OverwriteSeveral
				&& runnable.Run.Fields.Count != runnable.Run.TargetFields.Count
				&& runnable.Run.TargetRecordSet != null)
			{
				ArrayList recordFields = new ArrayList();
				ArrayList targetFields = new ArrayList();
				foreach (CxRALField f in runnable.Run.Fields)
					recordFields.Add(f.GetIxField());
				foreach (CxRALField f in runnable.Run.TargetFields)
					targetFields.Add(f.GetIxField());
				m_Mapper = new CxColumnMapper(recordFields, targetFields, null);
			}
			m_Runnable = runnable;
		}

		private object[] Function(object[] vals, out NxRowFuncResult result)
		{
			object[] v;
			// Incoming values use the target's column order, so the reverse mapping puts them into
			// the run's field order before they are copied into RECORD.
			if (m_Mapper == null)
				v = vals;
			else
				v = (object[]) m_Mapper.ReverseColumnMapper(vals);
			v.CopyTo(m_Runnable.RECORD, 0);
			// RECORD is filled before MoveNext and read back after it, so any change made to
			// RECORD during that step reaches vals. When the enumerator is exhausted, the row
			// function returns CANCEL.
			if (m_Enumerator.MoveNext())
			{
				if (m_Enumerator.IsCurrentForSkip)
					result = NxRowFuncResult.SKIP;
				else
					result = NxRowFuncResult.NORMAL;
			}
			else
				result = NxRowFuncResult.CANCEL;
			if (m_Mapper == null)
				v = m_Runnable.RECORD;
			else
				v = (object[]) m_Mapper.ColumnMapper(m_Runnable.RECORD);
			// The values are written back into the caller's buffer in place, because the return
			// value is always null.
			v.CopyTo(vals, 0);
			return null;
		}
	}
}
