/*
 * Loads a clip's image into an ImagePresenterModel and keeps the presenter's operator lists in
 * step with the source's correction effects. It exposes toggle commands for crop, straighten, red
 * eye, enhance, lens correction, adjustments and the split views. A tool opens by cloning the
 * latest operator of its type into CurrentUserOperations. It closes through
 * CheckCloseCurrentUserOperations, which applies CurrentUserOperations[0] and writes geometry or
 * effect parameters back to the document through EffectCollectionHandler. Document changes come
 * back through OnDocumentChangedUIThread, and the ActiveEffects map lets deletions find the
 * operator each effect became. The playback region forwards player and display-mode state to the
 * nested base player model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.MediaBrowser;
using Braveren.RenroTia.EditorComponents.Util;
using ICommand = System.Windows.Input.ICommand;


namespace MediaEditor
{
    /// <summary>
    /// Image Editor logic.  This object is the back-end (model) for the image editor UI.
    /// </summary>
    public class ClipEditorImgModel : MediaEditorSubEditorModel, IPublicInterface, IPlaybackSwitcherModel
    {
        /// <summary>
        /// Stack items for the enhance and lens correction entries, kept from the last
        /// RebuildCorrectionStack. The Enhancing and LensCorrection setters and EffectAdded set
        /// their IsEditingEffect flag from them. They stay null until a rebuild finds those effects
        /// and are not cleared when a later rebuild drops them.
        /// </summary>
        private FxStackEffectItem _enhanceFXStackItem = null;
        private FxStackEffectItem _lensFXStackItem = null;
        // Caching preview mode conditions.
        private bool _hasPreview = false;

        // Effect item currently in edit.
        private object _CurrentEffectItem = null;

        /// <summary>
        /// Operator manager created once in the constructor and used only by
        /// AddUserOperations(OperatorId). AddImageOperatorToLists creates its own manager instance
        /// on each call instead of using this one.
        /// </summary>
        private IImageOperatorManager _iom;
        private ImagePresenterModel _ipm;
        /// <summary>
        /// Whether the corrections collection as a whole is active. It is refreshed by RefreshClip,
        /// SetNewImage and EffectListModified, and EffectListModified combines it with each entry's
        /// own flag to decide which operators are disabled.
        /// </summary>
        private bool bCorrectionListActive = false;

        // This is to avoid invalid nested effect opid being returned after a save while
        // a tool is active.
        private OperatorId _saveCurrentOpID = OperatorId.Empty;

        /// <summary>
        /// Snapshot of the presenter split and the two two-window flags taken by SaveSplitModes.
        /// _SplitModesSaved blocks a second snapshot until RestoreSplitModes consumes the first, so
        /// opening tool after tool keeps the split state from before the first tool.
        /// </summary>
        private bool _LastSplitActive = false;
        private bool _LastSplitHActive = false;
        private bool _LastSplitVActive = false;
        private bool _SplitModesSaved = false;
        /// <summary>
        /// Every command is built in the constructor. StateModelCommand instances carry a toggle
        /// State that the UI reflects, and the setters and execute methods below keep each State
        /// equal to the matching bool field.
        /// </summary>
        private StateModelCommand _NoSplitCommand = null;
        private StateModelCommand _SplitHorizontal2WindowsCommand = null;
        private bool _SplitHorizontal2Windows = false;
        private StateModelCommand _SplitVertical2WindowsCommand = null;
        private bool _SplitVertical2Windows = false;
        private ModelCommand _ApplyCommand = null;
        private ModelCommand _CancelCommand = null;
        private ModelCommand _ResetCommand = null;
        private StateModelCommand _CropCommand = null;
        private StateModelCommand _AdjustmentsCommand = null;
        protected StateModelCommand _EnhanceCommand = null;
        private bool _adjustments = false;
        private bool _Enhancing = false;
        private StateModelCommand _StraightenCommand = null;
        private StateModelCommand _RedEyeCommand = null;

        private StateModelCommand _LensCorrectionCommand = null;
        private bool _lensCorrection = false;
        /// <summary>
        /// Split command currently tied to the before/after checkbox. It starts as the presenter's
        /// SplitCommand and BeforeAfterSelectedIndex replaces it with one of the two-window
        /// commands.
        /// </summary>
        private StateModelCommand _beforeAfterActiveCommand;

        /// <summary>
        /// Last value given to BeforeAfterSelectedIndex: 0 selects the presenter split, 1 the
        /// horizontal split, 2 the vertical split, and any other value keeps the current command.
        /// </summary>
        private int _selectedIndex;

        /// <summary>
        /// Operator ID of the adjustments effect. It is passed to TogglePropertyOverrides and
        /// compared in EffectModified and EffectListModified, where a change to this effect reloads
        /// the whole clip instead of updating one operator.
        /// </summary>
        OperatorId m_AdjustmentsID = new OperatorId(
            new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"),
            new Guid("7893BF2A-3B70-8AA4-A13D-75FED93B1530"),
            new Guid("43A2920E-95C6-4DFB-B170-096C96664D9E"));

        /// <summary>
        /// Maps each document effect object ID that was loaded as operators to the operator ID it
        /// became; the combined geometry effect maps to Image2dID even though it yields three
        /// operators. Dictionary.Add throws ArgumentException on a duplicate key, and EffectAdded
        /// swallows that. OnDocumentChangedUIThread deletes only IDs found here.
        /// </summary>
        private Dictionary<ID, OperatorId> ActiveEffects = new Dictionary<ID, OperatorId>();

        /// <summary>
        /// Description string, for debugging logs.
        /// </summary>
        public string Description
        { get { return "Media Image Editor Model"; } }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ClipEditorImgModel()
            :
            base()
        {
            // Builds the nested player, inspector and image presenter models, then every command,
            // then hooks the effect editor events if an editor exists, and finally reads the
            // default viewing mode when a runtime is registered.
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ClipEditorImgModel()"))
            {
                ResDebug.wPrintf(RD.User, RD.ImgModelMessage
                    , "ClipEditorImgModel::ClipEditorImgModel\n");
                // Dispatcher.CurrentDispatcher returns the dispatcher of the thread running this
                // constructor, creating one if that thread has none.
                _uiDispatcher = Dispatcher.CurrentDispatcher;

                // The player model comes from the interface lookup and is registered as a nested
                // model. SetClip calls into it without a null check, while GetHasPreviewState and
                // the playback members do check it.
                BaseCEModel = ClassTypeImplementingInterface.CreateInstance<IBasePlayerModel>();
                AddNestedModel(BaseCEModel as Model);

                AddNestedModel(new AssetInspectorModel());

                _ipm = new ImagePresenterModel();
                // The presenter shares the pan-and-zoom calculator of the pan-zoom model. The as
                // cast leaves PnZ null if that calculator is of another type.
                _ipm.PnZ = M_PanZoomModel.PnZCal as PanAndZoomCalculator;

                // Presenter property changes refresh command availability, keep the split flags
                // exclusive, and write rotated geometry or reset-all back to the document.
                // Shutdown removes this handler again.
                _ipm.PropertyChanged += OnMyImagepresenterModelPropertyChanged;
                // The before/after checkbox starts bound to the presenter's own split command.
                _beforeAfterActiveCommand = _ipm.SplitCommand as StateModelCommand;

                _iom = ClassTypeImplementingInterface.CreateInstance<IImageOperatorManager>();

                AddNestedModel(_ipm);

                // Apply, cancel, reset and every tool toggle use DefaultCanExecute, so they are
                // enabled only while the presenter holds an image. The tool toggles start with
                // State false.
                _ApplyCommand = new ModelCommand(new ModelCommandExecute(ApplyCommandExecute),
                    new ModelCommandCanExecute(DefaultCanExecute));
                _CancelCommand = new ModelCommand(new ModelCommandExecute(CancelCommandExecute),
                    new ModelCommandCanExecute(DefaultCanExecute));
                _ResetCommand = new ModelCommand(new ModelCommandExecute(ResetCommandExecute),
                    new ModelCommandCanExecute(DefaultCanExecute));
                _EnhanceCommand = new StateModelCommand(new ModelCommandExecute(EnhanceCommandExecute),
                    new ModelCommandCanExecute(DefaultCanExecute), false);
                _CropCommand = new StateModelCommand(new ModelCommandExecute(CropCommandExecute),
                    new ModelCommandCanExecute(DefaultCanExecute), false);
                _AdjustmentsCommand = new StateModelCommand(new ModelCommandExecute(AdjustmentsCommandExecute),
                    new ModelCommandCanExecute(DefaultCanExecute), false);
                _StraightenCommand = new StateModelCommand(new ModelCommandExecute(StraightenCommandExecute),
                    new ModelCommandCanExecute(DefaultCanExecute), false);
                _RedEyeCommand = new StateModelCommand(new ModelCommandExecute(RedEyeCommandExecute),
                    new ModelCommandCanExecute(DefaultCanExecute), false);
                _LensCorrectionCommand = new StateModelCommand(new ModelCommandExecute(LensCorrectionCommandExecute),
                    new ModelCommandCanExecute(DefaultCanExecute), false);
                // NoSplit starts with State true, matching the state in which no split is on.
                _NoSplitCommand = new StateModelCommand(new ModelCommandExecute(NoSplitCommandExecute),
                    new ModelCommandCanExecute(DefaultCanExecute), true);
                // The two-window splits use the stricter SplitCommandCanExecute, which also blocks
                // them while a geometry or overlay tool is open or adjustments mode is on.
                _SplitHorizontal2WindowsCommand = new StateModelCommand(new ModelCommandExecute(SplitHorizontal2WindowsCommandExecute),
                    new ModelCommandCanExecute(SplitCommandCanExecute), false);
                _SplitVertical2WindowsCommand = new StateModelCommand(new ModelCommandExecute(SplitVertical2WindowsCommandExecute),
                    new ModelCommandCanExecute(SplitCommandCanExecute), false);

                // No CanExecute delegate is given for the display-mode command;
                // ExecuteSetPlaybackModeCommand ignores a null parameter.
                _setPlaybackDisplayModeCommand = new ModelCommand(new ModelCommandExecute(ExecuteSetPlaybackModeCommand), null);
                
                // The three handlers swap in custom value properties for the white balance
                // controls and translate their values to and from operator parameters. They are
                // attached only if EffectEditor is already non-null at construction.
                if (EffectEditor != null)
                {
                    EffectEditor.DefaultPropertyCreated += OnEffectEditorDefaultPropCreated;
                    EffectEditor.PropertyQueried += OnEffectEditorPropertyQueried;
                    EffectEditor.PropertySetted += OnEffectEditorPropertySetted;
                }

                IRuntime runtime = PublicInterface.Get(typeof(IRuntime)) as IRuntime;
                if (runtime != null) 
                {
                    // Becomes DefaultPlaybackMode; without a registered runtime it keeps the
                    // enum's default value.
                    _defaultPlaybackMode = runtime.DefaultViewingMode;
                }
            }
        }

        /// <summary>
        /// Indicates whether the player preview is available.
        /// </summary>
        public bool HasPreview
        {
            get { return _hasPreview; }
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~ClipEditorImgModel()
        {
            // The finalizer only writes a log line; it releases nothing.
            ResDebug.wPrintf(RD.User, RD.ImgModelMessage
                , "ClipEditorImgModel::~ClipEditorImgModel\n");
        }

        /// <summary>
        /// Effect item currently in edit.
        /// </summary>
        public object CurrentEffectItem
        {
            get { return _CurrentEffectItem; }
            private set
            {
                // Raises the notification only on a real change. Tool openers set this to the open
                // operator's Parameters, and apply and cancel set it back to null.
                if (value != _CurrentEffectItem)
                {
                    _CurrentEffectItem = value;
                    OnPropertyChanged("CurrentEffectItem");
                }
            }
        }

        /// <summary>
        /// The image presenter model.
        /// </summary>
        public ImagePresenterModel ImageModel
        {
            get { return _ipm; }
        }

        /// <summary>
        /// Closes any open tool first, which applies it through ApplyCommandExecute and may write
        /// it to the document. Then it runs the base shutdown and drops the command sequence, the
        /// effect map, the player model and the presenter. Always returns true.
        /// </summary>
        public override bool Shutdown()
        {
            // Gather some memory debugging info.
            MemDebug.ShouldCollect(this, typeof(MediaEditorModel).Name, "SubModel_ImgEditor");

            // Check open edit operations
            CheckCloseCurrentUserOperations();

            // Perform base shutdown
            base.Shutdown();

            // After ActiveEffects is cleared, delete notifications no longer match any effect.
            CommandSequence = null;
            ActiveEffects.Clear();

            // Release player model
            if (BaseCEModel != null)
            {
                // Going through the property setter raises change notifications for BaseCEModel
                // and Player.
                BaseCEModel = null;
            }

            // Unsubscribe from image presenter model.
            if (_ipm != null)
            {
                // _ipm is nulled after unhooking. Members that check it then fall back:
                // PreviewFrame returns null, DefaultCanExecute returns false, and the tool setters
                // and toggles return early.
                _ipm.PropertyChanged -= OnMyImagepresenterModelPropertyChanged;
            }
            _ipm = null;

            return true;
        }

        /// <summary>
        /// ViewMode changed event.  Notifies on ViewMode change.
        /// </summary>
        public override event Action<object> ViewModeChanged;

        /// <summary>
        /// Helper method to fire the event.  Called when ViewMode changes.
        /// </summary>
        protected void OnViewModeChanged()
        {
            if (ViewModeChanged != null)
            {
                ViewModeChanged(this);
            }
        }

        /// <summary>
        /// Preview and UI access preview frame.
        /// </summary>
        public override BitmapSource PreviewFrame
        {
            // Returns the unedited image held by the presenter, or null once the presenter is
            // gone.
            get
            {
                if (_ipm != null)
                {
                    return _ipm.OriginalImage;
                }

                return null;
            }
        }


        /// <summary>
        /// [From MediaEditorModel] SetClip and DropFiles do the same thing - reload a new image.
        /// </summary>
        public void RefreshClip(IBaseClip clip)
        {
            // Reloads the clip's full-size image into the presenter and registers its corrections
            // again; EffectModified and EffectListModified call it when the adjustments effect
            // changes. A null clip is ignored.
            if (null == clip)
            {
                return;
            }

            using (new GBMess(
                DebugUser.Perf.Misc.OpenEditor, "ClipEditorImgModel.RefreshClip()"))
            {
                ImageParameters iParms;
                iParms = new ImageParameters();
                CImageCacheTarget tgt = new CImageCacheTarget();
                ICacheRequest getImgReq = null;
                IImageSource iSrc = clip.As<IImageSource>();

                // Get image from cache, as Bitmap.
                // Do it here, and put it into the presenter as a bitmap.
                using (new GBMess(
                    DebugUser.Perf.Misc.OpenEditor, "ClipEditorImgModel.RefreshClip(): grab image"))
                {
                    // NoTopFilter is set and a full-size image is requested with Asynchronous. If
                    // the request is not complete on return, the image and the correction list
                    // stay unchanged while the preview flag is still refreshed below.
                    iParms.NoTopFilter = true;
                    getImgReq = iSrc.GetImage(tgt, iParms
                        , ThumbnailRequestOptions.FullSize
                        | ThumbnailRequestOptions.RequestErrorImage
                        | ThumbnailRequestOptions.Asynchronous, null);
                }

                if (getImgReq != null)
                {
                    if (getImgReq.State == CacheRequestState.Complete)
                    {
                        if (_ipm != null)
                        {
                            _ipm.OriginalImage = tgt.ResultImage as BitmapSource;
                        }
                        // ActiveEffects is emptied before the corrections are replayed so each
                        // EffectAdded can record its object ID without hitting a duplicate key.
                        ActiveEffects.Clear();

                        // Throw a check mark on all corrections.
                        ICorrections corr = Source.As<ICorrections>();
                        if (corr != null)
                        {
                            IEffectCollection ec = corr.Corrections;
                            if (ec != null)
                            {
                                bCorrectionListActive = ec.IsActive();

                                foreach (IEffect e in ec)
                                {
                                    // For non-geometry effects AddImageOperatorToLists reuses an
                                    // operator with the same ID already in the presenter's lists,
                                    // so replaying does not stack duplicates of those.
                                    EffectAdded(e);
                                }
                            }
                        }
                    }


                    // Preview state is recomputed whenever a request object came back, complete or
                    // not; it stays as it was when GetImage returned null.
                    _hasPreview = GetHasPreviewState();
                    OnPropertyChanged("HasPreview");
                }
            }
        }

        /// <summary>
        /// Returns true only when the player's playee reports a stereoscopic type other than Mono
        /// and the Stereo3D feature flag is on. A missing player model, player or playee gives
        /// false, and so does a format with no stereoscopic type.
        /// </summary>
        private bool GetHasPreviewState()
        {
            bool bRetVal = false;

            if (null != BaseCEModel && null != BaseCEModel.Player && null != BaseCEModel.Player.Playee)
            {
                VideoSourceInfo info;
                // The format is sampled at time zero only.
                BaseCEModel.Player.Playee.GetVideoSourceInfo(new Braveren.TaltaNia.MTime(0), out info);

                if (info.VideoFormat.StereoscopicType.HasValue && info.VideoFormat.StereoscopicType != StereoscopicType.Mono)
                {
                    if (IsFeatureEnabled[PixieFeatureenum.Stereo3D.ToString()])
                    {
                        bRetVal = true;
                    }
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Saves the expanded effect state, stores the clip in this model and the effect list,
        /// points the player at it, and refreshes the preview flag. It then tries the image cache.
        /// Only when no complete cached image is available does it fall back to the file path of
        /// the clip's video media object.
        /// </summary>
        public override void SetClip(IBaseClip clip)
        {
            StoreCurrentEffectExpandedState();

            ImageParameters iParms;
            iParms = new ImageParameters();
            CImageCacheTarget tgt = new CImageCacheTarget();
            ICacheRequest getImgReq = null;

            using (new GBMess(
                DebugUser.Perf.Misc.OpenEditor, "ClipEditorImgModel.SetClip()"))
            {

                _iClip = clip;
                m_effects._iClip = clip;
                // Source follows the clip's ISource view and is null for a null clip; the
                // notification is raised in either case.
                Source = (clip == null) ? null : clip.As<ISource>();
                OnPropertyChanged("Source");

                // Exceptions on the cache path are written to the console and the code falls
                // through to the file fallback below.
                try
                {
                    IImageSource iSrc = clip.As<IImageSource>();

                    // The current display mode is handed to the player model before the clip, so
                    // the new clip is shown in the mode already chosen.
                    BaseCEModel.PlaybackDisplayMode = PlaybackDisplayMode;
                    BaseCEModel.SetClip(clip);
                    OnPropertyChanged(PlayerPropName);
                    _hasPreview = GetHasPreviewState();
                    OnPropertyChanged("HasPreview");
                    if (null != iSrc)
                    {
                        iParms.NoTopFilter = true;
                        using (new GBMess(
                            DebugUser.Perf.Misc.OpenEditor, "ClipEditorImgModel.SetClip(): grab image"))
                        {
                            getImgReq = iSrc.GetImage(tgt, iParms
                                , ThumbnailRequestOptions.FullSize
                                | ThumbnailRequestOptions.RequestErrorImage
                                | ThumbnailRequestOptions.Asynchronous
                                , null);
                        }
    
                        if (getImgReq != null)
                        {
                            if (getImgReq.State == CacheRequestState.Complete)
                            {
                                // A complete cache hit loads the bitmap through SetNewImage and
                                // returns, skipping the file fallback.
                                SetNewImage(tgt.ResultImage as BitmapSource);
                                return;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("Exception in ClipEditorIMGModel.SetClip: "+ex.Message);
                }

                // File fallback: each missing link, whether the external media interface or the
                // video media object, ends the method without a change to the image.
                IMediaExtern iMExt = (clip == null) ? null : clip.As<IMediaExtern>();

                if (null == iMExt)
                {
                    return;
                }
                IMediaObject iMObj = iMExt.GetMediaObject(SourceCategories.Video);

                if (null == iMObj)
                {
                    return;
                }

                try
                {
                    SetNewFile(iMObj.TargetPath);
                }
                catch (Exception ex2)
                {
                    System.Console.WriteLine("Exception in ClipEditorIMGModel.SetClip: "+ex2.Message);
                }
            }
        }

        /// <summary>
        /// Applies any open tool and clears all splits. It then hands the presenter a file name
        /// after blanking OriginalImage. If no image results from that name, the method returns
        /// before corrections are replayed or the saved tool is restored.
        /// </summary>
        private void SetNewFile(string NewFileName)
        {
            CheckCloseCurrentUserOperations();
            NoSplitCommandExecute(null);

            if (_ipm != null)
            {
                // Blanking first means the check below sees only an image produced from the new
                // file name, never the previous clip's image.
                _ipm.OriginalImage = null;			
                _ipm.OriginalFileName = NewFileName;
            }

            if (_ipm == null || _ipm.OriginalImage == null)
            {
                return;
            }

            ActiveEffects.Clear(); 

            // Throw a check mark on all corrections.
            ICorrections corr = Source.As<ICorrections>();
            if (corr != null)
            {
                IEffectCollection ec = corr.Corrections;
                if (ec != null)
                {
                    foreach (IEffect e in ec)
                    {
                        EffectAdded(e);
                    }
                }
            }

            RestoreLastSelectedTool();
        }

        /// <summary>
        /// Same sequence as SetNewFile with a bitmap already in hand, always reaching the replay.
        /// It refreshes bCorrectionListActive from the collection, registers every correction as
        /// operators, and reopens the tool recorded by SaveDocument.
        /// </summary>
        private void SetNewImage(BitmapSource NewImage)
        {
            CheckCloseCurrentUserOperations();
            NoSplitCommandExecute(null);

            if (_ipm != null)
            {
                _ipm.OriginalImage = NewImage;
            }

            ActiveEffects.Clear(); 

            // Throw a check mark on all corrections.
            ICorrections corr = Source.As<ICorrections>();
            if (corr != null)
            {
                IEffectCollection ec = corr.Corrections;
                if (ec != null)
                {
                    bCorrectionListActive = ec.IsActive();

                    foreach (IEffect e in ec)
                    {
                        EffectAdded(e);
                    }
                }
            }


            RestoreLastSelectedTool();
        }

        /// <summary>
        /// Reopens the tool that was open when SaveDocument ran, but only while the presenter's
        /// UserOperations still hold an operator with that ID. For example, crop open during a save
        /// leaves _saveCurrentOpID = CropID; after the reload CropCommandExecute runs with crop's
        /// State false, so crop opens again.
        /// </summary>
        private void RestoreLastSelectedTool()
        {
            if (_saveCurrentOpID.IsEmpty)
            {
                return;
            }

            // These early returns keep the saved ID, so a later call, such as the one after a
            // stack rebuild, can still restore the tool once its operator is present.
            if (_ipm == null || _ipm.UserOperations.GetLatestInstanceIndex(_saveCurrentOpID) == -1)
            {
                return;
            }

            // Enhance and lens correction open by setting their flags, while crop, straighten and
            // red eye open through their toggle commands. Any other ID only clears the saved
            // value.
            if (_saveCurrentOpID == ImageOperator.ImageCorrectionID)
            {
                Enhancing = true;
            }
            else if (_saveCurrentOpID == ImageOperator.LensCorrectionID)
            {
                LensCorrection = true;
            }
            else if (_saveCurrentOpID == ImageOperator.CropID)
            {
                CropCommandExecute(this);
            }
            else if (_saveCurrentOpID == ImageOperator.StraightenID)
            {
                StraightenCommandExecute(this);
            }
            else if (_saveCurrentOpID == ImageOperator.RedEyeID)
            {
                RedEyeCommandExecute(this);
            }

            _saveCurrentOpID = OperatorId.Empty;
        }

        /// <summary>
        /// Rebuilds the displayed correction stack from the source's corrections. The collection is
        /// walked in order and each item is inserted at index 0, so the displayed order is
        /// reversed: corrections [A, B, C] show as [C, B, A]. Combined geometry and red-eye entries
        /// are skipped, and entries whose operator is not in the presenter lists are left out.
        /// </summary>
        public override void RebuildCorrectionStack(FxStackEffectsCollection FxCorrections)
        {
            FxCorrections.Clear();

            IEffectCollection correctionsIn = this.Corrections;
            SourceCategories category;

            if (correctionsIn == null) return;
            {
                for (int i = 0; i < correctionsIn.Count; i++)
                {
                    // EffectCategories in this class returns Video, so the category check below
                    // passes for every entry.
                    category = SourceCategories.Video;

                    if (EffectCategories == category)
                    {
                        IOperatorProperty iep = correctionsIn[i].GetProperty(category);

                        if (iep != null)
                        {
                            if (iep.ID == ImageOperator.Image2dID  ||
                                iep.ID == ImageOperator.RedEyeID)
                            {
                                continue;
                            }
                            else if (iep.ID == ImageOperator.ImageCorrectionID)
                            {
                                IImageOperator iie = FindImageOperatorInLists(iep);
                                if (iie != null)
                                {
                                    // Kept in a field so the Enhancing setter and EffectAdded can
                                    // mark this item as the one in edit.
                                    _enhanceFXStackItem = new FxStackEffectItem(FxCorrections,
                                                      this.Source,
                                                      cliplist: null,
                                                      masterclip: null,
                                                      item: null,
                                                      objectID: correctionsIn[i].ObjectId,
                                                      cseq: CommandSequence,
                                                      effectID: iep.ID,
                                                      category: EffectUsage.Corrections,
                                                      category2: category,
                                                      effectname: iie.OperatorName,
                                                      IsActive: (correctionsIn.IsActive(i)),
                                                      IsSourceEffect: true,
                                                      IsVisible: false,
                                                      IsBaseEffect: false,
                                                      param: null);

                                    FxCorrections.Insert(0, _enhanceFXStackItem);  // Enhance always goes on top of the stack
                                }
                            }
                            else if (iep.ID == ImageOperator.LensCorrectionID)
                            {
                                IImageOperator iie = FindImageOperatorInLists(iep);
                                if (iie != null)
                                {
                                    // Kept in a field so the LensCorrection setter and EffectAdded
                                    // can mark this item as the one in edit.
                                    _lensFXStackItem = new FxStackEffectItem(FxCorrections,
                                                      this.Source,
                                                      cliplist: null,
                                                      masterclip: null,
                                                      item: null,
                                                      objectID: correctionsIn[i].ObjectId,
                                                      cseq: CommandSequence,
                                                      effectID: iep.ID,
                                                      category: EffectUsage.Corrections,
                                                      category2: category,
                                                      effectname: iie.OperatorName,
                                                      IsActive: (correctionsIn.IsActive(i)),
                                                      IsSourceEffect: true,
                                                      IsVisible: false,
                                                      IsBaseEffect: false,
                                                      param: null);

                                    FxCorrections.Insert(0, _lensFXStackItem);
                                }
                            }
                            else
                            {
                                IImageOperator iie = FindImageOperatorInLists(iep);
                                if (iie != null)
                                {
                                    FxCorrections.Insert(0, new FxStackEffectItem(FxCorrections,
                                                      this.Source,
                                                      cliplist: null,
                                                      masterclip: null,
                                                      item: null,
                                                      objectID: correctionsIn[i].ObjectId,
                                                      cseq: CommandSequence,
                                                      effectID: iep.ID,
                                                      category: EffectUsage.Corrections,
                                                      category2: category,
                                                      effectname: iie.OperatorName,
                                                      IsActive: (correctionsIn.IsActive(i)),
                                                      IsSourceEffect: true,
                                                      IsVisible: false,
                                                      IsBaseEffect: false,
                                                      param: null));
                                }
                            }
                        }
                    }
                }
            }

            // Watches every rebuilt item, so opening an item's effect editor opens the matching
            // tool in this model.
            foreach (FxStackEffectItem item in FxCorrections)
            {
                item.PropertyChanged += StackItemPropertyChanged;
            }

            // A rebuild is one of the points where a tool recorded by SaveDocument is reopened.
            RestoreLastSelectedTool();
        }

        /// <summary>
        /// Reacts only to EffectEditor changes on stack items. A null editor means the item's
        /// editor closed, and if that item was in edit the open tool is applied. A new editor opens
        /// the tool matching its effect ID. Enhance and lens correction are opened only when their
        /// flag is off, because their commands toggle.
        /// </summary>
        private void StackItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            FxStackEffectItem item = sender as FxStackEffectItem;
            if (item == null)
            {
                return;
            }

            if (e.PropertyName == "EffectEditor")
            {
                if (item.EffectEditor == null)
                {
                    if (item.IsEditingEffect)
                    {
                        CheckCloseCurrentUserOperations();
                    }
                    return;
                }
    
                // Crop and red eye also go through toggles. If that tool is already open, the call
                // applies it and leaves it closed.
                if (item.EffectEditor.TheEffectProperty.ID == ImageOperator.Image2dID)
                {
                    CropCommandExecute(null);
                }
                if (item.EffectEditor.TheEffectProperty.ID == ImageOperator.RedEyeID)
                {
                    RedEyeCommandExecute(null);
                }
                if (item.EffectEditor.TheEffectProperty.ID == ImageOperator.ImageCorrectionID && !Enhancing)
                {
                    EnhanceCommandExecute(null);
                }
                if (item.EffectEditor.TheEffectProperty.ID == ImageOperator.LensCorrectionID && !LensCorrection)
                {
                    LensCorrectionCommandExecute(null);
                }
            }
        }

        /// <summary>
        /// Both branches append the effect at index SourceEffects.Count, or at 0 when there is no
        /// effect list, under EffectUsage.Effects. The only difference is the boolean argument,
        /// which is the inverse of bCommit.
        /// </summary>
        protected override void AddEffect(OperatorId effectId, int presetid, bool bCommit)
        {
            if (bCommit)
            {
                EffectCollectionHandler.AddEffect(Source, effectId, presetid, 
                    (SourceEffects==null) ? 0 : SourceEffects.Count, EffectUsage.Effects, CommandSequence, 
                    false, null);
            }
            else
            {
                EffectCollectionHandler.AddEffect(Source, effectId, presetid, 
                    (SourceEffects==null) ? 0 : SourceEffects.Count, EffectUsage.Effects, CommandSequence, 
                    true, null);
            }
        }

        /// <summary>
        /// After the base filter, both the full and the compact effect library are narrowed to the
        /// correction, component and stylize classes. Only the full library raises
        /// ShowEffectLibrary.
        /// </summary>
        protected override void SetEffectLibFilter()
        {
            base.SetEffectLibFilter();
            if (M_EffectLib != null)
            {
                M_EffectLib.CurrentViewFilter.EffectFlags = 
                    DbEffectTypeFlags.EffectClass_Correction
                    | DbEffectTypeFlags.EffectClass_Component
                    | DbEffectTypeFlags.EffectClass_Stylize
                    ;
                OnPropertyChanged("ShowEffectLibrary");
            }
            if (M_CompactLibrary != null)
            {
                M_CompactLibrary.LibraryModel.CurrentViewFilter.EffectFlags =
                    DbEffectTypeFlags.EffectClass_Correction
                    | DbEffectTypeFlags.EffectClass_Component
                    | DbEffectTypeFlags.EffectClass_Stylize
                    ;
            }
        }



        private void OnMyImagepresenterModelPropertyChanged(object sender, PropertyChangedEventArgs a)
        {
            if (sender != _ipm)
            {
                return;
            }

            // A new image re-evaluates every tool command and zoom and split availability. A
            // change in the open operation re-evaluates only the split commands. Rotate writes the
            // combined geometry back, and ResetAll resets every correction in the document.
            switch (a.PropertyName)
            {
                case "OriginalImage":
                    _StraightenCommand.OnCanExecuteChanged();
                    _RedEyeCommand.OnCanExecuteChanged();
                    _CropCommand.OnCanExecuteChanged();
                    _EnhanceCommand.OnCanExecuteChanged();
                    _AdjustmentsCommand.OnCanExecuteChanged();
                    _LensCorrectionCommand.OnCanExecuteChanged();
                    OnPropertyChanged("AllowZooming");
                    OnPropertyChanged("CanSplit");
                    break;
                case "SplitActive":
                    // Turning a two-window split off through its setter sets NoSplit true, so
                    // NoSplit is forced false last, since the presenter's before/after split is
                    // itself a split mode.
                    if (_ipm.SplitActive)
                    {
                        SplitHorizontal2WindowsActive = false;
                        SplitVertical2WindowsActive = false;
                        _NoSplitCommand.State = false;
                    }
                    break;

                case "CurrentUserOperations":
                    _SplitVertical2WindowsCommand.OnCanExecuteChanged();
                    _SplitHorizontal2WindowsCommand.OnCanExecuteChanged();
                    OnPropertyChanged("AllowZooming");
                    OnPropertyChanged("CanSplit");
                    break;

                case "Rotate":
                    // Rotation rebuilds one combined geometry effect from the geometry operators
                    // in UserOperations, sized to the original content, and stores it as a Video
                    // correction. When no combined effect results, nothing is written.
                    GeometricProcessingHelper gHelper = new GeometricProcessingHelper(_ipm.UserOperations, _ipm.PnZ.OriginalContentSize, true);
                    RTFxGeometricImageOperator geoOp = gHelper.GetCombinedGeoEffect();
                    if (geoOp == null)
                    {
                        return;
                    }
                    OperatorId opId = geoOp.RTFxID;
                    EffectCollectionHandler.SetEffectProperty(Source, geoOp.EffectProperty, EffectUsage.Corrections, SourceCategories.Video, _CommandSequence);
                    break;

                case "ResetAll":
                    EffectCollectionHandler.ResetAllEffects(Source, EffectUsage.Corrections, _CommandSequence);
                    break;
            }
        }

        /// <summary>
        /// Keeps the image operator lists in sync with document changes.
        /// </summary>
        protected override void OnDocumentChangedUIThread(IDocument Document, DocumentChangedEventArgs changedArgs)
        {
            // Skipped entirely when the document refresh returns null, there is no source, or no
            // image is loaded; the geometry split below needs the image's pixel size.
            if (Document.Refresh() == null || Source == null || _ipm == null || _ipm.OriginalImage == null)
            {
                return;
            }

            // Each changed object is classified by whether its snapshot is an effect or an effect
            // collection. Deletions are matched by object ID through ActiveEffects, so only
            // effects that were loaded as operators are removed.
            foreach (ObjectChangedInfo info in changedArgs.ChangedObjectIds)
            {
                IObjectSnapshot snapshot = Document.GetObject(info.ObjectId);
                IEffect iE = null;
                IEffectCollection iEC = null;
                if (snapshot != null)
                {
                    iE = snapshot.As<IEffect>();
                    iEC = snapshot.As<IEffectCollection>();
                }

                switch (info.ChangeType)
                {
                    case ObjectChangeType.Added:
                        if (iE != null)
                        {
                            EffectAdded(iE);
                        }
                        break;

                    case ObjectChangeType.Modified:
                        if (iE != null)
                        {
                            EffectModified(iE);
                            // On undo the effect editor's preset name is recomputed from the
                            // restored parameters.
                            if (changedArgs.ChangeType == DocumentChangeType.Undo && EffectEditor != null)
                            {
                                EffectEditor.RefreshPresetNameFromParameters(EffectEditor.TheEffectProperty, null);
                            }
                        }
                        if (iEC != null)
                        {
                            EffectListModified(iEC);
                        }
                        break;

                    case ObjectChangeType.Deleted:
                        if (ActiveEffects.ContainsKey(info.ObjectId))
                        {
                            EffectDeleted(info.ObjectId);
                        }
                        break;
                }
            }

            // The player is redrawn only when the stereo preview is on, after all changes have
            // been applied.
            if (HasPreview && BaseCEModel != null && BaseCEModel.Player != null)
            {
                BaseCEModel.Player.Refresh(true);
            }
        }

        /// <summary>
        /// Returns an image operator from the lists if already existent.
        /// </summary>
        /// <param name="iep">IOperatorProperty to search for</param>
        /// <returns>null if not found</returns>
        private IImageOperator FindImageOperatorInLists(IOperatorProperty iep)
        {
            // Searches the open operations first, then the committed UserOperations. Within a list
            // the loop keeps going after a hit, so the last match wins. For example,
            // UserOperations [crop 1, crop 2] with no open crop returns crop 2. Returns null when
            // neither list has the ID.
            IImageOperator iiop = null;

            foreach (IImageOperator iio in _ipm.CurrentUserOperations)
            {
                if (iio.ID == iep.ID)
                {
                    iiop = iio;
                }
            }

            if (iiop == null)
            {
                foreach (IImageOperator iio in _ipm.UserOperations)
                {
                    if (iio.ID == iep.ID)
                    {
                        iiop = iio;
                    }
                }
            }

            return iiop;
        }

        /// <summary>
        /// Same two-list search by operator type instead of ID, using GetLatestInstanceIndex; -1
        /// from both lists gives null.
        /// </summary>
        private IImageOperator FindImageOperatorInLists<T>()
        {
            int iCurIdx = _ipm.CurrentUserOperations.GetLatestInstanceIndex<T>();

            if ( iCurIdx != -1 )
            {
                return _ipm.CurrentUserOperations[iCurIdx];
            }

            iCurIdx = _ipm.UserOperations.GetLatestInstanceIndex<T>();
            if ( iCurIdx != -1 )
            {
                return _ipm.UserOperations[iCurIdx];
            }

            return null;
        }

        /// <summary>
        /// Adds an ImageOperator to the collection list if it does not already exist
        /// </summary>
        /// <param name="iep">IOperatorProperty representing the image operator</param>
        private void AddImageOperatorToLists(IOperatorProperty iep)
        {
            // Does nothing if either list already holds an operator with this ID. Otherwise it
            // builds one from a fresh operator manager, fits geometry consumers to the current
            // image size and operations, and binds RTFx operators to the effect property. Then it
            // adds the operator to UserOperations. A missing manager or unknown ID leaves the
            // lists unchanged.
            IImageOperator iiop = FindImageOperatorInLists(iep);

            if (iiop == null)
            {
                IImageOperatorManager iom = ClassTypeImplementingInterface.CreateInstance<IImageOperatorManager>();

                if (iom == null)
                {
                    return;
                }

                iiop = iom.GetImageOperator(iep.ID);

                if (iiop == null)
                {
                    return;
                }

                if (iiop is IImageGeometryConsumer)
                {
                    (iiop as IImageGeometryConsumer).UpdateGeometry(_ipm.OriginalImageSize, _ipm.UserOperations);
                }

                if (iiop is RTFxImageOperator)
                {
                    (iiop as RTFxImageOperator).EffectProperty = iep;
                }

                _ipm.AddOperatorToUserOperations(iiop);
            }
        }
        /// <summary>
        /// Overload for an operator that is already built: null is ignored, and the operator is
        /// added without a duplicate check.
        /// </summary>
        private void AddImageOperatorToLists(IImageOperator iP)
        {
            if ( iP == null )
            {
                return;
            }
            _ipm.AddOperatorToUserOperations(iP);
        }

        /// <summary>
        /// Registers one document effect as presenter operators and records it in ActiveEffects.
        /// Effects without a Video property are ignored, and so is every effect while
        /// _SimulatingAddEffect is set.
        /// </summary>
        private void EffectAdded(IEffect iE)
        {
            IOperatorProperty iep = iE.GetProperty(SourceCategories.Video);

            if (iep == null) return;

            if (_SimulatingAddEffect) return;

            // A duplicate object ID makes ActiveEffects.Add throw ArgumentException, which is
            // swallowed. By then the operators have already gone to the presenter, and the refresh
            // below still runs.
            try
            {
                // The combined geometry effect becomes three operators. The helper splits its
                // parameters, using the image's pixel size, into fresh crop, rotate and straighten
                // instances, which are added as one batch in rotate, straighten, crop order.
                if (iep.ID == ImageOperator.Image2dID)
                {
                    ImageCrop ic = new ImageCrop();
                    ImageRotate ir = new ImageRotate();
                    ImageStraighten istr = new ImageStraighten();

                    // Split the geo op into separate crop, rotate, and straighten
                    GeometricProcessingHelper.SplitCombinedGeometry(
                        new Size(ImageModel.OriginalImage.PixelWidth, ImageModel.OriginalImage.PixelHeight),
                        iep, ic, ir, istr);

                    // Throw them all into a batch to set them into the list.
                    ImageOperations AddList = new ImageOperations();
                    AddList.Add(ir);
                    AddList.Add(istr);
                    AddList.Add(ic);
                    ImageModel.AddOperatorToUserOperations(AddList);

                    ActiveEffects.Add(iE.ObjectId, ImageOperator.Image2dID);
                }
                else
                {
                    AddImageOperatorToLists(iep);
                    ActiveEffects.Add(iE.ObjectId, iep.ID);
                }
            }
            catch (ArgumentException)
            {
            }

            RefreshEffects();

            // If a tool flag is already on, its stack item is marked as in edit again. Enhance
            // wins: lens correction is checked only when enhance is off or has no stack item.
            if ( Enhancing && _enhanceFXStackItem != null )
            {
                _enhanceFXStackItem.IsEditingEffect = true;
                return;
            }
            if ( LensCorrection && _lensFXStackItem != null )
            {
                _lensFXStackItem.IsEditingEffect = true;
            }
        }

        /// <summary>
        /// Brings operators in line with an edited effect. Geometry refills the latest crop, rotate
        /// and straighten operators from the combined parameters and re-adds them as a batch.
        /// Adjustments reloads the clip, but only when an effect editor exists. Anything else
        /// rebinds its RTFx operator to the new property, and enhance and lens correction also
        /// refresh the editor values.
        /// </summary>
        private void EffectModified(IEffect iE)
        {

            IOperatorProperty iep = iE.GetProperty(SourceCategories.Video);

            if (iep == null) return;

            if (iep.ID == ImageOperator.Image2dID)
            {
                // Any of the three can be null if that operator type was never loaded; the helper
                // receives them as found.
                ImageCrop c = this.FindImageOperatorInLists<ImageCrop>() as ImageCrop;
                ImageRotate r = this.FindImageOperatorInLists<ImageRotate>() as ImageRotate;
                ImageStraighten s = this.FindImageOperatorInLists<ImageStraighten>() as ImageStraighten;

                // Split the geo op into separate crop, rotate, and straighten
                GeometricProcessingHelper.SplitCombinedGeometry(
                    new Size(ImageModel.OriginalImage.PixelWidth, ImageModel.OriginalImage.PixelHeight),
                    iep, c, r, s);

                // Throw them all into a batch to set them into the list.
                ImageOperations AddList = new ImageOperations();
                AddList.Add(r);
                AddList.Add(s);
                AddList.Add(c);
                ImageModel.AddOperatorToUserOperations(AddList);

                RefreshEffects();
            }
            else if (iep.ID == m_AdjustmentsID && null != EffectEditor)
            {
                // RefreshClip reloads the image and replays every correction, after which the
                // editor picks up the new values.
                RefreshClip(BaseCEModel.Clip);
                EffectEditor.UpdateValues();
            }
            else
            {
                RTFxImageOperator o = (FindImageOperatorInLists(iep) as RTFxImageOperator);
                if (o != null)
                {
                    o.EffectProperty = iep;
                }
                if (o is ImageCorrection || o is LensCorrection)
                {
                    if (EffectEditor != null)
                    {
                        EffectEditor.UpdateValues();
                    }
                }
            }
        }

        /// <summary>
        /// Copies the collection's active flags onto operators: an operator is enabled only when
        /// both the list and its own entry are active. For example, with the list active and entry
        /// 2 inactive, the operator for entry 2 gets IsUserDisabled true; with the list inactive,
        /// every matched operator is disabled. i stays equal to the foreach position.
        /// </summary>
        private void EffectListModified(IEffectCollection iEC)
        {
            bCorrectionListActive = iEC.IsActive();
            int i = 0;
            foreach (IEffect iE in iEC)
            {
                // The & on bools gives the same result as &&, just without short-circuiting.
                bool bactive = bCorrectionListActive & iEC.IsActive(i);
                IOperatorProperty iep = iE.GetProperty(SourceCategories.Video);
                if (iep != null)
                {
                    if (iep.ID == ImageOperator.Image2dID)
                    {
                        ImageCrop c = this.FindImageOperatorInLists<ImageCrop>() as ImageCrop;
                        ImageRotate r = this.FindImageOperatorInLists<ImageRotate>() as ImageRotate;
                        ImageStraighten s = this.FindImageOperatorInLists<ImageStraighten>() as ImageStraighten;
                        // A disabled geometry entry turns off crop, rotate and straighten.
                        if (c != null)
                        {
                            c.IsUserDisabled = !bactive;
                        }
                        if (r != null)
                        {
                            r.IsUserDisabled = !bactive;
                        }
                        if (s != null)
                        {
                            s.IsUserDisabled = !bactive;
                        }
                    }
                    else if (iep.ID == m_AdjustmentsID)
                    {
                        // An adjustments entry reloads the clip instead of toggling an operator.
                        RefreshClip(BaseCEModel.Clip);
                        if (null != EffectEditor)
                        {
                            EffectEditor.UpdateValues();
                        }
                    }
                    else
                    {
                        RTFxImageOperator o = FindImageOperatorInLists(iep) as RTFxImageOperator;
                        if (o != null)
                        {
                            o.IsUserDisabled = !bactive;
                        }
                    }
                }
                i++;
            }

            RefreshEffects();
        }

        /// <summary>
        /// Removes every operator with the given ID. Removal happens outside the foreach, and the
        /// scan restarts after each one, so the list is never changed during enumeration. The loop
        /// ends when a full pass finds no match.
        /// </summary>
        private void DeleteImageOperatorFromList(OperatorId id, ImageOperations list)
        {
            IImageOperator io = null;
            do
            {
                io = null;
                foreach (IImageOperator candidate in list)
                {
                    if (candidate.ID == id)
                    {
                        io = candidate;
                        break;
                    }
                }

                if (io != null)
                {
                    list.Remove(io);
                }
            }
            while (io != null);
        }

        /// <summary>
        /// Any open tool is cancelled first, discarding its unapplied changes. Then every instance
        /// of the ID is removed from the open list and the committed list.
        /// </summary>
        private void DeleteImageOperatorFromLists(OperatorId id)
        {
            if (_ipm.CurrentUserOperations.Count > 0)
            {
                CancelCommandExecute(this);
            }

            DeleteImageOperatorFromList(id, _ipm.CurrentUserOperations);
            DeleteImageOperatorFromList(id, _ipm.UserOperations);
        }

        /// <summary>
        /// Finds the operator a deleted effect became. The combined geometry ID removes crop,
        /// straighten and rotate, and any other ID removes only its own operators. Callers check
        /// ContainsKey first, because the dictionary indexer throws KeyNotFoundException on a
        /// missing key.
        /// </summary>
        private void EffectDeleted(ID id)
        {
            OperatorId opId = ActiveEffects[id];

            if (opId == ImageOperator.Image2dID)
            {
                DeleteImageOperatorFromLists(ImageOperator.CropID);
                DeleteImageOperatorFromLists(ImageOperator.StraightenID);
                DeleteImageOperatorFromLists(ImageOperator.RotateID);

            }
            else
            {
                DeleteImageOperatorFromLists(opId);
            }

            ActiveEffects.Remove(id);
        }


        /// <summary>
        /// Dirty when the document differs from the version recorded at load, or when a tool is
        /// open with operations not yet applied. False without a document.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                return (_document == null)
                    ? false
                    : (
                        _document.IsChangedFromVersion(_initialDocumentVersion)
                        || ((null == _ipm) ? false : (_ipm.CurrentUserOperations.Count > 0))
                    );
            }
        }

        /// <summary>
        /// Records the open tool's ID so RestoreLastSelectedTool can reopen it after a reload or
        /// rebuild. It then applies that tool and marks inactive every active correction entry
        /// whose operators are all inactive, and finishes with the base save.
        /// </summary>
        public override bool SaveDocument()
        {
            if (_ipm != null && _ipm.CurrentUserOperations.Count > 0)
            {
                _saveCurrentOpID = _ipm.CurrentUserOperations[0].ID;
            }
            else
            {
                _saveCurrentOpID = OperatorId.Empty;
            }

            CheckCloseCurrentUserOperations();

            IEffectCollection ec = EffectCollectionHandler.GetCollection(Source, EffectUsage.Corrections);

            // Deactivate inactive imaging operations on the way out.
            // This is only to clear up image manager messes.
            int i = 0;
            // Runs only when the list as a whole is active. i is advanced on both paths, so it
            // stays equal to the current entry's index.
            if (ec.IsActive())
            {
                foreach (IEffect iEC in ec)
                {
                    if (!ec.IsActive(i))
                    {
                        i++;
                        continue;
                    }

                    IOperatorProperty iep = iEC.GetProperty(SourceCategories.Video);
                    // The geometry entry is switched off only when crop, rotate and straighten are
                    // all inactive; a missing operator counts as inactive.
                    if (iep.ID == ImageOperator.Image2dID)
                    {
                        ImageCrop c = this.FindImageOperatorInLists<ImageCrop>() as ImageCrop;
                        ImageRotate r = this.FindImageOperatorInLists<ImageRotate>() as ImageRotate;
                        ImageStraighten s = this.FindImageOperatorInLists<ImageStraighten>() as ImageStraighten;
                        if ((c==null || !c.IsActive) && (r == null || !r.IsActive) && (s == null || !s.IsActive))
                        {
                            EffectCollectionHandler.SetEffectActive(Source, i, false, EffectUsage.Corrections, CommandSequence);
                        }
                    }
                    else
                    {
                        // A missing operator counts as inactive too, so an entry with no loaded
                        // operator is switched off.
                        RTFxImageOperator o = FindImageOperatorInLists(iep) as RTFxImageOperator;
                        if (o == null || (o != null && !o.IsActive))
                        {
                            EffectCollectionHandler.SetEffectActive(Source, i, false, EffectUsage.Corrections, CommandSequence);
                        }
                    }
                    i++;
                }
            }

            return base.SaveDocument();
        }

        public override bool SaveDocumentVariation()
        {
            CheckCloseCurrentUserOperations();
            return base.SaveDocumentVariation();
        }

        /// <summary>
        /// Apply, cancel, reset and the tools need a loaded image, and they stay unavailable after
        /// shutdown.
        /// </summary>
        private bool DefaultCanExecute(object Parameter)
        {
            return (_ipm != null)
                ? ((_ipm.OriginalImage != null))
                : false;
        }

        /// <summary>
        /// Takes one snapshot per open/close cycle. A second call before RestoreSplitModes keeps
        /// the first snapshot, so the state from before the first tool is the one restored.
        /// </summary>
        private void SaveSplitModes()
        {
            if (!_SplitModesSaved)
            {
                _LastSplitActive = _ipm.SplitActive;
                _LastSplitHActive = SplitHorizontal2WindowsActive;
                _LastSplitVActive = SplitVertical2WindowsActive;
                _SplitModesSaved = true;
            }
        }

        /// <summary>
        /// Puts back each saved flag that differs and then clears the saved marker; without a
        /// snapshot it does nothing. Setting a two-window flag true runs NoSplitCommandExecute
        /// first, and the setters keep the three modes exclusive, so at most one saved flag is
        /// true.
        /// </summary>
        private void RestoreSplitModes()
        {
            if (_SplitModesSaved)
            {
                if (_LastSplitActive != _ipm.SplitActive)
                {
                    _ipm.SplitActive = _LastSplitActive;
                }
                if (_LastSplitHActive != SplitHorizontal2WindowsActive)
                {
                    SplitHorizontal2WindowsActive = _LastSplitHActive;
                }
                if (_LastSplitVActive != SplitVertical2WindowsActive)
                {
                    SplitVertical2WindowsActive = _LastSplitVActive;
                }
                _SplitModesSaved = false;
            }
        }

        /// <summary>
        /// Standard Command interface.
        /// </summary>
        public ICommand NoSplitCommand
        {
            get { return _NoSplitCommand; }
        }

        /// <summary>
        /// The NoSplit command implementation.  Update the ImagePresenter model (turn off splitting).
        /// </summary>
        private void NoSplitCommandExecute(object Parameter)
        {
            // Clears the presenter split and both two-window splits and marks NoSplit as the
            // active option. The two setters act only if their split was on.
            _ipm.SplitActive = false;
            SplitHorizontal2WindowsActive = false;
            SplitVertical2WindowsActive = false;
            _NoSplitCommand.State = true;
        }

        /// <summary>
        /// Standard Command interface.  Not available in XAML, bind to Split2WindowsActive instead.
        /// </summary>
        public ICommand SplitHorizontal2WindowsCommand
        {
            get { return _SplitHorizontal2WindowsCommand; }
        }

        /// <summary>
        /// The ViewSplit2WindowsCommand command implementation.  Update the ImagePresenter model.
        /// </summary>
        private void SplitHorizontal2WindowsCommandExecute(object Parameter)
        {
            // Flips the command's State and pushes it into the property, whose setter sets State
            // again to the same value.
            _SplitHorizontal2WindowsCommand.State = !_SplitHorizontal2WindowsCommand.State;
            SplitHorizontal2WindowsActive = _SplitHorizontal2WindowsCommand.State;
        }

        /// <summary>
        /// The public property that indicates application wide Split2 window mode
        /// </summary>
        public bool SplitHorizontal2WindowsActive
        {
            get { return _SplitHorizontal2Windows; }
            set
            {
                if (_SplitHorizontal2Windows == value)
                {
                    return;
                }

                // Turning this split on first clears every split through NoSplitCommandExecute,
                // which keeps the modes exclusive. Its nested set of this property to false
                // returns at once because the field is still false.
                if (value == true)
                {
                    NoSplitCommandExecute(null);
                }

                _SplitHorizontal2Windows = value;
                _SplitHorizontal2WindowsCommand.State = _SplitHorizontal2Windows;
                _NoSplitCommand.State = !_SplitHorizontal2Windows;

                // Split2WindowsActive is derived from both flags, so it is notified as well.
                OnPropertyChanged("SplitHorizontal2WindowsActive");
                OnPropertyChanged("Split2WindowsActive");
            }
        }

        /// <summary>
        /// Standard Command interface.  Not available in XAML, bind to Split2WindowsActive instead.
        /// </summary>
        public ICommand SplitVertical2WindowsCommand
        {
            get { return _SplitVertical2WindowsCommand; }
        }

        /// <summary>
        /// The ViewSplit2WindowsCommand command implementation.  Update the ImagePresenter model.
        /// </summary>
        private void SplitVertical2WindowsCommandExecute(object Parameter)
        {
            _SplitVertical2WindowsCommand.State = !_SplitVertical2WindowsCommand.State;
            SplitVertical2WindowsActive = _SplitVertical2WindowsCommand.State;
        }

        /// <summary>
        /// The public property that indicates application wide Split2 window mode
        /// </summary>
        public bool SplitVertical2WindowsActive
        {
            get { return _SplitVertical2Windows; }
            set
            {
                if (_SplitVertical2Windows == value)
                {
                    return;
                }

                // Same exclusivity step as the horizontal setter: every split is cleared before
                // this one is set.
                if (value == true)
                {
                    NoSplitCommandExecute(null);
                }

                _SplitVertical2Windows = value;
                _SplitVertical2WindowsCommand.State = _SplitVertical2Windows;
                _NoSplitCommand.State = !_SplitVertical2Windows;  

                OnPropertyChanged("SplitVertical2WindowsActive");
                OnPropertyChanged("Split2WindowsActive");
            }
        }

        public bool CanSplit
        {
            // Exposes the split CanExecute rule for bindings. The presenter and adjustments
            // handlers raise its change notification.
            get { return this.SplitCommandCanExecute(null); }
        }

        /// <summary>
        /// Allows the split commands to execute.  False if there's some editing active.
        /// </summary>
        /// <param name="Parameter"></param>
        /// <returns></returns>
        private bool SplitCommandCanExecute(object Parameter)
        {
            if (!DefaultCanExecute(Parameter))
            {
                return false;
            }

            // Splitting is blocked while a geometry or overlay operator is open or adjustments
            // mode is on.
            return
                (-1 == _ipm.CurrentUserOperations.GetLatestInstanceIndex<IImageGeometryOperator>()  &&
                 -1 == _ipm.CurrentUserOperations.GetLatestInstanceIndex<IImageOperatorOverlay>()   &&
                 !Adjustments );
        }

        public bool Split2WindowsActive
        {
            // True when either two-window split is on.
            get { return (SplitHorizontal2WindowsActive | SplitVertical2WindowsActive); }
        }

        /// <summary>
        /// ICommand interface, not available from XAML.
        /// </summary>
        public ICommand ApplyCommand
        {
            get { return _ApplyCommand; }
        }

        /// <summary>
        /// ICommand execute.
        /// </summary>
        private void ApplyCommandExecute(object Parameter)
        {
            // Commits the open tool. It saves the crop aspect and lets the presenter apply
            // CurrentUserOperations[0], which reports whether anything changed. Then it resets the
            // tool flags and restores splits. Only a change is written back: geometry as one
            // combined effect, other RTFx operators as their own property, and enhance and lens
            // correction not at all.
            if (_ipm == null || _ipm.CurrentUserOperations.Count == 0)
            {
                return;
            }

            IImageOperator op = _ipm.CurrentUserOperations[0];

            bool bChanged = false;

            SaveLastImageCropAspect(_ipm.CurrentUserOperations[0]);
            _ipm.ApplyCurrentUserOperation(op, ref bChanged);

            // The flags are cleared even when nothing changed. Setting Enhancing or LensCorrection
            // from true to false calls CheckCloseCurrentUserOperations, which runs this method
            // again.
            Enhancing = false;
            LensCorrection = false;
            _StraightenCommand.State = false;
            _RedEyeCommand.State = false;
            _CropCommand.State = false;

            CurrentEffectItem = null;

            RestoreSplitModes();

            if (!bChanged)
            {
                return;
            }

            // The combined effect is rebuilt from every geometry operator in UserOperations, not
            // from op alone.
            if (op is IImageGeometryOperator)
            {
                GeometricProcessingHelper gHelper = new GeometricProcessingHelper(_ipm.UserOperations, _ipm.PnZ.OriginalContentSize, true);
                RTFxGeometricImageOperator geoOp = gHelper.GetCombinedGeoEffect();
                if (geoOp == null)
                {
                    return;
                }
                EffectCollectionHandler.SetEffectProperty(Source, geoOp.EffectProperty, EffectUsage.Corrections, SourceCategories.Video, _CommandSequence);
            }
            else if (op is RTFxImageOperator && !(op is ImageCorrection) && !(op is LensCorrection))
            {
                RTFxImageOperator rtfxOp = op as RTFxImageOperator;
                EffectCollectionHandler.SetEffectProperty(Source, rtfxOp.EffectProperty, EffectUsage.Corrections, SourceCategories.Video, _CommandSequence);
            }
        }

        /// <summary>
        /// ICommand interface, not available from XAML.
        /// </summary>
        public ICommand CancelCommand
        {
            get { return _CancelCommand; }
        }

        /// <summary>
        /// ICommand execute.
        /// </summary>
        private void CancelCommandExecute(object Parameter)
        {
            // Discards the open tool by removing CurrentUserOperations[0] without applying it, so
            // the document is left alone; the crop aspect is still saved. Unlike apply, this also
            // turns Adjustments off. Split modes are then restored.
            if (_ipm == null || _ipm.CurrentUserOperations.Count == 0)
            {
                return;
            }

            SaveLastImageCropAspect(_ipm.CurrentUserOperations[0]);
            _ipm.CurrentUserOperations.Remove(_ipm.CurrentUserOperations[0]);
            Enhancing = false;
            Adjustments = false;
            LensCorrection =false;
            _StraightenCommand.State = false;
            _RedEyeCommand.State = false;
            _CropCommand.State = false;

            CurrentEffectItem = null;

            RestoreSplitModes();
        }

        /// <summary>
        /// ICommand interface, not available from XAML.
        /// </summary>
        public ICommand ResetCommand
        {
            get { return _ResetCommand; }
        }

        /// <summary>
        /// ICommand execute - resets all.
        /// </summary>
        private void ResetCommandExecute(object Parameter)
        {
            // Resets only the open operator's own parameters; nothing reaches the document until
            // apply.
            if (_ipm == null || _ipm.CurrentUserOperations.Count == 0)
            {
                return;
            }

            _ipm.CurrentUserOperations[0].Reset();
        }

        /// <summary>
        /// ICommand interface, not available from XAML.
        /// </summary>
        public ICommand CropCommand
        {
            get { return _CropCommand; }
        }

        /// <summary>
        /// ICommand execute - toggle the crop tool.
        /// </summary>
        private void CropCommandExecute(object Parameter)
        {
            // A toggle. The State is read before CheckCloseCurrentUserOperations, because applying
            // the open tool sets _CropCommand.State false. If crop was off, a crop operator opens
            // at fit zoom and its parameters are exposed. If it was on, the apply has already
            // closed it and only splits are restored.
            if (_ipm == null)
            {
                return;
            }

            bool bCommandState = _CropCommand.State;

            CheckCloseCurrentUserOperations();
            
            if (!bCommandState)
            {
                _ipm.PnZ.ZoomMode = ZoomModes.Fit;

                SetCurrentUserOperations<ImageCrop>();

                CurrentEffectItem = (_ipm.CurrentUserOperations[0] as ImageCrop).Parameters;
            }
            else
            {
                RestoreSplitModes();
            }
        }

        /// <summary>
        /// ICommand interface, not available from XAML.
        /// </summary>
        public ICommand AdjustmentsCommand
        {
            get { return _AdjustmentsCommand; }
        }

        /// <summary>
        /// ICommand execute - toggle the Adjustments flag.
        /// </summary>
        private void AdjustmentsCommandExecute(object Parameter)
        {
            // Flips adjustments mode and the property overrides for the adjustments effect.
            // Turning it on saves the split modes and clears splits. Turning it off drops the
            // override selection and restores splits.
            Adjustments = !Adjustments;  //Note: sets command state also
            TogglePropertyOverrides(m_AdjustmentsID, SourceCategories.Video);
            // CanSplit depends on Adjustments, so it is re-announced.
            OnPropertyChanged("CanSplit");

            if (!Adjustments)
            {
                if (SelectedPropertyOverridesIdx >= 0)
                {
                    SelectedPropertyOverridesIdx = -1;
                }

                RestoreSplitModes();
            }
            else
            {
                SaveSplitModes();
                NoSplitCommandExecute(this);
            }
        }

        /// <summary>
        /// Persists the crop aspect so the next crop opened while not yet active starts with it.
        /// Other operators are ignored.
        /// </summary>
        private void SaveLastImageCropAspect(IImageOperator o)
        {
            if (o is ImageCrop)
            {
                ISettings reg = PublicInterface.Get<ISettings>();
                if (reg != null)
                {
                    reg.WriteSettingInt("MediaEditor", "LastUsedImageCropAspect", (o as ImageCrop).CropAspectEnum);
                }
            }
        }

        /// <summary>
        /// ICommand interface, not available from XAML.
        /// </summary>
        public ICommand EnhanceCommand
        {
            get { return _EnhanceCommand; }
        }

        /// <summary>
        /// ICommand execute - toggle the Enhance flag.
        /// </summary>
        public void EnhanceCommandExecute(object Parameter)
        {
            // RestoreSplitModes does nothing when no snapshot was taken.
            Enhancing = !Enhancing; //Note: sets command state also
            RestoreSplitModes();
        }

        /// <summary>
        /// Flag indicating Adjustments mode on.
        /// </summary>
        public bool Adjustments
        {
            get { return _adjustments; }
            set
            {
                // No change without a presenter or when the value is the same. Entering
                // adjustments applies any open tool, while leaving touches no operations. The
                // command State follows the flag.
                if (_ipm == null)
                {
                    return;
                }
                if (value == _adjustments)
                {
                    return;
                }

                if (_adjustments == false)
                {
                    // Adjustments is still false here, so CheckCloseCurrentUserOperations only
                    // applies and does not re-enter this setter.
                    CheckCloseCurrentUserOperations();
                    _adjustments = true;
                }
                else
                {
                    _adjustments = false;
                }

                OnPropertyChanged("Adjustments");
                _AdjustmentsCommand.State = _adjustments;
            }
        }

        /// <summary>
        /// Flag indicating Enhance mode on.
        /// </summary>
        public bool Enhancing
        {
            get { return _Enhancing; }
            set
            {
                if (_ipm == null)
                {
                    return;
                }
                if (value == _Enhancing)
                {
                    return;
                }

                // Turning on applies the open tool, then opens a clone of the latest
                // ImageCorrection, adding the correction to the document if absent, before setting
                // the flag. Turning off clears the flag first, so the apply that follows finds
                // Enhancing already false when it tries to reset it and does not recurse.
                if (_Enhancing == false)
                {
                    CheckCloseCurrentUserOperations();

                    SetCurrentUserOperations<ImageCorrection>();

                    _Enhancing = true;
                }
                else
                {
                    _Enhancing = false;

                    CheckCloseCurrentUserOperations();
                }

                OnPropertyChanged("Enhancing");
                _EnhanceCommand.State = _Enhancing;

                if ( _enhanceFXStackItem != null )
                {
                    _enhanceFXStackItem.IsEditingEffect = _Enhancing;
                }
            }
        }

        public override SourceCategories EffectCategories
        {
            // Limits this editor's effect handling to the Video category.
            get { return SourceCategories.Video; }    
        }

        /// <summary>
        /// ICommand interface, not available from XAML.
        /// </summary>
        public ICommand StraightenCommand
        {
            get { return _StraightenCommand; }
        }

        /// <summary>
        /// ICommand execute - toggle the straighten tool.
        /// </summary>
        private void StraightenCommandExecute(object Parameter)
        {
            // The same toggle pattern as crop: the State is read before the apply clears it, and
            // opening straighten forces fit zoom.
            if (_ipm == null)
            {
                return;
            }

            bool bCommandState = _StraightenCommand.State;
            CheckCloseCurrentUserOperations();
            
            if (!bCommandState)
            {
                _ipm.PnZ.ZoomMode = ZoomModes.Fit;

                SetCurrentUserOperations<ImageStraighten>();

                CurrentEffectItem = (_ipm.CurrentUserOperations[0] as ImageStraighten).Parameters;
            }
            else
            {
                RestoreSplitModes();
            }
        }

        /// <summary>
        /// ICommand interface, not available from XAML.
        /// </summary>
        public ICommand RedEyeCommand
        {
            get { return _RedEyeCommand; }
        }

        /// <summary>
        /// ICommand execute - toggle the red eye tool.
        /// </summary>
        private void RedEyeCommandExecute(object Parameter)
        {
            // The same toggle pattern as crop, but without a zoom change; red eye's parameters are
            // read through its RTFx base.
            if (_ipm == null)
            {
                return;
            }

            bool bCommandState = _RedEyeCommand.State;
            CheckCloseCurrentUserOperations();
            
            if (!bCommandState)
            {
                SetCurrentUserOperations<ImageRedEye>();

                CurrentEffectItem = ((_ipm.CurrentUserOperations[0] as ImageRedEye) as RTFxImageOperator).Parameters as object;
            }
            else
            {
                RestoreSplitModes();
            }
        }

        public ICommand LensCorrectionCommand
        {
            get { return _LensCorrectionCommand; }
        }


        /// <summary>
        /// ICommand execute - toggle the Lens Correction flag.
        /// </summary>
        private void LensCorrectionCommandExecute(object Parameter)
        {
            // The LensCorrection setter also sets the command State.
            LensCorrection = !LensCorrection; //Note: sets command state also
            RestoreSplitModes();
        }

        /// <summary>
        /// Flag indicating Lens Correction mode on.
        /// </summary>
        public bool LensCorrection
        {
            get { return _lensCorrection; }
            set
            {
                if (_ipm == null)
                {
                    return;
                }
                if (value == _lensCorrection)
                {
                    return;
                }

                // Mirrors Enhancing: turning on applies the open tool and opens a LensCorrection
                // clone before setting the flag. Turning off clears the flag before applying, so
                // the reset inside apply is a no-op.
                if (_lensCorrection == false)
                {
                    CheckCloseCurrentUserOperations();
                    SetCurrentUserOperations<LensCorrection>();
                    _lensCorrection = true;
                }
                else
                {
                    _lensCorrection = false;

                    CheckCloseCurrentUserOperations();
                }

                OnPropertyChanged("LensCorrection");
                _LensCorrectionCommand.State = _lensCorrection;

                if ( _lensFXStackItem != null )
                {
                    _lensFXStackItem.IsEditingEffect = _lensCorrection;
                }
            }
        }

        /// <summary>
        /// Backed by FullscreenCommand.State and notifies only on a change.
        /// </summary>
        public bool FullScreen
        {
            get { return FullscreenCommand.State; }
            set
            {
                if (FullscreenCommand.State != value)
                {
                    FullscreenCommand.State = value;
                    OnPropertyChanged("FullScreen");
                }
            }
        }

        /// <summary>
        /// The full-screen command only turns full screen on; turning it off goes through the
        /// property.
        /// </summary>
        protected override void FullScreenCommandExecute(object Parameter)
        {
            FullScreen = true;
        }

        /// <summary>
        /// Both rotate commands come from the presenter and are null if its commands are not
        /// StateModelCommand.
        /// </summary>
        public override StateModelCommand RotateLeftCommand
        {
            get {return _ipm.RotateLeftCommand as StateModelCommand;}
        }

        public override StateModelCommand RotateRightCommand
        {
            get{return _ipm.RotateRightCommand as StateModelCommand;}
        }

        /// <summary>
        /// Finds the document index for a new correction by counting how many operators earlier in
        /// the presenter's ProcessingOrder already have a correction. For example, with order [A,
        /// B, C], corrections for A and C, and id = C: A counts, B does not, so C goes at index 1.
        /// An ID missing from the order gets the count of all present ones.
        /// </summary>
        private int GetEffectInsertPos(OperatorId id)
        {
            if ( _ipm == null || _ipm.ProcessingOrder == null )
            {
                return 0;
            }
            int iRet = 0;

            for ( int i = 0; i < _ipm.ProcessingOrder.Count; i ++)
            {
                if ( id == _ipm.ProcessingOrder[i] )
                {
                    return iRet;
                }

                if ( EffectCollectionHandler.FindCorrectionPos(
                        Source, _ipm.ProcessingOrder[i], SourceCategories.Video) != -1 )
                {
                    iRet++;
                }
            }

            return iRet;
        }

        /// <summary>
        /// Closes current user operations if left open.
        /// </summary>
        private void CheckCloseCurrentUserOperations()
        {
            // Leaves adjustments mode first, which restores splits, and then applies the open
            // tool. Tool openers, clip loads, saves and shutdown call this before changing the
            // open operation.
            if (Adjustments)
            {
                AdjustmentsCommandExecute(null);
            }

            ApplyCommandExecute(this);
        }

        /// <summary>
        /// Method for setting new ImageOperators into the Current User
        /// Operations Collection
        /// </summary>
        /// <typeparam name="T">IImageOperator subclass to insert</typeparam>
        private void SetCurrentUserOperations<T>() where T : IImageOperator, new()
        {
            // Opens a tool by cloning the latest T from UserOperations into the open list, enabled
            // even if the committed one was disabled. Geometry and overlay tools save and clear
            // the splits first. A crop that is not yet active takes the last used aspect, and each
            // tool sets its command State. The document also gets the correction it needs if
            // absent.
            IImageOperator newOp = null;
            newOp = _ipm.UserOperations.CloneLatestInstance<T>() as IImageOperator;
            newOp.IsUserDisabled = false;
            if (newOp is IImageGeometryOperator || newOp is IImageOperatorOverlay)
            {
                // Crop, Rotate, Straighten get turned off on Split
                SaveSplitModes();
                NoSplitCommandExecute(this);
            }
            _ipm.CurrentUserOperations.Add(newOp);

            if (newOp is ImageCrop)
            {
                ISettings reg = PublicInterface.Get<ISettings>();
                if (reg != null )
                {
                    if ( (newOp as ImageCrop).IsActive == false)
                    {
                        (newOp as ImageCrop).CropAspectEnum = 
                            reg.ReadSettingInt("MediaEditor", "LastUsedImageCropAspect", 0);
                    }
                }
                _CropCommand.State = true;
            }

            if (newOp is ImageStraighten)
            {
                _StraightenCommand.State = true;
            }

            if (newOp is ImageRedEye)
            {
                _RedEyeCommand.State = true;
            }

            if (newOp is IImageGeometryOperator)
            {
                // Always have to have a main geo op
                if (EffectCollectionHandler.FindCorrectionPos(Source, ImageOperator.Image2dID, SourceCategories.Video) == -1)
                {
                    // Add the real geo operator if it doesn't exist
                    EffectCollectionHandler.AddEffect(
                        Source, ImageOperator.Image2dID, 0, 0,
                        EffectUsage.Corrections, _CommandSequence, false, null);
                }
            }

            if (newOp is RTFxImageOperator)
            {
                //Validate order has to have the right op inserted
                //but should be otherwise invisible to user
                OperatorId opId = (newOp as RTFxImageOperator).RTFxID;
                if (EffectCollectionHandler.FindCorrectionPos(Source, opId, SourceCategories.Video) == -1)
                {
                    // Add the real effect if it doesn't exist
                    EffectCollectionHandler.AddEffect(
                         Source, opId, 0, GetEffectInsertPos(newOp.ID),
                         EffectUsage.Corrections, _CommandSequence, false, null);
                }
            }
        }

        /// <summary>
        /// Applies any open tool first. Operators with parameters are then opened for editing,
        /// while others go straight into UserOperations.
        /// </summary>
        public void AddUserOperations(IImageOperator o)
        {
            CheckCloseCurrentUserOperations();

            if (o is IImageOperatorParameters)
            {
                _ipm.CurrentUserOperations.Add(o);
            }
            else
            {
                _ipm.AddOperatorToUserOperations(o);
            }
        }

        /// <summary>
        /// Builds the operator by ID with the manager created in the constructor; a missing manager
        /// or an unknown ID does nothing.
        /// </summary>
        public void AddUserOperations(OperatorId id)
        {
            if (_iom == null)
            {
                return;
            }
            IImageOperator op = _iom.GetImageOperator(id);
            if (op != null)
            {
                AddUserOperations(op);
            }
        }

        /// <summary>
        /// Zoom is off while crop or straighten is open; both force fit zoom when they open. With
        /// no presenter only the base rule applies.
        /// </summary>
        public override bool AllowZooming
        {
            get
            {
                if (!base.AllowZooming)
                {
                    return false;
                }

                if (_ipm == null)
                {
                    return true;
                }

                return (_ipm.CurrentUserOperations.GetLatestInstanceIndex<ImageCrop>()   == -1
                    &&  _ipm.CurrentUserOperations.GetLatestInstanceIndex<ImageStraighten>() == -1);
            }
        }

        private void OnEffectEditorDefaultPropCreated(object sender, PropertyCreatedArgs e)
        {
            // Replaces the default editor control for the two white balance control types with
            // custom value properties seeded from the operator's numeric parameters.
            // WhiteBalanceControl needs exactly three parameter IDs (cb, cr, angle) and
            // WhiteBalanceSelectorControl exactly two (cb, cr). Any other case leaves Handled
            // false, so the default control is kept.
            string controlType = e.ControlDescription.GetAttribute(OperatorXMLTags.UIDesc_Editor_Control_Type);
            string controlDescr = e.ControlDescription.GetAttribute(OperatorXMLTags.UIDesc_Editor_Control_Description);

            // white balance only for now
            if (controlType == "WhiteBalanceControl"
                && e.ControlDescription.ParameterIDs.Count == 3)
            {
                double cb;
                double cr;
                double angle;

                double dmin;
                double dmax;
                double interp;

                // Only the fourth out value of each call is kept; the min, max and interpolation
                // outputs are overwritten and discarded.
                e.OperatorProperties.GetNumericParameterInfo(e.ControlDescription.ParameterIDs[0], out dmin, out dmax,
                    out cb, out interp);
                e.OperatorProperties.GetNumericParameterInfo(e.ControlDescription.ParameterIDs[1], out dmin, out dmax,
                    out cr, out interp);
                e.OperatorProperties.GetNumericParameterInfo(e.ControlDescription.ParameterIDs[2], out dmin, out dmax,
                    out angle, out interp);

                WhiteBalanceValue wbv = new WhiteBalanceValue(cb, cr, angle);

                WhiteBalanceValueProperty prop = new WhiteBalanceValueProperty(
                    e.ControlID,
                    e.ControlDescription.name,
                    controlDescr,
                    wbv);

                prop.NameVisible = false;

                e.ValueProperty = prop;

                e.Handled = true;
            }
            else if (controlType == "WhiteBalanceSelectorControl"
                && e.ControlDescription.ParameterIDs.Count == 2)
            {
                double cb;
                double cr;

                double dmin;
                double dmax;
                double interp;

                e.OperatorProperties.GetNumericParameterInfo(e.ControlDescription.ParameterIDs[0], out dmin, out dmax,
                    out cb, out interp);
                e.OperatorProperties.GetNumericParameterInfo(e.ControlDescription.ParameterIDs[1], out dmin, out dmax,
                    out cr, out interp);

                // The casts truncate toward zero, so 12.9 becomes 12.
                WhiteBalanceSelectorValue wbsv = new WhiteBalanceSelectorValue((int)cb, (int)cr);

                WhiteBalanceSelectorValueProperty prop = new WhiteBalanceSelectorValueProperty(
                    e.ControlID,
                    e.ControlDescription.name,
                    controlDescr,
                    wbsv);

                prop.NameVisible = false;

                e.ValueProperty = prop;

                e.Handled = true;
            }
        }

        private void OnEffectEditorPropertyQueried(object sender, PropertyQueriedArgs e)
        {
            // Turns a white balance property back into parameter values in the order of the
            // control's parameter IDs. The three-value control gives CB, CR and rotation as
            // doubles, and the selector gives CB and CR as Int32.
            if (e.ValueProperty is WhiteBalanceValueProperty)
            {
                WhiteBalanceValueProperty wbProp = e.ValueProperty as WhiteBalanceValueProperty;
                e.ValuesList = new List<ParameterValue>();

                e.ValuesList.Add(new TypedParameterValue<double>(
                    ParameterType.Double, wbProp.Value.CB));

                e.ValuesList.Add(new TypedParameterValue<double>(
                    ParameterType.Double, wbProp.Value.CR));

                e.ValuesList.Add(new TypedParameterValue<double>(
                    ParameterType.Double, wbProp.Value.Rotation));

                e.Handled = true;
            }
            else if (e.ValueProperty is WhiteBalanceSelectorValueProperty)
            {
                WhiteBalanceSelectorValueProperty wbProp = e.ValueProperty as WhiteBalanceSelectorValueProperty;
                e.ValuesList = new List<ParameterValue>();

                e.ValuesList.Add(new TypedParameterValue<int>(
                    ParameterType.Int32, wbProp.Value.CB));

                e.ValuesList.Add(new TypedParameterValue<int>(
                    ParameterType.Int32, wbProp.Value.CR));

                e.Handled = true;
            }
        }

        private void OnEffectEditorPropertySetted(object sender, PropertySettedArgs e)
        {
            // Refreshes a white balance property from the operator's parameters interpolated at
            // the event position. The three-value control expects TypedParameterValue<double> for
            // each parameter, and the selector expects TypedParameterValue<int>.
            if (e.ValueProperty is WhiteBalanceValueProperty)
            {
                WhiteBalanceValueProperty wbProp = e.ValueProperty as WhiteBalanceValueProperty;

                double cb = ((e.OperatorProperties.GetParameter(e.ControlDescription.ParameterIDs[0])
                    .InterpolatedValue(e.Position)) as TypedParameterValue<double>).Value;
                double cr = ((e.OperatorProperties.GetParameter(e.ControlDescription.ParameterIDs[1])
                    .InterpolatedValue(e.Position)) as TypedParameterValue<double>).Value;

                wbProp.Value.CBCR = new WhiteBalanceValue_CBCR(cb, cr);
                wbProp.Value.Rotation = ((e.OperatorProperties.GetParameter(e.ControlDescription.ParameterIDs[2])
                    .InterpolatedValue(e.Position)) as TypedParameterValue<double>).Value;

                e.Handled = true;

            }
            else if (e.ValueProperty is WhiteBalanceSelectorValueProperty)
            {
                WhiteBalanceSelectorValueProperty wbProp = e.ValueProperty as WhiteBalanceSelectorValueProperty;

                int cb = ((e.OperatorProperties.GetParameter(e.ControlDescription.ParameterIDs[0])
                    .InterpolatedValue(e.Position)) as TypedParameterValue<int>).Value;
                int cr = ((e.OperatorProperties.GetParameter(e.ControlDescription.ParameterIDs[1])
                    .InterpolatedValue(e.Position)) as TypedParameterValue<int>).Value;

                wbProp.Value.CBCR = new WhiteBalanceSelectorValue_CBCR(cb, cr);

                e.Handled = true;
            }
        }


        /// <summary>
        /// The property defines the binding for the Before/After check box and the sub-menu items
        /// Returns the current state of the split icons
        /// </summary>
        public bool IsCheckedState
        {
            // Reports the State of whichever split command the before/after selection points at;
            // false when none is set.
            get
            {
                return _beforeAfterActiveCommand != null && _beforeAfterActiveCommand.State;
            }
            set
            {
                // The given value is ignored: the tracked command is executed, so every set acts
                // as a toggle.
                if (_beforeAfterActiveCommand != null)
                {
                    _beforeAfterActiveCommand.Execute(null);
                    OnPropertyChanged("IsCheckedState");
                }
            }
        }

        public int BeforeAfterSelectedIndex
        {
            get { return _selectedIndex; }
            // Moves the before/after checkbox to another split mode. The old command's State is
            // cleared, the chosen split runs if it can execute, and the chosen command becomes the
            // tracked one with State forced true even if it could not run. Out-of-range indexes,
            // negative ones included, keep the old command and set it back to true.
            set
            {  
                // Set the selected index
               _selectedIndex = value;

               if (_beforeAfterActiveCommand != null)
               {
                   _beforeAfterActiveCommand.State = false;
               }

               if (_selectedIndex >= 0)
               {
                      switch (_selectedIndex)
                      {
                          case 2:
                              if (SplitVertical2WindowsCommand != null &&
                                  SplitVertical2WindowsCommand.CanExecute(null))
                              {
                                  SplitVertical2WindowsCommand.Execute(null);
                              }
                              _beforeAfterActiveCommand = _SplitVertical2WindowsCommand;
                              break;

                          case 1:
                              if (SplitHorizontal2WindowsCommand != null &&
                                  SplitHorizontal2WindowsCommand.CanExecute(null))
                              {
                                  SplitHorizontal2WindowsCommand.Execute(null);
                              }
                              _beforeAfterActiveCommand = _SplitHorizontal2WindowsCommand;
                              break;

                          case 0:  // Split Before/After
                              if (ImageModel.SplitCommand != null &&
                                  ImageModel.SplitCommand.CanExecute(null))
                              {
                                  ImageModel.SplitCommand.Execute(null);
                              }
                              _beforeAfterActiveCommand = ImageModel.SplitCommand as StateModelCommand;
                              break;

                          default:
                              break;
                       }
                    }

                    if (_beforeAfterActiveCommand != null)
                    {
                        _beforeAfterActiveCommand.State = true;
                    }

                    OnPropertyChanged("IsCheckedState");
                }
        }
            
        #region IPlaybackSwitcherModel

        /// <summary>
        /// Returns this model itself for bindings through the playback switcher interface.
        /// </summary>
        public ClipEditorImgModel ImgModel
        {
            get { return this; }
        }

        public IBasePlayerModel BaseCEModel
        {
            get
            {
                return _baseCEModel;
            }
            // A new player model also changes Player, which is read through it, so both are
            // notified.
            set
            {
                if (_baseCEModel == value)
                    return;

                _baseCEModel = value;

                OnPropertyChanged(BaseCeModelPropName);
                OnPropertyChanged(PlayerPropName);
            }
        }

        public IPlayer Player
        {
            get
            {
                if (_baseCEModel != null) 
                    return _baseCEModel.Player;

                return null;
            }
            // Ignored without a player model or when the player is unchanged. The display mode is
            // notified as well, since it is read from the player.
            set
            {
                if (_baseCEModel == null || _baseCEModel.Player == value)
                    return;

                _baseCEModel.Player = value;

                OnPropertyChanged(BaseCeModelPropName);
                OnPropertyChanged(PlayerPropName);
                OnPropertyChanged(PlaybackDisplayModePropertyName);
            }

        }

        public PlaybackDisplayMode PlaybackDisplayMode
        {
            // Falls back to PS_Default without a player, and a set without a player is dropped
            // without notification.
            get
            {
                if (null != Player)
                    return Player.Playback_DisplayMode;
                else
                    return PlaybackDisplayMode.PS_Default;
            }
            set
            {
                if (null != Player)
                {
                    Player.Playback_DisplayMode = value;
                    OnPropertyChanged(PlaybackDisplayModePropertyName);
                }
            }
        }

        public PlaybackDisplayMode DefaultPlaybackMode
        {
            get
            {
                return _defaultPlaybackMode;
            }
        }

        public virtual ICommand SetPlaybackDisplayModeCommand
        {
            get { return _setPlaybackDisplayModeCommand; }
        }

        public IEnumerable<PlaybackDisplayMode> AllowedDisplayModes
        {
            get;
            set;
        }
	
        private void ExecuteSetPlaybackModeCommand(object param)
        {
            // The parameter must be a boxed PlaybackDisplayMode; unboxing any other type throws
            // InvalidCastException.
            if (param != null)
                this.PlaybackDisplayMode = (PlaybackDisplayMode) param;
        }

        public bool Is3DVisionHardwarePresent
        {
            get
            {
                // Asks the runtime on every read; false when no runtime is registered.
                IRuntime runtime = PublicInterface.Get<IRuntime>();
                if (runtime!=null)
                    return runtime.StereoHardware == RTStereoHardware.StereoAvailable;

                return false;
            }
        }

        /// <summary>
        /// Property names shared by the setters and SetClip, so every notification for these
        /// members uses the same strings.
        /// </summary>
        private const string BaseCeModelPropName = "BaseCEModel";
        private const string PlayerPropName = "Player";
        private const string PlaybackDisplayModePropertyName = "PlaybackDisplayMode";

        private IBasePlayerModel _baseCEModel;
        private PlaybackDisplayMode _defaultPlaybackMode;
        private ModelCommand _setPlaybackDisplayModeCommand;

        #endregion
    }
}
