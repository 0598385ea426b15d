/*
 * Drives a template editor: it loads or creates a sequence document, hands it to nested timeline,
 * storyline and placeholder-selection models and to a timeline preview player, turns checked media
 * clips into numbered placeholders, and saves the result as a template that is imported into the
 * asset database. Loading starts in the objData setter, which picks a source (a document id,
 * database records, a file path or nothing) and ends in SetDocumentAndSequence. That method closes
 * the player, swaps Document, which closes the old document and re-points the nested models, then
 * sets Sequence and reattaches the preview. After that, player property changes move the timeline
 * scrubber and timeline property changes seek the player. The _activeViewers list controls which
 * preview models are stopped, suspended or resumed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Windows.Media;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using System.Windows.Threading;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;

using UEIPCS;
using System.Windows;
using System.IO;
using System.Windows.Input;

using Braveren.RenroTia.EditorComponents;
using System.Diagnostics;
using Braveren.TaltaNia.Commands.Sequence;
using System.Security.Cryptography.X509Certificates;


using Braveren.TaltaNia.AssetWatcherService;

using System.Xml.Linq;

namespace TemplateEditor
{
    /// <summary>
    /// Holds one open document at a time. Each constructed instance stores itself in the static
    /// CurrentTemplateEditorModel, so the most recently constructed editor is the one reachable
    /// from there.
    /// </summary>
    public class TemplateEditorModel : EditorModel, IPublicInterface, ITemplateEditorModel
    {

        #region ITemplateEditorModel 成员

        /// <summary>
        /// A fixed label; it does not depend on the open document.
        /// </summary>
        public string Description
        {
            get { return "Template Editor Model"; }
        }

        /// <summary>
        /// The source player; it is cleared or loaded only through SetSourceViewer.
        /// </summary>
        IGenericPreviewModel _sourcePreviewModel;
        /// <summary>
        /// Only ever holds _timelinePreviewModel (set by SwitchActiveTimelinePreviewModel) or null
        /// (set by ClosePlayer); it is the player that event handlers and the timeline model talk
        /// to.
        /// </summary>
        IGenericPreviewModel _activeTimelinePreviewModel;
        /// <summary>
        /// Created once in the constructor and registered with TAUManager, so its instance stays
        /// the same for the editor's lifetime.
        /// </summary>
        IGenericPreviewModel _timelinePreviewModel;

        /// <summary>
        /// The three commands are built once in the constructor and exposed read-only as ICommand
        /// below for view binding.
        /// </summary>
        ModelCommand _replaceCommand;

        ModelCommand _saveCommand;
        ModelCommand _cancelCommand;

        /// <summary>
        /// Bound by the view; executing it runs ExecuteReplaceFunc on the sequences the select
        /// model has collected.
        /// </summary>
        public System.Windows.Input.ICommand ReplaceCommand
        {
            get { return _replaceCommand; }
        }
        public System.Windows.Input.ICommand SaveTemplateCommand
        {
            get { return _saveCommand; }
        }
        public System.Windows.Input.ICommand CancelCommand
        {
            get { return _cancelCommand; }
        }

        void ExecuteReplaceCommand(object parameter)
        {
            ExecuteReplaceFunc();
        }
        /// <summary>
        /// Hands off to the inherited SaveAndClose; Save below is the override that does the
        /// template file work.
        /// </summary>
        void ExecuteSave(object parameter)
        {
            SaveAndClose(false);
        }

        void ExecuteCancel(object parameter)
        {
            CancelAndClose();
        }

        /// <summary>
        /// A single list instance that ExecuteReplaceFunc clears and refills per sequence, so after
        /// a replace it holds the items built for the last sequence in the mapping.
        /// </summary>
        public List<PlaceHolderItem> PlaceHolderList
        {
            get { return _placeHolderList; }
        }

        public IGenericPreviewModel SourcePreviewModel
        {
            get { return _sourcePreviewModel; }
        }

        public IGenericPreviewModel TimelinePreviewModel
        {
            get { return _timelinePreviewModel; }
        }


        /// <summary>
        /// 一直指向 TimelinePreviewModel 或 SourcePreviewModel 。
        /// </summary>
        public IGenericPreviewModel ActiveTimelinePreviewModel
        {
            get { return _activeTimelinePreviewModel; }
            // Order matters: the old model is detached and unloaded before the field changes, and
            // the new one is initialised and subscribed after it. Handlers are therefore never
            // attached twice. Assigning the instance already held does nothing, which is why
            // ClosePlayer sets null before SetDocumentToPlayer assigns the timeline preview again.
            private set
            {
                if (_activeTimelinePreviewModel != value)
                {
                    if (null != _activeTimelinePreviewModel)
                        DetachActiveTimelinePreviewModel();

                    _activeTimelinePreviewModel = value;

                    if (null != _activeTimelinePreviewModel)
                        AttachActiveTimelinePreviewModel();

                    OnPropertyChanged("ActiveTimelinePreviewModel");
                }
            }
        }

        /// <summary>
        /// Lock object used only around the write of _document in the Document setter.
        /// </summary>
        object _documentCS = new Object();
        List<PlaceHolderItem> _placeHolderList = new List<PlaceHolderItem>();

        /// <summary>
        /// Guid.Empty means the placeholder picture has not been found in the asset database yet;
        /// CheckReplacePictureGuid fills it lazily and SwitchDocument copies it into the select
        /// model.
        /// </summary>
        Guid _replacePictureGuid = Guid.Empty;
        /// <summary>
        /// SwitchDocument resets this to uint.MaxValue on every document change; only the
        /// document-id branch of objData sets it to 0 afterwards.
        /// </summary>
        private uint _initialDocumentVersion = uint.MaxValue;
        
        /// <summary>
        /// Together with _sourceViewerClipModificationTime this identifies the clip last loaded
        /// into the source player, so SetSourceViewer reloads only when the record or its
        /// modification time changes.
        /// </summary>
        Guid _sourceViewerClipGuid = Guid.Empty;

        /// <summary>
        /// Runs inside AttachActiveTimelinePreviewModel each time a preview becomes active. The
        /// document's sequence is loaded at the scrubber time, then InitPlayer opens the play range
        /// and seeks. Name and the dual, dirty and audio-scrubbing flags are then copied so the
        /// player matches the editor state. InitPlayer reads TimelineModel.ScrubberTime directly,
        /// so this path relies on the timeline model existing.
        /// </summary>
        void InitActiveTimelinePreviewModel()
        {
            ActiveTimelinePreviewModel.PlaybackQualityMode = PlaybackQuality.PQ_Render;
            OpenPlayerWithDocument(ActiveTimelinePreviewModel, Document);
            InitPlayer(ActiveTimelinePreviewModel);

            ActiveTimelinePreviewModel.Name = Name;
            ActiveTimelinePreviewModel.IsTrimMode = false;
            ActiveTimelinePreviewModel.IsDualMode = IsDualMode;
            ActiveTimelinePreviewModel.IsClipDirty = Dirty;

            if (null != TimelineModel)
            {
                ActiveTimelinePreviewModel.IsAudioScrubbing = TimelineModel.IsAudioScrubbing;
            }
        }

        /// <summary>
        /// Initialisation comes before subscribing, so the handlers see a player already loaded
        /// with the current document. Giving the player to the timeline model lets the timeline
        /// work against the same player the editor shows.
        /// </summary>
        void AttachActiveTimelinePreviewModel()
        {
            /// 由于 ActiveTimelinePreviewModel 指向 Source/Record/TimrlinePreviewModel，
            /// 进行初始化才能正常使用和显示这些 PreviewModel
            InitActiveTimelinePreviewModel();

            ActiveTimelinePreviewModel.GetStartEnd += this.OnTransportGetStartEnd;
            ActiveTimelinePreviewModel.PropertyChanged += this.OnActiveTimelinePreviewPropertyChanged;

            if (null != TimelineModel && null != ActiveTimelinePreviewModel)
            {
                TimelineModel.TimelinePlayer = ActiveTimelinePreviewModel.Player;
            }
        }

        /// <summary>
        /// Mirrors the attach step: unsubscribes both handlers, clears the jump callback and
        /// unloads the player so it releases the document.
        /// </summary>
        void DetachActiveTimelinePreviewModel()
        {
            ActiveTimelinePreviewModel.GetStartEnd -= this.OnTransportGetStartEnd;
            ActiveTimelinePreviewModel.PropertyChanged -= this.OnActiveTimelinePreviewPropertyChanged;
            ActiveTimelinePreviewModel.OnExecuteJump = null;

            ActiveTimelinePreviewModel.Unload();
        }

        /// <summary>
        /// The nested models are created through ClassTypeImplementingInterface and may be null,
        /// which is why most uses below check them first.
        /// </summary>
        private IPreviewMediaPlayerModel _previewModel;
        private ITimelineModel _timelineModel;
        private IStorylineModel _storylineModel;
        private PlaceHolderSelectModel _selectModel;
        /// <summary>
        /// 这两个 ID 用于：当进入编辑阶段时（OnEnterEditingState），需要知道
        /// 哪一个是我们自己创建的 Sequence（如果一切正常的话，我们自己创建的
        /// Sequence 会是 RootObject，但是改 _sequence 量值，也能告诉 Editor
        /// 改用另一个 Sequence。
        /// </summary>
        private ID _customSequenceId;
        /// <summary>
        /// Written only by the Document setter, which also moves the Changed subscription from the
        /// old document to the new one.
        /// </summary>
        IDocument _document;
        /// <summary>
        /// Refreshed by RefreshUsedMedia on every document switch. It is passed to the
        /// missing-media check and its HasMedia flag steers the source player's display mode.
        /// </summary>
        private IMediaContainer _usedMediaContainer;
        /// <summary>
        /// Environment.TickCount in milliseconds at the last RefreshUsedMedia call.
        /// </summary>
        private int _usedMediaTimestamp;
        /// <summary>
        /// Captured in the constructor; OnDocumentChanged uses it to move document events onto this
        /// thread.
        /// </summary>
        Dispatcher _uiDispatcher = null;
        ISequence _sequence;
        /// <summary>
        /// True only while SwitchSequence re-points the nested models.
        /// </summary>
        bool _isInitializingMetadata = false;

        /// <summary>
        /// 记录是哪一个数据对象（母版）被我们打开。会反应到 WorkingProject 对象上去。
        /// </summary>
        ID _sourceID;
        bool _isDualMode = false;
        PlayerBarViewModes _viewerMode;
        /// <summary>
        /// Paired with _sourceViewerClipGuid; a default DateTime means no source clip has been
        /// recorded yet.
        /// </summary>
        DateTime _sourceViewerClipModificationTime = new DateTime();

        /// <summary>
        /// Builds the commands, then the nested models, then the two players. Each created model is
        /// added as a nested model so it shares the editor's lifetime. The storyline model is added
        /// only when the timeline model exists, because its EditingHandler is the timeline model
        /// cast to IEditActions.
        /// </summary>
        public TemplateEditorModel()
        {
            UEIPAdapter.Trace("TemplateEditor", "Open");
            TemplateDbHelper.AddPlaceHolderImgRecoder();
            
            _replaceCommand = new ModelCommand(ExecuteReplaceCommand, null);
            _saveCommand = new ModelCommand(ExecuteSave, null);
            _cancelCommand = new ModelCommand(ExecuteCancel, null);

            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "TemplateEditorModel()"))
            {

                // Dispatcher.CurrentDispatcher returns the dispatcher of the calling thread, so
                // the editor must be constructed on the UI thread for OnDocumentChanged to marshal
                // to the right place.
                _uiDispatcher = Dispatcher.CurrentDispatcher;

                _previewModel = ClassTypeImplementingInterface.CreateInstance<IPreviewMediaPlayerModel>();
                if (null != _previewModel)
                {
                    // The preview player renders at PQ_Render quality, the same mode
                    // InitActiveTimelinePreviewModel sets on the timeline preview.
                    _previewModel.M_Player.PlaybackQualityMode = PlaybackQuality.PQ_Render;
                    _previewModel.PropertyChanged += OnPreviewModelChanged;
                    this.AddNestedModel(_previewModel);
                }

                _timelineModel = ClassTypeImplementingInterface.CreateInstance<ITimelineModel>();
                if (null != _timelineModel)
                {
                    this.AddNestedModel(_timelineModel);
                    _timelineModel.PropertyChanged += this.OnTimelineModelPropertyChanged;
                }

                _storylineModel = ClassTypeImplementingInterface.CreateInstance<IStorylineModel>();
                if (null != _timelineModel && null != _storylineModel)
                {
                    _storylineModel.EditingHandler = _timelineModel as IEditActions;
                    this.AddNestedModel(_storylineModel);
                }

                _selectModel = new PlaceHolderSelectModel();
                AddNestedModel(_selectModel);

                // Create TimelineEditorPlayer
                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "Player"))
                {

                    // The timeline preview is registered with TAUManager under a fixed name and
                    // allows double-click, jump-to-start and mark in/out; OnTransportGetStartEnd
                    // later toggles IsJumpToStartAllowed per playback.
                    _timelinePreviewModel = new TimelineEditorPreviewModel();
                    this.AddNestedModel(_timelinePreviewModel);
                    TAUManager.RegisterObject("TemplateEditorPlayer", _timelinePreviewModel);

                    _timelinePreviewModel.EnableDoubleClick = true;
                    _timelinePreviewModel.IsJumpToStartAllowed = true;
                    _timelinePreviewModel.EnableMarkInOut = true;

                    // Create SourcePlayer
                    _sourcePreviewModel = new GenericPreviewModel();
                    this.AddNestedModel(_sourcePreviewModel);

                    _sourcePreviewModel.EnableDoubleClick = true;
                }
                // Set last, once every nested model and player exists, so code reaching the editor
                // through the static field sees it fully built.
                CurrentTemplateEditorModel = this;
            }
        }
        public static TemplateEditorModel CurrentTemplateEditorModel = null;

        public IPreviewMediaPlayerModel PreviewModel
        {
            get { return _previewModel; }
        }

        public ITimelineModel TimelineModel
        {
            get { return _timelineModel; }
        }

        public IStorylineModel StorylineModel
        {
            get { return _storylineModel; }
        }

        public IModel SelectModel
        {
            get { return _selectModel; }
        }

        #region EditorModel methods

        /// <summary>
        /// When true, SetName titles the document as a sub-movie instead of using its file name.
        /// </summary>
        public bool DoNotSave { get; set; }

        /// <summary>
        /// Chooses how to load the editor's data. A uint is the id of a document already held by
        /// the document manager. A list of database objects opens the first movie or stop-motion
        /// project record in it. An existing file path is opened directly. Anything else creates an
        /// empty movie. An ObjectsInDocument value loads nothing. The custom sequence id is cleared
        /// first so GetSequence falls back to the root object.
        /// </summary>
        public override object objData
        {
            set
            {
                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "TemplateEditor.objData.set"))
                {
                    base.objData = value;

                    DefineCustomSequenceId(null);

                    // A boxed uint converts to uint?, so docId is non-null whenever this branch is
                    // entered.
                    if (value is uint)
                    {
                        uint? docId = value as uint?;
                        if (null != docId)
                        {
                            IDocumentManager docManager = PublicInterface.Get<IDocumentManager>();
                            IDocument doc = docManager.GetDocument(docId.Value);
                            if (null == doc)
                                return;

                            ISequence sequence = GetSequence(doc);
                            if (null == sequence)
                                return;

                            // A document with no file name has no place on disk yet, so it gets an
                            // auto-named path in the temp documents folder.
                            string path = doc.FileName;
                            if (string.IsNullOrEmpty(path))
                            {
                                // ## 作为子项目形式打开
                                path = GetAutoNamedFilePath();
                            }

                            string realPath = GetFilenamefromDisk(path);
                            // Setting Document to null runs the setter's cleanup: render files are
                            // cleaned and the previous document is closed before the new one is
                            // taken.
                            if (null != Document)
                                Document = null;
                            FilePath = realPath;
    
                            SetDocumentAndSequence(doc, sequence);
                            // Runs after SetDocumentAndSequence, whose Document setter set the
                            // value to uint.MaxValue, so this branch ends with 0 while the others
                            // keep uint.MaxValue.
                            _initialDocumentVersion = 0;
                        }
                    }
                    else if (!(objData is ObjectsInDocument))
                    {

                        IList<Braveren.TaltaNia.AssetDb.IDbObject> list = null;

                        if (value is IList<Braveren.TaltaNia.AssetDb.IDbObject>)
                        {
                            list = value as IList<Braveren.TaltaNia.AssetDb.IDbObject>;
                        }
                        else if (value is IList<object>)
                        {
                            IList<object> objectList = value as IList<object>;
                            // The list-of-lists form needs at least two elements with the record
                            // list first; a one-element list leaves list null and the value falls
                            // through to CreateEmptyMovie.
                            if (objectList.Count > 1 && objectList[0] is IList<Braveren.TaltaNia.AssetDb.IDbObject>)
                            {
                                list = objectList[0] as IList<Braveren.TaltaNia.AssetDb.IDbObject>;
                            }
                        }

                        if (null != list && list.Count > 0)
                        {
                            foreach (Braveren.TaltaNia.AssetDb.IDbObject dbObject in list)
                            {
                                Braveren.TaltaNia.AssetDb.DbFileRecord rec = dbObject.Record as Braveren.TaltaNia.AssetDb.DbFileRecord;
                                if (null != rec)
                                {
                                    // Only the first record whose asset type is one of the two
                                    // project types is opened; earlier non-project records are
                                    // skipped and later ones are never looked at.
                                    if (rec.AssetType == AssetDbHelper.GetTypeId("MovieProject") || rec.AssetType == AssetDbHelper.GetTypeId("StopMotionProject"))
                                    {
                                        if (!OpenDocFile(rec.FullPath))
                                        {
                                            //  If unsuccessful, open a new project instead.
                                            base.objData = null;
                                            // objData is cleared before the fallback so the editor
                                            // no longer reports the failed selection as its data.
                                            CreateEmptyMovie();
                                        }
                                        return;
                                    }

                                }
                            }
                            // Reached when no record was a project. A document already loaded
                            // earlier is kept; only an editor with no document gets a new empty
                            // movie.
                            if (null == Document)
                                CreateEmptyMovie();

                        }
                        else if ((value is string) && File.Exists(value as string))
                        {
                            if (!OpenDocFile(value as string))
                            {
                                //  If unsuccessful, open a new project instead.
                                base.objData = null;
                                CreateEmptyMovie();
                            }
                            return;
                        }
                        else
                        {
                            CreateEmptyMovie();
                        }
                    }
                    // The early returns above skip this call, but in those branches the Document
                    // setter has already raised IsReadOnly.
                    OnPropertyChanged("IsReadOnly");
                }
            }
        }

        /// <summary>
        /// Opens a file through the document manager and, if its sequence resolves, makes it the
        /// editor's document and returns true. The current document is closed first. Recovery mode
        /// follows the editor manager, or is true when there is none. If the document or its
        /// sequence cannot be obtained, a partly opened document is closed and a localized message
        /// naming the file is shown. Without a document manager the method returns false and shows
        /// nothing.
        /// </summary>
        protected bool OpenDocFile(string fileName)
        {
            IDocumentManager docManager = PublicInterface.Get<IDocumentManager>();
            if (null != docManager)
            {
                // Clearing to null closes the player and the current document before the new file
                // is opened, so only one document is held at a time.
                SetDocumentAndSequence(null, null);

                bool recoveryMode = true;
                IEditorModelManager editorManager = PublicInterface.Get<IEditorModelManager>();
                if (editorManager != null)
                {
                    recoveryMode = editorManager.IsRecoveryMode;
                }

                uint docInfo = docManager.OpenDocument(fileName, recoveryMode);
                IDocument doc = docManager.GetDocument(docInfo);
                if (null != doc)
                {
                    ISequence sequence = GetSequence(doc);
                    if (null != sequence)
                    {
                        FilePath = GetFilenamefromDisk(doc.FileName);
                        SetDocumentAndSequence(doc, sequence);

                        if (null != _timelineModel)
                        {
                            _timelineModel.GetCurrentSequenceEnd();
                        }
                        return true;
                    }
                    else
                    {
                        // The just-opened document has no usable sequence, so render files are
                        // cleaned and it is closed before the error message is shown.
                        CleanupRenderFiles();
                        CloseDocument(doc.DocumentId);
                    }

                }

                string title = StringTranslator.GetString("MNS.Documentloadingfailed");
                string message = StringTranslator.GetString("MNS.Documentloading1") + " " + fileName + "\n\n" + StringTranslator.GetString("MNS.Documentloading2");
                BraverenMessageBox.Show(System.Windows.Application.Current.MainWindow, message, title, MessageBoxButton.OK);
            }
            return false;
        }

        /// <summary>
        /// Creates a new sequence document named from GetAutoNamedFilePath and loads it. Audio is
        /// automatic-type, two channels at 44100 samples per second. The video format comes from
        /// the preset selected in project settings, used as an index into
        /// VideoFormatPresets.Presets. With the HDSKU feature the HD creator is used, which takes
        /// no track count.
        /// </summary>
        void CreateEmptyMovie()
        {
            IDocumentManager docManager = PublicInterface.Get<IDocumentManager>();
            if (null != docManager)
            {
                AudioFormat storytoolAudioFormat = new AudioFormat();
                storytoolAudioFormat.AudioType = AudioType.Auto;
                storytoolAudioFormat.Channels = Routings.Channel0 | Routings.Channel1;
                storytoolAudioFormat.SamplesPerSecond = 44100;

                IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();

                // Four tracks are used only when either the CanFCP or the CanBraverenAM feature is
                // enabled. Otherwise three are used.
                uint cTracks = 4;
                // Example: with PixieFeatureCanFCP off and PixieFeatureCanBraverenAM on, cTracks
                // stays 4; only with both off does it drop to 3.
                if (pixieHandler.IsFeatureEnabled(PixieFeatureenum.PixieFeatureCanFCP) == false &&
                    pixieHandler.IsFeatureEnabled(PixieFeatureenum.PixieFeatureCanBraverenAM) == false)
                {
                    cTracks = 3;
                }

                IProjectSettingsInspectorControlPanelModel iProjectSettingsInspectorControlPanelModel = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
                int defaultIndex = iProjectSettingsInspectorControlPanelModel.SelectedPresetNumber;

                string newFileName = GetAutoNamedFilePath();

                // Closes the current document through the setter before the manager creates the
                // new one.
                Document = null;
                uint uiDocNum;
                if (pixieHandler.IsFeatureEnabled(PixieFeatureenum.PixieFeatureHDSKU) == false)
                {
                    uiDocNum = docManager.NewSequenceDocument(cTracks, VideoFormatPresets.Presets[defaultIndex].VideoSourceInfo.VideoFormat, storytoolAudioFormat, newFileName);
                }
                else
                {
                    uiDocNum = docManager.NewSequenceDocumentHDSKU(VideoFormatPresets.Presets[defaultIndex].VideoSourceInfo.VideoFormat, storytoolAudioFormat, newFileName);
                }

                IDocument doc = docManager.GetDocument(uiDocNum);
                if (null != doc)
                {
                    ISequence sequence = GetSequence(doc);
                    if (null != sequence)
                    {
                        FilePath = GetFilenamefromDisk(doc.FileName);
                        SetDocumentAndSequence(doc, sequence);
                    }
                }
            }
        }

        /// <summary>
        /// Makes a document and sequence the editor's current pair. The player is closed first so
        /// its reference to the old document is gone before the Document setter closes that
        /// document. Document is set before Sequence because SwitchSequence reads each nested
        /// model's Document, which SwitchDocument has just updated. SetName reads FilePath, so
        /// callers set FilePath beforehand. Documents with no file name or inside the temp folder
        /// return before the project import and also skip the missing-media check.
        /// </summary>
        public virtual void SetDocumentAndSequence(IDocument document, ISequence sequence)
        {
            ClosePlayer();

            Document = document;
            Sequence = sequence;

            // Does nothing for a null document, so after clearing to null no preview model is
            // active.
            SetDocumentToPlayer();
            CurrentObject = Document;

            SetName();

            if (null != document)
            {
                string fileName = document.FileName;
                if (string.IsNullOrEmpty(fileName)==true)
                    return;

                IFolderSettingsInspectorControlPanelModel iFolderSettingsInspectorControlPanelModel = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
                // The temp folder is changed to forward slashes and both strings are lowercased
                // before the substring test; a document whose name contains the temp path in that
                // form is treated as temporary and is not imported.
                if (fileName.ToLower().Contains(iFolderSettingsInspectorControlPanelModel.TempDocumentsFolder.Replace("\\", "/").ToLower()))
                    return;
                EditorHelper.ImportProject(document.FileName);
            }

            // Uses the used-media container that RefreshUsedMedia built during the Document
            // switch.
            IMissingMediaModel missingMediaModel = PublicInterface.Get<IMissingMediaModel>();
            if (null != missingMediaModel)
            {
                missingMediaModel.CheckDocumentMissingObjectsMessage(_usedMediaContainer);
            }
        }

        /// <summary>
        /// Chooses the title from DoNotSave and FilePath. Example: with FilePath
        /// "D:\\Work\\intro.tpl", DoNotSave gives "D:\\Work\\intro" (the whole path up to the last
        /// dot), and otherwise the title is "intro.tpl". With no FilePath the localized new-movie
        /// or sub-movie string is used.
        /// </summary>
        protected virtual void SetName()
        {
            // ## 注解：如果是作为子项目打开的，那么，使用默认字符串，执行后面的猫步。
            string name = StringTranslator.GetString("TE.Newmovie");
            if (DoNotSave)
            {
                name = StringTranslator.GetString("TE.SubMovie");
                if (!string.IsNullOrEmpty(FilePath))
                {
                    name = FilePath.Substring(0, FilePath.LastIndexOf("."));
                }
            }
            else if (!string.IsNullOrEmpty(FilePath))
            {
                name = Path.GetFileName(FilePath);
            }

            // Goes through the Name override, which also copies the title to the active preview.
            this.Name = name;
        }

        /// <summary>
        /// Unloads the player, then setting null makes the setter detach its handlers.
        /// </summary>
        void ClosePlayer()
        {
            if (null != ActiveTimelinePreviewModel)
            {
                ActiveTimelinePreviewModel.Unload();
                ActiveTimelinePreviewModel = null;
            }
        }

        /// <summary>
        /// Stops every active viewer, then makes the timeline preview active again; with
        /// ClosePlayer having set null before, this re-runs attach and initialisation against the
        /// new document.
        /// </summary>
        void SetDocumentToPlayer()
        {
            if (null != Document)
            {
                StopActiveViewers();
                SwitchActiveTimelinePreviewModel();
            }
        }

        /// <params name="preview">
        /// 目前只能是 TimelinePreviewModel（每一个窗口都占用自己的 Player 对象）
        /// </params>
        protected virtual void OpenPlayerWithDocument(IPreviewMediaPlayerModel preview, IDocument document)
        {
            ISequence sequence = GetSequence(document);
            if (null != sequence)
            {
                preview.SetClip(sequence, (MTime)(null != TimelineModel ? TimelineModel.ScrubberTime : 0));
            }
        }

        /// <summary>
        /// An infinite start and end make the whole sequence playable; the position matches the
        /// scrubber so the player and timeline start in step; AdjustPlayerTrimMode then sets seek
        /// behaviour for the current edit mode.
        /// </summary>
        void InitPlayer(IGenericPreviewModel previewModel)
        {
            double scrubberTime = TimelineModel.ScrubberTime;
            previewModel.SetPlayerStart(MTime.MInfinity);
            previewModel.SetPlayerEnd(MTime.PInfinity);
            previewModel.Position = (MTime)scrubberTime;
            AdjustPlayerTrimMode();
        }

        /// <summary>
        /// 定义打开的 Document 里应该用哪一个 Sequence.
        /// </summary>
        protected void DefineCustomSequenceId(ID sequenceId)
        {
            _customSequenceId = sequenceId;
        }

        protected ID GetCustomSequenceId()
        {
            return _customSequenceId;
        }

        /// <summary>
        /// Resolves the sequence to use in a document: the custom id when one is defined, else the
        /// root object. The result comes back as ISequence through As, and callers treat null as
        /// failure.
        /// </summary>
        protected virtual ISequence GetSequence(IDocument document)
        {
            if (null == document)
                return null;

            ID customSequenceId = GetCustomSequenceId();
            if (customSequenceId != null)
            {
                return document.GetObject(customSequenceId).As<ISequence>();
            }
            else
            {
                return document.GetObject(document.RootObjectId).As<ISequence>();
            }
        }

        /// <summary>
        /// Auto-names the default template file name in the movie documents folder, then keeps only
        /// the resulting file name and places it in the temp documents folder. The returned path is
        /// therefore in the temp folder, which SetDocumentAndSequence excludes from project import.
        /// </summary>
        protected virtual string GetAutoNamedFilePath()
        {
            IFolderSettingsInspectorControlPanelModel iFolderSettingsInspectorControlPanelModel = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
            string newFileName = Path.Combine(iFolderSettingsInspectorControlPanelModel.MovieDocumentsFolder,
                                              iFolderSettingsInspectorControlPanelModel.TemplateFileDefaultName);
            newFileName = Path.Combine(iFolderSettingsInspectorControlPanelModel.TempDocumentsFolder, Path.GetFileName(FileUtil.AutonameFile(newFileName)));
            return newFileName;
        }

        /// <summary>
        /// Returns the path as found by Directory.GetFiles, using the file name as the search
        /// pattern; the last match wins. A null path, a missing folder or no match returns the
        /// input unchanged. Only the file-name part can take its casing from disk: GetFiles
        /// prefixes matches with the lowercased folder passed to it.
        /// </summary>
        public string GetFilenamefromDisk(string file1)
        {
            string realFilename = file1;
            if (file1 != null)
            {
                string folder = Path.GetDirectoryName(file1.ToLower());

                if (Directory.Exists(folder))
                {
                    string[] files = Directory.GetFiles(folder, Path.GetFileName(file1));
                    foreach (string filename in files)
                    {
                        realFilename = filename; // actual file should have proper casing.
                    }
                }
            }
            return realFilename;
        }

        #endregion

        /// <summary>
        /// Gives outside callers the current document without the protected setter.
        /// </summary>
        public IDocument GetDocument()
        { return _document; }

        /// <summary>
        /// Switching documents is a fixed sequence. Render files are cleaned, the player drops the
        /// document, and the old document is closed and unsubscribed. The field is swapped under
        /// _documentCS and the new document subscribed. The nested models are then re-pointed, and
        /// Dirty and IsReadOnly are raised. Setting null is how callers close the current document.
        /// </summary>
        protected virtual IDocument Document
        {
            get { return _document; }
            set
            {
                if (null != _document)
                {
                    CleanupRenderFiles();
                    if (null != ActiveTimelinePreviewModel)
                    {
                        ActiveTimelinePreviewModel.SetDocument((IDocument)null);
                    }

                    CloseDocument(_document.DocumentId);
                }

                if (null != _document)
                {
                    _document.Changed -= this.OnDocumentChanged;
                }

                lock (_documentCS)
                {
                    _document = value;
                }

                if (null != _document)
                {
                    _document.Changed += this.OnDocumentChanged;
                }
                SwitchDocument();

                NotifyDirtyStateChanged();
                OnPropertyChanged("IsReadOnly");
            }
        }


        /// <summary>
        /// Copies Dirty into the active preview's IsClipDirty so the player reflects unsaved
        /// changes, then raises Dirty for bindings.
        /// </summary>
        private void NotifyDirtyStateChanged()
        {
            if (null != ActiveTimelinePreviewModel)
            {
                ActiveTimelinePreviewModel.IsClipDirty = this.Dirty;
            }
            OnPropertyChanged("Dirty");
        }

        /// <summary>
        /// Reports false when no document is open.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return _document != null ? _document.IsReadOnly : false;
            }
        }

        /// <summary>
        /// Gives each nested model the document again by asking the manager for it by id. The
        /// select model also gets the current placeholder picture guid. Then the version marker is
        /// reset and the used-media snapshot rebuilt. Without a document manager nothing is
        /// changed.
        /// </summary>
        void SwitchDocument()
        {
            IDocumentManager docManager = PublicInterface.Get<IDocumentManager>();
            if (null == docManager)
                return;

            if (null != TimelineModel)
            {
                TimelineModel.Document = null != Document ? docManager.GetDocument(Document.DocumentId) : null;
            }

            if (null != StorylineModel)
            {
                StorylineModel.Document = null != Document ? docManager.GetDocument(Document.DocumentId) : null;
            }

            if (null != SelectModel)
            {
                (SelectModel as PlaceHolderSelectModel).Document = null != Document ? docManager.GetDocument(Document.DocumentId) : null;
                (SelectModel as PlaceHolderSelectModel).ReplacePictureGuid = _replacePictureGuid;
            }
            _initialDocumentVersion = uint.MaxValue;
            RefreshUsedMedia();
        }
        /// <summary>
        /// Called on each document switch so the missing-media check and SetSourceViewer work from
        /// the new document's used media.
        /// </summary>
        private void RefreshUsedMedia()
        {
            _usedMediaTimestamp = Environment.TickCount;
            _usedMediaContainer = (null != Document) ? Document.GetUsedMedia() : null;
        }

        public Dispatcher UIDispatcher
        {
            get { return _uiDispatcher; }
            set { _uiDispatcher = value; }
        }

        /// <summary>
        /// Events from other threads are posted with BeginInvoke at Send priority, the highest
        /// dispatcher priority, so the handler runs asynchronously on the UI thread. Events are
        /// dropped when no dispatcher is set.
        /// </summary>
        void OnDocumentChanged(object sender, DocumentChangedEventArgs changedArgs)
        {
            if (null == _uiDispatcher) return;

            // Our models aren't thread safe.  If not on the UI thread, invoke on it
            if (_uiDispatcher.CheckAccess())
                OnDocumentChangedUIThread(changedArgs);
            else
                _uiDispatcher.BeginInvoke(DispatcherPriority.Send, new Action<DocumentChangedEventArgs>(OnDocumentChangedUIThread), changedArgs);
        }

        /// <summary>
        /// Document may have become null between posting and running, hence the check. The document
        /// is refreshed before Dirty is read so the notification carries the current state. A null
        /// args object is handled as Modified.
        /// </summary>
        private void OnDocumentChangedUIThread(DocumentChangedEventArgs changedArgs)
        {
            if (null == Document) return;
            Document.Refresh();
            NotifyDirtyStateChanged();
            switch (changedArgs?.ChangeType ?? DocumentChangeType.Modified)
            {
                case DocumentChangeType.Modified:
                    break;
                case DocumentChangeType.Metadata:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Closes by id through the document manager; nothing happens when the manager is not
        /// available.
        /// </summary>
        protected void CloseDocument(uint documentId)
        {
            IDocumentManager docManager = PublicInterface.Get<IDocumentManager>();
            if (null != docManager)
            {
                docManager.CloseDocument(documentId);
            }
        }

        /// <summary>
        /// This function will be called when the player detects a change to one of the document
        /// objects.   This function handles situations where we need to remove our references to
        /// the document so that we don't hold it open.
        /// </summary>
        protected virtual void CleanupRenderFiles()
        {
            if (null != ActiveTimelinePreviewModel)
            {
                // we can fail because we don't have media container in our current state.
                if (!JalreVia.IsMultiCameraView)
                {
                    ActiveTimelinePreviewModel.Player.CleanupRenderFiles();
                }
            }
        }

        /// <summary>
        /// Player callback that sets the range to play. In trim mode or when looping, a window of 3
        /// units either side of the scrubber is used, starting no earlier than 0. Trim mode centres
        /// it on the trim focus, forces looping and returns that window. Looping without trim uses
        /// the first of mark in/out, the timeline range, the selection, or timeline start to
        /// sequence end. Otherwise playback runs from the scrubber to the sequence end plus one
        /// frame.
        /// </summary>
        void OnTransportGetStartEnd(ref MTime start, ref MTime end, ref bool isLoop)
        {

            if (isLoop || _timelineModel.IsTrimMode)
            {
                _timelinePreviewModel.IsJumpToStartAllowed = true;

                AdjustPlayerTrimMode();

                double position = _timelineModel.ScrubberTime;
                
                if (_timelineModel.IsTrimMode)
                {
                    // In trim mode the window follows the trim focus instead of the scrubber, and
                    // isLoop is forced so trims always preview in a loop.
                    position = Sequence.GetTrimFocusPosition();
                    isLoop = true;
                }

                // Example: position 10 gives start 7 and end 13; position 1 gives start 0 because
                // of Math.Max, and end 4.
                start = (MTime)Math.Max(position - 3 * 1, 0.0);
                end = (MTime)(position + 3 * 1);

                if (_timelineModel.IsTrimMode)
                {
                    // when we enter trim mode, update the playhead if it is not within the play range.
                    if ((MTime)_timelineModel.ScrubberTime <= start || (MTime)_timelineModel.ScrubberTime >= end)
                    {
                        _timelineModel.ScrubberTime = position;
                    }
                }

                if (_timelineModel.IsTrimMode)
                {
                    return; 
                }

                if (isLoop && _timelineModel.IsMarkInOutMode)
                {
                    start = (MTime)_timelineModel.MarkIn;
                    end = (MTime)_timelineModel.MarkOut;
                }
                else if (true == _timelineModel.GetRange(out start, out end))
                {
                    // nothing to do;
                }
                else if (true == _timelineModel.GetSelectionStartEnd(out start, out end))
                {
                    // nothing to do
                }
                else
                {
                    start = (MTime)_timelineModel.TimelineStart;
                    end = (MTime)_timelineModel.SequenceEnd;
                }
            }
            else
            {
                // Non-looping playback does not jump to the start; it continues from wherever the
                // scrubber is.
                _timelinePreviewModel.IsJumpToStartAllowed = false;
                start = (MTime)_timelineModel.ScrubberTime;
                // A sequence end of zero or less means nothing to play to, so the timeline end is
                // used instead.
                if (_timelineModel.SequenceEnd <= 0)
                {
                    end = (MTime)_timelineModel.TimelineEnd;
                }
                else
                {
                    end = (MTime)_timelineModel.GetCurrentSequenceEnd();
                    VideoFormat vf = _timelineModel.VideoFormat;
                    // One frame is added so the last frame is included. Example: a sequence end of
                    // 20 with a frame length of 0.04 gives an end of 20.04.
                    if (vf.FrameLength.IsAssigned)
                    {
                        end += _timelineModel.VideoFormat.FrameLength;
                    }
                        
                }
            }
        }

        /// <summary>
        /// There is no equality check, so every assignment re-runs SwitchSequence.
        /// </summary>
        public ISequence Sequence
        {
            get { return _sequence; }
            private set
            {
                _sequence = value;
                SwitchSequence();
            }
        }
        /// <summary>
        /// Each nested model takes its sequence from its own document through GetSequence, so the
        /// custom sequence id rule applies to all of them. A null Sequence clears the custom id so
        /// the next document falls back to its root object. The timeline's PIP edit mode is reset
        /// on every switch. The select model's assignment is gated on the storyline model's
        /// document.
        /// </summary>
        private void SwitchSequence()
        {
            // a guard against Sequence.Changed events processing while we are setting up
            // the bindings
            _isInitializingMetadata = true;
            if (null == Sequence)
            {
                DefineCustomSequenceId(null);
            }

            if (null != TimelineModel)
            {
                TimelineModel.Sequence = (null != TimelineModel.Document) ? GetSequence(TimelineModel.Document) : null;
                TimelineModel.PipEditMode = PipEditMode.None;
            }

            if (null != StorylineModel)
            {
                StorylineModel.Sequence = (null != StorylineModel.Document) ? GetSequence(StorylineModel.Document) : null;
            }

            if (null != SelectModel)
            {
                (SelectModel as PlaceHolderSelectModel).Sequence = (null != StorylineModel.Document) ? GetSequence((SelectModel as PlaceHolderSelectModel).Document) : null;
            }
            _isInitializingMetadata = false;
        }

        /// <summary>
        /// Maps the timeline edit mode to the player's seek monitor and simulate mode; other modes
        /// keep SM_Default and SM_NoCompile. Trimming, twirly-tool and clip moving also switch to
        /// SM_ReSeekOnly. With audio scrubbing, SM_SeekAudio is added to every mapped monitor.
        /// Example: clipMoving with audio scrubbing gives SM_Move | SM_SeekAudio and SM_ReSeekOnly.
        /// </summary>
        void AdjustPlayerTrimMode()
        {
            if (null == TimelineModel)
                return;

            eSeekMonitor seekMonitor = eSeekMonitor.SM_Default;
            eSimulateMode simulateMode = eSimulateMode.SM_NoCompile;
            switch (TimelineModel.TimelineEditModes)
            {
                case TimelineEditModes.clipTrimming:
                    seekMonitor = eSeekMonitor.SM_Trim;
                    if (TimelineModel.IsAudioScrubbing)
                        seekMonitor = eSeekMonitor.SM_Trim | eSeekMonitor.SM_SeekAudio;
                    simulateMode = eSimulateMode.SM_ReSeekOnly;
                    break;
                case TimelineEditModes.TwirlyTool:
                    seekMonitor = eSeekMonitor.SM_TrimAdjust;
                    if (TimelineModel.IsAudioScrubbing)
                        seekMonitor = eSeekMonitor.SM_TrimAdjust | eSeekMonitor.SM_SeekAudio;
                    simulateMode = eSimulateMode.SM_ReSeekOnly;
                    break;
                case TimelineEditModes.ScrubTool:
                    seekMonitor = eSeekMonitor.SM_Trim;
                    if (TimelineModel.IsAudioScrubbing)
                        seekMonitor = eSeekMonitor.SM_Trim | eSeekMonitor.SM_SeekAudio;
                    break;
                case TimelineEditModes.clipMoving:
                    seekMonitor = eSeekMonitor.SM_Move;
                    if (TimelineModel.IsAudioScrubbing)
                        seekMonitor = eSeekMonitor.SM_Move | eSeekMonitor.SM_SeekAudio;
                    simulateMode = eSimulateMode.SM_ReSeekOnly;
                    break;
                case TimelineEditModes.MultiEffectsTool:
                    seekMonitor = eSeekMonitor.SM_Move;
                    if (TimelineModel.IsAudioScrubbing)
                        seekMonitor = eSeekMonitor.SM_Move | eSeekMonitor.SM_SeekAudio;
                    break;
                default:
                    break;
            }
            if (null != ActiveTimelinePreviewModel)
            {
                ActiveTimelinePreviewModel.SetSeekMonitor(seekMonitor);
                ActiveTimelinePreviewModel.SetSimulateMode(simulateMode);
            }
        }

        /// <summary>
        /// A change resets the editor title to the bare localized template title.
        /// </summary>
        ID SourceID
        {
            get { return _sourceID; }
            set
            {
                if (_sourceID != value)
                {
                    _sourceID = value;
                    SetEditorName(string.Empty);
                }
            }
        }

        /// <summary>
        /// The template name is appended directly to the localized title with no separator.
        /// </summary>
        void SetEditorName(string TemplateName)
        {
            this.Name = StringTranslator.GetString("TemplateEditor.TemplateTitle") + TemplateName;

        }

        private void OnPreviewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }
        public void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Dual Mode 表示单窗口双模式 View, 切换 Source 与 Timeline.
        /// 双窗口模式则是用 Tab 切换 Source/Timele Viewer。
        /// </summary>
        public virtual bool IsDualMode
        {
            get
            {
                return _isDualMode;
            }
            set
            {
                _isDualMode = false;
            }
        }

        /// <summary>
        /// Change notification is raised only when the mode actually changes.
        /// </summary>
        public PlayerBarViewModes ViewerMode
        {
            get { return _viewerMode; }
            set
            {
                if (_viewerMode != value)
                {
                    bool dualMode = IsDualMode;
                    _viewerMode = value;

                    OnPropertyChanged("ViewerMode");

                }
            }
        }

        #region IBraverenFramework Members

        IDbObject CurrentBrowserObject
        {
            get { return null; }
        }

        /// <summary>
        /// Loads the current browser object into the source player, or clears it when there is
        /// none. A load happens only when forced or when the record's guid or modification time
        /// differs from the last one loaded. The display mode depends on the timeline player: with
        /// 3D content or used media the saved mode (or LeftView) is restored, otherwise the current
        /// mode is saved once and Error is shown. BrowserSelectedDbObjects is raised in every case.
        /// </summary>
        void SetSourceViewer(bool forceReload)
        {
            bool clearSource = true;

            IDbObject dbObject = CurrentBrowserObject;
            if (null != dbObject)
            {
                clearSource = false;

                if (null != SourcePreviewModel)
                {
                    bool hasUsedMedia = (null != _usedMediaContainer ? _usedMediaContainer.HasMedia : false);

                    // Outside dual mode a single viewer is shared, so showing a source clip
                    // switches it to the source view.
                    if (!IsDualMode)
                    {
                        ViewerMode = PlayerBarViewModes.Source;
                    }

                    if (forceReload || (_sourceViewerClipGuid != dbObject.Record.Guid) || (_sourceViewerClipModificationTime != dbObject.Record.ModificationTime))
                    {
                        _sourceViewerClipGuid = dbObject.Record.Guid;
                        _sourceViewerClipModificationTime = dbObject.Record.ModificationTime;

                        if (null != TimelinePreviewModel && TimelinePreviewModel.Player != null)
                        {
                            if (TimelinePreviewModel.Player.Has3DContent() || hasUsedMedia)
                            {
                                // _oldPreviewMode holds the mode saved when Error was forced.
                                // Restoring clears it, so a later switch to Error saves the mode
                                // again.
                                if (_oldPreviewMode != null)
                                {
                                    SourcePreviewModel.M_Player.PlaybackDisplayMode = (PlaybackDisplayMode)_oldPreviewMode;
                                    _oldPreviewMode = null;
                                }
                                else
                                {
                                    SourcePreviewModel.M_Player.PlaybackDisplayMode = PlaybackDisplayMode.LeftView;
                                }
                            }
                            else
                            {
                                if (_oldPreviewMode == null)
                                {
                                    // Saved only when nothing is stored yet, so repeated Error
                                    // switches keep the first real mode and do not store Error
                                    // itself.
                                    _oldPreviewMode = SourcePreviewModel.M_Player.PlaybackDisplayMode;
                                }
                                SourcePreviewModel.M_Player.PlaybackDisplayMode = PlaybackDisplayMode.Error;
                            }
                        }

                        SourcePreviewModel.SetClip(dbObject);
                    }
                }
            }

            if (clearSource)
            {
                // Resetting the guid means the next source clip always counts as changed and is
                // reloaded.
                _sourceViewerClipGuid = Guid.Empty;
                if (null != SourcePreviewModel)
                {
                    SourcePreviewModel.SetClip((IDbObject)null);
                }
            }

            OnPropertyChanged("BrowserSelectedDbObjects");
        }

        bool _suspendClosed = false;
        /// <summary>
        /// Setting true suspend-closes every active viewer; setting false resumes them.
        /// ResumeViewer and SuspendViewer check this flag to avoid working against a closed player.
        /// </summary>
        public bool SuspendClosed
        {
            get { return _suspendClosed; }
            set
            {
                if (_suspendClosed != value)
                {
                    _suspendClosed = value;

                    if (_suspendClosed)
                    {
                        SuspendClose();
                    }
                    else
                    {
                        Resume();
                    }

                    OnPropertyChanged("SuspendClosed");
                }
            }
        }

        /// <summary>
        /// Iteration ends at the first active mode that has no preview model.
        /// </summary>
        protected void Resume()
        {
            foreach (PlayerBarViewModes viewerMode in this._activeViewers)
            {
                IGenericPreviewModel genericPreviewModel = GetPreviewModel(viewerMode);
                if (null == genericPreviewModel)
                    return;

                genericPreviewModel.Resume();
            }
        }

        /// <summary>
        /// Calls SuspendClose on the preview model of each active viewer mode.
        /// </summary>
        protected void SuspendClose()
        {
            foreach (PlayerBarViewModes viewerMode in _activeViewers)
            {
                IGenericPreviewModel genericPreviewModel = GetPreviewModel(viewerMode);
                genericPreviewModel.SuspendClose();
            }
        }

        /// <summary>
        /// A suspend-closed editor is not resumed per viewer; clearing SuspendClosed resumes all
        /// active viewers at once.
        /// </summary>
        protected void ResumeViewer(PlayerBarViewModes viewerMode)
        {
            if (!SuspendClosed)
            {
                IGenericPreviewModel genericPreviewModel = GetPreviewModel(viewerMode);
                if (null != genericPreviewModel)
                {
                    genericPreviewModel.Resume();
                }
            }
        }

        /// <summary>
        /// Source maps to the source player and Timeline to the active timeline preview; any other
        /// mode, or a missing model, gives null.
        /// </summary>
        protected virtual IGenericPreviewModel GetPreviewModel(PlayerBarViewModes viewerMode)
        {
            if ((viewerMode == PlayerBarViewModes.Source) && (null != SourcePreviewModel))
            {
                return SourcePreviewModel;
            }
            else if ((viewerMode == PlayerBarViewModes.Timeline) && (null != ActiveTimelinePreviewModel))
            {
                return ActiveTimelinePreviewModel;
            }

            return null;
        }

        /// <summary>
        /// Playback always stops; the suspend step is skipped when the viewers are already
        /// suspend-closed.
        /// </summary>
        protected void SuspendViewer(PlayerBarViewModes viewerMode)
        {
            IGenericPreviewModel genericPreviewModel = GetPreviewModel(viewerMode);
            if (null == genericPreviewModel)
                return;

            genericPreviewModel.Stop();
            if (!SuspendClosed)
            {
                genericPreviewModel.Suspend();
            }
        }

        /// <summary>
        /// Iteration ends at the first active mode that has no preview model.
        /// </summary>
        protected void StopActiveViewers()
        {
            foreach (PlayerBarViewModes viewerMode in this._activeViewers)
            {
                IGenericPreviewModel genericPreviewModel = GetPreviewModel(viewerMode);
                if (null == genericPreviewModel)
                    return;

                genericPreviewModel.Stop();
            }
        }

        /// <summary>
        /// Opening the source viewer refreshes it without forcing a reload, so an unchanged clip is
        /// not reloaded.
        /// </summary>
        protected virtual void OnPreActivateViewer(PlayerBarViewModes viewerMode)
        {
            if (viewerMode == PlayerBarViewModes.Source)
            {
                SetSourceViewer(false);
            }
        }

        /// <summary>
        /// Holds each viewer mode at most once, since ActivateViewer skips modes already present.
        /// </summary>
        readonly IList<PlayerBarViewModes> _activeViewers = new List<PlayerBarViewModes>();
        /// <summary>
        /// A mode that is already active is left alone, so it is not reloaded or resumed again.
        /// </summary>
        private void ActivateViewer(PlayerBarViewModes viewerMode)
        {
            if (this._activeViewers.Contains(viewerMode))
                return;

            this._activeViewers.Add(viewerMode);

            OnPreActivateViewer(viewerMode);

            ResumeViewer(viewerMode);
        }

        /// <summary>
        /// Only removes the mode from the list; the player is neither stopped nor suspended here.
        /// </summary>
        private void DeactivateViewer(PlayerBarViewModes viewerMode)
        {
            if (!_activeViewers.Contains(viewerMode))
                return;

            this._activeViewers.Remove(viewerMode);
        }

        /// <summary>
        /// The active list is copied before iterating because DeactivateViewer removes from it.
        /// Example: active {Source, Timeline} and viewers {Timeline} removes Source and leaves
        /// Timeline untouched. New modes are then activated in the order given.
        /// </summary>
        public void SetActiveViewers(IList<PlayerBarViewModes> viewers)
        {
            IEnumerable<PlayerBarViewModes> _activeModesEnum = new List<PlayerBarViewModes>(_activeViewers);
            foreach (PlayerBarViewModes viewer in _activeModesEnum)
            {
                if (!viewers.Contains(viewer))
                {
                    DeactivateViewer(viewer);
                }
            }

            foreach (PlayerBarViewModes viewer in viewers)
            {
                ActivateViewer(viewer);
            }
        }

        /// <summary>
        /// The three list visibility flags start true and are toggled by the matching mouse-down
        /// handlers below.
        /// </summary>
        bool _videoListVis = true;
        bool _audioListVis = true;
        bool _picListVis = true;
        /// <summary>
        /// The only place a non-null preview is made active; assigning it again while it is already
        /// active does nothing.
        /// </summary>
        void SwitchActiveTimelinePreviewModel()
        {
            ActiveTimelinePreviewModel = TimelinePreviewModel;
        }
        /// <summary>
        /// The title is copied to the active preview so the player shows the same name.
        /// </summary>
        public override string Name
        {
            get { return base.Name; }
            set
            {
                base.Name = value;
                if (null != ActiveTimelinePreviewModel)
                {
                    ActiveTimelinePreviewModel.Name = value;
                }
            }
        }

        /// <summary>
        /// Does nothing when no preview is active.
        /// </summary>
        void SetPlayerPos(double time)
        {
            if (null != ActiveTimelinePreviewModel)
            {
                ActiveTimelinePreviewModel.Seek((MTime)time);
            }
        }

        /// <summary>
        /// While the user scrubs, the viewer switches to the timeline and the player follows the
        /// scrubber; in insert mode the player follows without scrubbing. The start of a scrub and
        /// any change of audio scrubbing re-run AdjustPlayerTrimMode so the player seeks in the
        /// matching mode.
        /// </summary>
        void OnTimelineModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ScrubberTime":
                    if (TimelineModel.IsScrubbing)
                    {
                        ViewerMode = PlayerBarViewModes.Timeline;
                    }
                    if (TimelineModel.IsScrubbing || TimelineModel.IsInsertMode)
                    {
                        SetPlayerPos(TimelineModel.ScrubberTime);
                    }
                    break;
                case "IsScrubbing":
                    if (null != ActiveTimelinePreviewModel)
                    {
                        ActiveTimelinePreviewModel.IsScrubbing = TimelineModel.IsScrubbing;
                    }
                    if (TimelineModel.IsScrubbing)
                    {
                        AdjustPlayerTrimMode();
                    }
                    break;
                case "IsAudioScrubbing":
                    AdjustPlayerTrimMode();
                    if (null != ActiveTimelinePreviewModel)
                    {
                        ActiveTimelinePreviewModel.IsAudioScrubbing = TimelineModel.IsAudioScrubbing;
                    }
                    break;
            }
        }

        /// <summary>
        /// Ignores unassigned, infinite and unchanged positions, so repeated player reports of the
        /// same time cause no timeline update. When bMoveView is set the timeline view also scrolls
        /// to the new position.
        /// </summary>
        void MoveScrubber(MTime position, bool bMoveView)
        {
            if (position.IsAssigned && position < MTime.PInfinity && position > MTime.MInfinity && position != TimelineModel.ScrubberTime)
            {
                TimelineModel.ScrubberTime = (double)position;

                // scroll the timeline to the scrubber when scrubbing in the player
                // or when the movement is outside of the current view (e.g. mark In)
                if (bMoveView)
                {
                    TimelineModel.MoveView(position);
                }
            }
        }

        /// <summary>
        /// Keeps the timeline in step with the player. Seek and position changes move the scrubber
        /// only while the user is not scrubbing the timeline. The view scrolls when the player
        /// itself is not scrubbing (for seeks) or is playing (for position updates). Peaks feed the
        /// master meters, a replaced player is handed to the timeline, and the content-control
        /// model is enabled and shared as the timeline needs.
        /// </summary>
        void OnActiveTimelinePreviewPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "WantSeekPosition":
                    if (null != TimelineModel && !TimelineModel.IsScrubbing)
                    {
                        // make sure the scrubber doesn't move if author scrubbed the timeline while frame-forwarding 
                        // or for some other reason (maybe reasons)
                        MoveScrubber((MTime)ActiveTimelinePreviewModel.WantSeekPosition, !ActiveTimelinePreviewModel.IsScrubbing);
                    }
                    break;
                case "Position":
                    if (null != TimelineModel && !TimelineModel.IsScrubbing)
                    {
                        MoveScrubber(ActiveTimelinePreviewModel.Position, ActiveTimelinePreviewModel.IsPlaying);
                    }
                    break;
                case "Peaks":
                    {
                        // Only the first two peak values are used, so the player's Peaks must hold
                        // at least two entries.
                        AudioMeterLevels levels = new AudioMeterLevels(new double[2] { ActiveTimelinePreviewModel.Player.Peaks[0], ActiveTimelinePreviewModel.Player.Peaks[1] });
                        if (null != TimelineModel)
                        {
                            TimelineModel.MasterAudioLevels = levels;
                            TimelineModel.PeakList = ActiveTimelinePreviewModel.Player.PeakList;
                        }
                    }
                    break;
                case "Player":
                    if (null != TimelineModel)
                        TimelineModel.TimelinePlayer = ActiveTimelinePreviewModel.Player;
                    break;
                case "CheckPanoramaViewEffect":
                    if ((null != TimelineModel) && (null != ActiveTimelinePreviewModel) && (null != ActiveTimelinePreviewModel.ContentControlModel))
                    {
                        ActiveTimelinePreviewModel.ContentControlModel.IsEnable = TimelineModel.ContainPanoramaViewEffect();

                    }

                    break;
                case "EditorCanvasContentControlParameter":
                    if (null != TimelineModel && null != ActiveTimelinePreviewModel && null != ActiveTimelinePreviewModel.ContentControlModel)
                    {
                        TimelineModel.PreviewContentControlModel = ActiveTimelinePreviewModel.ContentControlModel;
                    }
                    break;
            }
        }

        #endregion

        /// <summary>
        /// CodeBase is a URI, so its path is unescaped (for example %20 becomes a space) before the
        /// directory is taken.
        /// </summary>
        public static string AssemblyDirectory
        {
            get
            {
                string codeBase = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
                UriBuilder uri = new UriBuilder(codeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                return System.IO.Path.GetDirectoryName(path);
            }
        }

        /// <summary>
        /// Looks up the placeholder picture's record once, using the file under resource next to
        /// the assembly. A found non-empty guid is cached and pushed to the select model. When the
        /// record is not found the field stays Guid.Empty and the lookup runs again on the next
        /// replace.
        /// </summary>
        void CheckReplacePictureGuid()
        {
            if (_replacePictureGuid == Guid.Empty)
            {
                IAssetDbQuery query = PublicInterface.Get<IAssetDbQuery>();
                string placeHolderFilePath = System.IO.Path.Combine(AssemblyDirectory, "resource\\PlaceHolder.jpg");
                DbFileRecordKeyPattern keyPattern = new DbFileRecordKeyPattern(placeHolderFilePath);
                Guid _guid;
                // Get GUID
                if (!query.FindRecord(keyPattern, out _guid))
                {
                    return;
                }
                if (_guid != Guid.Empty)
                {
                    _replacePictureGuid = _guid;
                    if (null != SelectModel)
                    {
                        (SelectModel as PlaceHolderSelectModel).ReplacePictureGuid = _replacePictureGuid;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the guids of checked video, audio and picture items as strings; the HashSet keeps
        /// one copy of a guid checked in more than one list.
        /// </summary>
        void FillCheckedList(ref HashSet<string> CheckedguidMapping)
        {
            foreach (PlaceItem item in (SelectModel as PlaceHolderSelectModel).VideoItems)
            {
                if (item.IsChecked == true)
                {
                    CheckedguidMapping.Add(item.Guid.ToString());
                }
            }
            foreach (PlaceItem item in (SelectModel as PlaceHolderSelectModel).AudioItems)
            {
                if (item.IsChecked == true)
                {
                    CheckedguidMapping.Add(item.Guid.ToString());
                }
            }
            foreach (PlaceItem item in (SelectModel as PlaceHolderSelectModel).PictureItems)
            {
                if (item.IsChecked == true)
                {
                    CheckedguidMapping.Add(item.Guid.ToString());
                }
            }
        }

        /// <summary>
        /// For each sequence in the select model's mapping, clips whose media guid was checked
        /// become numbered placeholder items, which are then replaced by one command. Numbering
        /// starts after the placeholders the sequence already has. Example: with two existing
        /// placeholders _uilayer starts at 3. The first item gets number 3 and palette colour
        /// (3-1)%5 = 2, the next gets 4 and colour 3, and number 6 wraps back to colour 0.
        /// </summary>
        public void ExecuteReplaceFunc()
        {
            CheckReplacePictureGuid();
            HashSet<string> CheckedguidMapping = new HashSet<string>();
            FillCheckedList(ref CheckedguidMapping);
            // Access to each Sequence recorded in the mapping table
            foreach (ISequence sequence in (SelectModel as PlaceHolderSelectModel).sequenceMapping)
            {
                // The shared list is emptied for each sequence so items from a previous sequence
                // are not sent again.
                if (PlaceHolderList != null && PlaceHolderList.Count >= 1)
                {
                    PlaceHolderList.Clear();
                }

                uint uiTrackCount = sequence.GetTrackCount();
                // Starts at 1 and is raised once per existing placeholder clip, so new numbers
                // continue after them.
                int _uilayer = 1;

                // list using to select color
                Color[] colorlist = new Color[]
                {
                    Color.FromArgb(255, 255, 230, 202),
                    Color.FromArgb(255,255, 202,  146),
                    Color.FromArgb(255, 255, 161,  64),
                    Color.FromArgb(255, 234, 123, 0  ),
                    Color.FromArgb(255, 242, 097, 0  ),
                };

                // Add layers
                // Record the number of layers
                for (UInt32 index_track = 0; index_track < uiTrackCount; index_track++)
                {
                    ITrack track = sequence.GetTrack(index_track);
                    UInt32 uiClipCount = track.GetClipCount();
                    for (UInt32 index_clip = 0; index_clip < uiClipCount; index_clip++)
                    {
                        IBaseClip _clip = track.GetClip(index_clip);
                        if (_clip.As<IPlaceholder>() != null)
                        {
                            _uilayer += 1;
                        }
                    }
                }
                for (UInt32 index_track = 0; index_track < uiTrackCount; index_track++)
                {
                    ITrack track = sequence.GetTrack(index_track);
                    UInt32 uiClipCount = track.GetClipCount();
                    for (UInt32 index_clip = 0; index_clip < uiClipCount; index_clip++)
                    {
                        IBaseClip _clip = track.GetClip(index_clip);
                        Guid _guid = SequenceHelper.GetClipMediaGuid(_clip);
                        // Matching is by media guid string, so every clip using a checked media
                        // item in this sequence gets its own placeholder.
                        if (CheckedguidMapping.Contains(_guid.ToString()))
                        {
                            PlaceHolderItem _placeHolderItem = new PlaceHolderItem();
                            _placeHolderItem.BgColorB = colorlist[(_uilayer - 1) % colorlist.Count()].B;
                            _placeHolderItem.BgColorG = colorlist[(_uilayer - 1) % colorlist.Count()].G;
                            _placeHolderItem.BgColorR = colorlist[(_uilayer - 1) % colorlist.Count()].R;
                            _placeHolderItem.DisplayNumber = _uilayer++;
                            _placeHolderItem.uTrackIndex = index_track;
                            _placeHolderItem.uClipIndex = index_clip;
                            _placeHolderItem.PlaceHolderID = _replacePictureGuid;
                            _placeHolderItem.PlaceHolderName = StringTranslator.GetString("Template.Placeholder.DisplayName");
                            PlaceHolderList.Add(_placeHolderItem);
                        }
                    }
                }
                // Sequences with no checked clips issue no command.
                if (PlaceHolderList.Count >= 1)
                {
                    ReplaceWithPlaceHolderCmd(sequence, PlaceHolderList);
                }
            }
        }

        /// <summary>
        /// Builds a replace-with-placeholder command for the sequence by object id in normal edit
        /// mode and runs it through CommandSequence; it returns quietly without a command registry.
        /// ToArray hands the command a copy, so clearing PlaceHolderList for the next sequence does
        /// not change it.
        /// </summary>
        private void ReplaceWithPlaceHolderCmd(ISequence seq, List<PlaceHolderItem> itemList)
        {
            ICommandRegistry service = PublicInterface.Get<ICommandRegistry>();
            if (null == service)
                return;

            IReplaceWithPlaceHolderCmd replaceCmd = service.CreateCommand<IReplaceWithPlaceHolderCmd>();
            replaceCmd.SetSequence(seq.ObjectId);
            replaceCmd.SetPlaceItemList(itemList.ToArray());
            replaceCmd.SetEditMode(SequenceEditMode.Normal);
            this.CommandSequence.Execute(replaceCmd);
        }

        string GetTemplateSavePath()
        {
            return string.Empty;
        }

        /// <summary>
        /// Asks for a file name in the template folder, with a new default name and a filter for
        /// the template extension. A null answer means the user cancelled and returns false. The
        /// current document is saved to that file, then imported into the asset database under the
        /// localized templates / my templates group. An import failure returns false. The method
        /// uses Document directly, so a document must be open.
        /// </summary>
        public override bool Save()
        {
            string filter = StringTranslator.GetString("Template.Project") + "|*" + ProjectFileTypes.TemplateExt;
            IFolderSettingsInspectorControlPanelModel panel = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
            string fileDir = panel.TemplateFilesFolder;
            string title = StringTranslator.GetString("Template.NewProjectName");
            string defaultFileName = JalreVia.GetNewFileName(fileDir, title, Braveren.RenroTia.Api.ProjectFileTypes.TemplateExt);
            string fileName = JalreVia.AskForFileName(fileDir, defaultFileName, filter, true);

            if (fileName != null)
            {
                IDocumentManager docMgr = PublicInterface.Get<IDocumentManager>();
                docMgr.SaveDocument(Document.DocumentId, fileName, false, true, false);

                IAssetDbImport assetDbImport = PublicInterface.Get<IAssetDbImport>();
                Braveren.TaltaNia.AssetDb.DbFileRecord tmpDbFileRecord = null;
                ImportInfo importInfo = new ImportInfo();
                // The group path is built from two localized node names joined with "/".
                importInfo.GroupPath = StringTranslator.GetString("SplitScreen.TemplatesNode") + "/" + StringTranslator.GetString("SplitScreen.MyTemplatesNode");
                if (assetDbImport.ImportFile(fileName, true, importInfo, ref tmpDbFileRecord) == false)
                {
                    return false;
                }

                return true;
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Each mouse-down flips the video list visibility; the property raises its change only
        /// because the value always differs.
        /// </summary>
        public void OnVideoBlkMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.VideoListVis = !this.VideoListVis;
        }

        /// <summary>
        /// Runs trace and debug bookkeeping, then detaches and shuts down the timeline model before
        /// clearing Document. Since _timelineModel is then null, SwitchDocument and SwitchSequence
        /// skip the timeline while the document is closed. Returns true after the base shutdown.
        /// </summary>
        public override bool Shutdown()
        {
            UEIPAdapter.Trace("TemplateEditor", "Close");
            TAUManager.UnregisterObject("TemplateEditorModel");
            //尾部调用 Shutdown() 以后调用垃圾回收 GC 执行自动析构流程//
            MemDebug.ShouldCollect(this, typeof(TemplateEditorModel).Name, "TemplateEditorModel");
            if (_timelineModel != null)
            {
                _timelineModel.PropertyChanged -= this.OnTimelineModelPropertyChanged;
                _timelineModel.Shutdown();
                _timelineModel = null;
            }
            // Setting null closes the document through the manager and drops the Changed
            // subscription.
            this.Document = null;
            base.Shutdown();
            return true;
        }

        /// <summary>
        /// Notifies only on a real change, so setting the same value raises nothing.
        /// </summary>
        public bool VideoListVis
        {
            get
            {
                return _videoListVis;
            }
            set
            {
                if (_videoListVis != value)
                {
                    _videoListVis = value;
                    this.OnPropertyChanged("VideoListVis");
                }
            }
        }

        /// <summary>
        /// Flips the audio list visibility on each mouse-down.
        /// </summary>
        public void OnAudioBlkMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.AudioListVis = !this.AudioListVis;
        }

        public bool AudioListVis
        {
            get
            {
                return _audioListVis;
            }
            set
            {
                if (_audioListVis != value)
                {
                    _audioListVis = value;
                    this.OnPropertyChanged("AudioListVis");
                }
            }
        }

        /// <summary>
        /// Flips the picture list visibility on each mouse-down.
        /// </summary>
        public void OnPicBlkMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.PicListVis = !this.PicListVis;
        }

        public bool PicListVis
        {
            get
            {
                return _picListVis;
            }
            set
            {
                if (_picListVis != value)
                {
                    _picListVis = value;
                    this.OnPropertyChanged("PicListVis");
                }
            }
        }
        /// <summary>
        /// Null means no display mode is saved; SetSourceViewer stores the mode here before forcing
        /// Error and restores it later.
        /// </summary>
        private PlaybackDisplayMode? _oldPreviewMode;

    }
}
