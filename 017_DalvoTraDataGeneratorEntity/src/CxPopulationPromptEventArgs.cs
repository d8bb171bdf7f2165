/*
 * Carries a run field and its proposed population arguments to a prompt handler. It exposes the
 * old and new expressions and their display text so they can be compared, and it lets the handler
 * set Result. A null field or null arguments yield empty strings.
 */
using System;

using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Entity
{
	public class CxPopulationPromptEventArgs : EventArgs
	{
		public CxPopulationPromptEventArgs(CxRunField field, CxFieldPopulationArgs args)
		{
			m_Field = field;
			m_Args = args;
		}

		public CxRunField Field
		{ get { return m_Field; } }

		public CxFieldPopulationArgs Args
		{ get { return m_Args; } }
		
		public string OldExpression { get { return GetOldExpression(); }}
		public string NewExpression { get { return GetNewExpression(); }}
		public string OldExpressionDisplayText { get { return GetOldExpressionDisplayText(); }}
		public string NewExpressionDisplayText { get { return GetNewExpressionDisplayText(); }}
		/// <summary>
		/// Handlers can set this value, and it starts at the enum's default value.
		/// </summary>
		public NxPopulationPromptEventResult Result { get { return m_Result; } set { m_Result = value; } }
		
		protected string GetOldExpression()
		{
			return m_Field == null ? "" : m_Field.Expression;
		}
		protected string GetNewExpression()
		{
			return m_Args == null ? "" : m_Args.EffectiveExpression;
		}
		protected string GetOldExpressionDisplayText()
		{
			// The expression is followed by "; " for a template expression or by a CR LF line
			// break otherwise, then by "% Null" and the null percentage. An empty expression drops
			// the separator. For example, a non-template "X" with 10 gives "X", a line break, then
			// "% Null 10".
			if(m_Field != null)
			{
				string expression = m_Field.DisplayExpression;
				return expression + (CxUtils.NotEmpty(expression) ? (m_Field.IsTemplateExpression ? "; " : "\r\n") : "")
					+ "% Null " + m_Field.NullPercent.ToString();
			}
			else
				return "";
		}
		protected string GetNewExpressionDisplayText()
		{
			// Uses the same layout as the old text, built from the new arguments.
			if(m_Args != null)
			{
				string expression = m_Args.DisplayExpression;
				return expression + (CxUtils.NotEmpty(expression) ? (m_Args.IsTemplateExpression ? "; " : "\r\n") : "") 
					+ "% Null " + m_Args.NullPercent.ToString();
			}
			else
				return "";
		}


	
		protected CxRunField m_Field;
		protected CxFieldPopulationArgs m_Args;
		
		protected NxPopulationPromptEventResult m_Result;
	}
}
