/*
 * Holds one candidate way to fill a run field: a plain or template expression, a null percentage
 * and status flags. It can compare that candidate with the field or write it into the field. The
 * constructors and setters adapt their input to the field: templates are cloned and narrowed to
 * the field's length or value range, and the null percentage is forced to 0 when the field
 * disallows nulls. Expression and TemplateExpression exclude each other, because setting one
 * clears the other.
 */
using System.Data;
using DalvoTra.Utils;
using DalvoTra.BaseEntityClasses.Entity;

namespace DalvoTra.DataGenerator.Entity
{
	#region  CxFieldPopulationArgs
	public class CxFieldPopulationArgs
	{
		#region  Constructors / Destructors / Empty Events 
		public CxFieldPopulationArgs( CxRunField field)
		{
			m_Field = field;
		}

		/// <summary>
		/// Only this constructor keeps the rule, so only instances built from a rule can report the
		/// rule's kind through RuleKind.
		/// </summary>
		public CxFieldPopulationArgs( CxRunField field, CxPopulationRule rule )
		{	
			m_Field = field;
			m_Expression = rule.Expression;
			m_TemplateExpression = TransformTemplateExpression ( field, rule.TemplateExpression ); 
			m_NullPercent = TransformNullPercent ( field, rule.NullPercent );
			m_Rule = rule;
		}

		/// <summary>
		/// Leaves the null percentage at 0 and no rule, so RuleKind is Unknown unless a flag is
		/// set.
		/// </summary>
		public CxFieldPopulationArgs( CxRunField field, string expression )
		{
			m_Field = field;
			m_Expression = expression;
			m_TemplateExpression = null;
		}

		public CxFieldPopulationArgs( CxRunField field, CxTemplateExpression templateExpression )
		{
			m_Field = field;
			m_Expression = "";
			m_TemplateExpression = TransformTemplateExpression ( field, templateExpression );
		}
		#endregion
		
		#region  Methods 
		public bool GetIsEqualToField( CxRunField field )
		{
			// A server-handled candidate, or an unsupported one when the field has no expression,
			// never matches an active field. Populate is then still needed to deactivate that
			// field.
			if ( this.IsServerHandled && field.Active ) return false;
			if ( this.IsNotSupported && field.Active && CxUtils.IsEmpty( field.Expression ) ) return false;

			// The field's expression is compared with EffectiveExpression, which is the template's
			// expression text when a template is set.
			return 
				field.IsTemplateExpression == this.IsTemplateExpression &&
				field.NullPercent == this.NullPercent &&
				field.Expression == this.EffectiveExpression;
		}

		protected CxTemplateExpression TransformTemplateExpression( CxRunField field, CxTemplateExpression template )
		{
			if ( field != null && template != null ) 
			{
				// The template is cloned before narrowing, so the instance passed in, such as a
				// rule's template, is left unchanged. A clone is made only when some argument
				// needs limiting, and a length of 0 or less applies no length limit.
				if ( field.Length > 0 && template.HasLimitedToFieldLengthArguments )
				{
					template = (CxTemplateExpression)template.Clone();
					template.LimitArgumentsToFieldLength ( field.Length );
				}

				if ( CxUtils.NotEmpty ( field.MinValue ) || CxUtils.NotEmpty (field.MaxValue ))
				{
					if ( template.HasLimitedToRangeArguments )
					{
						template = (CxTemplateExpression)template.Clone();
						template.LimitArgumentsToRange( field.MinValue, field.MaxValue );
					}
				}
			}

			return template;
		}

		protected int TransformNullPercent( CxRunField field, int nullPercent )
		{
			if ( field != null ) 
			{
				// Example: a rule asks for 10% nulls on a field that disallows nulls, so 0 is
				// used. With no field, the value passes through unchanged.
				if ( !field.AllowNulls ) return 0; else return nullPercent;
			}
			return nullPercent;
		}


