using System;

namespace Braveren.TaltaNia
{
    /// <summary>The metadata stored in a media file; the changes are written when it is disposed.</summary>
    public interface IFileMetaData : IReadOnlyFileMetaData
    {
        new string Comment { get; set; }

        new string Title { get; set; }

        new double Rating { get; set; }

        void SetDateTaken(DateTime dateTaken);
    }
}
