/*
 * Receives two delegates through write-only properties: one that supplies timeline keyframe
 * controls and one that handles keyframe display sync.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.Api
{
    public interface IMediaEditorKeyframeControlModel
    {
        GetTimelineKeyframeControlsHandler GetTimelineKeyframeControls { set; }
        SyncDisplayKeyframeEventHandler SyncDisplayKeyframeEvent { set; }
    }
}
