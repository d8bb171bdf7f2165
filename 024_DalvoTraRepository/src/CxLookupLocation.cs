/*
 * Holds one lookup location: a scope class, a scope property, a scope depth and a comma-separated
 * location path that the constructor splits once into an ArrayList. Equals compares all four
 * parts, and IndexInList uses Equals to find the first matching location in a list.
 */
using System;
using System.Collections;

namespace DalvoTra.Repository
{
public class CxLookupLocation
{
	public CxLookupLocation(string scopeClassCd, string locationPath, string scopePropertyCd, int scopeDepth)
	{
		m_ScopeClassCd = scopeClassCd;
		m_LocationPath = locationPath;
		m_ScopePropertyCd = scopePropertyCd;
		m_ScopeDepth = scopeDepth;
		m_Path = (ArrayList)DalvoTra.Utils.CxUtils.DecomposeWithSeparator(locationPath, ",");
	}
	public string ScopeClassCd
	{
		get
		{
			return m_ScopeClassCd;
		}
	}
	public ArrayList Path
	{
		get
		{
			return m_Path;
		}
	}
	public string ScopePropertyCd
	{
		get
		{
			return m_ScopePropertyCd;
		}
	}
	public int ScopeDepth
	{
		get
		{
			return m_ScopeDepth;
		}
	}
	/// <summary>
	/// Two null paths match, but a null and a non-null path do not. Paths of different length never
	/// match. Elements compare by their string form in order, so "A,B" differs from "B,A".
	/// </summary>
	protected bool PathEquals(ArrayList pathToCompare)
	{
		if ((m_Path == null) && (pathToCompare == null))
			return true;

		if ((m_Path != null) && (pathToCompare != null) && (m_Path.Count == pathToCompare.Count))
		{
			for(int i = 0; i < m_Path.Count; i++)
				if (m_Path[i].ToString() != pathToCompare[i].ToString())
					return false;
			return true;
		}
		return false;
	}
	public bool Equals(CxLookupLocation l)
	{
		return (ScopeClassCd == l.ScopeClassCd) && (ScopePropertyCd == l.ScopePropertyCd) && (ScopeDepth == l.ScopeDepth) && (PathEquals(l.Path));
	}
	/// <summary>
	/// Returns the first matching index by linear scan, or -1. Every element is cast to
	/// CxLookupLocation, so any other type in the list throws InvalidCastException.
	/// </summary>
	public int IndexInList(IList locList)
	{
		for(int i = 0; i < locList.Count; i++)
			if (Equals((CxLookupLocation)locList[i]))
				return i;
		return -1;
	}
	protected string m_LocationPath;
	protected string m_ScopeClassCd;
	protected string m_ScopePropertyCd;
	protected int m_ScopeDepth;
	protected ArrayList m_Path;
}
}
