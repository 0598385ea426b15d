/*
 * Declares a serializable exception type that adds nothing to System.Exception: each constructor
 * passes its message, inner exception or serialized state straight to the base.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace CrtImplementationDetails
{
    [Serializable]
    class Exception : System.Exception
    {
        /// <summary>
        /// Deserialization constructor that restores an instance from serialized data.
        /// </summary>
        protected Exception(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public Exception(String message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        public Exception(String message)
            : base(message)
        {
        }

    }
}
