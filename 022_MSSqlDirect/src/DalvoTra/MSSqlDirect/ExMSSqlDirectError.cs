/*
 * Exception thrown when a native bulk-copy call reports failure, holding the built error message.
 */
using System;

namespace DalvoTra.MSSqlDirect
{
    public class ExMSSqlDirectError : Exception
    {
        public ExMSSqlDirectError(String message) : base(message)
        {}

        /// <summary>
        /// Only suppresses finalization for this instance.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize( this );
        }
    }
}
