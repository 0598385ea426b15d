namespace Braveren.TaltaNia.Liquid
{
    /// <summary>
    /// Render progress as reported by the engine: progress out of progressMax, and whether a render
    /// is running.
    /// </summary>
    public class CRenderProgressEventArgs : RenderProgressEventArgs
    {
        private double _progressMax;
        private double _progress;
        private bool _active;

        public CRenderProgressEventArgs(double progressMax, double progress, bool active)
        {
            _progressMax = progressMax;
            _progress = progress;
            _active = active;
        }

        public override double Progress
        {
            get { return _progress; }
        }

        public override double ProgressMax
        {
            get { return _progressMax; }
        }

        public override bool Active
        {
            get { return _active; }
        }
    }
}
