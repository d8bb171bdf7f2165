using System;
using System.Data;
using System.Collections;

namespace DalvoTra.Data.DataManipulation
{
	/// <summary>
	/// Base algorithm to perform data manipulation.
	/// </summary>
	public class CxReaderModifierAlgorithm
	{
		/// <summary>
		/// Gets or sets the messager instance.
		/// </summary>
		public IxMessager Messager{
			get{
				return this.m_Messager;
			}
			set{
				this.m_Messager = value;
			}
		}
		
		/// <summary>
		/// Modifier queue size until commit.
		/// </summary>
		public int CommitCount{
			get{
				return this.m_CommitCount;
			}
			set{
				this.m_CommitCount = value;
			}
		}

		/// <summary>
		/// The columns that we retrieve back to user (optional if no processing with the batch is needed).
		/// </summary>
		public CxColumn[] ReturnedColumns{
			get{
				return m_ReturnedColumns;
			}
			set{
				m_ReturnedColumns = value;
			}
		}

		/// <summary>
		/// Indicate what type of result will be queued (data, result, or mixed)
		/// </summary>
		public NxResultType ResultType{
			get{
				return m_ResultType;
			}
			set{
				m_ResultType = value;
			}
		}

		/// <summary>
		/// Optional row function to handle processing over queued data.
		/// </summary>
		public DxRowFunction RowFunction{
			get{
				return m_RowFunction;
			}
			set{
				m_RowFunction = value;
			}
		}

		/// <summary>
		/// Records fetched count until a progress message is reported.
		/// </summary>
		public int ReportProgressCount{
			get{
				return m_ReportProgressCount;
			}
			set{
				m_ReportProgressCount = value;
			}
		}

		/// <summary>
		/// Indicate that the algorithm can use paralel commit is DB engine support it.
		/// </summary>
		public bool UseParallelism{
			get{
				return this.m_UseParallelism;
			}
			set{
				m_UseParallelism = value;
			}
		}

		#region Internal members		
		private IxMessager m_Messager;
		private int m_CommitCount;
		private CxColumn[] m_ReturnedColumns;
		private NxResultType m_ResultType;
		private DxRowFunction m_RowFunction;
		private int m_ReportProgressCount;
		private bool m_UseParallelism;
		#endregion

		/// <summary>
		/// Both counts default to 1, so progress is reported and a commit made on every row.
		/// Neither count may be 0, because both are used as modulo divisors.
		/// </summary>
		public CxReaderModifierAlgorithm(IxMessager messager){
			m_Messager = messager;
			m_ReportProgressCount = 1;
			m_CommitCount = 1;
			m_RowFunction = null;
			m_ReturnedColumns = null;
			m_ResultType = NxResultType.DataOnly;
		}
		#region Processing operation

