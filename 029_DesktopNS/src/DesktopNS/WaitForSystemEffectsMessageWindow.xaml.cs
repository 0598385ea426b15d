/*
 * Blocks or informs the user until the effect manager has initialized a priority group of
 * plug-ins. The static Show polls the group for about a second. If the group is still not ready,
 * it opens a window centered over the main window, modal when the caller asks to block. The window
 * listens for PostPrioGroupInitialized and closes itself once a group at or above its target is
 * done, or at once if that group is already ready when it loads. Without an effect manager, no
 * window is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;
using System.Threading;
using System.Runtime.CompilerServices;

namespace DesktopNS
{
    /// <summary>
    /// Interaction logic for WaitForSystemEffectsMessageWindow.xaml
    /// </summary>
    public partial class WaitForSystemEffectsMessageWindow : Window
    {
        IEffectManager effman;
        private OperatorLoadingPriority _effectprio;

        public WaitForSystemEffectsMessageWindow(OperatorLoadingPriority prio)
        {
            _effectprio = prio;

            InitializeComponent();

            Loaded += OnLoaded;
        }

        /// <summary>
        /// Subscribes before checking, so a group that finishes between the check and the
        /// subscription still closes the window.
        /// </summary>
        private void OnLoaded(object sender, EventArgs e)
        {
            effman = Braveren.AppFramework.PublicInterface.Get< IEffectManager>();
            if (effman == null)
            {
                _close();
                return;
            }

            ((IOperatorBaseManager)effman).PostPrioGroupInitialized += OnPrioGroupInitialized;

            // final check if the thread is ready
            if (((IOperatorBaseManager)effman).IsPrioGroupInitialized(_effectprio))
            {
                _close();
            }

            // Exactly one of the two messages is visible: one for the System group, the other for
            // any other target.
            msgSystem.Visibility = (_effectprio == OperatorLoadingPriority.System) ? Visibility.Visible : Visibility.Collapsed;
            msgAll.Visibility = (_effectprio != OperatorLoadingPriority.System) ? Visibility.Visible : Visibility.Collapsed;

            this.Activate();
        }

        /// <summary>
        /// Unsubscribing lets the effect manager stop referring to the closed window.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (effman != null)
            {
                ((IOperatorBaseManager)effman).PostPrioGroupInitialized -= OnPrioGroupInitialized;
            }
        }


        void OnPrioGroupInitialized(object sender, OperatorLoadingPriority prio, List<string> directories, ref bool bContinue)
        {
            // Relies on the enum's numeric order: a group at or above the awaited priority also
            // satisfies the wait.
            if ((int)prio >= (int)_effectprio)
            {
                _close();
            }
        }

        void _close()
        {
            // Posted at Send priority to the window's own dispatcher, so the close runs on the
            // window thread whichever thread raised the event.
            Dispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadStart)delegate() { Close(); });
        }
    }



    public class WaitForSystemEffectsMessage
    {
        /// <summary>
        /// bBlockCallingThread picks ShowDialog over Show; bOnlySystemEffects waits for the System
        /// group instead of Content.
        /// </summary>
        public static void Show(bool bBlockCallingThread, bool bOnlySystemEffects)
        {
            IEffectManager effman = Braveren.AppFramework.PublicInterface.Get<IEffectManager>();
            if (effman == null)
            {
                return;
            }

            // configure the branch for "All" or "System" plug-ins.
            OperatorLoadingPriority prio = (bOnlySystemEffects) ? OperatorLoadingPriority.System : OperatorLoadingPriority.Content;

            // pre-check if the thread is finished (for example coming from a Unit Test, there is no hurry to load that much plug-ins) 
            for (int i = 0; i < 10; ++i)
            {
                if (!((IOperatorBaseManager)effman).IsPrioGroupInitialized(prio))
                {
                    System.Threading.Thread.Sleep(100);
                }
            }

            // test if the priority was initialized, if not, then start the thread
            if (!((IOperatorBaseManager)effman).IsPrioGroupInitialized(prio))
            {
                // We will center the halt window in the Desktop window
                Window mainWin = Application.Current.MainWindow;
                Rect mainWinRect = new Rect(mainWin.Left, mainWin.Top, mainWin.ActualWidth, mainWin.ActualHeight);
                WaitForSystemEffectsMessageWindow win = new WaitForSystemEffectsMessageWindow(prio);
                // Centers the window over the main window: with the main window at Left 100 and
                // 1000 wide, a 400-wide window gets Left 100 + (1000 − 400) / 2 = 400.
                win.Left = mainWinRect.Left + (mainWinRect.Width - win.Width) / 2;
                win.Top = mainWinRect.Top + (mainWinRect.Height - win.Height) / 2;
                win.Owner = mainWin;

                if (bBlockCallingThread)
                {
                    win.ShowDialog();
                }
                else
                {
                    win.Show();
                }
            }
        }
    }
}
