/*
 * Strings for a tooltip that holds several links: a caption and body content, then caption and
 * link pairs for a media entry and a more-information entry, all settable.
 */
using Braveren.AppFramework;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Support multiple links in a tool tip
    /// </summary>
    public interface ILinkedToolTip : IPublicInterface
    {
        string LinkedTooltipCaption { get; set; }
        string LinkedTooltipContent { get; set; }

        string LinkedTooltipMediaCaption { get; set; }
        string LinkedTooltipMediaLink { get; set; }
        string LinkedTooltipMoreInfoCaption { get; set; }
        string LinkedTooltipMoreInfoLink { get; set; }
    }
}
