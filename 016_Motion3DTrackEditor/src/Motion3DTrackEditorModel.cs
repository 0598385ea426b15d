/*
 * Hosts the editor model that tracks motion in 3D on a clip and lets the user place objects along
 * the result. It declares native tracking entry points, builds nested library, pan/zoom, preview,
 * bottom-bar and effect-editor models in the constructor, and hooks the 3D object collection's
 * events in Initialize; Shutdown unhooks them and closes the document. Setting objData resolves
 * the clip's track and sequence from a document, derives the video format and the timeline ranges,
 * and decides whether analysis is still needed from existing track-point data. Preview position
 * changes restart a one-shot timer whose callback redraws on the dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Motion3DTrackEditor.DrawTools;
using System.Timers;
using UEIPCS;
using ToolType = Braveren.RenroTia.EditorComponents.Util.DrawCanvas.ShapeToolType;
namespace Motion3DTrackEditor
{
    internal partial class Motion3DTrackEditorModel : EditorModel, Braveren.RenroTia.Api.IMotion3DTrackEditorModel, IPublicInterface
    {
        #region DllImport

        /// <summary>
        /// Native 2D tracking calls: InitTrackingManager returns an opaque IntPtr handle that
        /// StartTracker, GoTracker and DestroyTrackingManager receive as their first argument.
        /// </summary>
        [DllImport("GraphCalculate.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static void GraphCalculate_MotionTrack_DestroyTrackingManager(IntPtr ptr);

        [DllImport("GraphCalculate.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static IntPtr GraphCalculate_MotionTrack_InitTrackingManager(int nWidth, int nHeight, int nPitch, int size);

        /// <summary>
        /// Passing a TrackPoint by ref hands native code the address of that element, so a caller
        /// can pass the first item of an array holding size consecutive points; the array must be
        /// at least that long.
        /// </summary>
        [DllImport("GraphCalculate.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static void GraphCalculate_MotionTrack_StartTracker(IntPtr ptr, byte[] pBuffer, ref TrackPoint pts, int size);

        /// <summary>
        /// pointIdx and size are passed by reference so the native call can write values back into
        /// the caller's variables.
        /// </summary>
        [DllImport("GraphCalculate.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static void GraphCalculate_MotionTrack_GoTracker(IntPtr ptr, byte[] pBuffer, double position, ref TrackPoint pts, ref int pointIdx, ref int size);

        #region 3DMotion

        /// <summary>
        /// The 3D functions come in two styles: the first group takes an IntPtr handle, while Init,
        /// AddTrackingImage, SolveAllCameras, GetPointsCount, GetCamera and ShutDown take none and
        /// act on state held inside the native library.
        /// </summary>
        [DllImport("GraphCalculate.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static void GraphCalculate_3DMotionTrack_DestroyTrackingManager(IntPtr ptr);

        [DllImport("GraphCalculate.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static IntPtr GraphCalculate_3DMotionTrack_InputFrameImageSeries(IntPtr ptr, int nWidth, int nHeight, byte[] pBuffer);

        [DllImport("GraphCalculate.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static bool GraphCalculate_3DMotionTrack_GoTracker(IntPtr ptr);

        [DllImport("GraphCalculate.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static void GraphCalculate_3DMotionTrack_GetSelectedPointsCount(IntPtr ptr, int curFrameNo, ref int ptCnt);

        /// <summary>
        /// Each ref float passes the address of a single float, so callers pass the first element
        /// of an array large enough for everything the native code writes for the given frame.
        /// </summary>
        [DllImport("GraphCalculate.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static void GraphCalculate_3DMotionTrack_GetPointPositions(IntPtr ptr,
            int curFrameNo,
            ref float imagePoints,
            ref float globalPositions,
            ref float trackMat);


        /// <summary>
        /// float[] arguments are marshalled as pointers to their contents, while the selected
        /// position, index and flag come back through the ref parameters.
        /// </summary>
        [DllImport("GraphCalculate.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static void GraphCalculate_3DMotionTrack_FindNearestTriPoints(int width, int height, float[] positions, float[] pts, int ptCnt, float x, float y, ref float selectedGlobalPos, ref int index, ref bool selectedSize);

        [DllImport("GraphCalculate.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static void GraphCalculate_3DMotionTrack_ReprojectQuardrangle(int width, int height, float[] trackMat, float[] selectedGlobalPos, ref float quardrangleImagePoints, ref float quardrangleGlobalPos);

        [DllImport("GraphCalculate.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static IntPtr GraphCalculate_3DMotionTrack_GetScreenedPointsCount(int width, int height, ref int pts, float[] position, float[] track, float[] imagePoints);

        [DllImport("GraphCalculate.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static void GraphCalculate_3DMotionTrack_GetScreenedPoints(IntPtr ptr, float[] position, float[] imagePoints, ref float screenPosition, ref float screenImagePoints);

        [DllImport("GraphCalculate.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static void GraphCalculate_3DMotionTrack_Init(int width, int height, byte[] vocFile);

        /// <summary>
        /// BytePerLine gives the row stride of pBuffer separately from width, so rows with padding
        /// can be described.
        /// </summary>
        [DllImport("GraphCalculate.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static bool GraphCalculate_3DMotionTrack_AddTrackingImage(int width, int height, int BytePerLine, byte[] pBuffer);

        [DllImport("GraphCalculate.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static void GraphCalculate_3DMotionTrack_SolveAllCameras();

        [DllImport("GraphCalculate.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static int GraphCalculate_3DMotionTrack_GetPointsCount(int index);

        [DllImport("GraphCalculate.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static void GraphCalculate_3DMotionTrack_GetCamera(int index,
            ref float keyPoints,
            ref float globalPos,
            ref float pose);

        [DllImport("GraphCalculate.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static void GraphCalculate_3DMotionTrack_ShutDown();
        #endregion
        #endregion
        #region public property
        /// <summary>
        /// Returns a fixed text that does not depend on any state.
        /// </summary>
        public string Description
        {
            get
            {
                return "Motion3DTrack Editor Model";
            }
        }

        #region AddLayer
        private bool _isAddLayer = false;

        private bool _isLayerVisible = false;

        private List<Point> _motionPath;

        private float[] _polygonPoint3D;
        /// <summary>
        /// Public field, so writes to it raise no change notification.
        /// </summary>
        public Size motionCanvasSize;

        #endregion
        #endregion
        #region variable

        /// <summary>
        /// Integer parameter identifiers: 0 for the track point, 4 to 13 for the 3D object, and 100
        /// for the layer.
        /// </summary>
        private const int Motion3DTrackPointParameterID = 0;
        private const int Motion3DObjectIdentifyID = 4;
        private const int Motion3DObjectPathID = 5;
        private const int Motion3DObjectXID = 6;
        private const int Motion3DObjectYID = 7;
        private const int Motion3DObjectZID = 8;
        private const int Motion3DObjectScaleID = 9;
        private const int Motion3DObjectPitchID = 10;
        private const int Motion3DObjectRollID = 11;
        private const int Motion3DObjectYawID = 12;
        private const int Motion3DObject3DPathID = 13;
        private const int Motion3DLayerIdentifyID = 100;

        /// <summary>
        /// Both dispatchers capture the dispatcher of the thread that constructs the model;
        /// RefreshDrawingItem uses _dispatcher to marshal timer callbacks back onto that thread.
        /// </summary>
        private System.Windows.Threading.Dispatcher _uiDispatcher = null;
        private System.Windows.Threading.Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
        private IRichLibraryModel _compactLibraryModel = null;
        private IPanZoomModel _panZoomModel = null;
        private IPreviewMediaPlayerModel _previewModel = null;
        private IEditorBottomBarModel _editorBBModel = null;
        /// <summary>
        /// Created lazily by RebuildMotionUI and then reused as a restartable one-shot timer.
        /// </summary>
        private Timer _motionUITimer = null;
        private IDocument _document = null;
        private uint _initialDocumentVersion = 0xFFFFFFFF;

        /// <summary>
        /// _trackIndex and _clipIndex are filled by GetTrackAndIndex in the objData setter and used
        /// there to read the clip's marks, overlaps and times from _parentTrack.
        /// </summary>
        private ID _sourceID;
        private ITrack _parentTrack;
        private uint _trackIndex;
        private uint _clipIndex;

        /// <summary>
        /// Created with the object so Initialize and Shutdown can attach and detach its events
        /// without a null check.
        /// </summary>
        private FxMotion3DStackEffectsCollection _fx_3dobjects = new FxMotion3DStackEffectsCollection();
        protected EffectModel M_Motion3DObjectEffectEditor = null;
        /// <summary>
        /// The selection indices start at -1, which lies outside any valid list index.
        /// </summary>
        private int _select3DIndex = -1;
        private int _pre_selected3DIndex;
        private int _select2DIndex = -1;
        private bool _bIndexSyn = true;
        private bool _aysn2DIndex = false;
        /// <summary>
        /// Set from the preview's EndPos minus StartPos whenever either changes.
        /// </summary>
        private double _PreviewDuration = 0;
        private MTime InitialViewTime = MTime.Unassigned;
        double _VisibleTimespan = 0d;
        double _VisibleStartTime = 0d;
        /// <summary>
        /// The analysis range stays unassigned until the objData setter reads it from the parent
        /// track.
        /// </summary>
        private MTime _analyzeIn = MTime.Unassigned;
        private MTime _analyzeOut = MTime.Unassigned;
        /// <summary>
        /// Starts true; the objData setter sets it to false only after existing tracking points are
        /// found.
        /// </summary>
        private bool _isAnalyzeInOutMode = true;
        private bool _isNeedReAnalyze = false;
        private bool _isNeedAnalyze = false;
        private double _analyzeProgress = 0;
        private string _progressStatus;
        private Visibility _progressBarVisible = Visibility.Collapsed;
        private bool _isClosed = false;
        private List<InputDesc> _inputList = new List<InputDesc>();
        private List<InputValueproperty> _inputPropList = new List<InputValueproperty>();
        private List<TimelinePanelItem> _pathItems = new List<TimelinePanelItem>();
        private bool _motionEditEnable = true;

        /// <summary>
        /// The four operator identifiers share the same first Guid and differ in the second and
        /// third.
        /// </summary>
        private OperatorId Motion3DTrackPointID = new OperatorId(
            new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"),
            new Guid("E099DD47-C94D-45B5-82BE-DB92D4A522BA"),
            new Guid("19344B67-B361-4C72-B046-477E9D9D03CA"));

        private OperatorId Motion3DLayerID = new OperatorId(
      new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"),
      new Guid("1CDB6E1C-44F1-4CAA-844B-C09B1963A98B"),
      new Guid("F2A81395-B15F-4ADC-A6F9-33A1B6BFF193"));

        private OperatorId Motion3DObjectSlaveID = new OperatorId(
        new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"),
        new Guid("94A02370-CEEF-4873-A406-E512AA314F97"),
        new Guid("A3ED6CA7-B149-4028-9B0D-E523A2006EC9"));

        private OperatorId Motion3DObjectID = new OperatorId(
            new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"),
            new Guid("F69C0FFC-1492-448C-AD47-787F6242601D"),
            new Guid("2AA22CE6-E660-4E33-B486-335EBCEAF923"));
        #endregion

        private List<MTime> sectionPoints = new List<MTime>();

        #region create and init

        /// <summary>
        /// Builds each nested model through ClassTypeImplementingInterface, wires its events and
        /// registers it with AddNestedModel; the bottom bar is set up after the pan/zoom and
        /// library models because it takes references to both.
        /// </summary>
        public Motion3DTrackEditorModel()
        {
            UEIPAdapter.Trace("Motion3DTrack", "Open");
            // The using block keeps a GBMess object alive around construction and disposes it when
            // the block exits, even if an exception is thrown.
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "Motion3DTrackEditorModel()"))
            {
                _uiDispatcher = Dispatcher.CurrentDispatcher;
                _compactLibraryModel = ClassTypeImplementingInterface.CreateInstance<IRichLibraryModel>();
                if (_compactLibraryModel != null)
                {
                    _compactLibraryModel.IsFullsized = false;
                    // Executed library items reach OnBrowserItemExecute, which looks up and nests
                    // an editor model itself, matching OpenEditorOnExecute being false.
                    _compactLibraryModel.LibraryModel.BrowserItemExecute += OnBrowserItemExecute;

                    _compactLibraryModel.OpenEditorOnExecute = false;
                }

                AddNestedModel(_compactLibraryModel);

                _panZoomModel = ClassTypeImplementingInterface.CreateInstance<IPanZoomModel>();
                // Pan/zoom calculator changes are forwarded through OnPanZoomModelChanged as a
                // PanZoomModelChange notification.
                _panZoomModel.PnZCal.PropertyChanged += OnPanZoomModelChanged;
                AddNestedModel(_panZoomModel);

                _previewModel = ClassTypeImplementingInterface.CreateInstance<IPreviewMediaPlayerModel>();
                if (_previewModel != null)
                {
                    _previewModel.M_Player.PlaybackQualityMode = PlaybackQuality.PQ_Render;
                    _previewModel.PropertyChanged += OnPreviewModelChanged;
                }
                AddNestedModel(_previewModel);

                _editorBBModel = ClassTypeImplementingInterface.CreateInstance<IEditorBottomBarModel>();
                // The bottom bar receives the same pan/zoom instance, so setting FitToPanel
                // through it changes _panZoomModel itself.
                _editorBBModel.PanZoomModel = _panZoomModel;
                if (_editorBBModel.PanZoomModel != null)
                {
                    _editorBBModel.PanZoomModel.PanZoomState = PanZoomStates.FitToPanel;
                }
                _editorBBModel.LibraryModel = _compactLibraryModel;
                // The element flags are combined with bitwise OR; each shown button's command
                // routes to a private handler below.
                _editorBBModel.Elements = EditorBottomBarElements.FullScreen | EditorBottomBarElements.OK | EditorBottomBarElements.Cancel;
                _editorBBModel.CancelCommand = new StateModelCommand(CancelCommandExecute);
                _editorBBModel.OkCommand = new StateModelCommand(OkCommandExecute);
                _editorBBModel.FullScreenCommand = new StateModelCommand(FullScreenCommandExecute);
                AddNestedModel(_editorBBModel);

                M_Motion3DObjectEffectEditor = (ClassTypeImplementingInterface.CreateInstance<IEffectModel>() as EffectModel);
                // This editor and _fx_3dobjects.EffectEditor, hooked in Initialize, both feed the
                // same OnEffectEditorPropertySetted handler.
                M_Motion3DObjectEffectEditor.PropertySetted += OnEffectEditorPropertySetted;

                AddNestedModel(M_Motion3DObjectEffectEditor);

                // Registered under this key; Shutdown unregisters the same key.
                TAUManager.RegisterObject("Motion3DTrackEditorModel", this);
            }
        }

        /// <summary>
        /// Initializes the base first and then the bottom bar with this model as its parent. Each
        /// event is removed before it is added; removing a handler that is not attached does
        /// nothing, so a repeated Initialize still leaves exactly one subscription per event.
        /// </summary>
        public override void Initialize(MVCInfo info)
        {
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "Motion3DTrackEditorModel::Initialize"))
            {
                base.Initialize(info);


                if (_editorBBModel != null)
                {
                    _editorBBModel.Initialize(this);
                }

                _fx_3dobjects.IsMotionTrack = true;
                _fx_3dobjects.Add2DLayerEvent -= OnAdd2DLayer;
                _fx_3dobjects.Add2DLayerEvent += OnAdd2DLayer;

                _fx_3dobjects.CollectionPropertyChanged -= OnFx3DObjectsPropertyChanged;
                _fx_3dobjects.CollectionPropertyChanged += OnFx3DObjectsPropertyChanged;

                _fx_3dobjects.DeleteEffectPreviewEvent -= OnDeleteSlaveEffectPreview;
                _fx_3dobjects.DeleteEffectPreviewEvent += OnDeleteSlaveEffectPreview;

                _fx_3dobjects.EffectEditor.PropertySetted -= OnEffectEditorPropertySetted;
                _fx_3dobjects.EffectEditor.PropertySetted += OnEffectEditorPropertySetted;
            }
        }
        #endregion
        #region dispose
        /// <summary>
        /// Detaches the handlers attached in Initialize and the constructor before tearing down the
        /// collection, so events raised during _fx_3dobjects.ShutDown no longer reach this model.
        /// The base shutdown runs before CloseDocument, and the method returns true on every path.
        /// </summary>
        public override bool Shutdown()
        {
            UEIPAdapter.Trace("Motion3DTrack", "Close");
            TAUManager.UnregisterObject("Motion3DTrackEditorModel");

            _fx_3dobjects.Add2DLayerEvent -= OnAdd2DLayer;

            _fx_3dobjects.CollectionPropertyChanged -= OnFx3DObjectsPropertyChanged;

            _fx_3dobjects.DeleteEffectPreviewEvent -= OnDeleteSlaveEffectPreview;

            _fx_3dobjects.EffectEditor.PropertySetted -= OnEffectEditorPropertySetted;

            _fx_3dobjects.ShutDown();

            if (_compactLibraryModel != null)
            {
                _compactLibraryModel.LibraryModel.BrowserItemExecute -= OnBrowserItemExecute;
            }

            MemDebug.ShouldCollect(this, typeof(Motion3DTrackEditorModel).Name, "Motion3DTrackEditorModel");

            if (_previewModel != null)
            {
                _previewModel.PropertyChanged -= OnPreviewModelChanged;
            }

            base.Shutdown();

            CloseDocument();
            return true;

        }
        #endregion

        #region properties

        /// <summary>
        /// Reads the document's root object. A DVD project yields its first bucket's sequence, or
        /// null when BucketCount is 0; a plain sequence is returned as is; any other root type
        /// yields null.
        /// </summary>
        private ISequence GetRootSequence(IDocument document)
        {
            IObjectSnapshot snapshot = document.GetObject(document.RootObjectId);

            if (snapshot.Is<IDVDProject>())
            {
                IDVDProject project = snapshot.As<IDVDProject>();
                uint bucketCount = project.BucketCount;
                if (bucketCount > 0)
                {
                    IDVDBucket bucket = project.GetBucket(0);
                    return bucket.GetSequence();
                }
            }
            else if (snapshot.Is<ISequence>())
            {
                ISequence sequence = snapshot.As<ISequence>();
                return sequence;
            }

            return null;
        }

        private ISequence _rootSequence = null;
        private ISequence _parentSequence = null;

        /// <summary>
        /// Resolves the edited clip from an ObjectsInDocument value and prepares the timeline
        /// ranges and the analysis state. A value of any other type is only stored in the base
        /// property.
        /// </summary>
        public override object objData
        {
            set
            {
                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "Motion3DTrackEditorModel::objData::set"))
                {
                    base.objData = value;

                    // A null value is stored, but every field derived from an earlier value is
                    // kept.
                    if (objData == null)
                        return;

                    // Cleared before the scan so a track or sequence found for an earlier value is
                    // never reused.
                    _parentTrack = null;
                    _parentSequence = null;

                    if (objData is ObjectsInDocument)
                    {
                        ObjectsInDocument od = objData as ObjectsInDocument;

                        InitialViewTime = od.ViewTime;

                        IDocumentManager docManager = PublicInterface.Get<IDocumentManager>();
                        IDocument document = docManager.GetDocument(od.Document.DocumentId);

                        _rootSequence = document != null ? GetRootSequence(document) : null;
                        if (document != null)
                        {
                            // The scan starts at index 1, so entry 0 is never examined. Later
                            // entries overwrite earlier ones: if entries 1 and 3 are both tracks,
                            // _parentTrack ends up as entry 3, and the same holds for sequences.
                            for (int i = 1; i < od.AllObjects.Length; i++)
                            {
                                ITrack track = document.GetObject(od.AllObjects[i]).As<ITrack>();
                                if (track != null)
                                {
                                    _parentTrack = track;
                                }

                                ISequence sequence = document.GetObject(od.AllObjects[i]).As<ISequence>();
                                if (sequence != null)
                                {
                                    _parentSequence = sequence;
                                }
                            }

                            // Without a sequence among the scanned objects, the root sequence from
                            // GetRootSequence is used.
                            if (_parentSequence == null)
                            {
                                ISequence sequence = _rootSequence;
                                if (sequence != null)
                                {
                                    _parentSequence = sequence;
                                }
                            }

                            if (_parentSequence != null)
                            {
                                // Finds the track and clip position of the edited object; the
                                // marks, overlaps and times below are all read at _clipIndex.
                                _parentSequence.GetTrackAndIndex(od.ObjectID, out _trackIndex, out _clipIndex);
                            }

                            // The document is set before the format and ranges are computed, and
                            // it is set even when no parent sequence was found.
                            SetDocument(document, od.ObjectID);

                            if (_parentSequence != null)
                            {
                                ISource source = _parentSequence.As<ISource>();
                                // Fallback format with a frame length of 1/30 s, about 0.0333 s,
                                // used only when GetVideoSourceInfo at time zero fails.
                                VideoFormat vf = new VideoFormat();
                                vf.FrameLength = 1 / 30d;
                                vf.PixelX = 0;
                                vf.PixelY = 0;
                                vf.PixelAspect = 1;
                                vf.InterlacedType = InterlacedType.Progressive;
                                vf.StereoscopicType = StereoscopicType.None;
                                vf.Bitrate = 0;

                                VideoSourceInfo vsi;
                                if (source.GetVideoSourceInfo(new MTime(0), out vsi))
                                {
                                    vf = vsi.VideoFormat;
                                }
                                VideoFormat = vf;

                                // Overlaps widen both ranges outward. For example, MarkIn 10 s
                                // with a 1 s left overlap gives TlMarkIn 9 s, and MarkOut 20 s
                                // with a 0.5 s right overlap gives 20.5 s; RecIn 5 s plus duration
                                // 10 s gives RecOut 15 s, so TlRecIn is 4 s and TlRecOut is 15.5
                                // s.
                                MTime leftOverlap = _parentTrack.GetOverlapIn(_clipIndex);
                                MTime rightOverlap = _parentTrack.GetOverlapOut(_clipIndex);

                                TlMarkIn = _parentTrack.GetMarkIn(_clipIndex) - leftOverlap;
                                TlMarkOut = _parentTrack.GetMarkOut(_clipIndex) + rightOverlap;
                                MTime RecIn = _parentTrack.GetRecIn(_clipIndex);
                                MTime RecOut = _parentTrack.GetRecIn(_clipIndex) + _parentTrack.GetDuration(_clipIndex);
                                TlRecIn = RecIn - leftOverlap;
                                TlRecOut = RecOut + rightOverlap;

                                // The analysis range is set before the checks below, so it holds
                                // even when the setter returns early.
                                AnalyzeIn = _parentTrack.GetClipTime(_clipIndex, 0);
                                AnalyzeOut = _parentTrack.GetClipTime(_clipIndex, 1);

                                #region analyze checking

                                // With no track-point effect, or an effect without points, the
                                // setter marks analysis as needed and returns, leaving
                                // IsAnalyzeInOutMode at its prior value, true on first use. Only
                                // existing points switch that mode off.
                                IEffect p_effect = GetMotion3DTrackPointEffect();
                                if (p_effect == null)
                                {
                                    IsNeedAnalyze = true;
                                    return;
                                }

                                // Each tuple holds a time, the 3D points and 2D points at that
                                // time, and a float array.
                                List<Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]>> effecInfo = GetCurMotion3DPoints();

                                if (effecInfo == null || effecInfo.Count == 0)
                                {
                                    IsNeedAnalyze = true;
                                    return;
                                }

                                #endregion

                                IsAnalyzeInOutMode = false;
                            }
                        }
                    }
                }
            }
        }
        #region layer
        #region UI binging
        ToolType _motionSelector;
        ToolType _motionBtnVis;
        /// <summary>
        /// Starts as the rectangle tool.
        /// </summary>
        public ToolType MaskLastClickTool = ToolType.Rectangle;
        #endregion
        #endregion
        #endregion


        #region UI Operation

        /// <summary>
        /// Cancel closes through CancelAndClose, and OK through SaveAndClose with false.
        /// </summary>
        private void CancelCommandExecute(object parameter)
        {
            CancelAndClose();
        }

        private void OkCommandExecute(object parameter)
        {
            SaveAndClose(false);
        }

        /// <summary>
        /// Passes the command parameter unchanged to the preview player's full-screen command.
        /// </summary>
        private void FullScreenCommandExecute(object parameter)
        {
            _previewModel.M_Player.FullScreenCommand.Execute(parameter);
        }
        #endregion
        #region library

        public IRichLibraryModel CompactLibraryModel
        {
            get { return _compactLibraryModel; }
        }

        /// <summary>
        /// Ignores executions while the scenes view is active. Otherwise it removes document-type
        /// assets, and if anything is left, asks the editor manager for a matching model, gives it
        /// a context navigator, initializes it if needed and nests it. A null registry skips the
        /// filter, and a null manager or model ends the handler without effect.
        /// </summary>
        void OnBrowserItemExecute(object sender, BrowserItemExecuteEventArgs e)
        {
            if (_compactLibraryModel.LibraryModel.IsScenesViewActive)
            {
                return;
            }

            //Filter out the document type assets.
            IAssetTypeRegistry regsitry = PublicInterface.Get<IAssetTypeRegistry>();
            if (regsitry != null)
            {
                // Walks backward so RemoveAt never shifts an item not yet visited. With [A doc, B,
                // C doc], index 2 removes C, index 1 keeps B and index 0 removes A, leaving [B].
                for (int i = e.ExecutedDbObjects.Count - 1; i >= 0; i--)
                {
                    if (regsitry.IsDocumentAsset(e.ExecutedDbObjects[i].Record.AssetType))
                    {
                        e.ExecutedDbObjects.RemoveAt(i);
                    }
                }
            }

            if (e.ExecutedDbObjects.Count == 0)
            {
                return;
            }

            IEditorModelManager emm = PublicInterface.Get<IEditorModelManager>();
            if (emm != null)
            {
                IEditorModel model = emm.GetEditorModel(e.ExecutedDbObjects, null, null);
                if (model == null)
                {
                    return;
                }

                IModel contextmodel = _compactLibraryModel.CreateContextNavigator();
                model.SetContextNavigationModel(contextmodel, true);
                if (!model.IsInitialized)
                {
                    model.Initialize(new MVCInfo());
                }
                AddNestedEditorModel(model);
            }
        }

        #endregion
        #region pz

        public IPanZoomModel PanZoomModel
        {
            get { return _panZoomModel; }
        }

        #endregion
        #region player

        public IPreviewMediaPlayerModel PreviewModel
        {
            get { return _previewModel; }
        }

        #endregion
        #region EditorBottomBarModel

        public IEditorBottomBarModel EditorBottomBarModel
        {
            get { return _editorBBModel; }
        }

        #endregion
        #region MotionUI

        /// <summary>
        /// Public entry point that runs the same rebuild as a preview position change.
        /// </summary>
        public void RequireRebuildMotionUI()
        {
            RebuildMotionUI();
        }

        /// <summary>
        /// Debounces redraws: the first call creates a one-shot 1000 ms timer, and each later call
        /// stops and restarts it, so only the last call in a burst is followed by a refresh. Calls
        /// at 0, 0.4 and 0.8 s lead to one refresh near 1.8 s. Without a layer being added, the
        /// motion path is cleared at once.
        /// </summary>
        protected void RebuildMotionUI()
        {

            if (_motionUITimer == null)
            {
                _motionUITimer = new Timer(1000.0d);
                _motionUITimer.Elapsed += RefreshDrawingItem;
                _motionUITimer.AutoReset = false;
                _motionUITimer.Start();
            }
            else
            {
                _motionUITimer.Stop();
                _motionUITimer.Start();
            }

            if (IsAddLayer)
            {
                this.OnPropertyChanged("IsAddLayer");
            }
            else
            {
                MotionPath = null;
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread when no SynchronizingObject
        /// is set, so the work is invoked synchronously on _dispatcher at Send priority. IsAddLayer
        /// is checked again there because it may have changed while the timer ran.
        /// </summary>
        void RefreshDrawingItem(object sender, ElapsedEventArgs e)
        {
            _dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                if (!IsAddLayer)
                    RefreshDrawingItem();
            }));
        }
        #endregion
        #region player change binding
        /// <summary>
        /// Dispatches on the changed property's name. A new OriginalSize is copied to the pan/zoom
        /// model. StartPos or EndPos recomputes the duration, so StartPos 2 and EndPos 12 give 10,
        /// and then updates the sections. Position restarts the redraw timer and refreshes the
        /// input list. IsPlaying refreshes the list and turns off RefreshEnable on every input
        /// property while playback runs.
        /// </summary>
        private void OnPreviewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "OriginalSize")
            {
                _panZoomModel.OriginalContentSize = _previewModel.OriginalSize;
            }
            else if (e.PropertyName == "StartPos" || e.PropertyName == "EndPos")
            {
                _PreviewDuration = (_previewModel.EndPos - _previewModel.StartPos);
                UpdateSectionProperties();
            }
            else if (e.PropertyName == "Position")
            {
                RebuildMotionUI();
                RefreshInputListPosition();
            }
            else if (e.PropertyName == "IsPlaying")
            {
                RefreshInputListPosition();
                foreach (InputValueproperty item in _inputPropList)
                {
                    item.RefreshEnable = !PreviewModel.IsPlaying;
                }
            }
        }

        /// <summary>
        /// Pan/zoom changes are forwarded only once the calculator exists and is initialized;
        /// earlier changes are dropped.
        /// </summary>
        private void OnPanZoomModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_panZoomModel != null &&
                _panZoomModel.PnZCal != null &&
                _panZoomModel.PnZCal.IsInitialized)
            {
                this.OnPropertyChanged("PanZoomModelChange");
            }
        }
        #endregion
    }
}
