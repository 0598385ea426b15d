/*
 * Defines the exception the voice-over model throws for invalid file names and wraps around file,
 * path and import failures. It adds no members, and its four constructors pass straight to
 * ApplicationException, the protected one serving deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    #region VoiceOverException

    /// <summary>
    /// Voice over exception.
    /// </summary>
    [Serializable]
    internal class VoiceOverException : ApplicationException
    {
        #region Ctors

        public VoiceOverException()
        {
        }

        public VoiceOverException(string message)
            : base(message)
        {
        }

        public VoiceOverException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected VoiceOverException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }

    #endregion
}
