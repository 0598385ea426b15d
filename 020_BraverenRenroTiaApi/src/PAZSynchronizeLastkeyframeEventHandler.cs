/*
 * Parameterless callback that synchronizes the last PAZ keyframe.
 */
namespace Braveren.RenroTia.Api
{
    public delegate void PAZSynchronizeLastkeyframeEventHandler();
}
