using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>Code Behind to display the TimelineToolBar</summary>
    /// <returns>
    ///  The TimelineToolbar control
    /// </returns>
    /// <param />
    public partial class TimelineToolBarViewControl : Grid
    {
        public TimelineToolBarViewControl()
        {
            InitializeComponent();
            // Registered with handledEventsToo set to true, so clicks that child controls such as
            // buttons already marked handled still reach OnMouseDown.
            this.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(OnMouseDown), true);
        }

        /// <summary>
        /// 点击本ToolBar其他区域/控件时，吧焦点设置给Timeline，此处捕获到的所有控件都是SubControl/
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicks inside a popup opened from this toolbar return here, so focus is not pulled
            // away while a drop-down is in use. The search stops at this control.
            if (VisualTree.FindAncestorOrSelf(e.OriginalSource as DependencyObject, typeof(Popup), typeof(TimelineToolBarViewControl)) != null)
                return;

            // The toolbar's own drop-down toggle, named PART_DropDownButton, keeps focus so its
            // overflow menu can open.
            ToggleButton btnToggle = VisualTree.FindAncestorOrSelf<ToggleButton, TimelineToolBarViewControl>(e.OriginalSource as DependencyObject);
            if (btnToggle != null && btnToggle.Name == "PART_DropDownButton")
                return;

            // Text boxes must keep focus, or typing into a toolbar field would be cut off by the
            // move to the timeline.
            TextBoxBase txtToggle = VisualTree.FindAncestorOrSelf<TextBoxBase, TimelineToolBarViewControl>(e.OriginalSource as DependencyObject);
            if (txtToggle != null)
                return;

            // The DataContext is set from the view's Model setter and cleared in Shutdown, so it
            // can be null or of another type here.
            IMovieEditorModel model = this.DataContext as IMovieEditorModel;
            if (model == null || model.TimelineModel == null)
                return;

            // Any other click on the bar asks the timeline model to take focus back.
            model.TimelineModel.DoFocusOnTimeline = true;
        }
    }

    /// <summary>Factory to create the TimelineToolBarView and set the rankings</summary>
    /// <param name="model"></param>
    /// Type:IModel
    /// Description:The model which will be supplied to the creation of the timeline tool bar widget
    /// <param name="hint"></param>
    /// Type:MvViewHint
    /// Description:Hint passed to the factory
    /// <returns>
    /// Type:IView
    /// Description:The TimelineToolBarView instance created by the widget. If unsuccessful in the creation, this method returns null
    /// </returns>
    /// <seealso cref="TimelineToolBarView"/>
    public class TimelineToolBarViewFactory : IViewFactory
    {
        public Braveren.AppFramework.WPF.IView Create(Braveren.AppFramework.WPF.IModel model, Braveren.AppFramework.WPF.MvViewHint hint)
        {
            // Only the "ToolbarView" hint produces a view. Any other hint returns null, which
            // matches the NoRanking answer GetRanking gives for it.
            if (hint.config == "ToolbarView")
                return new TimelineToolBarView();

            return null;
        }

        //Citation from IViewFactory:
        //IdealRanking		<==		The view factory produces appropriate view and should be automatically opened, (this only applies if control is added to the docking automatically)
        //ReasonableRanking	<==		The view factory should generate an appropriate view and can therefore be shown.
        //PossibleRanking	<==		The view factory could produce a reasonable view, and could therefore be shown.
        //NoRanking			<==		The view factory definitely cannot produce a reasonable view and will return a null IView
        //
        public Braveren.AppFramework.WPF.MvRanking GetRanking(Braveren.AppFramework.WPF.IModel model, Braveren.AppFramework.WPF.MvViewHint hint)
        {
            // Checked before the hint, so a model that is not an IMovieEditorModel never gets a
            // ranking, even with the "ToolbarView" hint.
            if (!typeof(IMovieEditorModel).IsAssignableFrom(model.GetType()))
                return MvRanking.NoRanking;

            if (hint.config == "ToolbarView")
                return MvRanking.IdealRanking;

            return MvRanking.NoRanking;
        }
    }

    /// <summary>
    /// The implementation of TimelineToolBarView to have a UserControl that is the UI representation of this class
    /// </summary>
    /// <seealso cref="TimelineToolBarViewControl"/>
    public class TimelineToolBarView : View, IPublicInterface
    {
        private TimelineToolBarViewControl _userControl;
        private ICommand _showVoiceOverToolCommand;

        public TimelineToolBarView()
            : base()
        {
            // The control is created once per view and lives until the view does. UIElement always
            // returns this same instance.
            _userControl = new TimelineToolBarViewControl();

            _showVoiceOverToolCommand = new ModelCommand(ShowVoiceOverToolCommandExecute, null);
            // Placed in the control's resources under this key so XAML in toolbar items can find
            // the command by name.
            _userControl.Resources.Add("ShowVoiceOverToolCommand", _showVoiceOverToolCommand);
        }

        /// <summary>Text description of this class</summary>
        /// <returns>
        ///   Type: string
        ///   Description: Description of this class
        /// </returns>
        /// <exceptions>
        ///   There are no exceptions described.
        /// </exceptions>
        /// <seealso />
        public string Description
        {
            get
            {
                return "Timeline ToolBar View";
            }
        }

        /// <summary>The Name of the view</summary>
        /// <returns>
        ///   Type: string
        ///   Description: Name of this view
        /// </returns>
        /// <exceptions>
        ///   There are no exceptions described.
        /// </exceptions>
        /// <seealso />
        public override string ViewName
        {
            get
            {
                return "TimelineToolBar";
            }
        }

        /// <summary>
        /// Accept a model object that we will be viewing/editing
        /// </summary>
        /// <returns>
        ///   Type: IModel
        ///   Description: Returns the current Model for this view
        /// </returns>
        /// <exceptions>
        ///   There are no exceptions described.
        /// </exceptions>
        public override IModel Model
        {
            set
            {
                base.Model = value;
                // Mirrors the model onto the control so OnMouseDown can reach the timeline model.
                // Assigning null clears it.
                _userControl.DataContext = this.Model;
            }
        }

        /// <summary>
        /// The UIelement as the UI representation of this view
        /// </summary>
        /// <returns>
        ///   Type: FrameworkElement
        ///   Description: Returns the user control as the UI representation of this view
        /// </returns>
        /// <exceptions>
        ///   There are no exceptions described.
        /// </exceptions>
        /// <seealso cref="TimelineToolBarViewControl"/>
        public override FrameworkElement UIElement
        {
            get
            {
                return _userControl;
            }
        }

        public System.Windows.Input.ICommand ShowVoiceOverToolCommand
        {
            get { return _showVoiceOverToolCommand; }
            private set
            {
                _showVoiceOverToolCommand = value;
                OnPropertyChanged("ShowVoiceOverToolCommand");
            }
        }

        public override void CreateChildViews()
        {
        }

        /// <summary>
        /// Each collection is added as one entry of the CompositeCollection, so toolbar items from
        /// several sources appear side by side. A null collection is ignored.
        /// </summary>
        public void AddToolBarButtonsCollection(IEnumerable collection)
        {
            if (collection == null)
                return;

            // Items get the current Model as DataContext before they are shown. Items added before
            // the Model is set receive null.
            SetModel2ToolbarItems(collection, this.Model);
            _userControl.ToolBarItemsCollection.Add(collection);
        }

        private void SetModel2ToolbarItems(IEnumerable collection, object model)
        {
            if (collection == null)
                return;

            foreach (object item in collection)
            {
                // Only PopupToolBarItem entries receive the model. Other item types are left
                // unchanged.
                PopupToolBarItem pItem = item as PopupToolBarItem;
                if (pItem != null)
                    pItem.DataContext = model;
            }
        }

        /// <summary>Releases resources.</summary>
        /// <returns>
        ///   Type: void
        /// </returns>
        /// <exceptions>
        ///   There are no exceptions described.
        /// </exceptions>
        /// <remarks>Releases resources including the buttons and their command controllers</remarks>
        /// <seealso />
        public override void Shutdown()
        {
            // Items are detached from the model first, then the collection and DataContexts are
            // cleared. This removes their model references before the view lets go of them.
            base.Shutdown ();

            IList allUserToolBars = _userControl.ToolBarItemsCollection;

            foreach (object collection in allUserToolBars)
                SetModel2ToolbarItems(collection as IEnumerable, null);

            _userControl.ToolBarItemsCollection.Clear();
            _userControl.DataContext = null;
            this.Model = null;
        }

        private void ShowVoiceOverToolCommandExecute(object parameter)
        {
            // Searches the whole view tree from the root. If no VoiceOverView is found, the
            // command only logs a trace and does nothing else.
            VoiceOverView voiceOverTool = this.FindRootView().FindView("VoiceOverView", true) as VoiceOverView;
            if (voiceOverTool != null) voiceOverTool.OpenModal();
            else DebugLog.Trace(912, 0, "VoiceOver: voice over view is null");
        }

    }

};  // Braveren.RenroTia.EditorComponents.MovieEditorComponents
