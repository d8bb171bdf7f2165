/*
 * Reorders row values between a fetched column layout and a needed one by matching column names
 * ignoring case. The constructor builds, for each needed column, the index of its fetched column;
 * ColumnMapper and ReverseColumnMapper copy values through that table into buffers the instance
 * owns, and MapFunction wraps ColumnMapper as a delegate.
 */
using System;
using System.Collections;
using DalvoTra.Utils;

namespace DalvoTra.Data.DataManipulation
{
	public class CxColumnMapper
	{
		private object[] m_NeededColumnValues;
		private object[] m_FetchedColumnValues;
		private int[] m_NeededColumnsInx;

		public int FieldsCount
		{get{return m_NeededColumnValues.Length;}}

		public int FetchedFieldsCount
		{get{return m_FetchedColumnValues.Length;}}
	
		public DxRowRemapFunction MapFunction
		{
			get 
			{
				return new DxRowRemapFunction(this.ColumnMapper);
			}
		}

		/// <summary>
		/// Example: fetched A, B, C and needed c, a give indexes 2 and 0, so ColumnMapper on 1, 2,
		/// 3 returns 3, 1. A needed name absent from the fetched columns throws WRITER_004;
		/// duplicate fetched names resolve to the first.
		/// </summary>
		public CxColumnMapper(ICollection fetchedColumns, ICollection neededColumns, IxMessager messager)
		{
			m_NeededColumnValues = new object[neededColumns.Count];
			m_NeededColumnsInx = new int[neededColumns.Count];
			m_FetchedColumnValues = new object[fetchedColumns.Count];
			int i = 0;
			foreach (IxField myNeededCol in neededColumns)
			{
				m_NeededColumnsInx[i] = -1;
				int colInx = 0;
				foreach (IxField myVirtualCol in fetchedColumns)
				{
					if (myVirtualCol.Name.ToUpper() == myNeededCol.Name.ToUpper())
					{
						m_NeededColumnsInx[i] = colInx;
						break;
					}
					colInx ++;
				}
				if (m_NeededColumnsInx[i] == -1)
				{
					throw messager.BuildErrorMessage("WRITER_004", "COLUMN_NAME", myNeededCol.Name);
				}
				i ++;
			}
		}
	
		public int GetOriginalInx(int inx)
		{
			return m_NeededColumnsInx[inx];
		}

		public int MappedInxByOriginalInx(int origInx)
		{
			for (int i = 0; i != m_NeededColumnsInx.Length; i++)
			{
				if (m_NeededColumnsInx[i] == origInx)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Returns the same array on every call, overwritten each time, so callers must copy it
		/// before mapping the next row.
		/// </summary>
		public object[] ColumnMapper(object[] fetchedValues)
		{
			for (int i = 0; i != m_NeededColumnValues.Length; i ++)
			{
				m_NeededColumnValues[i] = fetchedValues[m_NeededColumnsInx[i]];
			}
			return  m_NeededColumnValues;
		}

		/// <summary>
		/// Fetched positions that no needed column maps to keep what they last held, null at first.
		/// </summary>
		public object[] ReverseColumnMapper(object[] neededValues)
		{
			for (int i = 0; i != neededValues.Length; i ++)
			{
				m_FetchedColumnValues[m_NeededColumnsInx[i]] = neededValues[i];
			}
			return  m_FetchedColumnValues;
		}
	}

}
