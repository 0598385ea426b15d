/*
 * A tab panel for picking a theme. Opening sets the transformer target from the model's mode,
 * copies ThemeItems into the list box and preselects ThemeCurrentIndex, and only then listens for
 * selection changes so each user pick is written back to the model. Closing detaches that listener
 * and closes the demo preview, so Opening and Closing are expected to come in pairs.
 */
using System.Windows;
using System.Windows.Controls;

using Braveren.AppFramework.WPF;

using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Smart.Controls
{
    /// <summary>
    /// Interaction logic for ThemeSelectorControl.xaml
    /// </summary>
    public partial class ThemeSelectorControl : TabSelectionControl, IToolObserver
    {
        public ThemeSelectorControl()
        {
            InitializeComponent();
        }

        private SmartModel SmartModel
        {
            get { return DataContext != null ? DataContext as SmartModel : null; }
        }


        /// <summary>
        /// Writes the list position straight into the model, so list order must match ThemeItems.
        /// The list is filled in that order by Opening.
        /// </summary>
        private void ThemeListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SmartModel.ThemeCurrentIndex = themeListBox.SelectedIndex;
        }

        #region IToolObserver
        public void Opening()
        {

            // SmartMovie mode produces a movie target, and every other mode produces a slideshow
            // target.
            if (SmartModel.Mode == BarTool.Mode.SmartMovie)
            {
                SmartModel.TransformerService.TargetType = SmartGeneratorDefines.MovieTarget;
            }
            else
            {
                SmartModel.TransformerService.TargetType = SmartGeneratorDefines.SlideshowTarget;
            }

            // fill the content of theme listbox
            themeListBox.Items.Clear();
            for (int i = 0; i < SmartModel.ThemeItems.Count; ++i)
                themeListBox.Items.Add(SmartModel.ThemeItems[i]);
            themeListBox.SelectedIndex = SmartModel.ThemeCurrentIndex;

            // Subscribed after the initial SelectedIndex is set, so loading the saved index does
            // not write it back to the model.
            themeListBox.SelectionChanged += ThemeListBox_SelectionChanged;

            demoPreview.Opening();

            themeListBox.Focus();
        }

        public void Closing()
        {
            themeListBox.SelectionChanged -= ThemeListBox_SelectionChanged;

            demoPreview.Closing();
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// Focus is also requested on load, in addition to the request at the end of Opening.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            themeListBox.Focus();
        }
        #endregion
    }
}
