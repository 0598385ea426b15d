using System;
using System.Windows.Threading;
using System.Xml;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using System.ComponentModel;
using System.Windows;
using Braveren.RenroTia.EditorComponents.Export;

namespace Braveren.RenroTia.Export
{
    /// <summary>
    /// Editor view that hosts the export sub-view. It reloads export settings either from the
    /// edited project (tab 0) or from the task selected in the export queue (tab 1).
    /// </summary>
    public class ExportEditorView : EditorView, IExportEditorView
    {
        private ExportControl m_ExportControl = null;
        private ExportEditorModel _model;
        private IView _exportView = null;
        private IExportTaskManager _exportManager = null;
        /// <summary>
        /// uint.MaxValue marks that no task document is open. OpenDocument returns the same value
        /// on failure.
        /// </summary>
        private uint _taskDocId = uint.MaxValue;

        public ExportEditorView()
            : base()
        {
            m_ExportControl = new ExportControl();
        }

        /// <summary>
        /// Gets the top-level UI element of the editor view.
        /// </summary>
        public override System.Windows.FrameworkElement UIElement { get { return m_ExportControl; } }

        /// <summary>
        /// Sets the model.
        /// </summary>
        public override IModel Model
        {
            set
            {
                base.Model = value;
                _model = Model as ExportEditorModel;
                m_ExportControl.DataContext = this.Model;
            }
        }

        /// <summary>
        /// Create sub-views.  This is called prior to Initialize and creates all the sub-views.
        /// </summary>
        public override void CreateChildViews() {
            base.CreateChildViews();
        }

        /// <summary>
        /// Render it
        /// called after a build tab click with the appropriate type
        /// has been performed
        /// </summary>
        private void ActiveExportView()
        {
            // The sub-view is built once, on first activation. Later activations only refresh the
            // settings.
            if (_exportView == null)
            {
                _model.ExportModel.PropertyChanged -= OnExportPropertyChanged; // To ensure that this update event will only subscribed once.
                _model.ExportModel.PropertyChanged += OnExportPropertyChanged;

                _exportView = ModelViewManager.GetView(_model.ExportModel, MvViewHint);
                if (_exportView == null)
                    return;
                // IsInitializeDocument is raised around the load and lowered after it. The early
                // return on a missing view skips both.
                _model.ExportModel.IsInitializeDocument = true;
                _model.ExportModel.InitializeDocument(ExportEditorModelFactory.TargetDocument, true, ExportEditorModelFactory.IsNewDoc, ExportEditorModelFactory.SubProjectName);
                _exportView.Initialize(default(MVCInfo));
                m_ExportControl.mainContent.Content = _exportView.UIElement;
                _model.ExportModel.IsInitializeDocument = false;
            }
            else
            {
                PublicInterface.Get<ITransformerService>().TargetType = Guid.Empty; // Drop the current operator found by target type.  (The current operator doesn't true in Player, so reset it explicitly to make sure export work well.)
                // On tab 0 the refresh has to be called directly. Otherwise setting the index to 0
                // triggers it through OnExportPropertyChanged.
                if (_model.ExportModel.ExportTabSelectIndex == 0)
                {
                    // false here, so on re-activation the play position and previewed transformer
                    // and preset are kept, not re-applied.
                    RefreshExportModel(false);
                }
                else
                {
                    _model.ExportModel.ExportTabSelectIndex = 0;
                }
            }
        }

        /// <summary>
        /// Initialize the view.  Performs initial configuration after all the data has been prepared.
        /// </summary>
        /// <param name="info">Optional information for view setup.</param>
        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);

