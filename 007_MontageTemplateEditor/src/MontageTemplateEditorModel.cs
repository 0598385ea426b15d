/*
 * Drives a montage (split-screen) template editor. The constructor builds nested library,
 * pan-zoom, preview and bottom-bar models and wires their commands. The objData setter then loads
 * the sequence to edit, taken either from objects inside an open document or from a single
 * montage-template library record. A default split-screen sequence is first refreshed from its
 * template graph, then the split-graph effects are flagged as being edited. Only after that is the
 * document version recorded, and IsUndoEnable later compares against that baseline. Duration
 * changes go through a reset-duration command, and Shutdown unhooks handlers and closes any
 * document this model opened itself.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands.Sequence;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Contexts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace MontageTemplateEditor
{
    public partial class MontageTemplateEditorModel : EditorModel, IPublicInterface, IMontageTemplateEditorModel
    {
        #region Protected Members

        /// <summary>
        /// Assigned by the objData setter only on the library path, and only when the opened
        /// sequence is not a default split-screen sequence.
        /// </summary>
        private string _filePath = string.Empty;
        /// <summary>
        /// Set to true when objData opened the document itself from a library record. Shutdown then
        /// asks the document manager to close that document by its id.
        /// </summary>
        private bool _openInLibrary = false;

        /// <summary>
        /// Starts at MinDuration (10) cast to MTime. On the in-document load path it is replaced by
        /// the sequence's ClipDuration.
        /// </summary>
        private MTime _duration = (MTime)MinDuration;

        /// <summary>
        /// Lower bound checked by SetDurationCommandExecute; a requested duration below 10 is
        /// ignored.
        /// </summary>
        private const double MinDuration = 10;
             
        private ModelCommand _setDurationCommand;

        private bool _saved = false;
        /// <summary>
        /// Filled through the out parameters of GetTrackAndIndex when objData receives a parent
        /// sequence; read back through TrackIndex and ClipIndex.
        /// </summary>
        private uint _trackIndex = 0;
        private uint _clipIndex = 0;

        private int _fitZoomSelectedIndex;
        /// <summary>
        /// Each item carries localized text as Content and a FitZoomEnum as Tag. The list order is
        /// fixed by the constructor's AddFitZoomComboItem calls.
        /// </summary>
        private ObservableCollection<ComboBoxItem> _fitZoomComboList = new ObservableCollection<ComboBoxItem>();
        private List<string> _aspectRatioItemList = new List<string>();
        private Dictionary<string, double> _aspectRatioDictionary = new Dictionary<string, double>();

        private double _canvasRectWidth = 0;
        private double _canvasRectHeight = 0;
        private bool _isShowGrid = false;
        private Dispatcher _uiDispatcher;
       

        private ModelCommand _deleteshapeCommand;


        private ValuePropertyBag _theSplitGraphBag;
        private ValuePropertyBag _theClipPropertyBag;

        private const   double MinRotateAngle   = -720.0;
        private const   double MaxRotateAngle   = 720.0;
        private const   double MinPositionValue = -200.0;
        private const   double MaxPositionValue = 200.0;
        private const   double MinClipSizeValue = 0.1; 
        private const   double MinSplitGraphSizeValue = 1.0;        
        private const   double MaxSizeValue     = 200.0;
        private double _curWidthRatio;
        private double _curHeightRatio;

        private MTime InitialViewTime = MTime.Unassigned;
        private MTime _clipIn = MTime.MInfinity;
        private MTime _clipOut = MTime.PInfinity;
        private MTime _markin = (MTime)0;
        private MTime _markout = (MTime)0;
        private IRichLibraryModel _compactLibraryModel;
        private IPanZoomModel _panZoomModel;
        private IPreviewMediaPlayerModel _previewModel;
        private IEditorBottomBarModel _editorBBModel;
        private double _PreviewDuration;
        /// <summary>
        /// Default format taken from the first preset; loading a sequence overwrites it via
        /// GetVideoFormat.
        /// </summary>
        private VideoFormat _videoFormat = VideoFormatPresets.Presets[0].VideoSourceInfo.VideoFormat;
        /// <summary>
        /// uint.MaxValue until objData records the loaded document's version. IsUndoEnable compares
        /// the document against this value.
        /// </summary>
        private uint _initialDocumentVersion = uint.MaxValue;
        private object _documentCS = new object();
        private List<MTime> sectionpoints = new List<MTime>();
        private List<bool> sectionadjust = new List<bool>();
        private double _VisibleTimespan;
        private double _VisibleStartTime;
        private ID _sourceID;
        private ITrack _parentTrack;
        private ISequence _parentSequence;
        private ISequence _sequence;
        private bool _ParentTrackDisabled;
        private IDocument _document;
        private bool _keyframesEnabled;
        /// <summary>
        /// Created in the constructor together with its seek, create, delete, copy and paste
        /// commands.
        /// </summary>
        public KeyframedParametersList _Keyframes;
        private ModelCommand _ToggleKeyframeCommand;
        private ModelCommand _NextKeyframeCommand;
        private ModelCommand _PrevKeyframeCommand;
        private IOperatorProperty _clipPropertyIOP;
        private PipInfo _clipPipInfo;
        /// <summary>
        /// Parameter ids used by the clip property operator; _propertyParameterIDs repeats them.
        /// </summary>
        private const int ParameterID_Property_PositionX = 1;
        private const int ParameterID_Property_PositionY = 2;
        private const int ParameterID_Property_PositionZ = 41;
        private const int ParameterID_Property_SizeX = 3;
        private const int ParameterID_Property_SizeY = 4;
        private const int ParameterID_Property_Rotation = 5;
        private const int ParameterID_Property_Opacity = 6;
        private bool _isMotionTrackToolEnable;
        private MotionTrackMode _motionTrackMode;
        private List<System.Windows.Point> _motionTrackPath;
        protected ISource __iSource;
        public IBaseClip _iClip;
        private bool isExpanded;
        private ShapeToolType _toolSelector;
        private SplitGraph _graphObject;
        private uint _graphShapeCount;
        private SplitGraph _selectedGraph;
        private DbFileRecord _placeHolderRecord;
        private bool _inSimulation;
        private MTime _keyFrameCopyTime = MTime.Unassigned;
        private PipEditMode _curEditMode = PipEditMode.Both;
        /// <summary>
        /// Public flag that starts true.
        /// </summary>
        public bool isLinkSize = true;

        /// <summary>
        /// Same ids as the constants above, in the order PositionX, PositionY, PositionZ, SizeX,
        /// SizeY, Rotation, Opacity.
        /// </summary>
        readonly int[] _propertyParameterIDs = new int[] { 1, 2, 41, 3, 4, 5, 6 };

        List<TimelinePanelItem> _pathItems = new List<TimelinePanelItem>();

        private bool _IsVideoMonEnabled = true;
        private bool _IsAudioMonEnabled = true;
        int selectIndex = -1;

        ObservableCollection<InputValueproperty> _inputPropList = new ObservableCollection<InputValueproperty>();

        int _selectedShapeTrackIndex = -1;

        List<uint> _trackIndexList = new List<uint>();

        int needUpdateInputTrackIndex = -1;
        private int _inspector_SelectedIndex = -1;
        #endregion

        #region Motion Tracking

        /// <summary>
        /// Native motion-tracking entry points in GraphCalculate.dll. The IntPtr returned by
        /// InitTrackingManager is the handle that StartTracker, GoTracker and
        /// DestroyTrackingManager each take as their first argument.
        /// </summary>
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_MotionTrack_DestroyTrackingManager", CharSet = CharSet.Unicode)]
        public static extern void GraphCalculate_MotionTrack_DestroyTrackingManager(IntPtr ptr);

        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_MotionTrack_InitTrackingManager", CharSet = CharSet.Unicode)]
        public static extern IntPtr GraphCalculate_MotionTrack_InitTrackingManager(int nWidth, int nHeight, int nPitch, int size);

        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_MotionTrack_StartTracker", CharSet = CharSet.Unicode)]
        public static extern void GraphCalculate_MotionTrack_StartTracker(IntPtr ptr, byte[] pBuffer, ref TrackPoint pts, int size);

        /// <summary>
        /// Besides filling the buffer-derived TrackPoint, GoTracker writes its results back through
        /// the ref pointIdx and size arguments.
        /// </summary>
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_MotionTrack_GoTracker", CharSet = CharSet.Unicode)]
        public static extern void GraphCalculate_MotionTrack_GoTracker(IntPtr ptr, byte[] pBuffer, double position, ref TrackPoint pts, ref int pointIdx, ref int size);

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the nested models through ClassTypeImplementingInterface.CreateInstance and
        /// registers each one with AddNestedModel. The library and preview models are null-checked
        /// before use, but the pan-zoom and bottom-bar models are dereferenced directly.
        /// </summary>
        public MontageTemplateEditorModel()
        {
            UEIPCS.UEIPAdapter.Trace("SplitScreen", "Open");
            using (GBMess messLogger = new GBMess(DebugUser.Perf.Misc.OpenEditor,
                                "MontageTemplateEditorModel::MontageTemplateEditorModel()"))
            {
                // Records the dispatcher of the thread running the constructor.
                _uiDispatcher = Dispatcher.CurrentDispatcher;

                isExpanded = true;

                selectIndex = -1;
                
                // Runs before objData can be set. Both objData and SetDurationCommandExecute
                // dereference _placeHolderRecord.Guid when they build RecordInsertInfo.
                GetPlaceHolderImgInfo();

                _compactLibraryModel = ClassTypeImplementingInterface.CreateInstance<IRichLibraryModel>();
                if (_compactLibraryModel != null)
                {
                    _compactLibraryModel.IsFullsized = false;
                    _compactLibraryModel.LibraryModel.BrowserItemExecute += OnBrowserItemExecute;
                    // Library items are handled by OnBrowserItemExecute here rather than opening
                    // their own editor.
                    _compactLibraryModel.OpenEditorOnExecute = false;
                }
                AddNestedModel(_compactLibraryModel);

                _panZoomModel = ClassTypeImplementingInterface.CreateInstance<IPanZoomModel>();
                // Listens to the calculator object inside the pan-zoom model, not to the model
                // itself.
                _panZoomModel.PnZCal.PropertyChanged += OnPanZoomModelChanged;
                AddNestedModel(_panZoomModel);

                _previewModel = ClassTypeImplementingInterface.CreateInstance<IPreviewMediaPlayerModel>();
                if (_previewModel != null)
                {
                    _previewModel.M_Player.PlaybackQualityMode = PlaybackQuality.Best;
                    _previewModel.PropertyChanged += OnPreviewModelChanged;
                }
                AddNestedModel(_previewModel);

                _editorBBModel = ClassTypeImplementingInterface.CreateInstance<IEditorBottomBarModel>();
                // The bottom bar shares this same pan-zoom instance. Its state starts at Fit,
                // which matches FitZoomSelectedIndex defaulting to 0, the Fit entry.
                _editorBBModel.PanZoomModel = _panZoomModel;
                if (_editorBBModel.PanZoomModel != null)
                {
                    _editorBBModel.PanZoomModel.PanZoomState = PanZoomStates.Fit;
                }

                _editorBBModel.LibraryModel = _compactLibraryModel;
                // Flags are OR-ed together, so the bar shows cancel/OK, save-as, preview, zoom and
                // smart tabs.
                _editorBBModel.Elements = EditorBottomBarElements.CancelOk  |
                                          EditorBottomBarElements.SaveAs    |
                                          EditorBottomBarElements.Preview   |
                                          EditorBottomBarElements.Zoom      |
                                          EditorBottomBarElements.SmartTabs;
                // Every bottom-bar command is created with a null can-execute, so none of them is
                // ever disabled by this model.
                _editorBBModel.CancelCommand = new StateModelCommand(CancelCommandExecute, null);
                _editorBBModel.OkCommand = new StateModelCommand(OkCommandExecute, null);
                _editorBBModel.SaveAsCommand = new StateModelCommand(SaveAsCommandExecute, null);
                _editorBBModel.FullScreenCommand = new StateModelCommand(FullScreenCommandExecute, null);
                _editorBBModel.ShowGridCommand = new StateModelCommand(ShowGridCommandExecute, null);

                AddNestedModel(_editorBBModel);

                _deleteshapeCommand = new ModelCommand(DeleteShapeCommandFunc, null);

                InitBag();

                _Keyframes = new KeyframedParametersList();
                _Keyframes.SeekCommand = new ModelCommand(SeekCommandExecute, null);
                // Create and delete both route to ToggleKeyframeCommandExecute. Paste is the only
                // keyframe command with a can-execute check.
                _Keyframes.CreateKeyCommand = new ModelCommand(ToggleKeyframeCommandExecute, null);
                _Keyframes.DeleteKeyCommand = new ModelCommand(ToggleKeyframeCommandExecute, null);
                _Keyframes.CopyKeyCommand = new ModelCommand(CopyKeyframeCommandExecute, null);
                _Keyframes.PasteKeyCommand = new ModelCommand(PasteKeyframeCommandExecute, PasteKeyframeCommandCanExecute);
                _Keyframes.ChangeRequest += OnKeyframeChangeRequest;

                _ToggleKeyframeCommand = new ModelCommand(ToggleKeyframeCommandExecute, null);
                _NextKeyframeCommand = new ModelCommand(NextKeyframeCommandExecute, null);
                _PrevKeyframeCommand = new ModelCommand(PrevKeyframeCommandExecute, null);
                _setDurationCommand = new ModelCommand(SetDurationCommandExecute, null);

                // Insertion order sets the combo index: 0 Fit, 1 10%, 2 25%, 3 50%, 4 75%, 5 100%,
                // 6 200%, 7 400%.
                AddFitZoomComboItem(StringTranslator.GetString("TimelineTransportView.FitZoom.Fit"), FitZoomEnum.fit);
                AddFitZoomComboItem(StringTranslator.GetString("TimelineTransportView.FitZoom.Persent_10"), FitZoomEnum.persent_10);
                AddFitZoomComboItem(StringTranslator.GetString("TimelineTransportView.FitZoom.Persent_25"), FitZoomEnum.persent_25);
                AddFitZoomComboItem(StringTranslator.GetString("TimelineTransportView.FitZoom.Persent_50"), FitZoomEnum.persent_50);
                AddFitZoomComboItem(StringTranslator.GetString("TimelineTransportView.FitZoom.Persent_75"), FitZoomEnum.persent_75);
                AddFitZoomComboItem(StringTranslator.GetString("TimelineTransportView.FitZoom.Persent_100"), FitZoomEnum.persent_100);
                AddFitZoomComboItem(StringTranslator.GetString("TimelineTransportView.FitZoom.Persent_200"), FitZoomEnum.persent_200);
                AddFitZoomComboItem(StringTranslator.GetString("TimelineTransportView.FitZoom.Persent_400"), FitZoomEnum.persent_400);

                // Registered under this exact name; Shutdown unregisters the same string.
                TAUManager.RegisterObject("MontageTemplateEditorModel", this);

                IsUpdateDocumentEnable = false;
            }

        }

        #endregion

        #region Initalize
        /// <summary>
        /// Runs the base initialization first, then hands this model to the bottom bar.
        /// </summary>
        public override void Initialize(MVCInfo info)
        {
            using (GBMess messLogger = new GBMess(DebugUser.Perf.Misc.OpenEditor,
                        "MontageTemplateEditorModel::Initialize"))
            {
                base.Initialize(info);
                if (_editorBBModel != null)
                {
                    _editorBBModel.Initialize(this);
                }
            }
        }
      

        /// <summary>
        /// Unhooks the library and preview handlers before base.Shutdown. The document is closed
        /// afterwards, and the method returns true in every case.
        /// </summary>
        public override bool Shutdown()
        {
            UEIPCS.UEIPAdapter.Trace("SplitScreen", "Close");
            TAUManager.UnregisterObject("MontageTemplateEditorModel");
            if (_compactLibraryModel != null)
            {
                _compactLibraryModel.LibraryModel.BrowserItemExecute -= OnBrowserItemExecute;
            }

            MemDebug.ShouldCollect(this, typeof(MontageTemplateEditorModel).Name, "MontageTemplateEditorModel");

            if(_previewModel != null)
                _previewModel.PropertyChanged -= OnPreviewModelChanged;

            base.Shutdown();            
            // A document opened from a library record is closed through the document manager by
            // its id, before CloseDocument runs. This branch dereferences _document, so it relies
            // on a document having been set.
            if (_openInLibrary)
            {
                Braveren.TaltaNia.IDocumentManager docMgr = Braveren.AppFramework.PublicInterface.Get<Braveren.TaltaNia.IDocumentManager>();
                docMgr.CloseDocument(_document.DocumentId);
            }
            CloseDocument();
            return true;
        }

        #endregion
        #region Model Properties
        public MTime DocumentDuration
        {
            get { return _duration; }
            set
            {
                // Raises DocumentDuration only when the value actually changes.
                if (_duration != value)
                {
                    _duration = value;
                    OnPropertyChanged("DocumentDuration");
                }
            }
        }

        public System.Windows.Input.ICommand SetDurationCommand
        {
            get { return _setDurationCommand; }
        }

        private void SetDurationCommandExecute(object parameter)
        {
            if (!(parameter is string))
                return;

            double mduration = Convert.ToDouble(parameter as string);

            if (DocumentDuration != mduration &&
                mduration >= MinDuration)
            {                
                ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
                IResetDocumentDurationCommand resetCimd = cmdRegistry.CreateCommand<IResetDocumentDurationCommand>();
                // The insert info spans from 0 to the old duration aligned to the frame length,
                // keyed by the placeholder record's Guid. It is built before the null check on the
                // command.
                RecordInsertInfo info = new RecordInsertInfo(_placeHolderRecord.Guid, (MTime)0, (MTime)_duration.Align(VideoFormat.FrameLength));

                if (resetCimd != null)
                {
                    (resetCimd as ISequenceEditCommand).SetSequence(_sequence.ObjectId);
                    (resetCimd as ISequenceEditCommand).SetEditMode(SequenceEditMode.Video);
                    (resetCimd as IBaseSplitGraphCommand).AddInsertInfo(info);
                    (resetCimd as IBaseSplitGraphCommand).CurrentTime = PreviewModel.Position;
                    (resetCimd as IBaseSplitGraphCommand).Duration = DocumentDuration.Align(VideoFormat.FrameLength);
                    // The new duration is passed unaligned, while the Duration set just above is
                    // the old value aligned to the frame length.
                    resetCimd.NewDuration = (MTime)mduration;

                    CommandSequence.Execute(resetCimd as Braveren.AppFramework.ICommand);
                }
            }      
        }
        #endregion

        #region Input Data

        /// <summary>
        /// Only a setter is overridden here. Input that is neither an ObjectsInDocument nor a
        /// one-element list holding a montage-template record is stored in base.objData and nothing
        /// else happens.
        /// </summary>
        public override object objData
        {

            set
            {
                using (GBMess messLogger = new GBMess(DebugUser.Perf.Misc.OpenEditor,
                              "MontageTemplateEditorModel::objData::set"))
                {
                    base.objData = value;

                    IAssetTypeRegistry assetReg = PublicInterface.Get<IAssetTypeRegistry>();
                    ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
                    IDocumentManager docManager = PublicInterface.Get<IDocumentManager>();

                    if (objData is ObjectsInDocument)
                    {
                        ObjectsInDocument data = objData as ObjectsInDocument;

                        // When more than two objects arrive, index 1 is read as the parent
                        // sequence and index 2 as the parent track; index 0 is always the edited
                        // sequence.
                        _parentTrack = null;
                        if (data.AllObjects.Count() > 2)
                        {
                            _parentTrack = data.Document.GetObject(data.AllObjects[2]).As<ITrack>();
                            if (_parentTrack != null)
                            {
                                uint index = _parentTrack.GetClipIndex(data.AllObjects[0]);
                            }
                            _parentSequence = data.Document.GetObject(data.AllObjects[1]).As<ISequence>();
                            if (_parentSequence != null)
                            {
                               // Writes the edited sequence's position in its parent into
                               // _trackIndex and _clipIndex.
                               _parentSequence.GetTrackAndIndex(data.AllObjects[0],out _trackIndex,out _clipIndex);
                            }
                        }

                        IDocument doc = data.Document;
                        IObjectSnapshot objectSnapshot = data.Document.GetObject(data.AllObjects[0]);
                        // The result of As<ISequence> is used without a null check, so
                        // AllObjects[0] must be a sequence.
                        _sequence = objectSnapshot.As<ISequence>();
                        _sequence.GetVideoFormat(out _videoFormat);
                        _duration = _sequence.ClipDuration;
                        
                        // A default split-screen sequence is rebuilt from its template graph over
                        // 0 to the aligned duration, then the document is refreshed so the new
                        // contents are visible.
                        if (_sequence.IsDefaultSplitScreenSequence() && cmdRegistry != null)
                        {
                            IRefreshDocumentByTemplateGraphCommand refreshCimd = cmdRegistry.CreateCommand<IRefreshDocumentByTemplateGraphCommand>();
                            if (refreshCimd != null)
                            {
                                RecordInsertInfo editInfo = new RecordInsertInfo(_placeHolderRecord.Guid, (MTime)0, (MTime)_duration.Align(VideoFormat.FrameLength));
                                refreshCimd.AddInsertInfo(editInfo);
                                (refreshCimd as ISequenceEditCommand).SetSequence(_sequence.ObjectId);
                                (refreshCimd as ISequenceEditCommand).SetEditMode(SequenceEditMode.All);
                                ExecuteCommand(refreshCimd as Braveren.AppFramework.ICommand, false, false);
                                doc.Refresh();
                            }
                        }

                        // The editing flag is applied and the document is bound before the version
                        // is read. Those setup edits therefore become part of the baseline and do
                        // not make IsUndoEnable return true.
                        SetIsEditing(true);
                        SetDocument(doc, data.ObjectID);

                        _initialDocumentVersion = doc.DocumentVersion;
                    }
                    else
                    {
                        // The library path requires exactly one record whose asset type matches
                        // the montage-template asset name.
                        if (null != value as List<IDbObject> &&
                            (value as List<IDbObject>).Count == 1 &&
                            (value as List<IDbObject>)[0].Record.AssetType == assetReg.GetTypeIdByName(ProjectFileTypes.ProjectMontageTemplateAssetName))
                        {
                            DbFileRecord dbRecord = (value as List<IDbObject>)[0].Record as DbFileRecord;
                            string fullpath = dbRecord.FullPath;
                            // If GetDocument returns null, nothing further is set up and
                            // _openInLibrary stays false.
                            uint docId = docManager.OpenDocument(fullpath, false);
                            IDocument doc = docManager.GetDocument(docId);
                            if (doc != null)
                            {
                                _openInLibrary = true;
                                // The edited sequence is the document's root object.
                                _sequence = doc.GetObject(doc.RootObjectId).As<ISequence>();
                                _sequence.GetVideoFormat(out _videoFormat);

                                if (_sequence.IsDefaultSplitScreenSequence() && cmdRegistry != null)
                                {
                                    IRefreshDocumentByTemplateGraphCommand refreshCimd = cmdRegistry.CreateCommand<IRefreshDocumentByTemplateGraphCommand>();
                                    if (refreshCimd != null)
                                    {
                                        // Uses whatever _duration currently holds, because this
                                        // path does not read ClipDuration from the sequence.
                                        RecordInsertInfo editInfo = new RecordInsertInfo(_placeHolderRecord.Guid, (MTime)0, (MTime)_duration.Align(VideoFormat.FrameLength));
                                        refreshCimd.AddInsertInfo(editInfo);
                                        (refreshCimd as ISequenceEditCommand).SetSequence(_sequence.ObjectId);
                                        (refreshCimd as ISequenceEditCommand).SetEditMode(SequenceEditMode.All);
                                        ExecuteCommand(refreshCimd as Braveren.AppFramework.ICommand, false, false);
                                        doc.Refresh();
                                    }
                                }
                                else
                                {
                                    _filePath = fullpath;
                                }

                                SetIsEditing(true);
                                SetDocument(doc, _sequence.ObjectId);
                                _initialDocumentVersion = doc.DocumentVersion;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For every split-graph effect on any track, builds an interpolation command that sets
        /// parameter 2 at time 0 to 1 (editing) or 0. Nothing happens if no sequence is loaded or
        /// no such effect exists.
        /// </summary>
        private void SetIsEditing(bool isEditing)
        {
            if (_sequence == null)
                return;

            ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
            List<IEffectInterpolationCommand> commands = new List<IEffectInterpolationCommand>();

            for (uint i = 0; i < _sequence.GetTrackCount(); ++i)
            {
                ITrack track = _sequence.GetTrack(i);
                if (track != null && track.Effects != null)
                {
                    for (int j = 0; j < track.Effects.Count; ++j)
                    {
                        IEffect effect = track.Effects[j];
                        // A null effect yields a null property and is skipped.
                        IOperatorProperty op = effect == null ? null : effect.GetProperty(effect.Categories);
                        if (op != null)
                        {
                            if (op.ID.Equals(JalreVia.SplitGraphOperatorID))
                            {
                                IEffectInterpolationCommand cmd = cmdRegistry.CreateCommand<IEffectInterpolationCommand>();
                                cmd.EffectId = effect.ObjectId;
                                cmd.EffectDuration = op.Duration;
                                cmd.SyncKeyframes = false;

                                OperatorInterpolationAction[] ipActions = new OperatorInterpolationAction[1];
                                ipActions[0].type = OperatorInterpolationActionType.SetKeyframe;
                                ipActions[0].ParameterID = 2;

                                ParameterPoint par = new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int, isEditing ? 1 : 0), (MTime)0);
                                par.ParameterPointTimeType = ParameterPointTimeTypes.Unknown;

                                ipActions[0].key = new Keyframe(par, null, InterpolationTypes.Default);
                                cmd.SetActions(ipActions);
                                commands.Add(cmd);
                            }
                        }
                    }
                }
            }

            // Every command except the last is marked as a sub-command. With three commands the
            // flags are true, true, false.
            for (int i = 0; i < commands.Count; ++i)
            {
                commands[i].SubCommand = (i == commands.Count - 1) ? false : true;
                CommandSequence.Execute(commands[i]);
            }
        }

        /// <summary>
        /// Variant that sets the editing flag through a recalc split-graph command on the given
        /// document and object id, then refreshes the document.
        /// </summary>
        private void SetIsEditing(IDocument doc, ID id, bool isEditing)
        {
            IReCalcSplitGraphCommand cmd = CreateCommand<IReCalcSplitGraphCommand>();
            cmd.SetIsEditing(ref doc, id, isEditing);
            doc.Refresh();
        }

        private void SetEditorName(string MontageTemplateName)
        {
            // An empty name gives "MontageTemplateEditor: New Montage Template". A null name takes
            // the else branch and gives "MontageTemplateEditor: ".
            if (MontageTemplateName == string.Empty)
            {
                Name = "MontageTemplateEditor: New Montage Template";
            }
            else
            {
                Name = "MontageTemplateEditor: " + MontageTemplateName;
            }
        }
        #endregion

        public bool Saved
        {
            get { return _saved; }
        }

        /// <summary>
        /// Both indexes stay 0 unless objData received more than two objects and a parent sequence.
        /// </summary>
        public uint TrackIndex
        {
            get { return _trackIndex; }
        }

        public uint ClipIndex
        {
            get { return _clipIndex; }
        }

        public ObservableCollection<ComboBoxItem> FitZoomComboList
        {
            get { return _fitZoomComboList; }
        }

        private void AddFitZoomComboItem(string content, FitZoomEnum tag)
        {
            _fitZoomComboList.Add(new ComboBoxItem { Content = content, Tag = tag });
        }
        /// <summary>
        /// FitZoomSelectedIndex
        /// </summary>
        public int FitZoomSelectedIndex
        {
            get { return _fitZoomSelectedIndex; }
            set
            {
                // Raises the change notification only on a real change. 0 selects Fit and 7
                // selects 400%, following the order of the constructor's AddFitZoomComboItem
                // calls.
                if (_fitZoomSelectedIndex != value)
                {
                    _fitZoomSelectedIndex = value;
                    OnPropertyChanged("FitZoomSelectedIndex");
                }
            }
        }
        /// <summary>
        /// Returns false when no document is bound; otherwise it reports whether the document has
        /// changed since the version recorded at the end of loading.
        /// </summary>
        public override bool IsUndoEnable()
        {
            if (_document == null)
                return false;
            else
                return _document.IsChangedFromVersion(_initialDocumentVersion);
        }

        public string Description
        {
            get { return "Montage Template Editor Model"; }
        }


        /// <summary>
        /// Auto-property that the constructor sets to false.
        /// </summary>
        public bool IsUpdateDocumentEnable
        {
            get;
            set;
        }
    }
}
