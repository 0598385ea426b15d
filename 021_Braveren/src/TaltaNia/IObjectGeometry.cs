namespace Braveren.TaltaNia
{
    /// <summary>
    /// Represents a DVD-V button's position in the menu.
    /// </summary>
    public interface IObjectGeometry
    {
        /// <summary>
        /// Rectangle top left x position of the button.
        /// </summary>
        double LeftTopX { get; }

        /// <summary>
        /// Rectangle top left y position of the button.
        /// </summary>
        double LeftTopY { get; }

        /// <summary>
        /// Rectangle bottom right x position of the button.
        /// </summary>
        double RightBottomX { get; }

        /// <summary>
        /// Rectangle bottom right y position of the button.
        /// </summary>
        double RightBottomY { get; }
    }
}
