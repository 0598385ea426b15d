/*
 * Keyframe display sync callback taking a shift, a context object and a lock time.
 */
namespace Braveren.RenroTia.Api
{
    public delegate void SyncDisplayKeyframeEventHandler(double shift, object p, double lockTime);
}
