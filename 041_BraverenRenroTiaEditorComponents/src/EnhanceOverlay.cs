/*
 * A nearly transparent UserControl sits over the image canvas and lets the user drag sideways to
 * change selective brightness or saturation values of an effect model. Init places it over the
 * pan-and-zoom content rectangle and builds one cursor for each tone range or colour. It also
 * subscribes to content-rect changes, group expansion, and Alt key events on the main window, and
 * Close undoes those steps. The expanded group name picks the main mode; while the pointer hovers,
 * the shared Pixel bytes pick a tone range or the nearest primary colour, and that choice picks
 * the cursor. A mouse press turns that sub-mode into one double parameter, and each mouse move
 * adds the horizontal pixel delta to it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;

#pragma warning disable 0067,0108,0109,0219,0168,0414

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Auswahl des Helligkeit- bzw Saättigung für den jeweiligen Bereich, sowie 
    /// alle EventHandling (Mouse-Events)
    /// </summary>
    public class EnhanceOverlay : UserControl
    {
        #region name selctive enhance's

        /// <summary>
        /// Name of the most recently expanded effect group, compared against the two translated
        /// names below in SetMode.
        /// </summary>
        string _ModeName = "";
        /// <summary>
        /// Translated group names filled in by Init; they also serve as the property ids when
        /// GetDoubleProp looks up the value bag.
        /// </summary>
        string SelectiveBrightnessName = "";
        string SelectiveStaturatioName = "";

        #endregion

        #region ENUM's

        enum eMainMode
        {
            Brightness,
            Contrast,
            Saturation,
            ColorTemperature,
            None
        };

        /// <summary>
        /// Members run from dark to light. SetBrightnessMode casts a computed bucket index 0..4 to
        /// this enum, and GetDoubleProp uses the same number as an index into the property list, so
        /// the order must match both.
        /// </summary>
        enum eBrightnessMode
        { 
            Blacks,
            FillLights,
            MidRange,
            HighLights,
            Whites,
            None
        };

        /// <summary>
        /// The numeric value of each colour is used as the index into the selective-saturation
        /// property list, so reordering members changes which parameter is edited.
        /// </summary>
        enum eSaturationMode
        {
            Red,
            Magenta,
            Blue,
            Cyan,
            Green,
            Yellow,
            None
        };

        #endregion

        #region privat membervariables

        Canvas _ParantCanvas;
        PanAndZoomCalculator _PnZ;
        IEffectPropertyModel _EnhanceModel;

        eMainMode _MainMode;
        eSaturationMode _SaturationMode;
        eBrightnessMode _BrightnessMode;

        Cursor _BrightnessCursorBlacks;
        Cursor _BrightnessCursorFillLights;
        Cursor _BrightnessCursorMidRange;
        Cursor _BrightnessCursorHighLights;
        Cursor _BrightnessCursorWhites;
        Cursor _ContrastCursor;
        Cursor _SatutionCursorRed;
        Cursor _SatutionCursorMagenta;
        Cursor _SatutionCursorBlue;
        Cursor _SatutionCursorCyan;
        Cursor _SatutionCursorGreen;
        Cursor _SatutionCursorYellow;
        Cursor _ColorPlaygroundCursor;


        #endregion

        #region public

        /// <summary>
        /// Returns false without attaching anything when any argument is null; the translated names
        /// are looked up before that check. Cursors must exist before SetMode runs, because SetMode
        /// ends in SetCursor, which reads them.
        /// </summary>
        public bool Init(Canvas ParantCanvas, PanAndZoomCalculator PnZ, IEffectPropertyModel EnhanceModel)
        {
            var _translator = PublicInterface.Get<AppFramework.IStringTranslator>();
            if (_translator != null)
            {
                SelectiveBrightnessName = _translator.Translate("Selective Brightness", "__AUTO__");
                SelectiveStaturatioName = _translator.Translate("Selective Saturation", "__AUTO__");
            }
          
            if ((ParantCanvas == null) ||
                (PnZ == null) ||
                (EnhanceModel == null))
            {
                return false;
            }
            _ParantCanvas = ParantCanvas;
            _PnZ = PnZ;
            _EnhanceModel = EnhanceModel;

            // init the cursors
            InitCursors();

            // calc the rect inside the Canvas
            SetToContentRect();
            _PnZ.PropertyChanged += PnZChanged;

            // calc the mode (Contrast, Brightness, Saturation etc)
            SetMode();
            _EnhanceModel.GroupExpanded += EnhanceGroupChanged;

            Panel.SetZIndex(this, 3);
            // An alpha of 1 keeps the overlay visually invisible but still hit-testable, so it
            // receives mouse events over the whole content rect; a null background would let
            // clicks fall through.
            Background = new SolidColorBrush(Color.FromArgb((byte)1, 0, 0, 0));
            _ParantCanvas.Children.Add(this);
            // Alt is watched at main-window level so the overlay reacts even without keyboard
            // focus; the same handler serves both key down and key up.
            Keyboard.AddKeyDownHandler((DependencyObject)Application.Current.MainWindow, OnKey);
            Keyboard.AddKeyUpHandler((DependencyObject)Application.Current.MainWindow, OnKey);
            
            return true;
        }
        /// <summary>
        /// Aus dem Parent Canvas abmelden (siehe: <see cref="EnhanceOverlay.Init"/> )
        /// </summary>
        public void Close()
        {
            // Reverses every subscription and the child insertion made by Init; calling it before
            // a successful Init throws a NullReferenceException at the model unsubscription.
            Keyboard.RemoveKeyDownHandler((DependencyObject)Application.Current.MainWindow, OnKey);
            Keyboard.RemoveKeyUpHandler((DependencyObject)Application.Current.MainWindow, OnKey);
            _EnhanceModel.GroupExpanded -= EnhanceGroupChanged;
            _PnZ.PropertyChanged -= PnZChanged;
            _ParantCanvas.Children.Remove(this);
        }
        #endregion

        #region private Methoden

        /// <summary>
        /// Sizes and positions the overlay to match the pan-and-zoom content rectangle in parent
        /// canvas coordinates, so positions taken relative to this control are relative to the
        /// displayed content.
        /// </summary>
        private void SetToContentRect()
        {
            Width = _PnZ.ContentRect.Width;
            Height = _PnZ.ContentRect.Height;
            Canvas.SetLeft(this, _PnZ.ContentRect.X);
            Canvas.SetTop(this, _PnZ.ContentRect.Y);
        }

        private void PnZChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other pan-and-zoom property changes are ignored; only a new content rect needs a
            // resize.
            if (e.PropertyName == "ContentRect")
            {
                SetToContentRect();
            }
        }

        /// <summary>
        /// Called when the model reports an expanded group; the group name decides the main mode.
        /// </summary>
        private void EnhanceGroupChanged(string groupname)
        {
            _ModeName = groupname;
            SetMode();
        }

        /// <summary>
        /// Colour bytes under the pointer, read at indices 0, 1 and 2 as red, green and blue. It is
        /// set from outside, and while it is null both sub-modes stay None.
        /// </summary>
        public byte[] Pixel { get; set; }

        /// <summary>
        /// Euclidean distance in RGB space, from 0 for equal colours up to about 441.7 for black
        /// against white.
        /// </summary>
        double ColorDistance(byte r1, byte g1, byte b1, byte r2, byte g2, byte b2)
        {
            return Math.Sqrt(Math.Pow(r1 - r2, 2) + Math.Pow(g1 - g2, 2) + Math.Pow(b1 - b2, 2));

        }

        /// <summary>
        /// MainMode (Brightness, Contrast etc) setzen abhängig vom Profiles-Parameter (Head-Dropdown-Box, Currenrt Title-Profile)
        /// </summary>
        private void SetMode()
        {
            // Everything is reset first, so an unmatched group name or a held Alt key leaves all
            // modes at None, which SetCursor turns into no cursor and a hit-test-invisible
            // overlay.
            _MainMode = eMainMode.None;
            _SaturationMode = eSaturationMode.None;
            _BrightnessMode = eBrightnessMode.None;

            if (_bAlt == false)
            {
                if (_ModeName == SelectiveBrightnessName)
                {
                    _MainMode = eMainMode.Brightness;
                    SetBrightnessMode();
                }
                else
                if (_ModeName == SelectiveStaturatioName)
                {
                    _MainMode = eMainMode.Saturation;
                    SetSaturationMode();
                }
                
            }
            
            SetCursor();

        }


        void SetBrightnessMode()
        {
            _BrightnessMode = eBrightnessMode.None;

            if ((_MainMode != eMainMode.Brightness) ||
                (Pixel == null))
            {
                return;
            }
            // Averages the three channels and splits 0..255 into buckets of 52. Example: bytes
            // 100, 130 and 160 average 130, and 130/52 = 2.5 truncates to 2, MidRange; 255, 255,
            // 255 gives 4.9, Whites. The highest reachable index is 4, so this never yields None.
            _BrightnessMode = (eBrightnessMode)(int)((Pixel[0] + Pixel[1] + Pixel[2]) / 3.0 / 52.0);
        }

        void SetSaturationMode()
        {
            _SaturationMode = eSaturationMode.None;

            if ((_MainMode != eMainMode.Saturation) ||
                (Pixel == null))
            {
                return;
            }
            double distande, mindist;

            // Red is the starting candidate, and each later reference colour wins only with a
            // strictly smaller distance, so ties keep the earlier colour in the order red,
            // magenta, blue, cyan, green, yellow. Example: pixel 200, 50, 50 is about 89.6 from
            // red and about 218 from magenta, so red stays.
            mindist = ColorDistance(Pixel[0], Pixel[1], Pixel[2], 255, 0, 0);
            _SaturationMode = eSaturationMode.Red;

            distande = ColorDistance(Pixel[0], Pixel[1], Pixel[2], 255, 0, 255);
            if (distande < mindist)
            {
                mindist = distande;
                _SaturationMode = eSaturationMode.Magenta;
            }

            distande = ColorDistance(Pixel[0], Pixel[1], Pixel[2], 0, 0, 255);
            if (distande < mindist)
            {
                mindist = distande;
                _SaturationMode = eSaturationMode.Blue;
            }

            distande = ColorDistance(Pixel[0], Pixel[1], Pixel[2], 0, 255, 255);
            if (distande < mindist)
            {
                mindist = distande;
                _SaturationMode = eSaturationMode.Cyan;
            }

            distande = ColorDistance(Pixel[0], Pixel[1], Pixel[2], 0, 255, 0);
            if (distande < mindist)
            {
                mindist = distande;
                _SaturationMode = eSaturationMode.Green;
            }

            distande = ColorDistance(Pixel[0], Pixel[1], Pixel[2], 255, 255, 0);
            if (distande < mindist)
            {
                mindist = distande;
                _SaturationMode = eSaturationMode.Yellow;
            }

        }
        /// <summary>
        /// Cursor setzen (je nach _ModeName: Brightness, Contrast etc.)
        /// </summary>
        void SetCursor()
        {
            // With no main mode the overlay stops taking hit tests, so mouse input reaches
            // whatever lies beneath it.
            if (_MainMode == eMainMode.None)
            {
                this.Cursor = null;
                IsHitTestVisible = false;
                return;
            }
            // Fallback used when the brightness or saturation sub-mode is None, for example while
            // Pixel is still null.
            Cursor Cursor=_BrightnessCursorBlacks;

            switch (_MainMode)
            {
                case eMainMode.Brightness:
                    switch (_BrightnessMode)
                    {
                        case eBrightnessMode.Blacks: Cursor = _BrightnessCursorBlacks; break;
                        case eBrightnessMode.FillLights: Cursor = _BrightnessCursorFillLights; break;
                        case eBrightnessMode.MidRange: Cursor = _BrightnessCursorMidRange; break;
                        case eBrightnessMode.HighLights: Cursor = _BrightnessCursorHighLights; break;
                        case eBrightnessMode.Whites: Cursor = _BrightnessCursorWhites; break;
                    }
                    break;

                case eMainMode.Contrast:
                    Cursor = _ContrastCursor;
                    break;

                case eMainMode.Saturation:
                    switch (_SaturationMode)
                    { 
                        case eSaturationMode.Red: Cursor = _SatutionCursorRed; break;
                        case eSaturationMode.Magenta: Cursor = _SatutionCursorMagenta; break;
                        case eSaturationMode.Blue: Cursor = _SatutionCursorBlue; break;
                        case eSaturationMode.Cyan: Cursor = _SatutionCursorCyan; break;
                        case eSaturationMode.Green: Cursor = _SatutionCursorGreen; break;
                        case eSaturationMode.Yellow: Cursor = _SatutionCursorYellow; break;
                    }                    
                    break;

                case eMainMode.ColorTemperature:
                    Cursor = _ColorPlaygroundCursor;
                    break;

            }
            this.Cursor = Cursor;
            IsHitTestVisible = true;
        }

        /// <summary>
        /// Builds a cursor from a 20x20 white shape taken from the application resources, followed
        /// on its right by a 10x10 swatch with the given stroke and fill, inset by a 3-unit margin.
        /// A missing resource key leaves the shape without geometry.
        /// </summary>
        private Cursor CreateEnhanceCursor(Brush RectangleStrokeBrush, Brush RectangleFillBrush)
        {
            var stackPanel = new StackPanel();

            stackPanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
            stackPanel.Height = 20;

            var path0 = new Path();
            path0.Data = (Geometry)(Application.Current.Resources["Skin02_Cursor_ImageEditor_EnhanceActive_Geometry"]);
            path0.Fill = Brushes.White;
            path0.Stretch = Stretch.Fill;
            path0.Width = 20;
            path0.Height = 20;
            stackPanel.Children.Add(path0);

            Path path1 = new Path();
            path1.Data = new RectangleGeometry(new Rect(0, 0, 10, 10), 0, 0);
            path1.Fill = RectangleFillBrush;
            path1.StrokeThickness = 1;
            path1.StrokeLineJoin = PenLineJoin.Round;
            path1.Stroke = RectangleStrokeBrush;
            path1.Stretch = Stretch.Fill;
            path1.Width = 10;
            path1.Height = 10;
            path1.VerticalAlignment = VerticalAlignment.Top;
            path1.Margin = new Thickness(3);
            stackPanel.Children.Add(path1);
            return CursorHelper.CreateCursor(stackPanel, 10, 10, true);
        }

        private void InitCursors()
        {
            // Every cursor shares the mid-grey swatch border and differs only in its fill: a grey
            // step for each tone range, a black-to-white or orange-to-blue gradient for the other
            // two modes, and a plain colour for each saturation target.
            _BrightnessCursorBlacks = CreateEnhanceCursor(new SolidColorBrush(Color.FromRgb(128, 128, 128)), new SolidColorBrush(Color.FromRgb(0,0,0)));
            _BrightnessCursorFillLights = CreateEnhanceCursor(new SolidColorBrush(Color.FromRgb(128, 128, 128)), new SolidColorBrush(Color.FromRgb(64, 64, 64)));
            _BrightnessCursorMidRange = CreateEnhanceCursor(new SolidColorBrush(Color.FromRgb(128, 128, 128)), new SolidColorBrush(Color.FromRgb(128, 128, 128)));
            _BrightnessCursorHighLights = CreateEnhanceCursor(new SolidColorBrush(Color.FromRgb(128, 128, 128)), new SolidColorBrush(Color.FromRgb(196, 196, 196)));
            _BrightnessCursorWhites = CreateEnhanceCursor(new SolidColorBrush(Color.FromRgb(128, 128, 128)), new SolidColorBrush(Color.FromRgb(255, 255, 255)));
            _ContrastCursor = CreateEnhanceCursor(new SolidColorBrush(Color.FromRgb(128, 128, 128)), new LinearGradientBrush(Colors.Black, Colors.White, 0));
            _SatutionCursorRed = CreateEnhanceCursor(new SolidColorBrush(Color.FromRgb(128, 128, 128)), new SolidColorBrush(Colors.Red));
            _SatutionCursorMagenta = CreateEnhanceCursor(new SolidColorBrush(Color.FromRgb(128, 128, 128)), new SolidColorBrush(Colors.Magenta));
            _SatutionCursorBlue = CreateEnhanceCursor(new SolidColorBrush(Color.FromRgb(128, 128, 128)), new SolidColorBrush(Colors.Blue));
            _SatutionCursorCyan = CreateEnhanceCursor(new SolidColorBrush(Color.FromRgb(128, 128, 128)), new SolidColorBrush(Colors.Cyan));
            _SatutionCursorGreen = CreateEnhanceCursor(new SolidColorBrush(Color.FromRgb(128, 128, 128)), new SolidColorBrush(Colors.Green));
            _SatutionCursorYellow = CreateEnhanceCursor(new SolidColorBrush(Color.FromRgb(128, 128, 128)), new SolidColorBrush(Colors.Yellow));
            _ColorPlaygroundCursor = CreateEnhanceCursor(new SolidColorBrush(Color.FromRgb(128, 128, 128)), new LinearGradientBrush(Colors.Orange, Colors.Blue, 0));
        }

        #endregion

        #region Mouse

        /// <summary>
        /// Finds the value bag registered under idName in the model and returns the double value at
        /// list position ParCount. It returns null when the entry is not a ValuePropertyBag, when
        /// that position holds no ExtendedParameterValueProperty, or when its value is not a
        /// double.
        /// </summary>
        private ValuePropertyDouble GetDoubleProp(string idName, int ParCount)
        {
            ValuePropertyBag Prop = _EnhanceModel.TheBag.GetProperty(idName) as ValuePropertyBag;
            if (Prop == null)
                return null;

            ExtendedParameterValueProperty P = Prop.ValuePropertyList[ParCount] as ExtendedParameterValueProperty;
            if (P == null)
                return null;

            return P.ValueProperty as ValuePropertyDouble;

        }

        /// <summary>
        /// Parameter being dragged; null when the press found nothing to edit, which makes mouse
        /// moves fall back to hover handling.
        /// </summary>
        Braveren.AppFramework.ValuePropertyDouble _CurrentValue;
        /// <summary>
        /// Last pointer position seen during a drag, advanced on every move so each step adds only
        /// the new delta.
        /// </summary>
        Point _ptDragStart;
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            _ptDragStart = e.GetPosition(this);
            // Capture keeps move and up events coming when the pointer leaves the overlay during a
            // drag; it is taken even when no parameter is found and is released on button up.
            Mouse.Capture(this);
            _CurrentValue = null;

            switch (_MainMode)
            {
                case eMainMode.Brightness:
                    if (_BrightnessMode != eBrightnessMode.None)
                    {
                        _CurrentValue = GetDoubleProp(SelectiveBrightnessName, (int)_BrightnessMode);
                    }

                    break;

                case eMainMode.Saturation:
                    if (_SaturationMode != eSaturationMode.None)
                    {
                        _CurrentValue = GetDoubleProp(SelectiveStaturatioName, (int)_SaturationMode);
                    }

                    break;

            }



            // The press is consumed only when a parameter will be edited; otherwise it bubbles on.
            if (_CurrentValue != null)
                e.Handled = true;

            base.OnMouseLeftButtonDown(e);

        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && _CurrentValue != null)
            {
                Point ptCurrent = e.GetPosition(this);
                // Only horizontal motion counts, one pixel per value unit. Example: from start x
                // 100, a move to 104 adds 4, then a move to 101 adds -3.
                double dx = (ptCurrent.X - _ptDragStart.X);

                _ptDragStart = ptCurrent;
                // Changing stays true for the whole drag and is cleared on button up, bracketing
                // the series of value changes.
                _CurrentValue.Changing = true;
                _CurrentValue.Value += dx;
                e.Handled = true;
            }
            else
            {
                // Hover path: the sub-mode and cursor are recomputed from the current Pixel on
                // every move.
                switch (_MainMode)
                {
                    case eMainMode.Brightness:
                        SetBrightnessMode();
                        SetCursor();
                        break;

                    case eMainMode.Saturation:
                        SetSaturationMode();
                        SetCursor();
                        break;
                }
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            if (_CurrentValue != null)
            {
                Point ptCurrent = e.GetPosition(this);
                double dx = (ptCurrent.X - _ptDragStart.X);

                _ptDragStart = ptCurrent;
                // The final delta is applied with Changing already false, so this last assignment
                // ends the edit.
                _CurrentValue.Changing = false;
                _CurrentValue.Value += dx;
                e.Handled = true;
            }
            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// True while an Alt key is held; SetMode then leaves every mode at None.
        /// </summary>
        private bool _bAlt;
        private void OnKey(object sender, KeyEventArgs e)
        {
            // WPF reports Alt through SystemKey rather than Key, so both Alt keys are checked
            // there.
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
            {
                bool bAlt = (e.KeyStates & KeyStates.Down) == KeyStates.Down;
                // SetMode runs only on an actual change, so key repeat while Alt is held does
                // nothing.
                if (_bAlt != bAlt)
                {
                    _bAlt = bAlt;
                    SetMode();
                }
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
         

        }


        #endregion

    }
}
