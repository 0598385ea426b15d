/*
 * Scene start time with hidden and rehide flags.
 */
namespace Braveren.TaltaNia
{
    public class SceneBoundary
    {
        public MTime SceneStart;
        public bool IsHidden;
        public bool bRehide;
    }

}
