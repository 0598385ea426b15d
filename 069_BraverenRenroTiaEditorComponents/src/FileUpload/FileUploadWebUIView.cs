/*
 * Shows the upload as a modal window owned by the main window: Initialize points an embedded
 * browser at the model's provider URL and blocks in ShowDialog. Each browser navigation is mapped
 * to a model state, and OnModelPropertyChanged reacts to every State change: confirmation starts
 * the upload, Uploading swaps in the progress control and starts polling, and final states stop
 * polling, end the job and close the window. Closing the window during an upload becomes a
 * cancellation, and a flag keeps the resulting handler from closing the window a second time.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Navigation;

using Braveren.LocalizationTools;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Export.Controls;

namespace Braveren.RenroTia.EditorComponents.Export.FileUpload
{
    // Hosts the a web dialog to manage the upload session and settings.  The 
    // dialog is specific to the transfer provider.
    //
    public class FileUploadWebUIView : View
    {
        ExportWindow       modalWindowContainer;
        FileUploadWebUIControl userControlWebUI;
        FileUploadProgressControl userControlProgress;
        /// <summary>
        /// Set when the window starts closing, so the error and cancel handlers skip calling Close
        /// again from inside the Closing event.
        /// </summary>
        bool InContainerClosing = false;

        public FileUploadWebUIView()
        {
            userControlWebUI = new FileUploadWebUIControl();
            userControlProgress = new FileUploadProgressControl();

            // Dialog container
            modalWindowContainer = new ExportWindow();

            // Set Skin style
            Style newStyle = Application.Current.Resources["Skin02_MainDialogWindowNoTransparency_Style"] as Style;
            // The skin style is optional; if the resource is missing, the window keeps its default
            // style.
            if (newStyle != null)
            {
                modalWindowContainer.Style = newStyle;
            }
            modalWindowContainer.Owner = Application.Current.MainWindow;
            modalWindowContainer.ResizeMode = ResizeMode.CanResizeWithGrip;
            modalWindowContainer.SizeToContent = SizeToContent.Manual;          
            // The window starts at 1024 by 600 and can be resized while the web page is shown; the
            // Uploading state later fits it to the progress control.
            modalWindowContainer.MinWidth = 1024;
            modalWindowContainer.MinHeight = 600;
            modalWindowContainer.Width = modalWindowContainer.MinWidth;
            modalWindowContainer.Height = modalWindowContainer.MinHeight;
            modalWindowContainer.ShowInTaskbar = false;
            modalWindowContainer.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            modalWindowContainer.Closing += OnContainerClosing;

        }

        public override string ViewName
        {
            get
            {
                return "Upload To Cloud Web UI";
            }
        }

        public override FrameworkElement UIElement
        {
            get
            {
                return userControlWebUI;                
            }
        }

        /// <summary>
        /// The model must already hold a job so that UploadProviderUrl is set. ShowDialog blocks
        /// until the window closes, so the browser events, state handling and polling all run while
        /// this call waits.
        /// </summary>
        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);

            // dialog model is to be populated with asset descriptors, upload parameters
            // before this view is opened
            //
            if (Model is IFileUploadModel)
            {
                // The handler is attached before navigating so that the first page load is seen.
                userControlWebUI.webBrowser.Navigated += BrowserNavigated;
                userControlWebUI.webBrowser.Navigate((Model as IFileUploadModel).UploadProviderUrl);

                string text = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.FileUpload.WebDialog.Caption");
                modalWindowContainer.Title = string.Format(text, (Model as IFileUploadModel).UploadProviderName);
                modalWindowContainer.MainPresenter.Content = userControlWebUI;
                modalWindowContainer.ShowDialog();
            }
        }



        public override void Shutdown()
        {
            if (Model is IFileUploadModel)
            {
                userControlWebUI.webBrowser.Navigated -= BrowserNavigated;
            }
            base.Shutdown(); //inform framework we are done with view
        }


        /// <summary>
        /// Models that are not upload models are ignored completely, including the base handling.
        /// </summary>
        public override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            IFileUploadModel fmodel = Model as IFileUploadModel;
            if (fmodel == null)
                return;

            base.OnModelPropertyChanged(sender, e);

            if (e.PropertyName == "State")
            {
                switch (fmodel.State)
                {
                    case FileUploadModelState.WebUICancelled:
                        if (modalWindowContainer != null)
                            modalWindowContainer.Close();
                        break;

                    // InitUpload sets either Uploading or UploadError through State, which
                    // re-enters this method with the new state.
                    case FileUploadModelState.WebUIConfirmed:
                        fmodel.InitUpload();
                        break;

                    // Close: Handled in Upload Progress page
                    case FileUploadModelState.Uploading:
                        fmodel.StartUploadStatePolling();

                        modalWindowContainer.ResizeMode = ResizeMode.NoResize;
                        modalWindowContainer.MinWidth = userControlProgress.MinWidth;
                        modalWindowContainer.MinHeight = userControlProgress.MinHeight;
                        modalWindowContainer.MainPresenter.Content = userControlProgress;
                        modalWindowContainer.SizeToContent = SizeToContent.WidthAndHeight;
                        // Centres the window over its owner: an owner at Left 100 and 1600 wide
                        // with a 400-wide window gives Left 100 + 600 = 700.
                        modalWindowContainer.Top = modalWindowContainer.Owner.Top + (modalWindowContainer.Owner.ActualHeight - modalWindowContainer.ActualHeight) / 2;
                        modalWindowContainer.Left = modalWindowContainer.Owner.Left + (modalWindowContainer.Owner.ActualWidth - modalWindowContainer.ActualWidth) / 2;
                        // Binding the progress control to the model lets it show UploadMessage and
                        // UploadProgress as the poll updates them.
                        userControlProgress.DataContext = fmodel;
                        break;

                    // Close is skipped when the window is already closing, since this state can
                    // come from OnContainerClosing.
                    case FileUploadModelState.UploadError:
                        fmodel.StopUploadStatePolling();
                        fmodel.EndUpload();

                        // In all cases: Close dialog
                        if (modalWindowContainer != null && !InContainerClosing)
                            modalWindowContainer.Close();
                        break;

                    case FileUploadModelState.UploadSuccess:
                        fmodel.StopUploadStatePolling();
                        fmodel.EndUpload();

                        // In all cases: Close dialog
                        if (modalWindowContainer != null)
                            modalWindowContainer.Close();                       
                        break;

                    case FileUploadModelState.UploadCancelled:
                        fmodel.StopUploadStatePolling();
                        fmodel.EndUpload();

                        // In all cases: Close dialog
                        if (modalWindowContainer != null && !InContainerClosing)
                            modalWindowContainer.Close();                      
                        break;          
                }
            }
        }


        // Implementation

        private void BrowserNavigated(object sender, NavigationEventArgs e)
        {
            if (!(Model is IFileUploadModel))
                return;

            // Form is loaded, show it
            userControlWebUI.webBrowser.Visibility = Visibility.Visible;

            if (e.Uri.AbsolutePath.Contains("Cancelled"))
                (Model as IFileUploadModel).State = FileUploadModelState.WebUICancelled;

            // Handle Launch
            else if (e.Uri.AbsolutePath.Contains("StartExport"))
                (Model as IFileUploadModel).State = FileUploadModelState.WebUIConfirmed;
            else
                (Model as IFileUploadModel).State = FileUploadModelState.InWebUI;
        }

        /// Mark the container as closing and cancel a running upload.
        //
        void OnContainerClosing(object sender, CancelEventArgs e)
        {
            InContainerClosing = true;

            IFileUploadModel fmodel = Model as IFileUploadModel;
            if (fmodel == null)
                return;

            if (fmodel.State == FileUploadModelState.Uploading)
                fmodel.State = FileUploadModelState.UploadCancelled;
        }
    }
}
