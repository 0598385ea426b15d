using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.MovieEditor;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents 
{
    internal class FishEyeEditView : View, IGenericPreviewView
    {
        #region Members
        Grid _inlayView = null;

        FishEyeEditControl _UserControl = null;

        /// <summary>
		/// The BasePlayer (i.e. Contained) model.
		/// </summary>
		private IModel _M_BaseCE = null;
		#endregion Members

        #region Public Method

        /// <summary>
        /// Initializes the View instance with the data passed into this function. 
        /// In derived classes that override Initialize(), it is imperative that the 
        /// base class's implementation of this method be called.
        /// </summary>
        /// <param name="info">The information for the creation of this com</param>
        /// <remarks>
        /// The Constructor is for initialization that does NOT require information 
        /// in the MVCInfo parameter (for example, initializing members that do not 
        /// use this data). When this function is called, all of the public properties 
        /// of this family's Model are valid, including the ParentModel.
        /// </remarks>
        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);

            //If no model, just skip the rest (don't need it)
            if (Model == null)
            {
                return;
            }

            _UserControl.DataContext = this;

            // Get the Model for our only child view ("BasePlayer" is our UICfg model reference)
            _M_BaseCE = (Model as FishEyeEditModel).M_Player;

            _M_BaseCE.PropertyChanged += OnBasePlayerPropertyChanged;

            IView playerView = ModelViewManager.GetView(_M_BaseCE, MvViewHint);
            if (playerView != null)
            {
                _UserControl.InlayGrid.Children.Add(playerView.UIElement);
            }

            InlayView = _UserControl.InlayGrid;

            InlayView.Loaded += inlayView_Loaded;
        }

        public Grid InlayView
        {
            get
            {
                return _inlayView;
            }
            set
            {
                _inlayView = value;
            }
        }

        /// <summary>
        /// refresh images after initial loading is complete
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void inlayView_Loaded(object sender, RoutedEventArgs e)
        {
            (_M_BaseCE as IBasePlayerModel).Player.Seek((_M_BaseCE as IBasePlayerModel).Position, false);
        }
 
        /// <summary>
		/// The external name of the view. This is used to search for the view 
		/// in the Contained Family.
		/// </summary>
		public override string ViewName
        {
            get
            {
                return "FishEyeEditView";
            }
        }
        
        public override FrameworkElement UIElement
        {
            get
            {
                return _UserControl;
            }
        }

        /// <summary>
		/// Called prior to destroying this View instance.
		/// If any SubViews need to be referenced, they should be 
		/// shut down predecessor of this one.
		/// </summary>
		public override void Shutdown()
        {
            if (_UserControl != null)
            {
                _UserControl.InlayGrid.Children.Clear();
                _UserControl.DataContext = null;
                BindingOperations.ClearAllBindings(_UserControl);
            }

            base.Shutdown();
        }

        /// <summary>
        /// Default handler for monitoring property changes on the Model object
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case "IsDualMode":
                    OnPropertyChanged("IsDualModeButtonVisible");
                    OnPropertyChanged("DualModeButtonVisibility");
                    break;
            }
        }
        #endregion Public Method

        #region Constructors and Destructor
        /// <summary>
		/// Constructor
		/// </summary>
		public FishEyeEditView()
		{
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "FishEyeEditView()"))
			{
                _UserControl = new FishEyeEditControl();
            }
        }
        #endregion Constructors and Destructor

        #region Properties
        protected IGenericPreviewModel GenericPreviewModel
        {
            get { return Model as IGenericPreviewModel; }
        }

        public bool IsSourceSelected
        {
            get { return false; }
        }

        public bool IsDualModeButtonVisible
        {
            get
            {
                IFeatureService fs = GenericPreviewModel as IFeatureService;
                if (fs == null || !fs.IsFeatureEnabled[((int)ElromexTools.PixieFeatureenum.DualMode).ToString()])
                    return false;

                return !GenericPreviewModel.IsDualMode;
            }
            set
            {
                GenericPreviewModel.IsDualMode = !value;
            }
        }

        public Visibility DualModeButtonVisibility
        {
            get { return IsDualModeButtonVisible ? Visibility.Visible : Visibility.Collapsed; }
        }
        #endregion Properties

        #region Private Method
        /// <summary>
        /// Handler for the players's Model property changed event.
        /// </summary>
        private void OnBasePlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IBasePlayerModel basePlayerModel = sender as IBasePlayerModel;
        }
        #endregion Private Method
    }
}
