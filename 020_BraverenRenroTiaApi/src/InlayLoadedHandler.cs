/*
 * Parameterless callback invoked when an inlay has finished loading.
 */
namespace Braveren.RenroTia.Api
{
    public delegate void InlayLoadedHandler();
}
