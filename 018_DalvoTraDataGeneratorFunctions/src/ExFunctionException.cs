/*
 * Declares an exception type with no added state; its three constructors only pass their arguments
 * to Exception's matching constructors.
 */
using System;

namespace DalvoTra.DataGenerator.Functions
{
    public class ExFunctionException : Exception
    {
        public ExFunctionException() { }
        public ExFunctionException(string message) : base(message) { }
        public ExFunctionException(string message, Exception innerException) : base(message, innerException) { }
    }
}
