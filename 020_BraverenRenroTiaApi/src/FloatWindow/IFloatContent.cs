namespace Braveren.RenroTia.Api.FloatWindow
{
    /// <summary>
    /// Interface implementation to change the behavior of
    /// switching between modeless float and modal
    /// float
    /// <see cref="IFloatWindowService"/> for details.
    /// </summary>
    public interface IFloatContent
    {
        /// <summary>
        /// Called when the float window receives focus.
        /// </summary>
        void OnFloatWindowFocusHandel();        
    }
}
