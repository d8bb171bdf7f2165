// Stand-in for Sybase's ASE data provider (Sybase.Data.AseClient).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace Sybase.Data.AseClient
{
	/// <summary>
	/// A command's parameters, in the order they were added.
	/// </summary>
	public class AseParameterCollection : DbParameterCollection
	{
		readonly List<AseParameter> m_Items = new List<AseParameter>();

		public override int Count => m_Items.Count;

		public override object SyncRoot => ((ICollection)m_Items).SyncRoot;

		public override int Add(object value)
		{
			m_Items.Add((AseParameter)value);
			return m_Items.Count - 1;
		}

		public override void AddRange(Array values)
		{
			foreach (object value in values)
				Add(value);
		}

		public override void Clear() => m_Items.Clear();

		public override bool Contains(object value) => m_Items.Contains(value as AseParameter);

		public override bool Contains(string value) => IndexOf(value) != -1;

		public override void CopyTo(Array array, int index) => ((ICollection)m_Items).CopyTo(array, index);

		public override IEnumerator GetEnumerator() => m_Items.GetEnumerator();

		public override int IndexOf(object value) => m_Items.IndexOf(value as AseParameter);

		public override int IndexOf(string parameterName) => m_Items.FindIndex(p => p.ParameterName == parameterName);

		public override void Insert(int index, object value) => m_Items.Insert(index, (AseParameter)value);

		public override void Remove(object value) => m_Items.Remove((AseParameter)value);

		public override void RemoveAt(int index) => m_Items.RemoveAt(index);

		public override void RemoveAt(string parameterName) => RemoveAt(IndexOf(parameterName));

		protected override DbParameter GetParameter(int index) => m_Items[index];

		protected override DbParameter GetParameter(string parameterName) => m_Items[IndexOf(parameterName)];

		protected override void SetParameter(int index, DbParameter value) => m_Items[index] = (AseParameter)value;

		protected override void SetParameter(string parameterName, DbParameter value) => SetParameter(IndexOf(parameterName), value);
	}
}
