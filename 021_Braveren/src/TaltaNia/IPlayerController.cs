/*
 * Creates players bound to a window handle, optionally reusing an existing player and its custom
 * info. It can also refresh all players.
 */
using System;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{


    public interface IPlayerController : IPublicInterface
    {
        void RefreshAll();
        object GetDefaultCustomInfo(IDocument doc);
        IPlayer CreatePlayer(IntPtr hWindow, object NewCustomInfo, IPlayer reusePlayer, object reusePlayerCustomInfo);
        /// <summary>
        /// Same as the four-argument overload above, plus an IPlayerNotificationDispatcher.
        /// </summary>
        IPlayer CreatePlayer(IntPtr hWindow, object NewCustomInfo, IPlayer reusePlayer, object reusePlayerCustomInfo, IPlayerNotificationDispatcher dispatcher);
    }
}
