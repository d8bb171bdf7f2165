/*
 * A template expression whose "Mask" argument is built from an ordered list of CxStringMaskElement
 * objects. GetProperty answers "Mask" with the elements' concatenated text. ReadXml and WriteXml
 * round-trip the elements under a MaskElements child, and Clone and CopyTo fill the target with
 * new element copies. Length sums the element widths, and that sum drives GetArgumentLength and
 * ValidateArgument. GetLimitedToLengthArgumentValue shortens the element list itself to fit a
 * length, so the change persists on the expression.
 */
using System;
using System.Collections;
using System.Xml;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Entity
{
	public class CxStringMaskTemplateExpression: CxTemplateExpression
	{
		public const string TAG_MASK_ELEMENTS = "MaskElements";
		private const string MASK_ARGUMENT_NAME = "Mask";

		protected ArrayList m_MaskElements = new ArrayList();

		public CxStringMaskTemplateExpression(CxTemplate template, string alternativeName)
			: base(template, alternativeName)
		{
		}

		// Template properties overridden
		protected override object GetProperty(string name) 
		{
			if (name == MASK_ARGUMENT_NAME) 
			{
				return this.GetMask();
			}
			return base.GetProperty(name);
		}

		public override void ReadXml(XmlElement e)
		{
			base.ReadXml(e);
			// Clearing first keeps elements from an earlier read from piling up.
			m_MaskElements.Clear();
			m_MaskElements.AddRange(CxAbstractDefinition.ReadDefinitionListFromXml(e[TAG_MASK_ELEMENTS], typeof(CxStringMaskElement)));
		}

		public override void WriteXml(XmlElement targetElement) 
		{
			base.WriteXml(targetElement);

			XmlElement el = CxXmlUtils.CreateElementOrClear(targetElement, TAG_MASK_ELEMENTS);
			// Write all mask elements
			CxAbstractDefinition.WriteDefinitionListToXml(el, m_MaskElements);
		}

		public override object Clone()
		{
			CxStringMaskTemplateExpression result = (CxStringMaskTemplateExpression)base.Clone();
			// The result's list is cleared and refilled with new element objects produced by
			// CopyTo.
			result.m_MaskElements.Clear();
			foreach (CxStringMaskElement elem in m_MaskElements) 
			{
				CxStringMaskElement elem2 = new CxStringMaskElement();
				elem.CopyTo(elem2);
				result.m_MaskElements.Add(elem2);
			}
			return result;
		}

		public override void CopyTo(IxDefinition definition)
		{
			base.CopyTo(definition);

			if (definition is CxStringMaskTemplateExpression) 
			{
				CxStringMaskTemplateExpression strExp = (CxStringMaskTemplateExpression)definition;
				strExp.m_MaskElements.Clear();
				foreach (CxStringMaskElement elem in m_MaskElements) 
				{
					CxStringMaskElement elem2 = new CxStringMaskElement();
					elem.CopyTo(elem2);
					strExp.m_MaskElements.Add(elem2);
				}
			}
		}


		public virtual string GetMask(IList maskElements) 
		{
			string result = "";
			foreach (CxStringMaskElement el in maskElements) 
			{
				// Each element contributes its string form, in list order.
				result = result + el;
			}
			return result;
		}

		public string GetMask() 
		{
			return this.GetMask(this.MaskElements);
		}

		public IList MaskElements 
		{
			get 
			{
				return m_MaskElements;
			}
		}

		public int Length 
		{
			get 
			{
				if (m_MaskElements == null || m_MaskElements.Count == 0) 
				{
					return 0;
				}
				int l = 0;
				foreach (CxStringMaskElement mask in m_MaskElements) 
				{
					// Pattern "4" adds Value length times Count; any other pattern adds Count. For
					// example, "4" with Value "ab" and Count 3 adds 6, and another element with
					// Count 5 adds 5, giving 11.
					l += (mask.Pattern == "4" ? mask.Value.Length * mask.Count : mask.Count);
				}
				return l;
			}
		}

		protected override object GetLimitedToLengthArgumentValue(CxTemplateArgument arg, int length) 
		{
			if (arg.Name != MASK_ARGUMENT_NAME) 
			{
				return base.GetLimitedToLengthArgumentValue(arg, length);
			}

			if (m_MaskElements == null || m_MaskElements.Count == 0) 
			{
				// With no elements, the stored argument value is returned untruncated.
				return base[arg.Name];
			}

			// Walks the elements, summing Count until the limit is reached. For counts 3, 4, 5
			// with length 5: 3 fits, then 3+4 exceeds 5, so the second element's Count becomes 2
			// and the third is removed, leaving counts 3 and 2.
			int count  = 0;
			int i = 0;
			foreach (CxStringMaskElement maskElement in m_MaskElements) 
			{
				if (count + maskElement.Count > length) 
				{
					maskElement.Count = length - count;
					i++;
					break;
				}
				count += maskElement.Count;
				i++;
				if (count == length) 
				{
					break;
				}
			}
			if (i < m_MaskElements.Count) 
			{
				m_MaskElements.RemoveRange(i, (m_MaskElements.Count - i));
			}

			return this.GetMask();
		}

		/// <summary>
		/// Uses Length when the element list is not empty.
		/// </summary>
		protected override int GetArgumentLength(CxTemplateArgument arg) 
		{
			// The base length is used only when there are no mask elements.
			int result = base.GetArgumentLength(arg);

			if (m_MaskElements != null && m_MaskElements.Count > 0)
			{
				result = Length;
			}

			return result;
		}

		protected override void ValidateArgument(CxTemplateArgument arg, int length) 
		{
			if (arg.Name != MASK_ARGUMENT_NAME) 
			{
				base.ValidateArgument(arg, length);
			} 
			else 
			{
				// Throws when the mask is longer than allowed; a mask exactly at the limit passes.
				if (Length > length) 
				{
					throw new ExFieldLengthExceeded(string.Format(TEMPLATE_STRING_LENGTH_EXCEEDED, arg.Caption, length));
				}
			}
		}
	}
}
