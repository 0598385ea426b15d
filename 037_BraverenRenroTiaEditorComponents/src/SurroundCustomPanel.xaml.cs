/*
 * Code-behind for a custom surround panel that forwards slider drag start and stop, and selection
 * commits, to the surround panel model, switching its track data into or out of simulation mode.
 */
using System;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class SurroundCustomPanel : UserControl
    {
        public SurroundCustomPanel()
        {
            InitializeComponent();
        }

        public SurroundPanelView View { get; set; }
        public ISurroundPanelModel SurroundModel
        {
            get
            {
                // Resolved lazily from View.Model on first read and cached; while the cast gives
                // null, it is retried on each read.
                if (_surroundPanelModel == null)
                    _surroundPanelModel = View.Model as ISurroundPanelModel;
                return _surroundPanelModel;
            }
        }

        public void OnSliderValueStartChanging()
        {
            if (SurroundModel != null)
                SurroundModel.UpdateSurroundTrackData(true);
        }

        public void OnSliderValueStopChanging()
        {
            if (SurroundModel != null)
                SurroundModel.UpdateSurroundTrackData(false);
        }

        public void SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Skipped while the model has selection commits disabled.
            if (SurroundModel != null && !SurroundModel.IsSelectionChangeCommitDisabled)
            {
                SurroundModel.UpdateSurroundTrackData(false);
            }
        }

        private ISurroundPanelModel _surroundPanelModel = null;
    }
}
