using System;

namespace Braveren.TaltaNia.AudioMixerServices
{
    /// <summary>
    /// A window whose messages a mixer listens to (its change notifications arrive as window
    /// messages): handlers per message, and the window handle to register with.
    /// </summary>
    public interface IWin32MessageHook
    {
        void AddHandler(int message, Func<int, IntPtr, IntPtr, bool> func);

        void RemoveHandler(int message, Func<int, IntPtr, IntPtr, bool> func);

        IntPtr Handle { get; }
    }
}
