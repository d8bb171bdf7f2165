/*
 * Serializable exception that signals a registration failure and carries only a message, with the
 * constructor needed to rebuild it from serialized data.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace DalvoTra.DataGenerator.Engine.RemotingSupport
{
    #region exceptions
    [Serializable]
    public class ExRegistrationError : Exception
    {
        /// <summary>
        /// Rebuilds the exception from serialized data; without this constructor, deserializing an
        /// instance fails.
        /// </summary>
        protected ExRegistrationError(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public ExRegistrationError(string message) : base(message) { }
    }
    #endregion
}
