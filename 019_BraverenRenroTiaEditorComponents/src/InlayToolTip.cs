/*
 * Shows a custom tooltip on a target element after a delay, driven by code and not by WPF's hover
 * handling. ShowToolTip saves the content and caption and restarts the timer. When the timer
 * fires, TimerExpired records that the tooltip was shown, builds the tooltip and opens it.
 * HideToolTip cancels a pending timer and closes an open tooltip; leaving the target with the
 * mouse does the same and also resets HasToolTipShown.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class InlayToolTip
    {
        private FrameworkElement _target;

        private DispatcherTimer _timer;

        private CustomToolTip _tt;

        private object _ttContent;

        private object _ttCaption;

        private bool _hasToolTipShown;
        
        public InlayToolTip (FrameworkElement Target, int ToolTipOpenDelay)
        {
            _target = Target;

            if (_target != null)
            {
                _target.MouseLeave += OnMouseLeave;
            }

            // ToolTipOpenDelay is in milliseconds, so 500 opens the tooltip half a second after
            // ShowToolTip. The callback runs on the application dispatcher at Send priority.
            _timer = new DispatcherTimer (
            new System.TimeSpan (0, 0, 0, 0, ToolTipOpenDelay),
            DispatcherPriority.Send,
            new System.EventHandler (TimerExpired),
            System.Windows.Application.Current.Dispatcher);

            // This DispatcherTimer constructor starts the timer, so it is stopped at once to keep
            // anything from showing before ShowToolTip.
            _timer.Stop ();
        }

        public bool HasToolTipShown
        {
            get { return _hasToolTipShown; }
        }

        private void TimerExpired (object sender,EventArgs  e)
        {
            _hasToolTipShown = true;
            _timer.Stop ();
            CreateToolTip (_ttContent,_ttCaption);

            if (_tt != null)
                _tt.IsOpen = true;
        }

        public void ShowToolTip (object TTContent,object TTCaption = null)
        {
            // Cancels any pending timer first, so repeated calls restart the delay from zero and
            // the latest content wins.
            HideToolTip ();

            _ttContent = TTContent;
            _ttCaption = TTCaption;

            _timer.Start ();
        }

        private void CreateToolTip (object TTContent,object TTCaption)
        {
            if (_target == null) return;
            
            // The tooltip is attached once and reused. If the target already has a tooltip, an
            // error is logged and _tt stays null, so nothing opens.
            if (_tt == null)
            {
                if (_target.ToolTip != null)
                {
                    string msg = "Target (" + _target?.ToString () + ") already has tooltip attached.";
                    ResDebug.wPrintf (RD.User, RD.Error, msg + "\n");
                    return;
                }

                CustomToolTipExtension.AttachToolTip (_target);
                _tt = (CustomToolTip)_target.ToolTip;

                // Pushing WPF's own show delays to int.MaxValue stops the built-in tooltip service
                // from opening the tooltip; only IsOpen opens it.
                ToolTipService.SetInitialShowDelay (_target, int.MaxValue);
                ToolTipService.SetBetweenShowDelay (_target, int.MaxValue);
            }

            // A caption that is not a string becomes null.
            CustomToolTipService.SetCaption (_target,TTCaption as string);
            CustomToolTipService.SetContent (_target,TTContent);
        }
        
        public void HideToolTip ()
        {
            _timer.Stop ();

            if (_tt != null)
                _tt.IsOpen = false;
        }

        private void OnMouseLeave(object sender,MouseEventArgs e)
        {
            HideToolTip();
            _hasToolTipShown = false;
        }
    }
}
