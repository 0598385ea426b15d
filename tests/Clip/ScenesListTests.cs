/*
 * Drives the clip editor's ScenesList through UpdateScenes and RemoveScene. The scenes are built
 * from start times alone, then the test checks the end times the list derives and the indexes its
 * events report for later scenes.
 */
using System.Collections.Generic;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Clip
{
    /// <summary>
    /// The clip editor's scene list: each scene ends where the next one starts, and the last one
    /// ends at its own start.
    /// </summary>
    public class ScenesListTests
    {
        /// <summary>
        /// Only SceneStart is set, so any end time or duration read back is one the list computed
        /// itself.
        /// </summary>
        static SceneBoundary Scene(double start)
        {
            return new SceneBoundary { SceneStart = new MTime(start) };
        }

        [Fact]
        public void WhenTheLastSceneIsDroppedTheNewLastSceneEndsAtItsOwnStart()
        {
            ScenesList scenes = new ScenesList();
            scenes.UpdateScenes(new List<SceneBoundary> { Scene(0), Scene(5), Scene(12) });

            // Dropping the scene at 12 leaves the scene at 5 last, so its end falls back from 12
            // to its own start 5, and its duration is 5 - 5 = 0.
            scenes.UpdateScenes(new List<SceneBoundary> { Scene(0), Scene(5) });

            Assert.Equal(2, scenes.Count);
            Assert.Equal(5.0, scenes[0].EndTime);
            Assert.Equal(5.0, scenes[1].EndTime);
            Assert.Equal(0.0, scenes[1].Duration);
        }

        [Fact]
        public void AfterAMiddleSceneIsRemovedALaterSceneReportsItsNewPlace()
        {
            ScenesList scenes = new ScenesList();
            scenes.UpdateScenes(new List<SceneBoundary> { Scene(0), Scene(5), Scene(12) });
            scenes.RemoveScene(scenes[1]);

            // After the removal, the scene that started at 12 sits at index 1, so both events must
            // carry 1 and not its old index 2.
            int hiddenIdx = -1;
            scenes.NewIsHidden += delegate(object sender, SetNewIsHiddenEventArgs e) { hiddenIdx = e.iSceneIdx; };
            scenes[1].SetNewIsHidden(true);
            Assert.Equal(1, hiddenIdx);

            uint[] deleted = null;
            scenes.DeleteScenes += delegate(object sender, SetDeleteEventArgs e) { deleted = e.Scenes; };
            scenes[1].IsSceneSelected = true;
            scenes.DeleteSelectedScenes();
            Assert.Equal(new uint[] { 1 }, deleted);
        }
    }
}
