/*
 * Which text TextLayer_DeleteText removes: left, the selection, or right, numbered 0 to 2.
 */
namespace Braveren.TaltaNia
{
    public enum TextDeleteTypes
    {
        Left = 0,
        Selected,
        Right
    }
}
