/*
 * State of a next or previous button; None is zero.
 */
namespace Braveren.TaltaNia
{
    public enum eNextPreviousButtonState
    {
        None,
        Active,
        Inactive
    }
}
