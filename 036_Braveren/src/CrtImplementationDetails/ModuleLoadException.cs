/*
 * Exception type reported when a native module fails to load; Nested holds the message text for a
 * second exception raised after the first.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace CrtImplementationDetails
{
    [Serializable]
    class ModuleLoadException : System.Exception
    {
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

        /// <summary>
        /// This deserialization constructor is needed because the type is Serializable.
        /// </summary>
        protected ModuleLoadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public ModuleLoadException(String message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        public ModuleLoadException(String message)
            : base(message)
        {
        }

    }
}
