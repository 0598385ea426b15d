namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework.WPF;

    /// <summary>
    /// Defines the view interface for the player control of the titler.
    /// </summary>
    public interface ITitlePlayerView : IIMGPlayerView
    {
        /// <summary>
        /// Replaces the inlay element in the player with the given UI element.
        /// </summary>
        void ResetInlay(System.Windows.UIElement element);
    }
}
