using Braveren.AppFramework.WPF.EventAggregator;

namespace Braveren.RenroTia.EditorComponents.Util.AggregatorEventArgs
{
    /// <summary>
    /// Published by a transport when it changes its player's display mode; an inlay of that
    /// player follows it.
    /// </summary>
    public class OnPlayerModeChanged : CompositePresentationEvent<OnPlayerModeChangedArgs>
    {
    }
}
