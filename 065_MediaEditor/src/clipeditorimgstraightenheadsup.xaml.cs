/*
 * Heads-up panel for straightening an image. SetImagePresenter binds the angle slider and text to
 * the first parameter of the presenter model's first user operation and looks up that operation's
 * straighten overlay. The grid and ruler buttons then switch the overlay's mode and keep their own
 * states mutually exclusive.
 */
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using System.Windows;
using System.Windows.Controls;

namespace MediaEditor
{
    public partial class ClipEditorImgStraightenHeadsUp : UserControl
    {
        public ClipEditorImgStraightenHeadsUp() { InitializeComponent(); }
        StraightenFrame _StraightenAdorner = null;

        public bool SetImagePresenter(ImagePresenter IP)
        {
            // Both are cleared first, so a false return leaves the panel unbound and makes the
            // button handler do nothing.
            _StraightenAdorner = null;
            AngleSlider.DataContext = null;
            if (IP == null) return false;

            ImageStraighten Itmp = IP.MyModel.CurrentUserOperations[0] as ImageStraighten;
            if (Itmp == null) return false;

            ValuePropertyDouble vp = (ValuePropertyDouble)Itmp.Parameters[0];
            AngleSlider.DataContext = vp;
            AngleText.DataContext = vp;

            _StraightenAdorner = IP.overlays[Itmp] as StraightenFrame;
            if (_StraightenAdorner != null)
            {
                // Mirror the overlay's current mode; any other mode leaves both buttons at 0.
                bnGrid.State = _StraightenAdorner.GridMode == StraightenFrameGridMode.Grid ? 1 : 0;
                bnRuler.State = _StraightenAdorner.GridMode == StraightenFrameGridMode.Ruler ? 1 : 0;
            }
            return true;
        }

        private void GridModeButtonClicked(object sender, RoutedEventArgs e)
        {
            if (_StraightenAdorner == null) return;
            if (sender == bnGrid)
            {
                bnGrid.State = 1;
                bnRuler.State = 0;
                _StraightenAdorner.GridMode = StraightenFrameGridMode.Grid;
            }
            else if (sender == bnRuler)
            {
                bnGrid.State = 0;
                bnRuler.State = 1;
                _StraightenAdorner.GridMode = StraightenFrameGridMode.Ruler;
            }
        }
    }
}
