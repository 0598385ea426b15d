/*
 * Provides a borderless, transparent window owned by the main window that plays optional
 * storyboards when it first activates and delays its own closing until optional outro storyboards
 * finish. The window animations run against Host, the owner or else the main window, while the
 * dialog animations run against the lightbox itself. OnClosing cancels the first close request,
 * starts the outros and counts them in storyboardWaitCount. Each Completed handler lowers the
 * count and calls Close again at zero, which then goes through because hasBeenClosed is already
 * set.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace LightboxNS
{
    /// <summary>
    /// Lightbox
    /// </summary>
    public class Lightbox : Window
    {
        public static readonly DependencyProperty WindowIntroAnimationProperty;
        public static readonly DependencyProperty WindowOutroAnimationProperty;
        public static readonly DependencyProperty DialogIntroAnimationProperty;
        public static readonly DependencyProperty DialogOutroAnimationProperty;
        public static readonly DependencyProperty IsDraggableProperty;
        private bool hasBeenActivated;
        private bool hasBeenClosed;
        /// <summary>
        /// Number of outro storyboards still running; closing resumes when it drops back to zero.
        /// </summary>
        private int storyboardWaitCount;

        static Lightbox()
        {
            WindowIntroAnimationProperty = DependencyProperty.Register("WindowIntroAnimation", typeof(Storyboard), typeof(Lightbox));
            WindowOutroAnimationProperty = DependencyProperty.Register("WindowOutroAnimation", typeof(Storyboard), typeof(Lightbox));

            DialogIntroAnimationProperty = DependencyProperty.Register("DialogIntroAnimation", typeof(Storyboard), typeof(Lightbox));
            DialogOutroAnimationProperty = DependencyProperty.Register("DialogOutroAnimation", typeof(Storyboard), typeof(Lightbox));

            // Dragging is on unless a lightbox sets it to false.
            IsDraggableProperty = DependencyProperty.Register("IsDraggable", typeof(bool), typeof(Lightbox), new PropertyMetadata(true));

            // WPF only allows a transparent window with WindowStyle.None, so both defaults are
            // overridden together; ShowInTaskbar false keeps the lightbox out of the taskbar.
            AllowsTransparencyProperty.OverrideMetadata(typeof(Lightbox), new FrameworkPropertyMetadata(true));
            WindowStyleProperty.OverrideMetadata(typeof(Lightbox), new FrameworkPropertyMetadata(WindowStyle.None));
            ShowInTaskbarProperty.OverrideMetadata(typeof(Lightbox), new FrameworkPropertyMetadata(false));
        }

        public Lightbox()
        {
            // Owner is taken at construction, so CenterOwner centres the lightbox over whatever
            // the main window is at that moment.
            this.Owner = Application.Current.MainWindow;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public Storyboard WindowIntroAnimation
        {
            get { return (Storyboard)GetValue(WindowIntroAnimationProperty); }
            set { SetValue(WindowIntroAnimationProperty, value); }
        }

        public Storyboard WindowOutroAnimation
        {
            get { return (Storyboard)GetValue(WindowOutroAnimationProperty); }
            set { SetValue(WindowOutroAnimationProperty, value); }
        }

        public Storyboard DialogIntroAnimation
        {
            get { return (Storyboard)GetValue(DialogIntroAnimationProperty); }
            set { SetValue(DialogIntroAnimationProperty, value); }
        }

        public Storyboard DialogOutroAnimation
        {
            get { return (Storyboard)GetValue(DialogOutroAnimationProperty); }
            set { SetValue(DialogOutroAnimationProperty, value); }
        }

        public bool IsDraggable
        {
            get
            {
                return (bool)GetValue(IsDraggableProperty);
            }
            set
            {
                SetValue(IsDraggableProperty, value);
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // Activated fires each time the window regains focus; the flag limits the intro
            // storyboards to the first time.
            if (!this.hasBeenActivated)
            {
                this.hasBeenActivated = true;

                this.WindowIntroAnimation?.Begin(Host);
                this.DialogIntroAnimation?.Begin(this);
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // DragMove lets a press anywhere in the window move it, since WindowStyle defaults to
            // None and there is no standard title bar.
            if (this.IsDraggable)
            {
                DragMove();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Example: with both outros set, the first close is cancelled and the count becomes 2;
            // each completion lowers it, and the second Close call finds hasBeenClosed true and
            // skips this block.
            if (!this.hasBeenClosed)
            {
                e.Cancel = true;
                this.hasBeenClosed = true;

                if (this.WindowOutroAnimation != null)
                {
                    var host = Host;
                    this.WindowOutroAnimation.Completed += HandleWindowCloseAnimationCompleted;
                    this.WindowOutroAnimation.Begin(host);
                    storyboardWaitCount++;
                }
                if (this.DialogOutroAnimation != null)
                {
                    this.DialogOutroAnimation.Completed += HandleDialogCloseAnimationCompleted;
                    this.DialogOutroAnimation.Begin(this);
                    storyboardWaitCount++;
                }

                // With no outro storyboards nothing will call Close later, so the close is let
                // through at once.
                if (storyboardWaitCount == 0)
                {
                    e.Cancel = false;
                }
            }

            base.OnClosing(e);
        }

        private void HandleWindowCloseAnimationCompleted(object sender, EventArgs e)
        {
            // Unsubscribing keeps a later run of the same storyboard from calling this handler
            // again.
            this.WindowOutroAnimation.Completed -= HandleWindowCloseAnimationCompleted;
            storyboardWaitCount--;

            if (storyboardWaitCount == 0)
            {
                this.Close();
            }
        }

        private void HandleDialogCloseAnimationCompleted(object sender, EventArgs e)
        {
            this.DialogOutroAnimation.Completed -= HandleDialogCloseAnimationCompleted;
            storyboardWaitCount--;

            if (storyboardWaitCount == 0)
            {
                this.Close();
            }
        }

        private Window Host
        {
            get
            {
                if (this.Owner != null)
                {
                    return this.Owner;
                }
                else
                {
                    return Application.Current.MainWindow;
                }
            }
        }
    }
}
