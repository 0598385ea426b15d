namespace Braveren.RenroTia.Api.Import
{
    /// <summary>
    /// NotExistent is zero and marks that no mode is set.
    /// </summary>
    public enum ImportMode
    {
        NotExistent,
        AnalogCapture,
        DVHDVCapture,
        Import,
        DVDBD,
        DigitalCamera,
        StopMotion,
        // The import editor's video mode, any capture source.
        Video
    }
}
