using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The 360 preview of the timeline: it shows the timeline preview's own player rather than a
    /// player of its own, and carries the dual-mode switch of its viewer.
    /// </summary>
    public class PanoPreviewModel : Model, IPanoPreviewModel
    {
        private readonly IBasePlayerModel _player;
        private bool _isDualMode;

        public PanoPreviewModel(IBasePlayerModel player)
        {
            _player = player;
        }

        /// <summary>
        /// The timeline preview's player this preview shows.
        /// </summary>
        public IBasePlayerModel M_Player
        {
            get { return _player; }
        }

        public bool IsDualMode
        {
            get
            {
                return _isDualMode;
            }
            set
            {
                if (_isDualMode != value)
                {
                    _isDualMode = value;
                    OnPropertyChanged("IsDualMode");
                }
            }
        }
    }
}
