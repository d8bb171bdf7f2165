using System;

namespace DalvoTra.Repository
{
	/// <summary>
	/// The exception that occurs during XML import.
	/// </summary>
	public class ExRepositoryObjectImportException : ExBaseRepositoryObjectException
	{
		/// <summary>
		/// Creates instance of the exception.
		/// </summary>
		/// <param name="obj">Object that exception is related to.</param>
		/// <param name="errorMessage">The error message.</param>
		public ExRepositoryObjectImportException(CxRepositoryObject obj, string errorMessage)
			: base(obj, ExRepositoryException.ComposeObjectInfo(obj) + ":\r\n" + errorMessage)
		{
		}
	}
}
