using Braveren.TaltaNia;
using System;
using System.Collections.Generic;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Undo data of clips deleted from the multi-camera tracks.
    /// </summary>
    [Serializable]
    public class EditPara_ClipDelete : MultiCamTrackParam
    {
        public EditPara_ClipDelete(List<ClipItem> deleteItems)
        {
            DeleteItems = deleteItems;
        }

        public List<ClipItem> DeleteItems { get; private set; }
    }
}
