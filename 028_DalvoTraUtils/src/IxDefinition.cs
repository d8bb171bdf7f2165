using System.Collections;

namespace DalvoTra.Utils
{
	/// <summary>
	/// Object whose named properties are shown and edited in a dialog.
	/// </summary>
	public interface IxDefinition
	{
		object this[string name] { get; set; }
		IList VisibleProperties { get; }
		IList EditableProperties { get; }
		string GetViewTitle();
		void BeginUpdate();
		void ApplyUpdate();
		void CancelUpdate();
	}
}
