namespace Braveren.TaltaNia
{
    /// <summary>
    /// Represents a DVD menu button.
    /// </summary>
    public interface IDVDButton
    {
        /// <summary>
        /// RefId of the DVD Button
        /// </summary>
        int RefId { get; }

        /// <summary>
        /// ButtonId of the DVD Button
        /// </summary>
        int ButtonId { get; }

        /// <summary>
        /// Geometry of the DVD Button
        /// </summary>
        IObjectGeometry Geometry { get; }

        /// <summary>
        /// ButtonType of the DVD Button
        /// </summary>
        DVDButtonType ButtonType { get; }
    }
}
