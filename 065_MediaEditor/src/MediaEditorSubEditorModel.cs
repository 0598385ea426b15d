/*
 * Holds the shared model behind a clip sub-editor. It opens an asset document, or takes a document
 * directly, and finds the clip inside it. It mirrors that clip's corrections, property overrides,
 * source effects, effects and transitions into observable Fx stacks, and edits go through
 * m_effects and a command sequence. Both m_effects and the command sequence see the same source,
 * track, sequence and command sequence, so these must be set before stacks are rebuilt. Selection
 * indices feed RebuildEffectEditor, which loads the chosen effect into the nested editors. The
 * library hover previews an effect, a tap commits it, and panorama control input becomes
 * keyframes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents.EnhanceEffects;
using Braveren.RenroTia.EditorComponents.MediaBrowser;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.Api;
using ICommand = System.Windows.Input.ICommand;

namespace MediaEditor
{
    /// <summary>
    /// Subclasses supply the clip binding (SetClip), the preview frame, the source category that
    /// filters every effect lookup (EffectCategories), the UI-thread reaction to document changes
    /// and the actual add-effect command. The base keeps document lifetime, undo-on-exit, selection
    /// state, library filtering and the panorama control.
    /// </summary>
    public abstract class MediaEditorSubEditorModel : Model, IMediaEditorSubEditorModel
    {
        /// <summary>
        /// Used both as the step for the zoom commands and as the snap radius around 1.0 in
        /// SetZoomFactor.
        /// </summary>
        private readonly double ZoomClickIncrement = 0.25;

        public abstract event Action<object> ViewModeChanged;

        public abstract void SetClip(IBaseClip clip);

        public abstract BitmapSource PreviewFrame
        {
            get;
        }

        /// <summary>
        /// Wires the stacks' EditEffect events to the selection setters and creates the nested
        /// models through ClassTypeImplementingInterface, registering each with AddNestedModel. The
        /// effect, property and transition editors all share one preset handler, so each can have
        /// its preset redirected while a property override is selected. The three editors are used
        /// here without null checks, so the factory has to return EffectModel and TransitionModel
        /// instances for them.
        /// </summary>
        public MediaEditorSubEditorModel()
        {
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "MediaEditorSubEditorModel()"))
            {
                // Captures the dispatcher of the constructing thread. OnDocumentChanged posts to
                // it, so document callbacks reach the UI thread only if the model is built there.
                UiDispatcher = Dispatcher.CurrentDispatcher;
                FxCorrections.EditEffect += FxCorrections_EditEffect;
                FxSourceEffects.EditEffect += FxSourceEffects_EditEffect;
                FxEffects.EditEffect += FxEffects_EditEffect;
                FxProperty.EditEffect += FxProperty_EditEffect;
                _SelectCategoryCommand = new StateModelCommand(SelectCategoryCommandExecute, null, false);
                _FullscreenCommand = new StateModelCommand(FullScreenCommandExecute, null, false);

                // The effects library is optional. When the factory yields null, its setup and
                // handler wiring are skipped.
                M_EffectLib = ClassTypeImplementingInterface.CreateInstance<IMediaLibraryModel>();
                if (M_EffectLib != null)
                {
                    M_EffectLib.UseStoredSettings = false;
                    M_EffectLib.GroupKey = BrowserSortKey.None;
                    M_EffectLib.ItemDisplay = ItemDisplayStyle.Thumbnail;
                    M_EffectLib.ItemDisplaySize = 64.0;
                    M_EffectLib.IsItemPlayEnabled = false;
                    // Starts the library on transition and filter assets carrying the KnownFxType
                    // status flag. SetFXLibraryFilter later narrows the type mask per mode.
                    M_EffectLib.CurrentViewFilter.MediaTypeMask = new AssetTypeSet(new uint[] { AssetDbHelper.GetTypeId("Transition"), AssetDbHelper.GetTypeId("Filter") });
                    M_EffectLib.CurrentViewFilter.RequiredStatusFlags = DbRecordStatusFlags.KnownFxType;
                    AddNestedModel((IModel)M_EffectLib);
                    M_EffectLib.BrowserItemTapped += EffectsLibrary_BrowserItemTapped;
                    M_EffectLib.PropertyChanged += EffectsLibrary_PropertyChanged;
                    M_EffectLib.BrowserItemExecute += EffectsLibrary_BrowserItemExecute;
                    // The selection model is cached so Shutdown can detach its handler from this
                    // same instance and then drop the reference.
                    M_EffectLib_SelectionModel = M_EffectLib.SelectionModel;
                    if (M_EffectLib_SelectionModel != null)
                    {
                        M_EffectLib_SelectionModel.PropertyChanged += EffectLibrary_SelectionModel_PropertyChanged;
                    }
                }

                _panZoomModel = ClassTypeImplementingInterface.CreateInstance<IPanZoomModel>();
                AddNestedModel((IModel)_panZoomModel);

                _QuickEffectsCommand = new StateModelCommand(QuickEffectsCommandExecute, null, false);
                _ShowCompactLibraryCommand = new StateModelCommand(ShowCompactLibraryCommandExecute, null, false);
                _ZoomIncreaseCommand = new ModelCommand(ZoomIncreaseCommandExecute, null);
                _ZoomDecreaseCommand = new ModelCommand(ZoomDecreaseCommandExecute, null);

                M_EffectEditor = ClassTypeImplementingInterface.CreateInstance<IEffectModel>() as EffectModel;
                AddNestedModel((IModel)M_EffectEditor);
                M_EffectEditor.ChangingProperties += M_EffectEditor_ChangingProperties;
                M_EffectEditor.EffectPresetApplying += M_EffectEditor_EffectPresetApplying;

                M_PropertyEditor = ClassTypeImplementingInterface.CreateInstance<IEffectModel>() as EffectModel;
                AddNestedModel((IModel)M_PropertyEditor);
                M_PropertyEditor.ChangingProperties += M_PropertyEditor_ChangingProperties;
                M_PropertyEditor.EffectPresetApplying += M_EffectEditor_EffectPresetApplying;

                M_TransitionEditor = ClassTypeImplementingInterface.CreateInstance<ITransitionModel>() as TransitionModel;
                AddNestedModel((IModel)M_TransitionEditor);
                M_TransitionEditor.ChangingProperties += M_EffectEditor_ChangingProperties;
                M_TransitionEditor.EffectPresetApplying += M_EffectEditor_EffectPresetApplying;

                // ContentControlModel comes from a field initializer, which runs before this
                // constructor body, so this branch runs and the panorama control starts disabled.
                // CheckEffectEditorMode enables it once a panorama effect is found in effect mode.
                if (ContentControlModel != null)
                {
                    ContentControlModel.IsEnable = false;
                    ContentControlModel.PropertyChanged += OnContentControlModelPropertyChanged;
                }
                // Mode changes reported by the property stack are echoed through CurPipEditMode,
                // which pushes them back down to the first property row.
                FxProperty.PipEditModeChanged += PipEditModeChanged;
            }
        }

        private void PipEditModeChanged(PipEditMode mode)
        {
            CurPipEditMode = mode;
        }

        /// <summary>
        /// Redirects preset application only while a property override row is selected, that is,
        /// while its index is not -1. The event's command is then replaced by an adjustments preset
        /// command bound to the current source's object id. Without a command registry the event is
        /// left untouched and the editor keeps its own command.
        /// </summary>
        private void M_EffectEditor_EffectPresetApplying(object sender, EffectPresetApplyingEventArgs e)
        {
            if (SelectedPropertyOverridesIdx != -1)
            {
                ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
                if (registry == null)
                    return;
                IAdjustmentsEffectPropertyPresetCommand cmd =
                    registry.CreateCommand<IAdjustmentsEffectPropertyPresetCommand>();
                if (Source != null)
                {
                    cmd.SourceId = Source.ObjectId;
                }
                e.Command = cmd;
            }
        }

        #region 新增加属性
        /// <summary>
        /// 原始PIP参数
        /// </summary>
        private PipEditMode _curPipEditMode;
        /// <summary>
        /// Change-guarded. A new mode is pushed to the first row of the property stack, which
        /// RebuildFxStack fills from property-type effects, and only then is the change raised.
        /// </summary>
        public PipEditMode CurPipEditMode
        {
            get
            {
                return _curPipEditMode;
            }
            set
            {
                if (_curPipEditMode != value)
                {
                    _curPipEditMode = value;
                    if (FxProperty.Count > 0)
                    {
                        (FxProperty[0] as FxStackEffectItem).CurPipEditMode = value;
                    }
                    OnPropertyChanged("CurPipEditMode");
                }
            }
        }

        /// <summary>
        /// 启动类型
        /// </summary>
        private StartTypeEnum _startType = StartTypeEnum.none;
        private StartParamBase _startParam;
        /// <summary>
        /// Carries the arguments for StartType. Only a StartParam_EffectIndex is read here, by
        /// SetDocument.
        /// </summary>
        public StartParamBase StartParam
        {
            get
            {
                return _startParam;
            }
            set
            {
                _startParam = value;
            }
        }
        /// <summary>
        /// Read once by SetDocument. A value of effectIndex positions the effect panel on a given
        /// clip effect, and SetDocument then resets the type to none so the request applies to a
        /// single document.
        /// </summary>
        public StartTypeEnum StartType
        {
            get
            {
                return _startType;
            }
            set
            {
                _startType = value;
            }
        }
        #endregion
        //===================================================================
        bool _UndoChangesOnExit;
        /// <summary>
        /// The document counts as dirty when its version differs from the one recorded at the end
        /// of SetDocument. Default corrections are applied before that version is recorded, so they
        /// do not make a freshly opened clip dirty.
        /// </summary>
        public virtual bool IsDirty
        {
            get
            {
                return _document != null && _document.IsChangedFromVersion(_initialDocumentVersion);
            }
        }

        /// <summary>
        /// uint.MaxValue marks that no baseline version has been recorded. SetDocument and
        /// CloseDocument both reset it.
        /// </summary>
        protected uint _initialDocumentVersion = uint.MaxValue;
        /// <summary>
        /// Saves over the current asset's variation only when the document is dirty, a main asset
        /// id was supplied through SetAssetID, and both a document manager and CurrentAsset exist;
        /// that path returns the manager's result directly. Every other path clears the
        /// undo-on-exit flag, so CloseDocument will not roll the edits back, and reports success.
        /// </summary>
        public virtual bool SaveDocument()
        {
            if (IsDirty && _DBMainGuid != System.Guid.Empty)
            {
                System.Guid newItem = System.Guid.Empty;
                IDocumentManager docMgr = PublicInterface.Get<IDocumentManager>();;
                if (docMgr != null && CurrentAsset != null)
                    return docMgr.SaveVariation(_document.DocumentId, CurrentAsset.Record.Guid, out newItem);
            }
            _UndoChangesOnExit = false;
            // if AssetDB it should not be dirty anyway...
            return true;
        }

        /// <summary>
        /// Stores the edits as a new variation. The asset's record guid is used when an asset is
        /// open; otherwise the current source is saved as an embedded object of the document.
        /// Returns false without a document manager or when neither an asset nor a source is set.
        /// The new item's guid is discarded.
        /// </summary>
        public virtual bool SaveDocumentVariation()
        {
           IDocumentManager docMgr = PublicInterface.Get<IDocumentManager>();
           if (docMgr == null)
                return false;
            System.Guid newItem = System.Guid.Empty;
            if (CurrentAsset != null)
            {
                return docMgr.SaveNewVariation(
                    _document.DocumentId, CurrentAsset.Record.Guid, out newItem, null, false);
            }
            else if (Source != null)
            {
                return docMgr.SaveNewVariationOfEmbeddedObject(
                    _document.DocumentId, Source.ObjectId, out newItem);
            }
            return false;
        }

        /// <summary>
        /// Subscribes to asset database changes so the caption can follow renames of the open
        /// record. Shutdown removes this subscription.
        /// </summary>
        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
            _assetDbQuery = PublicInterface.Get<IAssetDbQuery>();;
            if (_assetDbQuery != null)
                _assetDbQuery.AssetDbChanged += OnAssetDbChanged;
        }

        /// <summary>
        /// Detaches from every event source wired in the constructor and in Initialize, then closes
        /// the document. Depending on how the document was bound, closing either closes it in the
        /// document manager or undoes all edits recorded since the last save. Returns true on every
        /// path.
        /// </summary>
        public override bool Shutdown()
        {
            base.Shutdown();
            if (_assetDbQuery != null)
                _assetDbQuery.AssetDbChanged -= OnAssetDbChanged;
            _assetDbQuery = null;
            if (M_EffectLib_SelectionModel != null)
            {
                M_EffectLib_SelectionModel.PropertyChanged -= EffectLibrary_SelectionModel_PropertyChanged;
                M_EffectLib_SelectionModel = null;
            }
            M_EffectLib.BrowserItemTapped -= EffectsLibrary_BrowserItemTapped;
            M_EffectLib.PropertyChanged -= EffectsLibrary_PropertyChanged;
            M_EffectLib.BrowserItemExecute -= EffectsLibrary_BrowserItemExecute;
            if (M_CompactLibrary_SelectionModel != null)
            {
                M_CompactLibrary_SelectionModel.PropertyChanged -= EffectLibrary_SelectionModel_PropertyChanged;
                M_CompactLibrary_SelectionModel = null;
            }
            if (M_CompactLibrary != null)
            {
                M_CompactLibrary.LibraryModel.BrowserItemTapped -= EffectsLibrary_BrowserItemTapped;
                M_CompactLibrary.LibraryModel.PropertyChanged -= EffectsLibrary_PropertyChanged;
                M_CompactLibrary.LibraryModel.BrowserItemExecute -= EffectsLibrary_BrowserItemExecute;
            }
            if (ContentControlModel != null)
                ContentControlModel.PropertyChanged -= OnContentControlModelPropertyChanged;

            // Closing comes last, after all handlers are detached, so nothing here reacts to the
            // undo or close it can trigger.
            CloseDocument();
            return true;
        }

        #region IMediaEditorSubEditorModel Members

        /// <summary>
        /// Owns the effect collections and the add, move, activate and remove operations. The
        /// setters for source, track, sequence and command sequence copy their values into it so
        /// both sides work on the same clip.
        /// </summary>
        protected EffectsOperationsHandler m_effects = new EffectsOperationsHandler();

        public virtual IEffectCollection Corrections
        {
            get { return m_effects.Corrections; }
        }

        public virtual IEffectCollection PropertyOverrides
        {
            get { return m_effects.PropertyOverrides; }
        }

        public IEffectCollection SourceEffects
        {
            get { return m_effects.SourceEffects; }
        }

        public IEffectCollection Effects
        {
            get { return m_effects.Effects; }
        }

        public virtual bool EnablePanZoom
        {
            get
            {
                return true;
            }
        }

        StateModelCommand _FullscreenCommand;
        public StateModelCommand FullscreenCommand
        {
            get { return _FullscreenCommand; }
        }
        /// <summary>
        /// Only the command's state flips; anything bound to State reacts to the change.
        /// </summary>
        protected virtual void FullScreenCommandExecute(object Parameter)
        {
            FullscreenCommand.State = !FullscreenCommand.State;
        }

        private ModelCommand _ZoomIncreaseCommand;
        public ICommand ZoomIncreaseCommand
        {
            get
            {             
                return _ZoomIncreaseCommand;
            }
        }
        /// <summary>
        /// Adds one step to the current zoom factor and routes the result through SetZoomFactor for
        /// snapping. Nothing happens when there is no pan-zoom model or it has no PnZCal.
        /// </summary>
        private void ZoomIncreaseCommandExecute(object Parameter)
        {
            if (M_PanZoomModel != null && M_PanZoomModel.PnZCal != null)
            {
                double newzoom = M_PanZoomModel.PnZCal.ZoomFactor + ZoomClickIncrement;
                SetZoomFactor(newzoom);
            }
        }

        private ModelCommand _ZoomDecreaseCommand;
        public ICommand ZoomDecreaseCommand
        {
            get
            {
                return _ZoomDecreaseCommand;
            }
        }
        /// <summary>
        /// Subtracts one step and snaps the result the same way as the increase command.
        /// </summary>
        private void ZoomDecreaseCommandExecute(object Parameter)
        {
            if (M_PanZoomModel != null && M_PanZoomModel.PnZCal != null)
            {
                double newzoom = M_PanZoomModel.PnZCal.ZoomFactor - ZoomClickIncrement;
                SetZoomFactor(newzoom);
            }
        }
        /// <summary>
        /// Any zoom within one step of 1.0 is snapped to exactly 1.0 before it is applied. For
        /// example, 0.8 + 0.25 = 1.05 is 0.05 away and becomes 1.0, while 1.2 + 0.25 = 1.45 is 0.45
        /// away and is kept. No lower or upper bound is applied here.
        /// </summary>
        private void SetZoomFactor(double newzoom)
        {
            if (M_PanZoomModel != null && M_PanZoomModel.PnZCal != null)
            {
                if (Math.Abs(newzoom - 1.0) < ZoomClickIncrement) // snap to 1
                    newzoom = 1.0;
                M_PanZoomModel.PnZCal.ZoomFactor = newzoom;
            }
        }

        /// <summary>
        /// Null in the base; a subclass that supports rotation returns a real command.
        /// </summary>
        public virtual StateModelCommand RotateLeftCommand
        {
            get
            {
                return null;
            }
        }

        public virtual StateModelCommand RotateRightCommand
        {
            get
            {
                return null;
            }
        }
        protected ICommandSequence _CommandSequence;
        /// <summary>
        /// Moves the CommandExecuted subscription from the old sequence to the new one and shares
        /// the sequence with m_effects. It also raises IsDirty so bindings re-read it. Assigning
        /// null only detaches.
        /// </summary>
        public ICommandSequence CommandSequence
        {
            get
            {
                return _CommandSequence;
            }
            set
            {
                if (_CommandSequence != null)
                    _CommandSequence.CommandExecuted -= OnCommandExecuted;
                _CommandSequence = value;
                if (CommandSequence != null)
                    CommandSequence.CommandExecuted += OnCommandExecuted;
                m_effects._CommandSequence = value;
                OnPropertyChanged("IsDirty");
            }
        }

        private IAssetDbQuery _assetDbQuery;
        /// <summary>
        /// Re-raises Caption only for a Changed action whose id list contains the open asset's
        /// record id. New and Deleted actions, empty id lists and the no-asset state are ignored.
        /// For example, a rename of the open record made elsewhere in the database refreshes the
        /// caption shown here.
        /// </summary>
        private void OnAssetDbChanged(object sender, Braveren.TaltaNia.AssetDb.AssetDbChangedEventArgs e)
        {
            if (CurrentAsset == null || CurrentAsset.Record == null
                    || e.RecordIds.Count == 0
                    || e.Action != AssetDbChangedAction.Changed) // we only care for Changed, not New or Deleted events
                    return;

            if (!e.RecordIds.Contains(CurrentAsset.Record.Id))
                return;

            OnPropertyChanged("Caption");
        }

        protected IDbObject _dbObject;
        /// <summary>
        /// Set by SetAsset after the document opens and cleared by CloseDocument.
        /// </summary>
        public IDbObject CurrentAsset
        {
            get { return _dbObject; }
        }

        protected IDocument _document;
        protected IBaseClip _iClip;

        /// <summary>
        /// Ignores null. Shows the asset in the asset inspector as a one-item list and asks the
        /// document manager to open the document for the asset's record guid. The document is bound
        /// with close-on-exit set, so CloseDocument will close it rather than undo into it. Caption
        /// is raised on every non-null call.
        /// </summary>
        public virtual void SetAsset(IDbObject dbObject)
        {
            if (dbObject == null)
                return;

            // Update the asset inspector
            AssetInspectorModel assetInspectorModel = FindModel(typeof(AssetInspectorModel), false) as AssetInspectorModel;
            if (assetInspectorModel != null)
            {
                var assets = new List<object>();
                assets.Add(dbObject);
                assetInspectorModel.Assets = assets;
            }

            // Open the document for this asset.
            IDocumentManager docMgr = PublicInterface.Get<IDocumentManager>();;
            if (docMgr != null)
            {
                System.Guid recordGuid = dbObject.Record.Guid;
                uint docID = docMgr.OpenDocument(recordGuid, false);

                // A document id of uint.MaxValue is treated as a failed open: nothing is bound and
                // CurrentAsset keeps its previous value.
                if (docID != uint.MaxValue)
                {
                    IDocument doc = docMgr.GetDocument(docID);
                    if (doc != null)
                    {
                        SetDocument(doc, null, true);
                    }
                    // The order matters: SetDocument calls CloseDocument, which clears _dbObject,
                    // so the asset can only be recorded after the document is bound. It is
                    // recorded whenever the open succeeds, even if GetDocument returned null.
                    _dbObject = dbObject;
                }
            }
            OnPropertyChanged("Caption");
        }

        /// <summary>
        /// The ids are only stored. A non-empty main guid is what allows SaveDocument to save over
        /// the asset's variation.
        /// </summary>
        public void SetAssetID(System.Guid DBMainGuid, int[] DBSubPath)
        {
            _DBMainGuid = DBMainGuid;
            _DBSubPath = DBSubPath;
        }

        protected System.Guid _DBMainGuid = System.Guid.Empty;
        protected int[] _DBSubPath;
        public System.Windows.Threading.Dispatcher UiDispatcher
        {
            set { _uiDispatcher = value; }
        }
        protected Dispatcher _uiDispatcher;

        /// <summary>
        /// May run on whatever thread the document raises Changed on. The work is posted to the
        /// captured UI dispatcher at Send priority, the highest dispatcher priority, and only for
        /// the document currently bound. Without a dispatcher the change is dropped.
        /// </summary>
        private void OnDocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            IDocument theDoc = sender as IDocument;
            if (_document != null && _document == theDoc && _uiDispatcher != null)
                _uiDispatcher.BeginInvoke(
                                    System.Windows.Threading.DispatcherPriority.Send,
                                    new OnDocumentChangedDelegate(_OnDocumentChangedUIThread),
                                    theDoc, e);
        }

        protected delegate void OnDocumentChangedDelegate(IDocument Document, DocumentChangedEventArgs changedArgs);

        /// <summary>
        /// Re-checks the bound document on the UI thread, because SetDocument or CloseDocument may
        /// have replaced it between posting and running. Any change arms undo-on-exit, but IsDirty
        /// is raised only when the change lists object ids.
        /// </summary>
        private void _OnDocumentChangedUIThread(IDocument Document,
                            DocumentChangedEventArgs changedArgs)
        {
            if (_document != null && _document == Document)
            {
                OnDocumentChangedUIThread(Document, changedArgs);
                this.OnPropertyChanged("CurrentDocument");

                _UndoChangesOnExit = true;
                if (changedArgs.ChangedObjectIds.Count > 0)
                    OnPropertyChanged("IsDirty");
            }
        }
        protected abstract void OnDocumentChangedUIThread(IDocument Document,
                            DocumentChangedEventArgs changedArgs);

        /// <summary>
        /// Unsubscribes and clears _document first, so callbacks already queued fail their document
        /// check. A document bound with close-on-exit is closed through the manager. Otherwise, if
        /// edits arrived since the last save, CommandSequence.UndoAll rolls them back, leaving a
        /// borrowed document as it was handed in. CurrentAsset is cleared in both cases, and
        /// nothing happens when no document is bound.
        /// </summary>
        protected virtual void CloseDocument()
        {
            if (_document != null)
            {
                _document.Changed -= OnDocumentChanged;
                IDocument deleteDoc = _document;
                _document = null;
                _initialDocumentVersion = uint.MaxValue;
                if (_bCloseDocumentOnExit)
                {
                    IDocumentManager docMgr = PublicInterface.Get<IDocumentManager>();
                    if (docMgr != null)
                    {
                        docMgr.CloseDocument(deleteDoc.DocumentId);
                    }
                }
                else if (_UndoChangesOnExit)
                {
                    CommandSequence.UndoAll();
                }
                _UndoChangesOnExit = false;
                _dbObject = null;
            }
        }

        private bool _bCloseDocumentOnExit;
        /// <summary>
        /// Closes the old document, then looks up the object with objectID, or the root object when
        /// objectID is null. Only when that object is a clip is the document refreshed, subscribed
        /// to, given its default corrections and stamped with its baseline version. SetClip is
        /// called even with null, so a non-clip object leaves the subclass with no clip. A pending
        /// start request is handled afterwards.
        /// </summary>
        public virtual void SetDocument(IDocument doc, ID objectID, bool bCloseDocumentOnExit)
        {
            CloseDocument();
            _bCloseDocumentOnExit = bCloseDocumentOnExit;
            _document = doc;
            _initialDocumentVersion = uint.MaxValue;

            IBaseClip iClip = null;
            if (_document != null)
            {
                IObjectSnapshot rootObject = _document.GetObject(objectID == null ?
                                        _document.RootObjectId : objectID);
                if (rootObject != null)
                {
                    iClip = rootObject.As<IBaseClip>();
                    if (iClip != null)
                    {
                        // Refresh, subscription and default corrections all run before the version
                        // is recorded, so IsDirty starts false even though corrections were just
                        // added.
                        _document.Refresh();
                        _document.Changed += OnDocumentChanged;
                        ApplyStaticCorrections(iClip);
                        _initialDocumentVersion = _document.DocumentVersion;
                    }
                }
            }
            SetClip(iClip);

            // Edit some attributes...
            if (StartTypeEnum.effectIndex == StartType)
            {
                //////////////这边效果面板打开需要定位
                StartParam_EffectIndex para = StartParam as StartParam_EffectIndex;
                if (para != null)
                {
                    int selectIndex = -1;
                    FindSelectIndexByEffectIndex(para.StartEffectIndex, out selectIndex);
                    _effectTabSelectIndex = 1;
                    _SelectedEffectIdx = selectIndex;

                    if (FxEffects != null)
                    {
                        FxEffects.ExpandAllForCurEffect(_SelectedEffectIdx);
                    }
                }
            }
            // A plain open with no start request selects the effects tab and expands the first row
            // when effects exist. StartType is still effectIndex at this point after the branch
            // above, so at most one of the two branches runs.
            if (StartTypeEnum.none == StartType)
            {
                if (FxEffects != null && FxEffects.Count > 0)
                {
                    _effectTabSelectIndex = 1;
                    FxEffects.ExpandAllForCurEffect(0);
                }
            }
            // Resetting the start type makes the start request one-shot.
            StartType = StartTypeEnum.none;
        }

        /// <summary>
        /// Walks the clip's effects from last to first, counting each one whose operator guid
        /// differs from the fixed ignoreProfile guid, and stops at effectIndex. For example, with
        /// effects E0..E3 where E1 is skipped and effectIndex is 0, the walk counts E3 as 0, E2 as
        /// 1, skips E1 and reaches E0 at 2. If no counted effect has effectIndex, the count minus
        /// one results, or -1 when nothing is counted. The result is carried by selectIndex; Source
        /// and _ParentTrack must be set.
        /// </summary>
        private bool FindSelectIndexByEffectIndex(int effectIndex, out int selectIndex)
        {
            uint clipIndex = _ParentTrack.GetClipIndex(Source.ObjectId);
            System.Guid ignoreProfile = new System.Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D");
            IEffectCollection clipEffects =
                _ParentTrack.GetClipEffects(clipIndex);
            selectIndex = -1;
            for (int ii = clipEffects.Count - 1; ii >= 0; --ii)
            {
                IEffect anEffect = clipEffects[ii];

                IOperatorProperty opProp =
                    anEffect.GetProperty(anEffect.Categories);
                System.Guid engineGuid = opProp.ID.Operator;
                if (engineGuid == ignoreProfile)
                {
                    continue;
                }
                selectIndex += 1;
                if (ii == effectIndex)
                {
                    break;
                }
            }
            return true;
        }
        #endregion

        #region Undo Command handling

        protected Type LastCommandType;
        /// <summary>
        /// Records the type of each successful command. A failed command leaves LastCommandType
        /// unchanged.
        /// </summary>
        protected void OnCommandExecuted(object sender, CommandExecutedEventArgs e)
        {
            ICommandInfo customCmdInfo = e.CustomCommandInfo;
            if (e.ExecutionSuccess == false)
                return;
            LastCommandType = customCmdInfo.CommandType;
        }

        protected bool DoCommandExecute(Braveren.AppFramework.ICommand cmd)
        {
            return DoCommandExecute(cmd, false);
        }
        /// <summary>
        /// Async execution queues the command without callbacks and reports true at once, so that
        /// return value says nothing about success. Synchronous execution returns the sequence's
        /// own result.
        /// </summary>
        protected bool DoCommandExecute(Braveren.AppFramework.ICommand cmd, bool bAsync)
        {
            if (bAsync)
            {
                CommandSequence.ExecuteAsync(cmd, null, null);
                return true;
            }
            return CommandSequence.Execute(cmd);
        }
        #endregion

        /// <summary>
        /// Adds default corrections to the clip's own source through an undoable command. When the
        /// clip's track has virtual source categories in the parent sequence, the same is repeated
        /// for each embedded track and clip linked to it. Without a parent sequence and track, only
        /// the clip itself is corrected.
        /// </summary>
        public void ApplyStaticCorrections(IBaseClip clip)
        {
            ISource iSource = clip.As<ISource>();

            if (iSource != null)
            {
                ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
                if (registry == null)
                    return;
                IAddDefaultCorrectionsCommand cmd =
                    registry.CreateCommand<IAddDefaultCorrectionsCommand>();
                if (cmd != null)
                {
                    cmd.SourceId = iSource.ObjectId;
                    DoCommandExecute(cmd);
                }
            }

            if (_ParentSequence == null || _ParentTrack == null)
                return;

            uint trackIndex = _ParentSequence.GetTrackIndex(_ParentTrack);
            uint clipIndex = _ParentTrack.GetClipIndex(clip.ObjectId);
            // Computes the track and clip indices first, because the virtual-category check and
            // the embedded lookup are both index based.
            if (EffectCollectionHandler.IsTrackSourceCategoriesVirtual(_ParentSequence, trackIndex))
            {
                ApplyExternStaticCorrections(trackIndex, clipIndex);
            }
        }

        public void ApplyExternStaticCorrections(uint trackIndex, uint clipIndex)
        {
            if (_ParentSequence == null || _ParentTrack == null)
                return;

            IList<uint> embeddedTrackList;
            IList<uint> embeddedClipList;
            // The two output lists are parallel: entry i of the track list pairs with entry i of
            // the clip list, and each pair gets default corrections.
            if (EffectCollectionHandler.CreateVirtualTrackClipLists(
                        _ParentSequence, trackIndex, clipIndex,
                        out embeddedTrackList, out embeddedClipList))
            {
                for (int ignoreIdx = 0; ignoreIdx < embeddedTrackList.Count; ++ignoreIdx)
                {
                    ExternStaticCorrectionsCommand(embeddedTrackList[ignoreIdx],
                                                   embeddedClipList[ignoreIdx]);
                }
            }
        }

        /// <summary>
        /// Resolves the track and clip by index and returns quietly when either is missing or the
        /// clip exposes no source.
        /// </summary>
        public void ExternStaticCorrectionsCommand(uint trackIndex, uint clipIndex)
        {
            if (_ParentSequence == null)
                return;

            ITrack extTrack = _ParentSequence.GetTrack(trackIndex);
            if (extTrack == null)
                return;

            IBaseClip extClip = extTrack.GetClip(clipIndex);
            if (extClip == null)
                return;

            ISource iSource = extClip.As<ISource>();
            if (iSource != null)
            {
                ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
                if (registry == null)
                    return;
                IAddDefaultCorrectionsCommand cmd =
                    registry.CreateCommand<IAddDefaultCorrectionsCommand>();
                if (cmd != null)
                {
                    cmd.SourceId = iSource.ObjectId;
                    DoCommandExecute(cmd);
                }
            }
        }

        /// <summary>
        /// Stored only; MTime.Unassigned means no initial position was given.
        /// </summary>
        protected MTime _InitialViewPos = MTime.Unassigned;
        public virtual void SetInitialViewPos(MTime pos)
        {
            _InitialViewPos = pos;
        }

        protected ITrack _ParentTrack;
        /// <summary>
        /// The track is also copied into m_effects so the handler's lookups and moves work on the
        /// same track as this model.
        /// </summary>
        public virtual void SetParentTrack(ITrack track)
        {
            _ParentTrack = track;
            m_effects._ParentTrack = track;
        }
        public ITrack GetParentTrack()
        {
            return _ParentTrack;
        }

        protected ISequence _ParentSequence;
        /// <summary>
        /// The sequence is mirrored into m_effects for the same reason as the track.
        /// </summary>
        public virtual void SetParentSequence(ISequence Sequence)
        {
            _ParentSequence = Sequence;
            m_effects._ParentSequence = Sequence;
        }
        public ISequence GetParentSequence()
        {
            return _ParentSequence;
        }

        #region Track/Clip information
        /// <summary>
        /// Linear search by object id. Returns uint.MaxValue when the parent track is not in the
        /// sequence. Both parent references must be set.
        /// </summary>
        public uint GetCurrentTrackIndex()
        {
            uint trackCount = _ParentSequence.GetTrackCount();
            for (uint ii = 0; ii < trackCount; ++ii)
            {
                if ((_ParentSequence.GetTrack(ii)).ObjectId == _ParentTrack.ObjectId)
                    return ii;
            }
            return uint.MaxValue;
        }


        /// <summary>
        /// Source and the parent track must both be set.
        /// </summary>
        public uint GetCurrentClipIndex()
        {
            return _ParentTrack.GetClipIndex(Source.ObjectId);
        }


        /// <summary>
        /// Returns empty without an asset or record. Setting it renames the record and commits the
        /// rename through the command sequence, so the rename is undoable. Unlike Caption, it
        /// commits even when the name is unchanged.
        /// </summary>
        public string DBCaption
        {
            get
            {
                if (CurrentAsset == null || CurrentAsset.Record == null)
                    return String.Empty;

                return CurrentAsset.Record.DisplayName;
            }
            set
            {
                if (CurrentAsset != null && CurrentAsset.Record != null)
                {
                    CurrentAsset.Record.DisplayName = value;
                    IAssetDbCommitRecordCmd cmd = PublicInterface.Get<ICommandRegistry>().CreateCommand<IAssetDbCommitRecordCmd>();
                    cmd.Record = CurrentAsset.Record;
                    CommandSequence.Execute(cmd);
                    OnPropertyChanged("DBCaption");
                }
            }
        }

        /// <summary>
        /// Reads the same display name as DBCaption and is re-raised by SetAsset and by asset
        /// database Changed events. Setting an equal name is a no-op; a new name is committed
        /// through the command sequence.
        /// </summary>
        public string Caption
        {
            get
            {
                if (CurrentAsset == null)
                    return String.Empty;

                return CurrentAsset.Record.DisplayName;
            }
            set
            {
                if (CurrentAsset == null)
                    return;
                if (CurrentAsset.Record.DisplayName == value)
                    return;
                CurrentAsset.Record.DisplayName = value;
                IAssetDbCommitRecordCmd cmd = PublicInterface.Get<ICommandRegistry>().CreateCommand<IAssetDbCommitRecordCmd>();
                cmd.Record = CurrentAsset.Record;
                CommandSequence.Execute(cmd);
                OnPropertyChanged("Caption");
            }
        }

        /// <summary>
        /// Zero in the base. The value is passed to the effect and transition editors and to
        /// keyframe commands as the effect duration, so subclasses with a real length override it.
        /// </summary>
        public virtual MTime Duration
        {
            get
            {
                return new MTime(0.0);
            }
        }

        protected ISource __iSource;
        /// <summary>
        /// Setting the source hands it to m_effects and recomputes ThumbSource. ThumbSource is
        /// cleared first, then taken from the source's Source-category media object when the source
        /// exposes IMediaExtern. A null source leaves ThumbSource null.
        /// </summary>
        public ISource Source
        {
            get { return __iSource; }
            protected set
            {
                __iSource = value;
                m_effects._Source = value;
                ThumbSource = null;
                if (__iSource != null)
                {
                    IMediaExtern ext = ((IQueryInterface)Source).As<IMediaExtern>();
                    if (ext != null)
                    {
                        IMediaObject iMO = ext.GetMediaObject(SourceCategories.Source);
                        if (iMO != null)
                        {
                            ThumbSource = iMO.As<IImageSource>();
                        }
                    }
                }
            }
        }

        protected IImageSource ThumbSource { get; set; }

        #endregion

        protected EffectModel M_PropertyEditor;
        public IEffectModel PropertyEditor
        {
            get { return M_PropertyEditor; }
        }

        protected EffectModel M_EffectEditor;
        public IEffectModel EffectEditor
        {
            get { return M_EffectEditor; }
        }


        protected TransitionModel M_TransitionEditor;
        public ITransitionModel TransitionEditor
        {
            get { return M_TransitionEditor; }
        }

        /// <summary>
        /// True only in a transition mode with a transition loaded, and only while the effect
        /// editor's effect is not a correction.
        /// </summary>
        public bool IsEditingTransition
        {
            get
            {
                return (TransitionEditor != null) && (TransitionEditor.TheTransition != null) &&
                    (IsTransitionInOrOutMode) &&
                    (m_effects.GetIndex_Correction(EffectCategories, EffectEditor.TheEffect) < 0);
            }
        }

        /// <summary>
        /// Any effect that is not found among the corrections for the current category counts as a
        /// plain effect edit.
        /// </summary>
        public bool IsEditingEffect
        {
            get
            {
                return (EffectEditor != null) && (EffectEditor.TheEffect != null) &&
                    (m_effects.GetIndex_Correction(EffectCategories, EffectEditor.TheEffect) < 0);
            }
        }

        /// <summary>
        /// Correction editing covers both corrections and property overrides, and it also requires
        /// the editor's parameter bag to be non-empty.
        /// </summary>
        public bool IsEditingCorrection
        {
            get
            {
                return (EffectEditor != null) && (EffectEditor.TheEffect != null)
                    && ((m_effects.GetIndex_Correction(EffectCategories, EffectEditor.TheEffect) >= 0)
                        || (m_effects.GetIndex_PropertyOverrides(EffectCategories, EffectEditor.TheEffect) >= 0))
                    && EffectEditor.TheBag.Count > 0;
            }
        }
        /// <summary>
        /// 判断功能是否开启
        /// </summary>
        public IPixieHelper IsFeatureEnabled
        {
            // Looks the helper up once and caches it. A null result is looked up again on the next
            // read.
            get
            {
                return _isFeatureEnabled ?? (_isFeatureEnabled = PublicInterface.Get<IPixieHelper>());
            }
        }
        private IPixieHelper _isFeatureEnabled;
        protected int _effectTabSelectIndex;
        /// <summary>
        /// Change-guarded. A new tab re-attaches editors to the stacks through RefreshEffectEditor
        /// before notifying. SetDocument writes the field directly and skips both steps.
        /// </summary>
        public int EffectTabSelectIndex 
        {
            get
            {
                return _effectTabSelectIndex;
            }
            set
            {
                if (_effectTabSelectIndex != value)
                {
                    _effectTabSelectIndex = value;
                    RefreshEffectEditor();
                    OnPropertyChanged("EffectTabSelectIndex");
                }

            }
        }


        #region Transition

        /// <summary>
        /// The getter reads the parent MediaEditorModel and is false without one. The assigned
        /// value is not stored; setting acts as a trigger that rebuilds stacks and categories,
        /// clears the description and library filter, and re-raises the combined mode. The parent's
        /// own flag must already hold the new mode, because every one of those steps reads it.
        /// </summary>
        public virtual bool IsTransitionInMode
        {
            protected get
            {
                if ( ParentModel == null || (ParentModel is MediaEditorModel) == false)
                    return false;
                return  (ParentModel as MediaEditorModel).IsTransitionsInMode;
            }
            set
            {
                RefreshEffects();
                RebuildFxCategories();
                ResetEffectDescription();
                SetFXLibraryFilter(null);
                SetEffectLibFilter();

                OnPropertyChanged("IsTransitionInOrOutMode");
                return;
            }
        }

        /// <summary>
        /// Same trigger pattern as IsTransitionInMode: the value is read from the parent, and
        /// assigning anything only refreshes stacks, categories, description and library filter.
        /// </summary>
        public virtual bool IsTransitionOutMode
        {
            protected get
            {
                if ( ParentModel == null || (ParentModel is MediaEditorModel) == false)
                    return false;
                return  (ParentModel as MediaEditorModel).IsTransitionsOutMode;
            }
            set
            {
                RefreshEffects();
                RebuildFxCategories();
                ResetEffectDescription();
                SetFXLibraryFilter(null);
                SetEffectLibFilter();

                OnPropertyChanged("IsTransitionOutMode");
                OnPropertyChanged("IsTransitionInOrOutMode");
                return;
            }
        }

        /// <summary>
        /// Read-only view of the parent's combined flag, false without a MediaEditorModel parent.
        /// </summary>
        public virtual bool IsTransitionInOrOutMode
        {
            get
            {
                if ( ParentModel == null || (ParentModel is MediaEditorModel) == false)
                    return false;
                return  (ParentModel as MediaEditorModel).IsTransitionInOrOutMode;
            }
        }

        public virtual bool HasFadeIn
        {
            get
            {
                return  false;
            }
        }

        public virtual bool HasFadeOut
        {
            get
            {
                return  false;
            }
        }

        /// <summary>
        /// Requires both the matching mode and a fade on that side. Both fade flags are false in
        /// the base.
        /// </summary>
        public virtual bool ShowTransitionProperty
        {
            get
            {
                return ((IsTransitionInMode && HasFadeIn) || (IsTransitionOutMode && HasFadeOut));
            }
        }

        #endregion

        #region Effect

        /// <summary>
        /// Same trigger pattern as the transition modes. It also raises HasEffect and HasProperty,
        /// because both of them depend on this mode.
        /// </summary>
        public virtual bool IsEffectEditorMode
        {
            protected get
            {
                if ( ParentModel == null || (ParentModel is MediaEditorModel) == false)
                    return false;
                return  (ParentModel as MediaEditorModel).IsEffectEditorMode;
            }
            set
            {
                RefreshEffects();
                RebuildFxCategories();
                ResetEffectDescription();
                SetFXLibraryFilter(null);
                SetEffectLibFilter();

                OnPropertyChanged("IsEffectEditorMode");
                OnPropertyChanged("HasEffect");
                OnPropertyChanged("HasProperty");
                return;
            }
        }

        /// <summary>
        /// True only in effect editor mode with at least one property row.
        /// </summary>
        public virtual bool HasProperty
        {
            get
            {
                if (FxProperty == null || FxProperty.Count <= 0)
                {
                    return false;
                }
                return IsEffectEditorMode;
            }
        }

        /// <summary>
        /// True only in effect editor mode with at least one effect row.
        /// </summary>
        public virtual bool HasEffect
        {
            get
            {
                if (FxEffects == null || FxEffects.Count <= 0)
                    return false;
                return IsEffectEditorMode;
            }
        }

        #endregion

        #region Operator editing
        /// <summary>
        /// Any property change from the editor activates the edited effect, so a disabled effect
        /// turns on as soon as it is edited.
        /// </summary>
        private void M_EffectEditor_ChangingProperties(object sender, EventArgs e)
        {
            if (M_EffectEditor.TheEffect != null)
            {
                m_effects.Activate_AnyEffect(EffectCategories, M_EffectEditor.TheEffect, true);
            }
        }

        private void M_PropertyEditor_ChangingProperties(object sender, EventArgs e)
        {
            if (M_PropertyEditor.TheEffect != null)
            {
                m_effects.Activate_AnyEffect(EffectCategories, M_PropertyEditor.TheEffect, true);
            }
        }

        protected IList<bool> _PendingEffectExpandedStates;
        protected OperatorId _PendingEffectExpandedStatesOperatorID;
        /// <summary>
        /// Captures the effect editor's expanded groups, keyed by the loaded operator id. With no
        /// effect or no properties loaded, the pending state is cleared instead.
        /// </summary>
        protected void StoreCurrentEffectExpandedState()
        {
            _PendingEffectExpandedStatesOperatorID = new OperatorId();
            _PendingEffectExpandedStates = null;
            if (EffectEditor.TheEffect != null && EffectEditor.TheEffectProperty != null)
            {
                _PendingEffectExpandedStatesOperatorID = EffectEditor.TheEffectProperty.ID;
                _PendingEffectExpandedStates = EffectEditor.GetExpandedStates();
            }
        }
        /// <summary>
        /// Applies the stored groups only if the editor now shows the same operator. The stored
        /// groups are discarded after the first attempt made while an effect with properties is
        /// loaded.
        /// </summary>
        protected void RetoreCurrentEffectExpandedState()
        {
            if (_PendingEffectExpandedStates != null
                && EffectEditor.TheEffect != null
                && EffectEditor.TheEffectProperty != null)
            {
                if (EffectEditor.TheEffectProperty.ID == _PendingEffectExpandedStatesOperatorID)
                    EffectEditor.SetExpandedStates(_PendingEffectExpandedStates);
                _PendingEffectExpandedStates = null;
            }
        }

        /// <summary>
        /// Loads an effect, or null to clear, into the given editor. When the effect belongs to
        /// corrections, property overrides or source effects, the matching selection field is set
        /// to its category index and the other two are cleared. The fields are written directly
        /// because the setters call RebuildEffectEditor, which calls back into this method. A null
        /// editor does nothing.
        /// </summary>
        public virtual void EditEffect(IEffect effect, IEffectModel EffectEditor)
        {
            if (EffectEditor != null)
            {
                if (effect != null)
                {
                    if (m_effects.GetIndex_Correction(EffectCategories, effect) >= 0)
                    {
                        _SelectedSourceEffectIdx = -1;
                        _SelectedPropertyOverridesIdx = -1;
                        _SelectedCorrectionIdx = (int)m_effects.GetCategoryIndex_Correction(EffectCategories, effect);
                    }
                    else if (m_effects.GetIndex_PropertyOverrides(EffectCategories, effect) >= 0)
                    {
                        _SelectedSourceEffectIdx = -1;
                        _SelectedCorrectionIdx = -1;
                        _SelectedPropertyOverridesIdx = (int)m_effects.GetCategoryIndex_PropertyOverrides(EffectCategories, effect);
                    }
                    else if (m_effects.GetIndex_SourceEffect(EffectCategories, effect) >= 0)
                    {
                        _SelectedCorrectionIdx = -1;
                        _SelectedPropertyOverridesIdx = -1;
                        _SelectedSourceEffectIdx = (int)m_effects.GetCategoryIndex_SourceEffect(EffectCategories, effect);
                    }
                }

                // Frame length and stereoscopic type first come from the source's video info at
                // time zero. The parent sequence then overrides the frame length, and overrides
                // its stereoscopic type only in effect editor mode. For example, a clip inside a
                // sequence with a different frame rate ends up with the sequence's frame length.
                ConditionEnvironment environ = new ConditionEnvironment();
                MTime? frameLength = null;

                IResolution res = null;
                if (Source != null)
                {
                    res = Source.As<IResolution>();
                }

                VideoSourceInfo info;
                if (res != null && res.GetVideoSourceInfo(MTime.Zero, out info))
                {
                    frameLength = info.VideoFormat.FrameLength;
                    if (info.VideoFormat.StereoscopicType != null)
                    {
                        environ.Stereoscopic = (StereoscopicType)info.VideoFormat.StereoscopicType;
                    }
                }

                if (_ParentSequence != null)
                {
                    res = _ParentSequence.As<IResolution>();
                    VideoSourceInfo info2;
                    if (res != null && res.GetVideoSourceInfo(MTime.Zero, out info2))
                    {
                        frameLength = info2.VideoFormat.FrameLength;
                        if (IsEffectEditorMode && info2.VideoFormat.StereoscopicType != null)
                        {
                            environ.Stereoscopic = (StereoscopicType)info2.VideoFormat.StereoscopicType;
                        }
                    }
                }
                // Keyframes are recorded only in effect editor mode; every other mode uses
                // IgnoreChanges.
                EffectEditor.AllowKeyframes = IsEffectEditorMode
                                                    ? EffectModelKeyframeMode.On
                                                    : EffectModelKeyframeMode.IgnoreChanges;
                EffectEditor.ExtendedParameters = true;
                EffectEditor.Duration = Duration;

                if (frameLength != null)
                {
                    EffectEditor.FrameLength = (MTime)frameLength;
                }

                EffectEditor.Environment = environ;
                // The environment and frame data are assigned before the effect itself, so the
                // editor already has them when it loads the effect.
                EffectEditor.TheEffect = effect;
                EffectEditor.ParentSequence = _ParentSequence;
                EffectEditor.ParentTrack = _ParentTrack;
                EffectEditor.ParentClip = _iClip;

                // Re-attaches editors on the stacks and then restores the expanded groups stored
                // before the switch; several bound flags and indices are re-raised afterwards.
                RefreshEffectEditor();
                RetoreCurrentEffectExpandedState();
                OnPropertyChanged("IsEditingEffect");
                OnPropertyChanged("IsEditingCorrection");
                OnPropertyChanged("IsEditedCorrectionActive");
                OnPropertyChanged("SelectedCorrectionIdx");
                OnPropertyChanged("SelectedSourceEffectIdx");
                OnPropertyChanged("SelectedEffectIdx");

                // Opening a correction closes the quick effects panel.
                if (IsEditingCorrection)
                {
                    ShowingQuickEffects = false;
                }
            }
        }

        /// <summary>
        /// Uses the same environment setup as EditEffect, keyed to transition mode instead of
        /// effect mode. No parents are passed and no selection index changes. A null transition
        /// editor does nothing.
        /// </summary>
        public virtual void EditTransition(ITransition transition)
        {
            if (TransitionEditor != null)
            {
                ConditionEnvironment environ = new ConditionEnvironment();
                MTime? frameLength = null;

                IResolution res = null;
                if (Source != null)
                {
                    res = Source.As<IResolution>();
                }

                VideoSourceInfo info;
                if (res != null && res.GetVideoSourceInfo(MTime.Zero, out info))
                {
                    frameLength = info.VideoFormat.FrameLength;
                    if (info.VideoFormat.StereoscopicType != null)
                    {
                        environ.Stereoscopic = (StereoscopicType)info.VideoFormat.StereoscopicType;
                    }
                }

                if (_ParentSequence != null)
                {
                    res = _ParentSequence.As<IResolution>();
                    VideoSourceInfo info2;
                    if (res != null && res.GetVideoSourceInfo(MTime.Zero, out info2))
                    {
                        frameLength = info2.VideoFormat.FrameLength;
                        if (IsTransitionInOrOutMode && info2.VideoFormat.StereoscopicType != null)
                        {
                            environ.Stereoscopic = (StereoscopicType)info2.VideoFormat.StereoscopicType;
                        }
                    }
                }
                TransitionEditor.AllowKeyframes = IsTransitionInOrOutMode
                                                    ? EffectModelKeyframeMode.On
                                                    : EffectModelKeyframeMode.IgnoreChanges;
                TransitionEditor.ExtendedParameters = true;
                TransitionEditor.Duration = Duration;

                if (frameLength != null)
                {
                    TransitionEditor.FrameLength = (MTime)frameLength;
                }

                TransitionEditor.Environment = environ;
                TransitionEditor.TheTransition = transition;

                RefreshEffectEditor();
                RetoreCurrentEffectExpandedState();
                OnPropertyChanged("IsEditingEffect");
                OnPropertyChanged("IsEditingCorrection");
                OnPropertyChanged("SelectedEffectIdx");

                if (IsEditingCorrection)
                {
                    ShowingQuickEffects = false;
                }
            }
        }

        public virtual void UpdateTransportPlayer()
        {
        }

        /// <summary>
        /// Reports the active flag from whichever collection holds the edited effect, corrections
        /// first, and false if neither holds it. The setter acts only on a change and falls back to
        /// property overrides when the effect is not a correction.
        /// </summary>
        public bool IsEditedCorrectionActive
        {
            get
            {
                if (m_effects.GetIndex_Correction(EffectCategories, EffectEditor.TheEffect) != -1)
                    return m_effects.IsActive_Correction(EffectCategories, EffectEditor.TheEffect);
                else if (m_effects.GetIndex_PropertyOverrides(EffectCategories, EffectEditor.TheEffect) != -1)
                    return m_effects.IsActive_PropertyOverrides(EffectCategories, EffectEditor.TheEffect);
                return false;
            }
            set
            {
                if (value != IsEditedCorrectionActive)
                {
                    if (m_effects.GetIndex_Correction(EffectCategories, EffectEditor.TheEffect) != -1)
                        m_effects.Activate_Correction(EffectCategories, EffectEditor.TheEffect, value);
                    else
                        m_effects.Activate_PropertyOverrides(EffectCategories, EffectEditor.TheEffect, value);
                    OnPropertyChanged("IsEditedCorrectionActive");
                }
            }
        }

        /// <summary>
        /// Effect and transition modes refresh the effect stack against the effect editor and the
        /// property stack against the property editor. Otherwise all three correction-side stacks
        /// share the effect editor.
        /// </summary>
        public virtual void RefreshEffectEditor()
        {
            if (IsEffectEditorMode || IsTransitionInOrOutMode)
            {
                RefreshFxStack(FxEffects, EffectEditor);
                RefreshFxStack( FxProperty, PropertyEditor);
            }
            else
            {
                RefreshFxStack(FxCorrections, EffectEditor);
                RefreshFxStack(FxPropertyOverrides, EffectEditor);
                RefreshFxStack(FxSourceEffects, EffectEditor);
                OnPropertyChanged("IsEditedCorrectionActive");
            }
        }

        public virtual void RebuildCorrectionStack(FxStackEffectsCollection FxCorrections)
        {
            // Corrections are built with their own usage, which RebuildFxStackImpl passes to every
            // row it creates.
            RebuildFxStackImpl(Corrections, EffectUsage.Correction, FxCorrections);
        }

        /// <summary>
        /// Marks the property effect. RebuildFxStackImpl puts effects with this id only into the
        /// property stack and every other effect into the regular stacks.
        /// </summary>
        private OperatorId propertyID = new OperatorId(new Guid("DE43A45F-212E-41fe-8FFB-0F0203D79579"), new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D"), new Guid("EF33C5A0-EA2E-4D29-8243-63B1EFB4DA8C"));

        /// <summary>
        /// Synchronizes an observable stack with an effect collection without recreating existing
        /// rows, so existing row objects are kept. An effect is kept when its category equals
        /// EffectCategories and it has properties, and the property operator id decides which stack
        /// takes it through IsProperty. The category is Source when the Source bit is set,
        /// otherwise Generator. Each kept effect is inserted at the front, which reverses the
        /// order: A, B, C become rows C, B, A.
        /// </summary>
        protected void RebuildFxStackImpl(IEffectCollection EffectsCollection,
            EffectUsage usage, FxStackEffectsCollection FxStackCollection,bool IsProperty = false)
        {
            if (EffectsCollection == null)
                return;

            IEffectManager effMgr = PublicInterface.Get<IEffectManager>();;

            //reverse the collection index for UI usage
            List<Tuple<IEffect, SourceCategories, IOperatorProperty, bool>> expectedCollection = new List<Tuple<IEffect, SourceCategories, IOperatorProperty, bool>>();
            for (int idx = 0; idx < EffectsCollection.Count; ++idx)
            {
                SourceCategories category = ((EffectsCollection[idx].Categories &
                                                SourceCategories.Source) != 0)
                                                ? SourceCategories.Source : SourceCategories.Generator;
                if (EffectCategories == category)
                {
                    IOperatorProperty properties = EffectsCollection[idx].GetProperty(category);

                    if (properties != null)
                    {
                        if(properties.ID==propertyID && IsProperty)
                        {
                            expectedCollection.Insert(0, Tuple.Create(EffectsCollection[idx], category, properties, EffectsCollection.IsActive(idx)));

                        }
                        else if (properties.ID != propertyID&&!IsProperty)
                        {
                            expectedCollection.Insert(0, Tuple.Create(EffectsCollection[idx], category, properties, EffectsCollection.IsActive(idx)));
                        }
                    }
                }
            }

            //remove the non exist item
            foreach(var removeItem in FxStackCollection.Where(stack => expectedCollection.Where(effect => effect.Item1.ObjectId == stack.ObjectID).FirstOrDefault() == null).ToList())
            {
                FxStackCollection.Remove(removeItem);
            }

            // Walks the expected order: a missing row is created at its position, and an existing
            // row is updated in place and moved only if its index differs. For example, rows [B,
            // A] against expected [C, B, A] get C inserted at 0, after which B and A already sit
            // at 1 and 2 and stay.
            for (int idx = 0; idx < expectedCollection.Count; ++idx)
            {
                var expectedEffect = expectedCollection[idx].Item1;
                var category = expectedCollection[idx].Item2; var properties = expectedCollection[idx].Item3; var isActive = expectedCollection[idx].Item4;

                // Only the row of the effect currently loaded in the effect editor receives the
                // editor.
                IEffectModel effectEditor = null;
                if (EffectEditor.TheEffect != null &&
                    EffectEditor.TheEffect.ObjectId == expectedEffect.ObjectId)
                {
                    effectEditor = EffectEditor;
                }

                bool isEditable = effMgr.GetEditorDescription(properties.ID) != null;
                // Correction rows get neither an add-to-favorites nor a delete button.
                bool IsShowAddFavorites = (FxStackCollection != FxCorrections);
                bool IsShowDelete = (FxStackCollection != FxCorrections);
                var item = FxStackCollection.Where(stack => stack.ObjectID == expectedEffect.ObjectId).FirstOrDefault();
                if (item == null)
                {
                    FxStackCollection.Insert(idx,
                        new FxStackEffectItem(FxStackCollection,
                                            Source,
                                            _ParentSequence,
                                            _ParentTrack,
                                            Source.As<IBaseClip>(),
                                            expectedEffect.ObjectId,
                                            CommandSequence,
                                            properties.ID,
                                            usage,
                                            category,
                                            expectedEffect.Name,
                                            isActive,
                                            isEditable,
                                            IsShowAddFavorites,
                                            IsShowDelete,
                            editor: effectEditor));
                }
                else
                {
                    item.Update(FxStackCollection,
                        Source,
                        _ParentSequence,
                        _ParentTrack,
                        Source.As<IBaseClip>(),
                        expectedEffect.ObjectId,
                        CommandSequence,
                        properties.ID,
                        usage,
                        category,
                        expectedEffect.Name,
                        isActive,
                        isEditable,
                        IsShowAddFavorites,
                        IsShowDelete,
                            editor: effectEditor);

                    var oldIndex = FxStackCollection.IndexOf(item);
                    if(oldIndex != idx) // prevent moving one item back and then bounce animation 
                    {
                        FxStackCollection.Move(oldIndex, idx);
                    }
                }
            }
        }

        /// <summary>
        /// Works in two passes. The first detaches the editor from every row that does not match
        /// the loaded effect, and the second attaches it to the matching rows, so no row keeps a
        /// stale editor after the selection moves.
        /// </summary>
        public virtual void RefreshFxStack(FxStackEffectsCollection FxStackCollection, IEffectModel EffectEditor)
        {
            for (int ii = 0; ii < FxStackCollection.Count; ++ii)
            {
                if (EffectEditor.TheEffect == null
                    || EffectEditor.TheEffect.ObjectId != FxStackCollection[ii].ObjectID)
                {
                    FxStackCollection[ii].EffectEditor = null;
                }
            }
            for (int ii = 0; ii < FxStackCollection.Count; ++ii)
            {
                if (EffectEditor.TheEffect != null
                    && EffectEditor.TheEffect.ObjectId == FxStackCollection[ii].ObjectID)
                {
                    FxStackCollection[ii].EffectEditor = EffectEditor;
                }
            }
        }

        #region IMediaEditorSubEditorModel EffectCategories

        /// <summary>
        /// Either Source or Generator. Every effect lookup and stack rebuild in this class filters
        /// by it.
        /// </summary>
        public abstract SourceCategories EffectCategories
        {
            get;
        }

        #endregion

        #endregion

        #region FxCategories

        public Braveren.RenroTia.EditorComponents.MovieEditorComponents.FxCategoriesCollection _Categories;
        public Braveren.RenroTia.EditorComponents.MovieEditorComponents.FxCategoriesCollection Categories
        {
            get { return _Categories; }
            set
            { _Categories = value; OnPropertyChanged("Categories"); }
        }
        private StateModelCommand _SelectCategoryCommand;
        public ICommand SelectCategoryCommand
        {
            get
            { return _SelectCategoryCommand; }
        }
        /// <summary>
        /// Toggles the sub-category named by the parameter and filters the library to the resulting
        /// selection. It also remembers the name for the hover description and refreshes that
        /// description. Nothing happens before Categories is set.
        /// </summary>
        public virtual void SelectCategoryCommandExecute(object Parameter)
        {
            if (Categories == null)
                return;
            Categories.ToggleSubCategory(Parameter as string);
            SetFXLibraryFilter(Categories.SelectedSubCategory);
            _CurrentCategory = (Parameter as string);
            ResetEffectDescription();
        }

        /// <summary>
        /// 检查特效功能是否开启
        /// </summary>
        public virtual bool AllowZooming
        {
            // Zooming is allowed when no feature handler is registered; otherwise the handler
            // decides.
            get
            {
                var isFeatureEnabled = PublicInterface.Get<IPixieHandler>();
                return isFeatureEnabled == null || isFeatureEnabled.IsFeatureEnabled(PixieFeatureenum.MatrixEffectZoomable);
            }
        }

        /// <summary>
        /// 保存特效功能检查
        /// </summary>
        public virtual bool FeatureMatrixSaveComposition
        {
            // As with zooming, a missing feature handler leaves saving compositions enabled.
            get
            {
                var isFeatureEnabled = PublicInterface.Get<IPixieHandler>();
                return isFeatureEnabled == null || isFeatureEnabled.IsFeatureEnabled(PixieFeatureenum.MatrixSaveComposition);
            }
        }
        #region Bindings

        /// <summary>
        /// Picks the media object by category, preferring Source over Generator, and returns its
        /// file name in upper case. For example, a target path ending in beach.mp4 gives BEACH.MP4.
        /// The result is empty when any step finds nothing.
        /// </summary>
        public string MediaFilename
        {
            get
            {
                String fname = "";

                if (Source != null)
                {
                    ICategories categories = Source.As<ICategories>();
                    IMediaObject media = null;
                    if (categories != null)
                    {
                        IMediaExtern mediaExtern = Source.As<IMediaExtern>();
                        if (mediaExtern != null)
                        {
                            if ((categories.Categories & SourceCategories.Source) > 0)
                            {
                                media = mediaExtern.GetMediaObject(SourceCategories.Source);
                            }
                            else if ((categories.Categories & SourceCategories.Generator) > 0)
                            {
                                media = mediaExtern.GetMediaObject(SourceCategories.Generator);
                            }
                            if (media != null)
                            {
                                fname = Path.GetFileName(media.TargetPath).ToUpper();
                            }
                        }
                    }
                }

                return fname;
            }
        }

        #region EffectsCollectionView
        /// <summary>
        /// Last category name chosen through the category command; ResetEffectDescription uses it
        /// to show that category's text.
        /// </summary>
        private string _CurrentCategory = "";
        protected bool IsCorrectionOn(OperatorId effid, SourceCategories category)
        {
            return m_effects.IsActive_CorrectionByID(category, effid);
        }
        /// <summary>
        /// True when an override with this operator id exists and is the effect loaded in the
        /// editor.
        /// </summary>
        protected bool IsPropertyOverridesInEdit(OperatorId EffId, SourceCategories category)
        {
            bool result = false;
            int eIdx = m_effects.GetIndex_PropertyOverrides(category, EffId);
            if (eIdx >= 0)
            {
                result = (EffectEditor.TheEffect != null
                    && EffectEditor.TheEffect.ObjectId == m_effects.PropertyOverrides[eIdx].ObjectId);
            }
            return result;
        }

        /// <summary>
        /// True when a correction with this operator id exists and is the effect loaded in the
        /// editor.
        /// </summary>
        protected bool IsCorrectionInEdit(OperatorId EffId, SourceCategories category)
        {
            bool result = false;
            int eIdx = m_effects.GetIndex_Correction(category, EffId);
            if (eIdx >= 0)
            {
                result = (EffectEditor.TheEffect != null
                    && EffectEditor.TheEffect.ObjectId == m_effects.Corrections[eIdx].ObjectId);
            }
            return result;
        }

        /// <summary>
        /// Turning a correction on reactivates an existing one or adds a new active one. Turning it
        /// off removes it when bRemoveByOff is set, otherwise only deactivates it. Any off request
        /// clears the effect editor, even when no such correction existed.
        /// </summary>
        protected void SetCorrection(OperatorId effid, SourceCategories category, bool bOn, bool bRemoveByOff)
        {
            int index = m_effects.GetIndex_Correction(category, effid);
            if (bOn)
            {
                if (index >= 0)
                {
                    m_effects.Activate_Correction((int)index, true);
                }
                else
                {
                    m_effects.Add_Correction(effid, 0, 1, true);
                }
            }
            else
            {
                if (index >= 0)
                {
                    if (bRemoveByOff == true)
                        m_effects.Remove_Correction((int)index);
                    else
                        m_effects.Activate_Correction((int)index, false);
                }
                EditEffect(null, EffectEditor);
            }
        }

        /// <summary>
        /// Writes the command state only on a change, so bound toggles do not receive redundant
        /// notifications.
        /// </summary>
        protected void UpdatePropertyOverridesCommandState(StateModelCommand cmd,
                                    OperatorId EffId, SourceCategories category)
        {
            bool editstate = IsPropertyOverridesInEdit(EffId, category);

            if (cmd.State != editstate)
            {
                cmd.State = editstate;
            }
        }

        protected void UpdateCorrectionCommandState(StateModelCommand cmd,
                                    OperatorId EffId, SourceCategories category)
        {
            bool editstate = IsCorrectionInEdit(EffId, category);

            if (cmd.State != editstate)
            {
                cmd.State = editstate;
            }
        }

        /// <summary>
        /// Works as a three-way toggle: an absent override is added, one being edited stops being
        /// edited, and one that exists but is not edited is opened. The index from the lookup is
        /// used directly on PropertyOverrides.
        /// </summary>
        protected void TogglePropertyOverrides(OperatorId EffId, SourceCategories category)
        {
            int index = m_effects.GetIndex_PropertyOverrides(category, EffId);
            if (index < 0)
            {
                //add
                m_effects.Add_PropertyOverrides(EffId, 0, 1);
            }
            else
            {
                //remove and edit
                if (IsPropertyOverridesInEdit(EffId, category))
                {
                    EditEffect( null, EffectEditor);
                }
                else
                {
                    EditEffect(PropertyOverrides[index], EffectEditor);
                }
            }
        }

        /// <summary>
        /// Follows the same three-way toggle for corrections; a new correction is added active.
        /// </summary>
        protected void ToggleCorrection(OperatorId EffId, SourceCategories category)
        {
            int index = m_effects.GetIndex_Correction(category, EffId);
            if (index < 0)
            {
                //add
                m_effects.Add_Correction(EffId, 0, 1, true);
            }
            else
            {
                //remove and edit
                if (IsCorrectionInEdit(EffId, category))
                {
                    EditEffect(null, EffectEditor);
                }
                else
                {
                    EditEffect( Corrections[index], EffectEditor);
                }
            }
        }

        #region FxStackEffectCollection

        FxStackEffectsCollection _fx_corrections = new FxStackEffectsCollection();
        public FxStackEffectsCollection FxCorrections
        {
            get
            {
                return _fx_corrections;
            }
        }

        FxStackEffectsCollection _fx_propertyOverrides = new FxStackEffectsCollection();
        public FxStackEffectsCollection FxPropertyOverrides
        {
            get
            {
                return _fx_propertyOverrides;
            }
        }

        FxStackEffectsCollection _fx_source_effects = new FxStackEffectsCollection();
        public FxStackEffectsCollection FxSourceEffects
        {
            get
            {
                return _fx_source_effects;
            }
        }

        public FxStackEffectsCollection _fx_effects = new FxStackEffectsCollection();
        public FxStackEffectsCollection FxEffects
        {
            get
            {
                return _fx_effects;
            }
        }

        public FxStackEffectsCollection _fxProperty = new FxStackEffectsCollection();
        public FxStackEffectsCollection FxProperty
        {
            get
            {
                return _fxProperty;
            }
        }
        /// <summary>
        /// Rebuilds all five stacks from the effect collections with selection changes disabled, so
        /// selection setters triggered during the rebuild skip their editor rebuild. The editor is
        /// rebuilt once afterwards. FxEffects and FxProperty both come from Effects, split by the
        /// property operator id.
        /// </summary>
        public void RebuildFxStack()
        {
            EnableFxSelectionChange = false;
            RebuildCorrectionStack(FxCorrections);
            RebuildFxStackImpl(PropertyOverrides, EffectUsage.PropertyOverride, FxPropertyOverrides);
            RebuildFxStackImpl(SourceEffects, EffectUsage.Normal, FxSourceEffects);
            RebuildFxStackImpl(Effects, EffectUsage.Normal, FxEffects);
            RebuildFxStackImpl(Effects, EffectUsage.Normal, FxProperty, true);
            EnableFxSelectionChange = true;
            RebuildEffectEditor();

            OnPropertyChanged("EffectsActive");
            CheckEffectEditorMode();
        }

        /// <summary>
        /// Passes straight through to m_effects; the same holds for the source-effect and
        /// correction flags below.
        /// </summary>
        public bool EffectsActive
        {
            get
            {
                return m_effects.EffectsActive;
            }
            set
            {
                m_effects.EffectsActive = value;
            }
        }
        public bool SourceEffectsActive
        {
            get
            {
                return m_effects.SourceEffectsActive;
            }
            set
            {
                m_effects.SourceEffectsActive = value;
            }
        }
        public bool CorrectionsActive
        {
            get
            {
                return m_effects.CorrectionsActive;
            }
            set
            {
                m_effects.CorrectionsActive = value;
            }
        }

        /// <summary>
        /// Moves the effect in one stack row in front of the effect in another, after checking that
        /// both rows are in range and resolve to operator ids. The stack decides the target
        /// collection: FxEffects and FxSourceEffects use their own moves, and any other stack uses
        /// the correction move.
        /// </summary>
        public void MoveFxStackEffect(FxStackEffectsCollection fx_col, int iOldIdx, int iNewIdx)
        {
            OperatorId id_move, id_before;
            int miter_move, miter_before;
            EffectUsage eu_move, eu_before;
            SourceCategories sc_move, sc_before;

            // verify FxStack effect has not been moved...
            if (fx_col != null
                && iOldIdx >= 0 && iOldIdx < fx_col.Count
                && iNewIdx >= 0 && iNewIdx < fx_col.Count
                && fx_col.GetEffectIDIdx(iOldIdx, out id_move,
                                out miter_move, out eu_move, out sc_move)
                && fx_col.GetEffectIDIdx(iNewIdx, out id_before,
                                out miter_before, out eu_before, out sc_before))
            {
                if (fx_col == FxEffects)
                {
                    m_effects.Move_Effect(id_move, miter_move, sc_move,
                                id_before, miter_before, sc_before);
                }
                else if (fx_col == FxSourceEffects)
                {
                    m_effects.Move_SourceEffect(id_move, miter_move, sc_move,
                                id_before, miter_before, sc_before);
                }
                else
                {
                    m_effects.Move_Correction(id_move, miter_move, sc_move,
                                id_before, miter_before, sc_before);
                }
            }
        }

        bool _EnableFxSelectionChange = true;
        /// <summary>
        /// False only while RebuildFxStack runs; the selection setters check it before rebuilding
        /// the editor.
        /// </summary>
        public bool EnableFxSelectionChange
        {
            get { return _EnableFxSelectionChange; }
            set
            {
                if (_EnableFxSelectionChange != value)
                {
                    _EnableFxSelectionChange = value;
                    OnPropertyChanged("EnableFxSelectionChange");
                }
            }
        }

        private int _SelectedCorrectionIdx = -1;
        /// <summary>
        /// Selecting a correction clears the source-effect and override selections, because
        /// RebuildEffectEditor picks the stack by the first non-negative of them. The whole
        /// assignment is ignored while selection changes are disabled.
        /// </summary>
        public int SelectedCorrectionIdx
        {
            get
            { return _SelectedCorrectionIdx; }
            set
            {
                if (EnableFxSelectionChange)
                {
                    _SelectedSourceEffectIdx = -1;
                    _SelectedPropertyOverridesIdx = -1;
                    _SelectedCorrectionIdx = value;
                    RebuildEffectEditor();
                    OnPropertyChanged("SelectedSourceEffectIdx");
                    OnPropertyChanged("SelectedPropertyOverridesIdx");
                    OnPropertyChanged("SelectedCorrectionIdx");
                }
            }
        }
        private int _SelectedColorIdx = -1;
        /// <summary>
        /// Change-guarded. The value is stored even while rebuilds are disabled; only the editor
        /// rebuild is skipped.
        /// </summary>
        public int SelectedColorIdx
        {
            get
            {
                return _SelectedColorIdx;
            }
            set
            {
                if (value != _SelectedColorIdx)
                {
                    _SelectedColorIdx = value;
                    if (EnableFxSelectionChange)
                    {
                        RebuildEffectEditor();
                    }
                    OnPropertyChanged("SelectedColorIdx");
                }
            }
        }

        private int _SelectedSourceEffectIdx = -1;
        /// <summary>
        /// Unlike the correction setter, this stores the value and clears the other two selections
        /// even while rebuilds are disabled; only the rebuild is skipped.
        /// </summary>
        public int SelectedSourceEffectIdx
        {
            get
            {
                return _SelectedSourceEffectIdx;
            }
            set
            {
                _SelectedCorrectionIdx = -1;
                _SelectedPropertyOverridesIdx = -1;
                _SelectedSourceEffectIdx = value;
                if (EnableFxSelectionChange)
                {
                    RebuildEffectEditor();
                }
                OnPropertyChanged("SelectedCorrectionIdx");
                OnPropertyChanged("SelectedSourceEffectIdx");
            }
        }

        private int _SelectedPropertyOverridesIdx = -1;
        /// <summary>
        /// Follows the correction setter's rule: the selections are mutually exclusive, and the
        /// assignment is ignored while rebuilds are disabled.
        /// </summary>
        public int SelectedPropertyOverridesIdx
        {
            get
            { return _SelectedPropertyOverridesIdx; }
            set
            {
                if (EnableFxSelectionChange)
                {
                    _SelectedCorrectionIdx = -1;
                    _SelectedSourceEffectIdx = -1;
                    _SelectedPropertyOverridesIdx = value;
                    RebuildEffectEditor();
                    OnPropertyChanged("SelectedCorrectionIdx");
                    OnPropertyChanged("SelectedSourceEffectIdx");
                    OnPropertyChanged("SelectedPropertyOverridesIdx");
                }
            }
        }
        /// <summary>
        /// Always reads 0; setting it only raises the change notification.
        /// </summary>
        public int SelectedPropertyIdx
        {
            get
            { return 0; }
            set
            {
                OnPropertyChanged("SelectedPropertyIdx");
            }
        }
        private int _SelectedEffectIdx = -1;
        /// <summary>
        /// The value is always stored; the editor rebuild waits until selection changes are
        /// enabled.
        /// </summary>
        public int SelectedEffectIdx
        {
            get
            { return _SelectedEffectIdx; }
            set
            {
                _SelectedEffectIdx = value;
                if (EnableFxSelectionChange)
                {
                    RebuildEffectEditor();
                }
                OnPropertyChanged("SelectedEffectIdx");
            }
        }

        /// <summary>
        /// Chooses a stack and its matching effect collection. Effect mode uses FxEffects and
        /// Effects; otherwise the first non-negative of the correction, override and source-effect
        /// selections decides, falling back to source effects. The property effect then goes to the
        /// property editor and the chosen row's effect to the effect editor. In transition modes
        /// the clip's fade in or fade out goes to the transition editor.
        /// </summary>
        public void RebuildEffectEditor()
        {

            if (EffectEditor != null)
            {
                FxStackEffectsCollection col = IsEffectEditorMode
                                                    ? FxEffects
                                                    : SelectedCorrectionIdx >= 0 ? FxCorrections
                                                                    : SelectedPropertyOverridesIdx >= 0 ? FxPropertyOverrides
                                                                                        : FxSourceEffects;
                int index = IsEffectEditorMode
                                ? SelectedEffectIdx
                                : SelectedCorrectionIdx >= 0
                                    ? SelectedCorrectionIdx
                                    : SelectedPropertyOverridesIdx >= 0
                                        ? SelectedPropertyOverridesIdx
                                        : SelectedSourceEffectIdx;
                IEffectCollection col2 = IsEffectEditorMode ? Effects
                                            : SelectedCorrectionIdx >= 0 ? Corrections
                                                : SelectedPropertyOverridesIdx >= 0 ? PropertyOverrides
                                                                                    : SourceEffects;
                // In effect mode the index is clamped to the collection. With three effects, -1
                // becomes 0 and 5 becomes 2; 0 is kept even for an empty collection and then fails
                // the row check below.
                if (IsEffectEditorMode && col2 != null)
                {
                    if (index < 0 && col2.Count > 0)
                    {
                        index = 0;
                    }
                    else if (index > 0 && index >= col2.Count)
                    {
                        index = col2.Count - 1;
                    }

                    // When JalreVia.IsCustomEffect2DExist is set, the effect whose operator guid
                    // equals the fixed value is selected and the flag is cleared, so this happens
                    // once. Count - ii - 1 converts a collection position to a stack row because
                    // rows are reversed: with four effects, position 1 is row 2.
                    if (JalreVia.IsCustomEffect2DExist)
                    {
                        for (int ii = 0; ii < col2.Count; ++ii)
                        {
                            var property = col2[ii].GetProperty(col2[ii].Categories);
                            var operatorID = property.ID;
                            var opID = operatorID.Operator;
                            if (opID.Equals(new Guid("{8a8c3277-8305-464c-8ef8-579fbd725580}")))
                            {
                                index = (int)col2.Count - ii - 1;
                                break;
                            }
                        }
                        JalreVia.IsCustomEffect2DExist = false;
                    }
                }
                OperatorId id;
                int miter;
                EffectUsage eu;
                SourceCategories sc;
                // Whenever property rows exist in effect mode, the first property row's operator
                // is located in the clip's effects and loaded into the property editor.
                if (col2 == Effects && col2 != null && FxProperty.Count > 0
                    && FxProperty.GetEffectIDIdx(0, out id, out miter, out eu, out sc))
                {
                    int idx = -1;
                    idx = EffectCollectionHandler.FindOperatorPos(this.GetParentTrack(), Source.As<IBaseClip>(), id, miter, sc);
                    EditEffect(col2[idx], PropertyEditor);
                }
                if (col2 != null && index >= 0 && col.Count > index)
                {
                    OperatorId id2;
                    int miter2;
                    EffectUsage eu2;
                    SourceCategories sc2;
                    if (col.GetEffectIDIdx(index, out id2, out miter2, out eu2, out sc2))
                    {
                        int idx;
                        // Correction-side collections are searched on the source, while effects
                        // are searched on the clip within its parent track.
                        if (col2 == Corrections || col2 == SourceEffects || col2 == PropertyOverrides)
                        {
                            idx = EffectCollectionHandler.FindOperatorPos(Source, id2, miter2, eu2, sc2);
                        }
                        else
                        {
                            idx = EffectCollectionHandler.FindOperatorPos(this.GetParentTrack(), Source.As<IBaseClip>(), id2, miter2, sc2);
                        }
                        // Reloading is skipped when the editor already shows the same object,
                        // which keeps the editor's current state.
                        if (idx >= 0 && (EffectEditor.TheEffect == null || col2[idx].ObjectId != EffectEditor.TheEffect.ObjectId))
                        {
                            EditEffect(col2[idx], EffectEditor);
                        }
                    }
                }
                else
                {
                    // A missing collection or an out-of-range selection clears the effect editor.
                    EditEffect(null, EffectEditor);
                }

                // Transition modes load the clip's fade in or fade out from the parent track;
                // without a clip, the transition editor is cleared.
                if (IsTransitionInMode)
                {
                    if (_iClip != null)
                    {
                        ITransition fadeIn = _ParentTrack.GetFadeIn(_ParentTrack.GetClipIndex(_iClip.ObjectId));
                        EditTransition(fadeIn);
                    }
                    else
                    {
                        EditTransition(null);
                    }
                }
                if (IsTransitionOutMode)
                {
                    if (_iClip != null)
                    {
                        ITransition fadeOut = _ParentTrack.GetFadeOut(_ParentTrack.GetClipIndex(_iClip.ObjectId));
                        EditTransition(fadeOut);
                    }
                    else
                    {
                        EditTransition(null);
                    }
                }
                RefreshEffectEditor();
            }
        }

        /// <summary>
        /// Rebuilds the stacks and raises the panel visibility flags that depend on their contents.
        /// </summary>
        protected void RefreshEffects()
        {
            RebuildFxStack();
            OnPropertyChanged("ShowingFxStack");
            OnPropertyChanged("ShowingEffectsPanel");
            OnPropertyChanged("HasEffect");
        }
        #endregion

        /// <summary>
        /// Row clicks in a stack become selection changes, which in turn rebuild the editor.
        /// </summary>
        private void FxEffects_EditEffect(int obj)
        {
            SelectedEffectIdx = obj;
        }
        private void FxProperty_EditEffect(int obj)
        {
            SelectedPropertyIdx = 0;
        }

        private void FxSourceEffects_EditEffect(int obj)
        {
            SelectedSourceEffectIdx = obj;
        }
        private void FxCorrections_EditEffect(int obj)
        {
            SelectedCorrectionIdx = obj;
        }
        #endregion
        #endregion
        #endregion

        #region Pan and Zoom

        IPanZoomModel _panZoomModel;
        public IPanZoomModel M_PanZoomModel
        {
            get { return _panZoomModel; }
        }

        #endregion

        #region 360

        IPanZoomModel _Video360Model;
        public IPanZoomModel M_Video360Model
        {
            get { return _Video360Model; }
        }

        #endregion //360

        #region EffectsLibrary

        /// <summary>
        /// Category tables read by ResetEffectDescription. Each entry of the category and
        /// transition lists is itself a list whose first element is the name.
        /// </summary>
        public ArrayList FxTransitionsList;
        public ArrayList FxTransitionsAddon;
        public ArrayList FxCategoriesList;
        public ArrayList FxCategoriesAddon;
        public ArrayList FxCategoriesMyEffectCompositions;

        private DispatcherTimer _hoverTimer;
        /// <summary>
        /// Library whose hover started the timer; it is cleared each time the timer fires.
        /// </summary>
        private IMediaLibraryModel _hoverLibrary;
        /// <summary>
        /// Fires once, 250 ms after the last hover change. The hovered filter, transition or
        /// composition is added as a simulation (bCommit false), so the preview shows it before any
        /// commit. When nothing addable is hovered, a running simulation is cancelled.
        /// </summary>
        private void OnHoverTimerUp(object sender, EventArgs e)
        {
            _hoverTimer.Stop();
            bool bStopSimulation = true;

            if (_hoverLibrary != null && _hoverLibrary.HoverRecord != uint.MaxValue)
            {
                var dbObject = _hoverLibrary.GetDbObject(_hoverLibrary.HoverRecord);
                if (dbObject.Record.AssetType == AssetDbHelper.GetTypeId("Filter"))
                {
                    AddEffectImpl(dbObject, false);
                    bStopSimulation = false;
                }
                else if (dbObject.Record.AssetType == AssetDbHelper.GetTypeId("Transition"))
                {
                    AddTransitionImpl(dbObject, false);
                    bStopSimulation = false;
                }
                else if (dbObject.Record.AssetType == AssetDbHelper.GetTypeId(EffectCompositionModel.AssetTypeString))
                {
                    AddEffectListImpl(dbObject, false);
                    bStopSimulation = false;
                }
            }
            _hoverLibrary = null;
            if (bStopSimulation && _SimulatingAddEffect)
            {
                CommandSequence.CancelSimulation();
                _SimulatingAddEffect = false;
            }
        }

        /// <summary>
        /// Leaving the library stops a pending hover, clears the description and cancels any
        /// running preview simulation.
        /// </summary>
        public void OnEffectLibMouseLeave()
        {
            if (_hoverTimer != null)
                _hoverTimer.Stop();
            ResetEffectDescription();
            if (_SimulatingAddEffect)
            {
                CommandSequence.CancelSimulation();
                _SimulatingAddEffect = false;
            }
        }

        public string CurretEffectName
        {
            get { return _CurretEffectName; }
            set
            {
                _CurretEffectName = value;
                OnPropertyChanged("CurretEffectName");
            }
        }
        private string _CurretEffectName;

        public string CurretEffectDescription
        {
            get { return _CurretEffectDescription; }
            set
            {
                _CurretEffectDescription = value;
                OnPropertyChanged("CurretEffectDescription");
            }
        }
        private string _CurretEffectDescription;

        /// <summary>
        /// 清空当前悬浮窗
        /// </summary>
        private void ResetEffectDescription()
        {
            // Clears the hover text, then in effect or transition mode shows the remembered
            // category's text instead. In the category and transition lists each entry holds the
            // name at 0 and the description at 1. The compositions list holds the name at 0 and
            // the description at 3. Other modes return with the text cleared.
            CurretEffectName = "";
            CurretEffectDescription = "";
            ArrayList arrayList = null;
            if (IsEffectEditorMode)
            {
                arrayList = FxCategoriesList;
            }
            else if (IsTransitionOutMode || IsTransitionInMode)
            {
                arrayList = FxTransitionsList;
            }
            else
            {
                return;
            }
            if (!string.IsNullOrEmpty(this._CurrentCategory))
            {
                if (arrayList != null)
                {
                    foreach (ArrayList al in arrayList)
                    {
                        if (this._CurrentCategory == al[0] as string)
                        {
                            CurretEffectName = al[0] as string;
                            if (al.Count > 1)
                            {
                                CurretEffectDescription = al[1] as string;
                            }
                            return;
                        }
                    }
                }
                if (FxCategoriesMyEffectCompositions != null)
                {
                    if (FxCategoriesMyEffectCompositions[0] as string == this._CurrentCategory)
                    {
                        CurretEffectName = FxCategoriesMyEffectCompositions[0] as string;
                        if (FxCategoriesMyEffectCompositions.Count > 3)
                        {
                            CurretEffectDescription = FxCategoriesMyEffectCompositions[3] as string;
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Reacts to HoverRecord only; uint.MaxValue means nothing is hovered and changes nothing.
        /// A filter or transition takes its text from the effect manager's operator description,
        /// resolving a preset sub record to its parent effect record. A composition's text is built
        /// from its comment, creation date and effect names. Either way the hover timer restarts,
        /// so a preview starts only after the pointer rests.
        /// </summary>
        private void EffectsLibrary_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HoverRecord")
            {

                IMediaLibraryModel library = sender as IMediaLibraryModel;

                uint hoverIndex = library.HoverRecord;

                if (hoverIndex != uint.MaxValue)
                {
                    IDbObject dbObject = library.GetDbObject(hoverIndex);
                    if (dbObject.Record.AssetType == AssetDbHelper.GetTypeId("Filter") || dbObject.Record.AssetType == AssetDbHelper.GetTypeId("Transition"))
                    {
                        var fxRec = dbObject.Record as DbFxRecord;
                        if (fxRec == null)
                        {
                            var subRec = dbObject.Record as DbSubRecord;
                            if (subRec != null)
                            {
                                fxRec = subRec.SuperRecord as DbFxRecord;
                            }
                        }
                        bool bDoneDescrption = false;
                        if (fxRec != null)
                        {
                            OperatorId id = new OperatorId(fxRec.EngineGuid, fxRec.EffectGuid, fxRec.UIGuid);
                            IEffectManager effMgr = PublicInterface.Get<IEffectManager>();;
                            if (effMgr != null)
                            {
                                IOperatorTypeDescription opTypeDesc = effMgr.GetOperatorTypeDescription(id);
                                if (opTypeDesc != null)
                                {
                                    {
                                        CurretEffectName = opTypeDesc.name;
                                        CurretEffectDescription = opTypeDesc.description;
                                        bDoneDescrption = true;
                                    }
                                }
                            }
                        }
                        if (bDoneDescrption == false)
                        {
                            ResetEffectDescription();
                        }
                        _hoverLibrary = library;
                        // The timer is created lazily on the application dispatcher at Send
                        // priority and then reused. Stopping before starting restarts the full 250
                        // ms wait on each hover change.
                        if (_hoverTimer == null)
                        {
                            _hoverTimer = new DispatcherTimer(DispatcherPriority.Send, Application.Current.Dispatcher);
                            _hoverTimer.Interval = TimeSpan.FromMilliseconds(250);
                            _hoverTimer.Tick += OnHoverTimerUp;
                        }
                        _hoverTimer.Stop();
                        _hoverTimer.Start();
                    }
                    else if (dbObject.Record.AssetType == AssetDbHelper.GetTypeId(EffectCompositionModel.AssetTypeString))
                    {
                        CurretEffectName = dbObject.Record.DisplayName;
                        string strDescrption = dbObject.Record.Comment + "\r";
                        strDescrption += Application.Current.Resources["MediaEditor.EffectComposition.Created"]?.ToString() + dbObject.Record.ModificationTime.ToShortDateString();
                        List<string> strNameList = EffectCompositionModel.EffectNamesFromDBItem(dbObject.Record.Guid);
                        if ((strNameList != null) && (strNameList.Count > 0))
                        {
                            strDescrption += "\r";
                            strDescrption += Application.Current.Resources["MediaEditor.EffectComposition.Effects"]?.ToString();

                            // Joins the names with ", ": [A, B, C] becomes "A, B, C", and a single
                            // name is appended on its own.
                            for (int ii = 0; ii < strNameList.Count - 1; ++ii)
                            {
                                strDescrption += strNameList[ii] + ", ";
                            }
                            strDescrption += strNameList[strNameList.Count - 1];
                        }
                        CurretEffectDescription = strDescrption;
                        _hoverLibrary = library;
                        if (_hoverTimer == null)
                        {
                            _hoverTimer = new DispatcherTimer(DispatcherPriority.Send, Application.Current.Dispatcher);
                            _hoverTimer.Interval = TimeSpan.FromMilliseconds(250);
                            _hoverTimer.Tick += OnHoverTimerUp;
                        }
                        _hoverTimer.Stop();
                        _hoverTimer.Start();
                    }
                    else
                    {
                        ResetEffectDescription();
                    }
                }
            }
        }

        private void EffectLibrary_SelectionModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Executing an item cancels a pending hover preview.
        /// </summary>
        private void EffectsLibrary_BrowserItemExecute(object sender, BrowserItemExecuteEventArgs e)
        {
            if (_hoverTimer != null)
                _hoverTimer.Stop();
        }

        /// <summary>
        /// A tap commits the add (bCommit true) for filters, transitions and compositions, but only
        /// while the effect library is shown. The pending hover timer is stopped first so no
        /// preview follows the commit.
        /// </summary>
        private void EffectsLibrary_BrowserItemTapped(object sender, BrowserItemTappedEventArgs e)
        {
            if (_hoverTimer != null)
                _hoverTimer.Stop();

            if (ShowEffectLibrary == false)
                return;

            IDbObject clicked = e.TappedDbObject;
            if (clicked != null)
            {
                if (clicked.Record.AssetType == AssetDbHelper.GetTypeId("Filter"))
                {
                    AddEffectImpl(clicked, true);
                }
                else if (clicked.Record.AssetType == AssetDbHelper.GetTypeId("Transition"))
                {
                    AddTransitionImpl(clicked, true);
                }
                else if (clicked.Record.AssetType == AssetDbHelper.GetTypeId(EffectCompositionModel.AssetTypeString))
                {
                    AddEffectListImpl(clicked, true);
                }
            }
        }

        #region IMediaEditorSubEditorModel EffectsLibraries

        public IMediaLibraryModel M_EffectLib;
        private SelectionModel<uint> M_EffectLib_SelectionModel;

        #endregion

        public virtual void RebuildFxCategories()
        {
        }

        /// <summary>
        /// Null clears the search pattern. A filter or transition category searches its deepest
        /// selected sub-category's group path, exactly or as a prefix, while a composition category
        /// lists all compositions. Both non-null paths refresh the library view immediately, and
        /// ShowEffectLibrary is raised on every path.
        /// </summary>
        private void SetFXLibraryFilter(Braveren.RenroTia.EditorComponents.MovieEditorComponents.EffectCategory effectCategory)
        {
            if (effectCategory == null)
            {
                M_EffectLib.CurrentViewFilter.SearchPattern = null;
            }
            else
            {
                if (effectCategory.AssetType == AssetDbHelper.GetTypeId("Filter") || effectCategory.AssetType == AssetDbHelper.GetTypeId("Transition"))
                {
                    string path = effectCategory.Path;
                    var targetCategory = effectCategory;
                    // Descends while a sub-category is selected, so the filter targets the most
                    // specific group the user picked.
                    while (targetCategory != null && targetCategory.SelectedSubCategory != null
                            && targetCategory.IsSubCategorySelected == true)
                    {
                        targetCategory = targetCategory.SelectedSubCategory;
                        path = targetCategory.Path;
                    }
                    // For example, path Color/Tone gives "effectgroup:exact:Color/Tone" OR
                    // "effectgroup:starts:Color/Tone/". The trailing slash matches only groups
                    // below Color/Tone, not siblings such as Color/Toner.
                    string newPattern = "\"effectgroup:exact:" + path + "\" OR \"effectgroup:starts:" + path + "/\"";
                    // Choosing the group that is already filtered, or a category without a path,
                    // clears the filter instead, so a second click toggles it off.
                    if (newPattern == M_EffectLib.CurrentViewFilter.SearchPattern || string.IsNullOrEmpty(path))
                    {
                        SetFXLibraryFilter(null);
                        return;
                    }
                    else
                    {
                        M_EffectLib.CurrentViewFilter.SearchPattern = newPattern;
                        M_EffectLib.ItemDisplayOptions = ItemDisplayOptions.ShowItemMetaData;
                        M_EffectLib.SortKey = BrowserSortKey.Name;
                        // The type mask follows the mode: filters in effect mode, transitions in
                        // transition mode, and the constructor's mask is left as it was otherwise.
                        if (IsEffectEditorMode)
                        {
                            M_EffectLib.CurrentViewFilter.MediaTypeMask = new AssetTypeSet(AssetDbHelper.GetTypeId("Filter"));
                        }
                        else if (IsTransitionInOrOutMode)
                        {
                            M_EffectLib.CurrentViewFilter.MediaTypeMask = new AssetTypeSet(AssetDbHelper.GetTypeId("Transition"));
                        }
                            M_EffectLib.CurrentViewFilter.RequiredStatusFlags = Braveren.TaltaNia.AssetDb.DbRecordStatusFlags.KnownFxType;
                    }
                }
                else if (effectCategory.AssetType == AssetDbHelper.GetTypeId(EffectCompositionModel.AssetTypeString))
                {
                    M_EffectLib.CurrentViewFilter.SearchPattern = "";
                    M_EffectLib.ItemDisplayOptions = ItemDisplayOptions.ShowDisplayNameAsTooltip;
                    M_EffectLib.SortKey = BrowserSortKey.None;
                    M_EffectLib.CurrentViewFilter.MediaTypeMask = new AssetTypeSet(AssetDbHelper.GetTypeId(EffectCompositionModel.AssetTypeString));
                    M_EffectLib.CurrentViewFilter.RequiredStatusFlags = DbRecordStatusFlags.None;
                }
                M_EffectLib.IsUpdateViewEnabled = true;
                M_EffectLib.UpdateDbViewImmediate();
            }

            OnPropertyChanged("ShowEffectLibrary");
        }
        protected virtual void SetEffectLibFilter()
        {

        }

        /// <summary>
        /// Hidden whenever the library view is empty. Outside effect and transition modes it
        /// follows the quick effects panel; inside them it is shown while a search pattern is set,
        /// that is, after a category was chosen.
        /// </summary>
        public bool ShowEffectLibrary
        {
            get
            {
                if (M_EffectLib.AssetRecordView.Count > 0)
                {
                    if (!IsEffectEditorMode && !IsTransitionOutMode && !IsTransitionInMode)
                        return ShowingQuickEffects;
                    return M_EffectLib.CurrentViewFilter.SearchPattern != null;
                }
                return false;
            }
        }

        /// <summary>
        /// In effect mode the stack shows whenever effects exist. Other modes also need the quick
        /// effects panel open or its command state set.
        /// </summary>
        public bool ShowingFxStack
        {
            get
            {
                if (IsEffectEditorMode)
                    return (Effects != null && Effects.Count > 0);
                return SourceEffects != null && SourceEffects.Count > 0 && (ShowingQuickEffects || _QuickEffectsCommand.State);
            }
        }

        public bool ShowingPropertyPanel
        {
            get
            {
                if (IsEffectEditorMode == false)
                    return false;
                return FxProperty != null && FxProperty.Count > 0;
            }
        }

        public bool ShowingEffectsPanel
        {
            get
            {
                if (IsEffectEditorMode == true)
                    return FxEffects != null && FxEffects.Count > 0;
                else
                    return FxSourceEffects != null && FxSourceEffects.Count > 0;
            }
        }
        #endregion

        #region Compact effect library

        /// <summary>
        /// Applies only while the compact library is toggled on. The effect flags combine the mode
        /// with the category: effect mode on a Source clip yields Editor | Source, while another
        /// mode on a generator yields InTransition | OutTransition | Generator.
        /// </summary>
        protected void UpdateCompactLibrary()
        {
            if (_ShowCompactLibraryCommand.State && M_CompactLibrary != null)
            {
                M_CompactLibrary.LibraryModel.CurrentViewFilter.MediaTypeMask = new AssetTypeSet(AssetDbHelper.GetTypeId("Filter"));
                M_CompactLibrary.LibraryModel.CurrentViewFilter.EffectFlags =
                    (IsEffectEditorMode ? DbEffectTypeFlags.Editor : DbEffectTypeFlags.InTransition | DbEffectTypeFlags.OutTransition) |
                        ((EffectCategories == SourceCategories.Source) ? DbEffectTypeFlags.Source : DbEffectTypeFlags.Generator);
            }
        }


        public IRichLibraryModel M_CompactLibrary;
        private SelectionModel<uint> M_CompactLibrary_SelectionModel;

        private StateModelCommand _ShowCompactLibraryCommand;
        public ICommand ShowCompactLibraryCommand
        {
            get { return _ShowCompactLibraryCommand; }
        }
        /// <summary>
        /// Flips the compact library toggle and reapplies its filter for the current mode.
        /// </summary>
        public void ShowCompactLibraryCommandExecute(object Parameter)
        {
            _ShowCompactLibraryCommand.State = !_ShowCompactLibraryCommand.State;
            UpdateCompactLibrary();
        }

        private bool _ShowingQuickEffects;
        /// <summary>
        /// Change-guarded. The library and stack visibility flags are re-raised as well, because
        /// both depend on this value outside effect mode.
        /// </summary>
        public bool ShowingQuickEffects
        {
            get { return _ShowingQuickEffects; }
            set
            {
                if (value != _ShowingQuickEffects)
                {
                    _ShowingQuickEffects = value;
                    OnPropertyChanged("ShowingQuickEffects");
                    OnPropertyChanged("ShowEffectLibrary");
                    OnPropertyChanged("ShowingFxStack");
                }
            }
        }

        /// <summary>
        /// Turns both the command state and the panel off, so ShowingFxStack can become false
        /// outside effect mode.
        /// </summary>
        protected void ResetQuickEffects()
        {
            _QuickEffectsCommand.State = false;
            ShowingQuickEffects = false;
            OnPropertyChanged("ShowingFxStack");
        }

        private StateModelCommand _QuickEffectsCommand;
        public ICommand QuickEffectsCommand
        {
            get { return _QuickEffectsCommand; }
        }
        /// <summary>
        /// Opening quick effects first drops any correction selection, which rebuilds the editor
        /// away from that correction.
        /// </summary>
        public void QuickEffectsCommandExecute(object Parameter)
        {
            if (SelectedCorrectionIdx >= 0)
            {
                SelectedCorrectionIdx = -1;
            }
            ShowingQuickEffects = true;
            _QuickEffectsCommand.State = true;
            OnPropertyChanged("ShowingFxStack");
        }

        #endregion

        #region Effect adding/removing

        /// <summary>
        /// True while a hover preview is running; when the hover ends, the preview is undone
        /// through CommandSequence.CancelSimulation.
        /// </summary>
        protected bool _SimulatingAddEffect;
        protected bool _UserInvokedAddEffect;
        protected bool _bAddEffect;
        protected AddEffectType _addEffectType;
        /// <summary>
        /// Resolves the effect record, taking a preset sub record's parent effect record and the
        /// first element of its sub id path as the preset id, which is 0 otherwise. The operator id
        /// is then built from the engine, effect and UI guids. Records that resolve to no effect
        /// record are ignored.
        /// </summary>
        private void AddEffectImpl(IDbObject dbo, bool bCommit)
        {
            int presetid = 0;

            var effectRecord = dbo.Record as DbFxRecord;
            if (effectRecord == null)
            {
                var subRecord = dbo.Record as DbSubRecord;
                if (subRecord != null)
                {
                    effectRecord = subRecord.SuperRecord as DbFxRecord;
                    if (subRecord.SubIdPath.Length > 0)
                        presetid = subRecord.SubIdPath[0];
                }
            }

            if (effectRecord != null)
            {
                OperatorId op = new OperatorId(effectRecord.EngineGuid, effectRecord.EffectGuid, effectRecord.UIGuid);
                AddEffectImpl(op, presetid, bCommit);
            }
        }

        /// <summary>
        /// A commit ends the preview state and resets the library: in effect mode the categories
        /// and filter are reset, otherwise quick effects are closed. The subclass's AddEffect then
        /// performs the actual add or simulation.
        /// </summary>
        private void AddEffectImpl(OperatorId effectId, int presetid, bool bCommit)
        {
            _SimulatingAddEffect = !bCommit;

            if (bCommit)
            {
                if (IsEffectEditorMode)
                {
                    RebuildFxCategories();
                    SetFXLibraryFilter(null);
                }
                else
                {
                    ShowingQuickEffects = false;
                }
            }

            _UserInvokedAddEffect = true;
            AddEffect(effectId, presetid, bCommit);
        }

        protected abstract void AddEffect(OperatorId effectId, int presetid,
                                        bool bCommit);

        /// <summary>
        /// Resolves the record the same way as AddEffectImpl, but null records and empty guids are
        /// rejected first, and a commit resets the library in transition modes instead.
        /// </summary>
        private void AddTransitionImpl(IDbObject dbo, bool bCommit)
        {
            if (dbo == null || dbo.Record.Guid == System.Guid.Empty)
                return;

            int presetid = 0;

            var effectRecord = dbo.Record as DbFxRecord;
            if (effectRecord == null)
            {
                var subRecord = dbo.Record as DbSubRecord;
                if (subRecord != null)
                {
                    effectRecord = subRecord.SuperRecord as DbFxRecord;
                    if (subRecord.SubIdPath.Length > 0)
                        presetid = subRecord.SubIdPath[0];
                }
            }

            if (effectRecord != null)
            {
                OperatorId op = new OperatorId(effectRecord.EngineGuid, effectRecord.EffectGuid, effectRecord.UIGuid);

                _SimulatingAddEffect = !bCommit;
                if (bCommit)
                {
                    if (IsTransitionInOrOutMode)
                    {
                        RebuildFxCategories();
                        SetFXLibraryFilter(null);
                    }
                    else
                    {
                        ShowingQuickEffects = false;
                    }
                }
                AddTransition(op, presetid, bCommit);
            }
        }

        /// <summary>
        /// Compositions are added by their record guid, and the add is passed to AddEffectList with
        /// the same simulate-or-commit flag.
        /// </summary>
        private void AddEffectListImpl(IDbObject dbo, bool bCommit)
        {
            if (dbo != null && dbo.Record.Guid != System.Guid.Empty)
            {
                _SimulatingAddEffect = !bCommit;
                if (bCommit)
                {
                    if (IsEffectEditorMode)
                    {
                        RebuildFxCategories();
                        SetFXLibraryFilter(null);
                    }
                    else
                    {
                        ShowingQuickEffects = false;
                    }
                }
                _UserInvokedAddEffect = true;
                AddEffectList(dbo.Record.Guid, bCommit);
            }
        }

        protected virtual void AddTransition(OperatorId effectId, int presetid, bool bCommit)
        {
        }
        protected virtual void AddEffectList(Guid dbEffectListGuid, bool bCommit)
        {
        }

        #endregion

        /// <summary>
        /// True only when the parent is a MediaEditorModel whose context navigation is a library or
        /// navigation model.
        /// </summary>
        public bool CanShowInfo
        {
            get
            {
                MediaEditorModel parent = ParentModel as MediaEditorModel;
                return (parent != null && (parent.ContextNavigationModel is IMediaLibraryModel || parent.ContextNavigationModel is IContextNavigationModel));
            }
        }

        public virtual bool ShowVAswitch
        {
            get
            {
                return false;
            }
        }

        #region PanoramaView
        /// <summary>
        /// Single panorama control model shared by the view; the constructor disables it and
        /// subscribes to its property changes.
        /// </summary>
        private EditorCanvasContentControlModel _contentControlModel = new EditorCanvasContentControlModel();

        public EditorCanvasContentControlModel ContentControlModel
        {
            get { return _contentControlModel; }
        }

        #region FastTravel

        bool _isPanAndZoomEditorEnable = true;
        /// <summary>
        /// Change-guarded; toggling the pan-zoom or 360 editor lets subclasses update the transport
        /// player, which does nothing in the base.
        /// </summary>
        public bool IsPanAndZoomEditorEnable
        {
            get { return _isPanAndZoomEditorEnable; }
            set
            {
                if (_isPanAndZoomEditorEnable != value)
                {
                    _isPanAndZoomEditorEnable = value;
                    UpdateTransportPlayer();
                    OnPropertyChanged("IsPanAndZoomEditorEnable");
                }
            }
        }

        bool _isVideo360EditorEnable = true;
        public bool IsVideo360EditorEnable
        {
            get { return _isVideo360EditorEnable; }
            set
            {
                if (_isVideo360EditorEnable != value)
                {
                    _isVideo360EditorEnable = value;
                    UpdateTransportPlayer();
                    OnPropertyChanged("IsVideo360EditorEnable");
                }
            }

        }

        //yaw
        private double GetPan(double value, double x, double min, double max)
        {
            // Moves yaw by 0.2 per unit of horizontal input and wraps around the range instead of
            // clamping. With a range of -180..180, 170 plus an input of 100 gives 190, which wraps
            // to 190 - 180 - 180 = -170. Likewise -175 with an input of -50 gives -185, which
            // wraps to 180 - 5 = 175.
            double speed = 0.2;
            double newResult = value + x * speed;
            if (newResult > max)
            {
                newResult = newResult - max + min;
            }
            else if (newResult < min)
            {
                newResult = max + (newResult - min);
            }

            return newResult;
        }

        //pitch
        private double GetTilt(double value, double y, double min, double max)
        {
            // Moves pitch by 0.1 per unit of vertical input and clamps it: 80 plus an input of 200
            // gives 100, clamped to a maximum of 90.
            double speed = 0.1;
            double newResult = value + y * speed;

            return Math.Max(Math.Min(newResult, max), min);
        }

        //fov
        private double GetFov(double value, double angle, double min, double max)
        {
            // The field of view changes by the unscaled angle and is clamped to its range.
            double newResult = value + angle;
            return Math.Max(Math.Min(newResult, max), min);
        }

        #endregion

        protected enum AddEffectType
        {
            Normal = 0,
            Panorama,
        }

        /// <summary>
        /// When the panorama control reports new parameters outside effect mode, the control is
        /// disabled. Otherwise the panorama effect's ranges and current values are read back, the
        /// input deltas are applied to pan, tilt and field of view, and the three results are
        /// written as keyframes at the player position. A CheckPanoramaViewEffect request
        /// re-evaluates whether the control should be enabled.
        /// </summary>
        void OnContentControlModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //PanoramaView
            if (e.PropertyName == "EditorCanvasContentControlParameter")
            {
                if (Effects == null)
                    return;

                if (IsEffectMode() == false)
                {
                    ContentControlModel.IsEnable = false;
                    return;
                }
                //PanoramaView
                var panoramaView = GetPanoramaViewEffect();
                if (panoramaView != null)
                {
                    // Despite its name, trackIndex holds the clip's index within the track, which
                    // GetDuration takes to return the clip's duration.
                    uint trackIndex = _ParentTrack.GetClipIndex(_iClip.ObjectId);
                    double trackDuration = _ParentTrack.GetDuration(trackIndex);
                    AnalyticalEffectXML(panoramaView.GetProperty(panoramaView.Categories).XML, panoramaView.GetProperty(panoramaView.Categories), trackDuration);

                    double newPen = GetPan(ContentControlModel.Pan,
                        ContentControlModel.Horizontal, ContentControlModel.MinPan, ContentControlModel.MaxPan);
                    double newTilt = GetTilt(ContentControlModel.Tilt,
                        ContentControlModel.Vertical, ContentControlModel.MinTilt, ContentControlModel.MaxTilt);
                    double newFov = GetFov(ContentControlModel.Fov,
                        ContentControlModel.Angle, ContentControlModel.MinFov, ContentControlModel.MaxFov);

                    OperatorInterpolationAction[] actions = CreatePanoramaViewEffectActions(newPen,
                        newTilt,
                        newFov);
                    EffectParametersCommand(panoramaView, actions);
                }
            }
            else if (e.PropertyName == "CheckPanoramaViewEffect")
            {
                if (Effects != null)
                {
                    CheckEffectEditorMode();
                }
                else
                {
                    ContentControlModel.IsEnable = false;
                }
            }

        }

        /// <summary>
        /// Performs the same parent test as the IsEffectEditorMode getter, written out directly.
        /// </summary>
        bool IsEffectMode()
        {
            return ((ParentModel != null) && (ParentModel is MediaEditorModel) == true &&
                     (ParentModel as MediaEditorModel).IsEffectEditorMode == true);
        }

        /// <summary>
        /// Enables the control in effect mode when a panorama effect exists and leaves it unchanged
        /// when none exists. Outside effect mode the control is disabled.
        /// </summary>
        void CheckEffectEditorMode()
        {
            if (IsEffectMode())
            {
                if ((GetPanoramaViewEffect() != null))
                {
                    if (ContentControlModel.IsEnable == false) //Temporary solution
                        ContentControlModel.IsEnable = true;
                }
            }
            else
            {
                ContentControlModel.IsEnable = false;
            }
        }

        /// <summary>
        /// Reads each child of the Property node to set the ranges and static values, and sets the
        /// operator's duration to the clip's. Pan, tilt and field of view are then overwritten with
        /// the parameters' interpolated values at the player position. A value that cannot be
        /// interpolated falls back to 0, 0 or 120 respectively, replacing the XML value.
        /// </summary>
        void AnalyticalEffectXML(XmlDocument xmlDoc, IOperatorProperty IOp, double duration)
        {
            if (xmlDoc == null || IOp == null)
                return;

            XmlNode node = xmlDoc.SelectSingleNode("Property");
            foreach (XmlNode childNode in node.ChildNodes)
            {
                GetEffectParameter(childNode);
            }
            IOp.Duration = (MTime)duration;

            double ipen = 0, itilt = 0, ifov = 120;
            GetValue(IOp, 0, GetCurrentPlayerPos(), ref ipen);
            GetValue(IOp, 1, GetCurrentPlayerPos(), ref itilt);
            GetValue(IOp, 2, GetCurrentPlayerPos(), ref ifov);

            ContentControlModel.Pan = ipen;
            ContentControlModel.Tilt = itilt;
            ContentControlModel.Fov = ifov;
        }


        /// <summary>
        /// Returns false and leaves value unchanged when the parameter index is out of range or the
        /// interpolated value is not a double.
        /// </summary>
        bool GetValue(IOperatorProperty property, int paramIndex, MTime position, ref double value)
        {
            if (property.Parameters == null || property.Parameters.Count <= paramIndex)
            {
                return false;
            }

            var parameter = property.Parameters[paramIndex];
            if ((parameter.InterpolatedValue(position) is TypedParameterValue<double>) == false)
            {
                return false;
            }
            TypedParameterValue<double> val = parameter.InterpolatedValue(position) as TypedParameterValue<double>;
            value = val.Value;
            return true;
        }

        //的到转化后的结果
        private double ConvertStringToDouble(string str)
        {
            // Parses with en-US number rules regardless of the user's culture, so a decimal point
            // is always read as one. Unparsable text gives 0; for example "12.5" gives 12.5 and
            // "abc" gives 0.
            double result;
            if (Double.TryParse(str, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo("en-US"), out result))
            {
                return result;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Parameter id 0 is pan, 1 is tilt and 2 is field of view, matching the keyframe parameter
        /// ids. Each sets min, max and value, and other ids are ignored. The id, min, max and value
        /// attributes are read without checks.
        /// </summary>
        void GetEffectParameter(XmlNode xml)
        {
            if (xml == null)
                return;

            if (xml.Attributes["id"].Value == "0")
            {
                ContentControlModel.MinPan = ConvertStringToDouble(xml.Attributes["min"].Value);
                ContentControlModel.MaxPan = ConvertStringToDouble(xml.Attributes["max"].Value);
                ContentControlModel.Pan = ConvertStringToDouble(xml.Attributes["value"].Value);
            }
            else if (xml.Attributes["id"].Value == "1")
            {
                ContentControlModel.MinTilt = ConvertStringToDouble(xml.Attributes["min"].Value);
                ContentControlModel.MaxTilt = ConvertStringToDouble(xml.Attributes["max"].Value);
                ContentControlModel.Tilt = ConvertStringToDouble(xml.Attributes["value"].Value);
            }
            else if (xml.Attributes["id"].Value == "2")
            {
                ContentControlModel.MinFov = ConvertStringToDouble(xml.Attributes["min"].Value);
                ContentControlModel.MaxFov = ConvertStringToDouble(xml.Attributes["max"].Value);
                ContentControlModel.Fov = ConvertStringToDouble(xml.Attributes["value"].Value);
            }
        }


        //寻找PanoramaView效果
        IEffect GetPanoramaViewEffect()
        {
            // Returns the first effect whose operator guid equals the fixed value. When no effect
            // matches, the loop index reaches Count, which yields null.
            if (Effects != null)
            {
                int count = 0;
                for (count = 0; count < Effects.Count; count++)
                {
                    var property = Effects[count].GetProperty(Effects[count].Categories);
                    if (property != null)
                    {
                        var operatorID = property.ID;
                        var opID = operatorID.Operator;
                        if (opID.Equals(new Guid("{DE117428-A3E9-4BC8-A446-1DD8DB62B986}")))
                        {
                            break;
                        }
                    }
                }

                if (count < Effects.Count)
                {
                    return Effects[count];
                }
            }

            return null;
        }


        /// <summary>
        /// Reads the position from the parent's current sub-editor when it is a ClipEditorAVModel;
        /// otherwise the position is zero and keyframes land at the start.
        /// </summary>
        MTime GetCurrentPlayerPos()
        {
            MTime pos = MTime.Zero;
            var mediaEditorModel = ParentModel as MediaEditorModel;
            if (mediaEditorModel != null)
            {
                var editorModel = mediaEditorModel.SubEditorModel as ClipEditorAVModel;
                if (editorModel != null)
                {
                    pos = editorModel.Position;
                }
            }
            return pos;
        }

        /// <summary>
        /// Returns the source's frame length at time zero, or zero without video info; the keyframe
        /// command uses it as its snap tolerance.
        /// </summary>
        MTime GetFrameLength()
        {
            IResolution res = null;
            if (Source != null)
                res = Source.As<IResolution>();

            VideoSourceInfo info;
            if (res != null && res.GetVideoSourceInfo(MTime.Zero, out info))
            {
                return info.VideoFormat.FrameLength;
            }
            return MTime.Zero;
        }

        //creat action
        OperatorInterpolationAction[] CreatePanoramaViewEffectActions(double pan, double tilt, double fov)
        {
            // Builds three insert-keyframe actions at the same player position: parameter 0 gets
            // pan, 1 gets tilt and 2 gets field of view.
            OperatorInterpolationAction[] actions = new OperatorInterpolationAction[3];
            for (int i = 0; i < 3; i++)
            {
                actions[i].type = OperatorInterpolationActionType.InsertKeyFrame;
            }

            var pos = GetCurrentPlayerPos();

            actions[0].ParameterID = 0;
            actions[0].key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, pan), pos), null);

            actions[1].ParameterID = 1;
            actions[1].key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, tilt), pos), null);

            actions[2].ParameterID = 2;
            actions[2].key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, fov), pos), null);

            return actions;
        }

        /// <summary>
        /// Sends the keyframe actions as a non-simulated interpolation command on the effect,
        /// snapping to one source frame. It returns without action when the sequence, track,
        /// registry, source location or command is missing. The command runs only if the command
        /// sequence grants its context lock.
        /// </summary>
        void EffectParametersCommand(IEffect effect, OperatorInterpolationAction[] actions)
        {
            if (_ParentSequence == null || _ParentTrack == null)
                return;

            ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();;
            if (registry == null)
                return;

            uint trackIndex;
            uint clipIndex;
            if (_ParentSequence.GetTrackAndIndex(Source.ObjectId, out trackIndex, out clipIndex) == false)
                return;

            IEffectInterpolationCommand moveEffect = registry.CreateCommand<IEffectInterpolationCommand>();
            if (moveEffect == null)
                return;

            moveEffect.EffectId = effect.ObjectId;
            moveEffect.SetActions(actions);
            moveEffect.KeySnapTolerance = GetFrameLength();
            moveEffect.Simulate = false;
            moveEffect.EffectDuration = Duration;

            if (CommandSequence.TryLockContext(moveEffect))
            {
                DoCommandExecute(moveEffect);
            }
        }

        #endregion
    }
}
