using System;

namespace Braveren.TaltaNia
{
    /// <summary>The metadata stored in a media file, read only.</summary>
    public interface IReadOnlyFileMetaData : IDisposable
    {
        string Comment { get; }

        string Title { get; }

        double Rating { get; }

        DateTime GetDateTaken(out bool success);
    }
}