            _exportManager = PublicInterface.Get<IExportTaskManager>();
            _exportManager.TaskChanged += OnTasksChanged;
            _exportManager.PropertyChanged += OnExportManagerPropertyChanged;
        }

        /// <summary>
        /// Called by the model when model properties are changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // model has changed and is telling us about IsActive flag.  if true and we have
            // a model, turn on all the current data view stuff.  else turn it off when not
            // active.
            if (e.PropertyName == "IsActive")
            {
                if (_model.IsActive)
                {
                    ActiveExportView();
                }
                else
                {
                    // Clearing the preview transformer on deactivation means the next
                    // RefreshExportModel(true) does not re-apply it.
                    if (_exportView is Braveren.RenroTia.EditorComponents.Export.ExportView)
                        (_exportView as Braveren.RenroTia.EditorComponents.Export.ExportView).PreviewTransformId = OperatorId.Empty;
                }
            }
        }

        public override void Shutdown()
        {
            IDocumentManager DocMan = PublicInterface.Get<IDocumentManager>();
            // The copy loaded by RefreshBySelectTask stays open while the model works on it, so it
            // is closed here.
            if (_taskDocId != uint.MaxValue)
                DocMan.CloseDocument(_taskDocId);

            _exportManager.TaskChanged -= OnTasksChanged;
            _exportManager.PropertyChanged -= OnExportManagerPropertyChanged;

            if ((_model != null) && (_model.ExportModel != null))
                _model.ExportModel.PropertyChanged -= OnExportPropertyChanged;

            if (_exportView != null)
            {
                _exportView.Shutdown();
                _exportView = null;
            }

            base.Shutdown();
        }

        public void OnExportPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 1. ExportTabSelectIndex = 0
            //    a. ExportTabSelectIndex = 0-->1, do nothing (apply "DocPath") to export info model.
            //    b. ExportTabSelectIndex = 1-->0, call "RefreshDocument", which use "DocPath" to refresh export info model.
            // 2. ExportTabSelectIndex = 1
            //    a. ExportTabSelectIndex = 0-->1, but because "1" is valide, so call "RefreshBySelectTask" to update the view by selected export task.
            //    b. ExportTabSelectIndex = 1-->0, do nothing (apply "DocPath" to export info model.)
            if (e.PropertyName == "ExportTabSelectIndex")
            {
                // Index values other than 0 and 1 are ignored.
                switch (_model.ExportModel.ExportTabSelectIndex)
                {
                    case 1:
                        RefreshBySelectTask();
                        break;
                    case 0:
                        RefreshExportModel(true);
                        break;
                }
            }
        }

        /// <summary>
        /// resetTransformer also rewinds playback and re-applies the previewed transformer and
        /// preset, but only when both are set.
        /// </summary>
        private void RefreshExportModel(bool resetTransformer)
        {
            _model.ExportModel.IsInitializeDocument = true;
            _model.ExportModel.RefreshDocument(ExportEditorModelFactory.TargetDocument, true, ExportEditorModelFactory.IsNewDoc, ExportEditorModelFactory.SubProjectName);
            if (_exportView is Braveren.RenroTia.EditorComponents.Export.ExportView)
            {
                var ExportView = _exportView as Braveren.RenroTia.EditorComponents.Export.ExportView;
                ExportView.Refresh();

                if (resetTransformer)
                    ExportView.ResetVideoPlayPosition();

                // The service, the settings manager and the model all get the same transformer and
                // then the preset, in that order, so the preset applies to the chosen transformer.
                if ((ExportView.PreviewTransformId != OperatorId.Empty) && (ExportView.PreviewPreset != null) && resetTransformer)     // Meet the transformer and reset one time
                {
                    PublicInterface.Get<ITransformerService>().CurrentTransformer = ExportView.PreviewTransformId;
                    IExportSettingsManager ExportSettings = PublicInterface.Get<IExportSettingsManager>();
                    ExportSettings.SelectTransformer(ExportView.PreviewTransformId.Operator);
                    _model.ExportModel.ExecuteSelectTransformerCommand(ExportView.PreviewTransformId);
                    ExportSettings.SelectPreset(ExportView.PreviewPreset.PresetID);
                    _model.ExportModel.ExecuteApplyPresetCommand(ExportView.PreviewPreset);
                }
            }
            _model.ExportModel.IsInitializeDocument = false;
        }

        /// <summary>
        /// Loads the selected queue task's settings into the export model. It works on a copy of
        /// the task's source document so the queued task itself is left unchanged.
        /// </summary>
        private void RefreshBySelectTask()
        {
            IExportTask task = _exportManager.GetSelectedTask();
            if ((task == null) || (_exportView == null))
                return;

            // 1. get DocPath
            XmlDocument data = new XmlDocument();
            try
            {
                // Task data that is not valid XML leaves the view as it was.
                data.LoadXml(task.Data);
            }
            catch (Exception)
            {
                return;
            }
            // Expects a root element named TransformService. If there is none, the cast gives null
            // and the call throws.
            string DocPath = (data.SelectSingleNode("TransformService") as XmlElement).GetAttribute("DocPath");

            IDocumentManager DocMan = PublicInterface.Get<IDocumentManager>();

            // 2. close document already opened
            if (_taskDocId != uint.MaxValue)
                DocMan.CloseDocument(_taskDocId);

            // 3. open document by DocPath
            _taskDocId = DocMan.OpenDocument(DocPath, false);
            if (_taskDocId == uint.MaxValue)
                return;
            IDocument Doc = DocMan.GetDocument(_taskDocId);
            IObjectSnapshot DocObj = Doc.GetObject(Doc.RootObjectId);
            IExportCollection ExportCollection = (DocObj as IQueryInterface).As<IExportCollection>();
            // Transformer, parameters and preset are read before the task document is closed,
            // because the copy only stands for the source document.
            OperatorId TId = ExportCollection.Transformer;
            IOperatorProperty ParameterSet = ExportCollection.ParameterSet;
            IOperatorPreset Preset = ExportCollection.Preset;

            // 4. create a copy of document, so that the changes of document will not effect TaskManager
            uint copyId = DocMan.CopyDocument(ExportCollection.SourceDocumentId);
            DocMan.CloseDocument(_taskDocId);
            Doc = DocMan.GetDocument(copyId);
            _taskDocId = copyId;

            // 5. refresh ExportModel and ExportView
            _model.ExportModel.IsInitializeDocument = true;
            _model.ExportModel.RefreshDocument(Doc, false, false, null);
            if (_exportView is Braveren.RenroTia.EditorComponents.Export.ExportView)
                (_exportView as Braveren.RenroTia.EditorComponents.Export.ExportView).Refresh();

            // 6. select TransFormer
            PublicInterface.Get<ITransformerService>().CurrentTransformer = TId;
            IExportSettingsManager ExportSettingsMan = PublicInterface.Get<IExportSettingsManager>();
            ExportSettingsMan.SelectTransformer(TId.Operator);
            // Transformer first, then preset, then parameter set. Each step builds on the one
            // before, and the parameter set last overrides preset values.
            _model.ExportModel.ExecuteSelectTransformerCommand(TId);

            // 7. select "Preset"
            ExportSettingsMan.SelectPreset(Preset.PresetID);
            _model.ExportModel.ExecuteApplyPresetCommand(Preset);

            // 8. select "ParameterSet"
            _model.ExportModel.ExecuteApplyParameterSetCommand(ParameterSet.XML.OuterXml);
            
            _model.ExportModel.IsInitializeDocument = false;
        }

        /// <summary>
        /// Queue events may be raised off the UI thread. Send priority runs the handler ahead of
        /// other pending dispatcher work. Nothing is done when there is no Application.
        /// </summary>
        public void OnTasksChanged(object sender, ExportTaskChangedEventArgs e)
        {
            if (Application.Current == null)
                return;
            Dispatcher uiDispatcher = Application.Current.Dispatcher;
            if (uiDispatcher.CheckAccess())
            {
                OnTasksChangedUI(e);
            }
            else
            {
                uiDispatcher.BeginInvoke(DispatcherPriority.Send, new Action<ExportTaskChangedEventArgs>(OnTasksChangedUI), e);
            }
        }

        public void OnTasksChangedUI(ExportTaskChangedEventArgs e)
        {
            switch (e.ChangedType)
            {
                case ExportTaskChangedEventArgs.ChangeType.TaskRemoved:
                case ExportTaskChangedEventArgs.ChangeType.TaskAdded:
                    break;
                case ExportTaskChangedEventArgs.ChangeType.TaskUpdated:
                    // Only a change of selection reloads settings. Adding or removing tasks does
                    // not.
                    if (e.ChangedProperty == "Selected")
                        RefreshBySelectTask();
                    break;
            }
        }

        public void OnExportManagerPropertyChanged(object sender, ExportTaskManagerPropertyChangedEventArgs e)
        {
            if (Application.Current == null)
                return;
            Dispatcher uiDispatcher = Application.Current.Dispatcher;
            if (uiDispatcher.CheckAccess())
            {
                OnExportManagerPropertyChangedUI(e);
            }
            else
            {
                uiDispatcher.BeginInvoke(DispatcherPriority.Send, new Action<ExportTaskManagerPropertyChangedEventArgs>(OnExportManagerPropertyChangedUI), e);
            }
        }

        public void OnExportManagerPropertyChangedUI(ExportTaskManagerPropertyChangedEventArgs e)
        {
            // When processing ends the selected task may have changed, so it is reloaded, but only
            // while the queue tab is showing.
            if ((e.PropertyName == "IsProccessing") && (!_exportManager.IsProccessing) && (_model.ExportModel.ExportTabSelectIndex == 1))
                RefreshBySelectTask();
        }

        /// <summary>
        /// Returns the view name.
        /// </summary>
        public override string ViewName { get { return "ExportEditorView"; } }
        #region IExportEditorView Members
        #endregion
    }
}
