/*
 * Player run states. Unknown is 0, and the rest count up from 1 to 4.
 */
namespace Braveren.RenroTia.Api
{
    public enum MediaPlayerState
    {
        Unknown = 0,
        Stopped,
        Running,
        Paused,
        Intermediate
    }
}
