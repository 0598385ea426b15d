/*
 * Parameterless callback raised when the selected clip moves.
 */
namespace Braveren.RenroTia.Api
{
    public delegate void OnSelectedClipMoveHandler();
}
