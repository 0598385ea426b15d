/*
 * Hosts the Win32 video inlay inside an overlay panel and draws WPF elements on top of it. Its
 * IsFullScreen, IsSelectionRectangleVisible and InlayCursor properties are bound one way from the
 * DataContext, and InlayMouseMove is bound to the inlay's own MouseMove value. When IsFullScreen
 * turns true, the whole content tree moves into a FullScreenWindow, and it moves back when the
 * value turns false. Mouse moves resize a selection rectangle that is anchored where the selection
 * began. The _isFullScreenChanging flag mutes the selection and mouse handlers while the content
 * is moving.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using IVideoEngine;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Braveren.RenroTia.Editors.InlayEditor {
    /// <summary>
    /// Interaction logic for InlayEditorView.xaml
    /// </summary>
    public partial class InlayEditorControl : UserControl {
        #region members
        /// <summary>
        /// Non-null only between SetFullScreenMode and LeaveFullScreenMode.
        /// </summary>
        private FullScreenWindow _fullScreenWindow;
        /// <summary>
        /// True only inside OnIsFullScreenChanged. The selection and mouse handlers return at once
        /// while it is set.
        /// </summary>
        private bool _isFullScreenChanging;
        /// <summary>
        /// Recreated each time the selection becomes visible. The hidden case drops only _canvas
        /// and keeps this rectangle until the next show.
        /// </summary>
        private Rectangle _selectionRect;
        /// <summary>
        /// Fixed corner of the selection, taken from the inlay mouse position when the rectangle is
        /// shown.
        /// </summary>
        private Point _selectionStartPoint;
        private Canvas _canvas;
        #endregion members

        public InlayEditorControl() {
            this.InitializeComponent();

            // use binding in code
            Binding b = new Binding("IsFullScreen");
            // One way only, so the model drives this control. Writing back to the model is left to
            // FullScreenWindow's own binding.
            b.Mode = BindingMode.OneWay;
            this.SetBinding(IsFullScreenProperty, b);

            b = new Binding("IsSelectionRectangleVisible");
            b.Mode = BindingMode.OneWay;
            this.SetBinding(IsSelectionRectangleVisibleProperty, b);

            // The source here is the Win32Inlay element, not the DataContext. Each new MouseMove
            // value updates InlayMouseMove and runs OnInlayMouseMoveChanged.
            b = new Binding() { Source = Win32Inlay, Path = new PropertyPath("MouseMove") };
            this.SetBinding(InlayMouseMoveProperty, b);

            b = new Binding("Cursor");
            b.Mode = BindingMode.OneWay;
            this.SetBinding(InlayCursorProperty, b);

            // hookup commands:
            // inject tool buttons
            StateButton fullscreenButton = this.FindResource("FullScreenButton") as StateButton;
            // FindResource throws when the key is missing, so this check only skips a resource
            // that is not a StateButton.
            if(fullscreenButton != null) {
                fullscreenButton.MouseDown += button_MouseDown;
                this.Win32OverlayPanel.AddOverlayElement(fullscreenButton, new LayoutInformation(new Thickness(10), HorizontalAlignment.Right, VerticalAlignment.Top));
            }

            // TryFindResource returns null instead of throwing, so a missing combo box is simply
            // not added.
            ComboBox overlayModeComboBox = this.TryFindResource("OverlayModeComboBox") as ComboBox;
            if(overlayModeComboBox != null) {
                // The combo box's bindings resolve against the overlay panel's properties, not the
                // model.
                overlayModeComboBox.DataContext = this.Win32OverlayPanel;
                this.Win32OverlayPanel.AddOverlayElement(overlayModeComboBox, new LayoutInformation(new Thickness(10), HorizontalAlignment.Left, VerticalAlignment.Top));
            }
        }

        /// <summary>
        /// this is just to indicate that we dont use command binding
        /// but the pattern below for command routing is handled
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_MouseDown(object sender, MouseButtonEventArgs e) {
        }


        /// <summary>
        /// A target of "toOverlay" adds the element centred at the bottom with no margin, and
        /// "removeOverlay" removes it. A null element or any other target returns false.
        /// </summary>
        public bool Inject(FrameworkElement element, string target) {
            FrameworkElement injectedControl = element as FrameworkElement;
            if(injectedControl != null) {
                switch(target) {
                    case "toOverlay":
                        this.Win32OverlayPanel.AddOverlayElement(injectedControl, new LayoutInformation(new Thickness(0), HorizontalAlignment.Center, VerticalAlignment.Bottom));
                        return true;
                    case "removeOverlay":
                        this.Win32OverlayPanel.RemoveOverlayElement(injectedControl);
                        return true;
                    default:
                        break;
                }
            }
            return false;
        }


        #region fullscreen experiment

        public FullScreenWindow FullScreenWin {
            get { return _fullScreenWindow; }
        }

        /// <summary>
        /// The content is detached before it is reassigned, because a WPF element can have only one
        /// logical parent. Copying DataContext lets the window's OneWayToSource binding reach the
        /// same model.
        /// </summary>
        public void SetFullScreenMode() {
            _fullScreenWindow = new FullScreenWindow();
            object contentToKeep = this.Content;
            this.Content = null;
            _fullScreenWindow.Content = contentToKeep;
            _fullScreenWindow.DataContext = this.DataContext;
            _fullScreenWindow.Show();

        }

        /// <summary>
        /// Does nothing when no window exists. Clearing the window's bindings before Close stops
        /// the discarded window from writing IsFullScreen into the model again.
        /// </summary>
        public void LeaveFullScreenMode() {
            if(_fullScreenWindow != null) {
                object contentToKeep = _fullScreenWindow.Content;
                _fullScreenWindow.Content = null;
                BindingOperations.ClearAllBindings(_fullScreenWindow);
                this.Content = contentToKeep;
                _fullScreenWindow.Close();
                _fullScreenWindow = null;
            }
        }

        public bool IsFullScreen {
            get { return (bool)GetValue(IsFullScreenProperty); }
            set { SetValue(IsFullScreenProperty, value); }
        }

        /// <summary>
        /// For example, Escape in the full screen window writes false to the model. The OneWay
        /// binding then brings false here, and LeaveFullScreenMode runs.
        /// </summary>
        private static void OnIsFullScreenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            // we need to do this to block the handlers on other events
            // as a change of the borderstyle influences other events
            InlayEditorControl control = d as InlayEditorControl;
            bool b = (bool)e.NewValue;
            control._isFullScreenChanging = true;
            if(b) {
                control.SetFullScreenMode();
            } else {
                control.LeaveFullScreenMode();
            }
            control._isFullScreenChanging = false;
        }

        /// <summary>
        /// A default of false keeps the control inline until the source says otherwise.
        /// </summary>
        public static readonly DependencyProperty IsFullScreenProperty = DependencyProperty.Register("IsFullScreen", typeof(bool), typeof(InlayEditorControl), new UIPropertyMetadata(false, OnIsFullScreenChanged));
        #endregion fullscreen experiment

        #region til inlay input

        public bool IsSelectionRectangleVisible {
            get { return (bool)GetValue(IsSelectionRectangleVisibleProperty); }
            set { SetValue(IsSelectionRectangleVisibleProperty, value); }
        }

        private static void OnIsSelectionRectangleVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((InlayEditorControl)d).OnIsSelectionRectangleVisibleChanged(e);
        }

        /// <summary>
        /// Showing builds a zero-size white rectangle at the current inlay mouse position. It sits
        /// in a canvas the size of Win32Inlay's ActualWidth and ActualHeight, and that canvas is
        /// added as a top-left overlay. Hiding removes the canvas from the overlay.
        /// </summary>
        private void OnIsSelectionRectangleVisibleChanged(DependencyPropertyChangedEventArgs e) {
            if(_isFullScreenChanging)
                return;

            if(IsSelectionRectangleVisible) {
                _selectionRect = new Rectangle();
                _selectionRect.Width = 0;
                _selectionRect.Height = 0;
                _selectionRect.Stroke = new SolidColorBrush(Colors.White);
                _selectionRect.StrokeThickness = 2;

                _canvas = new Canvas();
                _canvas.Width = this.Win32Inlay.ActualWidth;
                _canvas.Height = this.Win32Inlay.ActualHeight;
                _canvas.Children.Add(_selectionRect);
                Canvas.SetLeft(_selectionRect, (double)this.InlayMouseMove.x);
                Canvas.SetTop(_selectionRect, (double)this.InlayMouseMove.y);

                // The anchor must be recorded now, because OnInlayMouseMoveChanged measures every
                // later move against it.
                _selectionStartPoint = new Point((double)this.InlayMouseMove.x, (double)this.InlayMouseMove.y);
                this.Win32OverlayPanel.AddOverlayElement(_canvas, new LayoutInformation(new Thickness(0, 0, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top));
            } else {
                Win32OverlayPanel.RemoveOverlayElement(_canvas);
                _canvas = null;
            }
        }

        public IDC_STANDARD_CURSORS InlayCursor {
            get { return (IDC_STANDARD_CURSORS)GetValue(InlayCursorProperty); }
            set { SetValue(InlayCursorProperty, value); }
        }

        private static void OnCursorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((InlayEditorControl)d).OnCursorChanged(e);
        }

        /// <summary>
        /// Forwards the enum to the Win32 inlay. The default IDC_ARROW is not sent until the value
        /// first changes.
        /// </summary>
        protected virtual void OnCursorChanged(DependencyPropertyChangedEventArgs e) {
            this.Win32Inlay.SetCursor(this.InlayCursor);
        }

        public Win32MouseData InlayMouseMove {
            get { return (Win32MouseData)GetValue(InlayMouseMoveProperty); }
            set { SetValue(InlayMouseMoveProperty, value); }
        }

        private static void OnInlayMouseMoveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((InlayEditorControl)d).OnInlayMouseMoveChanged(e);
        }
        /// <summary>
        /// Keeps the rectangle's top-left corner at the smaller coordinate, so it can grow in any
        /// direction. For example, with a start of (100,50) and the mouse at (60,80), left becomes
        /// 60, top 50, width 40 and height 30.
        /// </summary>
        private void OnInlayMouseMoveChanged(DependencyPropertyChangedEventArgs e) {
            if(_isFullScreenChanging)
                return;

            if(IsSelectionRectangleVisible) {
                if(this.InlayMouseMove.x < _selectionStartPoint.X) {
                    Canvas.SetLeft(_selectionRect, (double)this.InlayMouseMove.x);
                } else {
                    Canvas.SetLeft(_selectionRect, _selectionStartPoint.X);
                }
                if(this.InlayMouseMove.y < _selectionStartPoint.Y) {
                    Canvas.SetTop(_selectionRect, (double)this.InlayMouseMove.y);
                } else {
                    Canvas.SetTop(_selectionRect, _selectionStartPoint.Y);
                }
                _selectionRect.Width = Math.Abs((double)this.InlayMouseMove.x - _selectionStartPoint.X);
                _selectionRect.Height = Math.Abs((double)this.InlayMouseMove.y - _selectionStartPoint.Y);
            }
        }

        public static readonly DependencyProperty IsSelectionRectangleVisibleProperty = DependencyProperty.Register("IsSelectionRectangleVisible", typeof(bool), typeof(InlayEditorControl), new FrameworkPropertyMetadata(false, OnIsSelectionRectangleVisibleChanged));
        public static readonly DependencyProperty InlayCursorProperty = DependencyProperty.Register("InlayCursor", typeof(IDC_STANDARD_CURSORS), typeof(InlayEditorControl), new FrameworkPropertyMetadata(IDC_STANDARD_CURSORS.IDC_ARROW, OnCursorChanged));
        /// <summary>
        /// Has no default value in its metadata, so the callback first runs when the inlay's
        /// MouseMove binding delivers a value.
        /// </summary>
        public static readonly DependencyProperty InlayMouseMoveProperty = DependencyProperty.Register("InlayMouseMove", typeof(Win32MouseData), typeof(InlayEditorControl), new FrameworkPropertyMetadata(OnInlayMouseMoveChanged));

        #endregion til inlay input
    }
}
