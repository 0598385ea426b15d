/*
 * Mouse callback taking the same wParam and coordinates as Win32MouseData.
 */
namespace Braveren.RenroTia.Api
{
    public delegate void Win32MouseEventHandler(int wParam, int x, int y);
}
