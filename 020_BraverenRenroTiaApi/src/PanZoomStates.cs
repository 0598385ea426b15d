namespace Braveren.RenroTia.Api
{
    using System;


    /// <remarks>These states use for TitleInLmpMediaEditModel and M_PanZoomSliderViewModel.</remarks>
    [Flags]
    public enum PanZoomStates
    {
        None = 0,
        ZoomMenuVisible = 1,
        ZoomSliderVisible = 2,
        /// <summary>
        /// AllVisible is 3, both bits set.
        /// </summary>
        AllVisible = (ZoomMenuVisible | ZoomSliderVisible),
        /// <summary>
        /// The zoom fits the whole picture into the panel.
        /// </summary>
        Fit = 4,
        FitToPanel = Fit,
        FullImage = Fit,
    };
}
