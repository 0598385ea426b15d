using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Threading;
using System.Threading;
using System.IO;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.LocalizationTools;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.Export.Tools;
using Braveren.AppFramework.WPF.Shell;

namespace Braveren.RenroTia.EditorComponents.Export.ExportProgress
{
    /// <summary>
    /// This class implements the export progress model.
    /// </summary>
    public partial class ExportProgressModel : Model, IExportProgressModel
    {
        #region Events
        /// <summary>
        /// Occurs when the export progress model [QueryLogin] event stimmulated.
        /// </summary>
        public event EventHandler<QueryLoginEventArgs> QueryLogin;
        /// <summary>
        /// Occurs when the export progress model [DisplayError] event stimmulated.
        /// </summary>
        public event EventHandler<DisplayErrorEventArgs> DisplayError;
        /// <summary>
        /// Occurs when the export progress model [TransformationFinished] event stimmulated.
        /// </summary>
        public event EventHandler<TransformationFinishedEventArgs> TransformationFinished;
        /// <summary>
        /// Occurs when the export progress model [QueryBitmapBuffer] event stimmulated.
        /// </summary>
        public event EventHandler<QueryBitmapBufferEventArgs> QueryBitmapBuffer;
        #endregion

        #region Members
        /// <summary>
        /// Holds the parent export model.
        /// </summary>
        private IExportModel _exportModel;
        /// <summary>
        /// Holds the transformer service.
        /// </summary>
        private ITransformerService _transformerService;
        /// <summary>
        /// Holds the dispatcher associated with the model.
        /// </summary>
        private Dispatcher _dispatcher;
        /// <summary>
        /// Holds the bitmap data.
        /// </summary>
        private BitmapData _bitmapData = null;
        /// <summary>
        /// Holds the progress indicator.
        /// </summary>
        private double _progressValue = 0;
        /// <summary>
        /// Holds the current export or error status.
        /// </summary>
        private string _progressStatus = String.Empty;
        /// <summary>
        /// Holds the link to the uploaded file
        /// </summary>
        private string _linkToUploadedFile = String.Empty;

        /// <summary>
        /// Settings path in xml file
        /// </summary>
        private string _settingsTagPath = "WebExport";

        /// <summary>
        /// Setting for username
        /// </summary>
        private string _settingsUserName = "UserName";

        /// <summary>
        /// Setting for password
        /// </summary>
        private string _settingsPassword = "Password";

        /// <summary>
        /// Setting for showing remember me checkbox
        /// </summary>
        private string _settingsShowRememberMe = "ShowRememberMe";

