/*
 * Pan and zoom editing: static, animated or fly, numbered 0 to 2.
 */
namespace Braveren.TaltaNia
{
    public enum PanAndZoomEditMode : int
    {
        Static = 0,
        Animated = 1,
        Fly = 2
    }
}
