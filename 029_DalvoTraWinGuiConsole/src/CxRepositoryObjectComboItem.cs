using System;

using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Combo box item holding a repository object; the list shows the object by its name, its
	/// display name or its display path.
	/// </summary>
	public class CxRepositoryObjectComboItem
	{
		protected CxRepositoryObject m_Object;
		protected NxObjectText m_ObjectText;

		public CxRepositoryObjectComboItem(CxRepositoryObject obj, NxObjectText objectText)
		{
			m_Object = obj;
			m_ObjectText = objectText;
		}

		public CxRepositoryObject Object
		{
			get { return m_Object; }
		}

		/// <summary>
		/// The text the combo box shows.
		/// </summary>
		public override string ToString()
		{
			switch (m_ObjectText)
			{
				case NxObjectText.DisplayName: return m_Object.DisplayName;
				case NxObjectText.DisplayPath: return m_Object.GetDisplayPath();
				default: return m_Object.Name;
			}
		}
	}
}
