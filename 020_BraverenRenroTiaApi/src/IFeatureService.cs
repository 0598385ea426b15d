namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Feature service is a service allows certain features to be disabled on a generic platform level.
    /// </summary>
    /// <remarks>
    /// Because the service is implemented behind the DrivesofoundryControls assembly, it is NOT a core service.
    /// </remarks>
    public interface IFeatureService
    {
        /// <summary>
        /// A helper interface for the pixie part of the software. Note - this is the footprint in the main NGSolo EXE.
        /// </summary>
        IPixieHelper IsFeatureEnabled { get; }
    }
}
