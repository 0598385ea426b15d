namespace Braveren.RenroTia.Api
{
    /// <remarks>This mode choose which window to display video preview.</remarks>
    public enum ShowVideoPreviewMode
    {
        /// <summary>
        /// Zero is the default, so the preview shows in the app window.
        /// </summary>
        SameAsApp = 0,
        OtherThanApp,
        MainMonitor,
        SecondMonitor,
        ThirdMonitor,
        FourthMonitor
    }
}
