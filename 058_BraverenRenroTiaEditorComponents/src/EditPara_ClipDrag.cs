using Braveren.TaltaNia;
using System;
using System.Collections.Generic;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Undo data of clips moved on the multi-camera tracks: where they were, and the track and
    /// place they went to.
    /// </summary>
    [Serializable]
    public class EditPara_ClipDrag : MultiCamTrackParam
    {
        public EditPara_ClipDrag(List<ClipItem> dragItems, int toTrackIndex, int toClipIndex)
        {
            DragItems = dragItems;
            ToTrackIndex = toTrackIndex;
            ToClipIndex = toClipIndex;
        }

        public List<ClipItem> DragItems { get; private set; }

        public int ToTrackIndex { get; private set; }

        public int ToClipIndex { get; private set; }
    }
}
