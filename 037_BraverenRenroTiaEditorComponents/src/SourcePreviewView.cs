/*
 * Builds the source editor's preview by adding the inlay, ruler and transport child views, which
 * are looked up by view hint, on top of the generic preview view. The inlay view doubles as a drag
 * source: a drag asks the GetSourcePreviewData callback to fill the drag data. Model changes
 * update the asset-loaded state, the dual-mode button and the "cannot preview" message; messages
 * are loaded lazily and cached per asset type. InsertToTimelineCommand and IsTimelineEnabled are
 * passed on to the transport view, so they only reach it once CreateChildViews has assigned
 * TransportView.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util.FloatWindow;
using System.Collections.Generic;
using Braveren.LocalizationTools;
using ICommand = System.Windows.Input.ICommand;
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Represents the source editor preview view.
    /// </summary>
    public class SourcePreviewView : GenericPreviewView, ISourcePreviewView
    {
        #region data member
        /// <summary>
        /// Created only when an inlay view exists, and it watches that view's UI element for drags.
        /// </summary>
        private DragManager _dragManager;
        private string _nothingString;
        private string _cannotPreviewGenericString;
        /// <summary>
        /// Cache from asset type name to the localized "cannot preview" message, filled by
        /// GetCannotPreviewMessageFromDB. Its initializer runs before the base constructor.
        /// </summary>
        private Dictionary<string, string> _cannotPreviewStringsMap = new Dictionary<string, string>();
        #endregion
        #region constructor
        public SourcePreviewView()
        {
            _userControl = new GenericPreviewControl();
            // The generic fallback message is loaded once, here. GetCannotPreviewMessageFromDB
            // uses it when no type-specific resource exists.
            _cannotPreviewGenericString = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.SourcePreviewItemNotPreviewble");
        }
        #endregion
        #region Shutdown
        /// <summary>
        /// Shuts down
        /// </summary>
        public override void Shutdown()
        {
            // Clearing the callback and the command means a drag or insert after shutdown no
            // longer reaches the holder's code.
            GetSourcePreviewData = null;
            _insertToTimelineCommand = null;
            base.Shutdown();
        }
        #endregion
        #region ViewName
        /// <summary>
        /// Gets the name of the view
        /// </summary>
        public override string ViewName
        {
            get
            {
                //this is used for resoure manager fo language support
                return "SourcePreviewView";
            }
        }
        #endregion
        #region CreateChildViews
        public override void CreateChildViews()
        {
            // The base adds views for nested models other than player and transport models. After
            // that, the three hinted views for this model are resolved.
            base.CreateChildViews();

            // Set Inlay view
            IView inlayView = ModelViewManager.GetView((IModel)GenericPreviewModel, new MvViewHint(MvExpertLevel.Novice, "Inlay"));
            if (null != inlayView)
            {
                AddNestedView(inlayView);
                InlayView = inlayView;
                // disable wave scrub zoom in the editor
                // We don't want wave popup to show in source and timeline editors
                GenericPreviewModel.EnableWavePreviewScrubZoom = false;

                // Set to drag to timeline and insert to timeline

                _dragManager = new DragManager(inlayView.UIElement);
                // Each hinted view is optional: when the lookup returns null, the matching
                // property keeps its previous value and nothing is wired.
                _dragManager.BeginDrag += new DraggingEventHandler(OnDragManagerBeginDrag);
            }

            // Set Timeline view
            IView timelineView = ModelViewManager.GetView((IModel)GenericPreviewModel, new MvViewHint(MvExpertLevel.Novice, "Timeline"));
            if (null != timelineView)
            {
                AddNestedView(timelineView);
                TransportRulerView = timelineView;
            }

            //  Set Transport view
            IView transportView = ModelViewManager.GetView((IModel)GenericPreviewModel, new MvViewHint(MvExpertLevel.Novice, "SourceTransport"));
            if (null != transportView)
            {
                AddNestedView(transportView);
                TransportView = transportView;
            }

            //We aren't visible unless we've got a selection
            IsTransportPartsVisible = IsTransportPartsVisible && IsSourceSelected;
        }
        #endregion
        #region OnModelPropertyChanged
        public override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base call runs first and handles IsDualMode's tool tip. This override adds the
            // dual-mode button visibility and the asset-related updates.
            base.OnModelPropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                case "IsDualMode":
                    OnPropertyChanged("IsDualModeButtonVisible");
                    break;
                case "IsAssetLoaded":
                    OnPropertyChanged("IsSourceSelected");
                    // Transport parts follow the loaded state directly here. Unlike
                    // CreateChildViews, an earlier false setting is therefore overridden once an
                    // asset loads.
                    IsTransportPartsVisible = IsSourceSelected;
                    break;
                case "DBAssetTypeName":
                    if (this.Model is IPreviewModelAssetInfo)
                    {
                        string dbName = (this.Model as IPreviewModelAssetInfo).DBAssetTypeName;
                        if (string.IsNullOrEmpty(dbName))
                        {
                            // A null or empty type name means nothing is selected, so the
                            // nothing-selected text is shown instead of a cannot-preview message.
                            NoPreviewMessage = NothingSelectedMessage;
                        }
                        else
                        {
                            NoPreviewMessage = GetCannotPreviewMessageFromDB(dbName);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region DragManager
        
        /// <summary>
        /// Respond to BeginDrag for the DragManager
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDragManagerBeginDrag(object sender, DraggingEventArgs e)
        {
            // Start drag
            IDataObject data = new DataObject();
            //invoke delegate to add something to the data
            if (null != GetSourcePreviewData)
            {
                // The callback fills the data object in place. If none is set, the drag still
                // starts with an empty DataObject.
                GetSourcePreviewData(data);
            }
             //Handler should add items to source and allowed effect
            e.DataObject = data;
           e.AllowedEffects = DragDropEffects.Copy;
            // Requires InlayView to be set, which holds because the handler is only attached once
            // an inlay view exists.
            e.DragFeedback = new DragFeedbackControl(InlayView.UIElement);
            // Marking the mouse event handled keeps the press that started the drag from reaching
            // other handlers.
            e.MouseEventArgs.Handled = true;
        }
        #endregion
        #region IsFloat
        /// <summary>
        /// Gets or sets whether to float the view
        /// </summary>
        public override bool IsFloat
        {
            get
            {
                return base.IsFloat;
            }
            set
            {
                // Only opening the float window happens here. Setting false just clears the field
                // and raises the notifications, which are sent as changing and then changed.
                if (_isFloatMode != value)
                {
                    OnPropertyChanging("IsFloat");
                    _isFloatMode = value;
                    if (_isFloatMode)
                    {
                        FloatWindow.OpenUndockWindow(this, null);
                    }
                    OnPropertyChanged("IsFloat");
                }
            }
        }
        #endregion

        #region FloatTitle
        public override string FloatTitle
        {
            get
            {
                return StringTranslator.GetString("MNS.MovieEditor.Preview.Source.TabDisplayName");
            }
            set
            {
            }
        }
        #endregion

        #region IsSourcePartsVisible
        public override bool IsSourcePartsVisible
        {
            get
            {
                return true;
            }
        }
        #endregion
        #region IsDualModeButtonVisible
        /// <summary>
        /// Gets or sets whether the dual mode button in the player bar is visible
        /// </summary>
        public override bool IsDualModeButtonVisible
        {
            get
            {
                IFeatureService featureService = this.GenericPreviewModel as IFeatureService;
                // The button is hidden when the model offers no feature service or the
                // dual-monitor source feature is off. Otherwise it is shown only while the model
                // is not in dual mode, and the model's IsDualMode change re-raises this property.
                if (null == featureService ||
                    !featureService.IsFeatureEnabled[ElromexTools.PixieFeatureenum.eDualMonitorSource.ToString()])
                {
                    return false;
                }
                return !this.GenericPreviewModel.IsDualMode;
            }
        }
        #endregion
        #region IsSourceSelected
        public override bool IsSourceSelected
        {
            get
            {
                // Read from the model on every access. The model's IsAssetLoaded change is turned
                // into an IsSourceSelected notification.
                return this.GenericPreviewModel.IsAssetLoaded;
            }
        }
        #endregion
        #region NothingSelectedMessage
        /// <summary>
        /// The base constructor reads this property before this class's constructor body runs. The
        /// lazy load therefore uses only LocalizationHelper and no state the constructor sets.
        /// </summary>
        public override string NothingSelectedMessage
        {
            get
            {
                if (string.IsNullOrEmpty(_nothingString))
                {
                    _nothingString = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.SourcePreviewNothingSelected");
                }
                return _nothingString;
            }
        }
        private string GetCannotPreviewMessageFromDB(string DBAssetTypeName)
        {
            // The cache also keeps the generic fallback, so a type with no resource is checked
            // against LocalizationHelper only once.
            if (_cannotPreviewStringsMap.ContainsKey(DBAssetTypeName))
            {
                return _cannotPreviewStringsMap[DBAssetTypeName];
            }

            string type = _cannotPreviewGenericString;
            // Looks for a resource named after the type, for example one ending in "_Title" for a
            // type name Title. If none exists, the generic message is used.
            if (LocalizationHelper.ContainsString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.SourcePreviewItemNotPreviewble_" + DBAssetTypeName))
            {
                type = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.SourcePreviewItemNotPreviewble_" + DBAssetTypeName);
            }
            _cannotPreviewStringsMap[DBAssetTypeName] = type;

            return _cannotPreviewStringsMap[DBAssetTypeName];
        }
        #endregion
        #region InsertToTimelineCommand
        private ICommand _insertToTimelineCommand;
        public ICommand InsertToTimelineCommand
        {
            get
            {
                return _insertToTimelineCommand;
            }
            set
            {
                // Set on the transport first, when TransportView is an
                // ISourceTransportView.
                if (_insertToTimelineCommand != value)
                {
                    //cascade our setting to the transport
                    ISourceTransportView tv = this.TransportView as ISourceTransportView;
                    // If TransportView is still null or is not an ISourceTransportView, only this
                    // view's field is updated.
                    if (null != tv)
                    {
                        tv.InsertToTimelineCommand = value;
                    }
                    _insertToTimelineCommand = value;
                    OnPropertyChanged("InsertToTimelineCommand");
                }
            }
        }
        #endregion
        #region GetSourcePreviewData
        /// <summary>
        /// Called by OnDragManagerBeginDrag to add data to the drag. Shutdown clears it.
        /// </summary>
        public Action<IDataObject> GetSourcePreviewData { get; set; }
        #endregion
        #region IsTimelineEnabled
        public bool IsTimelineEnabled
        {
            get
            {
                return _isTimelineEnabled;
            }
            set
            {
                // Set on the transport first, under the same condition. No change notification is
                // raised.
                if (_isTimelineEnabled != value)
                {
                    //cascade our setting to the transport
                    ISourceTransportView tv = this.TransportView as ISourceTransportView;
                    // Same cascade as InsertToTimelineCommand: the transport is only told when it
                    // is an ISourceTransportView at the moment of the change.
                    if (null != tv)
                    {
                        tv.IsTimelineEnabled = value;
                    }
                    _isTimelineEnabled = value;
                }
            }
        }
        /// <summary>
        /// Starts as true, so the first assignment of true changes nothing and is not passed on to
        /// the transport.
        /// </summary>
        private bool _isTimelineEnabled = true;
        #endregion
    }
}
