namespace Braveren.RenroTia.Api
{
    public enum ViewChangeStates
    {
        /// <summary>
        /// Start, change and end values come in triples for scrolling and zooming, and for
        /// simulation.
        /// </summary>
        notspecified,

        document,

        documentSimulating,

        documentSimulateStart,

        documentSimulateEnd,

        scrollingStart,

        scrolling,

        scrollingEnd,

        zoomingStart,

        zooming,

        zoomingEnd,

        changeViewSize,

        changeVisible,

        changeProperty,

        /// <summary>
        /// Forces a refresh of every track.
        /// </summary>
        refreshall, // indicates that in a timeline all tracks have to be refreshed.
    }
}
