namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// An element that drawing tools draw on; its mouse events drive the tools.
    /// </summary>
    public interface IDrawSource
    {
    }
}
