/*
 * WPF view for the timeline media editor, which hosts a TimelineMediaEditorControl and binds it to
 * its model. Assigning the model hands the control's dispatcher to a TimelineMediaEditorModel and
 * makes the model the control's DataContext. CreateChildViews places the nested path editor view
 * and media library view into dedicated slots of the control and registers each nested view it
 * gets. The factory ranks the view Preferred only for an exact TimelineMediaEditorModel.
 */
using System.Linq;
using System.Text;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util.FloatWindow;
using System.ComponentModel;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal class TimelineMediaEditorView : View, IView, INotifyPropertyChanged
    {
        /// <summary>
        /// The last path editor view placed in the control, assigned in CreateChildViews.
        /// </summary>
        private IView _PathEditorView = null;
        /// <summary>
        /// Set from the nested media library view; it stays null if that view is not an
        /// ILowerLibraryView.
        /// </summary>
        public ILowerLibraryView V_LowerLibrary;
        protected TimelineMediaEditorControl userControl;


        // Ctor
        public TimelineMediaEditorView()
        {
            userControl = new TimelineMediaEditorControl();
        }

        public override string ViewName
        {
            get
            {
                return "TimelineMediaEditorView";
            }
        }

        public override void CreateChildViews()
        {
            foreach (Model nested in Model.NestedModels)
            {
                if (nested is PathEditorModel)
                {
                    PathEditorModel im = nested as PathEditorModel;
                    IView view = ModelViewManager.GetView(im);
                    if (view != null)
                    {
                        _PathEditorView = view;
                        userControl.pathEditorContent.Content = _PathEditorView.UIElement;
                        AddNestedView(view);
                    }
                }
                else if (nested is IMediaLibraryModel)
                {
                    // Library models are asked for a horizontal view at the normal expert level.
                    IView view = ModelViewManager.GetView(nested,new MvViewHint(MvExpertLevel.Normal,"horizontal")) as IView;

                    if (view != null)
                    {
                        IHorizontalNavigatorView nav = view as IHorizontalNavigatorView;
                    // A horizontal navigator shown here neither centers its selected item nor
                    // supports drag and drop.
                    if (nav != null)
                        {
                        nav.IsCenteringSelectedItem = false;
                        nav.SupportDragAndDrop = false;
                        }
                    userControl.ucEffectLib.Child = view.UIElement;
                    this.V_LowerLibrary = view as ILowerLibraryView;
                        AddNestedView(view);
                    }
                       
                    
                }
                else
                {
                    // Any other nested model gets a view for this view's own hint, which is only
                    // registered and not placed into the control.
                    IView view = ModelViewManager.GetView(nested, MvViewHint);
                    if (view != null)
                    {
                        AddNestedView(view);
                    }
                }
            }
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
        }

        public override System.Windows.FrameworkElement UIElement
        {
            get { return userControl; }
        }

        public override IModel Model
        {
            get
            {
                return base.Model;
            }
            set
            {
                //set the dispatcher so we will be able to render thumbails from another thread
                TimelineMediaEditorModel model = value as TimelineMediaEditorModel;
                if (model != null)
                {
                    model.UIDispatcher = userControl.Dispatcher;
                }
                //link the ViewModel with the DataContext of the UserControl
                //all the bindings will be done from the UserControl
                userControl.DataContext = value;
                // DataContext is set before base.Model, so the control's bindings already point at
                // the new value when the base setter runs.
                base.Model = value;

            }
        }

        public override bool IsFloat
        {
            get { return base.IsFloat; }
            set
            {
                // Acts only on a real change and raises PropertyChanging and PropertyChanged
                // around it. Only switching to float opens the undock window; switching back opens
                // or closes nothing here.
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

        public override string FloatTitle
        {
            get 
            {
                return StringTranslator.GetString("TimelineMediaEditor.FloatWindowTitle");
            }

            // Assignments are ignored, and the title always comes from the translated string.
            set { }
        }
    }

    public class TimelineMediaEditorViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            return new TimelineMediaEditorView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Compares exact runtime types, so a subclass of TimelineMediaEditorModel is ranked
            // Illegal.
            if (typeof(TimelineMediaEditorModel) == model.GetType())
                return MvRanking.Preferred;
            return MvRanking.Illegal;
        }


    }
}
