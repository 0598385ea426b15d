/*
 * Backs a title editor panel for the timeline clip that is currently selected. It finds the
 * selected 2D title clip in the bound sequence, works out the clip's in, out and visible time
 * range from its track, and pushes those times, the playhead position and the adapter down to the
 * look, motion, font and background attribute sub-models. Document change events are moved onto
 * the UI dispatcher and drive a refresh of the selection, the timing and the editing mode. Each
 * clip's editing mode is cached by object ID, so reselecting a clip restores its mode. Title files
 * are loaded through the asset database and inserted on the timeline, or saved as a file or bundle
 * from a temporary document. TitlePlayerModel and TimelineModel are dereferenced by the refresh
 * paths, and document and asset database events are dropped while UiDispatcher is null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Documents;
using Braveren.TaltaNia.Commands.Sequence;
using SourceCategories = Braveren.TaltaNia.SourceCategories;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;

using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.Desktop;
using System.IO;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The sub-models created in the constructor live as long as this model. The document,
    /// sequence, adapter, player and timeline are attached later through SetDocumentAndSequence and
    /// the property setters.
    /// </summary>
    public class TitleEditorModel : EditorModel, ITitleEditorKeyframeModel, ITitlerKeyframeContentModel
    {
        private bool _IsMonitorClose;
        /// <summary>
        /// Marquee rectangle of the current keyframe selection; UnSelectAllKeyframeControl resets
        /// it to an empty Rect.
        /// </summary>
        public Rect SelectKeyframeRect;

        /// <summary>
        /// Set by ModifyRecIn and ModifyRecOut just before their timeline edit, so the selection
        /// refresh that follows does not force a newly cached clip into Text mode.
        /// RefreshTitleEditorType clears both flags and IsMoveClip afterwards.
        /// </summary>
        private bool _modifyRecIn = false;
        private bool _modifyRecOut = false;
        private bool _isMoveClip = false;

        /// <summary>
        /// When set, RefreshTitleEditorType reads and caches the mode for this parameter's EditID
        /// instead of the current clip's, and then clears it.
        /// </summary>
        private CommandNofifyParameter _IgnoreTextTabChange = null;

        private bool _isKeyframeFeatureEnable = false;

        private ILookAttributesModel _lookModel = null;
        private IMotionAttributesModel _motionModel = null;        
        private IFontAttributesModel _fontModel = null;

        private bool _isScrubbing = false;

        /// <summary>
        /// Visible window of the keyframe area, in timeline seconds. RefreshTime resets it to the
        /// clip range whenever it falls outside RecIn and RecOut or its span is zero.
        /// </summary>
        private double _visibleStartTime = 0.0D;
        private double _VisibleTimespan = 0.0D;
        /// <summary>
        /// Clip range on the timeline, widened by any overlaps and aligned to frames by
        /// RefreshTime.
        /// </summary>
        private double _recIn = 0.0D;
        private double _recOut = 0.0D;
        private double _markIn = 0.0D;
        private double _markOut = 0.0D;
        private double _position = 0.0D;
        /// <summary>
        /// Set by RefreshTime to the aligned fade edges: the clip's rec in or rec out when an
        /// overlap exists, otherwise the track's fade in or fade out.
        /// </summary>
        private double _fadeIn = 0.0D;
        private double _fadeOut = 0.0D;

        private IBackgroundAttributesModel _backgroundAttributesModel = null;
        private ILegacyPresets _legacyPresets = null;
        private IAttributesPanelModel _attributesPanelModel = null;
        private IIMGAdapterModel _adapter = null;
        private IIMGPlayerModel _titlePlayerModel = null;
        private ILayerListModel _layerListModel = null;

        private bool _isCreateButtonVisible = true;

        private TimelineModel _timelineModel = null;
        private TitleEditorType _titleEditorType = TitleEditorType.Create;


        /// <summary>
        /// Dispatcher of the UI thread; while it is null, document and asset database notifications
        /// are ignored.
        /// </summary>
        private Dispatcher _uiDispatcher = null;


        private IDocument _doc = null;
        private ISequence _seq = null;
        private ITrack _track = null;
        private ISource _source = null;
        /// <summary>
        /// Position of the edited clip. RefreshCurSelectClip sets both to uint.MaxValue when no
        /// title is selected, which RefreshDropDownLibraryEnable treats as having no track.
        /// </summary>
        private uint _clipIndex;
        private uint _trackIndex;
        /// <summary>
        /// Object ID of the clip being edited. It is the key into _clipEditStateDictonary and is
        /// compared with changed object IDs to decide whether a refresh is needed.
        /// </summary>
        private ID _curEditID = null;
        private bool _isSelectTitle = false;

        private bool _isCreateEnable = false;
        private bool _isLooksEnable = false;
        private bool _isMotionEnable = false;
        private bool _isMotion3DEnable = false;
        private bool _isLegacyPresetsEnable = false;
        private bool _isDropDownLibraryEnable = true;
        /// <summary>
        /// Guard so that a single document change triggers RefreshEditor at most once; TryUpdate
        /// sets it and OnDocumentChangedUIThread clears it at the end.
        /// </summary>
        private bool _isUpdated = false;
        /// <summary>
        /// Captured from each executing command so that ApplyLook with a null look can cancel a
        /// running preview simulation.
        /// </summary>
        private bool _isCommandExecutingInSimulation = false;


        /// <summary>
        /// Keyframe controls that currently hold a selection; UnSelectAllKeyframeControl clears
        /// their keyframes and buttons and then empties the list.
        /// </summary>
        public IList<TimelineKeyframeControl> SelectKeyframeControl = new List<TimelineKeyframeControl>();

        private bool _isKeyframeExpand = true;
        private bool _isExpandEnable = true;

        /// <summary>
        /// Document version that Dirty treats as the saved state; uint.MaxValue while no document
        /// is bound.
        /// </summary>
        private uint _initialDocumentVersion = uint.MaxValue;


        private IAssetDbQuery _assetDbQuery = null;
        /// <summary>
        /// Editing mode remembered per clip object ID, so switching back to a clip restores the
        /// mode it last had.
        /// </summary>
        private Dictionary<ID, TitleEditorType> _clipEditStateDictonary = new Dictionary<ID, TitleEditorType>();

        /// <summary>
        /// Path of a title file whose asset database record had no asset type yet. OnAssetDbChanged
        /// retries inserting it on the next Insert notification and clears it once it succeeds.
        /// </summary>
        private string _curLoadFile = string.Empty;


        /// <summary>
        /// Creates the layer list and attributes panel as nested models, then locates the look,
        /// motion, font and background sub-models through FindModel and subscribes to their
        /// property changes. The sub-models are dereferenced straight away, so FindModel has to
        /// find each of them.
        /// </summary>
        public TitleEditorModel()
        {
            _layerListModel = ClassTypeImplementingInterface.CreateInstance<ILayerListModel>();
            AddNestedModel((_layerListModel as Model));

            _attributesPanelModel = ClassTypeImplementingInterface.CreateInstance<IAttributesPanelModel>();
            _attributesPanelModel.IsKeyframeFeatureEnable = true;

            AddNestedModel((_attributesPanelModel as Model));

            _lookModel = (this.FindModel(typeof(ILookAttributesModel), true) as ILookAttributesModel);
            _lookModel.PropertyChanged += new PropertyChangedEventHandler(OnSubModel_PropertyChanged);


            _motionModel = (this.FindModel(typeof(IMotionAttributesModel), true) as IMotionAttributesModel);
            _motionModel.PropertyChanged += new PropertyChangedEventHandler(OnSubModel_PropertyChanged);

            // Copies the initial visible window, which is zero here. Later changes reach the
            // sub-models through the VisibleStartTime and VisibleTimespan setters; the look model
            // is not given the window.
            _motionModel.VisibleStartTime = this.VisibleStartTime;
            _motionModel.VisibleTimespan = this.VisibleTimespan;

            _legacyPresets = this.FindModel(typeof(ILegacyPresets), true) as ILegacyPresets;

            _fontModel = (this.FindModel(typeof(IFontAttributesModel), true) as IFontAttributesModel);
            _fontModel.PropertyChanged += new PropertyChangedEventHandler(OnSubModel_PropertyChanged);
            _fontModel.VisibleStartTime = this.VisibleStartTime;
            _fontModel.VisibleTimespan = this.VisibleTimespan;


            _backgroundAttributesModel = (this.FindModel(typeof(IBackgroundAttributesModel), true) as IBackgroundAttributesModel);
            _backgroundAttributesModel.PropertyChanged += new PropertyChangedEventHandler(OnSubModel_PropertyChanged);
            _backgroundAttributesModel.VisibleStartTime = this.VisibleStartTime;
            _backgroundAttributesModel.VisibleTimespan = this.VisibleTimespan;

            // The insert handler is hooked only when an asset database query service is
            // registered.
            _assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            if (_assetDbQuery != null)
            {
                _assetDbQuery.AssetDbChanged += new EventHandler<AssetDbChangedEventArgs>(OnAssetDbChanged);
            }
        }

        /// <summary>
        /// Sub-models keep positions relative to the clip start, so a position change is converted
        /// back to timeline time by adding RecIn. For example, a font position of 1.5 with RecIn 10
        /// sets Position to 11.5. The Position setter then pushes the relative value back, and its
        /// own equality guard ends the exchange once the aligned value stops changing.
        /// </summary>
        private void OnSubModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Position")
            {
                if (sender == _lookModel)
                {
                    this.Position = _lookModel.Position + this._recIn;
                }
                else if (sender == _motionModel)
                {
                    this.Position = _motionModel.Position + this._recIn;
                }
                else if (sender == _fontModel)
                {
                    this.Position = _fontModel.Position + this._recIn;
                }
                else if (sender == _backgroundAttributesModel)
                {
                    this.Position = _backgroundAttributesModel.Position + this._recIn;
                }
            }
        }


        /// <summary>
        /// Only insertions are handled, since a file left pending by DoLoad may now have a typed
        /// record. The work runs synchronously on the UI thread through Invoke because it edits the
        /// timeline.
        /// </summary>
        private void OnAssetDbChanged(object sender, AssetDbChangedEventArgs e)
        {
            if (e.Action == AssetDbChangedAction.Insert)
            {
                if (_uiDispatcher == null)
                {
                    return;
                }

                _uiDispatcher.Invoke(new Action(() =>
                {

                    if (!string.IsNullOrEmpty(_curLoadFile))
                    {
                        IAssetTypeRegistry assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();

                        uint titleTypeID = assetTypeRegistry.GetTypeIdByName("Title");
                        uint titleProjectTypeID = assetTypeRegistry.GetTypeIdByName("TitleProject");


                        // Converting again finds the now-imported record by its file path. The
                        // file is inserted only when the record's type is Title or TitleProject;
                        // otherwise _curLoadFile stays set for a later insert.
                        IDbObject newTitle = ConvertTitleProject(_curLoadFile);

                        if (newTitle != null && newTitle.Record != null)
                        {
                            if (newTitle.Record.AssetType == titleTypeID || newTitle.Record.AssetType == titleProjectTypeID)
                            {
                                // A selected title is replaced: it is deleted at its rec in on its
                                // own track before the new title is inserted. Unlike DoLoad, this
                                // path does not check that exactly one clip is selected.
                                if (this.IsSelectTitle)
                                {
                                    TimelineModel.DoEditAction(Braveren.RenroTia.Api.EditActions.ClipDelete, EditActionType.Execute, new EditActionParameterClipMove(_trackIndex, _trackIndex, _recIn, 0.0D, true, false, true) { ForceZeroMagneticFrame = true });
                                }

                                CreateNewTitle(newTitle);

                                _curLoadFile = string.Empty;
                            }

                        }
                    }
                }));
            }
        }



        /// <summary>
        /// Binds the editor to a document and sequence and moves the document change subscription
        /// from the old document to the new one. The per-clip mode cache survives only while a
        /// project save is in progress. The version baseline for Dirty is reset to the new
        /// document's current version. When active, the selection is re-read and the editor
        /// refreshed. The frame-based properties are always re-announced, since the video format
        /// may differ.
        /// </summary>
        public virtual void SetDocumentAndSequence(IDocument document, ISequence sequence)
        {
            if (!IsSavingProject)
            {
                _clipEditStateDictonary.Clear();
            }

            _attributesPanelModel.ClearExpandCache();

            IDocumentManager docMgr = PublicInterface.Get<IDocumentManager>();

            if (_doc != null)
            {
                // Removing a newly created delegate works because delegates with the same target
                // and method compare equal.
                _doc.Changed -= new EventHandler<DocumentChangedEventArgs>(OnDocumentChanged);
            }

            // The document is fetched again from the document manager by its ID. When one is
            // found, sequence must not be null, because its ObjectId is read.
            _doc = (document == null ? null : docMgr.GetDocument(document.DocumentId));
            _seq = (_doc == null ? null : _doc.GetObject(sequence.ObjectId).As<ISequence>());

            _initialDocumentVersion = uint.MaxValue;

            if (_doc != null)
            {
                _doc.Changed += new EventHandler<DocumentChangedEventArgs>(OnDocumentChanged);
                _initialDocumentVersion = _doc.DocumentVersion;
            }

            // Clears the adapter on every nested title model, since the old adapter belongs to the
            // previous document.
            Adapter = null;

            _layerListModel.Document = document;
            _attributesPanelModel.Document = document;
            if (this.IsActive && _seq != null)
            {
                // Clearing the edit ID makes EditSelectClip treat the selected clip as newly
                // selected, so its mode is restored or defaulted.
                _curEditID = null;

                bool isModify;
                RefreshCurSelectClip(out isModify);

                this.RefreshEditor();
            }

            OnPropertyChanged("FrameLength");
            OnPropertyChanged("FrameRate");
            OnPropertyChanged("EndMinTime");
            OnPropertyChanged("DurationMinTime");
        }


        /// <summary>
        /// Detaches from the document so that no further change events reach this model after
        /// shutdown.
        /// </summary>
        public override bool Shutdown()
        {
            base.Shutdown();

            if (_doc != null)
            {
                _doc.Changed -= new EventHandler<DocumentChangedEventArgs>(OnDocumentChanged);
            }

            _doc = null;

            return (true);
        }


        public bool IsMoveClip
        {
            get
            {
                return _isMoveClip;
            }
            set
            {
                if (_isMoveClip != value)
                {

                    _isMoveClip = value;
                }
            }

        }

        public CommandNofifyParameter IgnoreTextTabChange
        {
            get
            {
                return _IgnoreTextTabChange;
            }
            set
            {
                if (_IgnoreTextTabChange != value)
                {
                    _IgnoreTextTabChange = value;
                }
            }
        }
        /// <summary>
        /// While true, the mode cache is kept across SetDocumentAndSequence, and
        /// RefreshTitleEditorType stores the current mode instead of restoring one.
        /// </summary>
        public bool IsSavingProject
        {
            get;
            set;
        }

        /// <summary>
        /// Decides the editing mode for the clip that just became current. During a save, the
        /// current mode is stored for the clip. A cached clip gets its stored mode back. An
        /// uncached clip is switched to Text, unless the change came from ModifyRecIn, ModifyRecOut
        /// or a clip move, and its mode is then cached. A null ID skips all three cases. Afterwards
        /// the attributes panel is pointed at the ID, the one-shot flags are cleared, and text
        /// input on the player is enabled only in Text mode, which needs TitlePlayerModel to be
        /// assigned.
        /// </summary>
        private void RefreshTitleEditorType()
        {
            ID editID = _curEditID;

            if (IgnoreTextTabChange != null)
            {
                editID = IgnoreTextTabChange.EditID;
            }

            if (IsSavingProject)
            {
                _clipEditStateDictonary[editID] = _titleEditorType;
            }
            else if ((editID != null) && _clipEditStateDictonary.ContainsKey(editID))
            {
                _titleEditorType = _clipEditStateDictonary[editID];

                OnPropertyChanged("TitleEditorType");
            }
            else if (editID != null)
            {
                if (!_modifyRecIn && !_modifyRecOut && !IsMoveClip)
                {
                    if (_titleEditorType != TitleEditorType.Text)
                    {
                        _titleEditorType = TitleEditorType.Text;

                        OnPropertyChanged("TitleEditorType");
                    }
                }

                // Add cannot meet an existing key here, because IDs already in the cache take the
                // branch above.
                _clipEditStateDictonary.Add(editID, _titleEditorType);
            }

            _attributesPanelModel.SetCurrentSourceID(editID);

            _modifyRecIn = false;
            _modifyRecOut = false;
            IsMoveClip = false;

            IgnoreTextTabChange = null;
            _titlePlayerModel.CanInput = (_titleEditorType == TitleEditorType.Text);
        }


        /// <summary>
        /// Runs the handler directly when called on the UI thread; otherwise it queues the handler
        /// at Send, the highest dispatcher priority, without waiting for it.
        /// </summary>
        private void OnDocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            if (_uiDispatcher == null)
            {
                return;
            }

            if (_uiDispatcher.CheckAccess())
            {
                OnDocumentChangedUIThread(e);
            }
            else
            {
                _uiDispatcher.BeginInvoke(DispatcherPriority.Send, new Action<DocumentChangedEventArgs>(OnDocumentChangedUIThread), e);
            }
        }


        /// <summary>
        /// Refresh, Modified and SegmentInserted changes re-read the selection and timing; every
        /// other change kind does nothing. Changes are skipped while the editor is inactive or the
        /// document is missing or invalid; activation through IsActive performs its own refresh.
        /// </summary>
        private void OnDocumentChangedUIThread(DocumentChangedEventArgs e)
        {
            DocumentChangeType changeType = (e != null ? e.ChangeType : DocumentChangeType.Refresh);

            if (this.Document == null || !this.IsActive || !this.Document.IsValid)
            {
                return;
            }

            this.Document.Refresh();

            switch (changeType)
            {
                case DocumentChangeType.Refresh:
                case DocumentChangeType.Modified:
                case DocumentChangeType.SegmentInserted:
                    {
                        // After a segment insert, Motion mode falls back to Text when the selected
                        // text layer has no motion, rather than adding motion to it.
                        if ((TitleEditorType == TitleEditorType.Motion) && (!HasMotion()) && (changeType == DocumentChangeType.SegmentInserted))
                        {
                            TitleEditorType = TitleEditorType.Text;
                        }

                        bool isModify;
                        RefreshCurSelectClip(out isModify);

                        RefreshDropDownLibraryEnable();


                        // A change of selected clip forces one refresh, and later TryUpdate calls
                        // for the same change are absorbed by _isUpdated.
                        if (isModify)
                        {
                            TryUpdate();
                        }

                        // A change to the edited clip, or any deletion, also requests a refresh. A
                        // deleted object's cached mode is dropped, but only while some clip is
                        // being edited.
                        foreach (ObjectChangedInfo objectChangedInfo in e.ChangedObjectIds)
                        {
                            if (objectChangedInfo.ObjectId == _curEditID)
                            {
                                TryUpdate();
                            }


                            ObjectChangeType eChangeType = objectChangedInfo.ChangeType;
                            if (eChangeType == ObjectChangeType.Deleted)
                            {
                                TryUpdate();

                                if ((_curEditID != null) && (_clipEditStateDictonary.ContainsKey(objectChangedInfo.ObjectId)))
                                {
                                    _clipEditStateDictonary.Remove(objectChangedInfo.ObjectId);
                                }
                            }
                        }

                        // RefreshEditor already runs RefreshTime when an update happened, so it is
                        // called here only when no update ran, which keeps the timing current
                        // after trims made elsewhere.
                        if (!_isUpdated)
                        {
                            RefreshTime();
                        }

                        // In Motion mode, a change that leaves the same clip selected makes sure
                        // the selected layer has motion; a new selection or a segment insert does
                        // not.
                        if (!isModify && TitleEditorType == TitleEditorType.Motion && changeType != DocumentChangeType.SegmentInserted)
                        {
                            TryApplyMotion();
                        }
                        break;
                    }

                case DocumentChangeType.ChildMoved:
                    {
                        break;
                    }

                case DocumentChangeType.SelectionChanged:
                    {
                        break;
                    }
                case DocumentChangeType.Metadata:
                    {
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            // Re-arms TryUpdate for the next document change.
            _isUpdated = false;
        }
        /// <summary>
        /// Does nothing when no title clip is selected, or when an update has already run during
        /// this change.
        /// </summary>
        private void TryUpdate(bool isClipRefresh = false)
        {
            if (((_isUpdated == false) && (_source != null)))
            {
                _isUpdated = true;

                RefreshEditor(isClipRefresh);
            }
        }


        /// <summary>
        /// Re-reads which title clip is selected; isModify reports whether the edited clip ID
        /// changed. When none is selected, the clip fields are reset, with uint.MaxValue marking no
        /// track and no clip.
        /// </summary>
        private void RefreshCurSelectClip(out bool isModify)
        {
            isModify = false;

            if (_seq == null)
            {
                return;
            }

            bool isEditClip = EditSelectClip(ref isModify);
            RefreshCategoryVisible();

            if (isEditClip)
            {
                return;
            }

            _curEditID = null;
            _source = null;
            _track = null;
            _trackIndex = uint.MaxValue;
            _clipIndex = uint.MaxValue;
        }


        /// <summary>
        /// Scans tracks and clips in index order and takes the first clip that is both a 2D title
        /// and selected. With several selected titles, the lowest track index wins, then the lowest
        /// clip index. A clip ID different from the previous one sets isModify, updates _curEditID
        /// and resolves the editing mode. With no selected title, the source and track are cleared
        /// and the ID becomes ID.InvalidId, raising CurEditID if it held something else.
        /// </summary>
        private bool EditSelectClip(ref bool isModify)
        {
            IAssetTypeRegistry assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();



            uint trackCount = _seq.GetTrackCount();
            for (uint trackIndex = 0; trackIndex < trackCount; trackIndex++)
            {
                ITrack track = _seq.GetTrack(trackIndex);

                uint clipCount = track.GetClipCount();
                for (uint clipIndex = 0; clipIndex < clipCount; clipIndex++)
                {
                    bool is2DTitle = false;


                    is2DTitle = SequenceHelper.Is2DTitle(track.GetClip(clipIndex));

                    if (is2DTitle)
                    {
                        if (is2DTitle && track.IsSelected(clipIndex))
                        {
                            _trackIndex = trackIndex;
                            _clipIndex = clipIndex;
                            _track = track;

                            IBaseClip clip = track.GetClip(clipIndex);
                            _source = clip.As<ISource>();

                            IEffectSource teidSource = (_source == null ? null : _source.As<IEffectSource>());

                            if (clip.ObjectId != _curEditID)
                            {
                                isModify = true;

                                _curEditID = clip.ObjectId;

                                RefreshTitleEditorType();

                                OnPropertyChanged("CurEditID");
                            }
                            IsSelectTitle = true;

                            return true;
                        }
                    }
                }
            }

            _source = null;
            _track = null;

            if (_curEditID != ID.InvalidId)
            {
                isModify = true;

                _curEditID = ID.InvalidId;

                OnPropertyChanged("CurEditID");
            }
            IsSelectTitle = false;

            return false;
        }


        /// <summary>
        /// With no selected title the editor is forced into Create mode and only the create tab is
        /// enabled; with one, every tab is enabled.
        /// </summary>
        private void RefreshCategoryVisible()
        {
            if (_source == null)
            {
                this.TitleEditorType = TitleEditorType.Create;

                IsCreateEnable = true;
                IsLooksEnable = false;
                IsMotionEnable = false;
                Is3DMotionEnable = false;
                IsLegacyPresetsEnable = false;
            }
            else
            {
                IsCreateEnable = true;
                IsLooksEnable = true;
                IsMotionEnable = true;
                Is3DMotionEnable = true;
                IsLegacyPresetsEnable = true;
            }
        }


        /// <summary>
        /// Program tracks disable the library drop-down and MediaIn tracks enable it. Other
        /// categories, and the no-track sentinel, leave the current value unchanged.
        /// </summary>
        private void RefreshDropDownLibraryEnable()
        {
            if (_trackIndex != uint.MaxValue)
            {

                SourceCategories categories = this.Sequence.GetTrackSourceCategories(_trackIndex);
                if (categories == SourceCategories.Program)
                {
                    this.IsDropDownLibraryEnable = false;
                    return;
                }

                if (categories == SourceCategories.MediaIn)
                {
                    this.IsDropDownLibraryEnable = true;
                }

            }
        }

        /// <summary>
        /// Recomputes the timing and announces the timing properties; nothing happens until a
        /// sequence is bound.
        /// </summary>
        private void RefreshEditor(bool isClipRefresh = false)
        {
            if (_seq == null)
            {
                return;
            }


            RefreshTime(isClipRefresh);

            UpdateSectionProperties();
        }

        /// <summary>
        /// Visits only the direct nested models, not the nested models of those.
        /// </summary>
        private void UpdateAdapterOnNestedModels(IModel Model, IIMGAdapterModel NewAdapterValue)
        {
            if (Model.HasNestedModels == true)
            {
                foreach (IModel nestedModel in Model.NestedModels)
                {
                    if (nestedModel is IBaseTitleEditorModel)
                    {
                        IBaseTitleEditorModel editorModel = nestedModel as IBaseTitleEditorModel;
                        editorModel.Adapter = NewAdapterValue;
                    }
                }
            }
        }


        /// <summary>
        /// Like UpdateAdapterOnNestedModels, this reaches only direct nested models, and only those
        /// that are a CommandEnabledModel.
        /// </summary>
        private void UpdateCommandSequenceOnNestedModels(IModel Model, ICommandSequence seq)
        {
            if (Model.HasNestedModels == true)
            {
                foreach (IModel nestedModel in Model.NestedModels)
                {
                    if (nestedModel is CommandEnabledModel)
                    {
                        CommandEnabledModel editorModel = nestedModel as CommandEnabledModel;
                        editorModel.CommandSequence = seq;
                    }
                }
            }
        }


        /// <summary>
        /// Adds a 3D enter motion to the selected text layer through the command sequence. It does
        /// nothing when there is no titler, no selected layer (a negative index), a 3D enter motion
        /// already on the layer, or no command could be created.
        /// </summary>
        private void TryApplyMotion3D()
        {
            if (Adapter == null || Adapter.Titler == null)
            {
                return;
            }

            int layer = SequenceHelper.GetSelectTextLayer(Adapter);
            if (layer < 0)
            {
                return;
            }

            if (Adapter.Titler.HasEnterMotion3D(layer))
            {
                return;
            }

            var commandRegistry = PublicInterface.Get<ICommandRegistry>();
            IAddMotion3DCommand command = commandRegistry.CreateCommand<IAddMotion3DCommand>();
            if (command == null)
            {
                return;
            }

            command.SourceId = Adapter.SourceID;
            command.InstanceId = Adapter.IMGInstanceID;
            command.IMGObjectID = layer;

            CommandSequence.Execute(command);
        }

        /// <summary>
        /// False when there is no titler or no selected text layer.
        /// </summary>
        private bool HasMotion()
        {
            if (Adapter == null || Adapter.Titler == null)
            {
                return false;
            }

            int layer = SequenceHelper.GetSelectTextLayer(Adapter);
            if (layer < 0)
            {
                return false;
            }

            return Adapter.Titler.HasMotion(layer);
        }

        /// <summary>
        /// Follows the same pattern as TryApplyMotion3D for ordinary motion. The command runs only
        /// when the selected layer has no motion, so repeated calls add it once.
        /// </summary>
        private void TryApplyMotion()
        {
            if (Adapter == null || Adapter.Titler == null)
            {
                return;
            }

            int layer = SequenceHelper.GetSelectTextLayer(Adapter);
            if (layer < 0)
            {
                return;
            }

            if (Adapter.Titler.HasMotion(layer))
            {
                return;
            }

            var commandRegistry = PublicInterface.Get<ICommandRegistry>();
            IAddMotionCommand command = commandRegistry.CreateCommand<IAddMotionCommand>();
            if (command == null)
            {
                return;
            }

            command.SourceId = Adapter.SourceID;
            command.InstanceId = Adapter.IMGInstanceID;
            command.IMGObjectID = layer;

            CommandSequence.Execute(command);
        }

        public void CreateNewTitle()
        {
            IDbObject obj = SequenceHelper.GetDefaultTitle();
            CreateNewTitle(obj);
        }

        /// <summary>
        /// Wraps the object in the same data format a drag and drop carries, with a hint asking for
        /// the default duration, and lets the timeline insert it. The editor then switches to Text
        /// mode. A null object or a missing timeline model makes the call do nothing.
        /// </summary>
        public void CreateNewTitle(IDbObject obj)
        {
            if (obj == null || (TimelineModel == null))
            {
                return;
            }

            List<IDbObject> objs = new List<IDbObject>();
            objs.Add(obj);

            DataObject insertTitle = new DataObject();
            string iptHint = string.Empty;
            iptHint = "UseDefaultDuration";

            insertTitle.SetData(DragDropFormats.DbObjectList, objs);
            insertTitle.SetData(DragDropFormats.InsertClipHint, iptHint);

            TimelineModel.InsertNewObject_GraphStuff(new StuffInsertObject() { ObjData = insertTitle, ReplaceDefaultTitleString = true });

            OnPropertyChanged("CreateTitle");

            this.TitleEditorType = TitleEditorType.Text;
        }

        /// <summary>
        /// Works out the editor's time range from the selected clip. Overlaps widen the range: rec
        /// in moves earlier by the in overlap and rec out later by the out overlap, and mark in and
        /// out shift the same way. Example with a frame length of 0.04: rec in 10, duration 5, in
        /// overlap 1 and out overlap 0.5 give RecIn 9 and RecOut 15.5, and a reset window from 9
        /// spanning 6.46. The values are then pushed to every sub-model, with positions made
        /// relative to RecIn.
        /// </summary>
        private void RefreshTime(bool isClipRefresh = false)
        {
            // With no title selected, the whole timeline range is used, and the visible window
            // covers it less one frame.
            if ((_track == null) || (_source == null))
            {
                RecIn = TimelineModel.TimelineStart;
                RecOut = TimelineModel.TimelineEnd;

                VisibleStartTime = _recIn;
                VisibleTimespan = _recOut - _recIn - this.FrameLength;

                return;
            }

            MTime overlapIn = _track.GetOverlapIn(_clipIndex);
            MTime overlapOut = _track.GetOverlapOut(_clipIndex);

            MTime markIn = _track.GetMarkIn(_clipIndex) - overlapIn;
            MTime markOut = _track.GetMarkOut(_clipIndex) + overlapOut;

            MTime recIn = _track.GetRecIn(_clipIndex);
            MTime recOut = _track.GetRecIn(_clipIndex) + _track.GetDuration(_clipIndex);

            MTime fadeIn = recIn - overlapIn;
            MTime fadeOut = recOut + overlapOut;

            bool hasOverlapIn = overlapIn != MTime.Zero;
            bool hasOverlapOut = overlapOut != MTime.Zero;

            MTime trackFadeIn = _track.GetRecFadeIn(_clipIndex) - overlapIn;
            MTime trackFadeOut = _track.GetRecFadeOut(_clipIndex) + overlapOut;

            // With an overlap, the fade edge is the clip's own rec in or rec out; without one, it
            // is the track's fade point.
            _fadeIn = (double)(hasOverlapIn ? recIn.Align(FrameLength) : trackFadeIn.Align(FrameLength));
            _fadeOut = (double)(hasOverlapOut ? recOut.Align(FrameLength) : trackFadeOut.Align(FrameLength));

            RecIn = fadeIn.Align(FrameLength);
            RecOut = fadeOut.Align(FrameLength);

            _markIn = markIn.Align(FrameLength);
            _markOut = markOut.Align(FrameLength);

            // The window is reset to the full clip less its final frame on an explicit clip
            // refresh, or when its span is zero or it no longer fits inside RecIn and RecOut.
            // Otherwise a zoomed or scrolled window is kept.
            if (isClipRefresh ||
                VisibleStartTime + VisibleTimespan > _recOut ||
                VisibleTimespan == 0.0D ||
                VisibleStartTime < _recIn ||
                VisibleStartTime > _recOut)
            {
                VisibleStartTime = _recIn;
                VisibleTimespan = _recOut - _recIn - FrameLength;
            }

            // The span can still be zero here only when the clip is exactly one frame long. Looks
            // mode then uses the full range, matching RangeEnd, which ends at RecOut in that mode.
            if (VisibleTimespan == 0.0)
            {
                if (TitleEditorType == TitleEditorType.Looks)
                {
                    VisibleTimespan = _recOut - _recIn;
                }
                else
                {
                    VisibleTimespan = _recOut - _recIn - FrameLength;
                }
            }

            // The look model receives only the duration and frame length here; its position and
            // RecIn come from the Position and RecIn setters.
            _lookModel.Duration = (RecOut - RecIn);
            
            _lookModel.FrameLength = FrameLength;

            _motionModel.Duration = (RecOut - RecIn);
            _motionModel.Position = _position - RecIn;
            _motionModel.FrameLength = FrameLength;
            _motionModel.RecIn = RecIn;

            _legacyPresets.RecIn = RecIn;

            _fontModel.Duration = (RecOut - RecIn);

            _fontModel.Position = _position - RecIn;
            _fontModel.FrameLength = FrameLength;
            _fontModel.RecIn = RecIn;

            _backgroundAttributesModel.Duration = (RecOut - RecIn);

            _backgroundAttributesModel.Position = _position - RecIn;
            _backgroundAttributesModel.FrameLength = FrameLength;
            _backgroundAttributesModel.RecIn = RecIn;

            // The layer list gets absolute timeline times, unlike the attribute sub-models.
            _layerListModel.EndPos = (MTime)_recOut;
            _layerListModel.StartPos = (MTime)_recIn;
        }

        private void UpdateSectionProperties()
        {
            OnPropertyChanged("Duration");
            OnPropertyChanged("MarkIn");
            OnPropertyChanged("FrameRate");
            OnPropertyChanged("VisibleTimespan");
        }


        /// <summary>
        /// Records whether the command now executing is a simulation before handing on to the base
        /// class.
        /// </summary>
        protected override void OnCommandExecuting(object sender, CommandExecutingEventArgs e)
        {
            _isCommandExecutingInSimulation = e.CustomCommandInfo.Simulate;

            base.OnCommandExecuting(sender, e);
        }


        /// <summary>
        /// Applies a look effect to the current title instance. With isSimulate, the command runs
        /// asynchronously as a preview. A later call with a null look cancels that preview if the
        /// last executing command was a simulation. Objects whose record is not a DbFxRecord, and
        /// calls made without an adapter, are ignored.
        /// </summary>
        public void ApplyLook(IDbObject obj, bool isSimulate)
        {
            if (obj == null)
            {
                if (_isCommandExecutingInSimulation)
                {
                    CommandSequence.CancelSimulation();
                    _isCommandExecutingInSimulation = false;
                }
                return;
            }

            DbFxRecord dbFxRecord = obj.Record as DbFxRecord;
            if (dbFxRecord == null)
            {
                return;
            }

            var commandRegistry = PublicInterface.Get<ICommandRegistry>();
            IApplyLookTitleCommand command = commandRegistry.CreateCommand<IApplyLookTitleCommand>();
            if (command == null || Adapter == null)
            {
                return;
            }

            command.SourceId = Adapter.SourceID;
            command.InstanceId = Adapter.IMGInstanceID;

            var fxManager = PublicInterface.Get<IEffectManager>();
            // The effect is identified by the engine, effect and UI GUIDs from its database
            // record.
            OperatorId operatorId = new OperatorId(dbFxRecord.EngineGuid, dbFxRecord.EffectGuid, dbFxRecord.UIGuid);
            command.Operator = operatorId;
            command.Simulate = isSimulate;
            if (isSimulate)
            {
                CommandSequence.ExecuteAsync(command, null, null);
            }
            else
            {
                CommandSequence.Execute(command);
            }
        }


        /// <summary>
        /// Changes the start of the selected clip. A value before RecOut trims the in point by the
        /// difference: RecIn 2, RecOut 6 and value 3 adjust by +1. A value at or past RecOut moves
        /// the whole clip to start there instead. Zeroing the visible span makes the next
        /// RefreshTime reset the window, and _modifyRecIn keeps the clip's mode.
        /// </summary>
        public void ModifyRecIn(double value)
        {
            if (TimelineModel == null)
            {
                return;
            }

            _modifyRecIn = true;
            VisibleTimespan = 0.0;

            if (value < _recOut)
            {
                TimelineModel.DoEditAction(Braveren.RenroTia.Api.EditActions.ClipAdjust, EditActionType.Execute, new EditActionParameterClipAdjust(value - _recIn, _recIn, _trackIndex, false));
            }
            else
            {
                TimelineModel.DoEditAction(Braveren.RenroTia.Api.EditActions.ClipMove, EditActionType.Execute, new EditActionParameterClipMove(_trackIndex, _trackIndex, _recIn, value, false, false, false) { ForceZeroMagneticFrame = true });
            }
        }


        /// <summary>
        /// Changes the end of the selected clip. A value after RecIn sets the duration to value
        /// minus RecIn. A value at or before RecIn moves the clip so that it ends at that value,
        /// but never starts before 0: with RecIn 5 and RecOut 8, value 4 moves the clip to 1 and
        /// value 2 moves it to 0.
        /// </summary>
        public void ModifyRecOut(double value)
        {

            if (TimelineModel == null)
            {
                return;
            }

            _modifyRecOut = true;
            VisibleTimespan = 0.0;


            if (value <= _recIn)
            {
                double backMove = value - (_recOut - _recIn);
                backMove = backMove >= 0 ? backMove : 0;
                TimelineModel.DoEditAction(Braveren.RenroTia.Api.EditActions.ClipMove, EditActionType.Execute, new EditActionParameterClipMove(_trackIndex, _trackIndex, _recIn, backMove, false, false, false) { ForceZeroMagneticFrame = true });
            }
            else
            {
                TimelineModel.DoEditAction(Braveren.RenroTia.Api.EditActions.ClipDurationAdjust, EditActionType.Execute, new EditActionParameterTime(value - _recIn));
            }
        }

        /// <summary>
        /// Expects each selected control's DataContext to be an ExtendedParameterValueProperty, and
        /// each panel child to be a TimelineItem holding a TimelineKeyframeButton.
        /// </summary>
        public void UnSelectAllKeyframeControl()
        {
            for (int index = 0; index < SelectKeyframeControl.Count; index++)
            {
                ExtendedParameterValueProperty propriety = SelectKeyframeControl[index].DataContext as ExtendedParameterValueProperty;
                propriety.UnSelectAll();

                for (int childrenIndex = 0; childrenIndex < SelectKeyframeControl[index].timelinePanel.Children.Count; childrenIndex++)
                {
                    TimelineItem item = SelectKeyframeControl[index].timelinePanel.Children[childrenIndex] as TimelineItem;
                    TimelineKeyframeButton btn = item.Content as TimelineKeyframeButton;
                    btn.IsSelected = false;
                }
            }
            SelectKeyframeControl.Clear();

            SelectKeyframeRect = new Rect();
        }

        /// <summary>
        /// Sets the clip duration to value directly, and zeroes the visible span so that the window
        /// is reset on the next refresh.
        /// </summary>
        public void ModifyDuration(double value)
        {
            if (TimelineModel == null)
            {
                return;
            }


            VisibleTimespan = 0.0D;
            TimelineModel.DoEditAction(Braveren.RenroTia.Api.EditActions.ClipDurationAdjust, EditActionType.Execute, new EditActionParameterTime(value));
        }
        /// <summary>
        /// Loads a title record into the current title instance through the adapter's source and
        /// instance IDs, with unassigned times; the adapter is expected to be set. File records
        /// also pass their display name. ReOpenRequire is raised afterwards.
        /// </summary>
        public void DoLoad(IDbObject db)
        {
            var commandRegistry = PublicInterface.Get<ICommandRegistry>();
            ITitleLoadCommand command = commandRegistry.CreateCommand<ITitleLoadCommand>();
            if (command == null || db == null || db.Record == null)
            {
                return;
            }

            command.SourceId = Adapter.SourceID;
            command.InstanceId = Adapter.IMGInstanceID;

            command.InsertInfos = new List<object>()
            {
                new RecordInsertInfo(db.Record.Guid, MTime.Unassigned, MTime.Unassigned)
            };

            DbFileRecord dbFileRecord = db.Record as DbFileRecord;
            if (dbFileRecord != null)
            {
                command.UniqueName = dbFileRecord.DisplayName;
            }

            CommandSequence.Execute(command);

            OnPropertyChanged("ReOpenRequire");
        }


        /// <summary>
        /// Returns the asset database object for a title project file, importing the file when no
        /// record matches its path, or null if the import produced no record. Files that need
        /// rotation conversion prompt the user first: on OK the converted file is used, on Cancel
        /// the original one.
        /// </summary>
        public IDbObject ConvertTitleProject(string titleProjectFile)
        {
            IDocumentManager docManager = PublicInterface.Get<IDocumentManager>();


            string titleFile = titleProjectFile;

            if (docManager.NeedConvertRotateDirection(titleProjectFile))
            {
                string message = StringTranslator.GetString("ConvertPreESDProjectForRotation_MSG");
                string caption = StringTranslator.GetString("ConvertPreESDProjectForRotation_Caption");


                MessageBoxResult result = BraverenMessageBox.Show(
                    System.Windows.Application.Current.MainWindow,
                    message,
                    caption,
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Question,
                    System.Windows.Application.Current.FindResource("MovieEditorMessageBoxStyle") as Style);

                if (result == MessageBoxResult.OK)
                {
                    docManager.ConvertRotateDirection(titleProjectFile, out titleFile);
                }

            }

            IAssetDbImport assetDbImport = PublicInterface.Get<IAssetDbImport>();
            IAssetDbQuery assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            IAssetTypeRegistry assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();

            IDbObject newTitle = null;

            DbFileRecordKeyPattern pattern = new DbFileRecordKeyPattern(titleFile);

            uint dbID;


            // An existing record for the same path is reused instead of importing the file again.
            if (assetDbQuery.FindRecord(pattern, out dbID))
            {
                newTitle = assetDbQuery.GetDbObject(dbID);
            }
            else
            {
                DbFileRecord newRecord = null;
                assetDbImport.ImportFile(titleFile, false, ref newRecord);

                if (newRecord != null)
                {
                    newTitle = assetDbQuery.GetDbObject(newRecord.Id);
                }
            }

            return newTitle;
        }

        /// <summary>
        /// Total number of selected clips across all tracks; 0 when no sequence is bound.
        /// </summary>
        private uint GetSelectClipCount()
        {
            uint selectClipCount = 0;

            if (_seq == null)
            {
                return selectClipCount;
            }

            uint trackCount = _seq.GetTrackCount();
            for (uint trackIndex = 0; trackIndex < trackCount; trackIndex++)
            {
                ITrack track = _seq.GetTrack(trackIndex);

                if (track != null)
                {
                    selectClipCount += track.GetSelectClipCount();
                }
            }
            
            return selectClipCount;
        }



        /// <summary>
        /// Lets the user pick a title file or bundle from the title folder and inserts it on the
        /// timeline. Bundles are unpacked first, and the extracted path is used when unpacking
        /// yields one. Returns false when the folder settings are missing, the dialog is cancelled
        /// or the record is not a title type; returns true when the title was inserted or its
        /// insertion deferred.
        /// </summary>
        public bool DoLoad()
        {
            System.Windows.Forms.OpenFileDialog dlgLoad = new System.Windows.Forms.OpenFileDialog();
            dlgLoad.Filter = StringTranslator.GetString("Titler.TitleProject") + "|*" + TitleEditorAssetTypes.TitleFileType + "|" +
                                StringTranslator.GetString("Titler.TitleProjectBundle") + "|*" + TitleEditorAssetTypes.TitleProjectType;


            IFolderSettingsInspectorControlPanelModel folderSetting = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
            if (folderSetting == null)
            {
                return false;
            }

            dlgLoad.InitialDirectory = folderSetting.TitleFilesFolder;
            if (dlgLoad.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                IAssetTypeRegistry assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();

                uint titleTypeID = assetTypeRegistry.GetTypeIdByName("Title");
                uint titleProjectTypeID = assetTypeRegistry.GetTypeIdByName("TitleProject");

                string titleExtractPath = string.Empty;
                if (dlgLoad.FileName.EndsWith(TitleEditorAssetTypes.TitleProjectType))
                {
                    IAchiveRestoreModel achiveRestoreModel = PublicInterface.Get<IAchiveRestoreModel>();
                    if (achiveRestoreModel != null)
                    {
                        achiveRestoreModel.UnpackTitleBundle(dlgLoad.FileName, out titleExtractPath);
                    }
                }

                titleExtractPath = string.IsNullOrEmpty(titleExtractPath) ? dlgLoad.FileName : titleExtractPath;
                IDbObject newTitle = ConvertTitleProject(titleExtractPath);

                // Don't create a new Title on the timeline, if the Title wasn't imported via AssetDb databasebase.
                if ((newTitle != null) && (newTitle.Record != null) && newTitle.Record.AssetType == 0)
                {
                    // An untyped record defers the insert; OnAssetDbChanged completes it once the
                    // database reports the insertion.
                    _curLoadFile = titleExtractPath;

                    return true;
                }

                if (newTitle != null && newTitle.Record != null)
                {
                    if (newTitle.Record.AssetType == titleTypeID || newTitle.Record.AssetType == titleProjectTypeID)
                    {
                        // Exactly one selected title is replaced: the scrubber moves to its start
                        // and the clip is deleted, so the new title lands in its place.
                        if (IsSelectTitle && GetSelectClipCount() == 1)
                        {
                            TimelineModel.ScrubberTime = _recIn;
                            TimelineModel.DoEditAction(Braveren.RenroTia.Api.EditActions.ClipDelete, EditActionType.Execute, new EditActionParameterClipMove(_trackIndex, _trackIndex, _recIn, 0.0D, true, false, true) { ForceZeroMagneticFrame = true });
                        }

                        CreateNewTitle(newTitle);

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Saves the selected title as a title file or a bundle. With needAsk false, the dialog is
        /// skipped and the path is built from the title folder and the current name.
        /// </summary>
        public bool DoSaveAs(bool needAsk = true)
        {
            System.Windows.Forms.SaveFileDialog dlgSave = new System.Windows.Forms.SaveFileDialog();

            dlgSave.Filter = StringTranslator.GetString("Titler.TitleProject") + "|*" + TitleEditorAssetTypes.TitleFileType + "|" +
                             StringTranslator.GetString("Titler.TitleProjectBundle") + "|*" + TitleEditorAssetTypes.TitleProjectType;

            dlgSave.OverwritePrompt = true;
            IFolderSettingsInspectorControlPanelModel folderSetting = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
            if (folderSetting == null)
            {
                return false;
            }

            dlgSave.InitialDirectory = folderSetting.TitleFilesFolder;
            // Without a current file path, the suggested name is built from the default title name
            // with the bundle extension and passed through FileUtil.AutonameFile.
            if (string.IsNullOrEmpty(FilePath))
            {
                string newName = System.IO.Path.Combine(folderSetting.TitleFilesFolder, folderSetting.TitleFileDefaultName + TitleEditorAssetTypes.TitleProjectType);
                string finalName = FileUtil.AutonameFile(newName, false);
                dlgSave.FileName = System.IO.Path.GetFileName(finalName);
            }
            else
            {
                dlgSave.FileName = System.IO.Path.GetFileName(FilePath);
            }

            // Strips the extension and then up to four more, so "A.b.c.tp" becomes "A"; dots in
            // the base name are removed the same way.
            string newTitleName = System.IO.Path.GetFileNameWithoutExtension(dlgSave.FileName);
            for (short index = 0; index < 4; index++)
            {
                newTitleName = System.IO.Path.GetFileNameWithoutExtension(newTitleName);
            }
            dlgSave.FileName = newTitleName;

            // Creating the title folder may fail with an IOException, which is ignored, and the
            // dialog opens anyway.
            try
            {
                if (!Directory.Exists(dlgSave.InitialDirectory))
                {
                    Directory.CreateDirectory(dlgSave.InitialDirectory);
                }
            }
            catch (IOException)
            {
            }
            System.Windows.Forms.DialogResult dialogResult = System.Windows.Forms.DialogResult.None;
            if (!needAsk)
            {
                // The name carries no extension here, so packBundle below is false and a plain
                // title file is written.
                dlgSave.FileName = dlgSave.InitialDirectory + "\\" + newTitleName;
            }
            else
            {
                dialogResult = dlgSave.ShowDialog();
            }
            if ((dialogResult == System.Windows.Forms.DialogResult.OK) || (!needAsk))
            {
                string titleSavePath = Path.GetDirectoryName(dlgSave.FileName);

                newTitleName = System.IO.Path.GetFileNameWithoutExtension(dlgSave.FileName);

                for (short index = 0; index < 4; index++)
                {
                    newTitleName = System.IO.Path.GetFileNameWithoutExtension(newTitleName);
                }

                // Only the bundle extension produces a bundle; any other extension results in a
                // plain title file.
                bool packBundle = dlgSave.FileName.EndsWith(TitleEditorAssetTypes.TitleProjectType);

                string fileTitle = Path.Combine(titleSavePath, newTitleName + (!packBundle ? TitleEditorAssetTypes.TitleFileType : TitleEditorAssetTypes.TitleProjectType));

                {
                    string newFilePath = fileTitle;
                    newFilePath = newFilePath.ToUpper();
                    newFilePath = newFilePath.Replace('/', '\\');

                    string oldFilePath = FilePath;
                    oldFilePath = oldFilePath.ToUpper();
                    oldFilePath = oldFilePath.Replace('/', '\\');

                    IDocumentManager docManager = PublicInterface.Get<IDocumentManager>();
                    if (docManager == null)
                    {
                        return (false);
                    }

                    if (_source == null)
                    {
                        return (false);
                    }


                    // A temporary document built around the selected source provides the title's
                    // root object. It is closed at the end whether or not a bundle was written.
                    uint newDocID = docManager.NewObjectIDDocument(_source.ObjectId);
                    IDocument doc = docManager.GetDocument(newDocID);

                    IBaseClip rootObj = (doc == null ? null : doc.GetObject(doc.RootObjectId).As<IBaseClip>());
                    if (rootObj != null)
                    {
                        ICommandRegistry commandRegistry = PublicInterface.Get<ICommandRegistry>();

                        // The source is renamed to the saved file name only if its command context
                        // can be locked.
                        IObjectSetNameCommand commandTitleName = commandRegistry.CreateCommand<IObjectSetNameCommand>();
                        commandTitleName.SetObject(_source.ObjectId);
                        commandTitleName.ObjectName = System.IO.Path.GetFileName(fileTitle);

                        if (CommandSequence.TryLockContext(commandTitleName, 0))
                        {
                            CommandSequence.Execute(commandTitleName);
                        }

                        ID titleId = rootObj.ObjectId;

                        Braveren.RenroTia.Api.Desktop.IAchiveRestoreModel achiveRestore = PublicInterface.Get<Braveren.RenroTia.Api.Desktop.IAchiveRestoreModel>();
                        if (achiveRestore != null)
                        {
                            // The duration is the clip's Out time minus its In time on the track.
                            double ClipDuration = _track.GetClipTime(_clipIndex, (uint)TimePropertyType.Out) - _track.GetClipTime(_clipIndex, (uint)TimePropertyType.In);
                            achiveRestore.CreateTitleBundle(newDocID, titleId, ClipDuration, fileTitle, packBundle, needAsk);
                            if (_doc != null)
                            {
                                // Moving the baseline makes Dirty report false until the document
                                // changes again.
                                _initialDocumentVersion = _doc.DocumentVersion;
                            }
                        }
                    }
                    docManager.CloseDocument(newDocID);
                }
                // Returns true once this point is reached, even when no root object was found.
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// Saves a document through ISaveDocumentCommand with the clip's duration, with motion
        /// packing on and bundle packing set by isPackage. An existing file is overwritten. The
        /// baseline for Dirty then moves to the current version.
        /// </summary>
        private void SaveCmd(uint DocId, string filepath, ID titleID, bool isPackage)
        {
            var commandRegistry = PublicInterface.Get<ICommandRegistry>();
            ISaveDocumentCommand commandSave = commandRegistry.CreateCommand<ISaveDocumentCommand>();

            if (File.Exists(filepath))
            {
                commandSave.Overwrite = true;
            }

            double ClipDuration = _track.GetClipTime(_clipIndex, (uint)TimePropertyType.Out) - _track.GetClipTime(_clipIndex, (uint)TimePropertyType.In);

            commandSave.TargetTitleDuration = ClipDuration;
            commandSave.PackTitleMotion = true;
            commandSave.PackTitleBundle = isPackage;
            commandSave.TargetTitleId = titleID;
            commandSave.DocumentId = DocId;
            commandSave.FilePath = filepath;
            commandSave.ProjectAssetTypeId = AssetDbHelper.GetTypeId(isPackage ? TitleEditorAssetTypes.TitleProjectBundle : TitleEditorAssetTypes.TitleProject);

            CommandSequence.Execute(commandSave);

            if (_doc != null)
            {
                _initialDocumentVersion = _doc.DocumentVersion;
            }
        }

        public bool IsKeyframeFeatureEnable
        {
            get
            {
                return _isKeyframeFeatureEnable;
            }
            set
            {
                _isKeyframeFeatureEnable = value;
            }
        }

        /// <summary>
        /// Without a look model, the drag starts at start and the selection collapses to time
        /// relative to this model's VisibleStartTime: time 5 with a window start of 2 gives a range
        /// from 3 to 3.
        /// </summary>
        public DragTitleKeyframeParameter GetDragParameter(double start, double time, double visibleStartTime, TimelinePanel panel)
        {
            if (LookModel == null)
            {
                return (new DragTitleKeyframeParameter()
                {
                    DragTime = start,
                    SelectFromTime = time - VisibleStartTime,
                    SelectToTime = time - VisibleStartTime,
                    DragVisibleStartTime = visibleStartTime
                });
            }

            return (LookModel.GetDragParameter(start, time, visibleStartTime, panel) as DragTitleKeyframeParameter);
        }

        public object GetSelectProperties()
        {
            if (LookModel == null)
            {
                return null;
            }

            return LookModel.GetSelectProperties();
        }

        public void SyncDisplayKeyframe(double shift, object p, double lockTime)
        {
            if (LookModel != null)
            {
                LookModel.SyncDisplayKeyframe(shift, p, lockTime, this._recIn);
            }
        }

        public bool CanDeleteSelectedKeyframe
        {
            get
            {
                if (LookModel == null)
                {
                    return false;
                }

                return LookModel.CanDeleteSelectedKeyframe;
            }
        }

        public bool CanGroup
        {
            get
            {
                if (LookModel == null)
                {
                    return false;
                }

                return LookModel.CanGroup;
            }
        }

        public bool CanUnGroup
        {
            get
            {
                if (LookModel == null)
                {
                    return false;
                }

                return LookModel.CanUnGroup;
            }
        }

        public void ClearKeyframeSelect()
        {
            if (LookModel != null)
            {
                LookModel.ClearKeyframeSelect();
            }
        }

        public void TryCommitText()
        {
            if (this.TitleEditorType == Braveren.RenroTia.Api.TitleEditorType.Text)
            {
                _fontModel.CommitTextCommand();
            }
        }

        // Title Length
        public double Duration
        {
            // Includes the overlaps, because RefreshTime widens RecIn and RecOut by them.
            get
            {
                return (_recOut - _recIn);
            }
        }

        /// <summary>
        /// Activation re-reads the document and the selection. With a title selected, the full
        /// editor refreshes; otherwise the range falls back to the whole timeline and the position
        /// follows the scrubber. Deactivation only stores the flag, and document changes are
        /// ignored while inactive.
        /// </summary>
        public override bool IsActive
        {
            get
            {
                return base.IsActive;
            }
            set
            {
                if (IsActive != value)
                {
                    base.IsActive = value;

                    if (IsActive)
                    {
                        if (Document != null)
                        {
                            Document.Refresh();
                        }

                        bool isModify;
                        RefreshCurSelectClip(out isModify);

                        if ((_source != null))
                        {
                            RefreshEditor();
                        }
                        else
                        {
                            RefreshTime();
                            Position = TimelineModel.ScrubberTime;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when the bound document has changed since the baseline version taken at binding or
        /// at the last save.
        /// </summary>
        public override bool Dirty
        {
            get
            {
                return (_doc != null && _doc.IsChangedFromVersion(_initialDocumentVersion));
            }
        }


        public IDocument Document
        {
            get { return _doc; }
        }


        public Dispatcher UiDispatcher
        {
            private get
            {
                return _uiDispatcher;
            }
            set
            {
                _uiDispatcher = value;
            }
        }

        /// <summary>
        /// Switching mode prepares the titler: ModifyMotion adds a 3D enter motion and Motion adds
        /// motion. Motion and Text call SetRenderNaturalPosition with true, Looks and Create with
        /// false. The new mode is cached for the current clip, text input is enabled only in Text
        /// mode, and the timing is recomputed because RangeEnd and the one-frame span case depend
        /// on Looks.
        /// </summary>
        public TitleEditorType TitleEditorType
        {
            get
            {
                return _titleEditorType;
            }
            set
            {
                if (_titleEditorType != value)
                {
                    _titleEditorType = value;

                    if (_titleEditorType == TitleEditorType.ModifyMotion)
                    {
                        TryApplyMotion3D();
                    }
                    else if (_titleEditorType == TitleEditorType.Motion)
                    {
                        TryApplyMotion();

                        if (Adapter != null && Adapter.Titler != null)
                        {
                            Adapter.Titler.SetRenderNaturalPosition(true, true);
                        }
                    }
                    else if (_titleEditorType == TitleEditorType.Looks)
                    {
                        if (Adapter != null && Adapter.Titler != null)
                        {
                            Adapter.Titler.SetRenderNaturalPosition(false, true);
                        }
                    }
                    else if (_titleEditorType == TitleEditorType.Text)
                    {
                        if (Adapter != null && Adapter.Titler != null)
                        {
                            Adapter.Titler.SetRenderNaturalPosition(true, true);
                        }
                    }
                    else if (_titleEditorType == TitleEditorType.Create)
                    {
                        if (Adapter != null && Adapter.Titler != null)
                        {
                            Adapter.Titler.SetRenderNaturalPosition(false, true);
                        }
                    }

                    if (_curEditID != null)
                    {
                        _clipEditStateDictonary[_curEditID] = value;
                    }

                    _titlePlayerModel.CanInput = (_titleEditorType == TitleEditorType.Text);

                    RefreshTime();


                    OnPropertyChanged("RangeEnd");
                    OnPropertyChanged("TitleEditorType");
                }
            }
        }

        public bool IsKeyframeExpand
        {
            get
            {
                return _isKeyframeExpand;
            }
            set
            {
                if (_isKeyframeExpand != value)
                {
                    _isKeyframeExpand = value;
                    OnPropertyChanged("IsKeyframeExpand");
                }
            }
        }

        public bool IsExpandEnable
        {
            get
            {
                return _isExpandEnable;
            }
            set
            {
                if (_isExpandEnable != value)
                {
                    _isExpandEnable = value;
                    OnPropertyChanged("IsExpandEnable");
                }
            }
        }
        public ISequence Sequence
        {
            get { return _seq; }
        }

        /// <summary>
        /// Frame length in seconds, taken from the sequence's video format.
        /// </summary>
        public double FrameLength
        {
            get
            {
                VideoFormat vf = new VideoFormat();
                if (_seq == null || !_seq.GetVideoFormat(out vf))
                {
                    return 0.04; // 25 fps
                }

                return (double)vf.FrameLength;
            }
        }

        /// <summary>
        /// Snaps the value to the frame grid before comparing, so times within one frame raise no
        /// change. The notification is raised only while active, but the sub-models are always
        /// given the position relative to RecIn.
        /// </summary>
        public double Position
        {
            get
            {
                return _position;
            }
            set
            {
                MTime newPos = new MTime(value).Align(FrameLength);
                if ((MTime)_position != newPos)
                {
                    _position = (double)newPos;

                    if (IsActive)
                    {
                        OnPropertyChanged("Position");
                    }

                    _lookModel.Position = _position - RecIn;
                    _motionModel.Position = _position - RecIn;
                    _fontModel.Position = _position - RecIn;
                    _backgroundAttributesModel.Position = _position - RecIn;
                }
            }
        }
        public TimelineModel TimelineModel
        {
            get
            {
                return _timelineModel;
            }
            set
            {
                if (_timelineModel != value)
                {
                    _timelineModel = value;
                }
            }
        }

        public bool IsCreateEnable
        {
            get
            {
                return _isCreateEnable;
            }
            set
            {
                if (_isCreateEnable != value)
                {
                    _isCreateEnable = value;

                    OnPropertyChanged("IsCreateEnable");
                }
            }
        }

        public bool IsCreateButtonVisible
        {
            get
            {
                return _isCreateButtonVisible;
            }
            set
            {
                if (_isCreateButtonVisible != value)
                {
                    _isCreateButtonVisible = value;

                    OnPropertyChanged("IsCreateButtonVisible");
                }
            }
        }

        public bool IsLooksEnable
        {
            get
            {
                return _isLooksEnable;
            }
            set
            {
                if (_isLooksEnable != value)
                {
                    _isLooksEnable = value;

                    OnPropertyChanged("IsLooksEnable");
                }
            }
        }

        public bool IsMotionEnable
        {
            get
            {
                return _isMotionEnable;
            }
            set
            {
                if (_isMotionEnable != value)
                {
                    _isMotionEnable = value;

                    OnPropertyChanged("IsMotionEnable");
                }
            }
        }

        public bool Is3DMotionEnable
        {
            get
            {
                return false;
            }
            set
            {
                if (_isMotion3DEnable != value)
                {
                    _isMotion3DEnable = value;

                    OnPropertyChanged("Is3DMotionEnable");
                }
            }
        }

        public bool IsLegacyPresetsEnable
        {
            get
            {
                return _isLegacyPresetsEnable;
            }
            set
            {
                if (_isLegacyPresetsEnable != value)
                {
                    _isLegacyPresetsEnable = value;

                    OnPropertyChanged("IsLegacyPresetsEnable");
                }
            }
        }

        public ILayerListModel LayerListModel
        {
            get
            {
                return _layerListModel;
            }
        }

        /// <summary>
        /// Shares the player with the layer list and the legacy presets, and hands the attributes
        /// panel to the player when it is not null.
        /// </summary>
        public IIMGPlayerModel TitlePlayerModel
        {
            get
            {
                return _titlePlayerModel;
            }
            set
            {
                if (_titlePlayerModel != value)
                {
                    _titlePlayerModel = value;

                    _layerListModel.IMGPlayerModel = _titlePlayerModel;
                    _legacyPresets.IMGPlayerModel = _titlePlayerModel;

                    if (_titlePlayerModel != null)
                    {
                        _titlePlayerModel.AttributesPanelModel = _attributesPanelModel;
                    }
                }
            }
        }

        public void NotifyProperty(string prop)
        {
            OnPropertyChanged(prop);
        }

        /// <summary>
        /// A new adapter is passed to the direct nested title models, and in Motion mode motion is
        /// ensured on its selected layer.
        /// </summary>
        public IIMGAdapterModel Adapter
        {
            get
            {
                return _adapter;
            }
            set
            {
                if (_adapter != value)
                {
                    _adapter = value;

                    UpdateAdapterOnNestedModels(this, _adapter);

                    if (_titleEditorType == TitleEditorType.Motion)
                    {
                        TryApplyMotion();
                    }
                }
            }
        }

        /// <summary>
        /// Passes the command sequence on to the direct nested models that execute commands.
        /// </summary>
        public override ICommandSequence CommandSequence
        {
            get
            {
                return base.CommandSequence;
            }
            set
            {
                base.CommandSequence = value;
                UpdateCommandSequenceOnNestedModels(this, value);
            }

        }

        public IAttributesPanelModel AttributesPanelModel
        {
            get
            {
                return _attributesPanelModel;
            }
        }

        /// <summary>
        /// Forwarded to the motion, font and background models, but not to the look model.
        /// </summary>
        public double VisibleTimespan
        {
            get
            {
                return _VisibleTimespan;
            }
            set
            {
                if (_VisibleTimespan != value)
                {
                    _VisibleTimespan = value;

                    _motionModel.VisibleTimespan = value;
                    _fontModel.VisibleTimespan = value;
                    _backgroundAttributesModel.VisibleTimespan = value;

                    OnPropertyChanged("VisibleTimespan");
                }
            }
        }

        public double VisibleStartTime
        {
            get
            {
                return _visibleStartTime;
            }
            set
            {
                if (_visibleStartTime != value)
                {
                    _visibleStartTime = value;

                    _motionModel.VisibleStartTime = value;
                    _fontModel.VisibleStartTime = value;
                    _backgroundAttributesModel.VisibleStartTime = value;
                    OnPropertyChanged("VisibleStartTime");
                }
            }
        }

        /// <summary>
        /// Forwarded to all four attribute models so that their relative positions stay based on
        /// the clip start; Duration and EndMinTime are re-announced.
        /// </summary>
        public double RecIn
        {
            get
            {
                return _recIn;
            }

            set
            {
                if (_recIn != value)
                {
                    _recIn = value;
                    _lookModel.RecIn = _recIn;

                    _motionModel.RecIn = _recIn;
                    _fontModel.RecIn = _recIn;
                    _backgroundAttributesModel.RecIn = _recIn;

                    OnPropertyChanged("RecIn");
                    OnPropertyChanged("Duration");
                    OnPropertyChanged("EndMinTime");
                }
            }
        }

        public double StartMinTime
        {
            get
            {
                return 0.0D;
            }
        }

        public double EndMinTime
        {
            get
            {
                return this.FrameLength;
            }
        }

        public double DurationMinTime
        {
            get
            {
                return this.FrameLength;
            }
        }

        /// <summary>
        /// Not forwarded to the sub-models, which get the duration from RefreshTime instead.
        /// </summary>
        public double RecOut
        {
            get
            {
                return _recOut;
            }
            set
            {
                if (_recOut != value)
                {
                    _recOut = value;

                    OnPropertyChanged("RecOut");
                    OnPropertyChanged("RangeEnd");
                    OnPropertyChanged("Duration");
                }
            }
        }

        /// <summary>
        /// Last playable time: RecOut in Looks mode and one frame earlier otherwise, so RecOut 10
        /// with 0.04 frames gives 9.96.
        /// </summary>
        public double RangeEnd
        {
            get
            {
                if (TitleEditorType == TitleEditorType.Looks)
                {
                    return (_recOut);
                }

                return (_recOut - FrameLength);
            }
        }

        public bool IsScrubbing
        {
            get
            {
                return _isScrubbing;
            }
            set
            {
                if (_isScrubbing != value)
                {
                    _isScrubbing = value;

                    OnPropertyChanged("IsScrubbing");
                }
            }
        }

        /// <summary>
        /// The getter returns a default VideoFormat when no sequence is bound. The setter does not
        /// store its value: setting it re-reads the selection and timing and re-announces the
        /// frame-based properties.
        /// </summary>
        public VideoFormat VideoFormat
        {
            get
            {
                VideoFormat vf = new VideoFormat();
                if (_seq != null)
                {
                    _seq.GetVideoFormat(out vf);
                }

                return vf;
            }
            set
            {
                if (IsActive && _seq != null)
                {
                    bool isModify;
                    RefreshCurSelectClip(out isModify);

                    RefreshEditor();
                }

                OnPropertyChanged("VideoFormat");
                OnPropertyChanged("FrameLength");
                OnPropertyChanged("FrameRate");
                OnPropertyChanged("EndMinTime");
                OnPropertyChanged("DurationMinTime");
            }
        }

        public bool IsDropDownLibraryEnable
        {
            get
            {
                return _isDropDownLibraryEnable;
            }
            set
            {
                if (_isDropDownLibraryEnable != value)
                {
                    _isDropDownLibraryEnable = value;

                    OnPropertyChanged("IsDropDownLibraryEnable");
                }
            }

        }

        /// <summary>
        /// A frame length of 0.04 gives 25.
        /// </summary>
        public double FrameRate
        {
            get
            {
                return 1.0 / (double)this.FrameLength;
            }
        }

        public ILookAttributesModel LookModel
        {
            get
            {
                return _lookModel;
            }
        }

        public IMotionAttributesModel MotionModel
        {
            get
            {
                return _motionModel;
            }
        }

        public IBackgroundAttributesModel BackgroundAttributesModel
        {
            get
            {
                return _backgroundAttributesModel;
            }
        }

        public IFontAttributesModel FontModel
        {
            get
            {
                return _fontModel;
            }
        }

        public ILegacyPresets LegacyPresets
        {
            get
            {
                return _legacyPresets;
            }
        }

        public bool IsSelectTitle
        {
            get
            {
                return _isSelectTitle;
            }
            set
            {
                if (_isSelectTitle != value)
                {
                    _isSelectTitle = value;
                    OnPropertyChanged("IsSelectTitle");
                }
            }
        }

        public bool IsMonitorClose
        {
            get { return _IsMonitorClose; }
            set 
            {
                if (_IsMonitorClose != value)
                {
                    _IsMonitorClose = value;
                    OnPropertyChanged("IsMonitorClose");
                }
            }
        }
    }
}
