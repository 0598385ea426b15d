/*
 * Lists eight combinations of two reading directions, by name, with Unknown last at value eight.
 */
namespace Braveren.TaltaNia
{
    public enum TextFlowTypes
    {
        LeftToRightTopToBottom,
        RightToLeftTopToBottom,
        LeftToRightBottomToTop,
        RightToLeftBottomToTop,
        TopToBottomLeftToRight,
        BottomToTopLeftToRight,
        TopToBottomRightToLeft,
        BottomToTopRightToLeft,
        Unknown
    }
}
