/*
 * Event data carrying the repository object of a changed child inspector row; the object can be
 * replaced after construction.
 */
using System;

using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole
{
	public class CxChildInspectorRowChangedEventArgs : EventArgs
	{
		protected CxRepositoryObject m_Object;

		public CxChildInspectorRowChangedEventArgs (CxRepositoryObject obj)
		{
			m_Object = obj;
		}

		public CxRepositoryObject Object
		{
			get{return m_Object;}
			set{m_Object = value;}
		}
	}
}
