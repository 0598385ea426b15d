/*
 * Connects a color picker control to ColorPickerModel, which holds the brush being edited and the
 * callbacks that receive edits. A caller fills a show-color or show-gradient parameter and calls
 * Show, which stores the callbacks and sets the starting brush or a default. The view control
 * keeps the model's IsGradientMode equal to the picker's. Its apply handler converts the picker's
 * brush back into a brush parameter value and hands it to UpdateColorPickerValueCommand, which
 * calls the matching callback. Hide drops the callbacks and the brush.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using Braveren.TaltaNia;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// Interaction logic for ColorPickerViewControl.xaml
    /// </summary>
    public partial class ColorPickerViewControl : UserControl
    {
        /// <summary>
        /// Taken from DataContext; it is null whenever the DataContext is not a ColorPickerModel,
        /// and every handler then does nothing.
        /// </summary>
        private ColorPickerModel _myModel;

        public ColorPickerViewControl ()
        {
            InitializeComponent();
            Loaded += ColorPickerViewControl_Loaded;
            this.DataContextChanged += ColorPickerViewControlDataContextChanged;

            ColorPicker.PropertyChanged += ColorPicker_PropertyChanged;
        }

        /// <summary>
        /// IsGradientMode is copied to the model at three points: on load, on a DataContext change,
        /// and when the picker reports a change. This way a model attached at any time matches the
        /// picker.
        /// </summary>
        void ColorPickerViewControl_Loaded ( object sender , RoutedEventArgs e )
        {
            if (_myModel!=null)
            {
                _myModel.IsGradientMode = ColorPicker.IsGradientMode;
            }
        }

        void ColorPicker_PropertyChanged ( object sender , System.ComponentModel.PropertyChangedEventArgs e )
        {
            if (e.PropertyName == "IsGradientMode")
            {
                if (_myModel!=null)
                {
                    _myModel.IsGradientMode = ColorPicker.IsGradientMode;
                }
            }
        }

        void ColorPickerViewControlDataContextChanged ( object sender , DependencyPropertyChangedEventArgs e )
        {
            _myModel = this.DataContext as ColorPickerModel;

            if (_myModel != null)
            {
                _myModel.IsGradientMode = ColorPicker.IsGradientMode;
            }
        }


        private void OnApplyPicker ( object sender , RoutedEventArgs e )
        {
            var converter = new DetailedColorToWPFColorConverter();
            // ConvertBack is asked for two IBrushParameterValue results. The first non-null one is
            // used, and nothing is applied if all are null or no model is attached.
            var converterValue = converter.ConvertBack ( ColorPicker.CurrentColorPickerBrush , new Type[] { typeof ( IBrushParameterValue ) , typeof ( IBrushParameterValue ) } , ColorPicker.GradientAngleProperty , CultureInfo.InvariantCulture );
            var brushParameterValue = (from p in converterValue where ( p != null ) select p).FirstOrDefault () as IBrushParameterValue;

            if (brushParameterValue != null && _myModel!=null)
                _myModel.UpdateColorPickerValueCommand ( brushParameterValue );

        }
    }

    /// <summary>
    /// ColorPickerValue has no setter, so it changes only through Show, Hide and
    /// UpdateColorPickerValueCommand, and only Show raises a change notification for it.
    /// </summary>
    public class ColorPickerModel : ElromexTools.CommandEnabledModel , IModel, Api.IColorPickerModel
    {
        private Api.IPixieHelper _isFeatureEnabled;
        /// <summary>
        /// True when Show received a brush from the caller, false when Show had to build a default.
        /// </summary>
        private bool _allowInitToSetChanged = true;
        private bool _showAlpha = true;

        public ColorPickerModel ()
        {
        }

        public void Show(Api.IShowColorCommandParameter colorParameter)
        {
            // The callbacks are replaced even on a refresh request, before the early return below.
            _colorChangedCallBack = colorParameter.ColorChangedCallBack;
            _gradientChangedCallBack = colorParameter.GradientChangedCallBack;

            // A refresh request is consumed once: the flag is set back to false, and the current
            // brush, caption and ShowAlpha are kept, so only the callbacks change.
            if (colorParameter.IsNeedRefresh == true)
            {
                colorParameter.IsNeedRefresh = !colorParameter.IsNeedRefresh;
                return;
            }

            ShowAlpha = colorParameter.ShowAlpha;

            if (colorParameter.Color != null)
            {
                AllowInitToSetChanged = true;
                _colorPickerValue = colorParameter.Color;
            }
            else
            {
                // With no color given, the picker starts from opaque white (A, R, G and B all
                // 255).
                AllowInitToSetChanged = false;

                var colorPickerValue = AppFramework.ClassTypeImplementingInterface.CreateInstance<ISolidColorBrushParameterValue> ();
                colorPickerValue.ColorA = 255;
                colorPickerValue.ColorR = 255;
                colorPickerValue.ColorG = 255;
                colorPickerValue.ColorB = 255;
				_colorPickerValue = colorPickerValue;
			}

			ColorPickerCaption = colorParameter.Caption;
            // The field was set directly without a notification, so this tells bound views to read
            // the new brush.
            OnPropertyChanged("ColorPickerValue");
        }

        public void Show ( Api.IShowGradientCommandParameter colorParameter )
        {

            _colorChangedCallBack = colorParameter.ColorChangedCallBack;
            _gradientChangedCallBack = colorParameter.GradientChangedCallBack;

            if (colorParameter.IsNeedRefresh == true)
            {
                colorParameter.IsNeedRefresh = !colorParameter.IsNeedRefresh;
                return;
            }

            ShowAlpha = colorParameter.ShowAlpha;

            if (colorParameter.Gradient != null)
            {
                AllowInitToSetChanged = true;
                _colorPickerValue = colorParameter.Gradient;
            }
            else
            {
                // With no gradient given, the picker starts from angle 0 and Pad spread, going
                // from opaque white at position 0 to opaque black at position 1; Colors and
                // ColorPositionPercents are paired by index.
                AllowInitToSetChanged = false;

                var linearGradientBrushParameterValue = AppFramework.ClassTypeImplementingInterface.CreateInstance<ILinearGradientBrushParameterValue>();

                linearGradientBrushParameterValue.Angle = 0;

                linearGradientBrushParameterValue.FillSpreadType = Braveren.TaltaNia.FillSpreadTypes.Pad;

                var firstSolidColorBrushParameterValue = AppFramework.ClassTypeImplementingInterface.CreateInstance<ISolidColorBrushParameterValue>();
                firstSolidColorBrushParameterValue.ColorA = 255;
                firstSolidColorBrushParameterValue.ColorR = 255;
                firstSolidColorBrushParameterValue.ColorG = 255;
                firstSolidColorBrushParameterValue.ColorB = 255;

                var secondSolidColorBrushParameterValue = AppFramework.ClassTypeImplementingInterface.CreateInstance<ISolidColorBrushParameterValue>();
                secondSolidColorBrushParameterValue.ColorA = 255;
                secondSolidColorBrushParameterValue.ColorR = 0;
                secondSolidColorBrushParameterValue.ColorG = 0;
                secondSolidColorBrushParameterValue.ColorB = 0;


                linearGradientBrushParameterValue.Colors = new List<ISolidColorBrushParameterValue>() { firstSolidColorBrushParameterValue, secondSolidColorBrushParameterValue };

                linearGradientBrushParameterValue.ColorPositionPercents = new List<double>() {0, 1};

                _colorPickerValue = linearGradientBrushParameterValue;
            }

            ColorPickerCaption = colorParameter.Caption;
            OnPropertyChanged("ColorPickerValue");
        }        

        /// <summary>
        /// State is cleared without raising property changes, so bound views keep the last brush
        /// until the next Show.
        /// </summary>
        public void Hide()
        {
            if (_colorChangedCallBack != null)
            {
                _colorChangedCallBack = null;
            }

            if (_gradientChangedCallBack != null)
            {
                _gradientChangedCallBack = null;
            }

            if (_colorPickerValue != null)
            {
                _colorPickerValue = null;
            }
        }

        public bool AllowInitToSetChanged
        {
            get
            {
                return _allowInitToSetChanged;
            }
            private set
            {
                _allowInitToSetChanged = value;
                OnPropertyChanged("AllowInitToSetChanged");
            }
        }

        public bool ShowAlpha
        {
            get
            {
                return _showAlpha;
            }
            set
            {
                _showAlpha = value;
                OnPropertyChanged("ShowAlpha");
            }
        }

        private IBrushParameterValue _colorPickerValue;


        public IBrushParameterValue ColorPickerValue
        {
            get { return _colorPickerValue; }
        }

        private string _colorPickerCaption;
        public string ColorPickerCaption
        {
            get { return _colorPickerCaption; }
            internal set
            {
                _colorPickerCaption = value;
                OnPropertyChanged("ColorPickerCaption");
            }
        }

        /// <summary>
        /// The result is cached once a lookup returns non-null; a null result is looked up again on
        /// the next read.
        /// </summary>
        public Api.IPixieHelper IsFeatureEnabled
        {
            get
            {
                if (_isFeatureEnabled == null)
                    _isFeatureEnabled = AppFramework.PublicInterface.Get<Api.IPixieHelper>();
                return _isFeatureEnabled;
            }
        }

        Api.ColorChangedHandler _colorChangedCallBack;
        Api.GradientChangeHandler _gradientChangedCallBack;

        private bool _IsGradientMode;

        public bool IsGradientMode
        {
            get { return _IsGradientMode; }
            set
            {
                // Notifies only on a real change, so repeated syncs from the view control with the
                // same value raise nothing.
                if (_IsGradientMode != value)
                {
                    _IsGradientMode = value;
                    OnPropertyChanged("IsGradientMode");
                }
            }
        }

        /// <summary>
        /// The callback receives the value before it is stored. A value of any other Type is
        /// ignored and nothing is stored. No ColorPickerValue change is raised here.
        /// </summary>
        public void UpdateColorPickerValueCommand ( IBrushParameterValue value )
        {
            if (value.Type == ParameterTypes.SolidColorBrush)
            {
                if (_colorChangedCallBack != null)
                {
                    _colorChangedCallBack(value as ISolidColorBrushParameterValue);
                }

                _colorPickerValue = value;
            }
            else if (value.Type == ParameterTypes.LinearGradientBrush)
            {
                if (_gradientChangedCallBack != null)
                {
                    _gradientChangedCallBack(value as ILinearGradientBrushParameterValue);
                }

                _colorPickerValue = value;
            }
        }

        public string Description => "Color Picker Model";

        public override bool Shutdown()
        {
            base.Shutdown();

            AppFramework.MemDebug.ShouldCollect(this , "TitleEditorModel" , typeof(ColorPickerModel).Name + " Model");

            return true;
        }
    }
}
