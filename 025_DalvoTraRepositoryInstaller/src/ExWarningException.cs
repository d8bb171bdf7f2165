/*
 * Exception type for warnings, taking a message and, optionally, an inner exception.
 */
using System;

namespace DalvoTra.RepositoryInstaller
{
    public class ExWarningException : DalvoTra.Utils.ExException 
    {
        public ExWarningException(string message) : base(message) { }
        public ExWarningException(string message, Exception e) : base(message, e) { }
    }
}
