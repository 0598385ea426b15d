using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.LocalizationTools;
using Braveren.RenroTia.EditorComponents.Export.Tools;

namespace Braveren.RenroTia.EditorComponents.Export.ExportProgress
{
    /// <summary>
    /// This class implements the display of the progress of an exporter.
    /// </summary>
    public class ExportProgressPreviewView : View
    {
        #region Members
        /// <summary>
        /// Defines the view id for export progress view.
        /// </summary>
        public const string ViewId = "ExportProgressView";
        /// <summary>
        /// Holds the user control responsible for drawing the ui.
        /// </summary>
        private ExportProgressPreviewControl _userControl;
        /// <summary>
        /// Holds the error handler responsible for displaying the error.
        /// </summary>
        private IErrorHandler _errorHandler;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the ExportProgressPreviewView class.
        /// </summary>
        public ExportProgressPreviewView()
        {
            _userControl = new ExportProgressPreviewControl() ;
        }
        #endregion

	    #region Properties

        /// <summary>
        /// Gets the progress status.
        /// </summary>
        /// <value>The progress status.</value>
        public String ProgressStatus
        {
            get { return this.ExportProgressModel.ProgressStatus; }
        }

        /// <summary>
        /// Gets the progress value.
        /// </summary>
        /// <value>The progress value.</value>
        public Double ProgressValue
        {
            get { return this.ExportProgressModel.ProgressValue; }
        }

        /// <summary>
        /// Gets the export progress model.
        /// </summary>
        public IExportProgressModel ExportProgressModel
        {
            get { return Model as IExportProgressModel; }
        }
        /// <summary>
        /// Gets the unique name for the view.
        /// </summary>
        /// <value>The name of the view.</value>
        public override String ViewName
        {
            get { return ViewId; }
        }

	    /// <summary>
        /// Gets the user interface element associated with the view.
        /// </summary>
        /// <value>The user interface element.</value>
        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }
	    #endregion

        #region Functions
        #region Event Handling
        /// <summary>
        /// Called when the property changed [PropertyChanged] event occurred.
        /// </summary>
        /// <param name="sender">Owner sender of this event.</param>
        /// <param name="e">The property change event args.</param>
        void OnExportProgressModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only status and value changes are forwarded, since the control binds to this view's
            // own properties.
            if( e.PropertyName == "ProgressStatus")
            {
                base.OnPropertyChanged(e.PropertyName);
            }

            if (e.PropertyName == "ProgressValue")
            {
                base.OnPropertyChanged(e.PropertyName);
            }
        }

        /// <summary>
        /// Called when [display error].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Braveren.PinnacleServices.DisplayErrorEventArgs"/> instance containing the event data.</param>
        private void OnDisplayError(object sender, DisplayErrorEventArgs e)
        {
            // The result of the message box is written back into the event args, which the model's
            // synchronous Invoke hands back to the exporter.
            e.MBReturn = ExportUtils.DisplayError(Window.GetWindow(_userControl), "Export", e.Text, e.MBFlags);
        }

        /// <summary>
        /// Gets the provider logo.
        /// </summary>
        /// <param name="providerName">Name of the provider.</param>
        /// <returns></returns>
        private DrawingImage GetProviderLogo(string providerName)
        {
            DrawingImage logo = null;

            switch (providerName)
            {
                // Only this provider has a logo; any other name gives null.
                case "YouTube":
                    logo = _userControl.FindResource("Skin02_YouTube_DrawingImage") as DrawingImage;
                    break;
            }

            return logo;
        }

        /// <summary>
        /// Gets the provider sign in header.
        /// </summary>
        /// <param name="providerName">Name of the provider.</param>
        /// <returns></returns>
        private string GetProviderSignInHeader(string providerName)
        {
            string signInHeader=null;

            switch (providerName)
            {
                case "YouTube":
                    signInHeader = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportProgress.YouTubeSignInHeader");
                    break;

                default:
                    signInHeader = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportProgress.SignInHeader");
                    break;
            }

            return signInHeader;
        }

        /// <summary>
        /// Gets the provider welcome login header.
        /// </summary>
        /// <param name="providerName">Name of the provider.</param>
        /// <returns></returns>
        private string GetProviderWelcomeLoginHeader(string providerName)
        {
            string loginHeader=null;

            switch (providerName)
            {
                case "YouTube":
                    loginHeader = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportProgress.YouTubeWelcomeLoginHeader");
                    break;

                default:
                    loginHeader = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportProgress.WelcomeLoginHeader");
                    break;
            }

            return loginHeader;
        }

        /// <summary>
        /// Called when the export progress model [QueryLogin] event stimmulated.
        /// </summary>
        /// <param name="sender">Owner sender of this event.</param>
        /// <param name="e">The query login event args.</param>
        void OnExportProgressModelQueryLogin(object sender, QueryLoginEventArgs e)
        {
	    }
        #endregion

        #region IView implementation
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="info">The model, view creation info and URI handler.</param>
        /// <seealso cref="View.Initialize(Braveren.AppFramework.WPF.MVCInfo)"/>
        public override void Initialize(MVCInfo info)
        {
            // Initialize the ui elements for the service settings model
            _errorHandler = PublicInterface.Get<IErrorHandler>();
            // Initialization fails at once when no error handler is registered.
            if (_errorHandler == null)
                throw new InvalidOperationException("IErrorHandler implementation is not found");

            ExportProgressModel.PropertyChanged +=
                OnExportProgressModelPropertyChanged;

            ExportProgressModel.DisplayError +=
                OnDisplayError;

            ExportProgressModel.QueryLogin += 
                OnExportProgressModelQueryLogin;

            // The control binds to the view's own properties, which pass through to the model.
            _userControl.DataContext = this;

            // Call the base class to do the rest of the initialize.
            base.Initialize(info);
        }

        /// <summary>
        /// Called to Shutdown this instance.
        /// </summary>
        /// <seealso cref="View.Shutdown()"/>
        public override void Shutdown()
        {
            ExportProgressModel.PropertyChanged -=
                OnExportProgressModelPropertyChanged;

            ExportProgressModel.DisplayError -=
                OnDisplayError;

            ExportProgressModel.QueryLogin -=
                OnExportProgressModelQueryLogin;

            // Call the base class to do the rest of the shutdown.
            base.Shutdown();
        }

        /// <summary>
        /// Creates the child views which this view may want to create.
        /// </summary>
        /// <seealso cref="View.CreateChildViews()"/>
        public override void CreateChildViews()
        {
            // Call the base class to do the rest of the create child views
            base.CreateChildViews();
        }
        #endregion
        #endregion

    }
}
