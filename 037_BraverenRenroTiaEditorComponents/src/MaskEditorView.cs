/*
 * Defines the view layer of the mask editor. MaskEditorView wraps a MaskEditorControl. When its
 * model is set, it gives a MaskEditorModel the control's Dispatcher, subscribes to the model's
 * keyframe-sync event and binds the control to the model. CreateChildViews reads
 * Model.NestedModels and MaskModel, so Model must be set before it runs; it asks ModelViewManager
 * for child views and places them in named slots of the control. MaskEditorViewFactory offers this
 * view only for models whose exact runtime type is MaskEditorModel. The file also holds a
 * notifying name/index pair, a read-only shape record, and a three-button dialog that records
 * whether raster shape changes should be saved.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.Util.FloatWindow;
using Braveren.RenroTia.Api;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Name/index pair whose setters raise PropertyChanged only when the new value differs from the
    /// stored one, so bindings are not refreshed for repeated writes; MaskImportMediaControl reads
    /// its Name as the chosen project bin.
    /// </summary>
    public class MaskEffectStruct : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        private string _name = string.Empty;
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        /// <summary>
        /// The backing field is public and starts at -1, so code that writes _index directly skips
        /// the "Index" notification that the property setter raises.
        /// </summary>
        public int _index = -1;
        public int Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    OnPropertyChanged("Index");
                }
            }
        }
    }

    /// <summary>
    /// mask shape property
    /// </summary>
    public class MaskShapeProperty
    {
        double _positionX;
        double _positionY;
        double _sizeX;
        double _sizeY;
        double _rotate;

        /// <summary>
        /// Values are fixed here, because the properties have getters only; new
        /// MaskShapeProperty(0.5, 0.5), for example, gives SizeX 1, SizeY 1 and Rotate 0.
        /// </summary>
        public MaskShapeProperty(double positionX, double positionY, double sizeX = 1, double sizeY = 1, double rotate = 0)
        {
            _positionX = positionX;
            _positionY = positionY;
            _sizeX = sizeX;
            _sizeY = sizeY;
            _rotate = rotate;
        }

        public double PositionX
        {
            get { return _positionX; }
        }

        public double PositionY
        {
            get { return _positionY; }
        }

        public double SizeX
        {
            get { return _sizeX; }
        }

        public double SizeY
        {
            get { return _sizeY; }
        }

        public double Rotate
        {
            get { return _rotate; }
        }
    }

    internal class MaskEditorView : View, IView
    {
        /// <summary>
        /// Set in CreateChildViews to the horizontal library view when that view implements
        /// ILowerLibraryView; the as-cast leaves it null otherwise, and it stays null until then.
        /// </summary>
        public ILowerLibraryView V_LowerLibrary = null;
        /// <summary>
        /// Created in the constructor so that UIElement, the Model setter and CreateChildViews all
        /// work on the same control instance.
        /// </summary>
        protected MaskEditorControl userControl;

        public MaskEditorView()
        {
            userControl = new MaskEditorControl();
        }

        public override string ViewName
        {
            get
            {
                return "MaskEditorView";
            }
        }

        /// <summary>
        /// A media library model yields three views: one horizontal view for the effect library and
        /// two vertical views from separate GetView calls, one for each asset slot. The two preview
        /// models are matched by reference against MaskModel's properties, which requires Model to
        /// be a MaskEditorModel. Any other model gets this view's own hint.
        /// </summary>
        public override void CreateChildViews()
        {
            foreach (IModel model in Model.NestedModels)
            {
                IView child = null;
                if (model is IMediaLibraryModel)
                {
                    IView childView = ModelViewManager.GetView(model, new MvViewHint(MvExpertLevel.Novice, "horizontal"));
                    if (childView != null)
                    {
                        // A horizontal navigator used as the effect library neither centers its
                        // selected item nor supports drag and drop.
                        if (childView is IHorizontalNavigatorView)
                        {
                            IHorizontalNavigatorView navigatorView = (IHorizontalNavigatorView)childView;
                            navigatorView.IsCenteringSelectedItem = false;
                            navigatorView.SupportDragAndDrop = false;
                        }

                        userControl.ucEffectLib.Child = childView.UIElement;
                        V_LowerLibrary = childView as ILowerLibraryView;
                        this.AddNestedView(childView);
                    }

                    childView = ModelViewManager.GetView(model, new MvViewHint(MvExpertLevel.Novice, "vertical"));
                    if (childView != null)
                    {
                        IMediaEditorView mediaEditorView = childView as IMediaEditorView;
                        if (mediaEditorView != null)
                        {
                            mediaEditorView.TopControlType = MediaEditor_TopControlType.IsLocatorAndDirection;
                        }

                        userControl.ucAssetLib.Child = childView.UIElement;
                        this.AddNestedView(childView);
                    }

                    // A second vertical view is requested rather than reusing the first, because a
                    // WPF element can be hosted in only one place at a time and the import
                    // control's slot needs its own element.
                    childView = ModelViewManager.GetView(model, new MvViewHint(MvExpertLevel.Novice, "vertical"));
                    if (childView != null)
                    {
                        IMediaEditorView mediaEditorView = childView as IMediaEditorView;
                        if (mediaEditorView != null)
                        {
                            mediaEditorView.TopControlType = MediaEditor_TopControlType.IsLocatorAndDirection;
                        }

                        userControl.importMediaControl.ucAssetLib.Child = childView.UIElement;
                        this.AddNestedView(childView);
                    }
                }
                else if (model == MaskModel.SourcePreviewModel)
                {
                    // The Master level and the named hint choose the dedicated preview view; it is
                    // added as a nested view before its element is handed to the control.
                    IView childView = ModelViewManager.GetView(MaskModel.SourcePreviewModel, new MvViewHint(MvExpertLevel.Master, "MaskSourcePreviewView"));
                    if (childView != null)
                    {
                        this.AddNestedView(childView);
                        userControl.SourceElement = childView.UIElement;
                    }
                }
                else if (model == MaskModel.MaskObjectSourcePreviewModel)
                {
                    IView childView = ModelViewManager.GetView(MaskModel.MaskObjectSourcePreviewModel, new MvViewHint(MvExpertLevel.Master, "MaskSourcePreviewView"));
                    if (childView != null)
                    {
                        this.AddNestedView(childView);
                        userControl.MaskObjectSourceElement = childView.UIElement;
                    }
                }
                else
                {
                    // Models with no special slot get a view for this view's own MvViewHint, and
                    // only a non-null result is nested.
                    child = ModelViewManager.GetView(model, MvViewHint);

                    if (child != null)
                    {
                        this.AddNestedView(child);
                    }
                }
            }
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);

        }

        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Lets the control react to an IsActive change before the base class handles the
            // notification.
            if (e.PropertyName == "IsActive")
            {
                userControl.OnModelActiveChanged();
            }
            base.OnModelPropertyChanged(sender, e);
        }

        public override System.Windows.FrameworkElement UIElement
        {
            get
            {
                return userControl;
            }
        }

        public override IModel Model
        {
            get
            {
                return base.Model;
            }
            set
            {
                // The dispatcher and the event hookup happen before DataContext and base.Model are
                // set; a model of any other type is still bound but gets neither.
                MaskEditorModel maskEditorModel = value as MaskEditorModel;
                if (maskEditorModel != null)
                {
                    maskEditorModel.UiDispatcher = userControl.Dispatcher;
                    maskEditorModel.SyncDisplayKeyframeEvent += new MaskEditorModel.SyncDisplayKeyframeEventHandler(Model_SyncDisplayKeyframeEvent);
                }

                userControl.DataContext = value;
                base.Model = value;
            }
        }

        /// <summary>
        /// Ignores the event unless p is a DragKeyframeParameter. Otherwise it finds every
        /// KeyframeControlUtil below the control in the visual tree and passes shift, p and
        /// lockTime unchanged to each one.
        /// </summary>
        private void Model_SyncDisplayKeyframeEvent(double shift, object p, double lockTime)
        {
            DragKeyframeParameter parameter = p as DragKeyframeParameter;
            if (parameter == null)
                return;
            List<DependencyObject> allKFcontrols = VisualTree.FindAllChild<KeyframeControlUtil>(userControl);
            if (allKFcontrols == null || allKFcontrols.Count == 0)
                return;
            for (int i = 0; i < allKFcontrols.Count; i++)
            {
                var kfc = allKFcontrols[i] as KeyframeControlUtil;

                if (kfc != null)
                {
                    kfc.OnSyncDisplayKeyframe(shift, p, lockTime);
                }
            }
        }

        /// <summary>
        /// Null whenever Model is not a MaskEditorModel, so callers check it or rely on the
        /// factory's exact-type match.
        /// </summary>
        private MaskEditorModel MaskModel
        {
            get
            {
                return Model as MaskEditorModel;
            }
        }

        #region float window	
        public override bool IsFloat
        {
            get
            {
                return base.IsFloat;
            }
            // Acts only on a real change. It turns off CanDrawEnd, raises Changing, stores the
            // flag, opens the undock window only when switching into float mode, then raises
            // Changed; switching back only updates the flag and raises the notifications.
            set
            {
                if (_isFloatMode != value)
                {
                    if (MaskModel != null)
                    {
                        MaskModel.CanDrawEnd = false;
                    }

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
                // The title is looked up by key, so it follows the current translation.
                return StringTranslator.GetString("MaskEditor.FloatWindowTitle");
            }
        }
        #endregion
    }

    public class MaskEditorViewFactory : IViewFactory
    {
        public MaskEditorViewFactory()
        {
        }

        #region IViewFactory 成员

        public IView Create(IModel model, MvViewHint hint)
        {
            // Ignores both arguments; every call returns a new view with no model attached.
            return new MaskEditorView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Exact type comparison, so subclasses of MaskEditorModel rank NotApplicable; a null
            // model throws NullReferenceException at GetType.
            if (typeof(MaskEditorModel) == model.GetType())
            {
                return MvRanking.Excellent;
            }
            return MvRanking.NotApplicable;
        }

        #endregion
    }

    /// <summary>
    /// Interaction logic for MaskEditor_AskSaveRasterShapeChangesDlg.xaml
    /// </summary>
    public partial class MaskEditor_AskSaveRasterShapeChangesDlg : BraverenWindow
    {
        RasterShapeSaveEnum _rasterShapeSaveMode;

        public MaskEditor_AskSaveRasterShapeChangesDlg()
        {
            this.InitializeComponent();
            // Cancel is the default, so closing the window without pressing OK or No, through the
            // empty Closing handler, reports Cancel.
            this.RasterShapeSaveMode = RasterShapeSaveEnum.Cancel;
            // Owned by the application's main window, so the dialog stays above it.
            this.Owner = System.Windows.Application.Current.MainWindow;
        }

        private void BraverenWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void OnButtonOK_Click(object sender, RoutedEventArgs e)
        {
            this.RasterShapeSaveMode = RasterShapeSaveEnum.Save;
            this.Close();
        }

        private void OnButtonNo_Click(object sender, RoutedEventArgs e)
        {
            this.RasterShapeSaveMode = RasterShapeSaveEnum.NotSave;
            this.Close();
        }

        private void OnButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without changing the mode, which stays Cancel unless a caller set it
            // beforehand.
            this.Close();
        }

        /// <summary>
        /// Read by the caller after the dialog closes to learn which button was chosen.
        /// </summary>
        public RasterShapeSaveEnum RasterShapeSaveMode
        {
            get
            {
                return _rasterShapeSaveMode;
            }
            set
            {
                _rasterShapeSaveMode = value;
            }
        }
    }
}
