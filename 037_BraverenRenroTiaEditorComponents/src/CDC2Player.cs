/*
 * Declares the entry points of the native player library, which DllImport resolves by name on
 * first call. Create returns the id that each other call takes as its first argument, so a
 * player's calls run between its Create and its Destroy.
 */
using System;
using System.Runtime.InteropServices;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The native 360-degree player. Positions are in units of 100 ns, time freezes in
    /// milliseconds; the id is the one Create returns.
    /// </summary>
    internal static class CDC2Player
    {
        private const string Dll = "CDC2Player.dll";

        [DllImport(Dll)] public static extern ulong Create();
        [DllImport(Dll)] public static extern void Destroy(ulong id);
        /// <summary>
        /// CharSet.Unicode passes fileName to the library as a UTF-16 string.
        /// </summary>
        [DllImport(Dll, CharSet = CharSet.Unicode)] public static extern int Open(ulong id, string fileName, ulong start, ulong end, int index);
        [DllImport(Dll)] public static extern void Close(ulong id);
        [DllImport(Dll)] public static extern double GetFrameRate(ulong id);
        [DllImport(Dll)] public static extern void SetViewDim(ulong id, int width, int height);
        [DllImport(Dll)] public static extern void Play(ulong id, ulong position);
        [DllImport(Dll)] public static extern void Pause(ulong id);
        [DllImport(Dll)] public static extern void Stop(ulong id);
        [DllImport(Dll)] public static extern void Seek(ulong id, ulong position);
        [DllImport(Dll)] public static extern ulong GetCurrentPlayTime(ulong id);
        [DllImport(Dll)] public static extern void SetVolume(ulong id, int volume);
        /// <summary>
        /// A bool parameter is marshaled as a 4-byte Win32 BOOL by default.
        /// </summary>
        [DllImport(Dll)] public static extern void Mute(ulong id, bool mute);
        [DllImport(Dll)] public static extern void SetView(ulong id, double pan, double tilt, double fov);
        [DllImport(Dll)] public static extern void StartPan(ulong id);
        [DllImport(Dll)] public static extern void AddPan(ulong id, double pan, double tilt);
        [DllImport(Dll)] public static extern void EndPan(ulong id);
        [DllImport(Dll)] public static extern void StartZoom(ulong id);
        [DllImport(Dll)] public static extern void AddZoom(ulong id, double fov);
        [DllImport(Dll)] public static extern void EndZoom(ulong id);
        [DllImport(Dll)] public static extern double TimeFreeze(ulong id, double start, double duration);
        /// <summary>
        /// Both arrays go to the library as pointers to their first elements, and count says how
        /// many entries to read, so each array needs at least count elements.
        /// </summary>
        [DllImport(Dll)] public static extern void SetTimeFreeze(ulong id, double[] startTimes, double[] durations, int count);
        /// <summary>
        /// Double arrays are blittable and are pinned for the call, so values the library writes
        /// into them are visible to the caller once it returns.
        /// </summary>
        [DllImport(Dll)] public static extern int GetTimeFreeze(ulong id, double[] startTimes, double[] durations, int count);
    }
}
