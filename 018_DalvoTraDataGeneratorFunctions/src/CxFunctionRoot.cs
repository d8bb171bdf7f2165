/*
 * Base of the function class chain. Each instance owns a lazily created Random and a lazily
 * created name-to-value table for GETVAR and SETVAR. Two protected checks reject missing string
 * arguments with ExFunctionException and a resource message naming the function and parameter.
 */
using System;
using System.Collections;

using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Functions
{
	public class CxFunctionRoot
	{
		public const int MAX_ATTEMPT_NUMBER		= 100;
		public const int PSEUDO_RANDOM_SEED		= 7;
		protected static object m_VariableLock = new object();
		private Hashtable m_variables;
		private Random m_Random;

		/// <summary>
		/// A caller can set a seeded Random for repeatable output. Otherwise the getter creates an
		/// unseeded one on first use, and setting null makes the next read create a fresh one.
		/// </summary>
		public virtual Random Random 
		{
			set
			{
				m_Random = value;
			} 
			get
			{
				if (m_Random == null)
				{
					m_Random = new Random();
				}
				return m_Random;
			}
		}

		/// <summary>
		/// Any name reads as null before the first SETVAR and whenever it was never set, since
		/// Hashtable returns null for a missing key.
		/// </summary>
		public virtual object GETVAR(string aVarName)
		{
			if (m_variables == null)
			{
				return null;
			}
			else
			{
				return m_variables[aVarName];
			}
		}

		public virtual void SETVAR(string aVarName, object aValue)
		{
			if (m_variables == null)
			{
				m_variables = new Hashtable();
			}
			// This overwrites any earlier value under the same name; variables belong to this
			// instance only.
			m_variables[aVarName] = aValue;
			
		}

		public void Purge()
		{

		}

		protected void CheckNullParameter(string paramValue, string functionName, string paramName)
		{
			if (paramValue == null)
			{
				string errorCode = "FUNCTION_005";
				string[] args = {"FNAME", functionName, "PNAME", paramName};
				throw new ExFunctionException(ExResourceMsg.CreateMessage(errorCode, args).Message);
			}
		}

		protected void CheckEmptyParameter(string paramValue, string functionName, string paramName)
		{
			// Unlike CheckNullParameter, this also rejects a zero-length string; whitespace still
			// passes.
			if (paramValue == null || paramValue == "")
			{
				string errorCode = "FUNCTION_006";
				string[] args = {"FNAME", functionName, "PNAME", paramName};
				throw new ExFunctionException(ExResourceMsg.CreateMessage(errorCode, args).Message);
			}
		}
	}
}
