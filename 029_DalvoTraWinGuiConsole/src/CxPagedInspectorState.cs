namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Holds the object class and the selected page of a paged inspector.
	/// </summary>
	public class CxPagedInspectorState
	{
		/// <summary>
		/// Class code and page index are kept as a pair, so an inspector can restore the page
		/// chosen for that class.
		/// </summary>
		public string ObjectClassCd;
		public int SelectedPageIndex;

		public CxPagedInspectorState(string objectClassCd, int selectedPageIndex)
		{
			ObjectClassCd = objectClassCd; 
			SelectedPageIndex = selectedPageIndex; 
		}
	}
}
