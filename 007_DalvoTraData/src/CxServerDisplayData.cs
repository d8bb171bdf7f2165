namespace DalvoTra.Data
{
	/// <summary>
	/// Data container to hold information that should be displayed in a browser.
	/// </summary>
	public class CxServerDisplayData
	{
		/// <summary>
		/// Gets the display text of the object.
		/// </summary>
		public string DisplayText
		{
			get{ return m_DisplayText; }
		}

		/// <summary>
		/// Gets the description of the object.
		/// </summary>
		public string Description
		{
			get{ return m_Description; }
		}

		/// <summary>
		/// Gets the display short text of the object.
		/// </summary>
		public string ShortMne
		{
			get{ return m_ShortMne; }
		}

		public string Mne
		{
			get{ return m_Mne; }
		}

		public CxServerDisplayData Parent
		{
			get{return m_Parent;}
		}

		/// <summary>
		/// A writable value kept apart from the read-only display fields.
		/// </summary>
		public int LibNum
		{
			get{return m_LibNum;}
			set{m_LibNum = value;}
		}

		/// <summary>
		/// LibNum starts at -1 until it is set. The parent is only read from the ref argument and
		/// stored.
		/// </summary>
		public CxServerDisplayData(string shortMne, string mne, string displayText, string description, ref CxServerDisplayData parent)
		{
			m_ShortMne = shortMne;
			m_Mne = mne;
			m_DisplayText = displayText;
			m_Description = description;
			m_Parent = parent;
			m_LibNum = -1;
		}

		private string m_ShortMne;
		private string m_Mne;
		private string m_DisplayText;
		private string m_Description;
		private int m_LibNum;
		private CxServerDisplayData m_Parent;
	}
}
