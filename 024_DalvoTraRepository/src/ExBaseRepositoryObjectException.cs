/*
 * Base exception for errors about a repository object. It carries the object and, optionally, an
 * array of related objects. The static helpers return an object's name, class caption, display
 * caption or display path, and empty text for null. Being static, they can be called inside
 * base(...) arguments, before any instance exists. ExImportNewObjectException uses the display
 * path to report a child object that could not be placed under a parent.
 */
using System;

namespace DalvoTra.Repository
{

//**********************************************
//  class ExBaseRepositoryObjectException
//**********************************************
public class ExBaseRepositoryObjectException : ExRepositoryException
{
	protected CxRepositoryObject m_Object;
	protected CxRepositoryObject[] m_ObjectArray;

	protected static string GetObjectName(CxRepositoryObject obj)
	{
		if (obj == null)
			return "";
		return obj.Name;
	}
	protected static string GetObjectClassCaption(CxRepositoryObject obj)
	{
		if (obj == null)
			return "";
		return obj.ClassCaption;
	}
	protected static string GetObjectDisplayCaption(CxRepositoryObject obj)
	{
		if (obj == null)
			return "";
		return obj.DisplayCaption;
	}
	protected static string GetObjectDisplayPath(CxRepositoryObject obj)
	{
		if (obj == null)
			return "";
		return obj.GetDisplayPath();
	}

	public ExBaseRepositoryObjectException(CxRepositoryObject obj, string errorMessage) : base(errorMessage)
	{
		m_Object = obj;
	}
	public ExBaseRepositoryObjectException(CxRepositoryObject obj, CxRepositoryObject[] objArray, string errorMessage) : this(obj, errorMessage)
	{
		m_ObjectArray = objArray;
	}
	public CxRepositoryObject Object
	{
		get
		{
			return m_Object;
		}
	}
	public CxRepositoryObject[] ObjectArray
	{
		get
		{
			return m_ObjectArray;
		}
	}
} //end of class ExBaseRepositoryObjectException

//**********************************************
//  class ExImportNewObjectException
//**********************************************
public class ExImportNewObjectException : ExBaseRepositoryObjectException
{
	/// <summary>
	/// Example: new name "X" under a parent whose display path is P gives: Cannot place object "X"
	/// as a child of "P". It is followed by CRLF and the given text. A null parent leaves the
	/// second pair of quotes empty.
	/// </summary>
	public ExImportNewObjectException(CxRepositoryObject parent, string newObjectName, string errorMessage) :
		base(parent, "Cannot place object \"" + newObjectName + "\" as a child of \"" + GetObjectDisplayPath(parent) + "\"." + "\r\n" + errorMessage)
	{
	}
} //end of class ExImportNewObjectException

} //end of namespace DalvoTra.Repository
