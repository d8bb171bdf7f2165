/*
 * Defines an exception type derived from DalvoTra.Utils.ExException; each of its three
 * constructors passes its arguments unchanged to the matching base constructor.
 */
using System;

namespace DalvoTra.DataGenerator.Entity
{
    public class ExFieldLengthExceeded : DalvoTra.Utils.ExException
    {
        public ExFieldLengthExceeded()
            : base()
        {
        }
        public ExFieldLengthExceeded(string message)
            : base(message)
        {
        }
        public ExFieldLengthExceeded(string message, Exception innerException)
            : base(message, innerException)
        {
        }

    }
}
