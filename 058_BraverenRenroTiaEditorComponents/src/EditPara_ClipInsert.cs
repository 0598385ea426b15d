using Braveren.TaltaNia;
using System;
using System.Collections.Generic;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Undo data of records dropped onto a multi-camera track at a place, with the selection
    /// before the drop.
    /// </summary>
    [Serializable]
    public class EditPara_ClipInsert : MultiCamTrackParam
    {
        public EditPara_ClipInsert(int trackIndex, int clipIndex, List<UInt32> insertObjects, List<ClipItem> oldSelectItems)
        {
            TrackIndex = trackIndex;
            ClipIndex = clipIndex;
            InsertObjects = insertObjects;
            OldSelectItems = oldSelectItems;
        }

        public int TrackIndex { get; private set; }

        public int ClipIndex { get; private set; }

        public List<UInt32> InsertObjects { get; private set; }

        public List<ClipItem> OldSelectItems { get; private set; }
    }
}
