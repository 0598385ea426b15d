using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Interaction logic for InfoPlayerView.xaml
    /// </summary>
    partial class InfoPlayerView
    {
        /// <summary>
        /// The dependency property for the CustomHelpCaption property.
        /// </summary>
        public static readonly DependencyProperty CustomHelpCaptionProperty =
          DependencyProperty.Register("CustomHelpCaption",
                                      typeof(string),
                                      typeof(InfoPlayerView),
                                      new FrameworkPropertyMetadata(string.Empty));

        public InfoPlayerModel PlayerModel
        {
            get
            {
                return _model;
            }
        }

        /// <summary>
        /// The value to show in the help caption for the header of the view.
        /// </summary>
        public string CustomHelpCaption
        {
            get { return (string)GetValue(CustomHelpCaptionProperty); }
            set { SetValue(CustomHelpCaptionProperty, value); }
        }

        /// <summary>
        /// True only when the preview, its transport model and the model all exist, the transport
        /// is not in DVD mode and the current item is playable; the time control in the header
        /// binds its visibility to this value.
        /// </summary>
        public bool ShowTC
        {
            get
            {
                if (_preview is null || _preview.TransportModel is null || _model is null)
                    return false;

                return !_preview.TransportModel.DVDMode && _model.IsCurrentItemPlayable;
            }
        }

        private bool IsItemViewable
        {
            get
            {
                if (_preview == null)
                    return false;

                return _preview.PreviewedItem != null;
            }
        }

        /// <summary>
        /// Unhooks itself and clears the jump callback so the transport model keeps no reference to
        /// this view once it shuts down.
        /// </summary>
        private void TransportModel_ShuttingDown(object sender, Braveren.AppFramework.WPF.ModelShuttingDownEventArgs e)
        {
            (sender as Braveren.AppFramework.WPF.IModel).ShuttingDown -= TransportModel_ShuttingDown;
            _preview.TransportModel.OnExecuteJump = null;
        }

        /// <summary>
        /// Jump callback for the transport model; a true result means the model handled the jump,
        /// false leaves it to the transport itself.
        /// </summary>
        public bool ExecuteJump(int Jump)
        {

            object item = _preview.PreviewedItem;

            // Only change execution of the jump when an item (marker) is selected in the bin (or some other similar thing) 
            // and playback should occur on this marker rather than the selected clip
            if (item != null && _model.IsCurrentItemPlayable == false)
                return _model.ExecuteJump(Jump);
            else if (!_preview.IsPlaying && ((Jump == -2 || (Jump == -1 && _preview.TransportModel.IsPlayerAtStartPos)) ||
                (Jump == 2 || (Jump == 1 && _preview.TransportModel.IsPlayerAtEndPos))))
                return _model.ExecuteJump(Jump);

            // Any other jump while playing, or a single step away from the start or end position,
            // stays with the transport's own handling.
            return false;
        }
    }
}
