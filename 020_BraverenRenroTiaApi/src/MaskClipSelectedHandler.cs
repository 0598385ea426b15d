/*
 * Parameterless callback raised when a mask clip is selected.
 */
namespace Braveren.RenroTia.Api
{
    public delegate void MaskClipSelectedHandler();
}
