using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util.FloatWindow;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Base preview view. Derived views create _userControl and decide which player-bar parts are
    /// shown.
    /// </summary>
    public class GenericPreviewView : View, IGenericPreviewView
    {
        #region Data member
        protected GenericPreviewControl _userControl;
        private bool _isPlayerBarVisible;
        private bool _isTransportPartsVisible;
        protected bool _hideFullScreenButton;
        private bool _isDualModeButtonVisible;
        private bool _isSourceSelected;
        private string _noPreviewString;
        private string _dualModeToolTipText;
        private string _notDualModeToolTipText;
        private IView _inlayView;
        private IView _transportRulerView;
        private IView _transportView;
        private bool _showTrimModeButton = true;
        private double _tabPanelHeight = 32;

        #endregion

        #region Constructor
        /// <summary>
        /// NothingSelectedMessage is virtual, so a derived override runs here before the derived
        /// constructor body. Overrides must not depend on fields that the derived constructor sets.
        /// </summary>
        protected GenericPreviewView()
        {
            //No preview string
            _noPreviewString = NothingSelectedMessage;

            _isPlayerBarVisible = true;
            _isTransportPartsVisible = true;
        }
        #endregion

        #region CreateChildViews
        public override void CreateChildViews()
        {
            // Player and transport models are skipped here. Only the other nested models get views
            // of their own.
            foreach (Model model in this.Model.NestedModels)
            {
                if (!(model is IBasePlayerModel || model is ITransportModel))
                {
                    IView modelView = ModelViewManager.GetView((IModel)model, MvViewHint);
                    if (null != modelView)
                    {
                        AddNestedView(modelView);
                    }
                }
            }
        }
        #endregion        

        #region OnModelPropertyChanged
        public override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);
            // The tool tip text depends on the model's dual mode.
            switch (e.PropertyName)
            {
                case "IsDualMode":
                    this.OnPropertyChanged("DualModeToolTipText");
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Model
        public override IModel Model
        {
            get
            {
                return base.Model;
            }
            // When _userControl is already created, it is rebound so its bindings resolve against
            // this view with the new model.
            set
            {
                base.Model = value;
                if (null != _userControl)
                {
                    _userControl.DataContext = this;
                }
            }
        }
        #endregion

        #region GenericPreviewModel
        /// <summary>
        /// Null when the model doesn't implement IGenericPreviewModel.
        /// </summary>
        protected IGenericPreviewModel GenericPreviewModel
        {
            get
            {
                return this.Model as IGenericPreviewModel;
            }
        }
        #endregion

        #region ViewName
        public override string ViewName
        {
            get
            {
                return this.GetType().ToString();
            }
        }
        #endregion
        #region UIElement
        public override FrameworkElement UIElement
        {
            get
            {
                return _userControl;
            }
        }
        #endregion
        #region IsSourcePartsVisible
        /// <summary>
        /// Gets or sets whether the source editor specific components are visible
        /// </summary>
        public virtual bool IsSourcePartsVisible
        {
            get
            {
                return false;
            }
        }
        #endregion
        #region IsTimelinePartsVisible
        /// <summary>
        /// Gets or sets whether the timeline editor specific components are visible
        /// </summary>
        public virtual bool IsTimelinePartsVisible
        {
            get
            {
                return false;
            }
        }
        #endregion
        #region IsDvdMenuPartsVisible
        /// <summary>
        /// Gets or sets whether the DVD menu editor specific components are visible
        /// </summary>
        public virtual bool IsDvdMenuPartsVisible
        {
            get
            {
                return false;
            }
        }
        #endregion
        #region IsPlayerBarVisible
        /// <summary>
        /// Gets or sets whether the player bar is visible
        /// </summary>
        public virtual bool IsPlayerBarVisible
        {
            get
            {
                return _isPlayerBarVisible;
            }
            set
            {
                if (_isPlayerBarVisible != value)
                {
                    _isPlayerBarVisible = value;
                    OnPropertyChanged("IsPlayerBarVisible");
                }
            }
        }
        #endregion
        #region IsTransportPartsVisible
        /// <summary>
        /// Gets or sets whether the transport part is visible
        /// </summary>
        public virtual bool IsTransportPartsVisible
        {
            get
            {
                return _isTransportPartsVisible;
            }
            set
            {
                if (_isTransportPartsVisible != value)
                {
                    _isTransportPartsVisible = value;
                    OnPropertyChanged("IsTransportPartsVisible");
                }
            }
        }
        #endregion
        #region HideFullScreenButton
        /// <summary>
        /// Hides the full screen button in the player bar
        /// </summary>
        public virtual bool HideFullScreenButton
        {
            get
            {
                return _hideFullScreenButton;
            }
            set
            {
                if (_hideFullScreenButton != value)
                {
                    _hideFullScreenButton = value;
                    OnPropertyChanged("HideFullScreenButton");
                }
            }
        }
        #endregion
        #region ShowTrimModeButton
        /// <summary>
        /// Show trim mode button
        /// </summary>
        public virtual bool ShowTrimModeButton
        {
            get
            {
                return _showTrimModeButton;
            }
            set
            {
                if (_showTrimModeButton != value)
                {
                    _showTrimModeButton = value;
                    OnPropertyChanged("ShowTrimModeButton");
                }
            }
        }
        #endregion
        #region IsTimeControlVisible
        /// <summary>
        /// Gets whether the time control in the player bar is visible
        /// </summary>
        public virtual bool IsTimeControlVisible
        {
            get
            {
                return true;
            }
        }
        #endregion
        #region IsMenuButtonVisible
        /// <summary>
        /// Gets whether the menu button is visible
        /// </summary>
        public virtual bool IsMenuButtonVisible
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region IsDualModeButtonVisible
        /// <summary>
        /// Gets or sets whether the dual mode button in the player bar is visible
        /// </summary>
        public virtual bool IsDualModeButtonVisible
        {
            get
            {
                return _isDualModeButtonVisible;
            }
            set
            {
                if (_isDualModeButtonVisible != value)
                {
                    _isDualModeButtonVisible = value;
                    OnPropertyChanged("IsDualModeButtonVisible");
                }
            }
        }
        #endregion
        #region IsSourceSelected

        /// <summary>
        /// Gets or sets whether an asset is loaded
        /// </summary>
        public virtual bool IsSourceSelected
        {
            get
            {
                return _isSourceSelected;
            }
            set
            {
                if (_isSourceSelected != value)
                {
                    _isSourceSelected = value;
                    OnPropertyChanged("IsSourceSelected");
                }
            }
        }
        #endregion
        #region NothingSelectedMessage
        /// <summary>
        /// Gets the nothing selected message
        /// </summary>
        public virtual string NothingSelectedMessage
        {
            get
            {
                return string.Empty;
            }
        }
        #endregion
        #region NoPreviewMessage
        /// <summary>
        /// Gets or sets the no preview string
        /// </summary>
        /// <remarks>used when player can not preview. e.g in LibraryTileView the player can not preview for 
        /// image,title and so on.
        /// </remarks>
        public string NoPreviewMessage
        {
            get
            {
                return _noPreviewString;
            }
            // Only raises when the text actually changes.
            protected set
            {
                if (_noPreviewString != value)
                {
                    _noPreviewString = value;
                    OnPropertyChanged("NoPreviewMessage");
                }
            }
        }
        #endregion
        #region DualModeToolTipText
        /// <summary>
        /// Gets the tool tip text for the dual mode button
        /// </summary>
        public virtual string DualModeToolTipText
        {
            // Empty when no preview model is attached. Each translated string is cached once it is
            // non-empty. An empty lookup is retried on the next read.
            get
            {
                if (this.GenericPreviewModel != null)
                {
                    if (this.GenericPreviewModel.IsDualMode)
                    {
                        if (string.IsNullOrEmpty(_dualModeToolTipText))
                        {
                            _dualModeToolTipText = StringTranslator.GetString("MECNS.DualMode_Dual_ToolTipButtonText");
                        }
                        return _dualModeToolTipText;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(_notDualModeToolTipText))
                        {
                            _notDualModeToolTipText = StringTranslator.GetString("MECNS.DualMode_NotDual_ToolTipButtonText");
                        }
                        return _notDualModeToolTipText;
                    }
                }
                return string.Empty;
            }
        }
        #endregion
        #region TabPanelHeight
        /// <summary>
        /// Gets or sets the tab panel height of the TabControl that contains the PreviewControl.
        /// Use to help line up control widgits to the control tab panel height.
        /// </summary>
        public double TabPanelHeight
        {
            get { return _tabPanelHeight; }
            set
            {
                if (_tabPanelHeight != value)
                {
                    _tabPanelHeight = value;
                    OnPropertyChanged("TabPanelHeight");
                }
            }
        }
        /// <summary>
        /// Finds and updates the TabPanelHeight property from the parent TabControl.
        /// </summary>
        public void SetTabPanelHeightFromTabControl()
        {
            // Finds nothing until the control is in a TabControl's visual tree, and then leaves
            // the height unchanged.
            TabControl parnetTabControl = VisualTree.FindParent<TabControl>(_userControl);
            if (null != parnetTabControl)
            {
                // Relies on the TabControl template naming its header panel "HeaderPanel".
                // ActualHeight is 0 before layout.
                TabPanel tabPanel = parnetTabControl.Template.FindName("HeaderPanel", parnetTabControl) as TabPanel;
                if (null != tabPanel)
                {
                    TabPanelHeight = tabPanel.ActualHeight;
                }
            }
        }
        #endregion
        #region InlayView
        /// <summary>
        /// Gets or sets the IView that shows the image but not movie
        /// typically used by source editor.
        /// </summary>
        public virtual IView InlayView
        {
            get
            {
                return _inlayView;
            }
            // Always raises, even when the same view is assigned again.
            set
            {
                _inlayView = value;
                OnPropertyChanged("InlayView");
            }
        }
        #endregion
        #region TransportRulerView
        /// <summary>
        /// Gets or sets the IView that shows the ruler in the timeline
        /// typically used by source editor.
        /// </summary>
        public virtual IView TransportRulerView
        {
            get
            {
                return _transportRulerView;
            }
            // Always raises, even when the same view is assigned again.
            set
            {
                _transportRulerView = value;
                OnPropertyChanged("TransportRulerView");
            }
        }
        #endregion
        #region TransportView
        /// <summary>
        /// Gets or sets the IView that is the transport specific for viewing source clips
        /// typically used by source editor.
        /// </summary>
        public virtual IView TransportView
        {
            get
            {
                return _transportView;
            }
            // Always raises, even when the same view is assigned again.
            set
            {
                _transportView = value;
                OnPropertyChanged("TransportView");
            }
        }
        #endregion
    }
}
