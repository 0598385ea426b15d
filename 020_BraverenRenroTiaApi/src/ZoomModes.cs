/*
 * Zoom choice: free zoom (0) or fit (1).
 */
namespace Braveren.RenroTia.Api
{
    public enum ZoomModes
    {
        Free,

        Fit
    }
}