		public void Populate( CxRunField field ) 
		{
			// A template, when present, takes precedence over the plain expression.
			if ( TemplateExpression != null )
				field.TemplateExpression = TemplateExpression;
			else
				field.Expression = Expression;

			field.NullPercent = NullPercent; //recalculate null %  a after setting the expresion

			// These two checks deactivate exactly the cases that GetIsEqualToField reports as
			// unequal for an active field.
			if ( IsServerHandled )  field.Active = false;

			if ( IsNotSupported && CxUtils.IsEmpty (field.Expression) ) field.Active = false; 

			field.PopulationRule = RuleKind;
		}
		#endregion

		#region  Fields 
		protected CxRunField m_Field;
		protected string m_Expression = "";
		protected CxTemplateExpression m_TemplateExpression;
		protected int m_NullPercent = 0;
		protected bool m_IsServerHandled = false;
		protected bool m_IsNotSupported = false;
		protected CxPopulationRule m_Rule = null;
		protected bool m_IsReference = false;
		#endregion
		
		#region  Properties 
		protected bool GetIsReference()
		{
			return m_IsReference;
		}

		public NxPopulationRuleKind RuleKind  
		{  
			get 
 
			{ 
				// The checks run in priority order: server handled, not supported, reference, then
				// the rule's own kind.
				if ( IsServerHandled ) return NxPopulationRuleKind.ServerHandled;
				if ( IsNotSupported ) return NxPopulationRuleKind.NotSupported;
				if ( GetIsReference() ) return NxPopulationRuleKind.Reference;

				if ( Rule != null ) return Rule.RuleKind;

				return NxPopulationRuleKind.Unknown; 
			} 
		}

		public CxRunField Field  
		{  
			get 
 
			{ 
				return m_Field; 
			} 
		}

		public string Expression  
		{  
			get 
 
			{ 
				return m_Expression; 
			} 
 
			set 
 
			{ 
				m_Expression = value; 
				m_TemplateExpression = null;
			} 
		}

		public CxTemplateExpression TemplateExpression
		{  
			get 
 
			{ 
				return m_TemplateExpression; 
			} 
 
			set 
 
			{ 
				// The assigned template goes through TransformTemplateExpression, so the stored
				// template may be a narrowed clone.
				m_TemplateExpression = TransformTemplateExpression ( m_Field,  value); 
				m_Expression = "";
			}  
		}

		public string EffectiveExpression
		{
			get
			{
				// EffectiveExpression is used for comparison with the field, and DisplayExpression
				// is used for showing the value.
				if ( TemplateExpression == null ) return Expression;
				return TemplateExpression.Expression;
			}
		}

		public string DisplayExpression
		{
			get
			{
				if ( TemplateExpression == null ) return Expression;
				return TemplateExpression.DisplayExpression;
			}
		}

		public int NullPercent  
		{  
			get 
 
			{ 
				return m_NullPercent;
			} 
 
			set 
 
			{ 
				// The stored value may differ from the one assigned, because it is forced to 0
				// when the field disallows nulls.
				m_NullPercent = TransformNullPercent ( m_Field, value); 
			} 
		}

		public CxPopulationRule Rule
		{
			get
			{
				return m_Rule;
			}
		}

		public bool IsTemplateExpression
		{
			get
			{
				return m_TemplateExpression!=null;
			}
		}


		public bool IsReference  
		{  
			get 
 
			{ 
				return m_IsReference; 
			} 
 
			set 
 
			{ 
				m_IsReference = value; 
			} 
		}

		public bool IsServerHandled  
		{  
			get 
 
			{ 
				return m_IsServerHandled; 
			} 
 
			set 
 
			{ 
				m_IsServerHandled = value; 
			} 
		}

		public bool IsNotSupported  
		{  
			get 
 
			{ 
				return m_IsNotSupported; 
			} 
 
			set 
 
			{ 
				m_IsNotSupported = value; 
			} 
		}

		#endregion
	}
	#endregion
}
