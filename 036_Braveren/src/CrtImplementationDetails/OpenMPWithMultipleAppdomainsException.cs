/*
 * Declares a serializable exception that takes no message, so it carries the base class's default
 * text; its protected constructor rebuilds instances during deserialization.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace CrtImplementationDetails
{
    [Serializable]
    class OpenMPWithMultipleAppdomainsException : System.Exception
    {
        protected OpenMPWithMultipleAppdomainsException
           (SerializationInfo info, StreamingContext context) :
            base(info, context) 
        {
        }

        public OpenMPWithMultipleAppdomainsException()
            : base()
        {
        }
    }
}
