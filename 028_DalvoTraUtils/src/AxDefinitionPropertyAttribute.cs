using System;

namespace DalvoTra.Utils
{
	/// <summary>
	/// Marks a public property of a CxAbstractDefinition as one of its definition properties.
	/// Such a property is visible, enabled and browsable; the options given add to that.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class AxDefinitionPropertyAttribute : Attribute
	{
		protected NxDefinitionPropertyOptions m_Options;

		public AxDefinitionPropertyAttribute() : this(NxDefinitionPropertyOptions.None)
		{
		}

		public AxDefinitionPropertyAttribute(NxDefinitionPropertyOptions options)
		{
			m_Options = options | NxDefinitionPropertyOptions.Visible |
				NxDefinitionPropertyOptions.Enabled | NxDefinitionPropertyOptions.Browsable;
		}

		public NxDefinitionPropertyOptions Options
		{
			get { return m_Options; }
		}
	}
}
