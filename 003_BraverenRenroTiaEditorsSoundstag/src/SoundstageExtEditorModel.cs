using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands.Sequence;

namespace Braveren.RenroTia.Editors.SoundstageExtEditor
{
    /// <summary>
    /// Drives one pass of the external selection tool: objData picks add or modify, the tool's
    /// events set a requested operation, and a timer applies it and shuts the editor down.
    /// </summary>
    public class SoundstageExtEditorModel : EditorModel, ISoundstageExtEditorModel
    {
        private enum PendingOperation
        {
            None,       // No pending operation
            AddClip,    // Add clip operation
            ModifyClip, // Modify clip operation
        }

        private enum RequestedOperation
        {
            None,       // No operation requested
            Select,     // Selection is complete
            Save,       // UI requested to save data
            Cancel,     // No data selected
        }

        /// <summary>
        /// Indicate if constructor has been successfully completed
        /// </summary>
        private readonly bool _isConstructed;

        /// <summary>
        /// SoundStage provider the model operates with
        /// </summary>
        private ISoundstageProvider _provider;

        /// <summary>
        /// Interval timer to request shutdown of external UI
        /// </summary>
        private DispatcherTimer _timer;

        /// <summary>
        /// To kick off external UI after the editor has been populated
        /// </summary>
        private DispatcherTimer _activeTimer;

        /// <summary>
        /// Indicate that external UI is activated
        /// </summary>
        private bool _extUiActive;

        /// <summary>
        /// Indicate operation to be performed after external UI is closed
        /// </summary>
        private PendingOperation _pendingOperation;

        /// <summary>
        /// Operation requested by external UI to be performed when external UI is closed
        /// </summary>
        private RequestedOperation _requestedOperation;

        /// <summary>
        /// SelectionTarget to be used in SetVariation when target is not specified
        /// </summary>
        private string _extUiTarget;

        /// <summary>
        /// SelectionCookie to be used in SetVariation
        /// </summary>
        private string _extUiCookie;

        /// <summary>
        /// Suggested or actual duration of the selection/variation
        /// </summary>
        private MTime _extUiDuration;

        /// <summary>
        /// Stores the errorhandler instance for this Model.
        /// </summary>
        private readonly IErrorHandler _errorHandler;

        /// <summary>
        /// Command registry to create commands
        /// </summary>
        private ICommandRegistry CmdReg { get; set; }

        /// <summary>
        /// Current variation (source snapshot)
        /// </summary>
        private ISoundstageVariation _currentVariation;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SoundstageExtEditorModel()
        {
            // Each missing service leaves _isConstructed false, and Initialize then shuts the
            // model down.
            _errorHandler = PublicInterface.Get<IErrorHandler>();
            if (_errorHandler == null)
            {
                Log.Trace(true, "Soundstage: Cannot get implementation of IErrorHandler");
                return;
            }

            CmdReg = PublicInterface.Get<ICommandRegistry>();
            if (CmdReg == null)
            {
                Log.Trace(true, "Soundstage: Cannot get implementation of ICommandRegistry");
                return;
            }

            DocumentManager = PublicInterface.Get<IDocumentManager>();
            if (DocumentManager == null)
            {
                Log.Trace(true, "Soundstage: Cannot get implementation of IDocumentManager");
                return;
            }

            // A short tick lets the tool's event handler return before deactivation and command
            // execution run on the dispatcher.
            _timer = new DispatcherTimer();
            _timer.Tick += OnTimer;
            _timer.Interval = TimeSpan.FromMilliseconds(100.0);

            _activeTimer = new DispatcherTimer();
            _activeTimer.Tick += OnActiveTimer;
            // One second delay before the tool starts, so it opens after the editor has been
            // populated.
            _activeTimer.Interval = TimeSpan.FromMilliseconds(1000.0);

            // Initial state
            _extUiActive = false;
            _pendingOperation = PendingOperation.None;
            _requestedOperation = RequestedOperation.None;

            CancelCommand = new ModelCommand(ExecuteCancelCommand, null);

            PropertyChanged += SoundstageExtEditorModel_PropertyChanged;

            _isConstructed = true;
        }

        public override string Name
        {
            get { return ProviderName; }
        }