        /// <summary>
        /// Setting for showing keep me signed in checkbox
        /// </summary>
        private string _settingsShowKeepMeSignedIn = "ShowKeepMeSignedIn";
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the ExportProgressModel class.
        /// </summary>
        public ExportProgressModel()
        {
            // Get the transformer service
            ITransformerService transformerService = PublicInterface.Get<ITransformerService>();
            // The model cannot work without the transformer service, so construction fails early
            // when it is missing.
            if (transformerService == null)
                throw new InvalidOperationException("Can not find transformer service");

            // Attach Transformer service to model
            _transformerService = transformerService;
            // Get dispatcher associated with model
            _dispatcher = Dispatcher.CurrentDispatcher;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets description of the model.
        /// </summary>
        public string Description
        {
            get { return "Export progress model";}
        }

        #endregion

        #region Functions

        #region Private Functions
        /// <summary>
        /// Replaces the file. The destination file will be overwritten.
        /// </summary>
        /// <param name="sourcePath">Nonempty fully qualified source path name</param>
        /// <param name="destinationPath">Nonempty fully qualified destination path name</param>
        private bool ReplaceFile(string sourcePath, string destinationPath)
        {
            // Check if the temporary file path exists
            if (!File.Exists(sourcePath))
            {
                // A missing temporary file leaves the destination untouched.
                return true;
            }

            // The destination is removed first because File.Move fails when the target already
            // exists.
            if (File.Exists(destinationPath))
            {
                // First try to delete the old file while still preserving undo ability
                if (!ShellAPI.DeleteFileOperation(destinationPath))
                {
                    // Try to delete the old file directly
                    File.Delete(destinationPath);
                }
            }

            // A failed move returns false; the temporary file stays behind and the target is
            // missing.
            try
            {
                File.Move(sourcePath, destinationPath);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Called when [transformer service transformation finished].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Braveren.PinnacleServices.TransformationFinishedEventArgs"/> instance containing the event data.</param>
        private void OnTransformerServiceTransformationFinished(object sender, TransformationFinishedEventArgs e)
        {
            // Progress state is reset before anything else, so the views show an idle state
            // whatever the result.
            this.ProgressStatus = String.Empty;
            this.ProgressValue = 0;
            this.BitmapData = null;

            Guid targeType = _exportModel.ExportTypeSelectorModel.TargetType;

            // For web exports the local target file is deleted whether the export succeeded or
            // not.
            if (targeType == ExporterDefines.WebTargetGuid)
            {
                string targetFile = _exportModel.ControlPanelModel.TargetFilePath;

                if (File.Exists(targetFile))
                {
                    try
                    {
                        File.Delete(targetFile);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            if (e.IsSucceed)
            {
                string targetFile = _exportModel.ControlPanelModel.TargetFilePath;

                // DVD and web exports do not produce a file at the target path, so only other
                // targets get the temporary file moved into place. An export whose file cannot be
                // moved there is reported as failed.
                if (targeType != ExporterDefines.DvdTargetGuid &&
                    targeType != ExporterDefines.WebTargetGuid &&
                    !ReplaceFile( _exportModel.ControlPanelModel.TempFilePath, targetFile ))
                    e = new TransformationFinishedEventArgs(false, e.TransformerID, e.NewDocumentID);

            }
            else
            {
                // On failure the partial temporary output is removed; delete errors are ignored.
                string tempFile = _exportModel.ControlPanelModel.TempFilePath;

                if (File.Exists(tempFile))
                {
                    try
                    {
                        File.Delete(tempFile);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Subscribers are raised asynchronously on the model's dispatcher, after the file
            // handling above has finished.
            _dispatcher.BeginInvoke(

                new ThreadStart( 
                () =>
                {
                    if (TransformationFinished != null)
                        TransformationFinished(this, e); 
                }
               ));
        }

        /// <summary>
        /// Called when [transformer service update].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Braveren.PinnacleServices.UpdateEventArgs"/> instance containing the event data.</param>
        private void OnTransformerServiceUpdate(object sender, UpdateEventArgs e)
        {
            // Set the progress value
            if (e.Permille != uint.MaxValue)
                this.ProgressValue = e.Permille / 10;
            
            //	An exporter might use UpdateEventArgs.DoNextExport to pass over important
            //	information e.g. auto naming has been used. Then the parameter e.Text is 
            //	two-staged containing the successfully used filename as well, e.g. with add-in
            //	"_00001" auto naming has been used and Text potentially looks like this: 
            //	"Starting auto naming for clip:<crlf>C:\TV_Scene\RZFFMPEG_Mix3W_A_TagPic03_HD_BS2590.wmv_00001.wmv"
            //	This parameter then is used for controlling the label Encoding. We shouldn't
            //	localize it here, localization has be handled by the exporter itself.
            if (_exportModel.ControlPanelModel.EnableAutonaming && 
                _transformerService.TargetType == Braveren.TaltaNia.ExporterDefines.FileTargetGuid)
            {
                this.ProgressStatus = String.Format(
                     LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportProgress.TextBlock.Status/Autonaming"),
                     Path.GetFileName(_exportModel.ControlPanelModel.TargetFilePath),
                     e.Text
                 );
            }
            else if(e.Stage == UpdateEventArgs.UpdateEventArgsStage.LinkToUploadVideo)
            {
                // The upload link stage only stores the link and leaves the status text as it was.
                _linkToUploadedFile = e.Text;
            }
            else
            {
                // Set the progress status
                this.ProgressStatus = String.Format(
                    LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportProgress.TextBlock.Status"),
                    e.Text);
            }

            // Check if bitmap information is set
            if (e.BitmapData != null)
            {
                // Send the data to the preview
                this.BitmapData = e.BitmapData;
            }
        }

        /// <summary>
        /// Copies the current format, export type and preset names into exportAccess and then
        /// reports the failure; a name that is missing stays as it was before.
        /// </summary>
        private void WriteXMLForExportInfo()
        {
            string name = string.Empty;

            if (_transformerService.CurrentTransformerEditorDescription != null)
            {
                name = _transformerService.CurrentTransformerEditorDescription.name;
            }
            JalreVia.exportAccess.Format = name;

            IOperatorTypeDescription desc = _transformerService.CurrentTransformerTypeDescription;

            if (desc != null && desc.name != null)
            {
                JalreVia.exportAccess.ExportType = _transformerService.CurrentTransformerTypeDescription.name;
            }

            IExportCollection exportCollection = _exportModel.ExportCollection;
            if (exportCollection != null)
            {
                IOperatorPreset preset = exportCollection.Preset;

                if (preset != null && preset.PresetName != null)
                {
                    JalreVia.exportAccess.ExportPreset = preset.PresetName;
                }
            }

            JalreVia.exportAccess.ReportExportFailure();

        }

        /// <summary>
        /// Called when [transformer service display error].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Braveren.PinnacleServices.DisplayErrorEventArgs"/> instance containing the event data.</param>
        private void OnTransformerServiceDisplayError(object sender, DisplayErrorEventArgs e)
        {
            // The failure is reported before the error is shown, and Invoke waits so the handler
            // can set e.MBReturn before the exporter continues.
            WriteXMLForExportInfo();

            _dispatcher.Invoke(new Action(
                () =>
                {
                    if (DisplayError != null)
                        DisplayError(this, e);
                }
            ));
        }

        /// <summary>
        /// Called when [transformer service query login].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Braveren.PinnacleServices.QueryLoginEventArgs"/> instance containing the event data.</param>
        private void OnTransformerServiceQueryLogin(object sender, QueryLoginEventArgs e)
        {
            // Raised without a null check, so this throws when nothing has subscribed to
            // QueryLogin.
            QueryLogin(this, e); 
        }


        /// <summary>
        /// Called when [transformer service query bitmap buffer].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Braveren.PinnacleServices.QueryBitmapBufferEventArgs"/> instance containing the event data.</param>
        void OnTransformerServiceQueryBitmapBuffer(object sender, QueryBitmapBufferEventArgs e)
        {
            // Check if bitmap information is set
            if ( e.BitmapData != null )
            {
                // Send the data to the preview
                if (QueryBitmapBuffer != null)
                {
                    QueryBitmapBuffer(this, e);
                }
            }
        }

        #endregion

        #region IModel implementation
        /// <summary>
        /// Initialize the instance.
        /// </summary>
        /// <param name="info">The ModelFactory Information.</param>
        /// <remarks>Will be called before the View is created.</remarks>
        public override void Initialize(MVCInfo info)
        {
            // The parent export model supplies target type and file paths to the finished handler,
            // so initialization fails without it.
            _exportModel = FindParentModel(typeof(IExportModel)) as IExportModel;
            if (_exportModel == null)
                throw new InvalidOperationException("Can not get export model");

            // Register events handler
            _transformerService.TransformationFinished += new EventHandler<TransformationFinishedEventArgs>(OnTransformerServiceTransformationFinished);
            _transformerService.Update += new EventHandler<UpdateEventArgs>(OnTransformerServiceUpdate);
            _transformerService.DisplayError += new EventHandler<DisplayErrorEventArgs>(OnTransformerServiceDisplayError);
            _transformerService.QueryLogin += new EventHandler<QueryLoginEventArgs>(OnTransformerServiceQueryLogin);
            _transformerService.QueryBitmapBuffer += new EventHandler<QueryBitmapBufferEventArgs>(OnTransformerServiceQueryBitmapBuffer);

            // Call the base class to do the rest of the initialize.
            base.Initialize(info);
        }

        /// <summary>
        /// Shutdowns this instance.
        /// </summary>
        /// <returns>true if shutdown is okay; otherwise false.</returns>
        public override bool Shutdown()
        {
            // Unregister events handler
            _transformerService.TransformationFinished -= new EventHandler<TransformationFinishedEventArgs>(OnTransformerServiceTransformationFinished);
            // Removing a new delegate instance works because delegates compare by target and
            // method.
            _transformerService.Update -= new EventHandler<UpdateEventArgs>(OnTransformerServiceUpdate);
            _transformerService.DisplayError -= new EventHandler<DisplayErrorEventArgs>(OnTransformerServiceDisplayError);
            _transformerService.QueryLogin -= new EventHandler<QueryLoginEventArgs>(OnTransformerServiceQueryLogin);
            _transformerService.QueryBitmapBuffer -= new EventHandler<QueryBitmapBufferEventArgs>(OnTransformerServiceQueryBitmapBuffer);

            // Call the base class to do the rest of the shutdown and return it's response.
            return base.Shutdown();
        }
        #endregion

        #endregion
    }
}
