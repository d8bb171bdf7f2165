namespace DalvoTra.Repository
{
	/// <summary>
	/// An imported reference the user may map by hand: the property, the exported id, path and
	/// display text of the referenced object, and whether the value found was only a guess by
	/// name. NewValue starts as the value found, and what a mapping handler leaves there is
	/// assigned to the property at the end of the import.
	/// </summary>
	public class CxImportObjectToMap
	{
		public CxObjectReferenceProperty Property;
		public string Value;
		public string Path;
		public string Text;
		public bool IsDoubtful;
		public CxRepositoryObject NewValue;

		public CxImportObjectToMap(CxObjectReferenceProperty prop, string val, string path, string text, bool isDoubtful)
		{
			Update(prop, val, path, text, isDoubtful);
		}

		public void Update(CxObjectReferenceProperty prop, string val, string path, string text, bool isDoubtful)
		{
			Property = prop;
			Value = val;
			Path = path;
			Text = text;
			IsDoubtful = isDoubtful;
			NewValue = prop.Object;
		}
	}
}
