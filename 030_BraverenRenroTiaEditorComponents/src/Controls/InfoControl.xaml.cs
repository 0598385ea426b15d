/*
 * Shows the Smart tool's two header lines and resets its info text when the tool opens. The second
 * header reads "Slide" in SmartSlide mode and "Movie" in any other mode. The first header is
 * always "Smart". The control expects a SmartModel as its DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.LocalizationTools;


namespace Braveren.RenroTia.EditorComponents.Smart.Controls
{
    /// <summary>
    /// Interaction logic for InfoControl.xaml
    /// </summary>
    public partial class InfoControl : UserControl, IToolObserver
    {
        public InfoControl()
        {
            InitializeComponent();
        }

        readonly string _smartHeader = "Smart";
        readonly string _smartSlideHeader = "Slide";
        readonly string _smartMovieHeader = "Movie";

        #region Properties

        /// <summary>
        /// Returns null for a missing DataContext or for one that is not a SmartModel.
        /// </summary>
        private SmartModel SmartModel
        {
            get
            {
                if (DataContext != null)
                {
                    return DataContext as SmartModel;
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion

        #region IToolObserver

        /// <summary>
        /// Requires SmartModel to be non-null, because both Mode and SetDefaultInfoText are reached
        /// through it.
        /// </summary>
        public void Opening()
        {
            if (SmartModel.Mode == BarTool.Mode.SmartSlide)
            {
                headerTextBlock1.Text = _smartHeader;
                headerTextBlock2.Text = _smartSlideHeader;
            }
            else
            {
                headerTextBlock1.Text = _smartHeader;
                headerTextBlock2.Text = _smartMovieHeader;
            }
            SmartModel.SetDefaultInfoText();
        }

        public void Closing()
        {
        }

        #endregion
    }
}
