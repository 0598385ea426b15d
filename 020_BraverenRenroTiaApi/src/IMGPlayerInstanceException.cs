using System;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Thrown when a title or disc menu player cannot be opened because another editor holds the
    /// one player instance; the editor factories report it and open no editor.
    /// </summary>
    public class IMGPlayerInstanceException : Exception
    {
        public IMGPlayerInstanceException()
        {
        }

        public IMGPlayerInstanceException(string message)
            : base(message)
        {
        }
    }
}
