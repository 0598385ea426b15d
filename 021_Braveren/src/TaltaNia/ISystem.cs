using System;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{

    /// <summary>
    /// @ingroup PublicInterfaces
    /// </summary>
    public interface ISystem : IPublicInterface
    {
        /// <summary>
        /// Start raises SystemStarted once ready; Shutdown raises SystemShuttingDown and then
        /// SystemShuttedDown.
        /// </summary>
        bool Start();
        bool Shutdown();

        bool IsStarted();

        /// <summary>
        /// system has started. After trigger IApp2::FireSystemStarted();
        /// </summary>
        event EventHandler<EventArgs> SystemStarted;

        /// <summary>
        /// 目的是关闭IMediaManager的连接
        /// </summary>
        event EventHandler<EventArgs> SystemShuttingDown;

        /// <summary>
        /// Raised once shutdown has finished.
        /// </summary>
        event EventHandler<EventArgs> SystemShuttedDown;

        /// <summary>
        /// Event is fired each time a render job makes significant progress or completes.
        /// Also fired once every second during a rendering operation. 
        /// </summary>
        event EventHandler<RenderProgressEventArgs>  RenderProgress;
        
    }
}