		/// <summary>
		/// Default batch process.
		/// </summary>
		/// <param name="reader">Reader to fetch from</param>
		/// <param name="modifier">Modifier to push into.</param>
		/// <param name="columnMapper">Optional column mapper to match information from reader to modifier.</param>
		/// <returns></returns>
		public void Process(IDataReader reader, IxStorageModifier modifier, DxRowRemapFunction columnMapper)
		{
			CxWriterProgress progress = new CxWriterProgress();
			object[] objs = new object[reader.FieldCount];
			object[] modObjs = null;
			object[] rowFuncResult = null;
			int commitProgress = 0;
			int extraCol = 0;
			NxRowFuncResult funcResult = NxRowFuncResult.ContinueRecord;
			bool stopped = false;
			
			if(ReturnedColumns != null){
				extraCol = ReturnedColumns.Length;
			}
				
			// The same objs buffer is refilled for every row. When there is no mapper, modObjs is
			// that buffer, so its values are copied into the modifier's record before the next
			// read.
			while(!stopped && GetReaderValue(reader, objs)){
				// On right order.
				if(columnMapper == null){
					modObjs = objs;
				}else{
					modObjs = columnMapper(objs);
				}
				// Progress message
				if(progress.FetchedRows % ReportProgressCount == 0 || commitProgress < progress.CommitedRows){
					Messager.SendProgressMessage(progress);
					if(commitProgress < progress.CommitedRows){
						commitProgress = progress.CommitedRows;
					}
				}
				
				if(RowFunction != null){
					// Without a row function, funcResult stays ContinueRecord and every row is
					// written.
					rowFuncResult = RowFunction(modObjs, out funcResult);
				}
				progress.FetchedRows ++;				

				switch(funcResult){
					case NxRowFuncResult.SkipRecord:
						// A skipped row counts as fetched but is never buffered.
						continue;
					case NxRowFuncResult.Stop:
						// The row that returns Stop is not written, and the loop ends before the
						// next read.
						stopped = true;
						break;
					default:
						if(this.ResultType == NxResultType.Mixed || this.ResultType == NxResultType.DataOnly){
							modObjs.CopyTo(modifier.CurrentRecord, 0);
						}
						if(this.ResultType == NxResultType.ResultOnly || this.ResultType == NxResultType.Mixed){
							int j = 0;
							// Row-function results fill the last extraCol slots of the record. For
							// example, with a record of 10 and 3 returned columns, slots 7, 8 and
							// 9 take rowFuncResult[0..2]. rowFuncResult must hold at least that
							// many values.
							for(int i = modifier.CurrentRecord.Length - extraCol; i != modifier.CurrentRecord.Length; i ++){
								modifier.CurrentRecord[i] = rowFuncResult[j ++];
							}
						}
						modifier.Process();
						progress.BufferedRows ++;
						// Commits every CommitCount buffered rows. With a count of 5, commits
						// happen after rows 5, 10 and so on.
						if(progress.BufferedRows % CommitCount == 0){
							modifier.Commit(progress);
						}
						break;
				}
			}			

			// Only a leftover partial batch gets a final commit. For example, 12 rows with a count
			// of 5 leave 2 rows to commit. With 0 buffered rows there is no final commit.
			if(progress.BufferedRows % CommitCount != 0){
				modifier.FinalCommit(progress);
			}
			// Waits for outstanding commits so that the last progress message carries the final
			// counts.
			modifier.WaitCommit();
			Messager.SendProgressMessage(progress);
		}

		/// <summary>
		/// Overridable method to handle reader value.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="objs"></param>
		/// <returns></returns>
		protected virtual bool GetReaderValue(IDataReader reader, object[] objs)
		{
			if(!reader.Read()){
				return false;
			}
			reader.GetValues(objs);
			return true;
		}


		/// <summary>
		/// Gets a delegate to remap the columns from the reader to the modifier.
		/// </summary>
		/// <param name="fetchedColumns"></param>
		/// <param name="neededColumns"></param>
		/// <returns></returns>
		protected DxRowRemapFunction GetColumnMapper(ICollection fetchedColumns, ICollection neededColumns)
		{
			CxColumnMapper mapper = new CxColumnMapper(fetchedColumns, neededColumns, this.Messager);
			return mapper.MapFunction;
		}

		/// <summary>
		/// Return the column that the source column set do not match with columnSet. Null if is a match.
		/// </summary>
		/// <param name="columnSet">Column set to evaluate (ex. source meta data)</param>
		/// <param name="columnSubSet">Subset of columns to evaluate (ex. AnaVar* or list of column to replace)</param>
		/// <returns></returns>
		protected IxField CheckColumns(ICollection columnSet, ICollection columnSubSet)
		{
			foreach(IxField f in columnSubSet){
				bool found = false;
				foreach(IxField reg in columnSet){
					// Names match without regard to case.
					if(reg.Name.ToUpper() == f.Name.ToUpper()){
						found = true;
						break;
					}
				}
				if(!found){
					return f;
				}
			}
			return null;
		}

		/// <summary>
		/// This is a little functions to verify a existing file and gets the columns from this file.
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="storageName"></param>
		/// <param name="columns"></param>
		/// <param name="storageInfo"></param>
		/// <returns></returns>
		protected virtual CxColumn[] CheckStorage(CxAbstractConnection connection, string storageName, ICollection columns, object storageInfo)
		{
			CxColumn[] fetchedColumns = connection.GetSchema(storageName, storageInfo);
			IxField f = CheckColumns(fetchedColumns, columns);
			if(f != null){
				throw Messager.BuildErrorMessage("WRITER_006", "COLUMN_NAME", f.Name, "TARGET_NAME", storageName);
			}

			int i = 0;
			// The result follows the order of the requested columns, not the storage order. Each
			// entry is the storage's own column definition.
			CxColumn[] select = new CxColumn[columns.Count];
			foreach(IxField c in columns){
				foreach(CxColumn sel in fetchedColumns){
					if(sel.Name.ToUpper() == c.Name.ToUpper()){
						select[i] = sel;
						i ++;
						break;
					}
				}
			}
			return select;
		}
		#endregion
	}
}
