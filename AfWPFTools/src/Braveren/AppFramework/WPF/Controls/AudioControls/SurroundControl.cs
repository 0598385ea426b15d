/*
 * Turns the drag start and drag end of any Thumb inside the control, such as its sliders' thumbs,
 * into two argument-less events. A listener learns when dragging begins and ends, but not which
 * slider moved.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Braveren.AppFramework.WPF.Controls.AudioControls
{
    /// <summary>
    /// The surround panner: tells when the user starts and stops dragging one of its sliders.
    /// </summary>
    public class SurroundControl : Control
    {
        public SurroundControl()
        {
            // The thumbs' drag events bubble, so handlers added on the control itself hear every
            // thumb in its template.
            AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(OnThumbDragStarted));
            AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(OnThumbDragCompleted));
        }

        public event Action SliderValueStartChanging;

        public event Action SliderValueStopChanging;

        private void OnThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            if (SliderValueStartChanging != null)
            {
                SliderValueStartChanging();
            }
        }

        private void OnThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (SliderValueStopChanging != null)
            {
                SliderValueStopChanging();
            }
        }
    }
}
