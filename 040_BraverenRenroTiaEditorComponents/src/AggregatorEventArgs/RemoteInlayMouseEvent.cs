using Braveren.AppFramework.WPF.EventAggregator;

namespace Braveren.RenroTia.EditorComponents.Util.AggregatorEventArgs
{
    /// <summary>
    /// Published for a mouse action on a player's inlay; the transport of that player acts on it.
    /// </summary>
    public class RemoteInlayMouseEvent : CompositePresentationEvent<RemoteInlayMouseEventArgs>
    {
    }
}
