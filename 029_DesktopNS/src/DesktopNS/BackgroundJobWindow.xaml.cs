/*
 * Keeps the background job window placed against its owner while it is shown. Becoming visible
 * subscribes to the owner's LocationChanged and SizeChanged and recomputes Top and Left from a
 * WindowPositionSet. Becoming hidden unsubscribes and activates the owner. A change in this
 * window's own size also repositions it, because the offsets use its ActualWidth and ActualHeight.
 */
namespace DesktopNS
{
    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Markup;
    using Braveren.RenroTia.Api;

    /// <summary>
    /// Interaction logic for BackgroundJobWindow.xaml
    /// </summary>
    public partial class BackgroundJobWindow : Window, IComponentConnector
    {
        #region Fields

        /// <summary>
        /// Anchor and offsets used by RepositionWindow. It starts as TopCenter with zero offsets;
        /// SetWindowPosition replaces it but does not move the window until the next reposition.
        /// </summary>
        private WindowPositionSet positionSet;
        private bool _returnFocusTrigger;

        #endregion Fields

        #region Constructor

        public BackgroundJobWindow()
        {
            InitializeComponent();
            IsVisibleChanged += OnIsVisibleChanged;
            GotKeyboardFocus += OnGotKeyboardFocus;
            positionSet = new WindowPositionSet(WindowPositionBase.TopCenter, 0, 0);
        }

        #endregion Constructor

        #region Public Methods

        public void SetWindowPosition(WindowPositionSet set)
        {
            positionSet = set;
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// After each show, the first focus gain gives focus back to the element that lost it,
        /// unless that element was a BackgroundJobWindow, so showing this window does not keep the
        /// user's keyboard focus. The flag is then cleared.
        /// </summary>
        private void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (_returnFocusTrigger &&
                e.OldFocus != null &&
                e.OldFocus.GetType() != typeof(BackgroundJobWindow))
            {
                _returnFocusTrigger = false;
                e.OldFocus.Focus();
            }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                _returnFocusTrigger = true;
                AttachToOwner();
                RepositionWindow();
            }
            else
            {
                DetachFromOwner();
            }
        }

        /// <summary>
        /// Owner must be set before the window is shown, because it is used here without a null
        /// check.
        /// </summary>
        private void AttachToOwner()
        {
            Owner.LocationChanged += OnOwnerLocationChanged;
            Owner.SizeChanged += OnOwnerSizeChanged;
        }

        private void DetachFromOwner()
        {
            if (Owner == null)
            {
                Application.Current.MainWindow.Activate();
            }
            else
            {
                Owner.Activate();
                Owner.LocationChanged -= OnOwnerLocationChanged;
                Owner.SizeChanged -= OnOwnerSizeChanged;
            }
        }

        private void OnOwnerLocationChanged(object sender, EventArgs e)
        {
            RepositionWindow();
        }

        private void OnOwnerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RepositionWindow();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo info)
        {
            base.OnRenderSizeChanged(info);
            RepositionWindow();
        }

        private void RepositionWindow()
        {
            double ownerLeft, ownerTop;

            GetActualWndPos(Owner, out ownerLeft, out ownerTop);
            Top = GetWindowPositionTop(ownerTop);
            Left = GetWindowPositionLeft(ownerLeft);
        }

        /// <summary>
        /// TopCenter, and any anchor not listed, puts the window's right edge at the owner's right
        /// edge minus the system vertical resize-border width: owner left 100, owner width 800,
        /// window width 300 and a border of 4 give 596. Left anchors add LeftPosition to the
        /// owner's left edge, and right anchors measure LeftPosition inward from the owner's right
        /// edge.
        /// </summary>
        private double GetWindowPositionLeft(double ownerLeft)
        {
            switch (positionSet.PositionBase)
            {
                case WindowPositionBase.TopCenter:
                   return ownerLeft + Owner.ActualWidth - this.ActualWidth - SystemParameters.ResizeFrameVerticalBorderWidth;
                case WindowPositionBase.TopLeft:
                case WindowPositionBase.BottomLeft:
                    return ownerLeft + positionSet.LeftPosition;
                case WindowPositionBase.TopRight:
                case WindowPositionBase.BottomRight:
                    return ownerLeft + Owner.ActualWidth - positionSet.LeftPosition - this.ActualWidth;
            }
            return ownerLeft + Owner.ActualWidth - this.ActualWidth - SystemParameters.ResizeFrameVerticalBorderWidth;
        }

        /// <summary>
        /// Top anchors add TopPosition to the owner's top. Bottom anchors put the window's bottom
        /// TopPosition above the owner's bottom. TopCenter, and any anchor not listed, leaves 50
        /// between the two bottoms: owner top 50, height 600 and window height 100 give 500.
        /// </summary>
        private double GetWindowPositionTop(double ownerTop)
        {
            switch (positionSet.PositionBase)
            {
                case WindowPositionBase.TopLeft:
                case WindowPositionBase.TopRight:
                    return ownerTop + positionSet.TopPosition;
                case WindowPositionBase.BottomLeft:
                case WindowPositionBase.BottomRight:
                    return ownerTop + Owner.ActualHeight - this.ActualHeight - positionSet.TopPosition;
                case WindowPositionBase.TopCenter:
                    return ownerTop + Owner.ActualHeight - this.ActualHeight - 50;
            }
            return ownerTop + Owner.ActualHeight - this.ActualHeight - 50;
        }

        /// <summary>
        /// For a maximized window, Left and Top are read by reflection from Window's non-public
        /// _actualLeft and _actualTop fields. If either field is not found, both results are 0.
        /// Otherwise the window's own Left and Top are used.
        /// </summary>
        private static void GetActualWndPos(Window wnd, out double left, out double top)
        {
            if (wnd.WindowState == WindowState.Maximized)
            {
                // Because maximized windows has no real location, we want find its b4 maximized pos
                const string actualLeft = "_actualLeft",
                             actualTop = "_actualTop";

                FieldInfo leftField = typeof(Window).GetField(actualLeft, BindingFlags.Instance | BindingFlags.NonPublic);
                FieldInfo topField = typeof(Window).GetField(actualTop, BindingFlags.Instance | BindingFlags.NonPublic);

                if (leftField == null || topField == null)
                {
                    left = top = 0;
                    return;
                }

                left = (double)leftField.GetValue(wnd);
                top = (double)topField.GetValue(wnd);
                return;
            }
            left = wnd.Left;
            top = wnd.Top;
        }
        #endregion Private Methods
    }
}
