/*
 * Hosts the media editor's WPF control and builds nested views for the editor's child models. The
 * bottom-bar model goes into its own slot. Every other child except the context navigation model
 * goes through CreateChildView, which places a sub-editor's view in the media content area and
 * subscribes to that sub-editor's view-mode and shutdown events. A view-mode change shuts down the
 * views bound to that model and rebuilds them, then reattaches the keyboard routing that DetachUI
 * removed. Key events on the control are forwarded to the current sub-editor view, and EaseIn
 * passes its arguments to whichever sub-view can animate. Shutdown detaches the UI and clears the
 * control's bindings before releasing it.
 */
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.Api;
using Braveren.AppFramework;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Controls;

namespace MediaEditor
{
    public class MediaEditorView : EditorView, INotifyPropertyChanged
    {
        /// <summary>
        /// Model of the media editor
        /// </summary>
        public MediaEditorModel _model;

        public override string ViewName => "MediaEditor";
        /// <summary>
        /// Chooses between "Effects" and "Overview" from the model's effect-editor flag, and gives
        /// "Overview" while no MediaEditorModel is assigned.
        /// </summary>
        public override string EstoreLink => _model != null && _model.IsEffectEditorMode ? "Effects" : "Overview";

        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);
            // EstoreLink is computed from IsEffectEditorMode, so bindings to it are refreshed only
            // when the model reports a change to that property.
            if (e.PropertyName == "IsEffectEditorMode")
                base.OnPropertyChanged("EstoreLink");
        }

        /// <summary>
        /// Assign Model to View
        /// </summary>
        public override IModel Model
        {
            set
            {
                base.Model = value;
                // _model is null when the assigned model is not a MediaEditorModel. _userControl
                // must already exist here, which the constructor ensures by creating it before it
                // assigns the model.
                this._model = this.Model as MediaEditorModel;
                this._userControl.DataContext = this.Model;
            }
        }

        private IMediaEditorSubEditorView _SubEditorView;
        public IMediaEditorSubEditorView SubEditorView { get { return _SubEditorView; } }
        
        private MediaEditorViewControl _userControl;
        public override FrameworkElement UIElement => this._userControl;
        /// <summary>
        /// Functionality that should happen after view is created
        /// </summary>
        public override void CreateChildViews()
        {
            // textEditorModel is dereferenced for every child that is not a bottom bar, so the
            // model must implement IEditorModel whenever it has such children.
            IEditorModel textEditorModel = Model as IEditorModel;
            foreach (IModel ChildModel in Model.NestedModels)
            {

                //Subeditor views are handled in CreateChildView()
                if (ChildModel is IEditorBottomBarModel) 
                {
                    // The bottom bar gets a fresh default hint instead of this view's hint, and
                    // its element goes into the EditorBottomBar slot rather than the media content
                    // slot.
                    IView subView = ModelViewManager.GetView(ChildModel, new MvViewHint());
                    this.AddNestedView(subView);
                    this._userControl.EditorBottomBar.Child = subView.UIElement;

                }
                else if (ChildModel != textEditorModel.ContextNavigationModel)
                {
                    CreateChildView(ChildModel, false);
                }

            }
        }

        /// <summary>
        /// Returns without doing anything when the view manager finds no view for m. bInit is true
        /// when a child is added later (OnModelNestedModelAdded, view-mode change) so the new view
        /// is initialized here. CreateChildViews passes false.
        /// </summary>
        public void CreateChildView(IModel m , bool bInit)
        {
            IView subView = ModelViewManager.GetView(m, base.MvViewHint);
            if (subView is null)
                return;

            this.AddNestedView(subView);

            if (m is IMediaEditorSubEditorModel)
            {
                // Each handler is removed before it is added, so a model that is rebuilt after a
                // view-mode change still holds exactly one subscription per handler.
                MediaEditorViewControl control = this._userControl;

                (m as IMediaEditorSubEditorModel).ViewModeChanged -= subEditor_ViewModeChanged;
                (m as IMediaEditorSubEditorModel).ViewModeChanged += subEditor_ViewModeChanged;

                (m as IMediaEditorSubEditorModel).ShuttingDown -= subEditor_ShuttingDown;
                (m as IMediaEditorSubEditorModel).ShuttingDown += subEditor_ShuttingDown;

                // The latest sub-editor becomes the target of key routing and ease-in. Its view
                // replaces whatever was in the media content slot, so only one sub-editor is shown
                // at a time. Its help topic and caption are copied onto the control.
                _SubEditorView = subView as IMediaEditorSubEditorView;

                subView.UIElement.DataContext = m;
                control.MediaContent.Child = subView.UIElement;

                Help.SetTopic(this._userControl, _SubEditorView.HelpTopic);
                Help.SetHelpCaption(this._userControl, _SubEditorView.HelpCaption);
            }

            if (bInit)
            {
                // Children added after construction are initialized with this view's MVCInfo.
                // Children created in CreateChildViews are not initialized here.
                subView.Initialize(MVCInfo);
            }

        }
        /// <summary>
        /// sub editor is about to shutdown
        /// unload the tablet control and unregister the events
        /// because the tablet isn't handled centraly
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void subEditor_ShuttingDown(object sender, ModelShuttingDownEventArgs e)
        {
            // _userControl is null after Shutdown, so the pan-and-zoom unload is skipped in that
            // case.
            if (this._userControl != null)
            {
                this._userControl.UnloadPnZ();
            }

            (sender as IMediaEditorSubEditorModel).ViewModeChanged -= subEditor_ViewModeChanged;
            (sender as IMediaEditorSubEditorModel).ShuttingDown -= subEditor_ShuttingDown;
            if ((sender as IMediaEditorSubEditorModel) == _SubEditorView)
            {
                _SubEditorView = null;
            }
        }

        /// <summary>
        /// Handle view mode change when properties should be shown separately
        /// </summary>
        /// <param name="sender"></param>
        private void subEditor_ViewModeChanged(object sender)
        {
            // Runs when a sub-editor changes how its properties are shown. The old UI is detached,
            // every nested view bound to the model is shut down, and the view is rebuilt and
            // initialized through CreateChildView.
            IModel m = sender as IModel;
            //detach view first
            DetachUI();
            // After each Shutdown the loop breaks out of the enumeration and starts a new scan of
            // NestedViews, so the collection is never enumerated further after a shutdown. The
            // loop ends once a full pass finds no view bound to m.
            bool bretry = true;
            while (bretry)
            {
                bretry = false;
                foreach (IView nestedview in this.NestedViews)
                {
                    if (nestedview.Model == m)
                    {
                        nestedview.Shutdown();
                        bretry = true;
                        break;
                    }
                }
            }

            // DetachUI removed the KeyActivity handlers, so they are attached again for the
            // rebuilt view.
            CreateChildView(m, true);
            this._userControl.PreviewKeyDown += this.KeyActivity;
            this._userControl.PreviewKeyUp += this.KeyActivity;
        }

        /// <summary>
        /// new media editor sub editor got added
        /// create the views make them visible
        /// synchronize scrubs
        /// </summary>
        /// <param name="m"></param>
        public override void OnModelNestedModelAdded(IModel m)
        {
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "MediaEditorView.OnModelNestedModelAdded ()"))
            {
                // Models that are no longer nested by the time this runs are ignored. Full-sized
                // editor models get no view here.
                if (this.Model.NestedModels.Contains(m))
                {
                    if (m is IEditorModel && (m as IEditorModel).IsFullsized)
                    {
                        return;
                    }
                    CreateChildView(m, true);
                    if (_userControl != null)
                    {
                        // Reconnects the control to the pan-and-zoom calculator, which LoadPnZ
                        // reads from the model's current SubEditorModel.
                        _userControl.LoadPnZ();
                    }

                    EmbedNavigationPane();
                }
            }
        }
        /// <summary>
        /// Do the Initialize 
        /// </summary>
        /// <param name="info">MVCInfo for our editor</param>
        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
        }

        /// <summary>
        /// Detaches the sub editor content and the keyboard routing
        /// </summary>
        void DetachUI()
        {
            // Empties the media content slot and the category details panel so the sub-editor's
            // elements are no longer parented by this control.
            this._userControl.MediaContent.Child = null;
            this._userControl.CategoryDetailsPanel.Children.Clear();
            // Key routing is attached in the constructor and again after a view mode change;
            // after this call keys no longer reach the sub-editor until then.
            this._userControl.PreviewKeyDown -= this.KeyActivity;
            this._userControl.PreviewKeyUp -= this.KeyActivity;

        }

        public override void Shutdown()
        {
            // Registers the view, and the control while it still exists, with MemDebug under the
            // model type's name, labelled "View" and "Control".
            MemDebug.ShouldCollect(this, typeof(MediaEditorModel).Name, "View");
            if (this._userControl != null)
            {
                MemDebug.ShouldCollect(this._userControl, typeof(MediaEditorModel).Name, "Control");
            }

            if (_userControl != null)
            {
                // DetachUI and the bottom-bar reset must run before _userControl is set to null,
                // because both go through the control.
                DetachUI();
                _userControl.EditorBottomBar.Child = null;

                // Bindings and DataContext are cleared before the reference is dropped. The null
                // checks in subEditor_ShuttingDown and OnModelNestedModelAdded cover calls that
                // arrive after this point.
                BindingOperations.ClearAllBindings(_userControl);
                _userControl.DataContext = null;
                _userControl = null;

            }

            base.Shutdown();
        }
        /// <summary>
        /// Creates the media editor view
        /// </summary>
        /// <param name="model">User Model</param>
        public MediaEditorView(IModel model)
        {
            // The control must exist before Model is assigned below, because the Model setter sets
            // its DataContext.
            _userControl = new MediaEditorViewControl();

            //Routed event to send keyboad activity to subviews to  
            //send to commands
            this._userControl.PreviewKeyDown += this.KeyActivity;
            this._userControl.PreviewKeyUp += this.KeyActivity;

            this.Model = model;

            // The model passed in must be a MediaEditorModel, because _model is dereferenced here
            // to choose which open event to trace.
            if (_model.IsEffectEditorMode)
            {
                UEIPCS.UEIPAdapter.Trace("Effect Editor", "Open");
            }
            else
            {
                UEIPCS.UEIPAdapter.Trace("Corrections", "Open");
            }
        }

        ~MediaEditorView()
        {
            // Traces the close event that matches the open event traced in the constructor, chosen
            // by the same effect-editor flag.
            if (_model.IsEffectEditorMode)
            {
                UEIPCS.UEIPAdapter.Trace("Effect Editor", "Close");
            }
            else
            {
                UEIPCS.UEIPAdapter.Trace("Corrections", "Close");
            }
        }
        /// <summary>
        /// Route keyboard event to subviews
        /// </summary>
        private void KeyActivity(object sender, KeyEventArgs e)
        {
            // Keys are dropped while no sub-editor view is set, for example before the first
            // sub-editor view is created.
            if (this.SubEditorView != null)
            {
                this.SubEditorView.KeyActivity(sender, e);
            }

        }


        /// <summary>
        /// These fields keep the arguments of the last EaseIn call. _EI_bSubViewEaseInDone limits
        /// each EaseIn call to animating one sub-view at most once.
        /// </summary>
        private int _EI_AnimationIndex = 0, _EI_Delay = 0;
        private bool _EI_bInitOnly = false, _EI_bSubViewEaseInDone = false;
        private Rect? _EI_MediaRect = null;
        public override bool EaseIn(int AnimationIndex, int Delay, bool bInitOnly, Rect? MediaRect)
        {
            _EI_AnimationIndex = AnimationIndex;
            _EI_Delay = Delay;
            _EI_bInitOnly = bInitOnly;
            _EI_MediaRect = MediaRect;
            _EI_bSubViewEaseInDone = false;

            // EaseIn reports true even when no sub-view could take the animation, because the
            // result of SubViewEaseIn is not used here.
            SubViewEaseIn(_EI_AnimationIndex, _EI_Delay, _EI_bInitOnly, _EI_MediaRect);

            return true;
        }
        private bool SubViewEaseIn(int AnimationIndex, int Delay, bool bInitOnly, Rect? MediaRect)
        {
            if (_EI_bSubViewEaseInDone)
                return true;

            // A ClipEditorVControl in the media content slot is tried first and gets the
            // rectangle, init flag and delay, but not the animation index. Otherwise the nested
            // view found as "ImageEditor" gets all four arguments. If neither exists, nothing is
            // animated and false is returned.
            ClipEditorVControl control = this._userControl.MediaContent.Child as ClipEditorVControl;
            if (control != null)
            {
                control.EaseIn(MediaRect, bInitOnly, Delay);
                _EI_bSubViewEaseInDone = true;
                return true;
            }

            ClipEditorImgView img = FindView("ImageEditor", false) as ClipEditorImgView;
            if (img != null)
            {
                img.InitEaseIn(AnimationIndex, Delay, bInitOnly, MediaRect);
                _EI_bSubViewEaseInDone = true;
                return true;
            }
            return false;
        }

        public override FrameworkElement GetElementByName(string name)
        {
            // Returns null for every name.
            return null;
        }

        public void EmbedNavigationPane()
        {
        }

        /// <summary>
        /// Indicates that a timeline navigator model is available
        /// </summary>
        public bool HasTimelineNavigator
        {
            get { return _bHasTimelineNavigator; }
            set
            {
                // Setting the same value raises nothing. A change also raises HasNavigator, which
                // is derived from both flags.
                if (value != _bHasTimelineNavigator)
                {
                    _bHasTimelineNavigator = value;
                    OnPropertyChanged("HasTimelineNavigator");
                    OnPropertyChanged("HasNavigator");
                }
            }
        }
        

        /// <summary>
        /// Indicates that a library navigator model is available
        /// </summary>
        public bool HasLibraryNavigator
        {
            get { return _bHasLibraryNavigator; }
            set
            {
                // As with the timeline flag, a change also notifies HasNavigator.
                if (value != _bHasLibraryNavigator)
                {
                    _bHasLibraryNavigator = value;
                    OnPropertyChanged("HasLibraryNavigator");
                    OnPropertyChanged("HasNavigator");
                }
            }
        }

        /// <summary>
        /// Indicates that any navigation model is available
        /// </summary>
        public bool HasNavigator
        {
            // True when either flag is set. For example, timeline false and library true gives
            // true.
            get { return HasTimelineNavigator | HasLibraryNavigator; }
        }

        /// <summary>
        /// Indicates that the navigator pane is visible
        /// </summary>
        public bool ShowNavigator
        {
            get { return _bShowNavigator; }
            set
            {

            }
        }


        private void TriangleRowClick(object sender,
            MouseButtonEventArgs e)
        {
            // The toggle is ignored while neither navigator is available.
            if (this.HasNavigator)
            {
                this.ShowNavigator = !this.ShowNavigator;
            }
        }

        private bool _bHasTimelineNavigator = false;
        private bool _bHasLibraryNavigator = false;
        private bool _bShowNavigator = false;
    }
}
