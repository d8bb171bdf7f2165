using System;

using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Event data of the action controller's BeforeAction and AfterAction: the action done.
	/// </summary>
	public class CxActionEventArgs : EventArgs
	{
		protected CxRepositoryAction m_Action;

		public CxActionEventArgs(CxRepositoryAction action)
		{
			m_Action = action;
		}

		public CxRepositoryAction Action
		{
			get { return m_Action; }
		}
	}
}
