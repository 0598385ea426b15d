/*
 * Event handler in the standard sender-and-arguments shape, raised when a track's width changes.
 */
namespace Braveren.RenroTia.Api
{
    public delegate void TrackWidthChangedEventHandler(object sender, TrackWidthChangedEventArgs e);
}
