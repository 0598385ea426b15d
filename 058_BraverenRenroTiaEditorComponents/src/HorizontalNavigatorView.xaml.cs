/*
 * Code-behind for a horizontal media-library strip that can keep the active item centred. A
 * ModelChangeTracker follows the DataContext. When the MediaLibraryModel handler is installed, the
 * view hooks that library's selection model, hands it the UI dispatcher and asks for an immediate
 * view update. On release, it unhooks the selection model. Centring runs once per load, and on
 * every ActiveItem change while IsCenteringSelectedItem is true.
 */
namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    using Braveren.AppFramework.WPF;
    using Braveren.RenroTia.Api;
    using System.ComponentModel;
    using System.Windows;

    public partial class HorizontalNavigatorView : UserControlView, IModelChangeTrackerTarget<HorizontalNavigatorView>, IHorizontalNavigatorView
    {
        /// <summary>
        /// Null whenever the DataContext is not a MediaLibraryModel.
        /// </summary>
        private MediaLibraryModel LibModel { get { return DataContext as MediaLibraryModel; } }
        private SelectionModel<uint> _selectionModel;
        private bool _isLoaded;
        private ModelChangeTracker<HorizontalNavigatorView> _libModelTracker;

        private bool _supportDragAndDrop;
        #region Constructors

        static HorizontalNavigatorView()
        {
            // Tell the callback manager that we want to be called back when 
            // our target model is assigned.
            ModelChangeTracker<HorizontalNavigatorView>.Init();
        }

        public ModelChangeTracker<HorizontalNavigatorView> ChangeTracker => _libModelTracker;

        public HorizontalNavigatorView()
        {
            InitializeComponent();

            _libModelTracker = new ModelChangeTracker<HorizontalNavigatorView>(this, OnModelPropertyChanged);
            _libModelTracker.ModelHandlerInstalled += new System.EventHandler<System.EventArgs>(OnModelHandlerInstalled);
            _libModelTracker.ModelHandlerReleased += new System.EventHandler<ReleaseModelEventArgs>(OnModelHandlerReleased);
            // Centring on selection changes starts off and drag and drop starts on; both can be
            // changed by whoever hosts the view.
            IsCenteringSelectedItem = false;
            SupportDragAndDrop = true;

        }

        private void OnModelHandlerInstalled(object sender, System.EventArgs e)
        {
            // The selection model is captured at install time, so the same instance is unhooked on
            // release.
            _selectionModel = LibModel.SelectionModel;
            if (_selectionModel != null)
                _selectionModel.PropertyChanged += OnSelectionModelPropertyChanged;

            // The library receives this view's dispatcher and has view updates enabled before it
            // is asked to update immediately.
            LibModel.UiDispatcher = Dispatcher;
            LibModel.IsUpdateViewEnabled = true;
            LibModel.UpdateViewImmediate(false);
        }

        private void OnModelHandlerReleased(object sender, System.EventArgs e)
        {
            if (_selectionModel != null)
                _selectionModel.PropertyChanged -= OnSelectionModelPropertyChanged;
        }
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
        }
        #endregion Constructors


        public override string ViewName => "HorizontalNavigatorView";


        private void OnLoaded(object sender, RoutedEventArgs args)
        {
            // Centres only on the first Loaded after each Unloaded; OnUnloaded resets the flag.
            if (_isLoaded)
                return;
            _isLoaded = true;
            CenterSelectedItem();
        }
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _isLoaded = false;
        }
        /// <summary>
        /// Model property changes reach this view but cause no action.
        /// </summary>
        public void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        public bool IsCenteringSelectedItem { get; set; }
        public bool SupportDragAndDrop
        {
            get { return _supportDragAndDrop; }
            set
            {
                if (_supportDragAndDrop != value)
                {
                    _supportDragAndDrop = value;
                    OnPropertyChanged(nameof(SupportDragAndDrop));
                }
            }
        }

        private void OnSelectionModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActiveItem" && IsCenteringSelectedItem)
                CenterSelectedItem();
        }

        /// <summary>
        /// Does nothing until a selection model is hooked, or when the current item is not active.
        /// </summary>
        private void CenterSelectedItem()
        {
            if (_selectionModel == null)
                return;

            if (_selectionModel.IsCurrentItemActive)
                mediaFileListBox.CenterItemHorizontally(_selectionModel.ActiveItem);
        }
    }
}
