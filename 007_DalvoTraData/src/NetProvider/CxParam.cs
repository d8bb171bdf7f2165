/*
 * Holds one command parameter's name, DbType, size, value and direction as plain settable
 * properties. Defaults are String type, size -1 and Input direction. The shorter constructors
 * chain to the four-argument one, passing -1 for a missing size and null for a missing value.
 */
using System;
using System.Data;
using DalvoTra.Utils;

namespace DalvoTra.Data.NetProvider
{
	public class CxParam
	{
		string m_ParamName;
		object m_ParamValue;
		DbType m_ParamType = DbType.String;
		int m_Size = -1;
		ParameterDirection m_Direction = ParameterDirection.Input;

		/// <summary>
		/// Leaves the name and value null and keeps the field defaults.
		/// </summary>
		public CxParam()
		{
		}

		public CxParam(string ParameterName, DbType ParameterType,
			int Size, object ParameterValue)
		{
			this.m_ParamName = ParameterName;
			this.m_ParamType = ParameterType;
			this.m_Size = Size;
			this.m_ParamValue = ParameterValue;
		}
		public CxParam(string ParameterName, DbType ParameterType,
			object ParameterValue) : this(ParameterName, ParameterType, -1, ParameterValue)
		{}

		
		public CxParam(string ParameterName, DbType ParameterType, int Size) :
			this(ParameterName, ParameterType, Size, null)
		{}

		
		/// <summary>
		/// Direction is never set by any constructor, so it stays Input until the property is
		/// assigned.
		/// </summary>
		public CxParam(string ParameterName, DbType ParameterType) :
			this(ParameterName, ParameterType, -1)
		{}


		public string ParamName 
		{
			get { return m_ParamName; }
			set { m_ParamName  = value; }
		}

		public DbType ParamType 
		{
			get { return m_ParamType; }
			set { m_ParamType  = value;}
		}

		public object Value 
		{
			get { return m_ParamValue; }
			set { m_ParamValue  = value; }
		}

		public int Size 
		{
			get { return m_Size; }
			set { m_Size  = value; }
		}

		public ParameterDirection Direction
		{
			get { return m_Direction; }
			set { m_Direction  = value; }
		}

		
	}
}
