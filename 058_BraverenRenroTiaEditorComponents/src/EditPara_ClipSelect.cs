/*
 * Pairs the multi-camera clip selection from before and after a change in one serializable
 * parameter object; both sides are ClipItem lists of track, place and record id.
 */
using Braveren.TaltaNia;
using System;
using System.Collections.Generic;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Undo data of a selection change on the multi-camera tracks.
    /// </summary>
    [Serializable]
    public class EditPara_ClipSelect : MultiCamTrackParam
    {
        public EditPara_ClipSelect(List<ClipItem> oldSelectItems, List<ClipItem> newSelectItems)
        {
            // Both lists are kept as passed, not copied, so later changes to them by the caller
            // show here; null stays null.
            OldSelectItems = oldSelectItems;
            NewSelectItems = newSelectItems;
        }

        public List<ClipItem> OldSelectItems { get; private set; }

        public List<ClipItem> NewSelectItems { get; private set; }
    }
}
