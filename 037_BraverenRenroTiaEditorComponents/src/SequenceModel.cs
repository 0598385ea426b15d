/*
 * Holds the editing state of one timeline sequence and is the base that concrete timeline models
 * extend through an abstract track-structure hook and many virtual hooks. Assigning Document
 * subscribes to its Changed event. Each change is moved onto the UI dispatcher and run through
 * begin, core and end phases: these refresh the document, let overrides react, recompute trim
 * mode, video format and timeline extent, raise the view refresh events and then flush queued
 * actions. Edit actions go through DoEditAction, which wraps the overridable OnEditAction with
 * preview and post events and cancels simulations. It also vets drag data, opens nested editors
 * (including a 3D title path whose callback issues commands), and records a document version while
 * a montage template is edited so later changes can be purged when that editor closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using Braveren.TaltaNia.Commands.Sequence;
using PinnacleServices = Braveren.TaltaNia;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Subclasses must implement OnTrackStructureUpdate and can override the On... hooks. Those
    /// hooks are called from the document-change pipeline, the Sequence setter and the
    /// editor-opening code, so an override runs inside those flows and not on its own.
    /// </summary>
    public abstract class SequenceModel : CommandEnabledModel, IPublicInterface, IEditActions, IFeatureService
    {
        /// <summary>
        /// Read once in the constructor, where its feature checks fix the track limit. The later
        /// feature checks in this class go through the lazily fetched IsFeatureEnabled helper
        /// instead.
        /// </summary>
        protected IPixieHandler _pixie;
        /// <summary>
        /// The asset type ids below are resolved once by name from the asset database in the
        /// constructor. The drag-data checks compare them with each record's AssetType, so all of
        /// them must be resolved before any drag check runs.
        /// </summary>
        protected readonly uint _audioAssetType;
        protected readonly uint _videoAssetType;
        protected readonly uint _pictureAssetType;
        protected readonly uint _titleAssetType;
        protected readonly uint _transitionAssetType;
        protected readonly uint _filterAssetType;
        protected readonly uint _effectCompositionAssetType;
        protected readonly uint _dvdProjectType;
        protected readonly uint _dvdMenuType;
        protected readonly uint _movieBundleType;
        protected readonly uint _dvdBundleType;
        protected readonly uint _titleProjectAssetType;
        /// <summary>
        /// The current document. The Document setter moves the Changed subscription from the old
        /// document to the new one.
        /// </summary>
        IDocument _document;
        /// <summary>
        /// The sequence being edited. Its setter triggers format, track-structure and extent
        /// updates.
        /// </summary>
        ISequence _sequence;
        ITrackViewStructure _trackStructure;
        /// <summary>
        /// The nested editor that is open right now, or null. While it is set, OnDocumentChanged
        /// asks it through IsUpdateAllowed whether each change may be processed. Closing it
        /// triggers a full reprocess to catch up on anything that was skipped.
        /// </summary>
        IEditorModel _openedNestedEditor;

        /// <summary>
        /// Keyboard modifier flags. Each property setter calls its virtual hook first and then
        /// raises its property change.
        /// </summary>
        bool _keyboardModeAlt;
        bool _keyboardModeIns;
        bool _keyboardModeControl;
        bool _keyboardModeShift;
        /// <summary>
        /// Upper bound on tracks, fixed in the constructor from feature flags and exposed through
        /// MaxAllowedTracks.
        /// </summary>
        private readonly int _maxAllowedTracks;

        /// <summary>
        /// UInt32.MaxValue is the sentinel for "no montage-template version recorded". OpenEditor
        /// records a real version only when the field still holds this sentinel, and
        /// OnNestedEditorShuttingDown purges changes and resets it.
        /// </summary>
        private uint _montageTemplateBeginDocumentVersion = UInt32.MaxValue;

        /// <summary>
        /// The constructor does not touch a document or sequence. Those arrive later through the
        /// Document and Sequence setters, and document changes are only processed once UIDispatcher
        /// is assigned.
        /// </summary>
        public SequenceModel()
        {
            _pixie = PublicInterface.Get<IPixieHandler>();

            _projectSettings = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
            // Subscribes only when a project settings model is registered. Shutdown removes the
            // handler under the same null check.
            if (_projectSettings != null)
                _projectSettings.PropertyChanged += OnProjectSettingsPropertyChanged;

            _audioAssetType = AssetDbHelper.GetTypeId("Audio");
            _videoAssetType = AssetDbHelper.GetTypeId("Video");
            _pictureAssetType = AssetDbHelper.GetTypeId("Picture");
            _titleAssetType = AssetDbHelper.GetTypeId(TitleEditorAssetTypes.Title);
            _transitionAssetType = AssetDbHelper.GetTypeId("Transition");
            _filterAssetType = AssetDbHelper.GetTypeId("Filter");
            _effectCompositionAssetType = AssetDbHelper.GetTypeId(EffectCompositionModel.AssetTypeString);
            _dvdProjectType = AssetDbHelper.GetTypeId(DVDEditorAssetTypes.DVDProject);
            _dvdMenuType = AssetDbHelper.GetTypeId("DVDMenu");
            _titleProjectAssetType = AssetDbHelper.GetTypeId("TitleProject");
            _movieBundleType = AssetDbHelper.GetTypeId(ProjectFileTypes.ProjectBundleAssetName);
            _dvdBundleType = AssetDbHelper.GetTypeId(DVDEditorAssetTypes.DVDProjectBundleAssetName);

            // The first enabled feature in this chain wins, so later checks are ignored once one
            // matches. Example: if MultiTracksBeyondPA8nlp is off and MultiTrackVideoExpansion is
            // on, the limit is 24 whether or not EnableMoreThanThreeTracks is also on. With none
            // of the three enabled, the limit is 3.
            if (_pixie.IsFeatureEnabled(PixieFeatureenum.MultiTracksBeyondPA8nlp))
                _maxAllowedTracks = int.MaxValue;
            else if (_pixie.IsFeatureEnabled(PixieFeatureenum.MultiTrackVideoExpansion))
                _maxAllowedTracks = 24;
            else if (_pixie.IsFeatureEnabled(PixieFeatureenum.EnableMoreThanThreeTracks))
                _maxAllowedTracks = 6;
            else
                _maxAllowedTracks = 3;

            // Starts with no scroll state. Simulation change types are processed by default until
            // IsListenToSimulation is turned off.
            ScrollState = Api.ViewChangeStates.None;
            IsListenToSimulation = true;
        }
        #region Model overrides

        public virtual string Description
        {
            get { return "Sequence Model"; }
        }

        /// <summary>
        /// Accepts a drop only when every item passes. The payload must contain a DbObjectList with
        /// no DVD project, DVD menu, movie bundle or DVD bundle record. It must not hold project
        /// assets while the MediaExplorerComponentssup feature is off. And no item may have the low
        /// StatusFlags bit set. A single failing item rejects the whole list.
        /// </summary>
        public bool IsBrowserDragData(IDataObject data)
        {
            // The as-cast yields null both when the format is absent and when the payload has
            // another type. Either way the data is not treated as browser data.
            var dbObjectList = DataObjectHelper.GetData(data, DragDropFormats.DbObjectList) as IList<IDbObject>;
            if (dbObjectList == null)
            {
                return false;
            }

            // The feature state is read once, before the loop, through the IsFeatureEnabled
            // indexer keyed by the enum value's name.
            var mediaExplorerComponents = IsFeatureEnabled[PixieFeatureenum.MediaExplorerComponentssup.ToString()];

            foreach (var dbObject in dbObjectList)
            {
                if (dbObject.Record.AssetType == _dvdProjectType ||
                    dbObject.Record.AssetType == _dvdMenuType ||
                    dbObject.Record.AssetType == _movieBundleType ||
                    dbObject.Record.AssetType == _dvdBundleType)
                {
                    return false;
                }

                // Pixie28P 'off' breaks functionality: Project Files unable to export from asset manager or drag and drop into timeline when pixie 28P is 'off'
                if (!mediaExplorerComponents && AssetDbHelper.AssetTypeRegistry.IsProjectAsset(dbObject.Record.AssetType))
                {
                    // Indexing and filtering has been moved to the media browser, hiding the project files folder only means that we can't browser for project files.
                    // We leave the drag and drop as is, but simply filter out project files in this function.
                    return false;
                }
            }

            // This check runs only after every item has passed the type checks. If any item has
            // bit 1 of StatusFlags set, the drop is refused. The missing-media model may also be
            // asked to relink the entire list when its ShowRelinkNotification returns true. The
            // method returns false whether or not a relink happens.
            var firstOffline = dbObjectList.FirstOrDefault(obj => ((int)obj.Record.StatusFlags & 1) != 0);
            if (firstOffline != null)
            {
                var missingMedia = PublicInterface.Get<IMissingMediaModel>();
                if (missingMedia != null && missingMedia.ShowRelinkNotification())
                {
                    missingMedia.RelinkMedia(dbObjectList);
                }

                return false;
            }
            return true;
        }

        /// <summary>
        /// Requires every item to be a filter. Effect compositions pass whatever their record
        /// class. DbFxRecord and DbSubRecord items pass only with the filter asset type, and any
        /// other record class is refused. An empty list never enters the loop and yields true.
        /// </summary>
        public bool IsFilterDragData(IDataObject data)
        {
            var dbObjectList = DataObjectHelper.GetData(data, DragDropFormats.DbObjectList) as IList<IDbObject>;
            if (dbObjectList == null)
            {
                return false;
            }

            foreach (var dbObject in dbObjectList)
            {
                // Effect compositions are accepted before the record-class tests, so their record
                // class does not matter.
                if (dbObject.Record.AssetType == _effectCompositionAssetType)
                {
                    continue;
                }

                var dbFxRecord = dbObject.Record as DbFxRecord;
                if (dbFxRecord != null)
                {
                    if (dbFxRecord.AssetType != _filterAssetType)
                    {
                        return false;
                    }
                }
                else
                {
                    var dbSubRecord = dbObject.Record as DbSubRecord;
                    if (dbSubRecord == null)
                    {
                        return false;
                    }
                    if (dbSubRecord.AssetType != _filterAssetType)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Unlike the filter check, this returns true as soon as any single item is a transition,
        /// in either a DbFxRecord or a DbSubRecord. An empty list, or one with no transition,
        /// returns false.
        /// </summary>
        public bool IsTransitionDragData(IDataObject data)
        {
            IList<IDbObject> dbObjectList = DataObjectHelper.GetData(data, DragDropFormats.DbObjectList) as IList<IDbObject>;
            if (dbObjectList == null)
            {
                return false;
            }

            foreach (var dbObject in dbObjectList)
            {
                DbFxRecord dbFxRecord = dbObject.Record as DbFxRecord;
                if (dbFxRecord != null)
                {
                    if (dbFxRecord.AssetType == _transitionAssetType)
                    {
                        return true;
                    }
                }
                else
                {
                    DbSubRecord dbSubRecord = dbObject.Record as DbSubRecord;
                    if (dbSubRecord != null)
                    {
                        if (dbSubRecord.AssetType == _transitionAssetType)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Imports each dropped file path synchronously and returns the resulting database objects
        /// in drop order. If the payload has no FileDrop data, the list is empty. Files whose
        /// import leaves fileRecord null are skipped, so the result can be shorter than the dropped
        /// file list.
        /// </summary>
        public IList<IDbObject> GetExplorerDragData(IDataObject data)
        {
            //this class will track file system changes made in the browser and sometimes we need to access the part files of CUTs
            //(e.g. "Replace with file") before our track watch service notices the change. As a result we import the file first
            //so that information is already in the database before external models try to access the files.
            IList<IDbObject> dbObjectList = new List<IDbObject>();
            var importService = PublicInterface.Get<IAssetDbImport>();
            var assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            // autoConvert is false, so only data stored directly in the FileDrop format is
            // returned. Otherwise the result is null and the empty list is returned.
            string[] fileList = (string[])data.GetData(DataFormats.FileDrop, false);
            if (fileList != null)
            {
                foreach (string file in fileList)
                {
                    DbFileRecord fileRecord = null;

                    // ImportFile reports the imported record through the ref parameter. A null
                    // record after the call means nothing was imported for this path.
                    importService.ImportFile(file, false, ref fileRecord);
                    if (fileRecord != null)
                    {
                        dbObjectList.Add(assetDbQuery.GetDbObject(fileRecord.Id));
                    }
                }
            }
            return dbObjectList;
        }
        #endregion
        #region Project settings
        /// <summary>
        /// Set in the constructor from the public interface registry. It may be null, and every use
        /// here checks for that.
        /// </summary>
        protected IProjectSettingsInspectorControlPanelModel _projectSettings;
        public IProjectSettingsInspectorControlPanelModel ProjectSettings { get { return _projectSettings; } }

        /// <summary>
        /// IsStaticTrimMode is computed from IsDynamicTrimMode, so a change to that setting must
        /// re-raise it. It is re-raised only in trim mode, because outside trim mode
        /// IsStaticTrimMode is false no matter what the setting is.
        /// </summary>
        private void OnProjectSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsDynamicTrimMode" && IsTrimMode)
                OnPropertyChanged("IsStaticTrimMode");
        }

        #endregion Project settings
        #region TFP Mode Feature

        /// <summary>
        /// Returns true when, on any track, a clip starts less than one frame after the previous
        /// clip ends. Example with frame length 0.04: clip 0 ends at 5.00 and clip 1 begins at
        /// 5.00, so the gap is 0, which is below 0.04, giving true. A null sequence, empty tracks
        /// or only wider gaps give false.
        /// </summary>
        private bool CanRolling()
        {
            if (Sequence == null)
                return false;

            uint count = Sequence.GetTrackCount();

            for (uint i = 0; i < count; i++)
            {
                ITrack track = Sequence.GetTrack(i);

                uint clipCount = track.GetClipCount();
                for (uint j = 0; j < clipCount; j++)
                {
                    // The last clip of a track has no successor, so only pairs (j, j+1) are
                    // compared.
                    if (j + 1 < clipCount)
                    {
                        double nextClipIn = track.GetClipTime(j + 1, (uint)TimePropertyType.In);
                        double currentClipOut = track.GetClipTime(j, (uint)TimePropertyType.Out);
                        if ((MTime)(nextClipIn - currentClipOut) < VideoFormat.FrameLength)
                            return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Trim mode always clears the flag. Outside trim mode it is set in two cases: exactly one
        /// clip is selected while the Trim or Normal tool is active, or the Rolling tool is active
        /// and CanRolling finds a sub-frame gap. Each SelectedClipList access rescans every track,
        /// so this costs a full selection scan. The method runs when the edit tool changes and
        /// after each sequence change.
        /// </summary>
        private void RefreshIsTFPMode()
        {
            if (!IsTrimMode)
            {
                if (SelectedClipList != null && SelectedClipList.Count == 1 && (TimelineEditTool == TimelineEditTools.Trim || TimelineEditTool == TimelineEditTools.Normal))
                {
                    IsTFPMode = true;
                    return;
                }

                if (TimelineEditTool == TimelineEditTools.Rolling && CanRolling())
                {
                    IsTFPMode = true;
                    return;
                }
            }

            IsTFPMode = false;
        }

        #endregion

        #region Editor component
        /// <summary>
        /// These events forward navigation requests to the view. The On... raisers do nothing when
        /// nobody has subscribed.
        /// </summary>
        public event TimelineNavigateToDbGuidHandler NavigateToDbGuid;
        public event TimelineNavigateShowDbGuidInfoHandler NavigateShowDbGuidInfo;

        public void OnNavigateToDbGuid(Guid guid, MTime offset)
        {
            if (NavigateToDbGuid != null)
            {
                NavigateToDbGuid(guid, offset);
            }
        }

        public void OnNavigateShowDbGuidInfo(Guid guid, MTime offset)
        {
            if (NavigateShowDbGuidInfo != null)
            {
                NavigateShowDbGuidInfo(guid, offset);
            }
        }

        public event Action<IObjectsInDocument, PinnacleServices.Commands.Sequence.TransitionType> TransitionEdit;
        /// <summary>
        /// Handles only morphing transitions. It finds the sequence, track and clip among the
        /// edited objects, locates the clip's index, and reads its fade-in or fade-out transition.
        /// If that transition's video operator is the morphing effect, it opens a nested editor
        /// with the "MorphingTransition" hint and returns true. Every other outcome returns false
        /// so the caller can fall back to the TransitionEdit event.
        /// </summary>
        private bool EditMorphTransition(IObjectsInDocument objectInDocument, PinnacleServices.Commands.Sequence.TransitionType TransitionType)
        {
            IDocument document = objectInDocument.Document;
            ISequence sequence = null;
            ITrack track = null;
            IBaseClip clip = null;
            for (int i = 0; i < objectInDocument.AllObjects.Length; i++)
            {
                IObjectSnapshot pObjSnapshot = document.GetObject(objectInDocument.AllObjects[i]);
                if (pObjSnapshot != null)
                {
                    ISequence seqTmp = pObjSnapshot.As<ISequence>();
                    // Only the first sequence snapshot is kept. Later sequence snapshots fall
                    // through to the track and clip tests, and among tracks and clips the last
                    // match in AllObjects wins.
                    if (seqTmp != null && sequence == null)
                    {
                        sequence = seqTmp;
                        continue;
                    }
                    ITrack trackTmp = pObjSnapshot.As<ITrack>();
                    if (trackTmp != null)
                    {
                        track = trackTmp;
                        continue;
                    }
                    IBaseClip clipTmp = pObjSnapshot.As<IBaseClip>();
                    if (clipTmp != null)
                    {
                        clip = clipTmp;
                    }
                }
            }

            if (sequence == null || track == null || clip == null)
                return false;

            uint trackIndex;
            uint clipIndex;
            //这里的trackIndex和clipIndex是从index=0开始
            if (sequence.GetTrackAndIndex(clip.ObjectId, out trackIndex, out clipIndex) == false)
                return false;
            // The fade is read from the track found in the object list, at the clip index returned
            // by GetTrackAndIndex. FadeIn selects GetFadeIn; every other transition type selects
            // GetFadeOut.
            ITransition pTransition = (TransitionType == PinnacleServices.Commands.Sequence.TransitionType.FadeIn) ? track.GetFadeIn(clipIndex) : track.GetFadeOut(clipIndex);
            if (pTransition == null)
                return false;
            IOperatorProperty  pOpProperty = ((IAccessProperty)pTransition).GetProperty(SourceCategories.Video);
            if (pOpProperty != null)
            {
                if (pOpProperty.ID.Operator == JalreVia.MorphingTransitionEffectGUID)
                {
                    OpenEditor(trackIndex, clipIndex, pTransition.ObjectId, "MorphingTransition");
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Tries the morphing editor first. The TransitionEdit event is raised only when that
        /// attempt returns false.
        /// </summary>
        public void OnTransitionEdit(IObjectsInDocument objectInDocument, PinnacleServices.Commands.Sequence.TransitionType TransitionType)
        {
            if (!EditMorphTransition(objectInDocument, TransitionType))
            {
                if (TransitionEdit != null)
                    TransitionEdit(objectInDocument, TransitionType);
            }
        }

        /// <summary>
        /// Builds one set-transition-duration command and runs it through CommandSequence.
        /// bChanging becomes the command's Simulate flag. The edit mode is always WILDTRACK,
        /// whatever this model's EditMode is. If the command registry or the command cannot be
        /// obtained, the method returns without doing anything.
        /// </summary>
        public void EditTransitionDuration(PinnacleServices.Commands.Sequence.TransitionType type, ISequence sequence, MTime duration, uint trackIndex, uint clipIndex, bool bChanging)
        {
            ICommandRegistry commandRegistry = PublicInterface.Get<ICommandRegistry>();
            if (commandRegistry == null)
                return;

            ISequenceSetTransitionDurationCommand cmd = commandRegistry.CreateCommand<ISequenceSetTransitionDurationCommand>();
            if (cmd == null)
                return;

            cmd.ObjectIndex = clipIndex;
            cmd.TrackIndex = trackIndex;
            cmd.Type = type;
            cmd.Duration = duration;
            cmd.Simulate = bChanging;
            cmd.SetEditMode(SequenceEditMode.WILDTRACK);
            cmd.SetSequence(sequence.ObjectId);

            CommandSequence.Execute(cmd);
        }

        /// <summary>
        /// With several subscribers, a multicast Func returns the value of the last one invoked.
        /// With no subscriber, an empty list is returned.
        /// </summary>
        public event Func<IList<uint>> GetRecentTransitionCollection;
        public IList<uint> OnGetRecentTransitionCollection()
        {
            if (GetRecentTransitionCollection != null)
            {
                return GetRecentTransitionCollection();
            }

            return new List<UInt32>();
        }

        /// <summary>
        /// The convenience overloads default actionType to Do and parameter to null, then forward
        /// to the full DoEditAction.
        /// </summary>
        public IEditActionResult DoEditAction(EditActions action, EditActionType actionType)
        {
            return DoEditAction(action, actionType, null);
        }

        public IEditActionResult DoEditAction(EditActions action)
        {
            return DoEditAction(action, EditActionType.Do, null);
        }

        public IEditActionResult DoEditAction(EditActions action, EditActionParameterBase parameter)
        {
            return DoEditAction(action, EditActionType.Do, parameter);
        }

        /// <summary>
        /// Runs in this order: Preview event, simulation cancel on a Cancel request, the
        /// overridable OnEditAction, simulation cancel on failure, replacement of a null result,
        /// Post event. Because a null result is replaced with ErrorResult, callers and
        /// PostDoEditAction handlers never receive null.
        /// </summary>
        public IEditActionResult DoEditAction(EditActions action, EditActionType actionType, EditActionParameterBase parameter)
        {
            if (PreviewDoEditAction != null)
            {
                PreviewDoEditAction(action, actionType);
            }

            // cancel any running simulation when the action is cancelled
            if (actionType == EditActionType.Cancel && this.IsSimulationMode)
            {
                this.CancelSimulation();
            }

            IEditActionResult result = OnEditAction(action, actionType, parameter);
            // A Do or DisplayName step that yields no result or cannot be done must not leave a
            // running simulation behind, so the simulation is cancelled before the result goes
            // back.
            if (actionType == EditActionType.DisplayName || actionType == EditActionType.Do)
            {
                if (this.IsSimulationMode && (result == null || !result.CanDo))
                {
                    this.CancelSimulation();
                }
            }

            if (result == null)
            {
                result = EditActionResultBase.ErrorResult;
            }

            if (PostDoEditAction != null)
            {
                PostDoEditAction(action, actionType, result);
            }

            return result;
        }

        /// <summary>
        /// The base class handles no action and reports ErrorResult. Subclasses override this to
        /// perform real edits.
        /// </summary>
        protected virtual IEditActionResult OnEditAction(EditActions action, EditActionType actionType, EditActionParameterBase parameter)
        {
            return EditActionResultBase.ErrorResult;
        }

        public IEditActionResult CanDoEditAction(EditActions action, EditActionType actionType)
        {
            return CanDoEditAction(action, actionType, null);
        }

        public IEditActionResult CanDoEditAction(EditActions action)
        {
            return CanDoEditAction(action, EditActionType.Do, null);
        }

        /// <summary>
        /// Unlike DoEditAction, this raises no preview or post event and does not touch simulation
        /// state. The base OnCanEditAction reports SuccessResult even though the base OnEditAction
        /// fails every action.
        /// </summary>
        public IEditActionResult CanDoEditAction(EditActions action, EditActionType actionType, EditActionParameterBase parameter)
        {
            return OnCanEditAction(action, actionType, parameter);
        }

        protected virtual IEditActionResult OnCanEditAction(EditActions action, EditActionType actionType, EditActionParameterBase parameter)
        {
            return EditActionResultBase.SuccessResult;
        }

        public IEditActionResult DoEditActionHandleErrors(EditActions action)
        {
            return DoEditActionHandleErrors(action, EditActionType.Do, null);
        }

        public IEditActionResult DoEditActionHandleErrors(EditActions action, EditActionType actionType)
        {
            return DoEditActionHandleErrors(action, actionType, null);
        }

        /// <summary>
        /// When a Do action fails, the same action is re-sent as Cancel through DoEditAction, which
        /// raises the preview and post events again and cancels any simulation. The result's error
        /// processor then runs. Other action types return their result unchanged. result is never
        /// null here, because DoEditAction substitutes ErrorResult.
        /// </summary>
        public IEditActionResult DoEditActionHandleErrors(EditActions action, EditActionType actionType, EditActionParameterBase parameter)
        {
            IEditActionResult result = DoEditAction(action, actionType, parameter);

            if (!result.CanDo && actionType == EditActionType.Do)
            {
                // If we fail in a simulation, then cancel the simulation
                DoEditAction(action, EditActionType.Cancel, parameter);

                // Handle Error
                result.GetProcessor().ProcessError();
            }

            return result;
        }

        public event Action<EditActions, EditActionType> PreviewDoEditAction;
        public event Action<EditActions, EditActionType, IEditActionResult> PostDoEditAction;

        public event Action<IDocument, DocumentChangeType, IList<ObjectChangedInfo>> DocumentChanged;

        /// <summary>
        /// Clears the command sequence, the refresh events and the track structure. It then sets
        /// Document to null, which unsubscribes from the document, clears Sequence and raises
        /// OnSetDocument and the Document property change. Finally it detaches from project
        /// settings before the base shutdown. It always reports true.
        /// </summary>
        public override bool Shutdown()
        {
            CommandSequence = null;

            ViewRefreshEvent = null;
            GlobalRefreshEvent = null;
            RefreshItems = null;
            TrackStructure = null;
            Document = null;

            if (_projectSettings != null)
                _projectSettings.PropertyChanged -= OnProjectSettingsPropertyChanged;

            base.Shutdown();

            return true;
        }
        /// <summary>
        /// Records the editor so OnDocumentChanged consults it, then raises NestedEditorOpened.
        /// </summary>
        protected virtual void OnMyNestedEditorOpened(IEditorModel editor)
        {
            _openedNestedEditor = editor;
            if (NestedEditorOpened != null)
            {
                NestedEditorOpened(editor);
            }
        }

        /// <summary>
        /// Clears the recorded editor and raises NestedEditorClosed with this model as sender. It
        /// then reprocesses the document with null arguments, so the change type is None. This
        /// picks up changes that IsUpdateAllowed held back while the editor was open.
        /// </summary>
        protected virtual void OnMyNestedEditorClosed(IEditorModel editor, ModelShuttingDownEventArgs e)
        {
            _openedNestedEditor = null;

            if (NestedEditorClosed != null)
                NestedEditorClosed(this, e);

            OnDocumentChangedUIThread(_document, null);
        }

        /// <summary>
        /// The public pair only records or clears the editor and raises no events. Closing still
        /// reprocesses the document so the timeline catches up.
        /// </summary>
        public void OnNestedEditorOpened(IEditorModel editorModel)
        {
            _openedNestedEditor = editorModel;
        }
        public void OnNestedEditorClosed()
        {
            _openedNestedEditor = null;
            OnDocumentChangedUIThread(Document, null);
        }

        public event Action<IList<UInt32>> RefreshItems;
        public event Action<IEditorModel> NestedEditorOpened;
        public event EventHandler<ModelShuttingDownEventArgs> NestedEditorClosed;

        /// <summary>
        /// Set by OpenEditor and OpenMatchColorEditor before the editor model is requested. It is
        /// reset to null when the editor manager returns no editor.
        /// </summary>
        public IObjectsInDocument ObjectsToEdit { get; set; }

        public event EventHandler OpenMediaClip;

        /// <summary>
        /// Veto point for opening an editor. The base class allows every request.
        /// </summary>
        protected virtual bool OnCanOpenNestedEditor(uint trackIndex, uint clipIndex, ID effectID, string hint)
        {
            return true;
        }

        /// <summary>
        /// UInt32.MaxValue as clip index means no clip. GetObjectInDocument then targets the track
        /// itself.
        /// </summary>
        public void OpenEditor(uint trackIndex, ID effectID, string hint)
        {
            OpenEditor(trackIndex, UInt32.MaxValue, effectID, hint);
        }

        /// <summary>
        /// Queries the asset database for every record of the title type and returns the first fx
        /// record whose EffectGuid equals JalreVia.Title3DID. It returns null when the query finds
        /// nothing or no record matches. The callback inserts this object as the clip that extends
        /// a lengthened 3D title.
        /// </summary>
        private IDbObject GetDefault3DTitle()
        {
            IAssetDbQuery adQuery = PublicInterface.Get<IAssetDbQuery>();

            Guid title3D = JalreVia.Title3DID;
            uint title3DTypeId = AssetDbHelper.GetTypeId(TitleEditorAssetTypes.Title);

            // The XML query selects records whose DataType field equals the title type id.
            string queryString = "<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">" + title3DTypeId.ToString() + "</SELECT>";

            List<uint> title3DCollection = adQuery.Query(queryString);

            if (title3DCollection.Count > 0)
            {
                for (int i = 0; ((title3DCollection != null) && (i < title3DCollection.Count)); i++)
                {
                    // Each hit is checked again for asset type and record class, because only a
                    // DbFxRecord carries the EffectGuid being compared.
                    IDbObject title3DDbj = adQuery.GetDbObject(title3DCollection[i]);
                    if ((title3DDbj != null) && (title3DDbj.Record != null))
                    {
                        if (title3DDbj.Record.AssetType == title3DTypeId)
                        {
                            DbFxRecord title3DRecord = title3DDbj.Record as DbFxRecord;
                            if ((title3DRecord != null) && (title3DRecord.EffectGuid == title3D))
                            {
                                return title3DDbj;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Queued at Normal priority on the application dispatcher. It winds the command sequence
        /// back one step when there is anything to undo. The 3D title callback uses it to remove a
        /// newly inserted title when the external editor produced no output file.
        /// </summary>
        private void UndoInsertAcionAndUpdateUI()
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (CommandSequence.UndoCount > 0)
                {
                    CommandSequence.Wind(-1);
                }
            }));
        }

        /// <summary>
        /// Completion callback of the 3D title editor. It reads the output file as UTF-16 text and
        /// reads Duration and SaveFile from the settings XML. When SaveFile is given, a new library
        /// title is created from the output. Otherwise the output is written into the clip's
        /// initialization XML and applied by command on the UI thread, with extra commands when the
        /// duration changed, and the runtime is then recompiled. A missing output file for a newly
        /// inserted title undoes that insertion.
        /// </summary>
        private void Excute3DTitleCallBack(System.Object obj)
        {
            // The as-cast to a nullable struct unboxes the argument. Any other argument type gives
            // null and the callback does nothing.
            Excute3DTitleEditorParameter? excuteParam = obj as Excute3DTitleEditorParameter?;
            if (excuteParam != null)
            {
                if (File.Exists(excuteParam.Value.OutFile))
                {

                    FileStream fs = null;
                    try
                    {
                        // Opening can still fail if the file disappears between the Exists check
                        // and this call. That case returns without changes.
                        fs = new FileStream(excuteParam.Value.OutFile, FileMode.Open);
                    }
                    catch (FileNotFoundException noFile)
                    {
                        return;
                    }

                    double? updateDuration = null;
                    string title3dSaveFile = string.Empty;
                    try
                    {
                        XmlDocument setxMLDocument = new XmlDocument();
                        setxMLDocument.Load(excuteParam.Value.SettingsFile);
                        XmlElement element = setxMLDocument.FirstChild as XmlElement;

                        updateDuration = Convert.ToDouble(element.GetAttribute("Duration"));
                        title3dSaveFile = element.GetAttribute("SaveFile");
                    }
                    catch (FileNotFoundException noFile)
                    {
                        //if this happens, then do nothing
                    }
                    catch (XmlException emptyFile)
                    {
                        //if this happens, then do nothing
                    }
                    catch (FormatException formatException)
                    {
                        //if this happens, then do nothing
                    }
                    catch (OverflowException overflowException1)
                    {
                        //if this happens, then do nothing
                    }

                    // The whole output file is read into one buffer sized from its length,
                    // converted to int.
                    int FlLen = Convert.ToInt32(fs.Length);

                    Byte[] FlContent = new Byte[FlLen];

                    fs.Read(FlContent, 0, FlLen);

                    fs.Close();

                    // Encoding.Unicode decodes the bytes as UTF-16 little-endian text.
                    string newValue = Encoding.Unicode.GetString(FlContent);
                    if (!string.IsNullOrEmpty(title3dSaveFile))
                    {
                        IRichLibraryModel richLibrary = JalreVia.GetCurrentRichLibraryModel();
                        richLibrary.LibraryModel.Create3DTitle(newValue, title3dSaveFile, updateDuration.Value, excuteParam.Value);
                        return;
                    }

                    // The XPath is relative to the clip's initialization document carried in the
                    // parameter. Without a BinaryArchive node nothing is applied.
                    XmlNode node = excuteParam.Value.Doc.SelectSingleNode("InitializationData/BinaryArchive");
                    if (node != null)
                    {
                        node.InnerText = newValue;

                        // All command work runs later on the UI dispatcher. The closure captures
                        // the parameter, updateDuration and the text already written into the
                        // node.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                ISetInitialDataCommand cmd = CreateCommand<ISetInitialDataCommand>();
                                cmd.TargetObjectId = excuteParam.Value.ObjectID;
                                cmd.InitialData = excuteParam.Value.Doc.InnerXml;

                                // Prepare the position of subcommand Insert before sending the command
                                if (updateDuration != null && updateDuration.Value != excuteParam.Value.OrigionDuration)
                                {
                                    cmd.IsSubcommand = true;
                                    CommandSequence.Execute(cmd);
                                    Document.Refresh();

                                    MTime timeRange = new MTime(updateDuration.Value - excuteParam.Value.OrigionDuration.Value).Align((double)VideoFormat.FrameLength);

                                    // track and the clip's out time are read from the model's
                                    // current Sequence using the track and clip indices recorded
                                    // when the editor was launched.
                                    ITrack track = Sequence.GetTrack(excuteParam.Value.TrackIndex.Value);
                                    if (timeRange > (MTime)0.0)
                                    {
                                        IDbObject editedTitle = GetDefault3DTitle();
                                        if (editedTitle != null)
                                        {
                                            RecordInsertInfo info = new RecordInsertInfo(editedTitle.Record.Guid, (MTime)0.0, timeRange);

                                            ISequenceInsertCommand insertCmd = CreateCommand<ISequenceInsertCommand>();
                                            insertCmd.AddInsertInfo(info);
                                            insertCmd.SetSequence(GetSequence());

                                            insertCmd.Is3DEnable = IsFeatureEnabled[PixieFeatureenum.PixieF360MultiResolutionphx.ToString()];
                                            insertCmd.DeduceFormatFromFirstClip = ProjectSettings.IsUseFirstClipSettings;

                                            // Inserts into the existing track with video and audio
                                            // categories and no snapping. It uses the model's
                                            // EditMode and runs as a sub-command, followed by a
                                            // refresh so the adjust below sees the new layout.
                                            insertCmd.ReplaceExistingClip = false;
                                            insertCmd.Position = (MTime)track.GetClipTime(excuteParam.Value.ClipIndex.Value, (uint)TimePropertyType.Out);
                                            insertCmd.InsertNewTrack = false;
                                            insertCmd.Categories = Braveren.TaltaNia.Commands.Sequence.SourceCategories.Video | Braveren.TaltaNia.Commands.Sequence.SourceCategories.Audio;
                                            insertCmd.NewTrackName = string.Empty;
                                            insertCmd.TrackIndex = excuteParam.Value.TrackIndex.Value;
                                            insertCmd.SnapFrames = 0;

                                            insertCmd.AutoSnapFirstClip = false;

                                            insertCmd.SetEditMode(EditMode);
                                            insertCmd.IsSubcommand = true;
                                            CommandSequence.Execute(insertCmd);
                                            Document.Refresh();
                                        }
                                    }

                                    // The adjust starts one frame before the clip's current out
                                    // point and shifts by timeRange, which is negative when the
                                    // title got shorter. Example: out 10.0, frame 0.04, change
                                    // +2.0 give position 9.96 and shift 2.0. It is not marked as a
                                    // sub-command.
                                    ISequenceAdjustCommand adjustCmd = CreateCommand<ISequenceAdjustCommand>();
                                    adjustCmd.Position = new MTime((double)((MTime)track.GetClipTime(excuteParam.Value.ClipIndex.Value, (uint)TimePropertyType.Out) - VideoFormat.FrameLength));
                                    adjustCmd.Shift = timeRange;
                                    adjustCmd.TrackIndex = excuteParam.Value.TrackIndex.Value;
                                    adjustCmd.SetEditMode(EditMode);
                                    adjustCmd.SetSequence(GetSequence());
                                    adjustCmd.SnapFrames = 0;
                                    adjustCmd.TrimBoth = false;

                                    CommandSequence.Execute(adjustCmd);
                                }
                                else
                                {
                                    // With an unchanged or unreadable duration, only the
                                    // initial-data command runs.
                                    CommandSequence.Execute(cmd);
                                }

                                // Recompiling runs after every command path inside the dispatched
                                // action.
                                IRuntime runTime = PublicInterface.Get<IRuntime>();
                                runTime.Recompile();
                            }));
                    }
                } //end if (File.Exist())
                else
                {
                    // No output file means the editor produced nothing. Only a title inserted just
                    // for this editing session is removed again.
                    if (excuteParam.Value.IsNew3Dtitle)
                    {
                        UndoInsertAcionAndUpdateUI();
                    }
                }
            }   //endif (excuteParam != null)
        }

        /// <summary>
        /// Returns false unless the clip's database record is an fx record with the 3D title effect
        /// and has video initialization XML. It then copies the document, deletes the title's track
        /// from the copy, and saves the copy to an auto-named temp file as a background. It
        /// launches the external editor through JalreVia.Execute3DTitle with settings and parameter
        /// callbacks and returns that call's result.
        /// </summary>
        public bool TryOpen3DTitleEditor(uint trackIndex, uint clipIndex, string hint)
        {
            ITrack track = Sequence.GetTrack(trackIndex);
            IBaseClip baseClip = track.GetClip(clipIndex);
            IDbObject dbObj = (baseClip == null) ? null : SequenceHelper.GetClipDbObject(baseClip);

            // check first if this is a 3d Title:
            DbFxRecord record = (dbObj == null) ? null : dbObj.Record as DbFxRecord;
            if (record == null || record.EffectGuid != JalreVia.Title3DID)
            {
                return false;
            }

            var accessProperty = baseClip.As<IAccessProperty>();
            IOperatorInitializationData operatorInitializationData = accessProperty.GetInitializationData(SourceCategories.Video);
            if (operatorInitializationData == null || operatorInitializationData.XML == null)
            {
                return false;
            }

            // Both values are timeline times. Example: in 12.0 and out 17.0 give a duration of
            // 5.0, sent as Duration, with 12.0 sent as BGTimeOffset.
            double clipIn = track.GetClipTime(clipIndex, (uint)TimePropertyType.In);
            double duration = track.GetClipTime(clipIndex, (uint)TimePropertyType.Out) - clipIn;

            IDocumentManager docMgr = PublicInterface.Get<IDocumentManager>();
            // Working on a copy keeps the track deletion and the save away from the edited
            // document. The copy is closed whether or not the save succeeded.
            uint docId = docMgr.CopyDocument(this.Document.DocumentId);
            IDocument docCopy = docMgr.GetDocument(docId);
            string saveDocString = string.Empty;
            if (docCopy != null)
            {
                ISequence sequenceCopy = null;
                IObjectSnapshot docRootSnapshot = docCopy.GetObject(docCopy.RootObjectId);
                // For a DVD project the first bucket's sequence is used. A project without
                // buckets, or a root that is neither type, produces no background file.
                if (docRootSnapshot.Is<IDVDProject>())
                {
                    IDVDProject dvdProj = docRootSnapshot.As<IDVDProject>();
                    if (dvdProj.BucketCount > 0)
                    {
                        sequenceCopy = dvdProj.GetBucket(0).GetSequence();
                    }

                }
                else if (docRootSnapshot.Is<ISequence>())
                {
                    sequenceCopy = docRootSnapshot.As<ISequence>();
                }

                if (sequenceCopy != null)
                {
                    ISequenceDeleteTracksCommand deleteTrack = CreateCommand<ISequenceDeleteTracksCommand>();
                    deleteTrack.AddTrackIndex(trackIndex);
                    deleteTrack.SetSequence(sequenceCopy.ObjectId);
                    deleteTrack.SetEditMode(EditMode);
                    ExecuteCommand(deleteTrack, false, false);
                    docCopy.Refresh();

                    string ovrPath = Path.GetTempPath() + "temp3dtitle.axp";
                    ovrPath = FileUtil.AutonameFile(ovrPath);
                    // If the save fails, saveDocString stays empty and the BgDocFile attribute is
                    // left out.
                    if (docMgr.SaveDocument(docId, ovrPath, false, false, false))
                    {
                        saveDocString = ovrPath;
                    }
                }
                docMgr.CloseDocument(docId);
            }

            return JalreVia.Execute3DTitle(operatorInitializationData,
                                             (ref XmlElement settings) =>
                                             {
                                                 settings.SetAttribute("Duration", duration.ToString());
                                                 bool isStandard = VideoFormatPresets.IsStandard(VideoFormat);
                                                 bool isWideScreen21 = VideoFormatPresets.IsWideScreen21(VideoFormat);
                                                 // The check is done in order: "0" for a standard
                                                 // format, otherwise "2" for 21 widescreen, otherwise
                                                 // "1". A format that counts as standard gets "0"
                                                 // even if it would also count as 21 widescreen.
                                                 settings.SetAttribute("AspectRatio", (isStandard) ? "0" : (isWideScreen21 ? "2" : "1"));
                                                 settings.SetAttribute("Filter", StringTranslator.GetString("Titler.3DTitleProject") + "|*" + TitleEditorAssetTypes.TitleFileType);
                                                 IFolderSettingsInspectorControlPanelModel folderSettingsPanelModel = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
                                                 settings.SetAttribute("InitialDirectory", folderSettingsPanelModel.TitleFilesFolder);
                                                 settings.SetAttribute("FileName", JalreVia.GetNew3DTitleFileName());
                                                 if (!string.IsNullOrEmpty(saveDocString))
                                                 {
                                                     settings.SetAttribute("BgDocFile", saveDocString);
                                                 }
                                                 settings.SetAttribute("BGTimeOffset", clipIn.ToString());
                                             },
                                             (ref Excute3DTitleEditorParameter param) =>
                                             {
                                                 param.ObjectID = baseClip.ObjectId;
                                                 param.OrigionDuration = duration;
                                                 param.TrackIndex = trackIndex;
                                                 param.ClipIndex = clipIndex;
                                                 param.RecordId = record.Id;
                                                 // The callback reads this flag and undoes the
                                                 // insertion when the editor returns without an
                                                 // output file.
                                                 param.IsNew3Dtitle = hint == "InsertedNewObject";
                                             },
                                             Excute3DTitleCallBack);
        }

        /// <summary>
        /// Returns null for anything that is not an object in a document with a valid id. For a DVD
        /// menu it returns the type of the menu's page renderer object, and null when the menu has
        /// no valid renderer.
        /// </summary>
        private ObjectType? GetObjectType(object ObjData)
        {
            if (ObjData != null)
            {
                var data = ObjData as IObjectsInDocument;
                if (data == null || data.ObjectID == null || data.ObjectID.IsInvalid())
                    return null;

                var objSnapshot = data.Document.GetObject(data.ObjectID);
                if (objSnapshot.Is<IDVDMenu>())
                {
                    var dvdMenu = objSnapshot.As<IDVDMenu>();
                    if (dvdMenu.PageRendererId == null || dvdMenu.PageRendererId.IsInvalid())
                        return null;

                    objSnapshot = data.Document.GetObject(dvdMenu.PageRendererId);
                }

                return (ObjectType?)objSnapshot.ObjectType;
            }

            return null;
        }
        /// <summary>
        /// True only when an editor manager exists, the clip is a 2D title according to
        /// SequenceHelper, and the resolved object type is Title. OpenEditor then signals the view
        /// through a property change instead of opening a nested editor.
        /// </summary>
        public bool IsOpenTitler(uint trackIndex, uint clipIndex, ID effectID, string hint)
        {
            IEditorModelManager manager = PublicInterface.Get<IEditorModelManager>();
            if (manager != null)
            {
                ITrack track = Sequence.GetTrack(trackIndex);
                IBaseClip clip = clipIndex == UInt32.MaxValue ? null : track.GetClip(clipIndex);

                bool is2DTitle = SequenceHelper.Is2DTitle(clip);
                if (!is2DTitle)
                    return false;

                IObjectsInDocument objInDoc = GetObjectInDocument(track, clip, effectID, (MTime)ScrubberTime);

                ObjectType? objType = GetObjectType(objInDoc);
                if (objType == null)
                    return false;

                if (objType == ObjectType.Title)
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// Only the first matching editor factory is considered. If it is a media editor factory,
        /// OpenMediaClip is raised and true is returned, and no editor model is created here.
        /// </summary>
        public bool IsOpenMediaEditor(uint trackIndex, uint clipIndex, ID effectID, string hint)
        {
            IEditorModelManager manager = PublicInterface.Get<IEditorModelManager>();
            if (manager != null)
            {
                ITrack track = Sequence.GetTrack(trackIndex);
                IObjectsInDocument objInDoc = GetObjectInDocument(track, clipIndex == UInt32.MaxValue ? null : track.GetClip(clipIndex), effectID, (MTime)ScrubberTime);

                IList<IEditorModelFactory> factories = manager.GetMatchingEditors(objInDoc, hint);
                if (factories == null || factories.Count == 0)
                    return false;

                if (factories[0] is IMediaEditorModelFactory)
                {
                    if (OpenMediaClip != null)
                        OpenMediaClip(this, EventArgs.Empty);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Edits the sequence together with the selected video, still and sequence clips. It uses
        /// the "MatchColor" hint and shares this model's CommandSequence. Unlike OpenEditor it does
        /// not stop the player, call the veto hook or set a context navigation model. The editor is
        /// initialized if needed, hooked for shutdown, recorded as open and added to the parent.
        /// </summary>
        public void OpenMatchColorEditor(List<PipInfo> selectedClipList)
        {
            ObjectsToEdit = GetObjectInDocumentForMatchColorEditor(selectedClipList);

            IEditorModelManager manager = PublicInterface.Get<IEditorModelManager>();
            IEditorModel editorModel = manager.GetEditorModel(ObjectsToEdit, "MatchColor", CommandSequence);
            if (editorModel != null)
            {
                if (!editorModel.IsInitialized)
                    editorModel.Initialize();
                editorModel.ShuttingDown += new ModelShuttingDownEventHandler(OnNestedEditorShuttingDown);
                OnMyNestedEditorOpened(editorModel);
                ParentModel.AddNestedModel(editorModel);
            }
            else
                ObjectsToEdit = null;
        }

        /// <summary>
        /// Steps: stop the player, let the override veto, try the 3D title editor when no effect is
        /// given, and hand 2D titles to the view. Only then resolve the objects, normalize the hint
        /// and ask the editor manager. The same ShuttingDown hook and open bookkeeping as the match
        /// color path apply.
        /// </summary>
        public void OpenEditor(uint trackIndex, uint clipIndex, ID effectID, string hint)
        {
            IDesktop desktop = PublicInterface.Get<IDesktop>();
            desktop.StopPlayer();
            if (!OnCanOpenNestedEditor(trackIndex, clipIndex, effectID, hint))
                return;

            if (effectID == null && TryOpen3DTitleEditor(trackIndex, clipIndex, hint))
                return;

            if (IsOpenTitler(trackIndex, clipIndex, effectID, hint))
            {
                OnPropertyChanged("TryOpenTitler");
                return;
            }

            IEditorModelManager manager = PublicInterface.Get<IEditorModelManager>();

            if (manager != null)
            {
                // Open Editor
                GBMess gbOpenEditor = new GBMess(DebugUser.Perf.Misc.OpenEditor, "OpenEditor from Movie", TAUManager.TauMessResult, "OpenEditor");
                GBMess.DisposeOnIdle(gbOpenEditor);

                ITrack track = Sequence.GetTrack(trackIndex);
                ObjectsToEdit = GetObjectInDocument(track, clipIndex == UInt32.MaxValue ? null : track.GetClip(clipIndex), effectID, (MTime)ScrubberTime);

                IBaseClip clip = null;
                // The count check also filters out the UInt32.MaxValue no-clip sentinel. A clip
                // name ending in ".mcam", in any letter case, turns on the multi-camera view flag,
                // which OnNestedEditorShuttingDown clears.
                if (clipIndex < track.GetClipCount())
                {
                    clip = track.GetClip(clipIndex);
                    if (clip.Name.ToLower().EndsWith(".mcam"))
                        JalreVia.IsMultiCameraView = true;
                }

                // With an effect id, any hint not in the listed sets becomes "Effects". Examples:
                // "Color" becomes "Effects", null becomes "Effects", "Effects:Index2" stays
                // unchanged, "PanAndZoom" stays unchanged. Without an effect id the hint is never
                // changed.
                if (effectID != null && (hint != "Corrections") && (hint != "PanAndZoom") && (hint != "Video360") && (hint != "MontageTemplate") && (hint != "MotionTrack"))
                    if (hint == null || !hint.Contains("Effects:Index"))
                        if (hint != "MorphingTransition" && hint != "Motion3DTrack")
                            hint = "Effects";

                // The "SubTL" hint tries the OpenSubModel override first. The base returns false,
                // so the request falls through to the editor manager.
                if (hint == "SubTL")
                {
                    if (OpenSubModel(this.ObjectsToEdit, this.CommandSequence))
                    {
                        return;
                    }
                }

                IEditorModel editorModel = manager.GetEditorModel(ObjectsToEdit, hint, CommandSequence);
                if (editorModel != null)
                {
                    // Applies when a movie editor is opened on a montage template, identified by
                    // hint or by the clip's asset type. The current document version is recorded
                    // and protected the first time only. OnNestedEditorShuttingDown later purges
                    // everything after that version.
                    if (editorModel is IMovieEditorModel)
                    {
                        IDbObject dbCopy = (clip == null) ? null : SequenceHelper.GetClipDbObject(clip);
                        IAssetTypeRegistry registry = PublicInterface.Get<IAssetTypeRegistry>();
                        if (hint == "MontageTemplate" || (dbCopy != null && dbCopy.Record.AssetType == registry.GetTypeIdByName(ProjectFileTypes.ProjectMontageTemplateAssetName)))
                        {
                            if (_montageTemplateBeginDocumentVersion == UInt32.MaxValue)
                            {
                                _montageTemplateBeginDocumentVersion = Document.DocumentVersion;
                                Document.SetVersionProtection(_montageTemplateBeginDocumentVersion, true);
                            }
                        }
                    }

                    // The context navigation model comes from an override. The base supplies null.
                    editorModel.SetContextNavigationModel(GetContextNavigationModel(trackIndex, clipIndex), true);

                    if (!editorModel.IsInitialized)
                    {
                        using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "Initialize Model (" + editorModel.ToString() + ")"))
                        {
                            editorModel.Initialize();
                        }
                    }

                    editorModel.ShuttingDown += new ModelShuttingDownEventHandler(OnNestedEditorShuttingDown);
                    OnMyNestedEditorOpened(editorModel);
                    ParentModel.AddNestedModel(editorModel);
                }
                else
                    ObjectsToEdit = null;
            }
        }

        /// <summary>
        /// Override point for opening a sub-model. Returning true stops OpenEditor from asking the
        /// editor manager.
        /// </summary>
        protected virtual bool OpenSubModel(IObjectsInDocument ids, ICommandSequence commandSeqeuce)
        {
            return false;
        }

        /// <summary>
        /// Override point that supplies a navigation model for the nested editor. The base class
        /// returns null.
        /// </summary>
        protected virtual IModel GetContextNavigationModel(uint trackIndex, uint clipIndex)
        {
            return null;
        }

        /// <summary>
        /// The sequence id comes first, followed by the eligible selected clips in selection order,
        /// with a view time of 0. A selection entry whose track or clip cannot be found is skipped.
        /// </summary>
        private ObjectsInDocument GetObjectInDocumentForMatchColorEditor(List<PipInfo> selectedClipList)
        {
            List<ID> objectsForMatchColor = new List<ID>();
            objectsForMatchColor.Add(Sequence.ObjectId);

            foreach (PipInfo selectedClip in selectedClipList)
            {
                ITrack track = Sequence.GetTrack(selectedClip.TrackIndex);
                IBaseClip clip = track == null ? null : track.GetClip(selectedClip.ClipIndex);
                if (clip != null)
                {
                    if (clip.ObjectType == ObjectType.VideoClip || clip.ObjectType == ObjectType.Still || clip.ObjectType == ObjectType.Sequence)
                        objectsForMatchColor.Add(clip.ObjectId);
                }
            }
            return new ObjectsInDocument(Document, objectsForMatchColor.ToArray(), (MTime)0.0);
        }

        /// <summary>
        /// Builds the id list in a fixed order: the target (clip, or track when there is no clip),
        /// the effect when it is valid, the sequence, and the track again only when the target is a
        /// clip. Example: a clip with an effect gives [clip, effect, sequence, track]; a track with
        /// no effect gives [track, sequence].
        /// </summary>
        protected ObjectsInDocument GetObjectInDocument(ITrack track, IBaseClip clip, ID effectId, MTime view_time)
        {
            List<ID> idObjects = new List<ID>();

            ID trackClipID = clip != null ? clip.ObjectId : track.ObjectId;
            ID effectID = (effectId != null && !effectId.IsInvalid()) ? effectId : null;
            ID sequenceID = ((IObjectSnapshot)Sequence).ObjectId;
            ID otherTrackID = trackClipID != track.ObjectId ? track.ObjectId : null;

            idObjects.Add(trackClipID);

            if (effectID != null)
                idObjects.Add(effectID);

            idObjects.Add(sequenceID);

            if (otherTrackID != null)
                idObjects.Add(otherTrackID);

            return new ObjectsInDocument(Document, idObjects.ToArray(), view_time);
        }

        /// <summary>
        /// Unhooks itself so each editor is handled once. For movie editors it clears the
        /// multi-camera flag when the editor's FilePath ends in ".mcam". It purges document
        /// versions from the recorded montage version to the current one, lifts protection and
        /// restores the sentinel. It then runs the closed notifications and reprocesses the
        /// document.
        /// </summary>
        private void OnNestedEditorShuttingDown(object sender, ModelShuttingDownEventArgs e)
        {
            (sender as IEditorModel).ShuttingDown -= new ModelShuttingDownEventHandler(OnNestedEditorShuttingDown);

            if (sender is IMovieEditorModel)
            {
                IEditorModel editorModel = sender as IEditorModel;
                if (editorModel.FilePath != null && editorModel.FilePath.ToLower().EndsWith(".mcam"))
                    JalreVia.IsMultiCameraView = false;

                if (_montageTemplateBeginDocumentVersion != UInt32.MaxValue)
                {
                    Document.PurgeBetween(_montageTemplateBeginDocumentVersion, Document.DocumentVersion);
                    Document.SetVersionProtection(_montageTemplateBeginDocumentVersion, false);
                    _montageTemplateBeginDocumentVersion = UInt32.MaxValue;
                }
            }

            OnMyNestedEditorClosed(sender as IEditorModel, e);
            OnDocumentChangedUIThread(_document, null);
        }

        /// <summary>
        /// Actions queued here run after the current change processing.
        /// EndDocumentChangesProcessing posts each one to UIDispatcher and then clears the list. An
        /// example is RefreshView, queued by OnSequenceChanged after a format change.
        /// </summary>
        private readonly List<Action> _docChangedActions = new List<Action>();
        /// <summary>
        /// The setter only stores the value. It does not protect or purge document versions the way
        /// OpenEditor and the shutdown handler do.
        /// </summary>
        public uint MontageTemplateBeginDocumentVersion
        {
            get { return _montageTemplateBeginDocumentVersion; }
            set
            {
                if (_montageTemplateBeginDocumentVersion != value)
                {
                    _montageTemplateBeginDocumentVersion = value;
                }
            }
        }

        public void PostDocumentChangedAction(Action action)
        {
            _docChangedActions.Add(action);
        }

        public void UnhookDocumentChanges()
        {
            if (_document != null)
            {
                _document.Changed -= OnDocumentChanged;
            }
        }

        /// <summary>
        /// Removing before adding keeps repeated calls from subscribing twice, since removing a
        /// handler that is not subscribed does nothing. forceRefresh reprocesses right away with
        /// null change arguments.
        /// </summary>
        public void HookDocumentChanges(bool forceRefresh)
        {
            if (_document != null)
            {
                _document.Changed -= OnDocumentChanged;
                _document.Changed += OnDocumentChanged;

                if (forceRefresh)
                {
                    OnDocumentChangedUIThread(_document, null);
                }
            }
        }

        /// <summary>
        /// Drops the change when the open nested editor disallows it or when no UI dispatcher has
        /// been assigned yet. Otherwise the change is processed directly on the UI thread, or
        /// posted at Send priority from another thread so it runs before lower-priority work.
        /// </summary>
        private void OnDocumentChanged(object sender, DocumentChangedEventArgs changedArgs)
        {
            if (_openedNestedEditor != null && !_openedNestedEditor.IsUpdateAllowed(changedArgs))
            {
                return;
            }

            ResDebug.wPrintf(RD.User, RD.Refresh, "OnDocumentChanged \n");
            if (_dispatcher == null)
                return;

            var document = sender as IDocument;
            if (_dispatcher.CheckAccess())
            {
                OnDocumentChangedUIThread(document, changedArgs);
            }
            else
            {
                _dispatcher.BeginInvoke(DispatcherPriority.Send, new Action<IDocument, DocumentChangedEventArgs>(OnDocumentChangedUIThread), document, changedArgs);
            }
        }

        /// <summary>
        /// Each track list change in the custom change info goes to OnTrackChange, and the results
        /// are OR-ed together. A SequenceProperties change re-reads the video format and queues a
        /// view refresh if it changed. Trim mode is re-read from the model's Sequence, not from the
        /// snapshot, and the TFP mode is re-evaluated. A true return makes the caller rebuild track
        /// structure and extents.
        /// </summary>
        protected virtual bool OnSequenceChanged(IObjectSnapshot snapshot, ObjectChangedInfo info)
        {
            bool changed = false;

            if (info.CustomChangeInfo != null)
            {
                foreach (SequenceChangeInfo seqInfo in info.CustomChangeInfo)
                {
                    if (seqInfo.Changes != null)
                    {
                        foreach (ListElementChangeInfo changeInfo in seqInfo.Changes)
                        {
                            changed |= OnTrackChange(changeInfo);
                        }
                    }
                }
            }

            ObjectChangeType changeType = info.ChangeType;
            if (changeType == ObjectChangeType.SequenceProperties)
            {
                if (UpdateGetVideoFormat())
                {
                    PostDocumentChangedAction(new Action(RefreshView));
                }
            }

            IsTrimMode = Sequence.IsTrimMode();
            RefreshIsTFPMode();

            return changed;
        }

        /// <summary>
        /// Adds and removes that carry child list changes update the timeline extent immediately
        /// but report false. Modified, moved and moved-modified changes report true so the caller
        /// rebuilds the track structure.
        /// </summary>
        protected virtual bool OnTrackChange(ListElementChangeInfo changeInfo)
        {
            switch (changeInfo.ChangeType)
            {
                case ListElementChangeType.Added:
                case ListElementChangeType.Removed:
                    if (changeInfo.ChildListChanges != null)
                    {
                        UpdateSequenceStartEnd();
                    }
                    break;
                case ListElementChangeType.Modified:
                case ListElementChangeType.Moved:
                case ListElementChangeType.MovedModified:
                    return true;
            }
            return false;
        }

        #region Timeline Start, End, etc.

        /// <summary>
        /// Both constants are in the same time units as SequenceEnd. GetTimelineEnd uses them to
        /// give a short sequence a fixed minimum length and to add extra room after a longer one.
        /// </summary>
        public static double MinTimelineLength
        {
            get { return 300.0; }
        }

        public static double AddTimelineLength
        {
            get { return 120.0; }
        }

        public int MaxAllowedTracks
        {
            get { return _maxAllowedTracks; }
        }

        #endregion Timeline Start, End, etc.

        #region view, register, update

        /// <summary>
        /// Exact inequality decides whether anything is stored at all. AreClose then decides which
        /// of Start and End get events, while TimelineLength is raised whenever the values were
        /// stored. So a tiny difference updates the fields and raises only TimelineLength.
        /// </summary>
        protected void SetTimelineStartEnd(double start, double end)
        {
            if (start != _timelineStart || end != _timelineEnd)
            {
                bool startChanged = !DoubleUtil.AreClose(_timelineStart, start);
                bool endChanged = !DoubleUtil.AreClose(_timelineEnd, end);

                _timelineStart = start;
                _timelineEnd = end;

                if (startChanged)
                    OnPropertyChanged("TimelineStart");

                if (endChanged)
                    OnPropertyChanged("TimelineEnd");

                OnPropertyChanged("TimelineLength");
            }
        }

        private double _timelineStart;
        private double _timelineEnd;
        private double _sequenceEnd;

        public double TimelineStart { get { return _timelineStart; } }
        public double TimelineLength { get { return TimelineEnd - TimelineStart; } }
        public double TimelineEnd { get { return _timelineEnd; } }
        public double SequenceEnd
        {
            get { return _sequenceEnd; }
            set
            {
                if (_sequenceEnd != value)
                {
                    _sequenceEnd = value;
                    OnPropertyChanged("SequenceEnd");
                }
            }
        }

        public bool GetRange(out MTime start, out MTime end)
        {
            return Sequence.GetActiveRange(out start, out end);
        }

        /// <summary>
        /// Asks the sequence which clip indices on the track lie between the scrubber time and that
        /// time varied upward. True only when the range holds at least one index and the first
        /// index is the requested clip.
        /// </summary>
        public bool IsClipUnderScrubber(uint trackIndex, uint clipIndex)
        {
            uint u_start, u_end;
            Sequence.GetRange(trackIndex, (MTime)ScrubberTime, new MTime(ScrubberTime).VariedUp(), out u_start, out u_end);
            if (u_end - u_start <= 0)
                return false;

            return (u_start == clipIndex);
        }

        /// <summary>
        /// Scans from the start of the track. UInt32.MaxValue means the track has no selected clip.
        /// </summary>
        protected uint GetFirstSelectedClipIndex(uint trackIndex)
        {
            ITrack track = Sequence.GetTrack(trackIndex);
            uint clipCount = track.GetClipCount();
            for (uint i = 0; i < clipCount; i++)
            {
                if (track.IsSelected(i))
                    return i;
            }
            return UInt32.MaxValue;
        }

        /// <summary>
        /// No selection returns positive infinity, so taking the minimum across tracks ignores this
        /// track.
        /// </summary>
        protected MTime GetFirstSelectedClipStart(uint trackIndex)
        {
            uint u_index = GetFirstSelectedClipIndex(trackIndex);
            ITrack track = Sequence.GetTrack(trackIndex);
            if (u_index == UInt32.MaxValue)
                return MTime.PInfinity;

            return track.GetRecIn(u_index);
        }

        /// <summary>
        /// The signed counter allows counting down to index 0. An empty track returns the sentinel
        /// before the loop.
        /// </summary>
        protected uint GetLastSelectedClipIndex(uint trackIndex)
        {
            ITrack track = Sequence.GetTrack(trackIndex);
            int clipCount = (int)track.GetClipCount();
            if (clipCount == 0)
                return UInt32.MaxValue;

            for (int i = clipCount - 1; i >= 0; i--)
            {
                if (track.IsSelected((uint)i))
                    return (uint)i;
            }

            return UInt32.MaxValue;
        }

        /// <summary>
        /// The end is the record-in time plus the duration of the last selected clip. No selection
        /// returns negative infinity, so taking the maximum ignores this track.
        /// </summary>
        protected MTime GetLastSelectedClipEnd(uint trackIndex)
        {
            uint u_index = GetLastSelectedClipIndex(trackIndex);
            ITrack track = Sequence.GetTrack(trackIndex);
            if (u_index == UInt32.MaxValue)
                return MTime.MInfinity;

            return track.GetRecIn(u_index) + track.GetDuration(u_index);
        }

        /// <summary>
        /// Returns the union of selections across tracks. Example: track 0 selected from 2 to 5 and
        /// track 1 from 4 to 9 give 2 to 9. With nothing selected anywhere it returns false,
        /// leaving start at positive infinity and end at negative infinity.
        /// </summary>
        public bool GetSelectionStartEnd(out MTime start, out MTime end)
        {
            uint numTracks = Sequence.GetTrackCount();
            start = MTime.PInfinity;
            end = MTime.MInfinity;

            for (uint i = 0; i < numTracks; i++)
            {
                MTime selectStart = GetFirstSelectedClipStart(i);
                MTime selectEnd = GetLastSelectedClipEnd(i);

                if (selectStart < start)
                    start = selectStart;
                if (selectEnd > end)
                    end = selectEnd;
            }

            return start != MTime.PInfinity;
        }


        /// <summary>
        /// Recomputes the extents first so the returned value reflects the sequence as it is now.
        /// </summary>
        public double GetCurrentSequenceEnd()
        {
            UpdateSequenceStartEnd();    // update TimelineStart, TimelineEnd and SequenceEnd
            return this.SequenceEnd;
        }

        /// <summary>
        /// The start stays at 0 unless the sequence reaches below 0, and the sequence end never
        /// goes below 0. An empty sequence (min not below max) gives 0 and 0. While the document is
        /// simulating, the timeline end may grow but keeps its previous value rather than
        /// shrinking.
        /// </summary>
        private void UpdateSequenceStartEnd()
        {
            double newStart = 0.0;
            double newSequenceEnd = 0.0;

            if (Sequence != null)
            {
                MTime min, max;
                Sequence.GetMinMax(out min, out max);

                if (min < max)
                {
                    if (min < (MTime)newStart)
                        newStart = (double)min;
                    if (max > (MTime)newSequenceEnd)
                        newSequenceEnd = (double)max;
                }
            }

            SequenceEnd = newSequenceEnd;

            double newTimelineEnd = GetTimelineEnd();
            if (IsDocumentSimulating)
                if (newTimelineEnd < TimelineEnd)
                    newTimelineEnd = TimelineEnd;

            SetTimelineStartEnd(newStart, newTimelineEnd);
        }

        /// <summary>
        /// Example: a sequence end of 100 gives 300. An end of exactly 300 is not below the minimum
        /// and gives 420, and 450 gives 570. Subclasses can replace this rule.
        /// </summary>
        protected virtual double GetTimelineEnd()
        {
            double timelineEnd = SequenceEnd;
            if (timelineEnd < MinTimelineLength)
            {
                timelineEnd = MinTimelineLength;
            }
            else
            {
                timelineEnd += AddTimelineLength;
            }

            return timelineEnd;
        }

        public virtual void OnTrackMetaDataRestore(ITrackViewStructure track, uint trackIndex)
        {
        }
        #endregion view, register, update

        #region Document and Sequence Updates

        /// <summary>
        /// The export command's can-execute state is re-evaluated before any other check, even
        /// without a sequence. Simulation change types are skipped when IsListenToSimulation is
        /// off. Document.Refresh returns the changed objects, which pass through the begin, core
        /// and end phases in that order. Null arguments mean change type None.
        /// </summary>
        private void OnDocumentChangedUIThread(IDocument senderDocument, DocumentChangedEventArgs changedArgs)
        {
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "SequenceModel.DocumentChanged"))
            {
                var exportModelFactory = PublicInterface.Get<IExportEditorModelFactory>();
                if (exportModelFactory != null && exportModelFactory.OpenExportModelCommand != null)
                    ((ModelCommand)exportModelFactory.OpenExportModelCommand).OnCanExecuteChanged();

                if (Sequence == null || Document == null)
                    return;

                DocumentChangeType changeType = changedArgs == null ? DocumentChangeType.None : changedArgs.ChangeType;

                if (!IsListenToSimulation && (changeType == DocumentChangeType.SequenceSimulation || changeType == DocumentChangeType.Modifed_Simulate))
                    return;

                // Starts false here. Only an EndDocumentChangesProcessingOverride can raise it,
                // through its ref parameter.
                bool bForceRefresh = false;
                var changedInfos = Document.Refresh();

                BeginDocumentChangesProcessing(changeType, changedInfos);
                DocumentChangesProcessingCore(changeType, changedInfos);
                EndDocumentChangesProcessing(changeType, changedInfos, bForceRefresh);
            }
        }

        /// <summary>
        /// Set by the begin phase from each change type. UpdateSequenceStartEnd reads it to keep
        /// the timeline from shrinking during simulations.
        /// </summary>
        private bool _isDocumentSimulating;
        public bool IsDocumentSimulating
        {
            get { return _isDocumentSimulating; }
            set
            {
                if (_isDocumentSimulating != value)
                {
                    _isDocumentSimulating = value;
                    OnPropertyChanged("IsDocumentSimulating");
                }
            }
        }

        protected virtual void BeginDocumentChangesProcessingOverride(DocumentChangeType changeType, IList<ObjectChangedInfo> changedInfos)
        {
        }

        private bool _isListenToSimulation;
        public bool IsListenToSimulation
        {
            get { return _isListenToSimulation; }
            set
            {
                if (_isListenToSimulation != value)
                {
                    _isListenToSimulation = value;

                    OnPropertyChanged("IsListenToSimulation");
                }
            }
        }

        /// <summary>
        /// Marks the two simulation change types as simulating and every other type as not
        /// simulating. It then lets the override see the change before the core phase runs.
        /// </summary>
        private void BeginDocumentChangesProcessing(DocumentChangeType changeType, IList<ObjectChangedInfo> changedInfos)
        {
            if (changeType == DocumentChangeType.SequenceSimulation || changeType == DocumentChangeType.Modifed_Simulate)
            {
                IsDocumentSimulating = true;
            }
            else
            {
                IsDocumentSimulating = false;
            }

            BeginDocumentChangesProcessingOverride(changeType, changedInfos);
        }

        protected virtual void DocumentChangesProcessingCoreOverride(DocumentChangeType changeType, IList<ObjectChangedInfo> changedInfos)
        {
        }

        /// <summary>
        /// The override runs before this class's own handling. Each changed object that
        /// GetSequenceFromObject maps to a sequence goes to OnSequenceChanged. If any of them
        /// reports a track change, the track structure and extents are rebuilt once after the loop.
        /// </summary>
        private void DocumentChangesProcessingCore(DocumentChangeType changeType, IList<ObjectChangedInfo> changedInfos)
        {
            DocumentChangesProcessingCoreOverride(changeType, changedInfos);

            bool sequenceChanged = false;
            foreach (ObjectChangedInfo changeInfo in changedInfos)
            {
                IObjectSnapshot snapshot = Document.GetObject(changeInfo.ObjectId);
                if (snapshot != null)
                {
                    ISequence sequence = GetSequenceFromObject(snapshot);
                    if (sequence != null)
                        sequenceChanged |= OnSequenceChanged(sequence, changeInfo);
                }
            }

            if (sequenceChanged)
            {
                // assume changes in trackstructure if the Sequence changes
                OnTrackStructureUpdate();
                UpdateSequenceStartEnd();
            }
        }

        protected virtual void EndDocumentChangesProcessingOverride(DocumentChangeType changeType, IList<ObjectChangedInfo> changedInfos, ref bool bForceRefresh)
        {
        }

        /// <summary>
        /// Maps the change type to a view state. It refreshes the views when there are changed
        /// objects or the type is Modified or Refresh, and runs the simulation refresh only for
        /// SequenceSimulation. It then flushes the queued actions and raises DocumentChanged last,
        /// after the views are updated.
        /// </summary>
        private void EndDocumentChangesProcessing(DocumentChangeType changeType, IList<ObjectChangedInfo> changedInfos, bool bForceRefresh)
        {
            EndDocumentChangesProcessingOverride(changeType, changedInfos, ref bForceRefresh);

            ViewChangeStates viewChangeStates;
            switch (changeType)
            {
                case DocumentChangeType.Modifed_Simulate:
                    viewChangeStates = ViewChangeStates.Simulation;
                    break;
                case DocumentChangeType.SequenceSimulation:
                    viewChangeStates = ViewChangeStates.Transition;
                    break;
                case DocumentChangeType.Refresh:
                    viewChangeStates = ViewChangeStates.ViewOnly;
                    break;
                default:
                    viewChangeStates = ViewChangeStates.Commit;
                    break;
            }

            // OnRefreshView also rebuilds the track structure and extents itself, so these run on
            // every view refresh even when the core phase already did them.
            if (changedInfos.Count > 0 || changeType == DocumentChangeType.Modified || changeType == DocumentChangeType.Refresh)
            {
                OnRefreshView(changedInfos, viewChangeStates, bForceRefresh);
                OnGlobalRefreshView(changedInfos, viewChangeStates, bForceRefresh);
            }


            if (changeType == DocumentChangeType.SequenceSimulation)
            {
                OnSimulateRefreshView(changedInfos, viewChangeStates, bForceRefresh);
            }

            foreach (Action action in _docChangedActions)
            {
                UIDispatcher.BeginInvoke(DispatcherPriority.Normal, action);
            }
            _docChangedActions.Clear();

            if (DocumentChanged != null)
            {
                DocumentChanged(Document, changeType, changedInfos);
            }
        }

        public event ViewRefreshEventHandler SimulateViewRefreshEvent;
        public event ViewRefreshEventHandler ViewRefreshEvent;
        public event ViewRefreshEventHandler GlobalRefreshEvent;

        /// <summary>
        /// Refreshes both view and global listeners with no change list and the Unknown state.
        /// </summary>
        public void RefreshView()
        {
            OnRefreshView(null, ViewChangeStates.Unknown, false);
            OnGlobalRefreshView(null, ViewChangeStates.Unknown, false);
        }

        public virtual void OnSimulateRefreshView(IList<ObjectChangedInfo> changeInfos, ViewChangeStates viewChangeState, bool bForceRefresh)
        {
            if (SimulateViewRefreshEvent != null)
            {
                SimulateViewRefreshEvent(changeInfos, viewChangeState, bForceRefresh);
            }
        }

        /// <summary>
        /// Subscribers are notified first. The track structure and extents are rebuilt afterwards,
        /// and only when a document and a sequence are both present.
        /// </summary>
        public virtual void OnRefreshView(IList<ObjectChangedInfo> changeInfos, ViewChangeStates viewChangeState, bool bForceRefresh)
        {
            if (ViewRefreshEvent != null)
            {
                ViewRefreshEvent(changeInfos, viewChangeState, bForceRefresh);
            }

            if (Document != null && Sequence != null)
            {
                // assume changes in trackstructure if the Sequence changes
                OnTrackStructureUpdate();
                UpdateSequenceStartEnd();
            }
        }

        public virtual void OnGlobalRefreshView(IList<ObjectChangedInfo> changeInfos, ViewChangeStates viewChangeState, bool bForceRefresh)
        {
            if (GlobalRefreshEvent != null)
            {
                GlobalRefreshEvent(changeInfos, viewChangeState, bForceRefresh);
            }
        }

        public virtual void OnRefreshItems(IList<uint> changedIds)
        {
            if (RefreshItems != null)
            {
                RefreshItems(changedIds);
            }
        }

        private ViewChangeStates _scrollState;
        public ViewChangeStates ScrollState
        {
            get { return _scrollState; }
            set
            {
                if (_scrollState != value)
                {
                    _scrollState = value;
                    OnPropertyChanged("ScrollState");
                }
            }
        }

        /// <summary>
        /// Assigning the dispatcher enables change processing in OnDocumentChanged. It also
        /// refreshes the document and extents right away, then calls the override hook.
        /// </summary>
        private Dispatcher _dispatcher;
        public Dispatcher UIDispatcher
        {
            get { return _dispatcher; }
            set
            {
                _dispatcher = value;
                if (Document != null)
                {
                    Document.Refresh();
                    UpdateSequenceStartEnd();
                }
                OnUIDispatcherChanged();
            }
        }
        protected virtual void OnUIDispatcherChanged()
        {
        }

        private bool _isRefreshMode;
        public bool IsRefreshMode
        {
            get { return _isRefreshMode; }
            protected set
            {
                if (_isRefreshMode != value)
                {
                    _isRefreshMode = value;
                    OnPropertyChanged("IsRefreshMode");
                }
            }
        }

        TimelineEditTools _editTool;
        /// <summary>
        /// Changing the tool re-evaluates the TFP mode, because that mode depends on Trim, Normal
        /// and Rolling tool selection.
        /// </summary>
        public TimelineEditTools TimelineEditTool
        {
            get { return _editTool; }
            set
            {
                if (_editTool != value)
                {
                    _editTool = value;
                    OnPropertyChanged("TimelineEditTool");
                    RefreshIsTFPMode();
                }
            }
        }

        private bool _isTrimMode;
        /// <summary>
        /// Dependent properties are raised together, because IsNotTrimMode and IsNotTrimAndTFPMode
        /// are derived from this flag.
        /// </summary>
        public bool IsTrimMode
        {
            get { return _isTrimMode; }
            protected set
            {
                if (_isTrimMode != value)
                {
                    _isTrimMode = value;
                    OnPropertyChanged("IsTrimMode");
                    OnPropertyChanged("IsNotTrimAndTFPMode");
                    OnPropertyChanged("IsNotTrimMode");
                }
            }
        }

        private bool _isTFPModel;
        public bool IsTFPMode
        {
            get { return _isTFPModel; }
            protected set
            {
                if (_isTFPModel != value)
                {
                    _isTFPModel = value;
                    OnPropertyChanged("IsTFPMode");
                    OnPropertyChanged("IsNotTrimAndTFPMode");
                }
            }
        }
        public bool IsNotTrimMode
        {
            get
            {
                return !IsTrimMode;
            }
        }
        public bool IsNotTrimAndTFPMode
        {
            get
            {
                return !IsTrimMode && !IsTFPMode;
            }
        }

        /// <summary>
        /// True only in trim mode with project settings available and dynamic trim turned off.
        /// </summary>
        public virtual bool IsStaticTrimMode
        {
            get { return IsTrimMode && ProjectSettings != null && !ProjectSettings.IsDynamicTrimMode; }
        }

        /// <summary>
        /// Used by the insert, adjust and delete-track commands built in this class.
        /// EditTransitionDuration does not use it.
        /// </summary>
        public virtual SequenceEditMode EditMode
        {
            get { return SequenceEditMode.Ripple; }
        }

        /// <summary>
        /// Rejects only video or audio-video clips on audio tracks or tracks with no category.
        /// Examples: an audio clip on an audio track gives true, a video clip on an audio track
        /// gives false, and any clip on a video track gives true. A missing sequence, track, clip
        /// or category interface also gives false.
        /// </summary>
        public bool CanEditClip(uint trackIndex, uint clipIndex)
        {
            if (Sequence == null)
                return false;

            var trackCategory = Sequence.GetTrackSourceCategories(trackIndex);
            var track = Sequence.GetTrack(trackIndex);

            if (track == null)
                return false;

            var clip = track.GetClip(clipIndex);

            if (clip == null)
                return false;

            var clipCategories = clip.As<ICategories>();

            if (clipCategories == null)
                return false;

            if (trackCategory == SourceCategories.Audio || trackCategory == SourceCategories.None)
            {
                if (clipCategories.Categories == SourceCategories.AV || clipCategories.Categories == SourceCategories.Video)
                {
                    // if clip is video or both and track is not a video track, then do not activate the clip
                    return false;
                }
            }

            return true;
        }

        #endregion Document Updates

        protected virtual void OnKeyboardAltModeChanged()
        {
        }

        protected virtual void OnKeyboardInsModeChanged()
        {
        }

        protected virtual void OnKeyboardCtrlModeChanged()
        {
        }

        protected virtual void OnKeyboardShiftModeChanged()
        {
        }

        /// <summary>
        /// Alt also raises KeyboardSelectionType, a property that depends on this flag.
        /// </summary>
        public bool KeyboardModeAlt
        {
            get { return _keyboardModeAlt; }
            set
            {
                if (_keyboardModeAlt != value)
                {
                    _keyboardModeAlt = value;
                    OnKeyboardAltModeChanged();
                    OnPropertyChanged("KeyboardModeAlt");
                    OnPropertyChanged("KeyboardSelectionType");
                }
            }
        }

        public bool KeyboardModeIns
        {
            get { return _keyboardModeIns; }
            set
            {
                if (_keyboardModeIns != value)
                {
                    _keyboardModeIns = value;
                    OnKeyboardInsModeChanged();
                    OnPropertyChanged("KeyboardModeIns");
                }
            }
        }

        public bool KeyboardModeControl
        {
            get { return _keyboardModeControl; }
            set
            {
                if (_keyboardModeControl != value)
                {
                    _keyboardModeControl = value;
                    OnKeyboardCtrlModeChanged();
                    OnPropertyChanged("KeyboardModeControl");
                }
            }
        }

        public bool KeyboardModeShift
        {
            get { return _keyboardModeShift; }
            set
            {
                if (_keyboardModeShift != value)
                {
                    _keyboardModeShift = value;
                    OnKeyboardShiftModeChanged();
                    OnPropertyChanged("KeyboardModeShift");
                }
            }
        }

        private bool _isScrubbing;
        public virtual bool IsScrubbing
        {
            get { return _isScrubbing; }
            set
            {
                if (_isScrubbing != value)
                {
                    _isScrubbing = value;
                    OnIsScrubbingChanged(_isScrubbing);
                    OnPropertyChanged("IsScrubbing");
                }
            }
        }

        protected virtual void OnIsScrubbingChanged(bool isScrubbing)
        {
        }

        private double _scrubberTime;
        /// <summary>
        /// The value passes through OnRangeScrubberTime before the comparison. Setting a time that
        /// ranges to the current value raises nothing.
        /// </summary>
        public virtual double ScrubberTime
        {
            get { return _scrubberTime; }
            set
            {
                double rangedValue = OnRangeScrubberTime(value);
                if (_scrubberTime != rangedValue)
                {
                    _scrubberTime = rangedValue;
                    OnPropertyChanged("ScrubberTime");
                }
            }
        }

        /// <summary>
        /// The base aligns the time to the current frame length. Overrides can clamp or align
        /// differently.
        /// </summary>
        protected virtual double OnRangeScrubberTime(double value)
        {
            return (double)new MTime(value).Align(FrameLength);
        }

        /// <summary>
        /// Falls back to the first preset when there is no sequence. Otherwise it takes the
        /// sequence's video format at time 0. The format is assigned, with all its side effects,
        /// only when it differs, and the return value tells callers whether it did.
        /// </summary>
        protected bool UpdateGetVideoFormat()
        {
            // set to first video format if there is nothing better
            VideoFormat format = VideoFormatPresets.Presets[0].VideoSourceInfo.VideoFormat;
            if (Sequence != null)
            {
                ISource source = Sequence.As<ISource>();
                VideoSourceInfo sourceInfo;

                source.GetVideoSourceInfo(new MTime(0.0), out sourceInfo);
                format = sourceInfo.VideoFormat;
            }

            //  only set VideoFormat when changed
            bool changed = (VideoFormat != format);
            if (changed)
                VideoFormat = format;

            return changed;
        }

        /// <summary>
        /// The inverse of the frame length. Example: a frame length of 0.05 gives 20. It returns 0
        /// when the frame length is unassigned or not positive.
        /// </summary>
        public double FrameRate
        {
            get
            {
                VideoFormat fmt = VideoFormat;
                if (fmt.FrameLength.IsAssigned && VideoFormat.FrameLength > (MTime)0.0)
                {
                    return (double)((MTime)1.0 / VideoFormat.FrameLength);
                }

                return 0.0;
            }
        }

        public double FrameLength
        {
            get
            {
                VideoFormat fmt = VideoFormat;
                if (fmt.FrameLength.IsAssigned && VideoFormat.FrameLength > (MTime)0.0)
                {
                    return (double)VideoFormat.FrameLength;
                }

                // For default case return as 0.04
                return 0.04;
            }
        }

        private double _aspectRatio;
        public double AspectRatio
        {
            get { return _aspectRatio; }
            set
            {
                if (_aspectRatio != value)
                {
                    _aspectRatio = value;
                    OnPropertyChanged("AspectRatio");
                }
            }
        }

        /// <summary>
        /// Mirrors the new format to JalreVia.VideoFormat and raises the dependent frame
        /// properties. It recomputes AspectRatio, then re-assigns ScrubberTime so the time is
        /// re-aligned to the new frame length.
        /// </summary>
        private VideoFormat _videoFormat;
        public VideoFormat VideoFormat
        {
            get { return _videoFormat; }
            set
            {
                if (_videoFormat != value)
                {
                    _videoFormat = value;
                    JalreVia.VideoFormat = value;
                    OnPropertyChanged("VideoFormat");
                    OnPropertyChanged("FrameLength");
                    OnPropertyChanged("FrameRate");
                    OnPropertyChanged("VideoformatName");

                    AspectRatio = VideoFormatPresets.GetAspectRatio(_videoFormat);

                    // update scrubber time

                    // make sure to round it, so we never go below the frame length
                    double curScrubberTime = ScrubberTime;
                    ScrubberTime = curScrubberTime;
                }
            }
        }

        public string VideoformatName
        {
            get
            {
                return VideoFormatPresets.GetPresetName(VideoFormat);
            }
        }

        /// <summary>
        /// Setting the same document again removes and re-adds the handler, so it never ends up
        /// subscribed twice. A null document also clears Sequence. A non-null document leaves
        /// Sequence unchanged.
        /// </summary>
        public IDocument Document
        {
            get { return _document; }
            set
            {
                // unhook from old
                if (_document != null)
                {
                    _document.Changed -= OnDocumentChanged;
                }

                // set new document
                _document = value;

                // hook onto new document
                if (_document != null)
                {
                    _document.Changed += OnDocumentChanged;
                }

                if (_document == null)
                {
                    // if we don't have a document, then there is no sequence either
                    Sequence = null;
                }


                OnSetDocument();

                OnPropertyChanged("Document");
            }
        }

        /// <summary>
        /// There is no equality check, so re-assigning the same sequence repeats the whole update.
        /// A null value is only stored. For a non-null value the order is: video format,
        /// OnSetSequence, track structure, extents, metadata restore, a Commit view refresh, the
        /// property change, and the multi-camera id.
        /// </summary>
        public ISequence Sequence
        {
            get { return _sequence; }
            set
            {
                _sequence = value;
                if (_sequence != null)
                {
                    UpdateGetVideoFormat();
                    OnSetSequence();

                    OnTrackStructureUpdate(); // must be done after OnSetSequence()
                    UpdateSequenceStartEnd();

                    OnSequenceMetaDataRestore();

                    OnRefreshView(null, ViewChangeStates.Commit, false);

                    OnPropertyChanged("Sequence");

                    if (JalreVia.IsMultiCameraView)
                        JalreVia.MultiCameraSequenceObjectId = Sequence.ObjectId;
                }
            }
        }

        /// <summary>
        /// Updates the shared multi-camera id only while multi-camera view is on and the id is not
        /// null.
        /// </summary>
        public void SetMultiCameraSuquenceObjectId(ID id)
        {
            if (JalreVia.IsMultiCameraView && id != null)
                JalreVia.MultiCameraSequenceObjectId = id;
        }

        protected virtual void OnSetDocument()
        {
        }

        /// <summary>
        /// The base re-raises two capability properties so bindings re-query them for the new
        /// sequence.
        /// </summary>
        protected virtual void OnSetSequence()
        {
            if (_sequence != null)
            {
                OnPropertyChanged("IsMotionTrackEditEnable");
                OnPropertyChanged("IsMatchColorEditEnable");
            }
        }

        protected virtual void OnSequenceMetaDataRestore()
        {
        }

        /// <summary>
        /// Override point for mapping a changed object to a sequence. The base maps only objects
        /// that are themselves sequences.
        /// </summary>
        protected virtual ISequence GetSequenceFromObject(IObjectSnapshot ObjectSnapshot)
        {
            if (ObjectSnapshot.Is<ISequence>())
                return ObjectSnapshot.As<ISequence>();

            return null;
        }

        /// <summary>
        /// Returns the id commands need to target this sequence, or null when no sequence is set.
        /// </summary>
        protected ID GetSequence()
        {
            if (Sequence != null)
                return Sequence.ObjectId;
            return null;
        }

        #endregion Document and Sequence Updates

        #region TrackStructure

        public ITrackViewStructure TrackStructure
        {
            get { return _trackStructure; }
            set
            {
                _trackStructure = value;
                OnPropertyChanged("TrackStructure");
            }
        }

        /// <summary>
        /// Called from the Sequence setter after OnSetSequence, after sequence changes and on each
        /// view refresh. Implementations must tolerate repeated calls.
        /// </summary>
        protected abstract void OnTrackStructureUpdate();

        #endregion TrackStructure

        #region Show view keyframes

        private ITrackViewStructure _viewKeyframesTrackStructure = null;
        public ITrackViewStructure ViewKeyframesTrackStructure
        {
            get { return _viewKeyframesTrackStructure; }
            set
            {
                if (_viewKeyframesTrackStructure != value)
                {
                    _viewKeyframesTrackStructure = value;
                    OnPropertyChanged("ViewKeyframesTrackStructure");
                }
            }
        }

        private bool _isShowViewkeyframes;
        /// <summary>
        /// While keyframes are shown the runtime is paused with PauseBR(true), and hiding them
        /// resumes it. This happens only when the flag actually changes and a runtime is
        /// registered.
        /// </summary>
        public bool IsShowViewkeyframes
        {
            get { return _isShowViewkeyframes; }
            set
            {
                if (_isShowViewkeyframes != value)
                {
                    _isShowViewkeyframes = value;

                    var runtime = PublicInterface.Get<IRuntime>();
                    if (runtime != null && _isShowViewkeyframes == true)
                        runtime.PauseBR(true);
                    else if (runtime != null && _isShowViewkeyframes == false)
                        runtime.PauseBR(false);

                    OnPropertyChanged("IsShowViewkeyframes");
                }
            }
        }

        /// <summary>
        /// Shows keyframes for the first track-structure item whose TrackIndex matches. If no item
        /// matches, nothing changes.
        /// </summary>
        public void ShowViewKeyframes(uint trackIndex)
        {
            foreach (var viewItem in TrackStructure)
            {
                if (viewItem.TrackIndex == trackIndex)
                {
                    ViewKeyframesTrackStructure = viewItem;

                    IsShowViewkeyframes = true;

                    RefreshItems(null);

                    OnPropertyChanged("KeyframesValueConvert");

                    return;
                }
            }
        }

        public void HideViewkeyframes()
        {
            IsShowViewkeyframes = false;
            ViewKeyframesTrackStructure = null;
        }

        #endregion Show view keyframes

        #region Audio Mixer

        ValuePropertyDoubleConverter _keyframesValueConvert = new ValuePropertyDoubleConverter();
        DoubleToStringConverter _keyframesTextConvert = new DoubleToStringConverter();

        public ValuePropertyDoubleConverter KeyframesValueConvert
        {
            get { return _keyframesValueConvert; }
        }

        public DoubleToStringConverter KeyframesTextConvert
        {
            get { return _keyframesTextConvert; }
        }

        /// <summary>
        /// The audio mixer and transparency panels are mutually exclusive. Expanding one clears the
        /// other's backing field directly, bypassing that setter and its HideViewkeyframes call,
        /// and swaps in volume converter parameters. Collapsing hides keyframes. All four related
        /// names are raised because either flag may have changed.
        /// </summary>
        public bool IsAudioMixerExpanded
        {
            get
            {
                return _isAudioMixerExpanded;
            }
            set
            {
                if (_isAudioMixerExpanded != value)
                {
                    _isAudioMixerExpanded = value;

                    if (value == true)
                    {
                        _isTransparencyExpanded = false;
                        KeyframesValueConvert.Param = new dBVolumeValueConverterParam();

                        VolumeStringConverterParam param = new VolumeStringConverterParam();
                        param.MuteStr = StringTranslator.GetString("MECNS.VolumeKnobControl.MuteValue");
                        KeyframesTextConvert.Param = param;
                    }
                    if (_isAudioMixerExpanded == false)
                        HideViewkeyframes();

                    OnRefreshItems(null);

                    OnPropertyChanged("KeyframesValueConvert");
                    OnPropertyChanged("IsTransparencyExpanded");
                    OnPropertyChanged("IsAudioMixerExpanded");
                    OnPropertyChanged("IsShowEntireTrackHead");
                }

            }
        }
        bool _isAudioMixerExpanded;

        /// <summary>
        /// True while either panel is expanded.
        /// </summary>
        public bool IsShowEntireTrackHead
        {
            get { return IsTransparencyExpanded || IsAudioMixerExpanded; }
        }

        /// <summary>
        /// Mirrors IsAudioMixerExpanded. Expanding this panel collapses the mixer, switches the
        /// value converter to transparency parameters and clears the text converter parameter.
        /// </summary>
        public bool IsTransparencyExpanded
        {
            get
            {
                return _isTransparencyExpanded;
            }
            set
            {
                if (_isTransparencyExpanded != value)
                {
                    _isTransparencyExpanded = value;

                    if (value == true)
                    {
                        _isAudioMixerExpanded = false;
                        KeyframesValueConvert.Param = new TransparencyParam();
                        KeyframesTextConvert.Param = null;
                    }
                    if (_isTransparencyExpanded == false)
                        HideViewkeyframes();

                    OnRefreshItems(null);

                    OnPropertyChanged("KeyframesValueConvert");
                    OnPropertyChanged("IsTransparencyExpanded");
                    OnPropertyChanged("IsAudioMixerExpanded");
                    OnPropertyChanged("IsShowEntireTrackHead");
                }

            }
        }
        bool _isTransparencyExpanded;


        /// <summary>
        /// Throws InvalidOperationException when no error handler is registered. Otherwise it shows
        /// a modal error over the main window.
        /// </summary>
        public void ShowTrackLockErrorMessage()
        {
            IErrorHandler errorHandler = PublicInterface.Get<IErrorHandler>();
            if (errorHandler == null)
            {
                throw new InvalidOperationException("IErrorHandler implementation is not found");
            }

            string title = StringTranslator.GetString("MECNS.BasicTimelineControl.ErrorCaption");
            string errorMessage = StringTranslator.GetString("MECNS.BasicTimelineControl.TrackLock");
            
            errorHandler.ReportModalError(Application.Current.MainWindow, "MovieEditor", errorMessage, title);

        }


        #endregion Audio Mixer

        #region Pixie
        private IPixieHelper _isFeatureEnabled = null;
        /// <summary>
        /// Looked up lazily and cached. If the lookup returns null, it is attempted again on the
        /// next access.
        /// </summary>
        public IPixieHelper IsFeatureEnabled
        {
            get
            {
                if (_isFeatureEnabled == null)
                    _isFeatureEnabled = PublicInterface.Get<IPixieHelper>();
                return _isFeatureEnabled;
            }
        }
        #endregion

        #region Selected clip info
        /// <summary>
        /// Builds a new list on every access by scanning all tracks in order, then clips in order.
        /// Each entry carries the scrubber time converted to clip time. The edit mode comes from
        /// the TimelineModel when this instance is one, and is BASIC otherwise. With no sequence
        /// the list is empty.
        /// </summary>
        public List<PipInfo> SelectedClipList
        {
            get
            {
                List<PipInfo> selectedClipList = new List<PipInfo>();
                if (Sequence == null)
                    return selectedClipList;

                var pipInfo = this as TimelineModel;
                var trackCount = Sequence.GetTrackCount();
                for (uint trackIndex = 0; trackIndex < trackCount; trackIndex++)
                {
                    ITrack track = Sequence.GetTrack(trackIndex);
                    uint clipCount = track.GetClipCount();
                    for (uint clipIndex = 0; clipIndex < clipCount; clipIndex++)
                    {
                        if (track.IsSelected(clipIndex))
                        {
                            selectedClipList.Add(new PipInfo(trackIndex, clipIndex, (double)SequenceHelper.TimelineTimeToClipTime((MTime)ScrubberTime, track, clipIndex), pipInfo == null ? PipEditMode.BASIC : pipInfo.PipEditMode));
                        }
                    }
                }
                return selectedClipList;
            }
        }
        #endregion

        #region
        /// <summary>
        /// Acts only on the first selected clip, and only when that clip is a montage template
        /// asset that is itself a sequence whose ClipDuration differs from origionDur. It then
        /// adjusts the clip's end by the nested duration minus the timeline duration, at one frame
        /// before the clip end. Example: in 10, duration 4, nested 6, frame 0.04 give a shift of 2
        /// at 13.96.
        /// </summary>
        protected void AdjustSplitScreenClipDuration(MTime origionDur)
        {
            if (SelectedClipList.Count == 0)
                return;

            uint trackIndex = SelectedClipList[0].TrackIndex;
            uint clipIndex = SelectedClipList[0].ClipIndex;

            ITrack track = Sequence.GetTrack(trackIndex);
            IBaseClip clip = track == null ? null : track.GetClip(clipIndex);

            if (clip == null)
                return;

            IDbObject dbCopy = (clip == null) ? null : SequenceHelper.GetClipDbObject(clip);
            IAssetTypeRegistry registry = PublicInterface.Get<IAssetTypeRegistry>();
            if (dbCopy == null || dbCopy.Record.AssetType != registry.GetTypeIdByName(ProjectFileTypes.ProjectMontageTemplateAssetName))
                return;

            ISequence montageSequence = clip.As<ISequence>();
            if (montageSequence == null)
                return;

            MTime clipIn = track.GetRecIn(clipIndex);
            MTime duration = track.GetDuration(clipIndex);

            if (origionDur == montageSequence.ClipDuration)
                return;

            DoEditAction(Api.EditActions.AdjustEnd, Api.EditActionType.Do, new EditActionParameterClipAdjust((double)(montageSequence.ClipDuration - duration), (double)(clipIn + duration - (MTime)FrameLength), trackIndex, false));
        }

        #endregion
    }
}
