/*
 * Hosts the media library panel by wrapping a RichLibraryControl and embedding into it the library
 * list, tag, inspector, collection and project-bin editor views. It also fills the library model's
 * context menus with entries whose callbacks act on the current selection. Setup runs in stages:
 * the constructor wires the model events and the control, Initialize creates the scene helpers on
 * the inner library model, and CreateChildViews finds and embeds the child views.
 * RegisterItemActions and UnregisterItemActions add and remove menu entries using matching order
 * numbers and callbacks, and Shutdown releases the control and removes those entries. Dynamic
 * entries are rebuilt on each menu opening by the OnCreate and OnItemCreate methods. These read
 * the selection and the text of the current view filter preset label to decide what to offer.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.Import;
using Braveren.RenroTia.EditorComponents.MediaPlayer;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.Util.FloatWindow;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Per-instance state is filled in stages: the constructor sets the models and the control,
    /// Initialize adds the scene helpers, and CreateChildViews sets the child view and the two
    /// editor models. Members that read those fields assume the matching stage has already run.
    /// </summary>
    class RichLibraryView : EditorView, IRichLibraryView, IMediaLibraryView
    {
        /// <summary>
        /// Receives the tagging button state integer exactly as the media list box reports it; no
        /// translation of the value happens in this class.
        /// </summary>
        public delegate void OnClickTaggingButton(int stat);

        /// <summary>
        /// Supplies the file operation menu entries. The constructor routes its
        /// OnDeleteSelectedItems event to this view's OnDeleteSelectedItems, and its entries are
        /// registered and removed together with this view's own entries.
        /// </summary>
        private FileOperationItemActions _fileOperationActions = new FileOperationItemActions();

        /// <summary>
        /// The three service references are static, so every instance shares the objects resolved
        /// once by the type initializer.
        /// </summary>
        private static IAssetDbQuery _assetDbQuery;

        private static IAssetDb _assetDb;

        private static ISettings _settings;

        /// <summary>
        /// Public delegate field that receives tagging button clicks relayed by
        /// OnClickTaggingbutton; while it is null, those clicks go nowhere.
        /// </summary>
        public OnClickTaggingButton _onClickTaggingButton;

        public override string ViewName => "RichLibraryView";

        public override FrameworkElement UIElement => _viewControl;

        /// <summary>
        /// Object waiting for the delayed stop motion retry, which OpenStopMotionProjectTick reads.
        /// A second failed open before the tick fires replaces it, so both pending ticks then act
        /// on the latest object.
        /// </summary>
        private IDbObject _curDbObject;

        /// <summary>
        /// Set by CreateChildViews and again by SetTaggingStat. GetMediaRect reads it, so that
        /// method needs the child views to have been created first.
        /// </summary>
        private MediaLibraryView _libraryView;

        /// <summary>
        /// Inner library model taken from the rich model in the constructor. Nearly every menu
        /// builder reads the selection, the view filter and the sort keys from it.
        /// </summary>
        private IMediaLibraryModel _libraryModel;

        /// <summary>
        /// Models behind the collections and project-bin editors, captured in CreateChildViews;
        /// their Tags collections drive the automatic expansion of navigation categories.
        /// </summary>
        private TagEditorModel _collectionEditorModel;

        private TagEditorModel _projectBinEditorModel;

        private RichLibraryControl _viewControl;

        /// <summary>
        /// Both scene helpers are created lazily by Initialize and cleared by Shutdown.
        /// </summary>
        private SceneDetection _sceneDetection;

        private CombineScenes _combineScenes;

        /// <summary>
        /// Built once by the type initializer, so the captions are translated at that time. The
        /// sort menu builder looks keys up with the indexer, so any key placed in
        /// AvailableColumnSortKeys must have an entry here or the lookup throws
        /// KeyNotFoundException.
        /// </summary>
        private static Dictionary<BrowserSortKey, string> _sortKeyStringDict;

        public override void Initialize(MVCInfo info)
        {
            // The base initialization runs first, then the scene helpers are built on the inner
            // library model that the constructor stored. The null checks stop a repeated
            // Initialize from creating a second instance of either helper.
            base.Initialize(info);
            if (_sceneDetection == null)
            {
                _sceneDetection = new SceneDetection();
                // Scene detection also receives this view, unlike scene combining, which gets only
                // the model.
                _sceneDetection.Init(_libraryModel, this);
            }
            if (_combineScenes == null)
            {
                _combineScenes = new CombineScenes();
                _combineScenes.Init(_libraryModel);
            }
        }

        public override bool IsFloat
        {
            get
            {
                return base.IsFloat;
            }
            set
            {
                // Nothing happens unless the value actually changes; the changing and changed
                // notifications bracket the assignment so listeners see both states.
                if (_isFloatMode != value)
                {
                    base.OnPropertyChanging("IsFloat");
                    _isFloatMode = value;
                    // Only switching to float opens the undock window; setting false just stores
                    // the flag and raises the notifications.
                    if (_isFloatMode)
                    {
                        FloatWindow.OpenUndockWindow(this);
                    }
                    base.OnPropertyChanged("IsFloat");
                }
            }
        }

        public override string FloatTitle
        {
            get
            {
                // The title is always the translated library string; the setter discards any value
                // given to it.
                return StringTranslator.GetString("libraryString");
            }
            set
            {
            }
        }

        public override void Shutdown()
        {
            // After the base shutdown, the control's back-reference is cleared so it no longer
            // reaches this view, and its watcher is released.
            base.Shutdown();
            if (_viewControl != null)
            {
                _viewControl.View = null;
                _viewControl.ReleaseWatcher();
            }
            if (_collectionEditorModel != null)
            {
                // Removes the handler that CreateChildViews added. The null guard covers a
                // shutdown that happens before the child views were ever created.
                _collectionEditorModel.Tags.CollectionChanged -= OnCollectionsChanged;
            }
            // Removes the menu entries by the same separator numbers and callbacks that
            // RegisterItemActions used.
            UnregisterItemActions();
            _sceneDetection?.Shutdown();
            // Clearing both helpers lets a later Initialize build fresh ones, because Initialize
            // only creates a helper when its field is null.
            _sceneDetection = null;
            _combineScenes = null;
        }

        public override Rect? GetMediaRect()
        {
            Rect rect;

            // In the Scenes display the anchor is a 1 by 1 rectangle at the mouse pointer,
            // relative to the library view. Otherwise it is the rectangle of the selected item.
            if (_libraryModel.ItemDisplay == ItemDisplayStyle.Scenes)
            {
                Point mousePos = Mouse.GetPosition(_libraryView);
                rect = new Rect(mousePos.X, mousePos.Y, 1, 1);
            }
            else
            {
                rect = _libraryView.GetSelectedItemRect();
            }
            // An empty rectangle means there is nothing to anchor to, so the caller receives null.
            if (rect == Rect.Empty)
            {
                return null;
            }
            try
            {
                // PointToScreen throws when the element is not connected to a presentation source,
                // for example when it is not displayed; the catch turns that into a null result.
                // Only the corner is converted, and the width and height are carried over
                // unchanged.
                Point screenPosition = _libraryView.UIElement.PointToScreen(rect.TopLeft);
                return new Rect(screenPosition.X, screenPosition.Y, rect.Width, rect.Height);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Raised by RaiseItemPlayStarting just before the preview or info window opens.
        /// </summary>
        public event EventHandler<BrowserItemPlayEventArgs> ItemPlayStarting;

        public override IModel Model
        {
            set
            {
                // Only the setter is overridden, and it just forwards to the base; the getter is
                // inherited.
                base.Model = value;
            }
        }

        /// <summary>
        /// Pass-through to the control; no state is kept in this view.
        /// </summary>
        public BrowserLayoutParts VisibleParts
        {
            get
            {
                return _viewControl.VisibleParts;
            }
            set
            {
                _viewControl.VisibleParts = value;
            }
        }

        static RichLibraryView()
        {
            // The type initializer runs once before first use, so these services and translated
            // captions are shared by every instance.
            _settings = PublicInterface.Get<ISettings>();
            _assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            _assetDb = PublicInterface.Get<IAssetDb>();
            // Maps each sort key to the caption shown after the bar in the sort-by menu. Comment
            // is shown with the tags column label, and FileLocation with the relink notification
            // caption.
            _sortKeyStringDict = new Dictionary<BrowserSortKey, string>
            {
                {
                    BrowserSortKey.Album,
                    StringTranslator.GetString("groupNameAlbum")
                },
                {
                    BrowserSortKey.Artist,
                    StringTranslator.GetString("groupNameArtist")
                },
                {
                    BrowserSortKey.Genre,
                    StringTranslator.GetString("groupNameGenre")
                },
                {
                    BrowserSortKey.DateTaken,
                    StringTranslator.GetString("groupNameDateTakenString")
                },
                {
                    BrowserSortKey.Name,
                    StringTranslator.GetString("columnLabelNameString")
                },
                {
                    BrowserSortKey.FileExtension,
                    StringTranslator.GetString("columnLabelFileExtensionString")
                },
                {
                    BrowserSortKey.FileSize,
                    StringTranslator.GetString("columnLabelFileSizeString")
                },
                {
                    BrowserSortKey.Dimensions,
                    StringTranslator.GetString("groupNameDimensions")
                },
                {
                    BrowserSortKey.Codec,
                    StringTranslator.GetString("groupNameCodec")
                },
                {
                    BrowserSortKey.LastChange,
                    StringTranslator.GetString("columnLabelLastChangeString")
                },
                {
                    BrowserSortKey.CreationTime,
                    StringTranslator.GetString("columnLabelCreationTimeString")
                },
                {
                    BrowserSortKey.Comment,
                    StringTranslator.GetString("columnLabelTagsString")
                },
                {
                    BrowserSortKey.Rating,
                    StringTranslator.GetString("columnLabelRatingString")
                },
                {
                    BrowserSortKey.FileLocation,
                    StringTranslator.GetString("MissingMedia.OpenedDocumentRelinkNotificationCaption")
                },
                {
                    BrowserSortKey.Duration,
                    StringTranslator.GetString("columnLabelDurationString")
                },
                {
                    BrowserSortKey.FrameRate,
                    StringTranslator.GetString("groupNameFramesPerSecond")
                }
            };
        }

        private void OnDeleteSelectItems()
        {
            // Deletion requested through the model's event runs the control's delete command with
            // a null parameter.
            _viewControl.DeleteSelectedItemsExec(null);
        }

        private void OnRefreshCompactLibPinnedProperty(bool isActive)
        {
            // The pinned refresh applies only when the control is a CompactLibraryControl; other
            // controls ignore the event.
            if (_viewControl is CompactLibraryControl Ctrl)
            {
                Ctrl.RefreshPinned(isActive);
            }
        }

        public RichLibraryView(IModel model, RichLibraryControl viewControl)
        {
            // The model must be an IRichLibraryModel that is also a RichLibraryModel. Otherwise
            // the casts give null and the event subscriptions that follow throw
            // NullReferenceException.
            IRichLibraryModel libraryModel = model as IRichLibraryModel;
            (libraryModel as RichLibraryModel).OnDeleteSelectItemsEvent += OnDeleteSelectItems;
            (libraryModel as RichLibraryModel).OnRefreshCompactLibPinnedProperty += OnRefreshCompactLibPinnedProperty;
            // Stores the inner library model, which holds the selection, filters and menu
            // registry, while the control's DataContext gets the outer rich model.
            _libraryModel = libraryModel.LibraryModel;
            _viewControl = viewControl;
            // Back-reference used by the control; Shutdown sets it to null.
            _viewControl.View = this;
            _viewControl.DataContext = model;

            // Deletions performed through the file operation entries are relayed to the
            // multi-camera view, if the model has one.
            _fileOperationActions.OnDeleteSelectedItems += OnDeleteSelectedItems;

            InitSettings();
        }

        private void InitSettings()
        {
        }

        private void OnClickTaggingbutton(int stat)
        {
            // Relays the list box tagging button click to whoever set the public delegate field.
            _onClickTaggingButton?.Invoke(stat);
        }

        public void SetTaggingStat(int stat)
        {
            // Looks the view up again on every call without creating it. The view must already
            // exist; if it does not, the cast yields null and the following line throws.
            _libraryView = FindView("MediaLibraryView", createIfMissing: false) as MediaLibraryView;
            _libraryView.mediaFileListBox.SetTaggingButtonStat(stat);
        }
        public override void CreateChildViews()
        {
            // The base call creates the child views first, and every FindView call below depends
            // on that.
            base.CreateChildViews();
            // The view is not created here, so it must exist after the base call. Its list box is
            // checked before the quick import and tagging handlers are attached.
            _libraryView = FindView("MediaLibraryView", createIfMissing: false) as MediaLibraryView;
            if (_libraryView.mediaFileListBox != null)
            {
                _libraryView.mediaFileListBox._onquickimportevent += LaunchQuickImport;
                _libraryView.mediaFileListBox._onClickTaggingButton += OnClickTaggingbutton;
            }
            _viewControl.LibView = _libraryView;
            // A second lookup, this time with the default creation behaviour, to get the element
            // that the control embeds.
            IView libView = FindView("MediaLibraryView");
            _viewControl.AddEmbeddedLibraryControl(libView.UIElement);

            // Feature flags are looked up by the enum member's name; the tag editor is embedded
            // only when OperatorTools is enabled.
            if (_libraryModel.IsFeatureEnabled[PixieFeatureenum.OperatorTools.ToString()])
            {
                IView tagView = FindView("TagEditor");
                _viewControl.AddEmbeddedTagControl(tagView.UIElement);
            }

            IView inspectorView = FindView("AssetInspectorHorizontal");
            _viewControl.AddEmbeddedInspectorControl(inspectorView.UIElement);

            // Five translated strings configure the collections editor: the add prompt, the
            // new-collection label, the not-in-collection label, the delete warning and the delete
            // caption, in that constructor order.
            IView tagEditorView = FindView("GlobalSysTagEditor");
            string allCollectionsLabel = StringTranslator.GetString("clickToAddCollectionString");
            string newCollectionLabel = StringTranslator.GetString("addToNewCollectionString");
            string removeSelectedItemsLabel = StringTranslator.GetString("notInCollectionString");
            string deleteWarning = StringTranslator.GetString("reallyDeleteCollectionsString");
            string deleteString = StringTranslator.GetString("deleteCollectionsString");
            tagEditorView.Configure(new MvViewHint(MvExpertLevel.Standard, new TagEditorViewConfigHint(allCollectionsLabel, newCollectionLabel, removeSelectedItemsLabel, deleteWarning, deleteString)));
            // If the editor's model is not a TagEditorModel, this becomes null, and the later Tags
            // subscription throws.
            _collectionEditorModel = (tagEditorView.Model as TagEditorModel);
            IView addGlobalSysTagEditorView = null;
            // The extra add editor view exists only when the AddSysTagOperator feature is on.
            // Otherwise null is passed on through the null-conditional access.
            if (_libraryModel.IsFeatureEnabled[PixieFeatureenum.AddSysTagOperator.ToString()])
            {
                addGlobalSysTagEditorView = ModelViewManager.GetView(_collectionEditorModel, new MvViewHint(MvExpertLevel.Advanced, "add"));
            }
            _viewControl.AddEmbeddedCollectionsControl(tagEditorView.UIElement, addGlobalSysTagEditorView?.UIElement);
            // Any change to the collection list expands the Collections category in the
            // navigation.
            _collectionEditorModel.Tags.CollectionChanged += OnCollectionsChanged;

            // The project bins editor is configured the same way as the collections editor, with
            // bin-specific strings and the AddProjectBinOperator feature.
            string allProjectBinsLabel = StringTranslator.GetString("clickToAddProjectBinString");
            string newProjectBinLabel = StringTranslator.GetString("addToNewProjectBinString");
            string removeSelectedFromBinLabel = StringTranslator.GetString("notInProjectBinString");
            string deleteProjectBinWarning = StringTranslator.GetString("reallyDeleteProjectBinsString");
            string deleteProjectBinString = StringTranslator.GetString("deleteProjectBinsString");
            IView projectBinsEditorView = FindView("ProjectBinSysTagEditor");
            projectBinsEditorView.Configure(new MvViewHint(MvExpertLevel.Standard, new TagEditorViewConfigHint(allProjectBinsLabel, newProjectBinLabel, removeSelectedFromBinLabel, deleteProjectBinWarning, deleteProjectBinString)));
            _projectBinEditorModel = (projectBinsEditorView.Model as TagEditorModel);
            IView addProjectBinSysTagEditorView = null;
            if (_libraryModel.IsFeatureEnabled[PixieFeatureenum.AddProjectBinOperator.ToString()])
            {
                addProjectBinSysTagEditorView = ModelViewManager.GetView(_projectBinEditorModel, new MvViewHint(MvExpertLevel.Advanced, "add"));
            }
            _viewControl.AddEmbeddedProjectBinsControl(projectBinsEditorView.UIElement, addProjectBinSysTagEditorView?.UIElement);
            // Any change to the bin list expands the ProjectBins category.
            _projectBinEditorModel.Tags.CollectionChanged += OnProjectBinsChanged;
        }

        private void OnProjectBinsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _viewControl.ExpandCategory(NavigationModel.GroupCategory.ProjectBins);
        }

        private void OnCollectionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _viewControl.ExpandCategory(NavigationModel.GroupCategory.Collections);
        }

        /// <summary>
        /// The last number in each call is the entry's position value. Dynamic registrations take a
        /// builder that returns the entries for the clicked object each time, while plain
        /// registrations bind one callback directly. Separators sit at positions 5, 13, 25, 29 and
        /// 120, and UnregisterItemActions removes them by those same numbers.
        /// </summary>
        internal void RegisterItemActions()
        {
            // The purchase and license builders return entries only for objects that
            // PurchaseMusicItem.Create recognises.
            ItemAction myItem = _libraryModel.RegisterDynamicItemAction(_libraryModel.AllAssetTypes, "purchase triple scoop music", StringTranslator.GetString("purchaseTripleScoopMusic"), OnCreatePurchaseTripleScoopMusic, 2);
            ItemAction myItem1 = _libraryModel.RegisterDynamicItemAction(_libraryModel.AllAssetTypes, "agreement triple scoop music", StringTranslator.GetString("agreementTripleScoopMusic"), OnCreateEULA, 3);
            // The preview entry is a fixed entry limited to previewable types, and it also stays
            // available in the Scenes view.
            ItemAction showPreviewAction = _libraryModel.RegisterItemAction(_libraryModel.AllPreviewableAssetTypes, "preview", StringTranslator.GetString("showPreviewString"), OnItemShowPreview, 10);
            showPreviewAction.IsAvailableInScenesView = true;
            _libraryModel.RegisterSeparatorAction(_libraryModel.AllAssetTypes, 5);
            _libraryModel.RegisterSeparatorAction(_libraryModel.AllAssetTypes, 13);
            _libraryModel.RegisterSeparatorAction(_libraryModel.AllAssetTypes, 25);
            _libraryModel.RegisterSeparatorAction(_libraryModel.AllAssetTypes, 29);
            ItemAction addFavorites = _libraryModel.RegisterDynamicItemAction(_libraryModel.AllAssetTypes, "add favorites", StringTranslator.GetString("addtofavorites"), OnCreateAddFavorites, 15);
            ItemAction removeFavorites = _libraryModel.RegisterDynamicItemAction(_libraryModel.AllAssetTypes, "remove favorites", StringTranslator.GetString("removefromfavorites"), OnCreateRemoveFavorites, 16);
            // Expand and shrink are offered according to the record currently stored in
            // ExpendRecordId.
            ItemAction expandAction = _libraryModel.RegisterDynamicItemAction(_libraryModel.AllAssetTypes, "expand", StringTranslator.GetString("expandItem"), OnCreateExpandItem, 11);
            ItemAction shrinkAction = _libraryModel.RegisterDynamicItemAction(_libraryModel.AllAssetTypes, "shrink", StringTranslator.GetString("hrinkItem"), OnCreateShrinkItem, 12);
            // Bundle unpacking is registered only for the project bundle asset types.
            ItemAction unpackBundleAction = _libraryModel.RegisterDynamicItemAction(_libraryModel.ProjectBundlesAssetTypes, "unpackbundle", StringTranslator.GetString("MediaLibrary.UnpackBundle.MenuItemCaption"), OnItemUnpackBundleAction, 26);
            // The id and the label here are literal strings; the builder supplies the translated
            // label for the entry actually shown.
            ItemAction editCaptionActions = _libraryModel.RegisterDynamicItemAction(_libraryModel.AllAssetTypes, "caption", "edit_caption", OnItemCreateEditCaptionAction, 30, ItemActionOptions.None, ItemActionFlags.EditCaption);
            // The multi-camera entry is not registered when the library model is itself a
            // multi-camera model.
            if (!_libraryModel.IsMultiCamModel)
            {
                ItemAction multiCamActions = _libraryModel.RegisterDynamicItemAction(_libraryModel.AllAssetTypes, "multicam", StringTranslator.GetString("MultiCamString"), OnItemCreateRevertToOriginal, 31);
            }
            ItemAction stopMotions = _libraryModel.RegisterDynamicItemAction(_libraryModel.AllAssetTypes, "stopMotion", StringTranslator.GetString("StopMotionString"), OnItemCreateStopMotion, 32);
            ItemAction copyActions = _libraryModel.RegisterDynamicItemAction(_libraryModel.AllAssetTypes, "copy", StringTranslator.GetString("CopyString"), OnItemCreateCopy, 51);
            // The send entry's literal label is replaced by one entry per matching editor, built
            // by OnItemCreateSendSelectionActions.
            ItemAction sendSelectionActions = _libraryModel.RegisterDynamicItemAction(_libraryModel.AllAssetTypes, "send", "send", OnItemCreateSendSelectionActions, 40);
            // Tag apply and remove submenus exist only when the OperatorTools feature is on, the
            // same condition that embeds the tag editor.
            if (_libraryModel.IsFeatureEnabled[PixieFeatureenum.OperatorTools.ToString()])
            {

                ItemAction applyTagActions = _libraryModel.RegisterDynamicItemAction(_libraryModel.AllAssetTypes, "apply tags", StringTranslator.GetString("applyTagString"), OnItemCreateApplyTagActions, 50);
                ItemAction removeTagActions = _libraryModel.RegisterDynamicItemAction(_libraryModel.AllAssetTypes, "remove tags", StringTranslator.GetString("removeTagString"), OnItemCreateRemoveTagActions, 60);
            }
            // Registers six rating entries with values 0 to 5 at positions 70 to 75.
            for (int i = 0; i <= 5; i++)
            {
                // For i equal to 0 the text is a dash; otherwise Substring(5 - i) keeps i stars,
                // so i equal to 3 gives Substring(2), which is three stars.
                string dashStars = ((i == 0) ? "-" : "*****".Substring(5 - i));
                // The label joins the shared rating caption and the star text with a bar, the same
                // form the tag and sort-by labels use. The value i is passed where other calls
                // pass an id string.
                ItemAction ratingAction = _libraryModel.RegisterItemAction(_libraryModel.AllAssetTypes, i, StringTranslator.GetString("applyRatingString") + "|" + dashStars, OnItemApplyRating, 70 + i);
            }
            // Separator at 120 comes before the info entry at 410, which is also available in the
            // Scenes view.
            _libraryModel.RegisterSeparatorAction(_libraryModel.AllAssetTypes, 120);
            ItemAction showInfoAction = _libraryModel.RegisterDynamicItemAction(_libraryModel.AllAssetTypes, "info", StringTranslator.GetString("showInfoString"), OnCreateShowInfo, 410, ItemActionOptions.None, ItemActionFlags.DisplayInformation);
            showInfoAction.IsAvailableInScenesView = true;

            // These three entries are registered with a null asset type set, unlike the item
            // entries above.
            ItemAction sortByAction = _libraryModel.RegisterDynamicItemAction(null, "sort by", StringTranslator.GetString("sortByString"), OnItemCreateSortByActions, 10);
            ItemAction quickImportMediaAction = _libraryModel.RegisterItemAction(null, "quick import", StringTranslator.GetString("quickImportString"), OnQuickImport, 30);
            ItemAction pasteActionMenu = _libraryModel.RegisterDynamicItemAction(null, "Paste", StringTranslator.GetString("PasteString"), OnItemCreatePaste, 50);
            // The file operation entries are registered last, on the same library model.
            _fileOperationActions.RegisterActions(_libraryModel);

        }

        /// <summary>
        /// Removal is keyed by separator number and by callback. Each callback registered above
        /// needs a matching line here, and each separator number must equal the one registered.
        /// </summary>
        internal void UnregisterItemActions()
        {
            _libraryModel.UnregisterSeparatorAction(5);
            _libraryModel.UnregisterSeparatorAction(13);
            _libraryModel.UnregisterSeparatorAction(25);
            _libraryModel.UnregisterSeparatorAction(29);
            _libraryModel.UnregisterSeparatorAction(120);
            _libraryModel.UnregisterItemAction(OnItemEditCaption);
            _libraryModel.UnregisterItemAction(OnItemShowPreview);
            _libraryModel.UnregisterItemAction(OnItemCreateEditCaptionAction);
            _libraryModel.UnregisterItemAction(OnItemCreateRevertToOriginal);
            _libraryModel.UnregisterItemAction(OnItemCreateStopMotion);
            _libraryModel.UnregisterItemAction(OnItemCreateCopy);
            _libraryModel.UnregisterItemAction(OnItemCreatePaste);
            _libraryModel.UnregisterItemAction(OnCreateAddFavorites);
            _libraryModel.UnregisterItemAction(OnCreateRemoveFavorites);
            _libraryModel.UnregisterItemAction(OnCreateExpandItem);
            _libraryModel.UnregisterItemAction(OnCreateShrinkItem);
            _libraryModel.UnregisterItemAction(OnItemUnpackBundleAction);
            _libraryModel.UnregisterItemAction(OnItemCreateSendSelectionActions);
            _libraryModel.UnregisterItemAction(OnItemViewSelectedAsSlideShow);
            _libraryModel.UnregisterItemAction(OnItemCreateApplyTagActions);
            _libraryModel.UnregisterItemAction(OnItemCreateRemoveTagActions);
            _libraryModel.UnregisterItemAction(OnItemApplyRating);
            _libraryModel.UnregisterItemAction(OnItemCreateSortByActions);
            _libraryModel.UnregisterItemAction(OnLaunchImport);
            _libraryModel.UnregisterItemAction(OnQuickImport);
            _libraryModel.UnregisterItemAction(OnCreatePurchaseTripleScoopMusic);
            _libraryModel.UnregisterItemAction(OnCreateEULA);
            _libraryModel.UnregisterItemAction(OnCreateShowInfo);
            _fileOperationActions.UnregisterActions();
        }

        private void OnFindMediaFile(IDbObject dbObject, object dummy, IMediaLibraryModel libraryModel)
        {
            // Modal text prompt centred over the main window; its title is a literal string.
            TextEntryWindow findMediaWindow = new TextEntryWindow
            {
                Title = "find file",
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // ShowDialog returns a nullable bool, so only an explicit true continues; false or
            // null cancels.
            if (findMediaWindow.ShowDialog() != true)
            {
                return;
            }
            RichLibraryModel richLibraryModel = Model as RichLibraryModel;
            // Navigates to the typed file name with no assigned time position.
            richLibraryModel.NavigateToMediaFile(findMediaWindow.Text, MTime.Unassigned);
        }

        private void OnLaunchImport(IDbObject dbObject, object dummy, IMediaLibraryModel libraryModel)
        {
            // Runs the general import command by name, passing the first collection of the current
            // filter so the import can target it, and only when CanExecute agrees.
            RemoteModelCommand command = new RemoteModelCommand
            {
                RemoteCommandName = "Import.General"
            };
            string collectionName = libraryModel.CurrentViewFilter.GetFirstCollectionName();
            if (command.CanExecute(collectionName))
            {
                command.Execute(collectionName);
            }
        }

        private void OnQuickImport(IDbObject dbObject, object dummy, IMediaLibraryModel libraryModel)
        {
            // Context-menu path into the same quick import that the list box event triggers.
            LaunchQuickImport();
        }

        /// <summary>
        /// Needed for other views to call and launch quick import
        /// </summary>
        internal void LaunchQuickImport()
        {
            RemoteModelCommand command = new RemoteModelCommand
            {
                RemoteCommandName = "Import.Quick"
            };

            // The target starts as the filter's first collection, and the asset types come from
            // the filter's media type mask.
            string collectionName = _libraryModel.CurrentViewFilter.GetFirstCollectionName();
            AssetTypeSet mediaTypeMask = _libraryModel.CurrentViewFilter.MediaTypeMask;
            ImportCommandParameters impCommandParams = new ImportCommandParameters();
            impCommandParams.AssetTypes = mediaTypeMask;
            impCommandParams.TargetCollection = collectionName;

            // With no collection in the filter, the first project bin is used instead and marked
            // as a ProjectBin system tag class. If there is neither, the target stays as the empty
            // or null collection name.
            if (string.IsNullOrEmpty(collectionName))
            {
                collectionName = _libraryModel.CurrentViewFilter.GetFirstProjectBinName();
                if (!string.IsNullOrEmpty(collectionName))
                {
                    impCommandParams.TargetCollection = collectionName;
                    impCommandParams.SystemTagsClassType = SystemTagsClass.ProjectBin;
                }
            }

            // CanExecute and Execute receive the same parameter object.
            if (command.CanExecute(impCommandParams))
            {
                command.Execute(impCommandParams);
            }
        }

        /// <summary>
        /// Toggle the tagging panel on or off
        /// </summary>
        internal virtual void ToggleTaggingPanel()
        {
            // Forwards to the control, which owns the panel.
            _viewControl.ToggleTaggingPanel();
        }

        private void OnSortBy(IDbObject dbObject, object sortKey, IMediaLibraryModel libraryModel)
        {
            // Split always returns at least one element, so the first part is the whole label when
            // it has no colon. That part is compared with translated category names in a fixed
            // order, and the first match decides which stored key changes. The order and names
            // must match OnItemCreateSortByActions so the checked entry reflects the stored key.
            string[] viewFilterPresetLabelParts = _libraryModel.CurrentViewFilterPresetLabel.Split(':');
            if (viewFilterPresetLabelParts.Length != 0 && StringTranslator.GetString("groupNameBinString").Equals(viewFilterPresetLabelParts[0]))
            {
                // The cast needs a boxed BrowserSortKey, which the sort menu builder puts into
                // each entry's Tag.
                libraryModel.ProjectBinsSortKey = (BrowserSortKey)sortKey;
                return;
            }
            if (viewFilterPresetLabelParts.Length != 0 && StringTranslator.GetString("NavigationPanel.watchedMediaCategoryString").Equals(viewFilterPresetLabelParts[0]))
            {
                libraryModel.AllMediaSortKey = (BrowserSortKey)sortKey;
                return;
            }
            if (viewFilterPresetLabelParts.Length != 0 && StringTranslator.GetString("NavigationPanel.photosSubCategoryString").Equals(viewFilterPresetLabelParts[0]))
            {
                libraryModel.PhotoSortKey = (BrowserSortKey)sortKey;
                return;
            }
            if (viewFilterPresetLabelParts.Length != 0 && StringTranslator.GetString("NavigationPanel.videoSubCategoryString").Equals(viewFilterPresetLabelParts[0]))
            {
                libraryModel.VideoSortKey = (BrowserSortKey)sortKey;
                return;
            }
            if (viewFilterPresetLabelParts.Length != 0 && StringTranslator.GetString("NavigationPanel.audioSubCategoryString").Equals(viewFilterPresetLabelParts[0]))
            {
                libraryModel.AudioSortKey = (BrowserSortKey)sortKey;
                return;
            }
            if (viewFilterPresetLabelParts.Length != 0 && StringTranslator.GetString("NavigationPanel.missingMediaSubcategoryString").Equals(viewFilterPresetLabelParts[0]))
            {
                libraryModel.MissingMediaSortKey = (BrowserSortKey)sortKey;
                return;
            }
            if (viewFilterPresetLabelParts.Length != 0 && StringTranslator.GetString("MNS.MovieProjects").Equals(viewFilterPresetLabelParts[0]))
            {
                libraryModel.StudioMovieProjectSortKey = (BrowserSortKey)sortKey;
                return;
            }
            if (viewFilterPresetLabelParts.Length != 0 && StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.ProjectTypeLabel").Equals(viewFilterPresetLabelParts[0]))
            {
                libraryModel.StudioDiscProjectSortKey = (BrowserSortKey)sortKey;
                return;
            }
            if (viewFilterPresetLabelParts.Length != 0 && StringTranslator.GetString("Braveren.RenroTia.Editors.ProjectPackages.ProjectTypeLabel").Equals(viewFilterPresetLabelParts[0]))
            {
                libraryModel.StudioProjectPackageSortKey = (BrowserSortKey)sortKey;
                return;
            }
            if (viewFilterPresetLabelParts.Length != 0 && StringTranslator.GetString("groupNameCollectionsString").Equals(viewFilterPresetLabelParts[0]))
            {
                libraryModel.CollectionsSortKey = (BrowserSortKey)sortKey;
                return;
            }
            // Any label that matches no category stores the key as ContentSortKey.
            libraryModel.ContentSortKey = (BrowserSortKey)sortKey;
        }

        /// <summary>
        /// The click handler is optional; a null handler leaves the item without a Click
        /// subscription.
        /// </summary>
        private MenuItem CreateMenuItem(string header, RoutedEventHandler handler)
        {
            MenuItem item = new MenuItem
            {
                Header = header
            };
            if (handler != null)
            {
                item.Click += handler;
            }
            return item;
        }

        private void OnPresentMediaFullScreen(object sender, RoutedEventArgs args)
        {
        }

        private void OnItemShowPurchaseTripleScoopMusic(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            // Create returns null for objects that are not purchase items, and then the method
            // does nothing.
            var purchaseMusicItem = PurchaseMusicItem.Create(dbObject);

            if (purchaseMusicItem != null)
            {
                // Records the right-click purchase user action before asking for the purchase
                // info.
                purchaseMusicItem.PurchasedTrackUserAction("UIState=rightClickPurchase");

                var PurchaseInfoItem = purchaseMusicItem.GetPurchaseMusicInfo();

                // For fade-out Selection page
                bool bPurchaseMusicAll = false;
                // Without a library model the flag stays false; it is passed to the window.
                if (_libraryModel != null)
                {
                    bPurchaseMusicAll = _libraryModel.IsPurchaseMusicAll();
                }
                if (PurchaseInfoItem != null)
                {
                    // The purchase window is modal and owned by the main window.
                    var window = new PurchasedMusicItemWindow(PurchaseInfoItem, bPurchaseMusicAll);

                    window.Owner = Application.Current.MainWindow;


                    window.ShowDialog();
                }
            }
        }

        private void OnItemShowEULA(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {

            // The license link comes from the clicked object's record.
            var EulaLink = PurchaseMusicItem.GetEULA(dbObject);

            try
            {

                // Opens the link through the shell. Any exception, including one for a missing
                // link, is written to the debug log and swallowed, so the menu click does not
                // throw.
                System.Diagnostics.Process.Start(EulaLink);
            }
            catch (Exception ex)
            {
                ResDebug.wPrintf(804u, 1u, ex.ToString());
            }
        }



        private List<ItemAction> OnCreatePurchaseTripleScoopMusic(IDbObject dbObject, ItemAction action)
        {
            List<ItemAction> actions = new List<ItemAction>();



            // A null library model yields an empty entry list.
            if (_libraryModel == null)
            {
                return actions;
            }


            var purchaseMusicItem = PurchaseMusicItem.Create(dbObject);

            if (purchaseMusicItem != null)
            {

                // The purchase entry is offered only while the track is not yet purchased.
                if (!purchaseMusicItem.IsPurchaseMusicPurchased())
                {
                    // Copies the flags from the registered action so that the generated entry
                    // carries them.
                    ItemAction itemAction = new ItemAction
                    {
                        ActionCallback = OnItemShowPurchaseTripleScoopMusic,
                        Label = StringTranslator.GetString("purchaseTripleScoopMusic"),
                        Flags = action.Flags,
                    };

                    actions.Add(itemAction);

                }
            }


            return actions;
        }

        private List<ItemAction> OnCreateEULA(IDbObject dbObject, ItemAction action)
        {
            List<ItemAction> actions = new List<ItemAction>();

            if (_libraryModel == null)
            {
                return actions;
            }


            var purchaseMusicItem = PurchaseMusicItem.Create(dbObject);

            // The license entry is offered for every purchase item, whether purchased or not.
            if (purchaseMusicItem != null)
            {
                ItemAction itemAction = new ItemAction
                {
                    ActionCallback = OnItemShowEULA,
                    Label = StringTranslator.GetString("agreementTripleScoopMusic"),
                    Flags = action.Flags,
                };

                actions.Add(itemAction);


            }


            return actions;
        }

        private void OnItemShowPreview(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            PurchaseMusicItem purchaseMusicItem = PurchaseMusicItem.Create(dbObject);
            // Purchase items are previewed only when an HTTP web connection is available; other
            // objects skip this check.
            if (purchaseMusicItem != null)
            {
                if (!purchaseMusicItem.IsHttpWebConnection())
                {
                    return;
                }
            }
            // Playable items preview in a window, and the rest are presented.
            BrowserItemPlayEventArgs args = new BrowserItemPlayEventArgs(dbObject, libraryModel.IsItemPlayable(dbObject) ? BrowserItemPlayMode.PreviewInWindow : BrowserItemPlayMode.Present);
            // Subscribers see the arguments first. Mode is read again afterwards, so the window
            // opens only if Mode is still one of the two preview modes.
            RaiseItemPlayStarting(args);
            if (args.Mode == BrowserItemPlayMode.PreviewInWindow || args.Mode == BrowserItemPlayMode.Present)
            {
                // The owner window is found by walking up the visual tree from this view's
                // element.
                Window ownerWindow = VisualTree.FindAssignableParent<Window>(UIElement);
                InfoPlayerWindow.EnsureVisible(libraryModel, InfoPlayerMode.InfoAndPlayer, ownerWindow);
            }
        }

        /// <summary>
        /// Returns one info entry whenever a library model exists.
        /// </summary>
        private List<ItemAction> OnCreateShowInfo(IDbObject dbObject, ItemAction action)
        {
            List<ItemAction> actions = new List<ItemAction>();

            if (_libraryModel == null)
            {
                return actions;
            }

            ItemAction itemAction = new ItemAction
            {
                ActionCallback = OnItemShowInfo,
                Label = StringTranslator.GetString("showInfoString"),
                Flags = action.Flags,
            };

            actions.Add(itemAction);

            return actions;
        }

        private void OnItemShowInfo(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            Window ownerWindow = VisualTree.FindAssignableParent<Window>(UIElement);
            // Opens the same window as preview, but in Info mode instead of InfoAndPlayer.
            InfoPlayerWindow.EnsureVisible(libraryModel, InfoPlayerMode.Info, ownerWindow);
        }

        /// <summary>
        /// True only in the Library browser when grouping is by Type; a null model or preset label
        /// gives false.
        /// </summary>
        private bool IsFavoritesNeed()
        {
            bool bNeed = false;
            if (_libraryModel == null || _libraryModel.CurrentViewFilterPresetLabel == null)
            {
                return bNeed;
            }

            if (_libraryModel.GetCurrentBrowserType() == BrowserType.Library && _libraryModel.GroupKey == BrowserSortKey.Type)
            {
                bNeed = true;
            }
            return bNeed;
        }

        private void OnAddFavorites(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            // The refresh flag is set before any record changes, and only in that grouping.
            if (IsFavoritesNeed())
            {
                JalreVia.IsNeedRefresh = true;
            }
            // Acts on the whole selection, not only the clicked object, and writes each record
            // separately. An exception from UpdateRecord stops the loop and leaves the earlier
            // records already written.
            for (int i = 0; i < libraryModel.SelectedDbObjects.Count; i++)
            {
                libraryModel.SelectedDbObjects[i].Record.IsFavorites = true;
                _assetDb.UpdateRecord(libraryModel.SelectedDbObjects[i].Record);
            }
        }

        private void OnRemoveFavorites(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            if (IsFavoritesNeed())
            {
                JalreVia.IsNeedRefresh = true;
            }

            for (int i = 0; i < libraryModel.SelectedDbObjects.Count; i++)
            {
                libraryModel.SelectedDbObjects[i].Record.IsFavorites = false;
                _assetDb.UpdateRecord(libraryModel.SelectedDbObjects[i].Record);
            }
        }

        private void OnExpandItem(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            // Expands only when exactly one object is selected and the presets map holds its
            // record id.
            if (libraryModel.SelectedDbObjects.Count == 1 && libraryModel.PresetsMap != null && libraryModel.PresetsMap.ContainsKey(libraryModel.SelectedDbObjects[0].Record.Id))
            {
                libraryModel.ExpendRecordId = libraryModel.SelectedDbObjects[0].Record.Id;
            }
        }

        private void OnShrinkItem(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            // Storing 0 clears the expanded record.
            _libraryModel.ExpendRecordId = 0;
        }

        private List<ItemAction> OnCreateRemoveFavorites(IDbObject dbObject, ItemAction action)
        {
            List<ItemAction> actions = new List<ItemAction>();

            if (_libraryModel == null)
            {
                return actions;
            }

            // Any selected non-favourite suppresses the remove entry, so it appears only when all
            // selected records are favourites. An empty selection also passes this check.
            bool bAdd = false;
            for (int i = 0; i < _libraryModel.SelectedDbObjects.Count; i++)
            {
                if (_libraryModel.SelectedDbObjects[i].Record.IsFavorites == false)
                {
                    bAdd = true;
                    break;
                }
            }

            if (bAdd)
            {
                return actions;
            }

            ItemAction itemAction = new ItemAction
            {
                ActionCallback = OnRemoveFavorites,
                Label = StringTranslator.GetString("removefromfavorites"),
                Flags = action.Flags,
            };

            actions.Add(itemAction);

            return actions;
        }

        private List<ItemAction> OnCreateExpandItem(IDbObject dbObject, ItemAction action)
        {
            List<ItemAction> actions = new List<ItemAction>();

            // Offered for a single selected object that has a preset entry and is not already the
            // expanded record.
            if (_libraryModel.SelectedDbObjects.Count == 1 && _libraryModel.PresetsMap != null && _libraryModel.PresetsMap.ContainsKey(_libraryModel.SelectedDbObjects[0].Record.Id) && _libraryModel.SelectedDbObjects[0].Record.Id != _libraryModel.ExpendRecordId)
            {
                ItemAction itemAction = new ItemAction
                {
                    ActionCallback = OnExpandItem,
                    Label = StringTranslator.GetString("expandItem"),
                    Flags = action.Flags,
                };


                actions.Add(itemAction);
            }
            return actions;
        }

        private List<ItemAction> OnCreateShrinkItem(IDbObject dbObject, ItemAction action)
        {
            List<ItemAction> actions = new List<ItemAction>();

            // Adds one shrink entry for each selected object whose record id equals
            // ExpendRecordId.
            foreach (IDbObject selectDbObject in _libraryModel.SelectedDbObjects)
            {
                if (selectDbObject.Record.Id == _libraryModel.ExpendRecordId)
                {
                    ItemAction itemAction = new ItemAction
                    {
                        ActionCallback = OnShrinkItem,
                        Label = StringTranslator.GetString("shrinkItem"),
                        Flags = action.Flags,
                    };

                    actions.Add(itemAction);
                }
            }

            return actions;
        }

        private List<ItemAction> OnCreateAddFavorites(IDbObject dbObject, ItemAction action)
        {
            List<ItemAction> actions = new List<ItemAction>();

            string SoundEffectsLabel = StringTranslator.GetString("customFilterLabelSoundEffectsString") + ": " +
                                       StringTranslator.GetString("navHeaderCategoryAllString");
            // Missing model, filter or selection yields no entry.
            if (_libraryModel == null || _libraryModel.CurrentViewFilter == null || _libraryModel.SelectedDbObjects == null)
            {
                return actions;
            }

            // The add entry appears only in the Library browser grouped by Type, and never while
            // the filter is selecting favourites.
            if (_libraryModel.GetCurrentBrowserType() != BrowserType.Library || _libraryModel.GroupKey != BrowserSortKey.Type ||
                 _libraryModel.CurrentViewFilter.IsFavoritesSelect)
            {

                return actions;

            }

            ItemAction itemAction = new ItemAction();
            bool bAdd = false;
            // Mirrors the remove builder. For example, three selected records with one
            // non-favourite offer add but not remove, while three favourites offer only remove.
            for (int i = 0; i < _libraryModel.SelectedDbObjects.Count; i++)
            {
                if (_libraryModel.SelectedDbObjects[i].Record.IsFavorites == false)
                {
                    bAdd = true;
                    break;
                }
            }

            if (bAdd == false)
            {
                return actions;
            }

            itemAction.ActionCallback = OnAddFavorites;
            itemAction.Label = StringTranslator.GetString("addtofavorites");
            itemAction.Flags = action.Flags;
            actions.Add(itemAction);

            return actions;
        }

        private List<ItemAction> OnItemCreateCopy(IDbObject dbObject, ItemAction action)
        {
            List<ItemAction> actions = new List<ItemAction>();
            var purchaseMusicItem = PurchaseMusicItem.Create(dbObject);
            // Copy needs a non-empty selection, and the clicked object must not be a purchase
            // item.
            if (_libraryModel.SelectedDbObjects.Count > 0 && purchaseMusicItem == null)
            {
                ItemAction itemAction = new ItemAction
                {
                    Label = StringTranslator.GetString("CopyString"),
                    ActionCallback = OnCopy
                };
                actions.Add(itemAction);
            }
            return actions;
        }

        private void OnCopy(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            if (_libraryModel.SelectedDbObjects.Count == 0)
            {
                return;
            }
            // Puts the selection list itself on the clipboard under the DbObjectList format, the
            // same format that paste reads back.
            DataObject selectionData = new DataObject();
            selectionData.SetDataNonSerialized(DragDropFormats.DbObjectList, _libraryModel.SelectedDbObjects);
            ClipboardWrapper.SetDataObject(selectionData);
        }

        private List<ItemAction> OnItemCreatePaste(IDbObject dbObject, ItemAction action)
        {
            List<ItemAction> actions = new List<ItemAction>();
            // Paste is offered only when the preset label's first part is the translated bin name.
            string[] viewFilterPresetLabelParts = _libraryModel.CurrentViewFilterPresetLabel.Split(':');
            if (viewFilterPresetLabelParts.Length != 0 && StringTranslator.GetString("groupNameBinString").Equals(viewFilterPresetLabelParts[0]))
            {
                ItemAction itemAction = new ItemAction
                {
                    Label = StringTranslator.GetString("PasteString"),
                    ActionCallback = OnPaste
                };
                IDataObject iDataObject = ClipboardWrapper.GetDataObject();
                IList<IDbObject> dataDbObjects = DataObjectHelper.GetData(iDataObject, DragDropFormats.DbObjectList) as IList<IDbObject>;
                // The entry starts disabled and is enabled only when the clipboard holds a
                // non-empty object list.
                itemAction.IsEnabled = false;
                if (dataDbObjects != null && dataDbObjects.Count != 0)
                {
                    itemAction.IsEnabled = true;
                }
                actions.Add(itemAction);
            }
            return actions;
        }

        private void OnPaste(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            IDataObject iDataObject = ClipboardWrapper.GetDataObject();
            IList<IDbObject> dataDbObjects = DataObjectHelper.GetData(iDataObject, DragDropFormats.DbObjectList) as IList<IDbObject>;
            // The control receives the whole clipboard data object, not just the extracted list.
            if (dataDbObjects != null && UIElement is RichLibraryControl richLibraryControl)
            {
                richLibraryControl.OnPaste(iDataObject);
            }
        }

        private List<ItemAction> OnItemCreateRevertToOriginal(IDbObject dbObject, ItemAction action)
        {
            // Counts selected records of asset type 2 or 3. For example, two of type 2 and one of
            // type 3 give 3 and the entry is offered, while a single such record gives 1 and it is
            // not.
            int bundleCount = 0;
            List<ItemAction> actions = new List<ItemAction>();
            foreach (IDbObject obj in _libraryModel.SelectedDbObjects)
            {
                if (obj.Record.AssetType == 2 || obj.Record.AssetType == 3)
                {
                    bundleCount++;
                }
            }
            if (bundleCount > 1)
            {
                ItemAction itemAction = new ItemAction
                {
                    Label = StringTranslator.GetString("MultiCamString"),
                    ActionCallback = OnMultiCam
                };
                actions.Add(itemAction);
            }
            return actions;
        }

        private void OnMultiCam(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            // The cast needs the concrete MediaLibraryModel; any other implementation gives null
            // and the next call throws.
            MediaLibraryModel LibModel = libraryModel as MediaLibraryModel;
            LibModel.OnMultiCam();
        }

        private List<ItemAction> OnItemCreateStopMotion(IDbObject dbObject, ItemAction action)
        {
            List<ItemAction> actions = new List<ItemAction>();
            // The registry is fetched on each call. Without it, or when the selection is not
            // exactly one StopMotionProject record, no entry is offered.
            IAssetTypeRegistry assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
            if (_libraryModel.SelectedDbObjects.Count == 1 && assetTypeRegistry != null && _libraryModel.SelectedDbObjects[0].Record.AssetType == assetTypeRegistry.GetTypeIdByName("StopMotionProject"))
            {
                ItemAction itemAction = new ItemAction
                {
                    Label = StringTranslator.GetString("StopMotionString"),
                    ActionCallback = OnEditStopMotion
                };
                actions.Add(itemAction);
            }
            return actions;
        }

        private bool CanOpenStopMotionProject(IDbObject dbObject)
        {
            // The document manager is fetched on every call.
            IDocumentManager DocumentManager = PublicInterface.Get<IDocumentManager>();

            // Only file records qualify, and a project whose full path is already open as a
            // document cannot be opened again.
            if (dbObject != null && dbObject.Record != null && dbObject.Record is DbFileRecord)
            {
                DbFileRecord Record = dbObject.Record as DbFileRecord;
                if (!DocumentManager.IsDocumentOpen(Record.FullPath))
                {
                    return true;
                }
            }
            return false;
        }

        private void OnEditStopMotion(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            if (dbObject != null && dbObject.Record != null)
            {
                if (CanOpenStopMotionProject(dbObject))
                {
                    IImportEditorModelFactory editorModelFactory = PublicInterface.Get<IImportEditorModelFactory>();
                    editorModelFactory.OpenStateModelCommand.Execute(dbObject.Record.Id);
                }
                else
                {
                    // If it doesn't work bring up a message box but first kick the asset watcher one last 
                    // time. 
                    var assetMsgTrans = PublicInterface.Get<IAssetMessageTransceiver>();
                    // Triggers the end of a selection change on the transceiver before the retry
                    // is scheduled.
                    assetMsgTrans.TriggerSelectionChangeEnded();

                    // Wait a short while and try to open it again.
                    _curDbObject = dbObject;
                    // This constructor starts the timer at once, so the tick fires after half a
                    // second at ApplicationIdle priority on the current thread's dispatcher.
                    DispatcherTimer myDispTimer = new DispatcherTimer(TimeSpan.FromSeconds(0.5),
                                                                      DispatcherPriority.ApplicationIdle,
                                                                      OpenStopMotionProjectTick,
                                                                      Dispatcher.CurrentDispatcher);
                }
            }
        }

        private void OpenStopMotionProjectTick(object sender, EventArgs e)
        {
            DispatcherTimer myDispatcherTimer = sender as DispatcherTimer;
            myDispatcherTimer.Stop(); //Prevent reentrance while we wait for user input

            // Stopping the timer first makes this a single retry: the project either opens now or
            // the error box is shown, with no further attempts.
            if (CanOpenStopMotionProject(_curDbObject))
            {
                IImportEditorModelFactory editorModelFactory = PublicInterface.Get<IImportEditorModelFactory>();
                editorModelFactory.OpenStateModelCommand.Execute(_curDbObject.Record.Id);
            }
            else
            {
                string Caption = StringTranslator.GetString("ImportComponent.Stopmotion.Error.Caption");
                string MessageBoxText = StringTranslator.GetString("ImportComponent.Stopmotion.CannotOpenProject");
                BraverenMessageBox.Show(Application.Current.MainWindow, MessageBoxText, Caption, MessageBoxButton.OK, MessageBoxImage.Hand);
            }

        }


        private List<ItemAction> OnItemCreateEditCaptionAction(IDbObject dbObject, ItemAction action)
        {
            List<ItemAction> actions = new List<ItemAction>();
            var purchaseMusicItem = PurchaseMusicItem.Create(dbObject);
            // No caption entry is offered for records with the Deleted status bit or for purchase
            // items.
            if ((dbObject.Record.StatusFlags & DbRecordStatusFlags.Deleted) != 0 || purchaseMusicItem != null)
            {
                return actions;
            }
            // Enabled when captions are displayed or the view is in the Scenes style; otherwise
            // the entry is shown disabled.
            ItemAction itemAction = new ItemAction
            {
                ActionCallback = OnItemEditCaption,
                Label = StringTranslator.GetString("editCaptionString"),
                IsEnabled = (_libraryModel.ItemDisplayOptions & ItemDisplayOptions.Caption) != 0 || _libraryModel.ItemDisplay == ItemDisplayStyle.Scenes,
                Flags = action.Flags
            };

            actions.Add(itemAction);
            return actions;
        }

        private void OnItemEditCaption(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            // The caption change is addressed by record id.
            libraryModel.ExecuteChangeCaption(dbObject.Record.Id);
        }

        private List<ItemAction> OnItemUnpackBundleAction(IDbObject dbObject, ItemAction action)
        {
            // Always returns exactly one entry; restricting it to bundles is done by the asset
            // types used at registration.
            List<ItemAction> actions = new List<ItemAction>
            {
                new ItemAction
                {
                    ActionCallback = OnItemUnpackBundle,
                    Label = StringTranslator.GetString("MediaLibrary.UnpackBundle.MenuItemCaption")
                }
            };
            return actions;
        }

        private void OnItemUnpackBundle(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            // Unpacking happens only when the view's model is a RichLibraryModel.
            if (Model is RichLibraryModel richLibraryModel)
            {
                richLibraryModel.ProcessUnpackBundleInLibrary(dbObject);
            }
        }

        public void OnDeleteSelectedItems(IList<IDbObject> deleteList)
        {
            // Relays deletions to the multi-camera view when the model is a RichLibraryModel that
            // has one.
            if (Model is RichLibraryModel LibraryModel && LibraryModel.MultiCamView != null)
            {
                LibraryModel.MultiCamView.OnDeleteSelectItems(deleteList);
            }
        }

        public void DeleteSelectedItems()
        {
            // Delegates to the file operation actions, whose deletion event then comes back
            // through OnDeleteSelectedItems.
            _fileOperationActions.DeleteSelectedItems();
        }

        public void RemoveSelectedItemsFromCollection(string collection)
        {
            string dontAskMeAgainKey = "removeSelectedFromCollectionDontAskAgain";
            // Confirmation box with a don't-ask-again key and OK as the default. Any result other
            // than OK cancels.
            MessageBoxResult userResult = BraverenMessageBox.Show(dontAskMeAgainKey, MessageBoxResult.OK, Application.Current.MainWindow, StringTranslator.GetString("removeSelectedFromCollectionString"), StringTranslator.GetString("removeSelectedFromCollectionCaptionString"), MessageBoxButton.OKCancel, MessageBoxResult.OK);
            if (userResult != MessageBoxResult.OK)
            {
                return;
            }
            RichLibraryModel richLibraryModel = Model as RichLibraryModel;
            // The selection is removed from the active collections through the rich model.
            richLibraryModel.RemoveSelectedItemsFromActiveCollections();
        }

        public void RemoveSelectedItemsFromProjectBin(string projectbin)
        {
            string dontAskMeAgainKey = "removeSelectedFromProjectBinDontAskAgain";
            // Uses its own don't-ask-again key and strings, then calls the same model method as
            // the collection variant.
            MessageBoxResult userResult = BraverenMessageBox.Show(dontAskMeAgainKey, MessageBoxResult.OK, Application.Current.MainWindow, StringTranslator.GetString("removeSelectedFromProjectBinString"), StringTranslator.GetString("removeSelectedFromProjectBinCaptionString"), MessageBoxButton.OKCancel, MessageBoxResult.OK);
            if (userResult != MessageBoxResult.OK)
            {
                return;
            }
            RichLibraryModel richLibraryModel = Model as RichLibraryModel;
            richLibraryModel.RemoveSelectedItemsFromActiveCollections();
        }

        private void OnItemViewSelectedAsSlideShow(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            // Delegates to the slideshow presenter for the current selection.
            PresentImageSlideSow(libraryModel);
        }

        private List<ItemAction> OnItemCreateRemoveTagActions(IDbObject dbObject, ItemAction action)
        {
            List<ItemAction> actions = new List<ItemAction>();
            // Builds one remove entry for each tag already on the clicked object, with the tag
            // string kept in Tag for the callback.
            foreach (string tag in dbObject.Record.Tags)
            {
                ItemAction itemAction = new ItemAction
                {
                    Tag = tag,
                    Label = StringTranslator.GetString("removeTagString") + "|" + tag,
                    ActionCallback = OnItemRemoveTag
                };
                actions.Add(itemAction);
            }
            return actions;
        }

        private List<ItemAction> OnItemCreateApplyTagActions(IDbObject dbObject, ItemAction action)
        {
            List<ItemAction> actions = new List<ItemAction>();
            // The first entry is always the create-tag item; it only focuses the tagging panel.
            ItemAction createTagItem = new ItemAction
            {
                ActionCallback = OnItemCreateTag,
                Label = StringTranslator.GetString("applyTagString") + "|" + StringTranslator.GetString("createTagString")
            };
            actions.Add(createTagItem);
            List<string> recentlyUsedTags = new List<string>();
            int N = 0;
            // Keeps the first five recently added tags, because the sixth pass makes ++N equal 6
            // and breaks.
            foreach (string tag in _assetDbQuery.RecentlyAddedTags)
            {
                if (++N > 5)
                {
                    break;
                }
                recentlyUsedTags.Add(tag);
            }
            int recentItems = 0;
            // A recent tag becomes an entry only if CheckAddTagAction allows it.
            foreach (string recentTag in recentlyUsedTags)
            {
                if (CheckAddTagAction(dbObject, recentTag))
                {
                    AddTagAction(recentTag, actions);
                    recentItems++;
                }
            }
            List<string> otherTags = new List<string>();
            int otherItems = 0;
            // All other database tags that are not among the recent five and pass the same check
            // are collected for a second group.
            foreach (string candidateTag in _assetDbQuery.Tags)
            {
                if (!recentlyUsedTags.Contains(candidateTag))
                {
                    if (CheckAddTagAction(dbObject, candidateTag))
                    {
                        otherTags.Add(candidateTag);
                        otherItems++;
                    }
                }
            }
            // The spacer appears only when both groups are non-empty. For example, with a record
            // holding A, recent tags A, B and C, and all tags A to D, the entries are create, B,
            // C, spacer and D.
            if (recentItems > 0 && otherItems > 0)
            {
                ItemAction spacerItem = new ItemAction
                {
                    Label = StringTranslator.GetString("applyTagString") + "|--"
                };
                actions.Add(spacerItem);
            }
            foreach (string otherTag in otherTags)
            {
                AddTagAction(otherTag, actions);
            }
            return actions;
        }

        private void OnItemCreateTag(IDbObject dbObject, object editorModelFactory, IMediaLibraryModel libraryModel)
        {
            // Creating a tag means moving focus to the tagging panel.
            _viewControl.FocusTaggingPanel();
        }

        private List<ItemAction> OnItemCreateSortByActions(IDbObject dbObject, ItemAction action)
        {
            // Uses the same label-first-part dispatch as OnSortBy, so the two methods must list
            // the same categories in the same order.
            string[] viewFilterPresetLabelParts = _libraryModel.CurrentViewFilterPresetLabel.Split(':');
            IPixieHelper pixieHelper = PublicInterface.Get<IPixieHelper>();
            bool IsAllowedToUseMetadataColumn = true;
            // Without the pixie helper, the metadata column counts as allowed, so Comment is
            // included.
            if (pixieHelper != null)
            {
                IsAllowedToUseMetadataColumn = pixieHelper[PixieFeatureenum.RowMetadata.ToString()];
            }
            BrowserSortKey selectedKey;
            if (viewFilterPresetLabelParts.Length != 0 && StringTranslator.GetString("groupNameBinString").Equals(viewFilterPresetLabelParts[0]))
            {
                // Each branch clears and refills the model's shared AvailableColumnSortKeys list,
                // so every menu opening overwrites it.
                _libraryModel.AvailableColumnSortKeys.Clear();
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Name);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.FileExtension);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.FileSize);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Dimensions);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.CreationTime);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Duration);
                if (IsAllowedToUseMetadataColumn)
                {
                    _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Comment);
                }
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Rating);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.FrameRate);
                selectedKey = _libraryModel.ProjectBinsSortKey;
            }
            else if (viewFilterPresetLabelParts.Length != 0 && StringTranslator.GetString("NavigationPanel.watchedMediaCategoryString").Equals(viewFilterPresetLabelParts[0]))
            {
                _libraryModel.AvailableColumnSortKeys.Clear();
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Name);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.FileSize);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.FileExtension);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Dimensions);
                if (IsAllowedToUseMetadataColumn)
                {
                    _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Comment);
                }
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Rating);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Duration);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.FileLocation);
                selectedKey = _libraryModel.AllMediaSortKey;
            }
            else if (viewFilterPresetLabelParts.Length != 0 && StringTranslator.GetString("NavigationPanel.photosSubCategoryString").Equals(viewFilterPresetLabelParts[0]))
            {
                _libraryModel.AvailableColumnSortKeys.Clear();
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.DateTaken);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Name);
                if (IsAllowedToUseMetadataColumn)
                {
                    _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Comment);
                }
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Rating);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Dimensions);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.FileExtension);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.FileLocation);
                selectedKey = _libraryModel.PhotoSortKey;
            }
            else if (viewFilterPresetLabelParts.Length != 0 && StringTranslator.GetString("NavigationPanel.videoSubCategoryString").Equals(viewFilterPresetLabelParts[0]))
            {
                _libraryModel.AvailableColumnSortKeys.Clear();
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.DateTaken);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Name);
                if (IsAllowedToUseMetadataColumn)
                {
                    _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Comment);
                }
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Rating);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Dimensions);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Codec);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.FileExtension);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Duration);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.FrameRate);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.FileLocation);
                selectedKey = _libraryModel.VideoSortKey;
            }
            else if (viewFilterPresetLabelParts.Length != 0 && StringTranslator.GetString("NavigationPanel.audioSubCategoryString").Equals(viewFilterPresetLabelParts[0]))
            {
                _libraryModel.AvailableColumnSortKeys.Clear();
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Album);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Artist);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Genre);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Rating);
                if (IsAllowedToUseMetadataColumn)
                {
                    _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Comment);
                }
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.FileExtension);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Duration);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.FileLocation);
                selectedKey = _libraryModel.AudioSortKey;
            }
            else if (viewFilterPresetLabelParts.Length != 0 && StringTranslator.GetString("NavigationPanel.missingMediaSubcategoryString").Equals(viewFilterPresetLabelParts[0]))
            {
                _libraryModel.AvailableColumnSortKeys.Clear();
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.FileLocation);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Name);

                selectedKey = _libraryModel.MissingMediaSortKey;
            }
            else if (viewFilterPresetLabelParts.Length != 0 && StringTranslator.GetString("MNS.MovieProjects").Equals(viewFilterPresetLabelParts[0]))
            {
                _libraryModel.AvailableColumnSortKeys.Clear();
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Name);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.CreationTime);
                if (IsAllowedToUseMetadataColumn)
                {
                    _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Comment);
                }
                selectedKey = _libraryModel.StudioMovieProjectSortKey;
            }
            else if (viewFilterPresetLabelParts.Length != 0 && StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.ProjectTypeLabel").Equals(viewFilterPresetLabelParts[0]))
            {
                _libraryModel.AvailableColumnSortKeys.Clear();
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Name);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.CreationTime);
                if (IsAllowedToUseMetadataColumn)
                {
                    _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Comment);
                }
                selectedKey = _libraryModel.StudioDiscProjectSortKey;
            }
            else if (viewFilterPresetLabelParts.Length != 0 && StringTranslator.GetString("Braveren.RenroTia.Editors.ProjectPackages.ProjectTypeLabel").Equals(viewFilterPresetLabelParts[0]))
            {
                _libraryModel.AvailableColumnSortKeys.Clear();
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Name);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.CreationTime);
                if (IsAllowedToUseMetadataColumn)
                {
                    _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Comment);
                }
                selectedKey = _libraryModel.StudioProjectPackageSortKey;
            }
            else if (viewFilterPresetLabelParts.Length != 0 && StringTranslator.GetString("groupNameCollectionsString").Equals(viewFilterPresetLabelParts[0]))
            {
                _libraryModel.AvailableColumnSortKeys.Clear();
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Name);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.FileExtension);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.FileSize);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Dimensions);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.CreationTime);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Duration);
                if (IsAllowedToUseMetadataColumn)
                {
                    _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Comment);
                }
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Rating);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.FrameRate);
                selectedKey = _libraryModel.CollectionsSortKey;
            }
            else
            {
                _libraryModel.AvailableColumnSortKeys.Clear();
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Name);
                _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Rating);
                if (IsAllowedToUseMetadataColumn)
                {
                    _libraryModel.AvailableColumnSortKeys.Add(BrowserSortKey.Comment);
                }
                selectedKey = _libraryModel.ContentSortKey;
            }
            // Entries are built from the list just stored on the model, in its order.
            IList<BrowserSortKey> sortKeys = _libraryModel.AvailableColumnSortKeys;
            List<ItemAction> actions = new List<ItemAction>();
            for (int i = 0; i < sortKeys.Count; i++)
            {
                // Each entry carries its key in Tag for OnSortBy and is checked when it equals the
                // stored key. For example, a photos view with metadata allowed yields seven
                // entries, starting with DateTaken.
                ItemAction itemAction = new ItemAction
                {
                    Tag = sortKeys[i],
                    Label = StringTranslator.GetString("sortByString") + "|" + _sortKeyStringDict[sortKeys[i]],
                    ActionCallback = OnSortBy,
                    IsChecked = selectedKey == sortKeys[i]
                };
                actions.Add(itemAction);
            }
            return actions;
        }

        private bool CheckAddTagAction(IDbObject dbObject, string tag)
        {
            // The record check is case-sensitive, but the database check ignores case under the
            // current culture. So a tag "beach" is offered for a record holding "Beach" if the
            // database contains either spelling.
            if (dbObject.Record.Tags.Contains<string>(tag))
            {
                return false;
            }
            if (!_assetDbQuery.Tags.Contains<string>(tag, StringComparer.CurrentCultureIgnoreCase))
            {
                return false;
            }
            return true;
        }

        private void AddTagAction(string tag, List<ItemAction> actions)
        {
            ItemAction itemAction = new ItemAction
            {
                Tag = tag,
                Label = StringTranslator.GetString("applyTagString") + "|" + tag,
                ActionCallback = OnItemApplyTag
            };
            actions.Add(itemAction);
        }

        private void OnItemRemoveTag(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            List<string> newTags = new List<string>();
            // Wraps the single tag in a list and removes it from the whole selection, not just the
            // clicked object.
            newTags.Add((string)tag);
            libraryModel.RemoveTagsFromSelectedItems(newTags);
        }

        private void OnItemApplyTag(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            List<string> newTags = new List<string>();
            // Same single-tag list, this time added to every selected item.
            newTags.Add((string)tag);
            libraryModel.AddTagsToSelectedItems(newTags);
        }

        private void OnItemApplyRating(IDbObject dbObject, object rating, IMediaLibraryModel libraryModel)
        {
            // The unboxing cast throws unless the object passed is a boxed int.
            libraryModel.ApplyRatingToSelectedItems((int)rating);
        }

        private void PresentImageSlideSow(IMediaLibraryModel libraryModel)
        {
            // Each slideshow gets a new player model and a view created for it.
            MediaPlayerModel player = new MediaPlayerModel();
            IView view = ModelViewManager.GetView(player, default);
            // Only selected records whose type id matches the Picture type are included, in
            // selection order.
            uint pictureType = AssetDbHelper.GetTypeId("Picture");
            if (view != null)
            {
                FrameworkElement playerControl = view.UIElement;
                if (playerControl != null)
                {
                    List<string> imagePaths = new List<string>();
                    foreach (IDbObject dbObject in libraryModel.SelectedDbObjects)
                    {
                        DbFileRecord record = dbObject.Record as DbFileRecord;
                        if (record.AssetType == pictureType)
                        {
                            imagePaths.Add(record.FullPath);
                        }
                    }
                    // The player gets its paths, is reset to position 0 and started before the
                    // window opens.
                    player.Source = imagePaths;
                    player.CurrentPosition = 0L;
                    player.Run();

                    // A borderless, maximised black window that hosts the player element.
                    // ShowDialog blocks until that window closes.
                    Window pictureWindow = new Window
                    {
                        WindowStyle = WindowStyle.None,
                        WindowState = WindowState.Maximized,
                        ShowInTaskbar = false,
                        Background = Brushes.Black,

                        Content = playerControl
                    };
                    pictureWindow.ShowDialog();
                }
            }
        }


        private List<ItemAction> OnItemCreateSendSelectionActions(IDbObject dbObject, ItemAction action)
        {
            // The editor manager is fetched each time the menu is built.
            IEditorModelManager editorManager = PublicInterface.Get<IEditorModelManager>();
            List<ItemAction> actions = new List<ItemAction>();
            var purchaseMusicItem = PurchaseMusicItem.Create(dbObject);
            // Purchase items that are not yet purchased get no send entries at all.
            if (purchaseMusicItem != null)
            {
                if (!purchaseMusicItem.IsPurchaseMusicPurchased())
                {
                    return actions;
                }
            }

            // One entry is built for each editor factory that matches the selection under the hint
            // config with the ":sendTo" suffix, and the factory is kept in Tag.
            foreach (IEditorModelFactory factory in editorManager.GetMatchingEditors(_libraryModel.SelectedDbObjects, (MvViewHint.config as string) + ":sendTo"))
            {
                ItemAction itemAction = new ItemAction();
                itemAction.Tag = factory;
                itemAction.Label = StringTranslator.GetString("sendToEditorString") + " " + factory.EditorName;
                itemAction.ActionCallback = OnItemSendSelection;
                actions.Add(itemAction);
            }
            return actions;
        }

        private void OnItemSendSelection(IDbObject dbObject, object editorModelFactory, IMediaLibraryModel libraryModel)
        {
            IEditorModelFactory modelFactory = editorModelFactory as IEditorModelFactory;
            RichLibraryModel richLibraryModel = Model as RichLibraryModel;
            // The attempts run in order: the 3D title handler first, then a library editor, and
            // only if both decline is the chosen factory used.
            if (richLibraryModel.LibraryModel.TryExecute3DTitleItem(new BrowserItemExecuteEventArgs(libraryModel.SelectedDbObjects, null)))
            {
                return;
            }

            if (richLibraryModel.LibraryModel.TryOpenLibraryEditor(libraryModel.SelectedDbObjects))
            {
                return;
            }
            // The editor model is created from the selection with the same ":sendTo" config used
            // to find the factory.
            richLibraryModel.OpenSelectedItemsInEditor(modelFactory.Create(libraryModel.SelectedDbObjects, (MvViewHint.config as string) + ":sendTo", null));
        }

        internal void RaiseItemPlayStarting(BrowserItemPlayEventArgs e)
        {
            // Raises the event only when handlers are attached, passing this view as the sender.
            if (ItemPlayStarting != null)
            {
                ItemPlayStarting(this, e);
            }
        }

        public virtual void SetBarToolPanel(object panel)
        {
        }

        public void SetNewProjectButtonVis(bool vis)
        {
            // The visibility is stored only when the model is a RichLibraryModel; otherwise the
            // call does nothing.
            RichLibraryModel LibModel = Model as RichLibraryModel;
            if (LibModel != null)
            {
                LibModel.NewProjectButtonVis = vis;
            }
        }

    }
}
