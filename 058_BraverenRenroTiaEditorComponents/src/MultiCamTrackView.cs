using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Represents a UI surface that allows content of a given MultiCamTrack to be browsed 
    /// using the <see cref="MultiCamTrackControl" /> user interface.
    /// </summary>
    internal class MultiCamTrackView : EditorView, IMultiCamTrackView
    {
        #region data members
        /// <summary>
        /// Created in the constructor, so it is never null once construction finishes.
        /// </summary>
        private MultiCamTrackControl _uiElement;
        private MultiCamTrackModel _model;
        /// <summary>
        /// The typed handle, used only to subscribe to and unsubscribe from ItemPlayStarting; the
        /// untyped field next to it holds the same child view for shutdown.
        /// </summary>
        private IMediaLibraryView _mediaLibraryView;
        private IView mediaLibraryView;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new library view and initializes the constituent UI elements.
        /// </summary>
        public MultiCamTrackView()
        {
            // The timing scope covers only the creation of the control.
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "MultiCamEditorView::MultiCamEditorView ()"))
            {
                _uiElement = new MultiCamTrackControl();
            }
        }
        #endregion
        public void AddObject(object objectData)
        {
            _uiElement.AddObject(objectData);
        }
        public void SetMediaLib(object imodel)
        {
            _uiElement.SetMediaLib(imodel);
        }
        public void OnRemoveItem(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            this._uiElement.OnRemove();
        }
        public bool IsDrag
        {
            set
            {
                this._uiElement.IsDrag = value;
            }
        }

        #region IView implementation
        /// <summary>
        /// Gets the user control for this view implementation.
        /// </summary>
        public override System.Windows.FrameworkElement UIElement
        {
            get { return _uiElement; }
        }

        /// <summary>
        /// Gets the view name the browser knows about.
        /// </summary>
        public override string ViewName
        {
            get { return "MultiCamTrack"; }
        }

        /// <summary>
        /// Sets the model to this view
        /// </summary>
        public override IModel Model
        {
            set
            {
                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "MultiCamTrack::Model::set ()"))
                {
                    base.Model = value;

                    // Unsubscribes from the previous model first, so reassigning the model does
                    // not leave a handler on the old one.
                    if (_model != null)
                    {
                        _model.PropertyChanged -= this.OnMyModelPropertyChanged;
                    }
                    _model = this.Model as MultiCamTrackModel;
                    if (_model != null)
                    {
                        _model.PropertyChanged += this.OnMyModelPropertyChanged;
                    }
                    _uiElement.DataContext = this.Model;

                    // The editor model is only passed on when the assigned model is a
                    // MultiCamTrackModel.
                    if (_model != null)
                    {
                        _uiElement.MultiCamEditorModel = _model.MultiCamEditorModel;
                    }
                }
            }
        }

        ///<summary>
        /// Handles property change in this UIElement model
        ///</summary>
        ///<param name="sender">The sender objecct</param>
        ///<param name="e">The PropertyChangedEventArgs with the property name</param>
        private void OnMyModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            object sender2 = sender;
            IMultiCamTrackModel model = _model;
        }

        #region Messages
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize(MVCInfo info)
        {
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "MultiCamTrackView::Initialize"))
            {
                base.Initialize(info);

                // read the saved browser width
                ISettings settings = PublicInterface.Get<ISettings>();

                if (settings != null)
                {
                    // Read with a default of 0 when the setting is absent; the value is not used
                    // beyond this line.
                    double savedBrowserWidth = settings.ReadSettingDouble("MultiCamTrackView", "BrowserWidth", 0);
                }
            }
        }

        /// <summary>
        /// Shutdown this view and deletes all child views
        /// </summary>        
        public override void Shutdown()
        {
            MemDebug.ShouldCollect(this, typeof(MultiCamTrackModel).Name, "MultiCamTrackView");
            MemDebug.ShouldCollect(_uiElement, typeof(MultiCamTrackModel).Name, "MultiCamTrackControl");

            // The handler is removed before the field is cleared; afterwards there is nothing left
            // to remove it through.
            if (_mediaLibraryView != null)
            {
                _mediaLibraryView.ItemPlayStarting -= this.OnItemPlayStarting;
            }

            _mediaLibraryView = null;

            ISettings settings = PublicInterface.Get<ISettings>();
            
            // delete subview collection
            if (mediaLibraryView != null)
            {
                // Child views are deleted before the base shutdown runs.
                mediaLibraryView.DeleteChildViews();
            }

            // delegate shutdown to parent last
            base.Shutdown();
        }

        /// <summary>
        /// Creates child viewss
        /// </summary>
        public override void CreateChildViews()
        {
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "MultiCamTrackView::CreateChildViews"))
            {
                MultiCamTrackModel trackModel = this.Model as MultiCamTrackModel;
                if (trackModel == null)
                {
                    return;
                }

                // Each matching nested model replaces the fields, so only the last
                // IRichLibraryModel is kept for shutdown, while every one is added as a nested
                // view.
                foreach (Model m in Model.NestedModels)
                {
                    if (m != null && m is IRichLibraryModel)
                    {
                        // The "compact" hint asks the view manager for the compact library view.
                        mediaLibraryView = ModelViewManager.GetView(
                            m,
                            new MvViewHint(MvExpertLevel.Basic, "compact"));

                        // this will create subviews.
                        mediaLibraryView.Initialize(new MVCInfo());

                        _mediaLibraryView = mediaLibraryView as IMediaLibraryView;
                        if (_mediaLibraryView != null)
                        {
                            _mediaLibraryView.ItemPlayStarting += this.OnItemPlayStarting;
                        }

                        this.AddNestedView(mediaLibraryView);
                        FrameworkElement uiElement = mediaLibraryView.UIElement;
                    }
                }
            }
        }
        private void OnItemPlayStarting(object sender, BrowserItemPlayEventArgs e)
        {
        }
        #endregion
        #endregion
    }
}
