/*
 * Pop-up window that shows a media browser filtered to transitions in icon view. It closes as soon
 * as the browser selection changes or the close button is clicked. Once loaded it centers itself
 * on ShowLeft and ShowTop, so these must be set before the window loads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.MediaBrowser;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>
    /// Interaction logic for TransitionSelectionWindow.xaml
	/// </summary>
	public partial class TransitionSelectionWindow : Window
	{
		public TransitionSelectionWindow()
		{
			// Required to initialize variables
			InitializeComponent();

            Api.IMediaLibraryModel model;
            // If no implementation is found the model stays null, and the view below is still
            // created, with no model.
            model = AppFramework.ClassTypeImplementingInterface.CreateInstance<Api.IMediaLibraryModel>();
            if (model != null)
            {
                model.ItemDisplay = Api.ItemDisplayStyle.IconView;
                model.ItemDisplaySize = 32;
                model.IsItemPlayEnabled = false;
                model.CurrentViewFilter.MediaTypeMask = new Braveren.RenroTia.Api.AssetTypeSet(AssetDbHelper.GetTypeId("Transition"));
                // Any selection change closes the window; the chosen item is not read here.
                model.BrowserSelectionChanged += OnBrowserSelectionChanged;
            }

            AppFramework.WPF.IView view = new HorizontalNavigatorView();
            view.Model = model;
            System.Windows.FrameworkElement uiE = view.UIElement;
            browserGrid.Children.Add(uiE);
		}

        private void OnBrowserSelectionChanged(object sender, Braveren.RenroTia.Api.BrowserSelectionChangedEventArgs e)
        {
            this.Close();
        }

        #region public double ShowLeft

        public double ShowLeft
        {
            get { return _showLeft; }
            set { _showLeft = value; }
        }

        #endregion

        #region public double ShowTop

        public double ShowTop
        {
            get { return _showTop; }
            set { _showTop = value; }
        }

        #endregion

        private double _showLeft;
        private double _showTop;

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Centering uses the rendered size, which is known only once the window has loaded;
            // example: ShowLeft 500 and ActualWidth 300 give Left 350.
            this.Left = this.ShowLeft - this.ActualWidth / 2;
            this.Top = this.ShowTop - this.ActualHeight / 2;
        }
    }
}
