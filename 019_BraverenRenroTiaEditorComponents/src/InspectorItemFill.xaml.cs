/*
 * Edits a title's fill, which is held in a ValuePropertyFill DataContext, in either color mode
 * (solid or gradient) or clip mode (image or video), together with a spread type taken from
 * FillSpreadTypes. Loading, DataContext changes, "Value" notifications from the fill and the
 * Color/Image buttons all lead to InitParameters, which rebuilds either the color picker or the
 * media preview and then syncs the spread selection. Edits flow back the other way: picker
 * callbacks, spread selection and scrubbing on the preview each write an updated Fill into the
 * DataContext. IsEditColor and IsGradientMode together decide, through RefreshDisplay, whether the
 * parent ExtendedTitleParameterValueProperty is displayed. Unloading shuts down the preview
 * objects, and the next clip setup recreates them lazily.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.RenroTia.ElromexTools;
using System.Windows.Input;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public partial class InspectorItemFill : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Keeps a second Loaded without an Unloaded in between from subscribing again or resetting
        /// the modes; OnUnloaded clears it.
        /// </summary>
        private bool _isLoaded = false;
        private IShowColorCommandParameter _colorParameter;
        private IShowGradientCommandParameter _gradientParameter;
        private const string REMOTE_COMMAND_NAME = "TitleEditor.ShowColorPicker";
        /// <summary>
        /// Set true for a gradient or a usable clip and false for a plain solid color.
        /// </summary>
        private bool _IsDisplayFillSpread = false;

        /// <summary>
        /// Items are added in the constructor in Enum.GetValues order, so an item's index equals
        /// its enum value's position, which InitSpreadType relies on; the change handlers parse the
        /// selected text back with Enum.Parse.
        /// </summary>
        private ValuePropertyItemList _spreadProp = new ValuePropertyItemList("FillSpread",
            StringTranslator.GetString("Titler.FillSpread"), "FillSpread", true, true, false);

        // IModel for IMediaPlayer
        private IPreviewMediaPlayerModel _previewModel;
        /// <summary>
        /// Transport view over the same preview model; it is created only for clips that are not
        /// still images.
        /// </summary>
        private IView _scrubber;
        /// <summary>
        /// Inlay view of the preview model, hosted in MediaZone.
        /// </summary>
        private IView _preview;

        private bool _isEditColor = false;
        private bool _isEmptyClip = false;

        /// <summary>
        /// Created once in the constructor and hosted in colorPickerContent for the control's whole
        /// lifetime.
        /// </summary>
        private IView _colorPickerView;

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        /// 颜色面板对应的IModel
        /// </summary>
        private IColorPickerModel _colorPickerModel;
        /// <summary>
        /// InitColor calls Show on this model with either the solid-color parameter or the gradient
        /// parameter.
        /// </summary>
        public IColorPickerModel ColorPickerModel
        {
            get { return _colorPickerModel; }
            internal set { _colorPickerModel = value; }
        }

        /// <summary>
        /// Creates the picker parameters and the picker view once per control, fills the spread
        /// list, and defers all DataContext work to Loaded.
        /// </summary>
        public InspectorItemFill()
        {
            InitializeComponent();
            _colorParameter = ClassTypeImplementingInterface.CreateInstance<IShowColorCommandParameter>();
            _gradientParameter = ClassTypeImplementingInterface.CreateInstance<IShowGradientCommandParameter>();
            
            this.ColorPickerModel = ClassTypeImplementingInterface.CreateInstance<IColorPickerModel>();
            _colorPickerView = ModelViewManager.GetView(ColorPickerModel, new MvViewHint(MvExpertLevel.Novice));
            _colorPickerView.Initialize(new MVCInfo());
            colorPickerContent.Content = _colorPickerView.UIElement;

            // Each enum value must get exactly one item here, because InitSpreadType maps an enum
            // value's position to an item index.
            foreach (var type in Enum.GetValues(typeof(FillSpreadTypes)))
            {
                if ((FillSpreadTypes)type == FillSpreadTypes.Layer)
                {
                    _spreadProp.AddItem(StringTranslator.GetString("Titler.FillSpread.Layer"));
                }
                else if ((FillSpreadTypes)type == FillSpreadTypes.Line)
                {
                    _spreadProp.AddItem(StringTranslator.GetString("Titler.FillSpread.Line"));
                }
                else if ((FillSpreadTypes)type == FillSpreadTypes.Word)
                {
                    _spreadProp.AddItem(StringTranslator.GetString("Titler.FillSpread.Word"));
                }
                else if ((FillSpreadTypes)type == FillSpreadTypes.Letter)
                {
                    _spreadProp.AddItem(StringTranslator.GetString("Titler.FillSpread.Letter"));
                }
                else if ((FillSpreadTypes)type == FillSpreadTypes.Detail)
                {
                    _spreadProp.AddItem(StringTranslator.GetString("Titler.FillSpread.Detail"));
                }
            }
            // From here on, user selections in the spread list are written back to the fill by
            // OnFillSpreadChangeEvent.
            _spreadProp.ChangeEvent += new ValuePropertyBase.ChangeEventHandler(OnFillSpreadChangeEvent);

            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Moves the "Value" subscription from the old fill to the new one, then rebuilds the
        /// editor for the new fill; a non-fill old or new value is skipped.
        /// </summary>
        private void _this_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ValuePropertyFill oldpropFill = e.OldValue as ValuePropertyFill;
            if (oldpropFill != null)
            {
                oldpropFill.PropertyChanged -= PropFill_PropertyChanged;
            }

            oldpropFill = e.NewValue as ValuePropertyFill;
            if (oldpropFill != null)
            {
                oldpropFill.PropertyChanged += PropFill_PropertyChanged;
            }

            InitParameters();
        }

        /// <summary>
        /// Picks the starting mode from the fill's content: a color fill selects color mode, with
        /// gradient mode on when it has a gradient; a clip fill selects image mode with gradient
        /// off; a fill with neither keeps the current modes. DataContext must already be a
        /// ValuePropertyFill here.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
            {
                return;
            }
            _isLoaded = true;

            ValuePropertyFill pFill = this.DataContext as ValuePropertyFill;
            pFill.PropertyChanged += PropFill_PropertyChanged;

            if(pFill.Value.HasColor)
            {
                IsEditColor = true;
                IsGradientMode = pFill.Value.FillColor.HasGradient;
            }
            else if (pFill.Value.HasClip)
            {
                IsGradientMode = false;   // gradient is only editable in color mode, it's hidden in Image mode
                IsEditColor = false;
            }

            InitParameters();
        }

        /// <summary>
        /// Undoes OnLoaded. The views are shut down before the model they display, and the preview
        /// handler is detached first; nulling the fields makes InitClip build fresh ones.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _isLoaded = false;

            ValuePropertyFill pFill = this.DataContext as ValuePropertyFill;
            if (pFill != null)
            {
                pFill.PropertyChanged -= PropFill_PropertyChanged;
            }

            if (_preview != null)
            {
                _preview.Shutdown();
                _preview = null;
            }
            if (_scrubber != null)
            {
                _scrubber.Shutdown();
                _scrubber = null;
            }
            if (_previewModel != null)
            {
                _previewModel.PropertyChanged -= OnPreviewModelPropertyChanged;
                _previewModel.Shutdown();
                _previewModel = null;
            }
        }

        /// <summary>
        /// Only a "Value" notification triggers a rebuild; any other property name is ignored.
        /// </summary>
        private void PropFill_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                InitParameters();
            }
        }

        /// <summary>
        /// The branch follows IsEditColor, not the fill's content: clicking Image on a color fill
        /// runs InitClip, which finds no clip, sets IsEmptyClip and returns. InitSpreadType still
        /// runs in both cases.
        /// </summary>
        private void InitParameters()
        {
            if (!(this.DataContext is ValuePropertyFill))
            {
                return;
            }
            if (IsEditColor)
            {
                InitColor();
            }
            else
            {
                InitClip();
            }
            InitSpreadType();
        }

        /// <summary>
        /// Example: if the fill's spread type is the third value in Enum.GetValues, SelectedItem
        /// becomes 2. If no value matches, the selection is left as it is.
        /// </summary>
        private void InitSpreadType()
        {
            ValuePropertyFill pFill = this.DataContext as ValuePropertyFill;
            if (pFill == null)
            {
                return;
            }

            int i = 0;
            foreach (var type in Enum.GetValues(typeof(FillSpreadTypes)))
            {
                if ((FillSpreadTypes)type == pFill.Value.FillSpreadTypes)
                {
                    // The handler is detached around the assignment so that a programmatic
                    // selection is not written back as a new Fill; removal works with a new
                    // delegate because delegates compare by target and method.
                    _spreadProp.ChangeEvent -= new ValuePropertyBase.ChangeEventHandler(OnFillSpreadChangeEvent);
                    _spreadProp.SelectedItem = i;
                    _spreadProp.ChangeEvent += new ValuePropertyBase.ChangeEventHandler(OnFillSpreadChangeEvent);
                    break;
                }
                i++;
            }
        }

        /// <summary>
        /// Decides IsEmptyClip from whether the fill holds a clip with a valid document. It then
        /// builds or reuses the preview, and an infinite clip duration marks a still image.
        /// </summary>
        private void InitClip()
        {
            ValuePropertyFill pFill = this.DataContext as ValuePropertyFill;
            if (!pFill.Value.HasClip || pFill.Value.FillClip == null ||
                pFill.Value.FillClip.Document == null || !pFill.Value.FillClip.Document.IsValid)
            {
                IsEmptyClip = true;
                return;
            }
            else
            {
                IsEmptyClip = false;
            }

            FillClip clip = pFill.Value.FillClip;
            if (clip == null)
            {
                return;
            }
            // Without a clip ID, document and source reference, the method returns with
            // IsEmptyClip false and the existing preview left as it is.
            if (null == clip.ClipId ||clip.ClipId.IsInvalid() ||  clip.Document == null || clip.SourceRefId == -1)
            {
                return;
            }

            IsDisplayFillSpread = true;

            // Set up video preview
            if (_previewModel == null)
            {
                // The model is created lazily and reused on later rebuilds until OnUnloaded shuts
                // it down.
                _previewModel = ClassTypeImplementingInterface.CreateInstance<IPreviewMediaPlayerModel>();
                _previewModel.Initialize(new MVCInfo());
            }
            else
            {
                // Detaching here, before the possible re-attach below, keeps rebuilds from
                // stacking subscriptions; for still images the handler stays detached.
                _previewModel.PropertyChanged -= OnPreviewModelPropertyChanged;
            }

            bool isStillImage = false;
            IObjectSnapshot obj = clip.Document.GetObject(clip.ClipId);
            if (obj == null)
            {
                return;
            }
            // Only IBaseClip snapshots are loaded into the model; any other object leaves
            // isStillImage false, so the transport is still set up.
            if (((IQueryInterface)obj).Is<IBaseClip>())
            {
                IBaseClip clipSnapshot = ((IQueryInterface)obj).As<IBaseClip>();
                _previewModel.SetClip(clipSnapshot);
                isStillImage = clipSnapshot.ClipDuration.IsInfinity;
                // Initialize by setting the relative time of the current keyframe
                if (!isStillImage)
                {
                    // The preview opens at the clip's stored MarkIn; the handler is attached only
                    // after these assignments, so they never reach OnPreviewModelPropertyChanged.
                    _previewModel.StartPos = 0;
                    _previewModel.Position = clip.MarkIn;

                    _previewModel.PropertyChanged += OnPreviewModelPropertyChanged;
                }
                if (_previewModel.M_Player != null)
                {
                    _previewModel.M_Player.EnableDoubleClick = false;   //do not support double click to edit media
                }
            }

            // Views are created once and reused, but the preview is re-hosted in MediaZone on
            // every rebuild.
            if (_preview == null && _previewModel != null)
            {
                _preview = ModelViewManager.GetView(_previewModel, new MvViewHint(MvExpertLevel.Novice, "Inlay"));
                if (_preview != null)
                {
                    _preview.Initialize(new MVCInfo());
                }
            }
            if (_preview != null)
            {
                MediaZone.Child = _preview.UIElement;
            }

            if (!isStillImage)
            {
                if (_scrubber == null)
                {
                    // The scrubber drives the same _previewModel, so moving it changes Position
                    // and IsScrubbing, which OnPreviewModelPropertyChanged watches.
                    _scrubber = ModelViewManager.GetView(_previewModel, new MvViewHint(MvExpertLevel.Beginner, "Transport"));
                    if (_scrubber != null)
                    {
                        _scrubber.Initialize(new MVCInfo());
                    }
                }
            }

            if (!isStillImage && _previewModel != null)
            {
                _previewModel.Seek(clip.MarkIn);
            }
            else if (isStillImage && _previewModel != null)
            {
                _previewModel.Seek(0);
            }

            if (!isStillImage && _scrubber != null)
            {
                ScrubberBorder.Child = _scrubber.UIElement;
            }
            // Removes any scrubber left over from an earlier video clip.
            if (isStillImage)
            {
                ScrubberBorder.Child = null;
            }
            RefreshDisplay();
        }

        /// <summary>
        /// Shows the solid parameter and hides spread for a plain color; shows the gradient
        /// parameter and shows spread for a gradient. Both parameters carry both callbacks, so the
        /// picker can report either kind of change from either view.
        /// </summary>
        private void InitColor()
        {
            IsEmptyClip = false;
            ValuePropertyFill pFill = this.DataContext as ValuePropertyFill;
            // Returning here leaves the picker showing whatever it showed before.
            if (!pFill.Value.HasColor)
            {
                return;
            }

            FillColor fillColor = pFill.Value.FillColor;
            string titlekey = this.Resources["Titler.LookAttributesControl.FillColor"] as string;
            ISolidColorBrushParameterValue scb = null;
            // scb stays null when the fill color has no solid color, and the picker receives that
            // null.
            if (fillColor.HasColor)
            {
                scb = TitlerColorHelper.TitlerColorToISCBPV(fillColor.Color);
            }

            _colorParameter.Color = scb;
            _colorParameter.ColorChangedCallBack = OnColorChanged;
            _colorParameter.GradientChangedCallBack = OnGradientChanged;
            _colorParameter.Caption = titlekey;
            _colorParameter.IsNeedRefresh = false;

            if (!fillColor.HasGradient)
            {
                IsDisplayFillSpread = false;
                this.ColorPickerModel.Show(_colorParameter);
                // This path returns before RefreshDisplay, so the display changes here only
                // through the IsEditColor and IsGradientMode setters.
                return;
            }

            IsDisplayFillSpread = true;

            _gradientParameter.Gradient = TitlerColorHelper.TitlerGradientBrushToILGBPV(fillColor.Gradient);
            _gradientParameter.ColorChangedCallBack = OnColorChanged;
            _gradientParameter.GradientChangedCallBack = OnGradientChanged;
            _gradientParameter.Caption = titlekey;
            _gradientParameter.IsNeedRefresh = false;

            this.ColorPickerModel.Show(_gradientParameter);

            RefreshDisplay();
        }

        /// <summary>
        /// Picking a solid color replaces the whole Fill with one that holds only that color and
        /// the current spread, so any gradient or clip is dropped; turning IsGradientMode off
        /// refreshes the display.
        /// </summary>
        private void OnColorChanged(ISolidColorBrushParameterValue color)
        {
            ValuePropertyFill pFill = this.DataContext as ValuePropertyFill;
            if (pFill != null)
            {
                // The spread type is read back from the drop-down's current text rather than from
                // the old fill.
                FillSpreadTypes spreadType = (FillSpreadTypes)Enum.Parse(
                    typeof(FillSpreadTypes), _spreadProp.ValueToText());
                Fill fill = new Fill
                {
                    FillColor = new FillColor { Color = TitlerColorHelper.ISCBPVToTitlerColor(color) },
                    FillSpreadTypes = spreadType,
                };
                pFill.Value = fill;
                IsGradientMode = false;
            }
        }

        /// <summary>
        /// Same as OnColorChanged, but the new Fill holds only the gradient, and gradient mode is
        /// switched on.
        /// </summary>
        private void OnGradientChanged(ILinearGradientBrushParameterValue gradient)
        {
            ValuePropertyFill pFill = this.DataContext as ValuePropertyFill;
            if (pFill != null)
            {
                FillSpreadTypes spreadType = (FillSpreadTypes)Enum.Parse(
                    typeof(FillSpreadTypes), _spreadProp.ValueToText());
                Fill fill = new Fill
                {
                    FillColor = new FillColor { Gradient = TitlerColorHelper.ILGBPVToTitlerGradientBrush(gradient) },
                    FillSpreadTypes = spreadType,
                };
                pFill.Value = fill;
                IsGradientMode = true;
            }
        }

        /// <summary>
        /// Writes scrubbing back to the fill. Position changes update MarkIn only while the user
        /// scrubs, so seeks made by InitClip never alter the stored MarkIn. IsScrubbing is mirrored
        /// into Changing: starting a drag sets it true, and releasing sets it false.
        /// </summary>
        private void OnPreviewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ValuePropertyFill pFill = this.DataContext as ValuePropertyFill;
            if (!pFill.Value.HasClip)
            {
                return;
            }

            FillClip clip = pFill.Value.FillClip;
            if (clip == null)
            {
                return;
            }

            switch(e.PropertyName)
            {
                case "Position":
                    {
                        if (_previewModel.IsScrubbing)
                        {
                            clip.MarkIn = _previewModel.Position;
                            pFill.NotifyChanged("Position");
                        }
                        break;
                    }
                case "IsScrubbing":
                    {
                        pFill.Changing = _previewModel.IsScrubbing;
                        break;
                    }
            }
        }

        /// <summary>
        /// Copies the current fill and changes only its spread type, so the color, gradient or clip
        /// is kept.
        /// </summary>
        private void OnFillSpreadChangeEvent(ValuePropertyBase sender, string propertyName)
        {
            if (propertyName != "SelectedItem")
            {
                return;
            }
            ValuePropertyFill pFill = this.DataContext as ValuePropertyFill;
            if (pFill != null)
            {
                FillSpreadTypes spreadType = (FillSpreadTypes)Enum.Parse(
                    typeof(FillSpreadTypes), _spreadProp.ValueToText());
                Fill fill = new Fill(pFill.Value);
                fill.FillSpreadTypes = spreadType;
                pFill.Value = fill;
            }
        }

        /// <summary>
        /// Switches mode and rebuilds; the fill itself does not change until the user picks a
        /// color.
        /// </summary>
        private void ColorClick(object sender, RoutedEventArgs e)
        {
            IsEditColor = true;
            InitParameters();
        }

        private void ImgClick(object sender, RoutedEventArgs e)
        {
            IsEditColor = false;
            InitParameters();
        }

        /// <summary>
        /// Evaluated on each read from the feature check; no change notification is raised for it.
        /// </summary>
        public Visibility GroupButtonVis
        {
            get
            {
                if (PublicInterface.Get<IPixieHandler>().IsFeatureEnabled(PixieFeatureenum.ENABLE_TITLER_BACKGROUND_MATTE_FUNCTION))
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking the border only raises a "MediaRequire" notification on the fill; nothing
            // else happens here.
            var dataContext = this.DataContext as ValuePropertyFill;
            if(dataContext != null)
            {
                dataContext.NotifyChanged("MediaRequire");
            }
        }

        /// <summary>
        /// 更新显示：_isEditColor 为 true 且 IsGradientMode 为 false 时，才显示颜色选择面板
        /// </summary>
        private void RefreshDisplay()
        {
            ValuePropertyFill pFill = this.DataContext as ValuePropertyFill;
            // 设置颜色面板对应的 ExtendedTitleParameterValueProperty 的Display
            if (pFill is ValuePropertyFill)
            {
                ExtendedTitleParameterValueProperty extendedParam = (pFill as ValuePropertyFill).Parent as ExtendedTitleParameterValueProperty;
                if (extendedParam != null)
                {
                    // 展开时，是颜色填充，需要颜色
                    extendedParam.Display = (_isEditColor && !this.IsGradientMode);
                }
            }
        }
        /// <summary>
        /// The setter acts only on a real change, and refreshes the parent's display before
        /// notifying bindings.
        /// </summary>
        public bool IsEditColor
        {
            get 
            { 
                return _isEditColor; 
            }
            set
            {
                if (_isEditColor != value)
                {
                    _isEditColor = value;
                    RefreshDisplay();
                    OnPropertyChanged("IsEditColor");
                }
            }
        }

        /// <summary>
        /// True when image mode has no usable clip, as decided in InitClip.
        /// </summary>
        public bool IsEmptyClip
        {
            get 
            { 
                return _isEmptyClip; 
            }
            set
            {
                if (_isEmptyClip != value)
                {
                    _isEmptyClip = value;
                    OnPropertyChanged("IsEmptyClip");
                }
            }
        }
        // 在颜色模式才可能是 true 
        private bool _IsGradientMode;
        /// <summary>
        /// The setter acts only on a real change; flipping it recomputes the parent's Display.
        /// </summary>
        public bool IsGradientMode
        {
            get { return _IsGradientMode; }
            set
            {
                if (_IsGradientMode != value)
                {
                    _IsGradientMode = value;
                    RefreshDisplay();
                    OnPropertyChanged("IsGradientMode");
                }
            }
        }
        /// <summary>
        /// Exposes the spread drop-down model for binding.
        /// </summary>
        public ValuePropertyItemList SpreadProp { get { return _spreadProp; } }
        public bool IsDisplayFillSpread
        {
            get { return _IsDisplayFillSpread; }
            set
            {
                if (_IsDisplayFillSpread != value)
                {
                    _IsDisplayFillSpread = value;
                    OnPropertyChanged("IsDisplayFillSpread");
                }
            }
        }

        /// <summary>
        /// Copies GridLayout's actual height to the fill and, when there is one, to its
        /// ExtendedTitleParameterValueProperty parent.
        /// </summary>
        private void GridLayout_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ValuePropertyFill valuepro = this.DataContext as ValuePropertyFill;
            if(valuepro == null)
            {
                return;
            }
            valuepro.UIElementHeight = GridLayout.ActualHeight;
            ExtendedTitleParameterValueProperty parentpro = valuepro.Parent as ExtendedTitleParameterValueProperty;
            if (parentpro != null)
            {
                parentpro.UIElementHeight = GridLayout.ActualHeight;
            }
        }
    }

    /// <summary>
    /// For passing arbitrary data (eg. the DataContext) to @Binding statements inside the ItemTemplate
    /// which requires the Element Name to be available at design time, causing a compiler error.
    /// </summary>
    public sealed class BindingProxy : System.Windows.Freezable
    {
        #region Overrides of Freezable

        // USAGE: {Binding MultiPropsEnable, Source={StaticResource Proxy}}"

        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // Freezable needs this to clone the proxy; the copy starts with Data at its default
            // null.
            return new BindingProxy();
        }

        public override string ToString()
        {
            // Returns the element's Name when Data is a FrameworkElement, otherwise the full type
            // name of Data.
            var fe = Data as FrameworkElement;
            return fe != null ? fe.Name : Data.GetType().FullName;
        }

        #endregion

        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Data. This enables animation,
        // styling, binding, etc...
        public static readonly System.Windows.DependencyProperty DataProperty =
            System.Windows.DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), 
                new System.Windows.PropertyMetadata(null));
    }
}
