using System;
using System.Collections.Generic;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Some global used functions helping detecting the subject of changes on sequences and tracks.
    /// </summary>
    public static class RefreshDetection
    {
        /// <summary>
        /// Checks if the passed sequence is in the list of passed chgang infos.
        /// </summary>
        public static bool IsSequenceInChangedInfos(ISequence sequence, IList<ObjectChangedInfo> changeInfos)
        {
            // A null list means no known change, so this returns false. The track and clip checks
            // below return true on null instead.
            if (changeInfos == null)
            {
                return false;
            }

            foreach (ObjectChangedInfo objectChange in changeInfos)
            {
                // If the object ID of a changeInfo is the same as the sequence one, 
                // it is the current sequence that has change.
                if (objectChange.ObjectId == sequence.ObjectId)
                {
                    return true;
                }
            }

            // We found no entry for the current sequence in the change info list.
            // So no refresh needed for this sequence.
            return false;
        }


        /// <summary>
        /// Checks if the passed track is in the list of passed chgang infos.
        /// </summary>
        public static bool IsTrackInChangedInfos(ISequence sequence, IList<ObjectChangedInfo> changeInfos, ITrackViewStructure trackStuckture, bool listenToChildElements)
        {
            // An inactive track is never reported as changed, even when changeInfos is null.
            if (!trackStuckture.IsActive)
            {
                return false;
            }

            uint trackIndex = trackStuckture.TrackIndex;
            return IsTrackInChangedInfos(sequence, changeInfos, trackIndex, listenToChildElements);
        }

        /// <summary>
        /// Reports true when the track object itself changed, or when a sequence change list holds
        /// an entry for the track's entry ID. A null changeInfos returns true, so the caller
        /// refreshes.
        /// </summary>
        public static bool IsTrackInChangedInfos(ISequence sequence, IList<ObjectChangedInfo> changeInfos, uint trackIndex, bool listenToChildElements)
        {
            if (changeInfos == null)
            {
                return true;
            }

            // A track is matched two ways. Its object ID is compared with ObjectId, and its entry
            // ID with ElementId in the sequence change lists.
            uint trackEntryId = sequence.GetTrackEntryId(trackIndex);
            ID trackID = sequence.GetTrackId(trackIndex);

            foreach (ObjectChangedInfo objectChange in changeInfos)
            {
                // If the object ID of a changeInfo is the same as the track one, 
                // it is the current track that has change.
                if (objectChange.ObjectId == trackID)
                {
                    return true;
                }

                if (null != objectChange.CustomChangeInfo)
                {
                    foreach (object customObject in objectChange.CustomChangeInfo)
                    {
                        SequenceChangeInfo neofidChange = customObject as SequenceChangeInfo;
                        if (null != neofidChange && null != neofidChange.Changes)
                        {
                            foreach (ListElementChangeInfo trackChange in neofidChange.Changes)
                            {
                                // Somethink added added removed or updated with respect to the track seqNumber.
                                if (trackChange.ChangeType != ListElementChangeType.Modified ||
                                    (trackChange.ChildListChanges != null &&
                                     listenToChildElements))
                                {
                                    // Reached for any change type other than ElementModified. A
                                    // modify counts only when it carries child list changes and
                                    // listenToChildElements is true. For example, a modify with
                                    // clip changes is ignored when listenToChildElements is false.
                                    if (trackEntryId == trackChange.ElementId)
                                    {
                                        // The track that is observed has change. 
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // We found no entry for the current track in the change info list.
            // So no refresh needed for this track.
            return false;
        }


        /// <summary>
        /// Calls the callback once for each clip-level change of the given track entry, in list
        /// order, with no filter on change type. A null info or callback does nothing.
        /// CustomChangeInfo must not be null here, because the foreach does not guard it.
        /// </summary>
        public static void EnumerateTrackClipChanges(
            ObjectChangedInfo sequenceChangeInfo, uint trackEntryId,
            Action<ListElementChangeInfo> callback)
        {
            if (sequenceChangeInfo == null || callback == null)
            {
                return;
            }

            foreach (object customObject in sequenceChangeInfo.CustomChangeInfo)
            {
                SequenceChangeInfo neofidChange = customObject as SequenceChangeInfo;
                if (neofidChange != null && neofidChange.Changes != null)
                {
                    foreach (ListElementChangeInfo trackChange in neofidChange.Changes)
                    {
                        if (trackChange.ChildListChanges != null && trackChange.ElementId == trackEntryId)
                        {
                            foreach (ListElementChangeInfo clipChanges in trackChange.ChildListChanges)
                            {
                                callback(clipChanges);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns (OldIndex, NewIndex) pairs for the track's clip changes. For example, a clip
        /// moved from index 2 to 5 yields (2, 5). The result is never null and is empty for a null
        /// info.
        /// </summary>
        public static List<KeyValuePair<uint, uint>> GetTrackClipIndexChanges(ObjectChangedInfo sequenceChangeInfo, uint trackEntryId)
        {
            List<KeyValuePair<uint, uint>> ret = new List<KeyValuePair<uint, uint>>();
            if (sequenceChangeInfo == null)
            {
                return ret;
            }

            foreach (object customObject in sequenceChangeInfo.CustomChangeInfo)
            {
                SequenceChangeInfo neofidChange = customObject as SequenceChangeInfo;
                if (neofidChange != null && neofidChange.Changes != null)
                {
                    foreach (ListElementChangeInfo trackChange in neofidChange.Changes)
                    {
                        if (trackChange.ChangeType != ListElementChangeType.Modified
                            || trackChange.ChildListChanges != null)
                        {
                            if (trackChange.ElementId == trackEntryId && trackChange.ChildListChanges != null)
                            {
                                foreach (ListElementChangeInfo clipChanges in trackChange.ChildListChanges)
                                {
                                    // Added and removed clips are left out, so only clips that
                                    // stay in the list are reported.
                                    if (clipChanges.ChangeType != ListElementChangeType.Removed &&
                                        clipChanges.ChangeType != ListElementChangeType.Added)
                                    {
                                        ret.Add(new KeyValuePair<uint, uint>(clipChanges.OldIndex,
                                                                             clipChanges.NewIndex));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Merges the index changes of every change info whose ObjectId equals the sequence's.
        /// Entries with null CustomChangeInfo are skipped before the single-info overload iterates
        /// it. A null list gives an empty result.
        /// </summary>
        public static List<KeyValuePair<uint, uint>> GetTrackClipIndexChanges(ISequence sequence, IList<ObjectChangedInfo> changeInfos, uint trackIndex)
        {
            List<KeyValuePair<uint, uint>> ret = new List<KeyValuePair<uint, uint>>();
            if (changeInfos == null)
            {
                return ret;
            }

            foreach (ObjectChangedInfo objectChange in changeInfos)
            {
                if (null != objectChange.CustomChangeInfo && objectChange.ObjectId == sequence.ObjectId)
                {
                    ret.AddRange(GetTrackClipIndexChanges(objectChange, sequence.GetTrackEntryId(trackIndex)));
                }
            }
            return ret;
        }

        /// <summary>
        /// Checks if the passed clip is in the list of passed chgang infos.
        /// </summary>
        public static bool IsClipModified(IEnumerable<ObjectChangedInfo> changeInfos, ID clipObjectID)
        {
            if (changeInfos == null)
            {
                return false;
            }

            foreach (ObjectChangedInfo objectChange in changeInfos)
            {
                //If the object ID of a changeInfo is the same as the clip one, 
                //it is the current clip that has been modified.
                if (objectChange.ChangeType == ObjectChangeType.Modified && objectChange.ObjectId == clipObjectID)
                {
                    return true;
                }
            }

            //We found no entry for the current clip in the change info list.
            return false;
        }


        /// <summary>
        /// A recursive part of the IsClipInChangedInfos() function to check for change infos calling this clip.
        /// </summary>
        /// <param name="changeInfos">The changed infos from the BeginBatchedEngineChange() </param>
        /// <param name="clipEntryID">clip entry id given by the track</param>
        /// <returns></returns>
        public static bool IsClipInListElementChangeInfos(ListElementChangeInfo[] changeInfos, uint clipEntryID)
        {
            foreach (ListElementChangeInfo trackChange in changeInfos)
            {
                if (trackChange.ElementId == clipEntryID)
                {
                    return true;
                }
                if (trackChange.ChildListChanges != null && IsClipInListElementChangeInfos(trackChange.ChildListChanges, clipEntryID))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Entries that are not SequenceChangeInfo are skipped. changeInfos must not be null.
        /// </summary>
        public static bool IsClipInCustomChangeInfos(List<object> changeInfos, uint clipEntryID)
        {
            foreach (object objectChange in changeInfos)
            {
                SequenceChangeInfo neofidChange = objectChange as SequenceChangeInfo;
                if (neofidChange != null && neofidChange.Changes != null && IsClipInListElementChangeInfos(neofidChange.Changes, clipEntryID))
                {
                    // The clip that is observed has changed. 
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if the passed clip is in the list of passed chgang infos.
        /// </summary>
        public static bool IsClipInChangedInfos(IList<ObjectChangedInfo> changeInfos, ID clipObjectID, uint clipEntryID)
        {
            if (changeInfos == null)
            {
                return true;
            }

            foreach (ObjectChangedInfo objectChange in changeInfos)
            {
                //If the object ID of a changeInfo is the same as the clip one, 
                //it is the current clip that has change.
                if (objectChange.ObjectId == clipObjectID)
                {
                    return true;
                }

                if (null != objectChange.CustomChangeInfo && IsClipInCustomChangeInfos(objectChange.CustomChangeInfo, clipEntryID))
                {
                    return true;
                }
            }

            //We found no entry for the current clip in the change info list.
            //So no refresh needed for this clip.
            return false;
        }
    }
}
