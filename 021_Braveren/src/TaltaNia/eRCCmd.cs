/*
 * RCC commands, from RCC_NoCmd at zero through RCC_MainMenu at nine.
 */
namespace Braveren.TaltaNia
{
    public enum eRCCmd
    {
        RCC_NoCmd,
        RCC_OK,
        RCC_Left,
        RCC_Right,
        RCC_Up,
        RCC_Down,
        RCC_Next,
        RCC_Prev,
        RCC_Back,
        RCC_MainMenu
    }
}
