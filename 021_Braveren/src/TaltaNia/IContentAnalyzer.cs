/*
 * Analyzer whose content is chosen through one of three SetContent overloads (object ID, media
 * file path or database GUID); Analyze then runs it, and job notifications arrive through
 * JobEvents.
 */
using System;

namespace Braveren.TaltaNia
{
    public interface IContentAnalyzer : IContentAnalyzerDescriptor
    {
        bool IsMetadataAvailable { get; }
        bool Busy { get; }
        uint Uiid { get; }
        event EventHandler<JobEventArgs> JobEvents;

        bool SetContent(ID objectID);
        bool SetContent(string mediaFilePath);
        bool SetContent(Guid dbObjectID);

        bool Analyze();
    }
}
