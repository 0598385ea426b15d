/*
 * Holds a mouse message's wParam and its x and y coordinates as ints.
 */
namespace Braveren.RenroTia.Api
{
    public struct Win32MouseData
    {
        public int wParam;

        public int x;

        public int y;
    }
}
