/*
 * Template expression that owns a list of histogram elements and renders them as a comma-separated
 * parameter string. That string is served when the "Params" property is requested. Elements are
 * persisted under an "Elements" child element. Whenever they are taken from another list (via the
 * setter, Clone or CopyTo), each one is copied into a new instance rather than referenced.
 */
using System;
using System.Collections;
using System.Xml;
using DalvoTra.Utils;
namespace DalvoTra.DataGenerator.Entity {
public class CxHistogramTemplateExpression : CxTemplateExpression {
   protected const string TAG_ELEMENTS = "Elements";

   protected ArrayList m_Elements = new ArrayList();
	public CxHistogramTemplateExpression( CxTemplate template, string alternativeName ):base(template,alternativeName) {}
	protected override object GetProperty( string name ) {
      if( name == "Params" ) {
         return GetParams();
      }
      return base.GetProperty(name);
   }
   public override void ReadXml(XmlElement e) {
      base.ReadXml (e);
      // Clearing first makes a re-read replace the elements instead of appending to them.
      m_Elements.Clear();
      m_Elements.AddRange(CxAbstractDefinition.ReadDefinitionListFromXml(e[TAG_ELEMENTS],typeof(CxHistogramElement)));
   }
   public override void WriteXml(XmlElement targetElement) {
      base.WriteXml (targetElement);
      XmlElement eltsElt = CxXmlUtils.CreateElementOrClear(targetElement,TAG_ELEMENTS);
      CxAbstractDefinition.WriteDefinitionListToXml(eltsElt, Elements);
   }
   /// <summary>
   /// Clears the list, then copies each source element into a fresh CxHistogramElement via CopyTo.
   /// A null source leaves the list empty.
   /// </summary>
   protected void LoadElementsFrom(IList elements) {
      m_Elements.Clear();
      if(elements != null) {
         CxHistogramElement copy;
         foreach(CxHistogramElement elt in elements) {
            copy = new CxHistogramElement();
            elt.CopyTo(copy);
            m_Elements.Add(copy);
         }
      }
   }
   public override object Clone() {
      CxHistogramTemplateExpression clone = (CxHistogramTemplateExpression)base.Clone();
      clone.LoadElementsFrom(Elements);
      return clone;
   }
   public override void CopyTo(IxDefinition definition) {
      base.CopyTo (definition);
      if( definition is CxHistogramTemplateExpression ) {
         CxHistogramTemplateExpression histoDef = (CxHistogramTemplateExpression)definition;
         histoDef.LoadElementsFrom(Elements);
      }
   }
   /// <summary>
   /// Joins each element's HistogramExpression with ", ". For example, elements (30, "a") and (70,
   /// "b") give "30, a, 70, b", and an empty list gives "".
   /// </summary>
   public string GetParams(IList elements) {
      string result="";
      foreach( CxHistogramElement elt in elements ) {
         result += (result != "" ? ", ": "") + elt.HistogramExpression;
      }
      return result;
   }
   public string GetParams() {
      return GetParams(Elements);
   }
   public IList Elements {
      get {
         return m_Elements;
      }
      // Assignment copies the given elements instead of keeping the caller's list.
      set {
         LoadElementsFrom(value);
      }
   }
}}
