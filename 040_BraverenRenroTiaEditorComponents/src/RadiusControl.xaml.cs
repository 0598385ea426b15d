using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.Util
{
    #region RadiusControl

    public partial class RadiusControl : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region public Properties

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string PropertyName)
        {
            // Raised only for IsRadiusPopUpOpened; the dependency properties notify through the
            // property system.
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(PropertyName));
        }

        /// <summary>
        /// Dependency property. Common name of this control panel.
        /// </summary>
        public static readonly DependencyProperty RadiusNameProperty
            = DependencyProperty.Register("RadiusName", typeof(string), typeof(RadiusControl),
                new PropertyMetadata(string.Empty));

        public string RadiusName
        {
            get { return (string)GetValue(RadiusNameProperty); }
            set { SetValue(RadiusNameProperty, value); }
        }

        /// <summary>
        /// Dependency property. Radius of this control panel.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty
            = DependencyProperty.Register("Radius", typeof(double), typeof(RadiusControl),
                new PropertyMetadata(0.0));

        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        /// <summary>
        /// Dependency property. Maximum radius of this control panel.
        /// </summary>
        public static readonly DependencyProperty MaxRadiusProperty
            = DependencyProperty.Register("MaxRadius", typeof(double), typeof(RadiusControl),
                new PropertyMetadata(100.0));

        public double MaxRadius
        {
            get { return (double)GetValue(MaxRadiusProperty); }
            set { SetValue(MaxRadiusProperty, value); }
        }

        /// <summary>
        /// Dependency property. Minimum radius of this control panel.
        /// </summary>
        public static readonly DependencyProperty MinRadiusProperty
            = DependencyProperty.Register("MinRadius", typeof(double), typeof(RadiusControl),
                new PropertyMetadata((double)0));

        public double MinRadius
        {
            get { return (double)GetValue(MinRadiusProperty); }
            set { SetValue(MinRadiusProperty, value); }
        }

        /// <summary>
        /// Dependency property. Width of rectangle which stands for the radius of this control panel.
        /// </summary>
        public static readonly DependencyProperty RadiusRectWidthProperty
            = DependencyProperty.Register("RadiusRectWidth", typeof(double), typeof(RadiusControl),
                new PropertyMetadata(0.0));

        public double RadiusRectWidth
        {
            get { return (double)GetValue(RadiusRectWidthProperty); }
            set { SetValue(RadiusRectWidthProperty, value); }
        }

        /// <summary>
        /// Dependency property. Maximum Width of rectangle which stands for the radius of this control panel.
        /// </summary>
        public static readonly DependencyProperty MaxRadiusRectWidthProperty
            = DependencyProperty.Register("MaxRadiusRectWidth", typeof(double), typeof(RadiusControl),
                new PropertyMetadata(80.0));

        public double MaxRadiusRectWidth
        {
            get { return (double)GetValue(MaxRadiusRectWidthProperty); }
            set { SetValue(MaxRadiusRectWidthProperty, value); }
        }

        /// <summary>
        /// Dependency property. Minimum Width of rectangle which stands for control panel radius.
        /// </summary>
        public static readonly DependencyProperty MinRadiusRectWidthProperty
            = DependencyProperty.Register("MinRadiusRectWidth", typeof(double), typeof(RadiusControl),
                new PropertyMetadata(0.0));

        public double MinRadiusRectWidth
        {
            get { return (double)GetValue(MinRadiusRectWidthProperty); }
            set { SetValue(MinRadiusRectWidthProperty, value); }
        }

        /// <summary>
        /// Control whether popup is open or not.
        /// </summary>
        private bool _isRadiusPopUpOpened = false;

        /// <summary>
        /// Raises a change only on an actual change, which keeps the bound Popup.IsOpen from being
        /// reset repeatedly during a drag.
        /// </summary>
        public bool IsRadiusPopUpOpened
        {
            get
            {
                return _isRadiusPopUpOpened;
            }
            set
            {
                if (_isRadiusPopUpOpened != value)
                {
                    _isRadiusPopUpOpened = value;
                    OnPropertyChanged("IsRadiusPopUpOpened");
                }
            }
        }

        #endregion

        #region Construction

        public RadiusControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Internal Event Handler

        /// <summary>
        /// OnTextBoxKeyDown event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Pressing Return clears keyboard focus, which fires LostFocus and so commits or
            // restores the typed value.
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                TextBox textBox = sender as TextBox;

                System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(textBox), null);
                System.Windows.Input.Keyboard.Focus(null);

            }
        }

        /// <summary>
        /// OnTextBoxLostFocus event handler in TextBox.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            // Only whole numbers are accepted; decimals or out-of-range text revert to the current
            // Radius. The width is scaled to MaxRadiusRectWidth, e.g. radius 25 of max 100 gives
            // width 20 with the default 80.
            TextBox textBox = sender as TextBox;
            int newRadus;
            bool suc = int.TryParse(textBox.Text, out newRadus);

            if (suc && newRadus >= this.MinRadius && newRadus <= this.MaxRadius)
            {
                this.Radius = newRadus;
                this.RadiusRectWidth = (int)(this.Radius / this.MaxRadius * this.MaxRadiusRectWidth);
            }
            else
            {
                //restore the previous value
                textBox.Text = this.Radius.ToString();
            }
        }

        /// <summary>
        /// Press up button to increase radius value.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void UpButton_Click(object sender, RoutedEventArgs e)
        {
            // Steps by 1 only when the result stays within MaxRadius, so a radius within 1 of the
            // limit cannot reach it by buttons.
            if ((this.Radius + 1) <= this.MaxRadius)
            {
                this.Radius += 1;
                this.RadiusRectWidth = (int)(this.Radius / this.MaxRadius * this.MaxRadiusRectWidth);
            }
        }

        /// <summary>
        /// Press down button to decrease radius value.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DownButton_Click(object sender, RoutedEventArgs e)
        {
            // Same rule at the lower bound: no step if Radius - 1 would fall below MinRadius.
            if ((this.Radius - 1) >= this.MinRadius)
            {
                this.Radius -= 1;
                this.RadiusRectWidth = (int)(this.Radius / this.MaxRadius * this.MaxRadiusRectWidth);
            }
        }

        private Point _lastPoint;
        /// <summary>
        /// MousePreviewButtonDown event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnButtonPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Capture on the grid keeps move and up events arriving while the pointer leaves the
            // control during the drag.
            _lastPoint = e.GetPosition(this);
            IsRadiusPopUpOpened = true;
            this.RadiusPopupGrid.CaptureMouse();
        }

        /// <summary>
        /// MousePreviewButtonMove event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnButtonPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Moves are tracked relative to the last point, so each event adds only its own
            // horizontal delta.
            int newRadius = -1;
            Point p = e.GetPosition(this);
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                double offset = p.X - _lastPoint.X;
                _lastPoint = p;
                // A move that would push the width past either limit is ignored entirely, so the
                // bar stops short of the edge instead of clamping. The fractional part of the
                // offset is dropped, so very slow drags of under one pixel per event never move
                // it.
                if ((this.RadiusRectWidth + offset) >= this.MinRadiusRectWidth && (this.RadiusRectWidth + offset) <= this.MaxRadiusRectWidth)
                {
                    this.RadiusRectWidth += (int)offset;
                    // Radius is derived from width, e.g. width 40 of 80 with MaxRadius 100 gives
                    // 50; MinRadius is not checked on this path.
                    newRadius = (int)((this.RadiusRectWidth / this.MaxRadiusRectWidth) * (this.MaxRadius));
                    if (newRadius != -1)
                    {
                        this.Radius = newRadius;
                    }
                }
            }
        }

        /// <summary>
        /// MousePreviewButtonUp event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnButtonPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Closing the popup and releasing capture together ends the drag; any mouse button up
            // ends it.
            IsRadiusPopUpOpened = false;
            this.RadiusPopupGrid.ReleaseMouseCapture();
        }

        #endregion
    }
    #endregion
}
