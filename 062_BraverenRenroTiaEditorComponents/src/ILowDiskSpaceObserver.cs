/*
 * Public service reporting low disk space separately for video, audio, photo and project storage,
 * each as a flag with its own change event.
 */
using System;

using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.Import
{
    public interface ILowDiskSpaceObserver : IPublicInterface
    {
        event EventHandler VideoLowDiskSpaceChanged;
        bool VideoLowDiskSpace { get; }

        event EventHandler AudioLowDiskSpaceChanged;
        bool AudioLowDiskSpace { get; }

        event EventHandler PhotoLowDiskSpaceChanged;
        bool PhotoLowDiskSpace { get; }

        event EventHandler ProjectLowDiskSpaceChanged;
        bool ProjectLowDiskSpace { get; }
    }
}
