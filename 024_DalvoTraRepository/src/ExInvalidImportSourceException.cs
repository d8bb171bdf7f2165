/*
 * Signals an invalid repository import source, adding nothing to ExException beyond its three
 * constructor forms.
 */
using System;
using DalvoTra.Utils;
using DalvoTra.Data;
using System.Data.Common;

namespace DalvoTra.Repository
{
    /// <summary>
    /// Represents a repository import source exception.
    /// </summary>
    public class ExInvalidImportSourceException : ExException
    {
        public ExInvalidImportSourceException()
            : base()
        {
        }

        public ExInvalidImportSourceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying failure as the inner exception, so its cause stays traceable.
        /// </summary>
        public ExInvalidImportSourceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
 
    }
}
