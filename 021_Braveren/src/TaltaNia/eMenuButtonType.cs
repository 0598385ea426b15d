/*
 * Menu button kinds; None is zero, the default value.
 */
namespace Braveren.TaltaNia
{
    public enum eMenuButtonType
    {
        None,
        Regular,
        Prev,
        Next,
        Root
    }
}
