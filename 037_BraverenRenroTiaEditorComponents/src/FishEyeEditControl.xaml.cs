/*
 * Code-behind for a fisheye edit user control: the constructor loads its XAML layout, and two
 * properties give other code the settings panel, looked up by element name, and the inlay grid,
 * taken from the control's resources.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class FishEyeEditControl : UserControl
    {
        public FishEyeEditControl()
        {
            InitializeComponent();
        }

        public UIElement SettingsPanel
        {
            get
            {
                return this.FindName("SettingsPanel") as UIElement;
            }
        }

        public Grid InlayGrid
        {
            get
            {
                // Yields null when the resource is missing or is not a Grid, so callers must
                // check.
                return this.Resources["InlayGrid"] as Grid;
            }

        }

        #region Slider Events
        private void OnSliderDragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
        }

        private void OnSliderDragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
        }
        #endregion

    }
}
