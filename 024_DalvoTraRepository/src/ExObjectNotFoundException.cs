namespace DalvoTra.Repository
{
//**********************************************
//  class ExObjectNotFoundException
//**********************************************
public class ExObjectNotFoundException : ExBaseRepositoryObjectException
{
	/// <summary>
	/// The text uses the display caption, which is empty for a null object.
	/// </summary>
	public ExObjectNotFoundException(CxRepositoryObject obj) : base(obj, GetObjectDisplayCaption(obj) + " could not be found. Probably object was moved or deleted.")
	{
	}
} //end of class ExObjectNotFoundException

} //end of namespace DalvoTra.Repository
