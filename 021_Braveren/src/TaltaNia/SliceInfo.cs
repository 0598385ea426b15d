/*
 * Render status of one slice from Start to End: its progress, whether it is in process, and flags
 * for red and yellow rendering, failure, no effects and missing media.
 */
namespace Braveren.TaltaNia
{
    public struct SliceInfo
    {
        public MTime Start;
        public MTime End;
        public float Progress;
        public bool InProcess;
        public bool RedRendered;

        public bool Yellow;
        public bool YellowRendered;

        public bool RenderFailed;
        public bool NoEffects;
        public bool MissingMedia;
        public bool CheckYellow;
    }
}
