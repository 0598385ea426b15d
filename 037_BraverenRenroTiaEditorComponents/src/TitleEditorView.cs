/*
 * Shows a title editor model through a TitleEditorControl whose DataContext is this view, so the
 * control's bindings read the properties below. CreateChildViews asks ModelViewManager for
 * "keyframe" views of the look, font, background and motion submodels. It builds the background
 * view twice, once per background keyframe type, and adds a "keyframeGroup" view of motion. When
 * the model's TitleEditorType changes, the attributes panel found in Initialize switches its edit
 * type. The keyframe slot properties are then raised again so bindings re-read which child view
 * each slot shows.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class TitleEditorView : View, INotifyPropertyChanged
    {
        ModelCommand _addAssetCmd;
        IAttributesPanelView _settingsView;
        TitleEditorControl _userControl;
        #region Keyframe View
        private IView _fontKeyframeView;
        private IView _lookKeyframeView;
        private IView _motionKeyframeView;
        private IView _backgroundframeView;
        private IView _backgroundColorKeyframeView;
        private IView _motionKeyframeGroupView;
        #endregion

        /// <summary>
        /// The layer group starts expanded.
        /// </summary>
        private bool _LayerGroupExpandState = true;
        public TitleEditorView()
            : base()
        {
            // No can-execute delegate is passed; executing always opens the keyframe asset picker
            // through AddAssetExecute.
            _addAssetCmd = new ModelCommand((x) => AddAssetExecute(x), null);
            _userControl = new TitleEditorControl();
            // Bindings in the control resolve against this view, e.g. SettingsContent and the
            // keyframe slot properties.
            _userControl.DataContext = this;
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
            // The cast yields null if no view is found or it lacks IAttributesPanelView, so every
            // later use of _settingsView checks for null.
            _settingsView = this.FindView("AttributesPanel", true) as IAttributesPanelView;
            // SettingsContent depends on _settingsView, which was only just assigned, so bindings
            // must be told to read it again.
            base.OnPropertyChanged("SettingsContent");
        }

        public override void CreateChildViews()
        {
            base.CreateChildViews();
            // A child view is created only when both the model and that submodel are non-null;
            // otherwise its field stays null and the matching slot property returns null.
            TitleEditorModel model = this.Model as TitleEditorModel;
            if (model != null && model.LookModel != null)
            {
                IView view = ModelViewManager.GetView(model.LookModel, new MvViewHint((int)MvExpertLevel.Expert, "keyframe"));
                this.AddNestedView(view);
                _lookKeyframeView = view;
            }
            if (model != null && model.FontModel != null)
            {
                IView view = ModelViewManager.GetView(model.FontModel, new MvViewHint((int)MvExpertLevel.Expert, "keyframe"));
                this.AddNestedView(view);
                _fontKeyframeView = view;
            }
            // One background model gets two separate views: the first is set to plain background
            // keyframes, the second to background color keyframes. A view lacking
            // IBackgroundAttributesKeyframeView is still stored, with its type left unset.
            if (model != null && model.BackgroundAttributesModel != null)
            {
                {
                    IView view = ModelViewManager.GetView(model.BackgroundAttributesModel, new MvViewHint((int)MvExpertLevel.Expert, "keyframe"));
                    this.AddNestedView(view);
                    IBackgroundAttributesKeyframeView backgroundView = view as IBackgroundAttributesKeyframeView;
                    if (backgroundView != null)
                    {
                        backgroundView.SetBackgroundKeyframeType(BackgroundKeyframeType.BackgroundKeyframeType_Background);
                    }
                    _backgroundframeView = view;
                }
                {
                    IView view = ModelViewManager.GetView(model.BackgroundAttributesModel, new MvViewHint((int)MvExpertLevel.Expert, "keyframe"));
                    this.AddNestedView(view);
                    IBackgroundAttributesKeyframeView backgroundView = view as IBackgroundAttributesKeyframeView;
                    if (backgroundView != null)
                    {
                        backgroundView.SetBackgroundKeyframeType(BackgroundKeyframeType.BackgroundKeyframeType_BackgroundColor);
                    }
                    _backgroundColorKeyframeView = view;
                }
            }

            if (model != null && model.MotionModel != null)
            {
                IView view = ModelViewManager.GetView(model.MotionModel, new MvViewHint((int)MvExpertLevel.Expert, "keyframe"));
                this.AddNestedView(view);
                _motionKeyframeView = view;

                // The same motion model gets a second view under the "keyframeGroup" hint, which
                // backs MotionKeyframesGroupControl.
                view = ModelViewManager.GetView(model.MotionModel, new MvViewHint((int)MvExpertLevel.Expert, "keyframeGroup"));
                this.AddNestedView(view);
                _motionKeyframeGroupView = view;
            }
        }

        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e); 
            TitleEditorModel model = this.Model as TitleEditorModel;
            // The base handler has already run; the rest applies only to a TitleEditorModel.
            if (model== null) return;

            if (e.PropertyName == "TitleEditorType")
            {
                var type = model.TitleEditorType;
                // Each editor type selects one attributes panel mode, e.g. Drop_Shadow_Roll
                // selects Drop_Shadow_Roll_Crawl and Looks selects Gradient_Background. Other
                // types leave the panel's mode unchanged.
                switch (type)
                {
                    case TitleEditorType.Classic_Roll:
                        if (_settingsView != null)
                        {
                            _settingsView.CurrentType = AttributeEditType.Classic_Roll_Crawl;
                        }
                        break;
                    case TitleEditorType.Drop_Shadow_Roll:
                        if (_settingsView != null)
                        {
                            _settingsView.CurrentType = AttributeEditType.Drop_Shadow_Roll_Crawl;
                        }
                        break;
                    case TitleEditorType.Drop_Shadow:
                        if (_settingsView != null)
                        {
                            _settingsView.CurrentType = AttributeEditType.Drop_Shadow;
                        }
                        break;
                    case TitleEditorType.Looks:
                        if (_settingsView != null)
                        {
                            _settingsView.CurrentType = AttributeEditType.Gradient_Background;
                        }
                        break;
                    default:
                        break;
                }
                // BackgroundKeyframesControl and BackgroundColorKeyframesControl also depend on
                // the type, so they are raised here along with the other keyframe slots.
                base.OnPropertyChanged("KeyframesControl");
                base.OnPropertyChanged("KeyframesControl2");  
                base.OnPropertyChanged("BackgroundKeyframesControl");
                base.OnPropertyChanged("BackgroundColorKeyframesControl");
                base.OnPropertyChanged("MotionKeyframesGroupControl");          
            }
            else if (e.PropertyName == "TriggerLibAsset")
            {
                // A TriggerLibAsset change opens the library drop-down, passing null.
                _userControl.dropDownLibrary.DropDown(null);
            }
        }

        #region Properties
        public UIElement SettingsContent
        {
            get
            {
                if (_settingsView != null)
                    return _settingsView.UIElement;
                return null;
            }
        }

        /// <summary>
        /// The slot's content follows the model's type. Classic_Roll shows the look keyframe view
        /// and Drop_Shadow_Roll shows the motion keyframe view. Every other type shows nothing.
        /// </summary>
        public UIElement KeyframesControl
        {
            get
            {
                TitleEditorModel model = this.Model as TitleEditorModel;
                if (model.TitleEditorType == TitleEditorType.Classic_Roll)
                {
                    if (_lookKeyframeView != null)
                        return _lookKeyframeView.UIElement;
                    return null;
                }
                else if (model.TitleEditorType == TitleEditorType.Drop_Shadow_Roll)
                {
                    if (_motionKeyframeView != null)
                        return _motionKeyframeView.UIElement;
                    return null;
                }

                return null;
            }
        }

        /// <summary>
        /// The second slot shows the font keyframe view, and only for Classic_Roll.
        /// </summary>
        public UIElement KeyframesControl2
        {
            get
            {
                TitleEditorModel model = this.Model as TitleEditorModel;
                if (model.TitleEditorType == TitleEditorType.Classic_Roll)
                {
                    if (_fontKeyframeView != null)
                        return _fontKeyframeView.UIElement;
                    return null;
                }
                
                return null;
            }
        }

        /// <summary>
        /// Only Classic_Roll shows the background keyframe view.
        /// </summary>
        public UIElement BackgroundKeyframesControl
        {
            get
            {
                TitleEditorModel model = this.Model as TitleEditorModel;
                if (model.TitleEditorType == TitleEditorType.Classic_Roll)
                {
                    if (_backgroundframeView != null)
                        return _backgroundframeView.UIElement;
                    return null;
                }

                return null;
            }
        }

        /// <summary>
        /// Only Classic_Roll shows the background color keyframe view.
        /// </summary>
        public UIElement BackgroundColorKeyframesControl
        {
            get
            {
                TitleEditorModel model = this.Model as TitleEditorModel;
                if (model.TitleEditorType == TitleEditorType.Classic_Roll)
                {
                    if (_backgroundColorKeyframeView != null)
                        return _backgroundColorKeyframeView.UIElement;
                    return null;
                }

                return null;
            }
        }

        /// <summary>
        /// Only Drop_Shadow_Roll shows the motion keyframe group view.
        /// </summary>
        public UIElement MotionKeyframesGroupControl
        {
            get
            {
                TitleEditorModel model = this.Model as TitleEditorModel;
                if (model.TitleEditorType == TitleEditorType.Drop_Shadow_Roll)
                {
                    if (_motionKeyframeGroupView != null)
                        return _motionKeyframeGroupView.UIElement;
                    return null;
                }

                return null;
            }
        }

        public override string ViewName
        {
            get { return "TitleEditorView"; }
        }

        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        /// <summary>
        /// Reads come from the base, but the setter writes _isFloatMode between the Changing and
        /// Changed notifications. Only a switch to true opens an undock window; a switch to false
        /// just updates the flag and notifies.
        /// </summary>
        public override bool IsFloat
        {
            get
            {
                return base.IsFloat;
            }
            set
            {
                if (_isFloatMode != value)
                {
                    base.OnPropertyChanging("IsFloat");
                    _isFloatMode = value;
                    if (_isFloatMode)
                    {
                        Util.FloatWindow.FloatWindow.OpenUndockWindow(this, null);
                    }

                    OnPropertyChanged("IsFloat");
                }
            }
        }

        public override string FloatTitle
        {
            get
            {
                // The title comes from StringTranslator under the key
                // TitleEditor.FloatWindowTitle.
                return StringTranslator.GetString("TitleEditor.FloatWindowTitle");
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
                // The control's dispatcher is given to the model before the base setter runs, so
                // the model already holds it at that point. Models of other types are passed on
                // unchanged.
                TitleEditorModel tem = value as TitleEditorModel;
                if (tem != null)
                {
                    tem.UiDispatcher = _userControl.Dispatcher;
                }
                base.Model = value;
            }
        }

        /// <summary>
        /// This is a typed shortcut to Model and is null when the model is not a TitleEditorModel.
        /// </summary>
        public TitleEditorModel TitleEditorModel
        {
            get
            {
                return this.Model as TitleEditorModel;
            }
        }

        /// <summary>
        /// Bound by the control; the setter notifies only on an actual change.
        /// </summary>
        public bool LayerGroupExpandState
        {
            get
            {
                return _LayerGroupExpandState;
            }

            set
            {
                if (_LayerGroupExpandState != value)
                {
                    _LayerGroupExpandState = value;
                    this.OnPropertyChanged("LayerGroupExpandState");
                }
            }
        }


        /// <summary>
        /// These expose the child views themselves, not their UI elements; each is null until
        /// CreateChildViews has created it.
        /// </summary>
        public IView MotionKeyframeView
        {
            get
            {
                return _motionKeyframeView;
            }
        }

        public IView LookKeyframeView
        {
            get
            {
                return _lookKeyframeView;
            }
        }

        public IView FontKeyframeView
        {
            get
            {
                return _fontKeyframeView;
            }
        }

        public IView BackgroundframeView
        {
            get
            {
                return _backgroundframeView;
            }
        }

        public IView BackgroundColorKeyframeView
        {
            get
            {
                return _backgroundColorKeyframeView;
            }
        }
        #endregion

        #region Command
        public void LoadTitle()
        {
            _userControl.RequireOpenTitlePicker();
        }

        /// <summary>
        /// The control's grid height is added to the requested offset, so offect 100 with a grid
        /// height of 40 scrolls to 140. Nothing happens without a control.
        /// </summary>
        public void ScrollToVerticalOffset(double offect)
        {
            if (_userControl != null)
            {
                offect += _userControl.GetGridHeight();
                _userControl.PART_scrollViewer.ScrollToVerticalOffset(offect);
            }
        }
        #endregion

        #region Command
        /// <summary>
        /// The command parameter is ignored.
        /// </summary>
        private void AddAssetExecute(Object Parameter)
        {
            _userControl.RequireOpenAssetPicker(AssetPickerType.KeyframeAsset);
        }

        public ICommand AddAssetCommand
        {
            get { return _addAssetCmd; }
        }
        #endregion
    }
}
