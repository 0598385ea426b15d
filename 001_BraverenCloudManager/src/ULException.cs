using System;

namespace Braveren.CloudManager
{
    /// <summary>
    /// A transfer error; the ULError code travels as the exception's HResult.
    /// </summary>
    internal class ULException : Exception
    {
        public ULException(int errorCode, string message)
            : base(message)
        {
            HResult = errorCode;
        }
    }
}
