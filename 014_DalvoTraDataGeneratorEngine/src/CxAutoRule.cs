/*
 * Pairs an expression with an object id made from a new GUID in each constructor call, so two
 * rules built from the same expression still get different ids; Name is the same constant for
 * every instance.
 */
using System;
using System.Data;
using DalvoTra.Utils;

using DalvoTra.DataGenerator.Engine.Common;

namespace DalvoTra.DataGenerator.Engine
{
	/// <summary>
	/// Rule defined by an expression, identified by a generated object id.
	/// </summary>
	public class CxAutoRule
	{
		#region DataMembers

		private string m_Expression;
		private string m_ObjectId;
		#endregion

		#region Property functions

		public string ObjectId
		{
			get{return m_ObjectId;}
		}

		public string Name
		{
			get { return "AutoRule";}
		}

		public string Expression
		{
			get{return m_Expression;}
		}

		#endregion

		#region Constructor

		public CxAutoRule(string expression)
		{
			m_Expression = expression;
			m_ObjectId   = CxEngineUtils.MakeNameFromGuid(Guid.NewGuid().ToString());
		}

		#endregion
	}
}
