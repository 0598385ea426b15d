/*
 * Play check whose flag is passed by ref, so each handler can overwrite it.
 */
namespace Braveren.RenroTia.Api
{
    public delegate void PlayValidationCallback(ref bool isPlayingValid);
}
