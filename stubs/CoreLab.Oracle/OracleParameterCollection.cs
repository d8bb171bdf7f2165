// Stand-in for CoreLab's Oracle data provider (CoreLab.Oracle).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace CoreLab.Oracle
{
	/// <summary>
	/// A command's parameters, in the order they were added.
	/// </summary>
	public class OracleParameterCollection : DbParameterCollection
	{
		readonly List<OracleParameter> m_Items = new List<OracleParameter>();

		public override int Count => m_Items.Count;

		public override object SyncRoot => ((ICollection)m_Items).SyncRoot;

		public override int Add(object value)
		{
			m_Items.Add((OracleParameter)value);
			return m_Items.Count - 1;
		}

		public override void AddRange(Array values)
		{
			foreach (object value in values)
				Add(value);
		}

		public override void Clear() => m_Items.Clear();

		public override bool Contains(object value) => m_Items.Contains(value as OracleParameter);

		public override bool Contains(string value) => IndexOf(value) != -1;

		public override void CopyTo(Array array, int index) => ((ICollection)m_Items).CopyTo(array, index);

		public override IEnumerator GetEnumerator() => m_Items.GetEnumerator();

		public override int IndexOf(object value) => m_Items.IndexOf(value as OracleParameter);

		public override int IndexOf(string parameterName) => m_Items.FindIndex(p => p.ParameterName == parameterName);

		public override void Insert(int index, object value) => m_Items.Insert(index, (OracleParameter)value);

		public override void Remove(object value) => m_Items.Remove((OracleParameter)value);

		public override void RemoveAt(int index) => m_Items.RemoveAt(index);

		public override void RemoveAt(string parameterName) => RemoveAt(IndexOf(parameterName));

		protected override DbParameter GetParameter(int index) => m_Items[index];

		protected override DbParameter GetParameter(string parameterName) => m_Items[IndexOf(parameterName)];

		protected override void SetParameter(int index, DbParameter value) => m_Items[index] = (OracleParameter)value;

		protected override void SetParameter(string parameterName, DbParameter value) => SetParameter(IndexOf(parameterName), value);
	}
}
