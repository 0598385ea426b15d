/*
 * Calls the editor's RefreshDetection.GetTrackClipIndexChanges by reflection with hand-built
 * sequence change info and a track id. It checks which pairs of old and new clip index it returns.
 * One test mixes clip change kinds on the watched track with a move on another track; the other
 * passes no change info at all.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Movie
{
    // After an edit the timeline reuses the clip controls of clips that only moved: the change
    // info of the sequence tells, per track entry, which clip went from which index to which.
    public class RefreshDetectionTests
    {
        /// <summary>
        /// The overload is chosen by its parameter types, ObjectChangedInfo and uint, so the track
        /// id has to be passed as a uint (7u) when invoking.
        /// </summary>
        private static readonly MethodInfo GetTrackClipIndexChanges = Assembly.Load("X_MovieEditorComponents").GetType(
            "Braveren.RenroTia.EditorComponents.MovieEditorComponents.RefreshDetection", true)
            .GetMethod("GetTrackClipIndexChanges", new[] { typeof(ObjectChangedInfo), typeof(uint) });

        /// <summary>
        /// Builds one entry of a track's child change list, holding a clip's change kind and its
        /// old and new index.
        /// </summary>
        private static ListElementChangeInfo Clip(ListElementChangeType type, uint oldIndex, uint newIndex)
        {
            return new ListElementChangeInfo { ChangeType = type, OldIndex = oldIndex, NewIndex = newIndex };
        }

        /// <summary>
        /// Wraps the track entries in a SequenceChangeInfo placed in the custom change info list,
        /// which is where the method finds them.
        /// </summary>
        private static ObjectChangedInfo SequenceChange(params ListElementChangeInfo[] trackChanges)
        {
            return new ObjectChangedInfo { CustomChangeInfo = new List<object> { new SequenceChangeInfo { Changes = trackChanges } } };
        }

        [Fact]
        public void OnlyClipsThatStayOnTheWatchedTrackAreReported()
        {
            // Track 7 mixes four change kinds, but only Moved 2→5 and Modified 4→4 come back.
            // Added and removed clips are left out.
            ListElementChangeInfo watched = new ListElementChangeInfo
            {
                ElementId = 7,
                ChangeType = ListElementChangeType.Modified,
                ChildListChanges = new[]
                {
                    Clip(ListElementChangeType.Moved, 2, 5),
                    Clip(ListElementChangeType.Added, 0, 1),
                    Clip(ListElementChangeType.Removed, 3, 0),
                    Clip(ListElementChangeType.Modified, 4, 4),
                },
            };
            // Track 8's move from 0 to 9 must not appear, since only the entry whose ElementId
            // matches the requested track is read.
            ListElementChangeInfo other = new ListElementChangeInfo
            {
                ElementId = 8,
                ChangeType = ListElementChangeType.Modified,
                ChildListChanges = new[] { Clip(ListElementChangeType.Moved, 0, 9) },
            };

            var changes = (List<KeyValuePair<uint, uint>>)GetTrackClipIndexChanges.Invoke(null, new object[] { SequenceChange(watched, other), 7u });

            // Each result pairs an old index with a new index, in the order the clips were listed.
            Assert.Equal(new[] { new KeyValuePair<uint, uint>(2, 5), new KeyValuePair<uint, uint>(4, 4) }, changes);
        }

        [Fact]
        public void NoChangeInfoGivesNoMoves()
        {
            // A null change info yields an empty list rather than null, so callers can iterate the
            // result directly.
            var changes = (List<KeyValuePair<uint, uint>>)GetTrackClipIndexChanges.Invoke(null, new object[] { null, 7u });
            Assert.Empty(changes);
        }
    }
}
