/*
 * Defines the repository's exception hierarchy: a root derived from ExException, with one branch
 * for property errors and one for application errors. Static helpers render an object, a property
 * or an application as quoted class-code and name text, and give empty text for null. Being
 * static, they can be used inside base(...) arguments. Property exceptions store the property, and
 * the read-only and length variants build their messages from the property caption and the owner's
 * display caption. The application branch stores the application, and
 * ExRepositoryApplicationException puts the application's code and runtime type name in front of
 * the message.
 */
namespace DalvoTra.Repository
{
//**********************************************
//  class ExRepositoryException
//**********************************************
public class ExRepositoryException : DalvoTra.Utils.ExException
{
	public ExRepositoryException(string message) : base(message)
	{
	}
	protected static string ComposeObjectInfo(CxRepositoryObject obj)
	{
		string Res = "";
		if (obj != null)
			Res = "Class code: \"" + obj.ClassCd + "\", object name: \"" + obj.Name + "\"";
		return Res;
	}
}

//**********************************************
//  class ExBaseRepositoryPropertyException
//**********************************************
public class ExBaseRepositoryPropertyException : ExRepositoryException
{
	protected static string ComposePropertyInfo(CxAbstractProperty property)
	{
		string Res = "";
		if (property != null)
			Res = "property class code: \"" + property.ClassCd + "\", property name: \"" + property.Name + "\"";
		return Res;
	}
	/// <summary>
	/// A null property returns the text unchanged. Otherwise, owner class "C" and name "N" with
	/// property class "S" and name "P" give: Class code: "C", object name: "N", property class
	/// code: "S", property name: "P": then CRLF and the text. A null owner makes the result start
	/// with ", ".
	/// </summary>
	protected static string ComposeErrorMessage(CxAbstractProperty property, string errorMessage)
	{
		if (property == null)
			return errorMessage;
		return ComposeObjectInfo(property.Owner) + ", " + ComposePropertyInfo(property) + ":\r\n" + errorMessage;
	}
	protected CxAbstractProperty m_Property;

	protected static string GetPropertyCaption(CxAbstractProperty prop)
	{
		if (prop == null)
			return "";
		return prop.Caption;
	}
	protected static string GetObjectDisplayCaption(CxAbstractProperty prop)
	{
		// Either a null property or a null owner gives empty text.
		if ((prop == null) || (prop.Owner == null))
			return "";
		return prop.Owner.DisplayCaption;
	}

	public ExBaseRepositoryPropertyException(CxAbstractProperty prop, string errorMessage) : base(errorMessage)
	{
		m_Property = prop;
	}
} //end of class ExBaseRepositoryPropertyException

//**********************************************
//  class ExRepositoryPropertyReadOnlyException
//**********************************************
public class ExRepositoryPropertyReadOnlyException : ExBaseRepositoryPropertyException
{
	public ExRepositoryPropertyReadOnlyException(CxAbstractProperty prop) : base(prop, "Property \"" + GetPropertyCaption(prop) + "\" cannot not be modified.")
	{
	}
} //end of class ExRepositoryPropertyReadOnlyException

//**********************************************
//  class ExRepositoryPropertyLengthException
//**********************************************
public class ExRepositoryPropertyLengthException : ExBaseRepositoryPropertyException
{
	/// <summary>
	/// With a null property, the message starts with " property value error." and quotes an empty
	/// caption.
	/// </summary>
	public ExRepositoryPropertyLengthException(CxAbstractProperty prop) : base(prop, GetObjectDisplayCaption(prop) + " property value error." + "\r\n" + "The length of a value for the property \"" + GetPropertyCaption(prop) + "\" exceeds maximum length.")
	{
	}
} //end of class ExRepositoryPropertyLengthException

//**********************************************
//  class ExBaseRepositoryApplicationException
//**********************************************
public class ExBaseRepositoryApplicationException : ExRepositoryException
{
	protected CxRepositoryApplication m_Application;

	protected static string ComposeApplicationInfo(CxRepositoryApplication app)
	{
		string Res = "";
		if (app != null)
			Res = "Application class code: \"" + app.Code + "\", class name: \"" + app.GetType().Name + "\"";
		return Res;
	}
	public ExBaseRepositoryApplicationException(CxRepositoryApplication app, string errorMessage) : base(errorMessage)
	{
		m_Application = app;
	}
} //end of class ExBaseRepositoryApplicationException

//**********************************************
//  class ExRepositoryApplicationException
//**********************************************
public class ExRepositoryApplicationException : ExBaseRepositoryApplicationException
{
	/// <summary>
	/// A null app gives empty info, so the message starts with a colon and a line break.
	/// </summary>
	public ExRepositoryApplicationException(CxRepositoryApplication app, string errorMessage) : base(app, ComposeApplicationInfo(app) + ":\r\n" + errorMessage)
	{
	}
} //end of class ExRepositoryApplicationException

} //end of namespace DalvoTra.Repository
