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
        static SceneBoundary Scene(double start)
        {
            return new SceneBoundary { SceneStart = new MTime(start) };
        }

        [Fact]
        public void WhenTheLastSceneIsDroppedTheNewLastSceneEndsAtItsOwnStart()
        {
            ScenesList scenes = new ScenesList();
            scenes.UpdateScenes(new List<SceneBoundary> { Scene(0), Scene(5), Scene(12) });

            scenes.UpdateScenes(new List<SceneBoundary> { Scene(0), Scene(5) });

            Assert.Equal(2, scenes.Count);
            Assert.Equal(5.0, scenes[0].EndTime);
            Assert.Equal(5.0, scenes[1].EndTime);
            Assert.Equal(0.0, scenes[1].Duration);
        }
    }
}