        public override void Initialize(MVCInfo info)
        {
            if (!_isConstructed)
            {
                Shutdown();
                Log.Trace(true, "Soundstage: ExtEditor is not constructed properly");
                return;
            }

            // Default of 30 seconds, used until objData or the parent suggests a duration.
            _extUiDuration = new MTime(30.0);

            base.Initialize(info);
        }

        public override bool Shutdown()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Tick -= OnTimer;
            }

            if (_activeTimer != null)
            {
                _activeTimer.Stop();
            }

            ExtUiDeactivate();

            return base.Shutdown();
        }

        /// <summary>
        /// object to be edited.
        /// Overriding the default set property does triggure initialization-like code
        /// </summary>
        public override object objData
        {
            set
            {
                Log.Trace(false, "Soundstage ExtEditor: enter objData setter");
                // Setting the same object again is ignored, so LoadData and provider setup run
                // once per value.
                bool valueHasChanged = objData != value;
                if (valueHasChanged)
                {
                    Log.Trace(false, "Soundstage ExtEditor: objData is new - setting value");
                    base.objData = value;

                    try
                    {
                        Log.Trace(false, "Soundstage ExtEditor: objData setter - LoadData");
                        double duration;
                        // LoadData sets Document and _pendingOperation as side effects; any
                        // failure shuts the editor down.
                        _currentVariation = LoadData(value, out duration);
                        _extUiCookie = _currentVariation.SelectionCookie;
                        _extUiDuration = duration;

                        Log.Trace(false, "Soundstage ExtEditor: objData setter - InitializeProvider");
                        Provider = InitializeProvider(_currentVariation);
                    }
                    catch (Exception ex)
                    {
                        Log.Trace(true, "Soundstage ExtEditor: Cannot load data{0}{1}", Environment.NewLine, ex.Message);
                        Shutdown();
                        return;
                    }
                }
                else
                {
                    Log.Trace(false, "Soundstage ExtEditor: objData is old one - value has not been set");
                }
                Log.Trace(false, "Soundstage ExtEditor: objData setter - exiting setter normally");
            }
        }

        /// <summary>
        /// Execute command SetSoundstageVariation
        /// </summary>
        /// <param name="name">var name to apply, ignore if it is null or empty</param>
        public bool SetVariation(string name)
        {
            // Create command
            Log.Trace(false, "Soundstage ExtEditor: populating SetSoundstageVariationCommand with data:");
            var cmd = CmdReg.CreateCommand<ISetSoundstageVariationCommand>();

            // Command data
            IObjectSnapshot rootSnapshot = Document.GetObject(Document.RootObjectId);
            // When the document root is a variation, it is the target; otherwise the id comes from
            // objData, which must then be IObjectsInDocument.
            ISoundstageVariation currentVariation = rootSnapshot.Is<ISoundstageVariation>() ? rootSnapshot.As<ISoundstageVariation>() : null;
            if (currentVariation != null)
            {
                cmd.VariationId = Document.RootObjectId;
            }
            else
            {
                IObjectsInDocument extUiData = (IObjectsInDocument)objData;
                cmd.VariationId = extUiData.ObjectID;
            }
            Log.Trace(false, "Soundstage ExtEditor: Organization: " + Provider.Organization);
            cmd.Organization = Provider.Organization;
            Log.Trace(false, "Soundstage ExtEditor: SelectionCookie: " + _extUiCookie);
            cmd.SelectionCookie = _extUiCookie;
            Log.Trace(false, "Soundstage ExtEditor: Duration: " + _extUiDuration);
            cmd.DefaultDuration = _extUiDuration;

            string processedName;
            // Name priority: the argument, then the loaded variation's name, then the provider's
            // selection name.
            if (!string.IsNullOrEmpty(name))
            {
                processedName = name;
            }
            else if (!string.IsNullOrEmpty(_currentVariation.Name))
            {
                processedName = _currentVariation.Name;
            }
            else
            {
                processedName = Provider.SelectionName;
            }
            Log.Trace(false, "Soundstage ExtEditor: VariationName: " + processedName);
            cmd.VariationName = processedName;

            // Execute command
            Log.Trace(false, "Soundstage ExtEditor: executing command");
            return CommandSequence.Execute(cmd);
        }

        /// <summary>
        /// Execute command SequenceSetSoundstageVariation
        /// </summary>
        /// <param name="name">var name to apply, ignore if it is null or empty</param>
        public bool SetSequenceVariation(string name)
        {
            // Check if objData belongs to the root of current editor's document
            ID dstSequenceId = null;
            IObjectSnapshot root = Document.GetObject(Document.RootObjectId);
            // Only a sequence root or a project with at least one bucket gives a target sequence;
            // every other context uses SetVariation.
            if (root.Is<ISequence>())
            {
                // Editor context is clip document
                dstSequenceId = Document.RootObjectId;
            }
            else if (root.Is<IDVDProject>())
            {
                // Editor context is project document
                IDVDProject project = root.As<IDVDProject>();
                if (project.BucketCount > 0)
                {
                    // Uses the sequence of the first bucket only.
                    dstSequenceId = project.GetBucket(0).GetSequenceID();
                }
            }
            else
            {
                // Context is either Smart clip, or IBucket with linked sequence
                dstSequenceId = null;
            }

            // It is not allowed to edit Variation within sequence via refresh in document editor, most probably
            // it is not allowed to link sequences in the selection UI (for the first instance of the editor)
            // It this case use regular processing path
            if (dstSequenceId == null)
            {
                return SetVariation(name);
            }

            // Create command
            Log.Trace(false, "Soundstage ExtEditor: populating SequenceSetSoundstageVariationCommand with data:");
            var cmd = CmdReg.CreateCommand<ISequenceSetSoundstageVariationCommand>();

            // Command data
            cmd.VariationId = ((IObjectsInDocument)objData).ObjectID;

            // Sequence related data
            cmd.SetSequence(dstSequenceId);
            cmd.SetEditMode(SequenceEditMode.Clips);

            // Variation related data
            Log.Trace(false, "Soundstage ExtEditor: Organization: " + Provider.Organization);
            cmd.Organization = Provider.Organization;
            Log.Trace(false, "Soundstage ExtEditor: SelectionCookie: " + _extUiCookie);
            cmd.SelectionCookie = _extUiCookie;
            Log.Trace(false, "Soundstage ExtEditor: Duration: " + _extUiDuration);
            cmd.Duration = _extUiDuration;

            string processedName;
            if (!string.IsNullOrEmpty(name))
            {
                processedName = name;
            }
            else if (!string.IsNullOrEmpty(_currentVariation.Name))
            {
                processedName = _currentVariation.Name;
            }
            else
            {
                processedName = Provider.SelectionName;
            }
            Log.Trace(false, "Soundstage ExtEditor: VariationName: " + processedName);
            cmd.VariationName = processedName;

            // Execute command
            Log.Trace(false, "Soundstage ExtEditor: executing command");
            return CommandSequence.Execute(cmd);
        }

        /// <summary>
        /// Activate external UI
        /// </summary>
        public bool ExtUiActivate()
        {
            // Calling again while active does nothing, so handlers are never attached twice.
            if (_extUiActive) return true;

            // Cookie and duration go to the provider before activation so the tool opens on the
            // current selection.
            Provider.ExtUiRenderEnable = false;
            Provider.SelectionCookie = _extUiCookie;
            Provider.SelectionDuration = _extUiDuration;

            Provider.ExtUiSelectionComplete += OnExtUiSelect;
            Provider.ExtUiSaveRequest += OnExtUiSaveRequest;

            // If activation fails, the handlers are detached again so a later try starts clean.
            _extUiActive = Provider.ExtUiActivate(true);
            if (!_extUiActive)
            {
                Provider.ExtUiSelectionComplete -= OnExtUiSelect;
                Provider.ExtUiSaveRequest -= OnExtUiSaveRequest;
            }

            return _extUiActive;
        }

        /// <summary>
        /// Deactivate external UI
        /// </summary>
        public bool ExtUiDeactivate()
        {
            // Returns false when already inactive, without calling the provider.
            if (_extUiActive)
            {
                _extUiActive = false;
                Provider.ExtUiSelectionComplete -= OnExtUiSelect;
                Provider.ExtUiSaveRequest -= OnExtUiSaveRequest;

                return Provider.ExtUiDeactivate();
            }

            return false;
        }

        /// <summary>
        /// Notification about the selection has been made in external UI
        /// </summary>
        public void OnExtUiSelect(object sender, SoundstageSelectionEventArgs args)
        {
            // Sign of unpredictable behavior of asynchronous notifications.
            if (_extUiActive)
            {
                // A selection with no cookie, or with no add or modify pending, is treated as a
                // cancel.
                if (_pendingOperation == PendingOperation.None || string.IsNullOrEmpty(args.SelectionCookie))
                {
                    _requestedOperation = RequestedOperation.Cancel;
                }
                else
                {
                    _extUiTarget = args.TargetId;
                    _extUiCookie = args.SelectionCookie;
                    _extUiDuration = args.SelectionDuration;
                    _requestedOperation = RequestedOperation.Select;
                }

                // Start timer which will kick off deactivation procedure and
                // execution of the pending operation
                _timer.Start();
            }
        }

        /// <summary>
        /// Notification about user requesting data save and selection clean up
        /// </summary>
        public void OnExtUiSaveRequest(object sender, SoundstageSaveEventArgs args)
        {
            // Sign of unpredictable behavior of asynchronous notifications.
            if (_extUiActive)
            {
                // A save counts only with a display name, a cookie and an assigned duration;
                // otherwise the timer still runs with no operation, and the editor stays open.
                if (!string.IsNullOrEmpty(args.DisplayName) && !string.IsNullOrEmpty(args.SelectionCookie))
                {
                    if (args.DefaultDuration.IsAssigned)
                    {
                        _extUiTarget = args.DisplayName;
                        _extUiCookie = args.SelectionCookie;
                        _extUiDuration = args.DefaultDuration;
                        _requestedOperation = RequestedOperation.Save;
                    }
                }

                // Start timer which will kick off deactivation procedure and
                // execution of the pending operation
                _timer.Start();
            }
        }

        /// <summary>
        /// Start timer which will kick off external UI
        /// </summary>
        public void StartActiveTimer()
        {
            _activeTimer.Start();
        }

        /// <summary>
        /// Activate timer's event handler
        /// </summary>
        private void OnActiveTimer(object sender, EventArgs e)
        {
            // Stopped first so the tool is started only once per StartActiveTimer call.
            _activeTimer.Stop();
            ExtUiActivate();
        }

        /// <summary>
        /// Timer's event handler
        /// </summary>
        private void OnTimer(object sender, EventArgs e)
        {
            _timer.Stop();

            // The request is read and cleared before deactivation, so events during shutdown
            // cannot run it again.
            RequestedOperation requestedOperation = _requestedOperation;
            _requestedOperation = RequestedOperation.None;

            // The tool is closed before any command runs, whatever was requested.
            ExtUiDeactivate();

            if (requestedOperation == RequestedOperation.Select)
            {
                if (_pendingOperation == PendingOperation.AddClip)
                {
                    Log.Trace(false, "SoundstageExtEditorModel: OnTimer: started execution of AddClip");
                    if (ParentModel is INestedObjectEditorHost)
                    {
                        INestedObjectEditorHost host = ParentModel as INestedObjectEditorHost;
                        if (host != null)
                        {
                            Log.Trace(false, "SoundstageExtEditorModel: OnTimer: AddClip: saving clip data");
                            // The variation is saved before the document root is inserted into the
                            // host, so the inserted object holds the new selection.
                            SetVariation(null);

                            Log.Trace(false, "SoundstageExtEditorModel: OnTimer: AddClip: Target name is: " + host.HostName);
                            var objects = new List<ID>();
                            objects.Add(Document.RootObjectId);
                            bool result = host.InsertNewObject(objects);
                            Log.Trace(false, "SoundstageExtEditorModel: OnTimer: AddClip: Result of insert is " + result);
                        }
                    }
                }
                else if (_pendingOperation == PendingOperation.ModifyClip)
                {
                    // A Save request is handled in its own branch below.
                    SetSequenceVariation(Provider.SelectionName);
                }

                Shutdown();
            }
            else if (requestedOperation == RequestedOperation.Save)
            {
                SetVariation(_extUiTarget);
                Shutdown();
            }
            else if (requestedOperation == RequestedOperation.Cancel)
            {
                Shutdown();
            }
        }

        /// <summary>
        /// Load data to editor
        /// </summary>
        /// <param name="data">Data to initialize editor</param>
        /// <param name="duration">Duration of the variation/selection</param>
        /// <exception cref="System.InvalidOperationException">
        /// Several conditions cause exceptions to be thrown:
        /// <para>-if data is not IList(IDbObject) or IObjectsInDocument,</para>
        /// <para>-if data list is empty (for IList(IDbObject)),</para>
        /// <para>-if first item in the list is null (for IList(IDbObject)),</para>
        /// <para>-if first item in the list has null Record property (for IList(IDbObject)),</para>
        /// <para>-if document pointed by settings in record cannot be opened (for IList(IDbObject)),</para>
        /// <para>-if opened document has ISnapshot obtained from root ID that cannot be casted to ISoundstageVariation (for IList(IDbObject)),</para>
        /// <para>-if object referenced by IObjectsInDocument.ObjectID cannot be casted to ISoundstageVariation (for IObjectsInDocument)</para></exception>
        private ISoundstageVariation LoadData(object data, out double duration)
        {
            // A non-empty list of database objects means a new selection, so AddClip; an
            // IObjectsInDocument means an existing clip, so ModifyClip.
            if (data is IList<IDbObject> && ((IList<IDbObject>)data).Count > 0)
            {
                // insert new object into current document
                IDbObject target = ((IList<IDbObject>)data)[0];
                if (target != null && target.Record != null)
                {
                    // Open document from SoundStage Provider for initial window
                    // Regular processing cannot be used with other Guids
                    uint index = DocumentManager.OpenDocument(target.Record.Guid, false /*bAllowUpdate*/);
                    // uint.MaxValue from OpenDocument means the document could not be opened.
                    if (index != uint.MaxValue)
                    {
                        Document = DocumentManager.GetDocument(index);
                        ISoundstageVariation newVariation = Document.GetObject(Document.RootObjectId).As<ISoundstageVariation>();
                        if (newVariation != null)
                        {
                            // A duration suggested by the parent host wins over the variation's
                            // default.
                            if (!GetParentSuggestedDuration(out duration))
                            {
                                duration = newVariation.DefaultDuration;
                            }

                            _pendingOperation = PendingOperation.AddClip;
                            return newVariation;
                        }
                        else
                        {
                            throw new InvalidOperationException("Cannot init: iSnap.As<ISoundstageVariation>() is null");
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException("Cannot init: Document cannot be opened. Guid: " + target.Record.Guid);
                    }
                }
                else
                {
                    throw new InvalidOperationException("Cannot init. first IDbObject item in objData is null or its Record property is null");
                }
            }
            else if (data is IObjectsInDocument)
            {
                IObjectsInDocument extUiData = (IObjectsInDocument)
                    objData;
                Document = extUiData.Document;
                ISoundstageVariation variation = extUiData.Document.GetObject(extUiData.ObjectID).As<ISoundstageVariation>();
                if (variation == null)
                {
                    throw new InvalidOperationException("clip is not ISoundstageVariation");
                }

                // Three entries with a third that is set means the clip sits on a track, and its
                // duration comes from that track; otherwise the variation default is used.
                if (extUiData.AllObjects.Length == 3 && extUiData.AllObjects[2] != null)
                {
                    Log.Trace(false, "Opening SE from Timeline");
                    ITrack track = extUiData.Document.GetObject(extUiData.AllObjects[2]).As<ITrack>();
                    if (track == null)
                    {
                        throw new InvalidOperationException("clip is not ISoundstageVariation");
                    }
                    uint index = track.GetClipIndex(extUiData.ObjectID);
                    duration = track.GetDuration(index);
                }
                else
                {
                    Log.Trace(false, "Opening SE from Smart");
                    duration = variation.DefaultDuration;
                }

                _pendingOperation = PendingOperation.ModifyClip;
                return variation;
            }
            else
            {
                throw new InvalidOperationException("Cannot init. Expect objData as non-empty IList<IDbObject> or IObjectsInDocument");
            }
        }

        private void SoundstageExtEditorModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            double duration;

            // A new parent may suggest a new duration, which then replaces the current one.
            if (e.PropertyName == "ParentModel" && GetParentSuggestedDuration(out duration))
            {
                _extUiDuration = duration;
            }
        }

        /// <summary>
        /// Returns false and a fallback of 30 seconds when the parent is not a host or suggests no
        /// assigned duration.
        /// </summary>
        private bool GetParentSuggestedDuration(out double duration)
        {
            if (ParentModel is INestedObjectEditorHost)
            {
                MTime parentDuration = MTime.Unassigned;
                parentDuration = (ParentModel as INestedObjectEditorHost).GetSuggestedDuration();
                if (parentDuration.IsAssigned)
                {
                    duration = parentDuration;
                    return true;
                }
            }

            duration = 30.0;
            return false;
        }

        /// <summary>
        /// Initialize provider
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// Several conditions cause exceptions to be thrown:
        /// <para>-if ISoundstageService cannot be obtained via PublicInterface,</para>
        /// <para>-if ISoundstageProvider cannot be obtained from ISoundstageService (for particular ProviderID given by ISoundstageVariation)</para></exception>
        private static ISoundstageProvider InitializeProvider(ISoundstageVariation variation)
        {
            ISoundstageService service = PublicInterface.Get<ISoundstageService>();
            if (service == null)
            {
                throw new InvalidOperationException("Cannot get implementation of ISoundstageService");
            }

            ISoundstageProvider provider = service.GetProvider(variation.ProviderID);
            if (provider == null)
            {
                throw new InvalidOperationException("Cannot get provider from ISoundstageService. ProviderID: " + variation.ProviderID);
            }

            return provider;
        }

        public string Description
        {
            get { return "SoundstageExtEditor model"; }
        }

        public string ProviderName
        {
            get { return Provider.Name; }
        }

        public string UserViewPromptString
        {
            get
            {
                string strMessage;

                // Before the provider is set up, the prompt says whether it edits or selects;
                // after that, it shows the message for the provider state.
                if (Provider.State == SoundstageProviderState.OK)
                {
                    string strType;
                    if (_pendingOperation == PendingOperation.ModifyClip)
                    {
                        strType = StringTranslator.GetString("SoundStage.ExtUi.Edit");
                    }
                    else
                    {
                        strType = StringTranslator.GetString("SoundStage.ExtUi.Select");
                    }
                    strMessage = string.Format(StringTranslator.GetString("SoundStage.ExtUi.Prompt"), strType, Provider.Name);
                }
                else
                {
                    string strTemplate;
                    switch (Provider.State)
                    {
                        case SoundstageProviderState.InitFailed:
                            strTemplate = "SoundStage.ExtUi.InitFailed";
                            break;
                        case SoundstageProviderState.ExtUiAppNotValid:
                            strTemplate = "SoundStage.ExtUi.AppNotValid";
                            break;
                        case SoundstageProviderState.ExtUiPluginNotValid:
                            strTemplate = "SoundStage.ExtUi.PluginNotValid";
                            break;
                        case SoundstageProviderState.ExtUiAppCannotStart:
                            strTemplate = "SoundStage.ExtUi.AppCannotStart";
                            break;
                        case SoundstageProviderState.ExtUiActivationBadData:
                            strTemplate = "SoundStage.ExtUi.ActivationBadData";
                            break;
                        case SoundstageProviderState.ExtUiActivationFailed:
                        // Any state not listed falls back to the activation-failed message.
                        default:
                            strTemplate = "SoundStage.ExtUi.ActivationFailed";
                            break;
                    }
                    strMessage = string.Format(StringTranslator.GetString(strTemplate), Provider.Name);
                }

                return strMessage;
            }
        }

        public IDocument Document { get; private set; }

        public IDocumentManager DocumentManager { get; private set; }

        /// <summary>
        /// Always clean, because changes are written through commands, not kept in the model.
        /// </summary>
        public override bool Dirty
        {
            get { return false; }
        }

        private ISoundstageProvider Provider
        {
            get { return _provider; }

            set { _provider = value; }
        }

        #region Commands

        public ModelCommand CancelCommand
        {
            get; private set;
        }

        private void ExecuteCancelCommand(object parameter)
        {
            Shutdown();
        }

        #endregion Commands
    }
}
