namespace DalvoTra.Repository
{
	/// <summary>
	/// The exception that is thrown when an incorrect value is assigned to the ObjectName property.
	/// </summary>
	public class ExRepositoryObjectIncorrectNameException : ExBaseRepositoryObjectException
	{
		/// <summary>
		/// The requested object name.
		/// </summary>
		protected string m_Name;
		/// <summary>
		/// The requested object name.
		/// </summary>
		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
			}
		}
		
		/// <summary>
		/// Creates instance of exception.
		/// </summary>
		/// <param name="obj">The object that caused the exception.</param>
		/// <param name="name">The value assigned with the object name.</param>
		public ExRepositoryObjectIncorrectNameException(CxRepositoryObject obj, string name)
			: base(obj, ExBaseRepositoryObjectException.GetObjectClassCaption(obj) + " name \"" + name + "\" is incorrect.")
		{
		}
		
		/// <summary>
		/// Creates instance of exception with user-defined message.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="name"></param>
		/// <param name="message"></param>
		public ExRepositoryObjectIncorrectNameException(CxRepositoryObject obj, string name, string message)
			: base(obj, message)
		{
			Name = name;
		}
	}
}
