/*
 * Runs the export screen. It assembles the nested settings, preview, progress and trigger views
 * into one control and exposes commands for exporting, queueing, creating disc images, burning and
 * cloud publishing. Each command handler validates input and then calls Start, Stop or Cancel on
 * the export state manager. State changes come back through PropertyChanged, are marshalled onto
 * the UI dispatcher, and refresh button labels, enabled states and nested view enablement. Queue
 * runs are tracked by a counter of ready, checked tasks that counts down as tasks finish. For
 * uploads, the thread raising QueryLogin blocks on an AutoResetEvent until the user publishes or
 * cancels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Export.ExportDVD;
using Braveren.RenroTia.EditorComponents.Export.ExportProgress;
using Braveren.RenroTia.EditorComponents.Export.Settings;
using Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat;
using Braveren.RenroTia.EditorComponents.Export.Settings.PresetFormat;
using Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive;
using Braveren.RenroTia.EditorComponents.Export.Settings.TriggerAction;
using Braveren.RenroTia.EditorComponents.Export.Tools;
using Braveren.RenroTia.EditorComponents.Export.VideoPreview;
using Braveren.RenroTia.EditorComponents.Export.Controls;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.Export
{
    public class ExportView : View, IViewEnableState
    {
        /// <summary>
        /// Records which button started the current run, so UpdateTaskButtonsState can keep that
        /// button enabled as a cancel control. It returns to Unknown once the state manager reports
        /// Stopped.
        /// </summary>
        private enum ExportProcessType
        {
            Unknown,
            FileExport,
            CreateImage,
            BurnDisc
        }

        /// <summary>
        /// Binding source for the ExportFinishMessage dialog. ExportComplete fills one instance and
        /// assigns it as the dialog's DataContext. Every setter raises PropertyChanged even when
        /// the value does not change.
        /// </summary>
        private class ExportFinishContext : INotifyPropertyChanged
        {
            private Visibility _showExplorerBtn;

            public Visibility ShowExplorerBtn
            {
                get
                {
                    return this._showExplorerBtn;
                }
                set
                {
                    this._showExplorerBtn = value;
                    this.OnPropertyChanged("ShowExplorerBtn");
                }
            }

            private Visibility _showMediaPlayerBtn;

            public Visibility ShowMediaPlayerBtn
            {
                get
                {
                    return this._showMediaPlayerBtn;
                }
                set
                {
                    this._showMediaPlayerBtn = value;
                    this.OnPropertyChanged("ShowMediaPlayerBtn");
                }
            }

            private Visibility _showQuickTimeBtn;

            public Visibility ShowQuickTimeBtn
            {
                get
                {
                    return this._showQuickTimeBtn;
                }
                set
                {
                    this._showQuickTimeBtn = value;
                    this.OnPropertyChanged("ShowQuickTimeBtn");
                }
            }
            private Visibility _showWebBrowserBtn;

            public Visibility ShowWebBrowserBtn
            {
                get { return _showWebBrowserBtn; }
                set
                {
                    _showWebBrowserBtn = value;
                    OnPropertyChanged("ShowWebBrowserBtn");
                }
            }

            private string _openTextBlockText;

            public string OpenTextBlockText
            {
                get
                {
                    return this._openTextBlockText;
                }
                set
                {
                    this._openTextBlockText = value;
                    this.OnPropertyChanged("OpenTextBlockText");
                }
            }

            private string _finishedMessage;

            public string FinishedMessage
            {
                get
                {
                    return this._finishedMessage;
                }
                set
                {
                    this._finishedMessage = value;
                    this.OnPropertyChanged("FinishedMessage");
                }
            }

            private Visibility _openTextBlockVisibility;

            public Visibility OpenTextBlockVisibility
            {
                get
                {
                    return this._openTextBlockVisibility;
                }
                set
                {
                    this._openTextBlockVisibility = value;
                    this.OnPropertyChanged("OpenTextBlockVisibility");
                }
            }

            private Visibility _finishedTextBlockVisibility;

            public Visibility FinishedTextBlockVisibility
            {
                get
                {
                    return this._finishedTextBlockVisibility;
                }
                set
                {
                    this._finishedTextBlockVisibility = value;
                    this.OnPropertyChanged("FinishedTextBlockVisibility");
                }
            }

            #region PropertyChangeNotify

            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Copies nothing and checks the handler for null first, so raising with no subscribers
            /// does nothing. Each property passes its own name as a literal string.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion //PropertyChangeNotify
        }

        #region control members

        /// <summary>
        /// Snapshot of the selected preset, taken when leaving the first tab or when queueing a
        /// task, and exposed through PreviewPreset.
        /// </summary>
        private IOperatorPreset _previewPreset;

        /// <summary>
        /// Operator id of the transformer selected at the same moments as _previewPreset. It is
        /// OperatorId.Empty when no transformer was selected.
        /// </summary>
        private OperatorId _previewTransformerId;

        private ExportControl _userControl;
        private IExportStateManager _exportStateManager;
        private ExportTypeSelector.IExportTypeSelectorModel _exportTypeSelectorModel;
        private Settings.TargetDrive.ITargetDriveModel _exportTargetDriveModel;
        private IErrorHandler _errorHandler;
        private Settings.ExportFormat.ExportFormatView _exportFormatView;

        private string _exportHeaderCaption;
        private string _detailsHeaderCaption;

        /// <summary>
        /// True only while a run is active and the target is not the web target, so it gates the
        /// cancel confirmation dialogs. StopWebApp also writes it directly.
        /// </summary>
        private bool _isExporting;

        private IView _videoPlayerPreviewView;

        private IView _exportingPreviewView;

        private IView _exportProgressView;

        private IView _triggerActionView;
        /// <summary>
        /// Hand-off between the UI and the thread that raises QueryLogin. That thread resets and
        /// then waits on the event, and StopWebApp sets it. As an AutoResetEvent it re-arms itself
        /// after releasing one waiter.
        /// </summary>
        private AutoResetEvent _webAppInteractionFinished;
        /// <summary>
        /// Copied into QueryLoginEventArgs.UserCancelled after the wait, so the upload pipeline
        /// learns whether the user backed out.
        /// </summary>
        private bool _userCanceled;
        private bool _showWebBrowser;
        private bool _showLoadingPage;
        private bool _showDetailsPage;
        /// <summary>
        /// Preset id passed to ExportFormatModel.SetPreset when the user chooses automatic settings
        /// adjustment in the not-enough-space dialog.
        /// </summary>
        private const int AUTO_VIDEO_PRESE_ID = 501;
        /// <summary>
        /// Threshold compared with the preview transport Duration in StartValidation. Non-image
        /// exports shorter than this are rejected, and the value is also printed into the warning
        /// text.
        /// </summary>
        private const int MinimalExportDuration = 1;
		/// <summary>
		/// Interpolation id through which the default title is pushed to the operator before a web
		/// export starts.
		/// </summary>
		private const int TitleNameID = 500;

        private IPixieHelper _isFeatureEnabled;
        private IExportTaskManager _exportManager;
        private ICommand _exportTaskCommand;
        private ICommand _addToQueueCommand;
        private ICommand _createImageCommand;
        private ICommand _burnDiscCommand;
        private ICommand _burnImageCommand;
        private ICommand _burnDiscDataCommand;
        private ICommand _startPublishingCommand;
        private ICommand _purchaseBDCommand;
        /// <summary>
        /// Preview position saved by OnModelPropertyChanging and restored by
        /// ResetVideoPlayPosition. It starts at zero, so restoring before any save rewinds to the
        /// start.
        /// </summary>
        private MTime _lastPreviewPosition = new MTime(0d);

        public OperatorId PreviewTransformId
        {
            get
            {
                return this._previewTransformerId;
            }
            set
            {
                this._previewTransformerId = value;
            }
        }

        public IOperatorPreset PreviewPreset
        {
            get
            {
                return this._previewPreset;
            }
        }
        #endregion

        /// <summary>
        /// Only builds the control and wraps each handler in a ModelCommand. All collaborators stay
        /// null until Initialize runs, so no command may execute before that.
        /// </summary>
        public ExportView()
        {
            this._userControl = new ExportControl();
            this._exportTaskCommand = new ModelCommand(ExecuteExportCommand, null);
            this._addToQueueCommand = new ModelCommand(ExecuteAddToQueueCommand, null);
            this._createImageCommand = new ModelCommand(ExecuteCreateImageCommand, null);
            this._burnDiscCommand = new ModelCommand(ExecuteBurnDiscCommand, null);
            this._burnImageCommand = new ModelCommand(ExecuteBurnImageCommand, null);
            this._burnDiscDataCommand = new ModelCommand(ExecuteBurnDiscDataCommand, null);
            this._startPublishingCommand = new ModelCommand(ExecuteStartPublishingCommand, null);
            this._purchaseBDCommand = new ModelCommand(ExecutePurchaseBDCommand, null);
        }

        public IExportModel ExportModel
        {
            get
            {
                return this.Model as IExportModel;
            }
        }

        /// <summary>
        /// Moves the PropertyChanging subscription from the old model to the new one. Detaching
        /// before base.Model changes keeps a replaced model from calling back, and re-attaching
        /// keeps one handler per model. Models that are not ExportModel get no subscription.
        /// </summary>
        public override IModel Model
        {
            get
            {
                return base.Model;
            }
            set
            {
                if (this.Model is ExportModel)
                    (this.Model as ExportModel).PropertyChanging -=
                        new PropertyChangingEventHandler(OnModelPropertyChanging);
                base.Model = value;
                if (this.Model is ExportModel)
                    (this.Model as ExportModel).PropertyChanging +=
                        new PropertyChangingEventHandler(OnModelPropertyChanging);
            }
        }

        #region "IView Members"

        public override string ViewName
        {
            get
            {
                return "ExportView";
            }
        }

        public override System.Windows.FrameworkElement UIElement
        {
            get
            {
                return this._userControl;
            }
        }

        /// <summary>
        /// Always empty; this view supplies no header tooltip.
        /// </summary>
        public string HeaderToolTip
        {
            get
            {
                return "";
            }
        }

        #endregion

        #region properties

        public string ExportHeaderCaption
        {
            get
            {
                return this._exportHeaderCaption;
            }
        }

        public string DetailsHeaderCaption
        {
            get
            {
                return this._detailsHeaderCaption;
            }
        }

        public IView ExportingPreviewView
        {
            get
            {
                return this._exportingPreviewView;
            }
        }

        public IView VideoPlayerPreviewView
        {
            get
            {
                return this._videoPlayerPreviewView;
            }
        }

        public bool IsExporting
        {
            get
            {
                return this._isExporting;
            }
        }

        public IView ExportProgressView
        {
            get
            {
                return this._exportProgressView;
            }
        }

        public bool ShowWebBrowser
        {
            get { return _showWebBrowser; }
        }

        public bool ShowDetailsPage
        {
            get { return _showDetailsPage; }
        }
        public bool ShowLoadingPage
        {
            get { return _showLoadingPage; }
        }
        #endregion

        #region "Button Commands"

        /// <summary>
        /// Fetched lazily from PublicInterface on first access and cached. If the lookup returns
        /// null, it is tried again on the next access.
        /// </summary>
        public IPixieHelper IsFeatureEnabled
        {
            get
            {
                return _isFeatureEnabled ?? (_isFeatureEnabled = PublicInterface.Get<IPixieHelper>());
            }
        }


        public ICommand BurnDiscCommand
        {
            get
            {
                return this._burnDiscCommand;
            }
        }

        public ICommand CreateImageCommand
        {
            get
            {
                return this._createImageCommand;
            }
        }


        public ICommand ExportTaskCommand
        {
            get
            {
                return this._exportTaskCommand;
            }
        }

        public ICommand AddToQueueCommand
        {
            get
            {
                return this._addToQueueCommand;
            }
        }

        public ICommand BurnImageCommand
        {
            get
            {
                return this._burnImageCommand;
            }
        }

        public ICommand BurnDiscDataCommand
        {
            get
            {
                return this._burnDiscDataCommand;
            }
        }

        public ICommand StartPublishingCommand
        {
            get
            {
                return this._startPublishingCommand;
            }
        }

        public ICommand PurchaseBDCommand
        {
            get
            {
                return this._purchaseBDCommand;
            }
        }

        /// <summary>
        /// Looks up the "taskButton" resource from the control each time. This button is distinct
        /// by reference from _userControl.TaskButton in the code's handling, so both are updated
        /// wherever the task button changes.
        /// </summary>
        public StateButton TaskButton
        {
            get
            {
                return (this._userControl == null) ? null : this._userControl.FindResource("taskButton") as StateButton;
            }
        }

        /// <summary>
        /// True only when the Burn feature is on and the selected target is neither of the two DVD
        /// target GUIDs. OnExportTypeSelectorModelPropertyChanged raises the change notification
        /// whenever TargetType changes.
        /// </summary>
        public bool ExportTabControlVis
        {
            get
            {
                return this.IsFeatureEnabled[PixieFeatureenum.Burn.ToString()] && _exportTypeSelectorModel.TargetType != ExporterDefines.DvdTargetGuid && _exportTypeSelectorModel.TargetType != ExporterDefines.MyDvdTargetGuid;
            }
        }
        #endregion

        private ExportProcessType _exportProcessType = ExportProcessType.Unknown;


        #region Button Command Handle

        /// <summary>
        /// With no device writers (null or empty list), it reports a modal error and never starts.
        /// Otherwise, while stopped, it sets operator parameter 303 to 1 before delegating. When a
        /// run is already active, the interpolation is skipped and ExecuteExportCommand handles the
        /// click as a cancel.
        /// </summary>
        private void ExecuteBurnDiscCommand(object parameter)
        {
            if (this.ExportModel.ExportDVDModel.ExportDeviceWriters == null ||
                this.ExportModel.ExportDVDModel.ExportDeviceWriters.Count == 0)
            {
                this._errorHandler.ReportModalError(Window.GetWindow(this._userControl), "Export", LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/NoDeviceConnected"), LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Warning"));
            }
            else
            {
                if (this._exportStateManager.State == ExportState.Stopped)
                {
                    bool handled = false;
                    this.ExportModel.ExecuteInterpolationCommand(new OperatorInterpolationAction[]
				    {
					    ExportUtils.GetInterpolationAction<int>(303, 1)
				    }, false, ref handled);
                }

                ExecuteExportCommand(ExportProcessType.BurnDisc);
            }
        }

        /// <summary>
        /// Mirror of the burn command without the writer check: parameter 303 is set to 0 while
        /// stopped, then ExecuteExportCommand runs with CreateImage.
        /// </summary>
        private void ExecuteCreateImageCommand(object parameter)
        {
            if (this._exportStateManager.State == ExportState.Stopped)
            {
                bool handled = false;
                this.ExportModel.ExecuteInterpolationCommand(new OperatorInterpolationAction[]
			    {
				    ExportUtils.GetInterpolationAction<int>(303, 0)
			    }, false, ref handled);
            }
            ExecuteExportCommand(ExportProcessType.CreateImage);
        }


        /// <summary>
        /// Checks the target file name against the platform's invalid file-name characters. For
        /// example, on Windows "clip:1" contains ':' so IndexOfAny returns 2 and the name is
        /// rejected, while "clip1" returns -1 and passes.
        /// </summary>
        private bool IsFileNameValid()
        {
            char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
            return this._exportTargetDriveModel.FileName.IndexOfAny(invalidFileNameChars) == -1;
        }

        /// <summary>
        /// Serializes the current transformer setup and queues it as an IExportTask with the file
        /// name, format, preset, destination and extension. If the transformer service is missing
        /// or Save returns null or empty, nothing is queued and the tab does not switch.
        /// </summary>
        private void AddToQueue()
        {
            ITransformerService transformerService = PublicInterface.Get<ITransformerService>();
            if (transformerService == null)
            {
                return;
            }
            string data = transformerService.Save();
            if (!string.IsNullOrEmpty(data))
            {

                IExportTaskManager exportTaskManager = PublicInterface.Get<IExportTaskManager>();
                IExportTask exportTask = ClassTypeImplementingInterface.CreateInstance<IExportTask>();
                exportTask.Data = data;
                exportTask.FileName = this._exportTargetDriveModel.FileName;
                // A missing transformer or preset becomes string.Empty rather than null on the
                // queued task.
                exportTask.Format = ((this._exportFormatView.SelectedTransformer != null) ? this._exportFormatView.SelectedTransformer.Name : string.Empty);
                exportTask.Preset = ((this._exportFormatView.SelectedPreset != null) ? this._exportFormatView.SelectedPreset.Name : string.Empty);
                exportTask.Destination = this._exportTargetDriveModel.CurrentDirectory;
                exportTask.Extension = this._exportFormatView.GetExtension();
                if (this.Model is ExportModel)
                {
                    // CheckSelectedProjectBins runs before the two flags are read, so the checks
                    // see the current bin selection. The tag is set only when both
                    // EnableAddObjectIntoDatabase and EnabledStateAddObjectIntoDatabase are true.
                    if (((ExportModel)(this.Model)).TriggerActionModel is Settings.TriggerAction.TriggerActionModel)
                    {
                        (((ExportModel)(this.Model)).TriggerActionModel as Settings.TriggerAction.TriggerActionModel).CheckSelectedProjectBins();
                        if ((((ExportModel)(this.Model)).TriggerActionModel as Settings.TriggerAction.TriggerActionModel).EnableAddObjectIntoDatabase && (((ExportModel)(this.Model)).TriggerActionModel as Settings.TriggerAction.TriggerActionModel).EnabledStateAddObjectIntoDatabase)
                        {
                            exportTask.ExportProjectBin = JalreVia.ExportProjectBinsTag;
                        }
                        else
                        {
                            exportTask.ExportProjectBin = null;
                        }
                    }
                }
                exportTaskManager.AddTask(exportTask);

                // Takes the same preview snapshot OnModelPropertyChanging takes, because the code
                // then switches tabs programmatically.
                this._previewTransformerId = ((this._exportFormatView.SelectedTransformer != null) ? this._exportFormatView.SelectedTransformer.OperatorId : OperatorId.Empty);
                this._previewPreset = ((this._exportFormatView.SelectedPreset != null) ? this._exportFormatView.SelectedPreset.OperatorPreset : null);
                // Switches to the queue tab (index 1) and selects the new task by its position in
                // the manager's list.
                _userControl.tabControl.SelectedIndex = 1;
                ((ExportModel)Model).SelectQueueIndex = exportTaskManager.TaskList.IndexOf(exportTask);
            }
        }

        /// <summary>
        /// Serves as both start and cancel. An empty or invalid file name only shows a warning.
        /// Otherwise, after validation, a Stopped state starts a run, Running asks for confirmation
        /// and stops, and Cancelling calls Cancel. The parameter is an ExportProcessType when
        /// called from the disc commands; anything else, including a button's parameter, is treated
        /// as FileExport.
        /// </summary>
        private void ExecuteExportCommand(object parameter)
        {
            if (string.IsNullOrEmpty(this._exportTargetDriveModel.FileName))
            {
                string content = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.Export/FileNameEmpty");
                string caption = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Warning");
                BraverenMessageBox.Show(Application.Current.MainWindow, content, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (!this.IsFileNameValid())
            {
                string content = string.Format(StringTranslator.GetString("Braveren.RenroTia.EditorComponents.Export/FileNameInvalid"), this._exportTargetDriveModel.FileName);
                string caption = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Warning");
                BraverenMessageBox.Show(Application.Current.MainWindow, content, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                // Mark in and out are pushed into the model before the pending document update is
                // awaited, so the export uses the current range.
                ExportModel.VideoPreviewModel.ForceSetMarkInOut();

                // Waits at most five seconds for an unfinished document update. After that,
                // validation proceeds whether or not the update completed.
                if (this.ExportModel.DocumentUpdateOperation != null && this.ExportModel.DocumentUpdateOperation.Status != System.Windows.Threading.DispatcherOperationStatus.Completed)
                    this.ExportModel.DocumentUpdateOperation.Wait(TimeSpan.FromSeconds(5));
                if (this.StartValidation())
                {
                    if (this._exportStateManager.State == ExportState.Stopped)
                    {
                        if (this.ExportModel.VideoPreviewModel != null)
                        {
                            // The preview player is unloaded before Start;
                            // OnExportStateManagerPropertyChanged reloads it once the state
                            // returns to Stopped.
                            this.ExportModel.VideoPreviewModel.UnloadPlayer();
                        }

                        if (this.ExportModel.ExportTypeSelectorModel.TargetType == ExporterDefines.WebTargetGuid)
                        {
                            // Web uploads get a default title: the project default name, replaced
                            // by the source name without its extension when one exists. For
                            // example, SourceName "holiday.mp4" gives "holiday".
                            string defaultTitle = this.ExportModel.DefaultProjectName;
                            if (!string.IsNullOrEmpty(this.ExportModel.SourceName))
                                defaultTitle = RemoveExtension(this.ExportModel.SourceName);
                            bool handled = false;
                            this.ExportModel.ExecuteInterpolationCommand(new OperatorInterpolationAction[]
				            {
					            ExportUtils.GetInterpolationAction<string>(TitleNameID, defaultTitle)
				            }, false, ref handled);
                        }
                        this._exportProcessType = ((parameter is ExportProcessType) ? ((ExportProcessType)parameter) : ExportProcessType.FileExport);

                        if (this.ExportModel.ExportTypeSelectorModel.TargetType == ExporterDefines.DvdTargetGuid)
                        {
                            // For the DVD target, the disc name is written to preset parameter 301
                            // just before Start, so the latest name typed is used.
                            this.ExportModel.ExportDVDModel.PresetFormatModel.Interpolation(new OperatorInterpolationAction[]
                            {
                                 ExportUtils.GetInterpolationAction<string>(301, this.ExportModel.ExportDVDModel.DiscName)
                            }, false);
                        }
                        this._exportStateManager.Start();
                    }
                    else if (this._exportStateManager.State == ExportState.Running)
                    {
                        string message = (this._exportTypeSelectorModel.TargetType == ExporterDefines.WebTargetGuid) ? LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Upload/CancelUploadMessage") : LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/CancelExportMessage");
                        ErrorModalResponse response = ErrorModalResponse.Yes;
                        // No confirmation is shown when _isExporting is false, such as during a
                        // web upload. In that case response stays Yes and the run is stopped at
                        // once.
                        if (_isExporting)
                            response = this._errorHandler.ReportModalError(Window.GetWindow(this._userControl), "Export", message, LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Warning"), ErrorModalOptions.YesNo, ErrorModalResponse.No);
                        if (response == ErrorModalResponse.Yes)
                        {
                            // The cloud service is closed before Stop, and StopWebApp(true) then
                            // releases any thread still waiting for the publishing form.
                            shutdownCloudService();
                            this._exportStateManager.Stop();
                            SetStartPublishingButtonEnabled(false);
                            StopWebApp(true);
                        }
                    }
                    else if (this._exportStateManager.State == ExportState.Cancelling)
                    {
                        this._exportStateManager.Cancel();
                    }
                }
            }
        }

        private void ExecuteAddToQueueCommand(object parameter)
        {
            AddToQueue();
        }

        private void ExecuteBurnImageCommand(object parameter)
        {
            this.ExportModel.BurnImage();
        }

        /// <summary>
        /// Runs the same model call as the burn-image command.
        /// </summary>
        private void ExecuteBurnDiscDataCommand(object parameter)
        {
            this.ExportModel.BurnImage();
        }


        /// <summary>
        /// Disables the button, then calls StopWebApp(false). That signals the waiting QueryLogin
        /// thread to continue with canceled set to false, and it also marks the view as exporting.
        /// </summary>
        private void ExecuteStartPublishingCommand(object parameter)
        {
            SetStartPublishingButtonEnabled(false);
            StopWebApp(false);
        }

        /// <summary>
        /// Re-reads format options and the DVD view after an external change such as the purchase
        /// tool closing. Each part is refreshed only if it exists.
        /// </summary>
        public void RefreshExportView()
        {
            if ((Object)_exportFormatView != null)
            {
                _exportFormatView.RefreshExportFormatView();
            }
            IView exportDVDView = FindView("ExportDVDView", false);
            if( exportDVDView != null && exportDVDView is Braveren.RenroTia.EditorComponents.Export.ExportDVD.ExportDVDView )
            {
                (exportDVDView as Braveren.RenroTia.EditorComponents.Export.ExportDVD.ExportDVDView).RefreshExportDVDView();
            }
        }

        private void ExecutePurchaseBDCommand(object parameter)
        {

            PurchaseBluRay tool = new PurchaseBluRay();
            Window window = Window.GetWindow(this.UIElement);
            tool.PurchaseBD(window, "Export");
            RefreshExportView();
        }

        #endregion

        #region Misc

        /// <summary>
        /// Cuts at the last dot: "clip.final.mp4" becomes "clip.final", a name without a dot is
        /// returned unchanged, and ".hidden" becomes an empty string. Null and empty input are
        /// returned as given.
        /// </summary>
        private string RemoveExtension(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            int start = name.LastIndexOf('.');
            string newName = name;
            if (start >= 0)
                newName = name.Remove(start);
            return newName;
        }

        /// <summary>
        /// Compares the selected transformer's Name with the literal "Image". StartValidation uses
        /// this to exempt image exports from the minimum-duration check.
        /// </summary>
        private bool IsImageTransformer()
        {
            if (this._exportFormatView != null && this._exportFormatView.SelectedTransformer != null)
                return this._exportFormatView.SelectedTransformer.Name == "Image";
            return false;
        }

        /// <summary>
        /// Runs every check without stopping at the first failure, so one click can show several
        /// dialogs in turn. Low free space, a too-short non-image export, or a DVD that does not
        /// fit each make it return false.
        /// </summary>
        private bool StartValidation()
        {
            bool validate = true;
            if (this._exportTargetDriveModel.LowDiscSpace)
            {
                this._errorHandler.ReportModalError(Window.GetWindow(this._userControl), "Export", LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/NotEnoughSpaceMessage"), LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Information"));
                validate = false;
            }
            // Fails only when a preview model exists, the format is not the image transformer, and
            // the transport Duration is below MinimalExportDuration. For example, a duration of
            // 0.5 is rejected.
            bool tooShort =
                        this.ExportModel.VideoPreviewModel != null &&
                        !IsImageTransformer() &&
                        this.ExportModel.VideoPreviewModel.PreviewMediaPlayerModel.M_Transport.Duration < MinimalExportDuration;

            if (tooShort)
            {
                this._errorHandler.ReportModalError(Window.GetWindow(this._userControl), "Export", LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/MinimalDurationMessage") + MinimalExportDuration.ToString() + LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Sec"), LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Information"));
                validate = false;
            }
            // When the DVD content does not fit, the dialog offers four remedies. Whichever the
            // user picks, including a confirmed automatic adjustment, validation still returns
            // false, so the user has to click export again.
            if (_exportTypeSelectorModel.TargetType == ExporterDefines.DvdTargetGuid && !ExportModel.ExportDVDModel.IsEnoughSpace)
            {
                NoEnoughSpaceMessage noEnoughSpaceMessage = new NoEnoughSpaceMessage();
                noEnoughSpaceMessage.Owner = Window.GetWindow(this.UIElement);
                noEnoughSpaceMessage.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                noEnoughSpaceMessage.ShowInTaskbar = false;
                bool? ok = noEnoughSpaceMessage.ShowDialog();
                if (ok != null && ok == true)
                {
                    if (noEnoughSpaceMessage.TrimVideo)
                    {
                        string text = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.NoEnoughSpace.TrimVideo/Movie");
                        // The trim message depends on the project kind: disc-project wording
                        // first, then library-clip wording when the project still has its default
                        // name, otherwise movie wording.
                        if (ExportModel.IsDVDProject)
                        {
                            text = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.NoEnoughSpace.TrimVideo/Disc");
                        }
                        else if (ExportModel.ProjectName == ExportModel.DefaultProjectName)
                        {
                            text = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.NoEnoughSpace.TrimVideo/LibraryClip");
                        }
                        _errorHandler.ReportModalError(Window.GetWindow(_userControl), "Export", text, LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.NoEnoughSpace.TrimVideo/Header"));
                    }
                    else if (noEnoughSpaceMessage.ChangeTargetDisc)
                    {
                        _errorHandler.ReportModalError(Window.GetWindow(_userControl), "Export", string.Format(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.NoEnoughSpace.ChangeTargetDisc/Message"), DescriptionHelper.GetSizeDescription(ExportModel.ExportDVDModel.UsedSpace, true)), LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.NoEnoughSpace.ChangeTargetDisc/Header"));
                    }
                    else if (noEnoughSpaceMessage.AdjustSettingsAuto)
                    {
                        ExportModel.ExportFormatModel.SetPreset(AUTO_VIDEO_PRESE_ID);
                    }
                    else if (noEnoughSpaceMessage.AdjustSettingsManually)
                    {
                        // Searches from this view's parent so the advanced format view is found
                        // even when it is nested elsewhere under that parent, then opens its
                        // advanced settings.
                        IView indivView = base.FindParentView(this.GetType()).FindView("ExportFormatView", true);
                        if (indivView != null)
                            (indivView as Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat.ExportFormatView).AdvancedSettingsCommand.Execute(null);
                    }
                }
                validate = false;
            }
            return validate;
        }

        /// <summary>
        /// Desktop feature buttons are enabled in every state except Running, including Cancelling.
        /// </summary>
        private void UpdateDesktopWindowButtonState()
        {
            bool buttonState = true;
            if (this._exportStateManager.State == ExportState.Running)
            {
                buttonState = false;
            }
            IDesktop desktop = PublicInterface.Get<IDesktop>();
            desktop.UpdateFeaturesButtonStateWhenExport(buttonState);
        }

        /// <summary>
        /// Invoke runs synchronously on the control's dispatcher, so the thread raising the event
        /// waits until the UI has updated. Only the "State" property is handled, and all refreshes
        /// run in the order shown.
        /// </summary>
        private void OnExportStateManagerPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            _userControl.Dispatcher.Invoke(new ThreadStart(delegate
            {
                if (e.PropertyName == "State")
                {
                    UpdateDesktopWindowButtonState();
                    UpdateTaskButtonsState();
                    UpdateBottomButtons();
                    if (_exportStateManager.State == ExportState.Stopped && this.ExportModel.VideoPreviewModel != null)
                    {
                        this.ExportModel.VideoPreviewModel.ReloadPlayer();
                    }
                    // The web-upload UI is torn down whenever a web run ends, whatever the result,
                    // which also releases a waiting QueryLogin thread.
                    if (_exportStateManager.State == ExportState.Stopped && this.ExportModel.ExportTypeSelectorModel.TargetType == ExporterDefines.WebTargetGuid)
                        StopWebApp(true);
                    // Recomputed from the state after StopWebApp may have set it, so this value is
                    // the one left standing.
                    this._isExporting = (this._exportStateManager.State != ExportState.Stopped) && this.ExportModel.ExportTypeSelectorModel.TargetType != ExporterDefines.WebTargetGuid;
                    OnPropertyChanged("IsExporting");
                    RefreshViewEnable();
                    // Only Success and Failed results update RateManager. A stop with any other
                    // result leaves it unchanged.
                    if (_exportStateManager.State == ExportState.Stopped && _exportStateManager.LastExportResult == LastExportResult.Success)
                    {
                        RateManager.SetIsExport(true);
                    }
                    else if (_exportStateManager.State == ExportState.Stopped && _exportStateManager.LastExportResult == LastExportResult.Failed)
                    {
                        RateManager.SetIsExport(false);
                        RateManager.SetAppStartCount(-1);
                    }
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);
        }

        /// <summary>
        /// The local flag is true only when the state is Stopped, and every start button and tab
        /// follows it. The switch then re-enables whichever button started the current run, so
        /// while running it acts as the cancel button.
        /// </summary>
        private void UpdateTaskButtonsState()
        {
            bool isProcessing = this.ExportModel.ExportStateManager.State == ExportState.Stopped;
			if(Model is ExportModel)
			{
				if (((ExportModel)Model).TriggerActionModel is TriggerActionModel)
				{
					(((ExportModel)Model).TriggerActionModel as TriggerActionModel).IsQueueEnabled = isProcessing;
				}
			}
            
			// Only the tab that is not currently selected is locked, so the user cannot leave the
			// active tab while a run is going.
			if (((ExportModel)this.ExportModel).ExportTabSelectIndex == 0)
				((ExportModel)this.ExportModel).IsExportQueueTabEnabled = isProcessing;
			else
				((ExportModel)this.ExportModel).IsPreviewTabEnabled = isProcessing;

            if (TaskButton != null)
            {
                TaskButton.IsEnabled = isProcessing;
            }
            this._userControl.TaskButton.IsEnabled = isProcessing;
            this._userControl.CreateImageButton.IsEnabled = isProcessing;
            this._userControl.BurnDiscButton.IsEnabled = isProcessing;
            // Focus moves to Start Publishing only when it changes from disabled to enabled, not
            // on every refresh.
            bool oldEnabled = this._userControl.StartPublishingButton.IsEnabled;
            this._userControl.StartPublishingButton.IsEnabled = this._isStartPublishingEnabled;
            if (!oldEnabled && this._isStartPublishingEnabled)
                this._userControl.StartPublishingButton.Focus();
            switch (this._exportProcessType)
            {
                case ExportProcessType.CreateImage:
                    this._userControl.CreateImageButton.IsEnabled = true;
                    UpdateButtonContent(this._userControl.CreateImageButton, "Braveren.RenroTia.EditorComponents.Export.ExportControl.CreateImageButton");
                    break;
                case ExportProcessType.BurnDisc:
                    this._userControl.BurnDiscButton.IsEnabled = true;
                    UpdateButtonContent(this._userControl.BurnDiscButton, "Braveren.RenroTia.EditorComponents.Export.ExportControl.BurnDiscButton");
                    break;
                // Covers both Unknown and FileExport. The start label depends on the target:
                // upload wording for the web target, export wording otherwise.
                default:
                    this._userControl.TaskButton.IsEnabled = true;
                    if (TaskButton != null)
                    {
                        TaskButton.IsEnabled = true;
                    }
                    string startButtonContentKey;
                    if (_exportTypeSelectorModel.TargetType == ExporterDefines.WebTargetGuid)
                        startButtonContentKey = "Braveren.RenroTia.EditorComponents.Export.ExportControl.StartUploadButton";
                    else
                        startButtonContentKey = "Braveren.RenroTia.EditorComponents.Export.ExportControl.StartExportButton";
                    UpdateButtonContent(this._userControl.TaskButton, startButtonContentKey);
                    if (TaskButton != null)
                    {
                        UpdateButtonContent(TaskButton, startButtonContentKey, true);
                    }
                    break;
            }
            // Reset last, after the switch has read it, so the next run starts from Unknown.
            if (this._exportStateManager.State == ExportState.Stopped)
                this._exportProcessType = ExportProcessType.Unknown;
        }


        /// <summary>
        /// Sets the label and tooltip from the export state. When Stopped, the label is the key's
        /// string and task buttons get the tooltip under key + ".ToolTipContent". When Running
        /// outside a queue run, it shows cancel wording. When Cancelling, it shows cancelling
        /// wording. The style is swapped only when setStyle is true.
        /// </summary>
        private void UpdateButtonContent(StateButton button, string defaultContent,bool setStyle = false)
        {
            Style startButtonStyle = Application.Current.FindResource("Skin_StartExportButton_Style") as Style;
            Style stateButtonStyle = Application.Current.FindResource("Skin02_BottomBarStateButton_Style") as Style;

            switch (this._exportStateManager.State)
            {
                case ExportState.Stopped:
                    if (setStyle)
                    {
                        button.Style = startButtonStyle;
                    }
                    button.Content = LocalizationHelper.GetString(defaultContent);
                    if (button == this._userControl.TaskButton || button == this.TaskButton)
                    {
                        string toolTipContent = LocalizationHelper.GetString(defaultContent + ".ToolTipContent");
                        CustomToolTipService.SetContent(button, toolTipContent);
                    }
                    break;
                case ExportState.Running:
                    // During a queue run the label stays as it was and only the tooltip is
                    // cleared, since the queue controls the run.
                    if (!(this.ExportModel as ExportModel).IsStartQueue)
                    {
                        if (setStyle)
                        {
                            button.Style = stateButtonStyle;
                        }
                        if (this._exportTypeSelectorModel.TargetType == ExporterDefines.WebTargetGuid)
                        {
                            button.Content = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.CancelUploadButton").ToString();
                        }
                        else
                        {
                            button.Content = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.CancelExportButton").ToString();
                        }
                    }
                    CustomToolTipService.SetContent(button, string.Empty);
                    break;
                case ExportState.Cancelling:
                    if (setStyle)
                    {
                        button.Style = stateButtonStyle;
                    }
                    if (this._exportTypeSelectorModel.TargetType == ExporterDefines.WebTargetGuid)
                    {
                        button.Content = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.CancellingUploadButton").ToString();
                    }
                    else
                    {
                        button.Content = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.CancellingExportButton").ToString();
                    }
                    CustomToolTipService.SetContent(button, string.Empty);
                    break;
            }
            // Reattaches the tooltip after every change, whichever branch set the content.
            CustomToolTipExtension.AttachToolTip(button);
        }


        /// <summary>
        /// The DVD target shows the image and burn buttons and hides the task button; every other
        /// target does the reverse. Both purchase buttons are always collapsed here, and
        /// UpdateDiscButtonsState or UpdateMyDVDButtonsState can reveal them later.
        /// </summary>
        private void UpdateBottomButtons()
        {
            this._userControl.BurnImageButton.Visibility = (this._exportTypeSelectorModel.TargetType == ExporterDefines.DvdTargetGuid) ? Visibility.Visible : Visibility.Collapsed;
            if (this._exportTypeSelectorModel.TargetType == ExporterDefines.DvdTargetGuid)
            {
                this._userControl.CreateImageButton.Visibility = Visibility.Visible;
                this._userControl.BurnDiscButton.Visibility = Visibility.Visible;
                this.TaskButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                this._userControl.CreateImageButton.Visibility = Visibility.Collapsed;
                this._userControl.BurnDiscButton.Visibility = Visibility.Collapsed;
                this.TaskButton.Visibility = Visibility.Visible;
            }
            this._userControl.PurchaseBDButton.Visibility = Visibility.Collapsed;
            this._userControl.MyDVDPurchaseBDButton.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Enables or disables every disc button together. The purchase button is shown only when
        /// the buttons are disabled, so a false argument both locks the buttons and offers the
        /// purchase.
        /// </summary>
        public void UpdateDiscButtonsState(bool isState)
        {
            if (_userControl != null)
            {
                if (_userControl.CreateImageButton != null)
                {
                    this._userControl.CreateImageButton.IsEnabled = isState;
                }
                if (_userControl.BurnDiscButton != null)
                {
                    this._userControl.BurnDiscButton.IsEnabled = isState;
                }
                if (_userControl.BurnImageButton != null)
                {
                    this._userControl.BurnImageButton.IsEnabled = isState;
                }
                if (_userControl.PurchaseBDButton != null)
                {
                    this._userControl.PurchaseBDButton.Visibility = isState ? Visibility.Collapsed : Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Same pattern for the DVD-file target. Both task buttons follow isState, and its purchase
        /// button is visible only when isState is false.
        /// </summary>
        public void UpdateMyDVDButtonsState(bool isState)
        {
            if (this._userControl != null)
            {
                if (this._userControl.TaskButton != null)
                {
                    this._userControl.TaskButton.IsEnabled = isState;
                }
                if (this.TaskButton != null)
                {
                    this.TaskButton.IsEnabled = isState;
                }
                if (this._userControl.MyDVDPurchaseBDButton != null)
                {
                    this._userControl.MyDVDPurchaseBDButton.Visibility = isState ? Visibility.Collapsed : Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Chooses upload or export captions from the target type and raises change notifications
        /// for both. The GBMess block brackets the work for performance tracing.
        /// </summary>
        private void UpdateHeaders()
        {
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportView.UpdateHeaders"))
            {
                if (this._exportTypeSelectorModel.TargetType == ExporterDefines.WebTargetGuid)
                {

                    this._exportHeaderCaption = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.ExportHeader/UploadProject");
                    this._detailsHeaderCaption = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.ExportHeader/Details");
                }
                else
                {

                    this._exportHeaderCaption = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.ExportHeader/ExportingProject");
                    this._detailsHeaderCaption = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.ExportHeader/PresetDetails");
                }
                base.OnPropertyChanged("ExportHeaderCaption");
                base.OnPropertyChanged("DetailsHeaderCaption");
            }
        }

        /// <summary>
        /// Hosts the DVD view for the DVD target and the target drive view for all others. The DVD
        /// control's target drive presenter is emptied first because a WPF element can have only
        /// one parent, and the drive view's element may already sit there.
        /// </summary>
        private void UpdateDestinationArea()
        {
            IView view = null;
            if (this._exportTypeSelectorModel.TargetType == ExporterDefines.DvdTargetGuid)
            {
                view = base.FindView("ExportDVDView", false);
            }
            else
            {
                IView exportDVDView = base.FindView("ExportDVDView", false);
                if (exportDVDView != null)
                {
                    ExportDVD.ExportDVDControl exportDVDControl = exportDVDView.UIElement as ExportDVD.ExportDVDControl;
                    if (exportDVDControl != null && exportDVDControl.TargetDrivePresenter != null)
                        exportDVDControl.TargetDrivePresenter.Content = null;
                }
                view = base.FindView("TargetDriveView", false);
            }
            this._userControl.DestinationAreaPresenter.Content = ((view != null) ? view.UIElement : null);
        }


        /// <summary>
        /// Reacts only to TargetType. The refreshes run on the UI thread, synchronously through
        /// Invoke when called from another thread.
        /// </summary>
        private void OnExportTypeSelectorModelPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            Action action = delegate
            {
                if (e.PropertyName == "TargetType")
                {
                    UpdateDestinationArea();
                    UpdateTaskButtonsState();
                    UpdateBottomButtons();
                    UpdateHeaders();
                    this.OnPropertyChanged("ExportTabControlVis");
                }
            };
            if (!this._userControl.Dispatcher.CheckAccess())
                this._userControl.Dispatcher.Invoke(action);
            else
                action();
        }

        /// <summary>
        /// Runs only while the state is Running. With confirmation, or when nothing needs
        /// confirming, it stops the run and starts a pool-thread loop that polls every 250 ms until
        /// Stopped; the close is not held back by that loop. Answering No cancels the window close.
        /// </summary>
        private void MainWindowPreviewClosing(object sender, CancelEventArgs e)
        {
            if (this._exportStateManager.State == ExportState.Running)
            {
                ErrorModalResponse response = ErrorModalResponse.Yes;
                if (_isExporting)
                {
                    response = this._errorHandler.ReportModalError(Application.Current.MainWindow, "Export", LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/CancelExportMessage"), LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Warning"), ErrorModalOptions.YesNo, ErrorModalResponse.No);
                }
                if (response == ErrorModalResponse.Yes)
                {
                    shutdownCloudService();
                    this._exportStateManager.Stop();
                    StopWebApp(true);
                    Action waitAction = delegate
                    {
                        while (this._exportStateManager.State != ExportState.Stopped)
                            System.Threading.Thread.Sleep(250);
                    };
                    waitAction.BeginInvoke(null, null);
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        private void OnExportControlMaximizeBtnClick(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this._userControl);
            if (window != null)
            {
                if (window.WindowState == WindowState.Maximized)
                    window.WindowState = WindowState.Normal;
                else
                    window.WindowState = WindowState.Maximized;
            }
        }


        private void OnUserControlLoaded(object sender, RoutedEventArgs e)
        {
        }


        private void OnHelpBtnClick(object sender, RoutedEventArgs e)
        {
            Braveren.AppFramework.WPF.Help.ShowF1Help(this._userControl);
        }

        /// <summary>
        /// The cloud service is always closed first. Completion here is ignored during queue runs,
        /// which OnExportManagerPropertyChangedUI reports instead, and a failed transformation
        /// shows no dialog.
        /// </summary>
        private void ProgressModel_TransformationFinished(object sender, TransformationFinishedEventArgs e)
        {
            shutdownCloudService();
            if (startQueueExport)
                return;
            if (e.IsSucceed)
            {
                ExportComplete();
            }
        }


        /// <summary>
        /// Returns early when no Application exists. Off the UI thread it queues the handler
        /// asynchronously at Send priority, so the raising thread does not wait.
        /// </summary>
        public void OnExportManagerPropertyChanged(object sender, ExportTaskManagerPropertyChangedEventArgs e)
        {
            if (Application.Current == null)
                return;
            Dispatcher dispatcher = Application.Current.Dispatcher;
            if (dispatcher.CheckAccess())
            {
                this.OnExportManagerPropertyChangedUI(e);
            }
            else
            {
                dispatcher.BeginInvoke(DispatcherPriority.Send,
                    new Action<ExportTaskManagerPropertyChangedEventArgs>(this.OnExportManagerPropertyChangedUI), e);
            }
        }

        /// <summary>
        /// Set when queue processing begins and cleared by ExportStarted, so single exports started
        /// afterwards are not taken for a queue run.
        /// </summary>
        bool startQueueExport;
        /// <summary>
        /// Number of checked, Ready tasks at queue start, lowered by each task that reaches
        /// Exported. For example, three such tasks give 3, and after three Exported changes the
        /// count is 0.
        /// </summary>
        int queueExportNumber;
        public void OnExportManagerPropertyChangedUI(ExportTaskManagerPropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsProccessing")
            {
                if (_exportManager.IsProccessing)
                {
                    startQueueExport = true;
                    queueExportNumber = 0;
                    foreach (IExportTask exportTask in _exportManager.TaskList)
                    {
                        if (exportTask.IsChecked && exportTask.State == TaskState.Ready)
                        {
                            queueExportNumber++;
                        }
                    }
                }
                else
                {
                    // Reports completion only when processing stops with the counter at zero. If
                    // tasks are left over, such as after a failure, no dialog is shown.
                    if (queueExportNumber == 0 && startQueueExport)
                    {
                        // With shutdown-after-queue enabled, the finish dialog appears only if an
                        // open ShutDownDialog is found and the user cancels it. If none is open,
                        // nothing is shown.
                        if (((ExportModel)Model).TriggerActionModel is TriggerActionModel && (((ExportModel)Model).TriggerActionModel as TriggerActionModel).EnableShutdownPC)
                        {
                            var shutDownDialog = GetShutDownDialog() as ShutDownDialog;
                            if (shutDownDialog != null)
                            {
                                shutDownDialog.Cancel += ((object sender, EventArgs args) =>
                                {
                                    ExportComplete();
                                });
                            }

                        }
                        else
                        {
                            ExportComplete();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first open window whose exact runtime type is ShutDownDialog; subclasses do
        /// not match. Returns null when none is open.
        /// </summary>
        private Window GetShutDownDialog()
        {
            foreach (var window in Application.Current.Windows)
            {
                if (window.GetType() != typeof(ShutDownDialog))
                    continue;
                else
                {
                    return (window as ShutDownDialog);
                }
            }
            return null;
        }

        /// <summary>
        /// Only transitions to Exported count. Tasks that end in any other state leave the counter
        /// unchanged.
        /// </summary>
        private void OnTaskChanged(object sender, ExportTaskChangedEventArgs e)
        {
            if (e.ChangedProperty == "State")
            {
                if (e.ChangedTask.State == TaskState.Exported)
                {
                    queueExportNumber--;
                }
            }
        }


        void ExportStarted(object sender, EventArgs e)
        {
            startQueueExport = false;
            queueExportNumber = 0;
        }


        /// <summary>
        /// Writes the DVD file first for that target, then fills ExportFinishContext and shows the
        /// modal finish dialog. Each open button depends on the target type, on the file existing,
        /// and on a player check for that file.
        /// </summary>
        private void ExportComplete()
        {
            var exportTargetType = this._exportTypeSelectorModel.TargetType;
            //export myDvd file
            if (exportTargetType == ExporterDefines.MyDvdTargetGuid)
            {
                ExportModel.ExportMyDVDFile();
            }
            ExportFinishMessage window = new ExportFinishMessage();
            ExportFinishContext context = new ExportFinishContext();
            window.DataContext = context;

            string filePath = ExportModel.ControlPanelModel.TargetFilePath;
            context.OpenTextBlockText = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportFinish.OpenInPlayer");
            context.FinishedMessage = exportTargetType==ExporterDefines.WebTargetGuid ? LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.UploadFinished"):LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.ExportFinished");
            context.ShowExplorerBtn = exportTargetType == ExporterDefines.FileTargetGuid || exportTargetType == ExporterDefines.DeviceTargetGuid || exportTargetType == ExporterDefines.MyDvdTargetGuid ? Visibility.Visible : Visibility.Collapsed;
            context.ShowWebBrowserBtn = exportTargetType == ExporterDefines.WebTargetGuid ? Visibility.Visible : Visibility.Collapsed;
            context.ShowQuickTimeBtn = exportTargetType == ExporterDefines.FileTargetGuid && File.Exists(filePath) && PlayerHelper.CanQuickTimePlaying(filePath) ? Visibility.Visible : Visibility.Collapsed;
            // The media player button also needs the first tab to be selected, so it is hidden for
            // completions reported from the queue tab.
            context.ShowMediaPlayerBtn = (exportTargetType == ExporterDefines.FileTargetGuid || exportTargetType == ExporterDefines.MyDvdTargetGuid) && File.Exists(filePath) && PlayerHelper.CanWMPPlaying(filePath) && ExportModel.ExportTabSelectIndex == 0 ? Visibility.Visible : Visibility.Collapsed;

            // The open prompt appears if any button is visible, otherwise the finished text does.
            // For example, a web upload shows only the browser button, so the open prompt is
            // visible and the finished text is collapsed.
            context.OpenTextBlockVisibility = (context.ShowExplorerBtn == Visibility.Collapsed && context.ShowMediaPlayerBtn == Visibility.Collapsed && context.ShowQuickTimeBtn == Visibility.Collapsed && context.ShowWebBrowserBtn == Visibility.Collapsed) ? Visibility.Collapsed : Visibility.Visible;
            context.FinishedTextBlockVisibility = (context.OpenTextBlockVisibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible;
            window.ShowInTaskbar = false;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // The dialog is owned by this view's window only when that window is visible;
            // otherwise the main window owns it.
            Window parent = Window.GetWindow(_userControl);
            if (parent != null && parent.IsVisible)
                window.Owner = parent;
            else
                window.Owner = Application.Current.MainWindow;

            bool? ret = window.ShowDialog();

            // A null or false result means the dialog was dismissed. Otherwise at most one action
            // runs, checked in the order explorer, media player, QuickTime, web browser.
            if (ret == null || ret == false)
                return;
            if (window.RunExplorer)
                this.ExportModel.OpenExplorer();
            else if (window.RunMediaPlayer)
                this.ExportModel.OpenMediaPlayer();
            else if (window.RunQuickTime)
                this.ExportModel.OpenQuickTimePlayer();
            else if (window.RunWebBrowser)
                this.ExportModel.OpenWebBrowser();
        }

        /// <summary>
        /// On the export tab, views are enabled only when Stopped. On the queue tab they are
        /// enabled unless the queue has started. The same value goes to every listed nested view
        /// and to this view, and then the buttons are refreshed.
        /// </summary>
        private void RefreshViewEnable()
        {
            bool enable = true;
			
            if (this.ExportModel.ExportTabSelectIndex == 0)
            {
				enable = this._exportStateManager.State == ExportState.Stopped;
			}
            else
            {
				if(this.ExportModel.IsStartQueue)
					enable = false;
				else
					enable = true;
			}
			List<IViewEnableState> list = new List<IViewEnableState>();
            list.Add(FindView("TargetDriveView", false) as IViewEnableState);
            list.Add(FindView("AdvancedExportFormatView", false) as IViewEnableState);
            list.Add(FindView("ExportTypeSelectorView", false) as IViewEnableState);
            list.Add(FindView("ExportDVDView", false) as IViewEnableState);
            list.Add(FindView("DestinationView", false) as IViewEnableState);
            list.Add(FindView("TriggerActionView", false) as IViewEnableState);
            list.Add(FindView("PresetFormatView", false) as IViewEnableState);
            list.Add(this as IViewEnableState);
            foreach (IViewEnableState state in list)
            {
                state.IsViewEnabled = enable;
            }
            UpdateTaskButtonsState();
        }

        /// <summary>
        /// Runs before ExportTabSelectIndex changes. When leaving tab 0 with a transformer
        /// selected, it saves the preview operator, preset and player position for
        /// ResetVideoPlayPosition to restore.
        /// </summary>
        public void OnModelPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == "ExportTabSelectIndex")
            {
                var m = this.Model as ExportModel;
                if (m != null && m.ExportTabSelectIndex == 0 && this._exportFormatView.SelectedTransformer != null)
                {
                    _previewTransformerId = this._exportFormatView.SelectedTransformer != null ? this._exportFormatView.SelectedTransformer.OperatorId : OperatorId.Empty;
                    _previewPreset = this._exportFormatView.SelectedPreset != null ? this._exportFormatView.SelectedPreset.OperatorPreset : null;

                    this._lastPreviewPosition = m.VideoPreviewModel.PreviewMediaPlayerModel.Position;
                }
            } 
        }
        /// <summary>
        /// Three model properties trigger the same enablement refresh, after the base class has
        /// handled the event.
        /// </summary>
        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);
            if (e.PropertyName == "IsTaskEditEnable")
            {
                this.RefreshViewEnable();
            }
            else if (e.PropertyName == "ExportTabSelectIndex")
            {
                this.RefreshViewEnable();
            }
            else if (e.PropertyName == "IsStartQueue")
            {
                this.RefreshViewEnable();
            }
        }

        /// <summary>
        /// Order matters. The error handler, state manager, type selector and target drive model
        /// are resolved first and throw InvalidOperationException if missing. Nested views are
        /// created and hosted next. _exportFormatView is looked up only after the advanced format
        /// view has been added, and the state refreshes and base.Initialize run last.
        /// </summary>
        public override void Initialize(MVCInfo info)
        {
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportView.Initialize"))
            {
                this._errorHandler = PublicInterface.Get<IErrorHandler>();
                if (this._errorHandler == null)
                    throw new InvalidOperationException("IErrorHandler implementation is not found");

                IDesktop desktop = PublicInterface.Get<IDesktop>();
                desktop.PreviewClosing += new CancelEventHandler(this.MainWindowPreviewClosing);
                this._userControl.DataContext = this;
                this._userControl.Loaded += new RoutedEventHandler(this.OnUserControlLoaded);
                this._exportStateManager = this.ExportModel.ExportStateManager;
                if (this._exportStateManager == null)
                    throw new InvalidOperationException("Can not get IExportStateManager");
                this._exportStateManager.PropertyChanged +=
                    new PropertyChangedEventHandler(this.OnExportStateManagerPropertyChanged);
                this._exportTypeSelectorModel = this.ExportModel.ExportTypeSelectorModel;
                if (this._exportTypeSelectorModel == null)
                    throw new InvalidOperationException("Can not get IExportTypeSelectorModel");
                this._exportTypeSelectorModel.PropertyChanged +=
                    new PropertyChangedEventHandler(this.OnExportTypeSelectorModelPropertyChanged);

                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportView.Initialize.TargetDrive"))
                {
                    this._exportTargetDriveModel = this.ExportModel.TargetDriveModel;
                    if (this._exportTargetDriveModel == null)
                        throw new InvalidOperationException("Can not get IExportTargetDriveModel");
                }

                IView projectBinsView = FindView("ProjectBinsTagView", false);
                 this._userControl.ExportProjectBinPresenter.Content = projectBinsView.UIElement;

                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportView.Initialize.TypeSelector"))
                {
                    IView exportTypeSelectorView = base.FindView("ExportTypeSelectorView", false);
                    this._userControl.ExportTypeSelectorPresenter.Content = exportTypeSelectorView.UIElement;
                }
                IView destinationView = ModelViewManager.GetView(this.ExportModel.FindModel(typeof(Settings.TargetDrive.TargetDriveModel), false), new MvViewHint(MvExpertLevel.Advanced, "DestinationView"));
                this._userControl.ExportDestinationPresenter.Content = destinationView.UIElement;
                AddNestedView(destinationView);

                this._triggerActionView = base.FindView("TriggerActionView", false);
                this._userControl.ExportTriggerActionPresenter.Content = this._triggerActionView.UIElement;
                (this._triggerActionView as Settings.TriggerAction.TriggerActionView).ExportTaskCommand = ExportTaskCommand;
                (this._triggerActionView as Settings.TriggerAction.TriggerActionView).AddToQueueCommand = AddToQueueCommand;
                (this._triggerActionView as Settings.TriggerAction.TriggerActionView).ExportButtonElement = _userControl.FindResource("taskButton") as UIElement;
                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportView.Initialize.advExportFormat"))
                {
                    IView advView = ModelViewManager.GetView(this.ExportModel.FindModel(typeof(ExportFormatModel), false), new MvViewHint(MvExpertLevel.Advanced, "AdvancedExportFormatView"));
                    AddNestedView(advView);
                    this._userControl.ExportFormatPresenter.Content = advView.UIElement;
                }
                this._exportingPreviewView = ModelViewManager.GetView(this.ExportModel.FindModel(typeof(ExportProgress.ExportProgressModel), false), new MvViewHint(MvExpertLevel.Advanced, "ExportPreviewView"));
                AddNestedView(this._exportingPreviewView);

                this._exportProgressView = ModelViewManager.GetView(this.ExportModel.FindModel(typeof(ExportProgress.ExportProgressModel), false), new MvViewHint(MvExpertLevel.Advanced, "ExportProgressView"));
                AddNestedView(this._exportProgressView);

                this._videoPlayerPreviewView = ModelViewManager.GetView(this.ExportModel.FindModel(typeof(VideoPreviewModel), false), new MvViewHint(MvExpertLevel.Advanced, "VideoPreviewView"));
                AddNestedView(this._videoPlayerPreviewView);

                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportView.Initialize.exportFormatDetails"))
                {
                    IView PresetFormatView = ModelViewManager.GetView(this.ExportModel.FindModel(typeof(Settings.PresetFormat.PresetFormatModel), false), new MvViewHint(MvExpertLevel.Advanced, "PresetFormatView"));
                    AddNestedView(PresetFormatView);
                    IView ExportFormatView = ModelViewManager.GetView(this.ExportModel.FindModel(typeof(Settings.ExportFormat.ExportFormatModel), false), new MvViewHint(MvExpertLevel.Advanced, "ExportFormatDetailsView"));
                    AddNestedView(ExportFormatView);
                    this._userControl.ExportFormatDetailsPresenter.Content = PresetFormatView.UIElement;
                }

                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportView.Initialize.advExportFormatDetails"))
                {
                    IView advexportFormatView = ModelViewManager.GetView(this.ExportModel.FindModel(typeof(ExportFormatModel), false), new MvViewHint(MvExpertLevel.Advanced, "AdvancedExportFormatDetailsView"));
                    AddNestedView(advexportFormatView);
                }

                // Searched from the root view with recursion, so the advanced format view
                // registered just above is found wherever it is nested. The model receives the
                // same reference.
                this._exportFormatView = base.FindRootView().FindView("AdvancedExportFormatView", true) as ExportFormatView;
                if (this.ExportModel is ExportModel)
                {
                    (this.ExportModel as ExportModel).ExportFormatView = this._exportFormatView;
                }
                this.ExportModel.ProgressModel.TransformationFinished += new EventHandler<TransformationFinishedEventArgs>(this.ProgressModel_TransformationFinished);
                this.ExportModel.ProgressModel.QueryLogin += new EventHandler<QueryLoginEventArgs>(this.ProgressModelQueryLogin);

                this.ExportModel.ShowMessage += new EventHandlerT<string>(this.OnExportModelShowMessage);

                _exportManager = PublicInterface.Get<IExportTaskManager>();
                _exportManager.PropertyChanged += new EventHandler<ExportTaskManagerPropertyChangedEventArgs>(this.OnExportManagerPropertyChanged);
                _exportManager.TaskChanged += new EventHandler<ExportTaskChangedEventArgs>(this.OnTaskChanged);
                _exportStateManager.ExportStarted += ExportStarted;
                // Created unsignalled, so a QueryLogin wait blocks until StopWebApp sets it.
                _webAppInteractionFinished = new AutoResetEvent(false);
                _userControl.webBrowser.MessageHook += webBrowser_MessageHook;
                UpdateDestinationArea();
                UpdateTaskButtonsState();
                UpdateBottomButtons();
                base.Initialize(info);
            }
        }
        /// <summary>
        /// Re-applies the destination area and button states for the current target, as Initialize
        /// does at its end.
        /// </summary>
        public void Refresh()
        {
            UpdateDestinationArea();
            UpdateTaskButtonsState();
            UpdateBottomButtons();
        }
        /// <summary>
        /// Restores the position saved when leaving the export tab. Does nothing when the model is
        /// not an ExportModel.
        /// </summary>
        public void ResetVideoPlayPosition()
        {
            var p = this.Model as ExportModel;
            if (p == null)
                return;
            p.VideoPreviewModel.PreviewMediaPlayerModel.Position = this._lastPreviewPosition;
        }

        /// <summary>
        /// Stores the flag and refreshes the buttons at once, because UpdateTaskButtonsState reads
        /// _isStartPublishingEnabled to set the button.
        /// </summary>
        private void SetStartPublishingButtonEnabled(bool isEnabled)
        {
            this._isStartPublishingEnabled = isEnabled;
            this.UpdateTaskButtonsState();
        }

        bool _isStartPublishingEnabled = false;
        IntPtr webBrowser_MessageHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            return hwnd;
        }
        /// <summary>
        /// Hides the loading, browser and details pages and records whether the user canceled. It
        /// then sets the event so the thread blocked in ProgressModelQueryLogin resumes and reads
        /// _userCanceled and the form values.
        /// </summary>
        private void StopWebApp(bool canceled)
        {
            _showLoadingPage = false;
            OnPropertyChanged("ShowLoadingPage");
            _showWebBrowser = false;
            OnPropertyChanged("ShowWebBrowser");
            _showDetailsPage = false;
            OnPropertyChanged("ShowDetailsPage");
            _isExporting = !canceled;
            OnPropertyChanged("IsExporting");
            _userCanceled = canceled;
            _webAppInteractionFinished.Set();
        }

        /// <summary>
        /// Folder id passed to uploadVideo. It stays "0" unless saveParentID stores a picked id.
        /// </summary>
        string parentID = "0";
        EVVOTRO.SocialServiceWrapper service = null;
        IUploadLogin progressInfo = null;
        public void saveParentID(string pickeredID)
        {
            parentID = pickeredID;
        }
        /// <summary>
        /// Called twice per upload. Without StartUpload, it marshals sign-in and form setup onto
        /// the UI thread, blocks until the user publishes or cancels, and then fills format, 3D
        /// format, title and cancel flag into the args. With StartUpload, it uploads the rendered
        /// file using the collected details.
        /// </summary>
        private void ProgressModelQueryLogin(object sender, QueryLoginEventArgs e)
        {
            if (!e.StartUpload)
            {
                _userControl.Dispatcher.Invoke(new Action(() =>
                 {
                     _userControl.bindExportInfoList(_exportFormatView.SelectedTransformer.Name, e.Is3DFormat);
                     this._webAppInteractionFinished.Reset();
                     // An unmatched transformer name keeps cloud type 0 and leaves the logo path
                     // as the bare base directory.
                     int cloudType = 0;
                     string CloudPublisher = AppDomain.CurrentDomain.BaseDirectory;
                     switch (this._exportFormatView.SelectedTransformer.Name)
                     {
                         case "YouTube":
                             cloudType = 0;
                             CloudPublisher += "resource\\Cloud\\youtubeLogo_Mobile_Dark.png";
                             break;
                         case "Facebook":
                             cloudType = 1;
                             CloudPublisher += "resource\\Cloud\\faceBook_Desktop.png";
                             break;
                         case "Vimeo":
                             cloudType = 3;
                             CloudPublisher += "resource\\Cloud\\vimeo_Desktop.png";
                             break;
                         case "Box":
                             cloudType = 4;
                             CloudPublisher += "resource\\Cloud\\box_Desktop.png";
                             break;
                     }

                     service = new EVVOTRO.SocialServiceWrapper(cloudType);
                     WindowInteropHelper helper = new WindowInteropHelper(Window.GetWindow(_userControl));
                     EVVOTRO.USS_RESPONSE r = service.checkAuthentication(helper.Handle);
                     // The cloud type is passed back through CustomData as an IntPtr, whether or
                     // not authentication succeeded.
                     e.CustomData = (IntPtr)cloudType;
                     if (r == EVVOTRO.USS_RESPONSE.OK)
                     {
                         ProviderWebPicture = CloudPublisher;
                         ProviderWebName = service.getServiceUserName(); ;
                         // The title field is prefilled from the target file name without its
                         // extension, e.g. "trip.mp4" becomes "trip".
                         TextBoxTitleAssignment = RemoveExtension(_exportTargetDriveModel.FileName);
                         SetStartPublishingButtonEnabled(true);
                         _showDetailsPage = true;
                         OnPropertyChanged("ShowDetailsPage");
                     }
                     else
                     {

                         if (service != null)
                         {
                             service.close();
                             service = null;
                         }

                         // A failed authentication closes the service, stops the run and calls
                         // StopWebApp(true). That signal releases the upcoming wait at once with
                         // UserCancelled set.
                         _userCanceled = true;
                         _exportStateManager.Stop();
                         SetStartPublishingButtonEnabled(false);
                         StopWebApp(true);
                     }

                 }));

                // Blocks this thread until StopWebApp runs, through Start Publishing,
                // authentication failure, cancel or window close.
                this._webAppInteractionFinished.WaitOne();

                string[] templates = { "360p", "480p", "720p", "1080p" };
                string[] threed_templates = { "3ds_ana", "3ds_sxs" };
                // The form values act as indexes: TextBoxFormatAssignment must be 0 to 3 and
                // TextBox3DFormatAssignment 0 or 1. For example, 2 selects "720p" and 1 selects
                // "3ds_sxs".
                e.VideoFormat = templates[this.TextBoxFormatAssignment];
                e.Video3DFormat = threed_templates[this.TextBox3DFormatAssignment];
                e.VideoTitle = this.TextBoxTitleAssignment;
                e.UserCancelled = this._userCanceled;
            }
            else
            {
                string filePath = e.RenderedFilePath;
                progressInfo = e.Login;
                List<IChapterInfo> chapterInfo = this.ExportModel.GetChapterInfo();
                string textBoxDscAssignment = GetTextBoxDescriptionAssignment(this.TextBoxDescriptionAssignment, chapterInfo);
                StartUpload(filePath, this.TextBoxTitleAssignment, textBoxDscAssignment, Convert.ToString(this.TextBoxPrivacyAssignment), this.TextBoxTagAssignment);
            }
        }

        /// <summary>
        /// Appends one line per chapter as time, space, name, colon, description. The separator is
        /// the two characters backslash and n, not a newline character. For example, a chapter at
        /// 75 seconds adds "00:01:15 Intro:desc".
        /// </summary>
        private string GetTextBoxDescriptionAssignment(string textBoxDesAssignment, List<IChapterInfo> chapterInfo)
        {
            textBoxDesAssignment += "\\n";
            foreach (var info in chapterInfo)
            {
                var span = TimeSpan.FromSeconds(info.Position);
                textBoxDesAssignment += span.ToString(@"hh\:mm\:ss");
                textBoxDesAssignment += " ";
                textBoxDesAssignment += info.ChapterName;
                textBoxDesAssignment += ":";
                textBoxDesAssignment += info.ChapterDescription;
                textBoxDesAssignment += "\\n";
            }
            return textBoxDesAssignment;
        }
        private void OnExportModelShowMessage(string e)
        {
            this._errorHandler.ReportModalError(Window.GetWindow(this._userControl), "Export", e, LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Warning"));
        }

        /// <summary>
        /// Detaches every handler Initialize attached to long-lived services and models, so a
        /// closed view is not called back and MemDebug can check that it is collected.
        /// </summary>
        public override void Shutdown()
        {
            this._exportManager.PropertyChanged -= new EventHandler<ExportTaskManagerPropertyChangedEventArgs>(this.OnExportManagerPropertyChanged);
            this._exportManager.TaskChanged -= new EventHandler<ExportTaskChangedEventArgs>(this.OnTaskChanged);
            this._exportStateManager.ExportStarted -= ExportStarted;
            this._exportStateManager.PropertyChanged -= new PropertyChangedEventHandler(this.OnExportStateManagerPropertyChanged);
            this._exportTypeSelectorModel.PropertyChanged -= new PropertyChangedEventHandler(this.OnExportTypeSelectorModelPropertyChanged);
            this.ExportModel.ProgressModel.TransformationFinished -= new EventHandler<TransformationFinishedEventArgs>(this.ProgressModel_TransformationFinished);
            this.ExportModel.ShowMessage -= new EventHandlerT<string>(this.OnExportModelShowMessage);

            this.ExportModel.ProgressModel.QueryLogin -= new EventHandler<QueryLoginEventArgs>(this.ProgressModelQueryLogin);
            this._userControl.Loaded -= new RoutedEventHandler(this.OnUserControlLoaded);

            MemDebug.ShouldCollect(this, "Export", "View");
            MemDebug.ShouldCollect(this._userControl, "Export", "Control");
            base.Shutdown();
        }


        /// <summary>
        /// Creates views for all nested models except the DVD model's preset format model, and
        /// skips models for which no view resolves.
        /// </summary>
        public override void CreateChildViews()
        {
            foreach (Model model in this.Model.NestedModels)
            {
                if (model == this.ExportModel.ExportDVDModel.PresetFormatModel)
                {
                    continue;
                }
                IView view = ModelViewManager.GetView(model, base.MvViewHint);
                if (view == null)
                {
                    continue;
                }
                AddNestedView(view);
            }
        }

        #endregion

        #region Export Queue

        private bool _isViewEnabled = true;

        /// <summary>
        /// Raises the notification only when the value actually changes; RefreshViewEnable sets it
        /// through the IViewEnableState list.
        /// </summary>
        public bool IsViewEnabled
        {
            get
            {
                return this._isViewEnabled;
            }
            set
            {
                if (value != this._isViewEnabled)
                {
                    this._isViewEnabled = value;
                    base.OnPropertyChanged("IsViewEnabled");
                }
            }
        }

        private string _providerWebName;
        /// <summary>
        /// Signed-in account name shown on the publishing details page, set after authentication
        /// succeeds.
        /// </summary>
        public string ProviderWebName
        {
            get
            {
                return _providerWebName;
            }
            set
            {
                if (_providerWebName != value)
                {
                    _providerWebName = value;
                    OnPropertyChanged("ProviderWebName");
                }
            }
        }

        string _providerWebPicture;
        /// <summary>
        /// Path of the provider logo chosen in ProgressModelQueryLogin from the application base
        /// directory.
        /// </summary>
        public string ProviderWebPicture
        {
            get
            {
                return _providerWebPicture;
            }
            set
            {
                if (_providerWebPicture != value)
                {
                    _providerWebPicture = value;
                    OnPropertyChanged("ProviderWebPicture");
                }
            }
        }

        string _textBoxTitleAssignment;
        /// <summary>
        /// Upload title, prefilled from the file name and then edited by the user. It is read both
        /// for the QueryLogin args and for StartUpload.
        /// </summary>
        public string TextBoxTitleAssignment
        {
            get
            {
                return _textBoxTitleAssignment;
            }
            set
            {
                if (_textBoxTitleAssignment != value)
                {
                    _textBoxTitleAssignment = value;
                    OnPropertyChanged("TextBoxTitleAssignment");
                }
            }
        }

        string _textBoxDescriptionAssignment = "Created with Cyrofen RalveTia";
        public string TextBoxDescriptionAssignment
        {
            get
            {
                return _textBoxDescriptionAssignment;
            }
            set
            {
                if (_textBoxDescriptionAssignment != value)
                {
                    _textBoxDescriptionAssignment = value;
                    OnPropertyChanged("TextBoxDescriptionAssignment");
                }
            }
        }

        /// <summary>
        /// Converted to a string with Convert.ToString and passed to uploadVideo as the privacy
        /// value.
        /// </summary>
        int _textBoxPrivacyAssignment;
        public int TextBoxPrivacyAssignment
        {
            get
            {
                return _textBoxPrivacyAssignment;
            }
            set
            {
                if (_textBoxPrivacyAssignment != value)
                {
                    _textBoxPrivacyAssignment = value;
                    OnPropertyChanged("TextBoxPrivacyAssignment");
                }
            }
        }

        int _textBoxFormatAssignment;
        /// <summary>
        /// Index into the four resolution names used after the QueryLogin wait.
        /// </summary>
        public int TextBoxFormatAssignment
        {
            get
            {
                return _textBoxFormatAssignment;
            }
            set
            {
                if (_textBoxFormatAssignment != value)
                {
                    _textBoxFormatAssignment = value;
                    OnPropertyChanged("TextBoxFormatPrivacyAssignment");
                }
            }
        }

        int _textBox3DFormatAssignment;
        public int TextBox3DFormatAssignment
        {
            get
            {
                return _textBox3DFormatAssignment;
            }
            set
            {
                if (_textBox3DFormatAssignment != value)
                {
                    _textBox3DFormatAssignment = value;
                    OnPropertyChanged("TextBoxFormatPrivacyAssignment");
                }
            }
        }

        string _textBoxFileNameAssignment;
        public string TextBoxFileNameAssignment
        {
            get
            {
                return _textBoxFileNameAssignment;
            }
            set
            {
                if (_textBoxFileNameAssignment != value)
                {
                    _textBoxFileNameAssignment = value;
                    OnPropertyChanged("TextBoxFileNameAssignment");
                }
            }
        }


        string _textBoxTagAssignment = "Cyrofen RalveTia";
        public string TextBoxTagAssignment
        {
            get
            {
                return _textBoxTagAssignment;
            }
            set
            {
                if (_textBoxTagAssignment != value)
                {
                    _textBoxTagAssignment = value;
                    OnPropertyChanged("TextBoxTagAssignment");
                }
            }
        }

        string _textBoxFileLocationAssignment = "Box";
        public string TextBoxFileLocationAssignment
        {
            get
            {
                return _textBoxFileLocationAssignment;
            }
            set
            {
                if (_textBoxFileLocationAssignment != value)
                {
                    _textBoxFileLocationAssignment = value;
                    OnPropertyChanged("TextBoxFileLocationAssignment");
                }
            }
        }
        /// <summary>
        /// Forwards provider progress to the upload login sink, with progress truncated to an int
        /// (for example, 42.7 becomes 42). While uploading, the watch URL is fetched from the
        /// service on each callback. The BEGIN state is ignored.
        /// </summary>
        private void uploadCallBack(EVVOTRO.USSUploadState state, double progress)
        {

            switch (state)
            {
                case EVVOTRO.USSUploadState.USS_VIDEOUPLOAD_BEGIN:
                    break;
                case EVVOTRO.USSUploadState.USS_VIDEOUPLOAD_UPLOADING:
                    string url = service.getWatchURL();
                    progressInfo.UpdateProgress(1, (int)progress, url);
                    break;
                case EVVOTRO.USSUploadState.USS_VIDEOUPLOAD_VIDEO_DATA_SENT:
                    this.progressInfo.UpdateProgress(2, (int)progress, "");
                    break;
                case EVVOTRO.USSUploadState.USS_VIDEOUPLOAD_FINISH:
                    this.progressInfo.UpdateProgress(0, (int)progress, "");
                    break;
            }

        }

        /// <summary>
        /// Needs the service created in ProgressModelQueryLogin. The callback is registered before
        /// uploadVideo, so progress from the start of the upload is reported.
        /// </summary>
        public void StartUpload(string FileLocation, string Title, string Description, string Privacy, string Tag)
        {

            EVVOTRO.UploadCallBackDelegate callback = new EVVOTRO.UploadCallBackDelegate(uploadCallBack);
            service.registerCallback(callback);
            service.uploadVideo(FileLocation, Title, Description, Privacy, Tag, parentID);

        }

        /// <summary>
        /// Signs out, closes the service, stops the run and tears down the web UI in that order.
        /// The service must exist when this is called.
        /// </summary>
        public void LoginOut()
        {
            service.logout();
            shutdownCloudService();
            _exportStateManager.Stop();
            StopWebApp(true);
        }
        /// <summary>
        /// Sends a final progress update with zeros if a sink exists, then closes and clears the
        /// service. Later calls do nothing because service is null.
        /// </summary>
        private void shutdownCloudService()
        {
            if (service != null)
            {
                if (progressInfo != null)
                {
                    this.progressInfo.UpdateProgress(2, 0, "");
                }
                service.close();
                service = null;
            }
        }

        #endregion
    }
}
