/*
 * Says whether an asynchronous cache request is queued normally or ahead of the others.
 */
namespace Braveren.AppFramework
{
    public enum CacheRequestPriority
    {
        Normal,
        High,
    }
}
