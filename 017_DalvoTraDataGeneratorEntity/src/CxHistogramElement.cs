/*
 * Represents one weighted histogram entry: a percent paired with either free-text expression or a
 * template expression. Assigning either property through its setter clears the other. The template
 * is persisted in a "Template" child element, and Percent and Expression are marked as definition
 * properties. EffectiveExpression prefers the template's expression, falls back to the text, and
 * uses "null" when both are empty. HistogramExpression prefixes that result with the percent.
 */
using System;
using System.Xml;
using DalvoTra.Utils;
namespace DalvoTra.DataGenerator.Entity {
public class CxHistogramElement : CxAbstractDefinition {
   protected const string TEMPLATE_TAG = "Template";

   protected CxTemplateExpression m_Template;
   protected int m_Percent;
   protected string m_Expression = "";
   public CxHistogramElement() {}
   
   public override void ReadXml(XmlElement e) {
      base.ReadXml (e);
      XmlElement tmpEl = e[TEMPLATE_TAG];
      if(tmpEl != null) {
         m_Template = CxTemplateExpression.Create(tmpEl);
      }

   }
   public override void WriteXml(XmlElement targetElement) {
      base.WriteXml (targetElement);
      if(m_Template != null) {
         XmlElement tmpEl = CxXmlUtils.CreateElementOrClear(targetElement, TEMPLATE_TAG);
         m_Template.WriteXml(tmpEl);
      }
   }

   public override object Clone() {
      CxHistogramElement clone = (CxHistogramElement)base.Clone();
      if(Template != null) {
         clone.Template = Template;
      }
      return clone;
   }
   public override void CopyTo(IxDefinition definition) {
      base.CopyTo (definition);
      if (definition is CxHistogramElement) {
         CxHistogramElement copy = (CxHistogramElement )definition;
         if( Template != null ) {
            copy.Template = Template;
         }
      }
   }

   public CxTemplateExpression Template {
      get {
         return m_Template;
      }
      set {
        // Reassigning the same instance does nothing. Any other value is cloned before storing, so
        // the element never holds the caller's instance, and the text expression is reset to
        // empty.
        if(m_Template != value) {
           //Change template only if it on change the current template value
            if(value != null) {
               m_Template = (CxTemplateExpression)value.Clone();
            } else {
               m_Template = null;
            }
            m_Expression = "";
         }
      }
   }
   [AxDefinitionProperty()]
   public string Expression {
      get {
         return m_Expression;
      }
      set {
         // Setting text drops any template, so the text becomes the effective expression.
         m_Expression = CxUtils.Nvl(value);
         m_Template = null;
      }
   }
   [AxDefinitionProperty()]
   public int Percent {
       get {
           return m_Percent;
       }
       set {
           m_Percent = value;
       }
   }
   public string EffectiveExpression {
      get {
         string result = "";
         if(m_Template != null) {
            result = m_Template.Expression;
         } else {
            result = m_Expression;
         }
         // For example, with no template and empty text the result is "null", so
         // HistogramExpression with Percent 30 reads "30, null".
         if(CxUtils.IsEmpty(result)) {
            result = "null";
         }
         return result;
      }
   }
   public string HistogramExpression {
      get {
         return Percent.ToString() + ", " + EffectiveExpression;
      }
   }
   /// <summary>
   /// Unlike EffectiveExpression, this returns the raw, possibly empty, text when there is no
   /// template, and the template's display form otherwise.
   /// </summary>
   public string DisplayExpression {
      get {
         if(m_Template == null) {
            return Expression;
         }
         return m_Template.DisplayExpression;
      }
   }
}}
