using System;

namespace DalvoTra.Repository
{
	/// <summary>
	/// The object description.
	/// </summary>
	public class CxObjectDescriptionProperty : CxStringProperty
	{
		public const string NAME = "ClassDescription";
		
		/// <summary>
		/// The default caption of the property.
		/// </summary>
		public static string DefaultCaption = "Description";

		/// <summary>
		/// Creates an instance of the object description property.
		/// </summary>
		/// <param name="owner">The object that the property belongs to.</param>
        public CxObjectDescriptionProperty(CxRepositoryObject owner) : base(owner, CxObjectDescriptionProperty.NAME)
		{
		}

		/// <summary>
		/// Retrieves the value of a property.
		/// </summary>
		/// <returns>The value of the property.</returns>
        protected override object InternalGetValue()
		{
			return m_Owner.Description;
		}

		/// <summary>
		/// Sets the value of a property.
		/// </summary>
		/// <param name="objectValue">The value to be set.</param>
        protected internal override void InternalSetValue(object objectValue)
		{
			// Setting a value is refused except while Cancelling is set, so resetting the property
			// still works even though it is read-only.
			if (!this.m_PropertyBase.Cancelling)
			{
				throw new ExRepositoryPropertyReadOnlyException(this);
			}
		}

		/// <summary>
		/// Always false.
		/// </summary>
		protected override bool GetIsStorable()
		{
			// The description is not written to the database as a property value, because it is
			// read from the owner's Description.
			return false;
		}

		protected override string GetCaption()
		{
			return m_Owner.GetPropertyCaption(this, DefaultCaption);
		}

		/// <summary>
		/// Always true.
		/// </summary>
		/// <returns>True.</returns>
		protected override bool GetIsPredefined()
		{
			return true;
		}
		
		/// <summary>
		/// Always true.
		/// </summary>
		/// <returns>True.</returns>
		protected override bool GetIsReadOnly()
		{
			return true;
		}

		/// <summary>
		/// Always true.
		/// </summary>
		/// <returns>True.</returns>
        protected override bool GetIsLongText()
		{
			return true;
		}

		protected override string GetDescription()
		{
            // When the owner's class caption is empty, "object" is used in the text instead.
            return "Contains any notes refer to the current " + DalvoTra.Utils.CxUtils.Nvl(this.m_Owner.ClassCaption, "object").ToLower() + ".";
		}
	}
}
