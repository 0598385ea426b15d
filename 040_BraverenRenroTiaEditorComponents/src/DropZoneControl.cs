/*
 * Implements a WPF drop zone that accepts a media record or effect records by drag and drop or
 * paste, shows the chosen clip in an inlay preview player with a thumbnail and a position slider,
 * and keeps a list of effect operator properties. A media record goes through
 * GetDroppedMediaDBRecord into the DBRecord setter, which opens a read-only document and assigns
 * Document; that leads to SetObjInDocument, which rebinds the preview to the document's clip.
 * Effect records go through AddEffects into FilterPropertyList, and UpdateFilterNames turns that
 * list into FilterInfoList. Position is kept in step among the DependencyProperty, the player, the
 * slider and an InputValueproperty DataContext. Many methods read the shared _ObjectInDocument,
 * _document and _previewModel fields through GetClip. Loaded and OnApplyTemplate create the
 * preview model before its views, and Unloaded closes them in the reverse order.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.Api;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Followings are a list of dependency properties for this DropZoneControl:
    /// 
    /// DependencyProperty Name: DBRec
    /// Description: DBrecord
    /// Type: DbRecord
    /// Binding Mode: ToTarget only. In XAML, use:<Util:DropZoneControl DBRec="{Binding SomeDBRecord, Mode=OneWay}" />
    /// 
    /// DependencyProperty Name: Document
    /// Description: Document with a fixed (not changing) worktree.
    /// Type: IDocument
    /// Binding Mode: ToTarget only. In XAML, use:<Util:DropZoneControl Document="{Binding SomeDocument, Mode=OneWay}" />
    /// 
    /// DependencyProperty Name: ObjectInDocument
    /// Description: DsObjectID in certain IDocument
    /// Type: IObjectsInDocument
    /// Binding Mode: to and from: In XAML, use:<Util:DropZoneControl ObjectInDocument="{Binding SomeObjectInDocument, Mode=TwoWay}" />
    /// 
    /// DependencyProperty Name: Position
    /// Description: position in ticks of current player
    /// Type: MTime
    /// Binding Mode: to and from In XAML, use:<Util:DropZoneControl Position="{Binding Position, Mode=TwoWay}" />
    /// 
    /// DependencyProperty Name: FilterPropertyList
    /// Description: list of Filter properties
    /// Type: ObservableCollection&lt;IOperatorProperty&gt;
    /// Binding Mode: to and from In XAML, use:<Util:DropZoneControl FilterPropertyList="{Binding FilterPropertyList}" />
    /// 
    /// </summary>
    public class DropZoneControl : BraverenDropzoneBase
    {
        #region private fields
        /// <summary>
        /// Number of frames used to place the first shown frame of a finite clip: SetObjInDocument
        /// divides it by 30.0, aligns the result to the player's frame length and offsets the start
        /// position by it.
        /// </summary>
        private const double dropZoneFrameCount = 10;
        /// <summary>
        /// Bound to this control in the constructor; its CanDrop and Dropped events drive OnCanDrop
        /// and OnDropped.
        /// </summary>
        private DropManager _dropManager;
        /// <summary>
        /// Asset type ids are looked up by name in the constructor; if no registry is available
        /// they keep the uint default of 0.
        /// </summary>
        uint _audioAssetType;
        uint _videoAssetType;
        uint _pictureAssetType;
        uint _movieBundleAssetType;
        uint _discBundleAssetType;
        /// <summary>
        /// Asset type of effect compositions; CheckEffectRecord accepts a file record only when its
        /// type equals this id.
        /// </summary>
        uint _fxCompositionType;
        /// <summary>
        /// Asset type id for single effects; a DbFxRecord, or the super record of a DbSubRecord,
        /// must have this type to count as an effect.
        /// </summary>
        uint _effectType;
        /// <summary>
        /// Asset type ids that CheckMediaRecord rejects when DroppableMedia includes
        /// SupportVisiableMedia; the list stays empty if the registry was unavailable.
        /// </summary>
        List<uint> _unVisiableMedia = new List<uint>();

        /// <summary>
        /// Record last accepted by the DBRecord setter; SetObjInDocument clears it on every call,
        /// so the setter writes it again after assigning Document.
        /// </summary>
        DbRecord _dbrec;
        /// <summary>
        /// Document holding the tracked object; written by the Document setter and also directly by
        /// SetObjInDocument when the bound object belongs to another document.
        /// </summary>
        IDocument _document;
        /// <summary>
        /// Read-only document opened by the DBRecord setter and owned by this control;
        /// CloseOpenedDocument closes it when it is replaced.
        /// </summary>
        IDocument _openedDocument;
        /// <summary>
        /// Keeps the slider border's child while the views are closed so that CreatePreviewViews
        /// can put it back.
        /// </summary>
        UIElement _sliderElement;
        /// <summary>
        /// Field copy of the tracked object that GetClip reads; only SetObjInDocument assigns it.
        /// </summary>
        IObjectsInDocument _ObjectInDocument;
        /// <summary>
        /// Record guid of the tracked clip as seen at the last SetObjInDocument; it detects that a
        /// clip kept its object id but got new media.
        /// </summary>
        Guid _dbObjectGuid = Guid.Empty;
        /// <summary>
        /// Still flag cached from the record accepted by DBRecord; while it is null, GetIsStill
        /// works it out from the clip or track durations.
        /// </summary>
        bool? _bStillmedia;
        /// <summary>
        /// Whether the current media carries audio; it decides whether the mute button is enabled.
        /// </summary>
        bool _bHasAudio;
        IPreviewMediaPlayerModel _previewModel;
        IView _preview; // as inlay
        UIElement _previewElement;
        DropZoneThumbnail _thumbnailElement;
        ShowNumberControl _showNumberElement;
        /// <summary>
        /// While a context menu is open, mouse enter and leave do not switch the preview on or off,
        /// so the preview state stays as it was when the menu opened.
        /// </summary>
        bool _contextMenuOpen;
        /// <summary>
        /// Mirror of the bEntireTrackToPlay DependencyProperty, kept current by its change callback
        /// and read by the duration and still checks.
        /// </summary>
        bool _bEntireTrackToPlay;
        #endregion
        #region public routed events
        /// <summary>
        /// Raised by DeleteMotionTrackCommand and bubbles up, so an ancestor carries out the
        /// deletion; this control removes nothing itself.
        /// </summary>
        public static readonly RoutedEvent DeleteMotionTrackRequireEvent = EventManager.RegisterRoutedEvent(
            "DeleteMotionTrackRequire", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(DropZoneControl)
        );
        #endregion

        #region public dependency properties
        /// <summary>
        /// Set from the drop manager while something is dragged over the control, and reset to None
        /// on drag leave, drop and paste.
        /// </summary>
        public static readonly DependencyProperty DropFlagsProperty
            = DependencyProperty.Register
                ("DropFlags", typeof(DropFlags), typeof(DropZoneControl),
                    new FrameworkPropertyMetadata(DropFlags.None));

        /// <summary>
        /// Each change is forwarded to the drop manager, which styles the drag feedback.
        /// </summary>
        public static readonly DependencyProperty DropFeedBackStyleProperty
            = DependencyProperty.Register("DropFeedBackStyle", typeof(Style), typeof(DropZoneControl),
                                        new UIPropertyMetadata(null, OnDropFeedBackStyleChanged));

        /// <summary>
        /// Flag set that selects the media and effect kinds this zone accepts; the default takes
        /// video, still and audio media.
        /// </summary>
        public static readonly DependencyProperty DroppableMediaProperty
            = DependencyProperty.Register("DroppableMedia", typeof(DropZoneControlMedia), typeof(DropZoneControl),
                 new PropertyMetadata(DropZoneControlMedia.Video | DropZoneControlMedia.Still | DropZoneControlMedia.Audio));

        /// <summary>
        /// No change callback: setting DBRec alone loads nothing, while the DBRecord setter writes
        /// it after a successful load.
        /// </summary>
        public static readonly DependencyProperty DBRecProperty
            = DependencyProperty.Register("DBRec", typeof(DbRecord), typeof(DropZoneControl));

        /// <summary>
        /// Changes from a binding are routed through SetObjInDocument, which reloads the preview
        /// for the new object.
        /// </summary>
        public static readonly DependencyProperty ObjectInDocumentProperty
            = DependencyProperty.Register("ObjectInDocument", typeof(IObjectsInDocument), typeof(DropZoneControl),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(ObjectInDocumentChanged)));

        private static readonly MTime DefaultPosition = new MTime(0.0);
        /// <summary>
        /// The change callback pushes the new value into the preview player and converts it into a
        /// slider fraction.
        /// </summary>
        public static readonly DependencyProperty PositionProperty
            = DependencyProperty.Register("Position", typeof(MTime), typeof(DropZoneControl),
            new FrameworkPropertyMetadata(DefaultPosition, new PropertyChangedCallback(PositionChanged)));

        /// <summary>
        /// The callback fires only when the whole collection is replaced, not on Add or Remove, so
        /// code that edits the collection calls UpdateFilterNames itself.
        /// </summary>
        public static readonly DependencyProperty FilterPropertyListProperty = DependencyProperty.Register("FilterPropertyList",
            typeof(ObservableCollection<IOperatorProperty>), typeof(DropZoneControl), new PropertyMetadata(FilterPropertyListChanged));

        /// <summary>
        /// Chooses whether duration, still detection and playback cover every clip in the parent
        /// track or just the tracked clip.
        /// </summary>
        public static readonly DependencyProperty bEntireTrackToPlayProperty
            = DependencyProperty.Register("bEntireTrackToPlay", typeof(bool), typeof(DropZoneControl),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(bEntireTrackToPlayChanged)));

        #endregion


        #region public constructor
        /// <summary>
        /// The preview model and views are created here before any template exists, so the borders
        /// are still null and the views are only attached later by OnApplyTemplate or OnLoaded.
        /// </summary>
        public DropZoneControl()
        {
            _dropManager = new DropManager(this);
            _dropManager.CanDrop += OnCanDrop;
            _dropManager.Dropped += OnDropped;

            IAssetTypeRegistry assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
            if (assetTypeRegistry != null)
            {
                _audioAssetType = assetTypeRegistry.GetTypeIdByName("Audio");
                _videoAssetType = assetTypeRegistry.GetTypeIdByName("Video");
                _pictureAssetType = assetTypeRegistry.GetTypeIdByName("Picture");
                _movieBundleAssetType = assetTypeRegistry.GetTypeIdByName(ProjectFileTypes.ProjectBundleAssetName);
                _discBundleAssetType = assetTypeRegistry.GetTypeIdByName(DVDEditorAssetTypes.DVDProjectBundleAssetName);
                _fxCompositionType = assetTypeRegistry.GetTypeIdByName(EffectCompositionModel.AssetTypeString);
                _effectType = assetTypeRegistry.GetTypeIdByName("Filter");
                // Audio is also in the rejected list, so a zone in SupportVisiableMedia mode does
                // not accept audio.
                _unVisiableMedia.Add(assetTypeRegistry.GetTypeIdByName("Audio"));
                _unVisiableMedia.Add(assetTypeRegistry.GetTypeIdByName("Transition"));
                _unVisiableMedia.Add(assetTypeRegistry.GetTypeIdByName("InternalContent"));
                _unVisiableMedia.Add(assetTypeRegistry.GetTypeIdByName("InternalImage"));
                _unVisiableMedia.Add(assetTypeRegistry.GetTypeIdByName("SoundStage"));
                _unVisiableMedia.Add(assetTypeRegistry.GetTypeIdByName("SoundStageExtUi"));
                _unVisiableMedia.Add(assetTypeRegistry.GetTypeIdByName("Filter"));
                _unVisiableMedia.Add(assetTypeRegistry.GetTypeIdByName("DVDMenu"));
                _unVisiableMedia.Add(assetTypeRegistry.GetTypeIdByName("MenuButton"));
                _unVisiableMedia.Add(assetTypeRegistry.GetTypeIdByName("MenuProject"));
                _unVisiableMedia.Add(assetTypeRegistry.GetTypeIdByName("DVDProjectBundle"));
                _unVisiableMedia.Add(assetTypeRegistry.GetTypeIdByName("MovieProjectBundle"));
            }

            CreatePreviewModel();
            CreatePreviewViews();

            this.Loaded += new RoutedEventHandler(OnLoaded);
            this.Unloaded += new RoutedEventHandler(OnUnloaded);
            this.MouseEnter += new MouseEventHandler(OnMouseEnter);
            this.MouseLeave += new MouseEventHandler(OnMouseLeave);

            // Moves the PropertyChanged subscription to the new DataContext so that its Position
            // changes reach this control.
            this.DataContextChanged += OnDataContextChanged;

            ClearMediaCommand = new ModelCommand(ClearMediaExecute, ClearMediaCanExecute);
            DeleteEffectsCommand = new ModelCommand(DeleteEffectsExecute, DeleteEffectsCanExecute);
            EditNameCommand = new ModelCommand(EditNameExecute, null);
            DeleteMotionTrackCommand = new ModelCommand(DeleteMotionTrackExecute, null);
            PasteCommand = new ModelCommand(PasteExecute, PasteCanExecute);
        }


        /// <summary>
        /// Unsubscribes from the old DataContext before subscribing to the new one, so an old view
        /// model no longer drives Position.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            INotifyPropertyChanged npc = e.OldValue as INotifyPropertyChanged;
            if(npc != null)
            {
                 npc.PropertyChanged -= OnDataContextPropertyChanged;                
            }

            npc = e.NewValue as INotifyPropertyChanged;
            if(npc != null)
            {
                npc.PropertyChanged += OnDataContextPropertyChanged;
            }
        }
        /// <summary>
        /// Recreates the model and views that OnUnloaded released; the model comes first because
        /// CreatePreviewViews builds its view from _previewModel.
        /// </summary>
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            CreatePreviewModel();
            CreatePreviewViews();
            UpdateViewVisiblity();
            UpdateMuteVisiblity();
            UpdateFilterNames();
            UpdateThumbnail(true);
            if (_muteButton != null)
                _muteButton.Click += OnMuteButtonClick;

            // Removing the handler before adding it keeps a single subscription when
            // OnDataContextChanged has already subscribed.
            INotifyPropertyChanged npc = DataContext as INotifyPropertyChanged;
            if (npc != null)
            {
                npc.PropertyChanged -= OnDataContextPropertyChanged;
                npc.PropertyChanged += OnDataContextPropertyChanged;
            }
        }
        /// <summary>
        /// Views are closed before the model is shut down; the model is set to null, so the next
        /// Loaded creates a new one.
        /// </summary>
        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ClosePreviewViews();
            ClosePreviewModel();
            if (_muteButton != null)
                _muteButton.Click -= OnMuteButtonClick;

            INotifyPropertyChanged npc = DataContext as INotifyPropertyChanged;
            if(npc != null)
            {
                npc.PropertyChanged -= OnDataContextPropertyChanged;
            }
        }
        #endregion


        #region public methods
        /// <summary>
        /// After base.OnApplyTemplate the template's borders, slider and name editor can be
        /// non-null, so the views are created or attached and the handlers are hooked here.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            CreatePreviewModel();
            CreatePreviewViews();
            UpdateViewVisiblity();
            UpdateMuteVisiblity();
            UpdateFilterNames();
            
            if (_slider != null)
                _slider.ValueChanged += OnSliderValueChanged;

            if (_nameEditor != null)
            {
                _nameEditor.LostKeyboardFocus += OnLostKeyboardFocus;
                _nameEditor.KeyUp += OnKeyUp;
            }
        }
        #region Command
        /// <summary>
        /// Only raises the bubbling request; the handler further up removes the motion track.
        /// </summary>
        private void DeleteMotionTrackExecute(object parameter)
        {
            RaiseEvent(new RoutedEventArgs(DeleteMotionTrackRequireEvent, this));
        }

        /// <summary>
        /// Works only when the DataContext is an InputValueproperty: it shows the editor filled
        /// with the current name and selects all of it so typing replaces it; OnLostKeyboardFocus
        /// commits the edit.
        /// </summary>
        private void EditNameExecute(object parameter)
        {
            InputValueproperty inputValue = this.DataContext as InputValueproperty;
            if (inputValue == null)
            {
                return;
            }

            if (_nameEditor != null)
            {
                _nameEditor.Text = inputValue.DisplayName;
                _nameEditor.Visibility = Visibility.Visible;
                _nameEditor.Focus();
                Keyboard.Focus(_nameEditor);
                _nameEditor.Select(0, _nameEditor.Text.Length);
            }
        }

        /// <summary>
        /// Hides the editor and commits the text as DisplayName; an empty text leaves the old name
        /// unchanged.
        /// </summary>
        private void OnLostKeyboardFocus(object sender, RoutedEventArgs e)
        {
            InputValueproperty inputValue = this.DataContext as InputValueproperty;
            if (inputValue == null)
            {
                return;
            }

            _nameEditor.Visibility = Visibility.Hidden;
            if (_nameEditor.Text != string.Empty && _nameEditor.Text != null)
            {
                inputValue.DisplayName = _nameEditor.Text;
            }
        }

        /// <summary>
        /// Return clears keyboard focus, which raises LostKeyboardFocus and so commits the name
        /// through OnLostKeyboardFocus.
        /// </summary>
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb != null && e.Key == Key.Return)
            {
                Keyboard.ClearFocus();
            }
        }
        #endregion

        #endregion


        #region public properties

        public DropFlags DropFlags
        {
            get { return (DropFlags)GetValue(DropFlagsProperty); }
            set { SetValue(DropFlagsProperty, value); }
        }

        /// <summary>
        /// The drop manager exists from the constructor on, so a style set in XAML reaches it.
        /// </summary>
        static void OnDropFeedBackStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropZoneControl ctrl = d as DropZoneControl;
            if (ctrl != null && ctrl._dropManager != null)
            {
                ctrl._dropManager.DropFeedBackStyle = (Style)e.NewValue;
            }
        }
        /// <summary>
        /// Property for adorner tag during dragging.
        /// </summary>
        public Style DropFeedBackStyle
        {
            get { return (Style)GetValue(DropFeedBackStyleProperty); }
            set { SetValue(DropFeedBackStyleProperty, value); }
        }

        public DropZoneControlMedia DroppableMedia
        {
            get { return (DropZoneControlMedia)GetValue(DroppableMediaProperty); }
            set { SetValue(DroppableMediaProperty, value); }
        }

        // Clearing DropFlags when dragging is interrupted
        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);
            DropFlags = DropFlags.None;
        }

        /// <summary>
        /// Accepts with Copy when the first dragged object is acceptable media, or when a valid
        /// object is tracked and at least one dragged record is an acceptable effect; anything else
        /// is refused with None.
        /// </summary>
        void OnCanDrop(object sender, DropEventArgs e)
        {
            DropFlags = e.DropFlags;
            e.DragEventArgs.Effects = DragDropEffects.None;
            if (GetDroppedMediaDBRecord(e.DragEventArgs.Data) != null ||
                (_ObjectInDocument != null && _ObjectInDocument.ObjectID != ID.InvalidId && GetDroppedEffectDBRecords(e.DragEventArgs.Data) != null))
            {
                e.DragEventArgs.Effects = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Public entry that lets other code deliver a drop as if it came from the drop manager.
        /// </summary>
        public void Dropped(object sender, DropEventArgs e)
        {
            OnDropped(sender, e);
        }
        /// <summary>
        /// Media wins over effects: if the first dragged object is acceptable media it replaces the
        /// current media and any effect records in the same drop are ignored.
        /// </summary>
        void OnDropped(object sender, DropEventArgs e)
        {
            InputValueproperty vp = this.DataContext as InputValueproperty;
            if(vp != null)
            {
                vp.FollowObjectHintVisibility = Visibility.Hidden;
            }
            DropFlags = DropFlags.None;

            DbRecord rec = GetDroppedMediaDBRecord(e.DragEventArgs.Data);
            if (rec != null)
            {
                DBRecord = rec;
            }
            else
            {
                IList<DbRecord> effectList = GetDroppedEffectDBRecords(e.DragEventArgs.Data);
                if (effectList != null && effectList.Count > 0)
                {
                    AddEffects(effectList);
                }
            }
        }

        #region Media
        /// <summary>
        /// Looks only at the first dragged object; for example, dropping [effect, video] returns
        /// null because the effect comes first, even though the second item is video.
        /// </summary>
        DbRecord GetDroppedMediaDBRecord(IDataObject data)
        {
            bool bStill = false;
            bool bAudio = false;
            if (!data.GetDataPresent(DragDropFormats.DbObjectList))
            {
                return null;
            }
            object o = data.GetData(DragDropFormats.DbObjectList);
            if (o == null)
            {
                return null;
            }
            // The helper's result is cast to a list; a payload of any other shape gives null here.
            IList<IDbObject> dbObjects = DataObjectHelper.GetData(data, DragDropFormats.DbObjectList) as IList<IDbObject>;
            if (dbObjects == null || dbObjects.Count == 0)
            {
                return null;
            }

            if (!CheckMediaRecord(dbObjects[0].Record, out bStill, out bAudio))
            {               
                return null;
            }

            return dbObjects[0].Record;
        }

        /// <summary>
        /// Collects every dragged record that passes CheckEffectRecord, keeping its order, and
        /// returns null rather than an empty list when none qualify; callers test for null. For
        /// example, [video, effectA, effectB] gives [effectA, effectB].
        /// </summary>
        IList<DbRecord> GetDroppedEffectDBRecords(IDataObject data)
        {
            IList<DbRecord> effects = null;
            if (!data.GetDataPresent(DragDropFormats.DbObjectList))
            {
                return effects;
            }
            object o = data.GetData(DragDropFormats.DbObjectList);
            if (o == null)
            {
                return effects;
            }
            IList<IDbObject> dbObjects = DataObjectHelper.GetData(data, DragDropFormats.DbObjectList) as IList<IDbObject>;
            if (dbObjects == null || dbObjects.Count == 0)
            {
                return effects;
            }

            foreach (IDbObject dbObj in dbObjects)
            {
                if (CheckEffectRecord(dbObj.Record))
                {
                    if (effects == null)
                    {
                        effects = new List<DbRecord>();
                    }
                    effects.Add(dbObj.Record);
                }
            }
            return effects;
        }

        /// <summary>
        /// DBRecord with less strict type constraints that actually can be set
        /// </summary>
        public DbRecord DBRec
        {
            get { return (DbRecord)GetValue(DBRecProperty); }
            set
            {
                SetValue(DBRecProperty, value);
            }
        }

        /// <summary>
        /// The setter checks the record, opens a read-only document for it by record kind and
        /// assigns Document, which rebinds the tracked object and the preview; setting null clears
        /// the document and releases the owned one.
        /// </summary>
        public DbRecord DBRecord
        {
            get
            {
                return _dbrec;
            }
            set
            {
                // Reference comparison: setting the same record again opens nothing and raises no
                // change.
                if (_dbrec == value)
                {
                    return;
                }
                // Clearing Document untracks the object before the owned document is closed, so
                // the preview is not left pointing at a closed document.
                if (value == null)
                {
                    Document = null;
                    CloseOpenedDocument(null);
                    _dbrec = null;
                    DBRec = null;
                }
                else
                {
                    bool bStill, bAudio;
                    // A rejected record returns before the change notification and leaves every
                    // field as it was.
                    if (!CheckMediaRecord(value, out bStill, out bAudio))
                    {
                        return;
                    }

                    IDocumentManager dm = PublicInterface.Get<IDocumentManager>();
                    if (dm == null)
                    {
                        return;
                    }
                    _dbrec = value;
                    IDocument doc = null;
                    // File and fx records are opened by their own guid; a sub record opens its
                    // super record at its sub-id path. Any other record kind leaves doc null.
                    if (_dbrec is DbFileRecord)
                    {
                        doc = dm.OpenReadOnlyDocument(_dbrec.Guid);
                    }
                    else if (_dbrec is DbSubRecord)
                    {
                        DbSubRecord DbSubRec = _dbrec as DbSubRecord;
                        doc = dm.OpenReadOnlyDocument(DbSubRec.SuperRecordId, DbSubRec.SubIdPath);
                    }
                    else if (_dbrec is DbFxRecord)
                    {
                        doc = dm.OpenReadOnlyDocument(_dbrec.Guid);
                    }

                    // When no document could be opened, _dbrec keeps the new record while Document
                    // and the tracked object stay unchanged.
                    if (doc != null)
                    {
                        // The still and audio flags are set before Document, so the visibility
                        // update that SetObjInDocument runs already sees them.
                        _bStillmedia = bStill;
                        _bHasAudio = bAudio;
                        DBRec = _dbrec;
                        // Assigning Document ends in SetObjInDocument, which clears _dbrec; the
                        // next line sets it again.
                        Document = doc;
                        _dbrec = value;
                        // Closes the document owned before this one, unless it is the same
                        // document, and makes the new one the owned document.
                        CloseOpenedDocument(doc);
                    }
                }
                OnPropertyChanged("DBRecord");
            }
        }

        /// <summary>
        /// Closes the owned document unless it is keep, then records keep as owned; passing null
        /// releases ownership. Without a document manager nothing is closed, but the reference is
        /// still replaced.
        /// </summary>
        private void CloseOpenedDocument(IDocument keep)
        {
            IDocumentManager dm = PublicInterface.Get<IDocumentManager>();
            if (_openedDocument != null && _openedDocument != keep && dm != null)
            {
                dm.CloseDocument(_openedDocument.DocumentId);
            }
            _openedDocument = keep;
        }

        /// <summary>
        /// Reduces the record to a file-level record: a sub record uses its super record when that
        /// is a file record, and an fx record is used as it is. With SupportVisiableMedia, any
        /// asset type not in _unVisiableMedia passes; otherwise the type must be audio, video or
        /// picture and its flag must be set. For example, with DroppableMedia = Video | Still an
        /// audio record fails.
        /// </summary>
        private bool CheckMediaRecord(DbRecord rec, out bool bStill, out bool bAudio)
        {
            bStill = false;
            bAudio = false;
            DbRecord DbFileRec = rec as DbFileRecord;
            DbSubRecord DbSubRec = rec as DbSubRecord;
            DbFxRecord DbFxRec = rec as DbFxRecord;

            if (DbSubRec != null)
            {
                DbFileRec = DbSubRec.SuperRecord as DbFileRecord;
            }
            else if (DbFxRec != null)
            {
                DbFileRec = DbFxRec;
            }

            if (DbFileRec == null)
            {
                return false;
            }
            if ((DroppableMedia & DropZoneControlMedia.SupportVisiableMedia) != 0)
            {
                if (_unVisiableMedia.Contains(DbFileRec.AssetType))
                {
                    return false;
                }
            }
            else
            {
                if (DbFileRec.AssetType != _audioAssetType
                    && DbFileRec.AssetType != _videoAssetType
                    && DbFileRec.AssetType != _pictureAssetType)
                {
                    return false;
                }

                if ((DbFileRec.AssetType == _audioAssetType && (DroppableMedia & DropZoneControlMedia.Audio) == 0) ||
                    (DbFileRec.AssetType == _videoAssetType && (DroppableMedia & DropZoneControlMedia.Video) == 0) ||
                    (DbFileRec.AssetType == _pictureAssetType && (DroppableMedia & DropZoneControlMedia.Still) == 0))
                {
                    return false;
                }
            }
            // The out flags are only meaningful when the method returns true; on every false path
            // they stay false.
            bStill = DbFileRec.AssetType == _pictureAssetType;
            bAudio = DbFileRec.AssetType == _audioAssetType;

            return true;
        }

        /// <summary>
        /// Assigning a document tracks its root object and assigning null stops tracking; a
        /// document set here is not owned, since only DBRecord and CloseOpenedDocument manage
        /// ownership.
        /// </summary>
        public IDocument Document
        {
            get
            {
                return _document;
            }
            set
            {
                if (_document != value)
                {
                    _document = value;
                    OnPropertyChanged("Document");

                    if (_document != null)
                    {
                        SetObjInDocument(new ObjectsInDocument(_document, _document.RootObjectId));
                    }
                    else
                    {
                        SetObjInDocument(null);
                    }
                }
            }
        }

        public IObjectsInDocument ObjectInDocument
        {
            get { return (IObjectsInDocument)GetValue(ObjectInDocumentProperty); }
            set { SetValue(ObjectInDocumentProperty, value); }
        }

        /// <summary>
        /// SetObjInDocument writes the same value back into this property; an equal value does not
        /// raise the callback again, so there is no loop.
        /// </summary>
        static void ObjectInDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropZoneControl ctrl = d as DropZoneControl;
            if (ctrl == null)
            {
                return;
            }
            ctrl.SetObjInDocument(e.NewValue as IObjectsInDocument);
        }

        /// <summary>
        /// A still flag cached from an accepted record takes precedence. Otherwise, in entire-track
        /// mode the media is still only if no clip in the parent track has a finite duration, and
        /// it counts as still when there is no parent. In single-clip mode the clip must exist and
        /// have an infinite duration. For example, a track holding one infinite clip and one
        /// five-unit clip is not still.
        /// </summary>
        private bool GetIsStill()
        {
            if (_bStillmedia != null)
            {
                return (bool)_bStillmedia;
            }
            IBaseClip clip = null;
            ICategories cat = null;
            IObjectSnapshot parent = null;
            GetClip(out clip, out cat, out parent);
            bool bIsStill = true;
            if (_bEntireTrackToPlay)
            {
                if (parent != null)
                {
                    bIsStill = true;
                    ITrack track = parent.As<ITrack>();

                    if (track != null)
                    {
                        for (uint i = 0; i < track.GetClipCount(); i++)
                        {
                            IBaseClip sonClip = track.GetClip(i);
                            if (sonClip != null)
                            {
                                if (!sonClip.ClipDuration.IsInfinity)
                                {
                                    bIsStill = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                bIsStill = (clip != null) && clip.ClipDuration.IsInfinity;
            }
            return bIsStill;
        }

        /// <summary>
        /// Returns the record guid behind the object's clip, or Guid.Empty when the object,
        /// document, snapshot, clip or record is missing; unlike GetClip, it does not read
        /// _ObjectInDocument.
        /// </summary>
        private Guid GetDbObjectGuidFromObjectInDocument(IObjectsInDocument iOID)
        {
            Guid rtn = Guid.Empty;
            if (iOID == null || iOID.Document == null || iOID.ObjectID == null)
            {
                return rtn;
            }

            IObjectSnapshot clipObj = iOID.Document.GetObject(iOID.ObjectID);
            if (clipObj == null)
            {
                return rtn;
            }
            IBaseClip clip = clipObj.As<IBaseClip>();
            if (clip == null)
            {
                return rtn;
            }
            IDbObject dbObj = SequenceHelper.GetClipDbObject(clip);
            if (dbObj != null && dbObj.Record != null)
            {
                rtn = dbObj.Record.Guid;
            }
            return rtn;
        }

        /// <summary>
        /// Rebinds the control to a new object: it returns early when both values are null, or when
        /// document id, object id and record guid all match. Otherwise it unloads the old preview,
        /// stores the object, resolves the clip, sets the start position and preview range,
        /// reactivates the preview and refreshes the views. For example, the same clip slot with
        /// new media gives a different guid and so reloads.
        /// </summary>
        private void SetObjInDocument(IObjectsInDocument iOID)
        {
            // Runs before the early returns, so even an unchanged object clears _dbrec.
            _dbrec = null;

            if (iOID == null && _ObjectInDocument == null) // both null
            {
                return;
            }

            Guid newDbObjectGuid = GetDbObjectGuidFromObjectInDocument(iOID);

            if (iOID != null && //both non-null
                _ObjectInDocument != null &&

                iOID.Document.DocumentId == _ObjectInDocument.Document.DocumentId &&
                iOID.ObjectID == _ObjectInDocument.ObjectID &&
                newDbObjectGuid == _dbObjectGuid)
            {
                return;
            }

            // Unloads while _ObjectInDocument still holds the old object, so the GetClip call
            // inside DoDeActivatePreviewModel finds the old parent to detach.
            if (_previewModel != null && _previewModel.IsAssetLoaded)
            {
                DoDeActivatePreviewModel();
            }
            _ObjectInDocument = iOID;
            // Writing the field directly instead of going through the Document setter does not
            // re-enter SetObjInDocument.
            if ((iOID != null) && (_document != iOID.Document))
            {
                _document = iOID.Document;
                OnPropertyChanged("Document");
            }
            IBaseClip clip;
            ICategories cat;
            IObjectSnapshot parent;
            // Besides finding the clip, GetClip copies the sequence video format into the player,
            // which the frame alignment below relies on.
            GetClip(out clip, out cat, out parent);
            _dbObjectGuid = Guid.Empty;
            if (clip != null)
            {
                IDbObject dbObj = SequenceHelper.GetClipDbObject(clip);
                if (dbObj != null && dbObj.Record != null)
                {
                    _dbObjectGuid = dbObj.Record.Guid;
                }
            }
            // Audio is present when the Audio bit is set in the category mask, even if other bits
            // are set too.
            _bHasAudio = cat != null && (((int)cat.Categories & (int)SourceCategories.Audio) == (int)SourceCategories.Audio);
            if (clip != null)
            {
                MTime dur = clip.ClipDuration;
                // Only finite clips get a new position and range; stills keep the current
                // Position.
                if (!dur.IsInfinity && _previewModel != null)
                {
                    if (_previewModel != null && _previewModel.M_Player != null)
                    {
                        VideoFormat vf = _previewModel.M_Player.DropZoneVideoFormat;
                        // The offset is 10 / 30.0, aligned to the frame length; when the aligned
                        // offset is longer than ClipDuration, the position falls back to ClipIn,
                        // otherwise it is ClipIn plus the offset.
                        MTime showFrameDur = new MTime(dropZoneFrameCount / 30.0);
                        MTime showFrameEnd = showFrameDur.Align((double)_previewModel.M_Player.DropZoneVideoFormat.FrameLength);
                        Position = showFrameEnd > clip.ClipDuration ? clip.ClipIn : clip.ClipIn + showFrameEnd;
                    }
                    else
                    {
                        Position = clip.ClipIn;
                    }

                    // The preview plays from ClipIn to ClipIn plus ClipDuration.
                    _previewModel.StartPos = clip.ClipIn;
                    _previewModel.EndPos = clip.ClipDuration + clip.ClipIn;


                }
            }

            // Re-enables the preview for the new object and refreshes the views before the value
            // is written back for TwoWay bindings.
            ActivatePreviewModel();
            UpdateViewVisiblity();
            UpdateMuteVisiblity();
            UpdateThumbnail();

            SetValue(ObjectInDocumentProperty, iOID);
            OnPropertyChanged("ObjectInDocument");
        }

        /// <summary>
        /// Reads the snapshot of the tracked object, takes AllObjects[1] as parent when it is an
        /// input list or track, and takes AllObjects[2], or else the document root, as the
        /// sequence. A DVD project falls back to the sequence of its first bucket. As a side effect
        /// it copies the sequence's video format into the player. All outputs are null when no
        /// valid object is tracked.
        /// </summary>
        private void GetClip(out IBaseClip iBC, out ICategories iC, out IObjectSnapshot iParent)
        {
            iBC = null;
            iC = null;
            iParent = null;
            if (_ObjectInDocument != null && _document != null && !_ObjectInDocument.ObjectID.IsInvalid())
            {
                IObjectSnapshot snapshot = _document.GetObject(_ObjectInDocument.ObjectID);
                if (snapshot != null)
                {
                    iBC = snapshot as IQueryInterface as IBaseClip;
                    iC = snapshot as IQueryInterface as ICategories;
                }
                // Element 1 of AllObjects is treated as the container of the clip; other kinds of
                // object are not returned as the parent.
                if (_ObjectInDocument.AllObjects != null && _ObjectInDocument.AllObjects.Length > 1
                    && !_ObjectInDocument.AllObjects[1].IsInvalid())
                {
                    snapshot = _document.GetObject(_ObjectInDocument.AllObjects[1]);
                    if (snapshot != null)
                    {
                        if (snapshot.Is<IInputList>() || snapshot.Is<ITrack>())
                        {
                            iParent = snapshot;
                        }
                    }
                }

                IObjectSnapshot sequenceObject = null;
                if (_ObjectInDocument.AllObjects != null && _ObjectInDocument.AllObjects.Length > 2
                    && !_ObjectInDocument.AllObjects[2].IsInvalid())
                {
                    snapshot = _document.GetObject(_ObjectInDocument.AllObjects[2]);
                    if (snapshot != null && snapshot.Is<ISequence>())
                    {
                        sequenceObject = snapshot;
                    }
                }

                if (sequenceObject == null)
                {
                    sequenceObject = _document.GetObject(_document.RootObjectId);
                }

                ISequence sequence = sequenceObject as IQueryInterface as ISequence;
                IDVDProject dvdProject = sequenceObject as IQueryInterface as IDVDProject;
                if (sequence == null && dvdProject != null)
                {
                    uint bucketCount = dvdProject.BucketCount;
                    if (bucketCount > 0)
                        sequence = dvdProject.GetBucket(0).GetSequence();
                }
                if (sequence != null)
                {
                    VideoFormat videoFormat = new VideoFormat();
                    bool bGetFormat = sequence.GetVideoFormat(out videoFormat);
                    if (bGetFormat && _previewModel != null)
                        _previewModel.M_Player.DropZoneVideoFormat = videoFormat;
                }
            }
        }

        public MTime Position
        {
            get { return (MTime)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        /// <summary>
        /// Sends the new value to the player only when it differs from the player's position, then
        /// updates the slider. With a track parent, duration comes from the marks: for one clip it
        /// is markOut − markIn, in entire-track mode it is the sum over all clips from start 0. For
        /// example, ClipIn 10, duration 20 and position 15 give a slider value of 0.25.
        /// </summary>
        static void PositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropZoneControl ctrl = d as DropZoneControl;
            if (ctrl == null)
            {
                return;
            }
            if (ctrl._previewModel != null
                && ctrl._previewModel.M_Player != null
                && ctrl._previewModel.M_Player.Player != null
                && ctrl._previewModel.M_Player.Player.Position != (MTime)e.NewValue)
            {
                ctrl._previewModel.M_Player.Player.Position = (MTime)e.NewValue;
            }
            if (ctrl._slider != null)
            {
                IBaseClip clip;
                ICategories cat;
                IObjectSnapshot parent;
                ctrl.GetClip(out clip, out cat, out parent);
                MTime dur = MTime.Zero;
                if (clip != null)
                {
                    dur = clip.ClipDuration;
                    if (parent != null && parent.Is<ITrack>())
                    {
                        ITrack track = parent.As<ITrack>();

                        if (ctrl._bEntireTrackToPlay)
                        {
                            dur = MTime.Zero;
                            for (uint i = 0; i < track.GetClipCount(); i++)
                            {
                                dur = dur + track.GetMarkOut(i) - track.GetMarkIn(i);
                            }
                        }
                        else
                        {
                            uint index = track.GetClipIndex(clip.ObjectId);
                            dur = track.GetMarkOut(index) - track.GetMarkIn(index);
                        }
                    }
                }
                // A zero, unassigned or infinite duration cannot be divided by, so the slider is
                // parked at 0.
                if (dur == MTime.Zero || dur.IsUnassigned || dur.IsInfinity)
                {
                    ctrl._slider.Value = 0;
                }
                else
                {
                    MTime position = (MTime)e.NewValue;
                    MTime startTime = (ctrl._bEntireTrackToPlay ? new MTime(0.0) : clip.ClipIn);
                    ctrl._slider.Value = (double)((position - startTime) / dur);
                }
            }
        }
        #endregion
        #endregion
        #region preview player
        /// <summary>
        /// Creates the model only once per lifetime, until ClosePreviewModel; the player is set to
        /// CPU display at quarter display quality.
        /// </summary>
        private void CreatePreviewModel()
        {
            if (_previewModel == null)
            {
                _previewModel = ClassTypeImplementingInterface.CreateInstance<IPreviewMediaPlayerModel>();
                if (_previewModel != null)
                {
                    _previewModel.Initialize(new MVCInfo());
                    if (_previewModel.M_Player != null)
                    {
                        _previewModel.M_Player.ForceCPUDisplay = true;
                        _previewModel.M_Player.ForceDisplayQuality = RTDisplayQuality.DQ_Quarter;
                        _previewModel.M_Player.PlaybackQualityMode = PlaybackQuality.Best;
                        _previewModel.M_Player.PlaybackDisplayMode = PlaybackDisplayMode.Auto;
                    }
                }
            }
        }
        /// <summary>
        /// Needs both the clip and its categories. Clips whose category is exactly audio, and clips
        /// without a parent, are previewed alone; other clips are previewed through their input
        /// list or track, and a track uses the entire-track flag.
        /// </summary>
        private void ActivatePreviewModel()
        {
            if (_document != null && _previewModel != null)
            {
                IBaseClip clip;
                ICategories cat;
                IObjectSnapshot parent;
                GetClip(out clip, out cat, out parent);
                if (clip != null && cat != null)
                {
                    if (parent != null && cat.Categories != SourceCategories.Audio)
                    {
                        if (parent.Is<IInputList>())
                        {
                            (_previewModel as IPreviewEWPInputPlayerModel).SetEWPInput(parent, clip, Position);
                        }
                        else if (parent.Is<ITrack>())
                        {
                            _previewModel.SetClip(parent.As<ITrack>(), clip, Position, bEntireTrackToPlay);
                        }
                    }
                    else
                    {
                        _previewModel.SetClip(clip, Position);
                    }
                }
            }
        }
        /// <summary>
        /// Leaves input-list previews loaded and unloads every other kind; SetObjInDocument calls
        /// DoDeActivatePreviewModel directly because it must always unload.
        /// </summary>
        private void DeActivatePreviewModel()
        {
            if (_previewModel != null)
            {
                ObjectType objectType = ObjectType.Unknown;
                if (_previewModel.M_Player != null && _previewModel.M_Player.Clip != null)
                {
                    objectType = _previewModel.M_Player.Clip.ObjectType;
                }
                if (objectType != ObjectType.InputList)
                {
                    DoDeActivatePreviewModel();

                }

            }
        }
        /// <summary>
        /// Sets ClearOnZeroJobID before detaching the clip from its parent, then detaches the
        /// document from the model.
        /// </summary>
        private void DoDeActivatePreviewModel()
        {
            if (_previewModel != null && _previewModel.M_Player != null)
            {
                _previewModel.M_Player.ClearOnZeroJobID = true;
                IBaseClip clip;
                ICategories cat;
                IObjectSnapshot parent;
                GetClip(out clip, out cat, out parent);
                if (parent != null)
                {
                    if (parent.Is<IInputList>())
                    {
                        (_previewModel as IPreviewEWPInputPlayerModel).SetEWPInput(null, null, Position);
                    }
                    else if (parent.Is<ITrack>())
                    {
                        _previewModel.SetClip(null, null, Position);
                    }
                }
                _previewModel.SetDocument(null);

            }
        }

        /// <summary>
        /// Shuts the model down and drops it, so CreatePreviewModel builds a new one later.
        /// </summary>
        private void ClosePreviewModel()
        {
            if (_previewModel != null)
            {
                _previewModel.Shutdown();
                _previewModel = null;
            }
        }

        /// <summary>
        /// The inverse of PositionChanged: position = start + duration × slider value. For example,
        /// ClipIn 10, duration 20 and value 0.25 give 15. Still media ignores the slider, and an
        /// unusable duration resets Position to 0.
        /// </summary>
        private void OnSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            bool bIsStill = GetIsStill();
            if (bIsStill)
            {
                return;
            }

            IBaseClip clip;
            ICategories cat;
            IObjectSnapshot parent;
            GetClip(out clip, out cat, out parent);
            if (clip == null)
            {
                return;
            }

            MTime dur = clip.ClipDuration;
            if (parent != null && parent.Is<ITrack>())
            {
                ITrack track = parent.As<ITrack>();

                if (_bEntireTrackToPlay)
                {
                    dur = MTime.Zero;
                    for (uint i = 0; i < track.GetClipCount(); i++)
                    {
                        dur = dur + track.GetMarkOut(i) - track.GetMarkIn(i);
                    }
                }
                else
                {
                    uint index = track.GetClipIndex(clip.ObjectId);
                    dur = track.GetMarkOut(index) - track.GetMarkIn(index);
                }
            }

            if (dur == MTime.Zero || dur.IsUnassigned || dur.IsInfinity)
            {
                Position = new MTime(0.0);
                return;
            }
            // An unassigned or infinite ClipIn is treated as 0, so the computed position stays
            // finite.
            MTime markIn = clip.ClipIn;
            // "Position" is clip relative
            if (markIn.IsUnassigned || markIn.IsInfinity)
                markIn = new MTime(0.0);
            MTime pos = (_bEntireTrackToPlay ? new MTime(0.0) : markIn) + dur * ((MTime)e.NewValue);
            // PositionChanged maps the new position back to the same slider fraction, and the
            // change notification is sent only when the position really changed.
            if (Position != pos)
            {
                Position = pos;
                OnPropertyChanged("Position");
            }
        }

        /// <summary>
        /// Gets an inlay view for the model once and attaches it, together with any saved slider
        /// element, to borders that exist. The thumbnail and number elements are built again on
        /// every call, so only the set from the latest call is attached and referenced.
        /// </summary>
        private void CreatePreviewViews()
        {
            if (_preview == null && _previewModel != null)
            {
                _preview = ModelViewManager.GetView(_previewModel, new MvViewHint(MvExpertLevel.NonUser, "Inlay"));
                if (_preview != null)
                {
                    _preview.Initialize(new MVCInfo());
                }
            }
            if (_previewElement == null && _preview != null)
            {
                _previewElement = _preview.UIElement as UIElement;
            }
            if (_previewElement != null && _previewBorder != null)
            {
                _previewBorder.Child = _previewElement;
            }
            if (_sliderBorder != null && _sliderElement != null && _sliderBorder.Child == null)
            {
                _sliderBorder.Child = _sliderElement;
            }

            _thumbnailElement = new DropZoneThumbnail();
            _thumbnailElement.ThumbnailWidth = 256;
            _thumbnailElement.ThumbnailHeight = 256;
            if (_thumbnailBorder != null)
            {
                _thumbnailBorder.Child = _thumbnailElement;
            }

            _showNumberElement = new ShowNumberControl();
            if (_showNumberBorder != null)
            {
                _showNumberBorder.Child = _showNumberElement;
            }
        }

        /// <summary>
        /// Detaches every child and keeps the slider element so that CreatePreviewViews can
        /// reattach it; the inlay view is shut down and will be built again.
        /// </summary>
        private void ClosePreviewViews()
        {
            if (_thumbnailBorder != null)
            {
                _thumbnailBorder.Child = null;
            }
            if (_previewBorder != null)
            {
                _previewBorder.Child = null;
            }
            if (_showNumberBorder != null)
            {
                _showNumberBorder.Child = null;
            }
            if (_sliderBorder != null)
            {
                if (_sliderBorder.Child != null)
                {
                    _sliderElement = _sliderBorder.Child;
                }
                _sliderBorder.Child = null;
            }
            if (_preview != null) { _preview.Shutdown(); }
            _previewElement = null;
            _preview = null;
            _thumbnailElement = null;
            _showNumberElement = null;
        }

        /// <summary>
        /// Show-number mode hides the preview and thumbnail. Otherwise the thumbnail is visible and
        /// the preview only once an asset is loaded. The slider is collapsed when there is no clip
        /// or the media is still.
        /// </summary>
        private void UpdateViewVisiblity()
        {
            Visibility vi = Visibility.Collapsed;
            if (IsShowNum) // show number, if selected, overidde mouse hover
            {
                if (_showNumberBorder != null)
                {
                    _showNumberBorder.Visibility = Visibility.Visible;
                }
                _previewBorder.Visibility = Visibility.Hidden;
                _thumbnailBorder.Visibility = Visibility.Hidden;
            }
            else
            {
                if (_showNumberBorder != null)
                {
                    _showNumberBorder.Visibility = Visibility.Hidden;
                }
                if (_thumbnailBorder != null)
                {
                    _thumbnailBorder.Visibility = Visibility.Visible;
                }
                if (_previewModel != null && _previewModel.IsAssetLoaded)
                {
                    vi = Visibility.Visible;
                }
                if (_previewBorder != null)
                {
                    _previewBorder.Visibility = vi;
                }
            }
            IBaseClip clip;
            ICategories cat;
            IObjectSnapshot parent;
            GetClip(out clip, out cat, out parent);
            vi = Visibility.Visible;
            bool bIsStill = GetIsStill();
            if ((clip == null) || bIsStill)
            {
                vi = Visibility.Collapsed;
            }

            if (_sliderBorder != null)
            {
                _sliderBorder.Visibility = vi;
            }
        }
        /// <summary>
        /// When the player has no clip and the model supports EWP inputs, the tracked clip is bound
        /// only for this call so its image source can be read, then unbound at the end. The
        /// thumbnail reloads only for a valid clip that exposes IImageSource; the number element
        /// always receives Number.
        /// </summary>
        void UpdateThumbnail(bool isAsync = true)
        {
            if (_thumbnailElement == null)
            {
                return;
            }
            if (_previewModel == null || _previewModel.M_Player == null)
            {
                return;
            }
            bool bIsPlayerTemporary = false;
            if (_previewModel.M_Player.Clip == null && _previewModel is IPreviewEWPInputPlayerModel)
            {
                IBaseClip clip;
                ICategories cat;
                IObjectSnapshot parent;
                GetClip(out clip, out cat, out parent);
                if (clip != null && parent != null)
                {
                    if (parent.Is<IInputList>())
                    {
                        (_previewModel as IPreviewEWPInputPlayerModel).SetEWPInput(parent, clip, Position);
                    }
                    else if (parent.Is<ITrack>())
                    {
                        _previewModel.SetClip(parent.As<ITrack>(), clip, Position);
                    }
                    bIsPlayerTemporary = true;
                }
            }
            IImageSource image = _previewModel.M_Player.Clip != null
                && _previewModel.M_Player.Clip.Valid ? _previewModel.M_Player.Clip.As<IImageSource>() : null;
            if (image != null)
            {
                _thumbnailElement.Position = Position;
                _thumbnailElement.IsAsync = isAsync;
                _thumbnailElement.SourceObject = image;
                _thumbnailElement.Reload();
            }

            if (_showNumberElement != null)
            {
                _showNumberElement.IShowNumber = Number;
            }
            if (bIsPlayerTemporary)
            {
                (_previewModel as IPreviewEWPInputPlayerModel).SetEWPInput(null, null);
            }
        }
        /// <summary>
        /// Handles IsShowNum changes before the base raises the notification: when RefreshEnable is
        /// set, turning it on activates the preview and turning it off deactivates it, and both
        /// cases refresh the thumbnail and visibility.
        /// </summary>
        protected override void OnPropertyChanged(string propname)
        {
            if (propname == "IsShowNum" && RefreshEnable)
            {
                if (IsShowNum)
                {
                    ActivatePreviewModel();
                }
                else
                {
                    DeActivatePreviewModel();
                }

                UpdateThumbnail();
                UpdateViewVisiblity();
                UpdateMuteVisiblity();
            }
            base.OnPropertyChanged(propname);
        }
        /// <summary>
        /// Hovering loads the live preview unless a context menu is open or refreshing is disabled.
        /// </summary>
        void OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (_contextMenuOpen || !RefreshEnable)
            {
                return;
            }
            ActivatePreviewModel();
            UpdateViewVisiblity();
            UpdateMuteVisiblity();
        }

        /// <summary>
        /// The synchronous thumbnail update runs while the player still holds the clip, so the
        /// thumbnail shows the frame at Position before the preview is unloaded.
        /// </summary>
        void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (_contextMenuOpen || !RefreshEnable)
            {
                return;
            }
            UpdateThumbnail(false);
            DeActivatePreviewModel();
            UpdateViewVisiblity();
            UpdateMuteVisiblity();

        }

        /// <summary>
        /// The mute button is shown whenever audio is allowed, but it is enabled only when the
        /// current media has audio.
        /// </summary>
        private void UpdateMuteVisiblity()
        {
            Visibility vi = Visibility.Collapsed;
            if ((DroppableMedia & DropZoneControlMedia.Audio) == DropZoneControlMedia.Audio)
            {
                vi = Visibility.Visible;
            }
            if (_muteButton != null)
            {
                _muteButton.Visibility = vi;
                _muteButton.IsEnabled = _bHasAudio;
            }
        }

        private void OnMuteButtonClick(object sender, RoutedEventArgs e)
        {
            Mute = !Mute;
        }

        #endregion

        #region filter
        public System.Collections.ObjectModel.ObservableCollection<Braveren.TaltaNia.IOperatorProperty> FilterPropertyList
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<Braveren.TaltaNia.IOperatorProperty>)GetValue(FilterPropertyListProperty); }
            set { SetValue(FilterPropertyListProperty, value); }
        }

        /// <summary>
        /// Replacing the whole collection rebuilds the filter names.
        /// </summary>
        static void FilterPropertyListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropZoneControl ctrl = d as DropZoneControl;
            if (ctrl == null)
            {
                return;
            }
            ctrl.UpdateFilterNames();
        }

        /// <summary>
        /// NoEffect rejects everything. A file record qualifies only as an effect composition. An
        /// fx record, or the super record of a sub record, must be a Filter that the effect manager
        /// knows. With the Effect flag set, any category passes; otherwise an audio-only effect
        /// needs the Audio flag and a video-only effect needs the Video flag. Without an effect
        /// manager the type check alone decides.
        /// </summary>
        private bool CheckEffectRecord(DbRecord rec)
        {
            if ((DroppableMedia & DropZoneControlMedia.NoEffect) != 0)
            {
                return false;
            }
            DbFileRecord dbr = rec as DbFileRecord;
            DbFxRecord fxrec = rec as DbFxRecord;
            DbSubRecord dbsr = rec as DbSubRecord;
            if (dbr != null)
            {
                return dbr.AssetType == _fxCompositionType;
            }

            if (dbsr != null)
            {
                fxrec = dbsr.SuperRecord as DbFxRecord;
            }
            if (fxrec == null || fxrec.AssetType != _effectType)
            {
                return false;
            }
            IEffectManager effectMgr = PublicInterface.Get<IEffectManager>();
            if (effectMgr != null)
            {
                IOperatorTypeDescription otd = effectMgr.GetOperatorTypeDescription(new OperatorId(fxrec.EngineGuid, fxrec.EffectGuid, fxrec.UIGuid));
                if (otd == null)
                {
                    return false;
                }
                if ((DroppableMedia & DropZoneControlMedia.Effect) != 0 && DroppableMedia != DropZoneControlMedia.None)
                {
                    return true;
                }
                if ((otd.SupportedSourceCategories == SourceCategories.Audio && (DroppableMedia & DropZoneControlMedia.Audio) == 0) ||
                    (otd.SupportedSourceCategories == SourceCategories.Video && (DroppableMedia & DropZoneControlMedia.Video) == 0))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Single effects, possibly through a sub record whose first sub-id selects the UI index,
        /// add their operator property. A composition is opened read-only and flattened into one
        /// property per effect, video preferred over audio, and then closed. The names are rebuilt
        /// at the end because adding items does not trigger the DependencyProperty callback.
        /// </summary>
        private void AddEffects(IList<DbRecord> newEffects)
        {
            if (newEffects == null || newEffects.Count == 0)
            {
                return;
            }
            if (FilterPropertyList == null)
            {
                FilterPropertyList = new ObservableCollection<IOperatorProperty>();
            }
            foreach (DbRecord dbr in newEffects)
            {
                int uiIndex = 0;
                DbFxRecord fxRec = dbr as DbFxRecord;
                DbSubRecord subRec = dbr as DbSubRecord;
                DbFileRecord compRec = dbr as DbFileRecord;
                if (subRec != null)
                {
                    fxRec = subRec.SuperRecord as DbFxRecord;
                    uiIndex = subRec.SubIdPath[0];
                }
                if (fxRec != null) // effect
                {
                    //Effect Property
                    IOperatorManager om = PublicInterface.Get<IOperatorManager>();
                    if (om != null)
                    {
                        IOperatorProperty p = om.GetOperatorProperties(new OperatorId(fxRec.EngineGuid, fxRec.EffectGuid, fxRec.UIGuid), uiIndex);
                        if (p != null)
                        {
                            FilterPropertyList.Add(p);
                        }
                    }
                }
                else if (compRec != null) // composition, flat it
                {
                    IDocumentManager dm = PublicInterface.Get<IDocumentManager>();
                    if (dm != null)
                    {
                        IDocument doc = dm.OpenReadOnlyDocument(compRec.Guid);
                        if (doc != null)
                        {
                            IObjectSnapshot root = doc.GetObject(doc.RootObjectId);
                            if (root != null)
                            {
                                IEffectCollection ec = root.As<IEffectCollection>();
                                if (ec != null)
                                {
                                    List<IOperatorProperty> ldv = new List<IOperatorProperty>();
                                    foreach (IEffect dv in ec)
                                    {
                                        IAccessProperty iap = dv.As<IAccessProperty>();
                                        if (iap != null)
                                        {
                                            IOperatorProperty fp = iap.GetProperty(SourceCategories.Video);
                                            if (fp == null)
                                            {
                                                fp = iap.GetProperty(SourceCategories.Audio);
                                            }
                                            if (fp != null)
                                            {
                                                ldv.Add(fp);
                                            }
                                        }
                                    }
                                    if (ldv.Count > 0)
                                    {
                                        // IsScrubbing stays set for every add except the last,
                                        // which runs after it is cleared; with a single property
                                        // it is cleared before that one add.
                                        IsScrubbing = true;
                                        //batch change
                                        for (int i = 0; i < ldv.Count; i++)
                                        {
                                            if (i == ldv.Count - 1)
                                            {
                                                IsScrubbing = false;
                                            }
                                            FilterPropertyList.Add(ldv[i]);
                                        }
                                    }
                                }
                            }
                            // The composition document is closed whether or not it yielded any
                            // properties.
                            dm.CloseDocument(doc.DocumentId);
                        }
                    }
                }
            }

            UpdateFilterNames();
        }
        /// <summary>
        /// Builds one entry per listed property whose operator the effect manager knows; Index is
        /// the item's position in FilterPropertyList and is passed back to DeleteEffectsExecute.
        /// Default properties are hidden but still advance the index, so [default, A] gives A the
        /// index 1. Null entries and unknown operators are skipped without advancing it. The list
        /// is null when nothing is shown.
        /// </summary>
        private void UpdateFilterNames()
        {
            List<BraverenDropzoneBaseFilterInfo> alist = null;
            IEffectManager effectMgr = PublicInterface.Get<IEffectManager>();
            if (effectMgr != null && FilterPropertyList != null)
            {
                int index = 0;
                foreach (IOperatorProperty p in FilterPropertyList)
                {
                    if (p == null)
                    {
                        continue;
                    }

                    if (IsDefaultProperty(p))
                    {
                        index++;
                        continue;
                    }
                    IOperatorTypeDescription otd = effectMgr.GetOperatorTypeDescription(p.ID);
                    if (otd == null)
                    {
                        continue;
                    }
                    if (alist == null)
                    {
                        alist = new List<BraverenDropzoneBaseFilterInfo>();
                    }

                    BraverenDropzoneBaseFilterInfo af = new BraverenDropzoneBaseFilterInfo();
                    af.Name = otd.name;
                    af.DeleteCommand = DeleteEffectsCommand;
                    af.Index = index;

                    alist.Add(af);
                    index++;
                }
            }
            FilterInfoList = alist;

        }
        /// <summary>
        /// Returns true only for the one operator id built here when none of its parameters has
        /// keyframes and each numeric parameter at time zero equals the val reported by
        /// GetNumericParameterInfo. Any other non-null property returns false. Parameters whose
        /// value is neither double nor int are skipped.
        /// </summary>
        private bool IsDefaultProperty(IOperatorProperty iop)
        {
            OperatorId panned = new OperatorId(new Guid("DE43A45F-212E-41fe-8FFB-0F0203D79579"),
                new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D"), new Guid("EF33C5A0-EA2E-4D29-8243-63B1EFB4DA8C"));
            IOperatorProperty p = iop;
            if (p != null && p.ID == panned) // Mono-Stereo
            {
                for (int i = 0; i < p.Parameters.Count; i++)
                {
                    if (p.Parameters[i].KeyframesEnabled)
                    {
                        return false;
                    }
                    double min, max, val, increment;
                    if (!p.GetNumericParameterInfo(p.Parameters[i].ID, out min, out max, out val, out increment))
                    {
                        return false;
                    }
                    ParameterValue pv = p.Parameters[i].InterpolatedValue(new MTime(0.0));
                    double dval = 0.0;
                    if (pv is TypedParameterValue<double>)
                    {
                        dval = (pv as TypedParameterValue<double>).Value;
                    }
                    else if (pv is TypedParameterValue<int>)
                    {
                        dval = (pv as TypedParameterValue<int>).Value;
                    }
                    else
                    {
                        continue;
                    }
                    if (dval != val)//value changed
                    {
                        return false;
                    }
                }
            }
            else if (p != null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Takes the index as an int or a numeric string. -1 clears the whole list, and any other
        /// index below the count is passed to RemoveAt; for example, "2" removes the third
        /// property.
        /// </summary>
        private void DeleteEffectsExecute(object parameter)
        {
            int index;
            if (parameter is int)
            {
                index = (int)parameter;
            }
            else if (!((parameter is string) && int.TryParse(parameter as string, out index)))
            {
                return;
            }
            if (FilterPropertyList != null)
            {
                if (index == -1)
                {
                    FilterPropertyList.Clear();
                }
                else if (index < FilterPropertyList.Count)
                {
                    FilterPropertyList.RemoveAt(index);
                }
            }
            UpdateFilterNames();
        }

        private bool DeleteEffectsCanExecute(object parameter)
        {
            return true;
        }
        #endregion

        #region context menu command
        /// <summary>
        /// Marks the menu as open, which freezes hover handling, and evaluates the paste and remove
        /// entries for the current clipboard and clip.
        /// </summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            base.OnContextMenuOpening(e);
            _contextMenuOpen = true;
            PasteEnable = CanPaste();
            RemoveMediaEnable = CanRemoveMedia();
        }
        /// <summary>
        /// Removing is not offered in show-number mode or for a clip whose media is internal
        /// content.
        /// </summary>
        private bool CanRemoveMedia()
        {
            if (IsShowNum || IsDefaultClip())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// True when the tracked clip's record has the InternalContent asset type, and false
        /// whenever any link from object to record is missing.
        /// </summary>
        private bool IsDefaultClip()
        {
            IAssetTypeRegistry assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
            uint internalContentType = assetTypeRegistry.GetTypeIdByName("InternalContent");

            if (_ObjectInDocument != null && _document != null && !_ObjectInDocument.ObjectID.IsInvalid())
            {
                IObjectSnapshot snapshot = _document.GetObject(_ObjectInDocument.ObjectID);
                if (snapshot != null)
                {
                    IBaseClip clip = snapshot.As<IBaseClip>();
                    if (clip != null)
                    {
                        IDbObject dbObj = SequenceHelper.GetClipDbObject(clip);
                        if (dbObj != null && dbObj.Record != null)
                        {
                            return dbObj.Record.AssetType == internalContentType;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Uses the same acceptance test as OnCanDrop, applied to the clipboard contents.
        /// </summary>
        private bool CanPaste()
        {
            IDataObject IDataObj = ClipboardWrapper.GetDataObject();
            if (IDataObj == null)
            {
                return false;
            }

            if (GetDroppedMediaDBRecord(IDataObj) != null ||
                (_ObjectInDocument != null && _ObjectInDocument.ObjectID != ID.InvalidId
                && GetDroppedEffectDBRecords(IDataObj) != null))
            {
                return true;
            }

            return false;
        }
        protected override void OnContextMenuClosing(ContextMenuEventArgs e)
        {
            base.OnContextMenuClosing(e);
            _contextMenuOpen = false;
        }

        /// <summary>
        /// Stops tracking by clearing Document, clears the player's clip and releases the owned
        /// document.
        /// </summary>
        private void ClearMediaExecute(object parameter)
        {
            Document = null;
            if (_previewModel != null && _previewModel.M_Player != null)
            { _previewModel.M_Player.SetClip(null); }
            CloseOpenedDocument(null);
        }
        private bool ClearMediaCanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same steps as OnDropped, using the clipboard instead of drag data.
        /// </summary>
        private void PasteExecute(object parameter)
        {
            IDataObject IDataObj = ClipboardWrapper.GetDataObject();

            if (IDataObj == null)
            {
                return;
            }

            InputValueproperty vp = this.DataContext as InputValueproperty;
            if (vp != null)
            {
                vp.FollowObjectHintVisibility = Visibility.Hidden;
            }
            DropFlags = DropFlags.None;
            DbRecord rec = GetDroppedMediaDBRecord(IDataObj);
            if (rec != null)
            {
                DBRecord = rec;
            }
            else
            {
                IList<DbRecord> effectList = GetDroppedEffectDBRecords(IDataObj);
                if (effectList != null && effectList.Count > 0)
                {
                    AddEffects(effectList);
                }
            }
        }

        private bool PasteCanExecute(object parameter)
        {
            return true;
        }
        #endregion

        #region entireClips
        /// <summary>
        /// Copies the new value into the field that the duration and still calculations read.
        /// </summary>
        private static void bEntireTrackToPlayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropZoneControl ctrl = d as DropZoneControl;
            if (ctrl == null)
            {
                return;
            }
            ctrl._bEntireTrackToPlay = (bool)e.NewValue;
        }

        public bool bEntireTrackToPlay
        {
            get { return (bool)GetValue(bEntireTrackToPlayProperty); }
            set { SetValue(bEntireTrackToPlayProperty, value); }
        }
        #endregion

        /// <summary>
        /// Only the Position of an InputValueproperty DataContext is applied; every other property
        /// name and any other sender are ignored.
        /// </summary>
        private void OnDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            InputValueproperty vp = sender as InputValueproperty;
            if(vp == null)
            {
                return;
            }

            if(e.PropertyName == "Position")
            {
                Position = vp.Position;
            }
        }
    }
}
