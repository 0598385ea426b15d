using System.Windows;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Routed event data carrying a track's new width.
    /// </summary>
    public class TrackWidthChangedEventArgs : RoutedEventArgs
    {
        public TrackWidthChangedEventArgs(RoutedEvent routedEvent, double newWidth)
            : base(routedEvent)
        {
            NewWidth = newWidth;
        }

        public double NewWidth { get; private set; }
    }
}
