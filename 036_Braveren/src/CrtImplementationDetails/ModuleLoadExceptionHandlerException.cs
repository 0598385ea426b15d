/*
 * Module-load exception that carries a second, nested exception alongside its inner one. ToString
 * lays out the type name, message, inner exception and nested exception in a framed text block.
 * GetObjectData stores the nested exception in serialization data under the name
 * "NestedException", and the serialization constructor reads it back under the same name, so the
 * two must stay in step.
 */
using System;
using System.Security;
using System.Runtime.Serialization;

namespace CrtImplementationDetails
{
    [Serializable]
    class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        System.Exception _nestedException;

        /// <summary>
        /// Placeholders: {0} is the type name, {1} the message, {2} the inner exception text and
        /// {3} the nested exception text.
        /// </summary>
        private const string formatString = "\n{0}: {1}\n" +
                                             "--- Start of primary exception ---\n" +
                                             "{2}\n" +
                                             "--- End of primary exception ---\n" +
                                             "\n" +
                                             "--- Start of nested exception ---\n" +
                                             "{3}\n" +
                                             "--- End of nested exception ---\n";

        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.NestedException =
                    (System.Exception)info.GetValue("NestedException", typeof(System.Exception));
        }

        public ModuleLoadExceptionHandlerException(String message, System.Exception innerException, System.Exception nestedException)
            : base(message, innerException)
        {
            this.NestedException = nestedException;
        }

        public System.Exception NestedException
        {
            get
            {
                return _nestedException;
            }
            set
            {
                _nestedException = value;
            }
        }

        public override String ToString()
        {
            // A missing inner or nested exception becomes an empty string, so the start and end
            // markers still print around an empty body.
            string s1 = (this.InnerException == null) ? String.Empty : this.InnerException.ToString();
            string s2 = (this.NestedException != null) ? this.NestedException.ToString() : String.Empty;
            var array = new[] { (this.GetType()).ToString(), (null != this.Message) ? this.Message : String.Empty, (null != s1) ? s1 : String.Empty, (null != s2) ? s2 : String.Empty };
            return (String.Format(formatString, array));
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Stored as System.Exception so that the constructor's cast of GetValue matches.
            info.AddValue("NestedException", NestedException, typeof(System.Exception));
        }

    }
}
