/*
 * P/Invoke entry points into the native pan-and-zoom player library. Create returns an id that
 * every other call takes. Destroy releases that id, so it must be called once the instance is
 * done. Pan, zoom and general view changes are each declared as a Start, Add and End triple.
 */
using System;
using System.Runtime.InteropServices;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The native pan-and-zoom player. Times are in units of 100 ns; the id is the one Create returns.
    /// </summary>
    internal static class PAZCDC2Player
    {
        private const string Dll = "PAZCDC2Player.dll";

        [DllImport(Dll)] public static extern ulong Create();
        [DllImport(Dll)] public static extern void Destroy(ulong id);
        /// <summary>
        /// CharSet.Unicode marshals fileName as a UTF-16 string. start and end use the same 100 ns
        /// units as the positions.
        /// </summary>
        [DllImport(Dll, CharSet = CharSet.Unicode)] public static extern int Open(ulong id, string fileName, ulong start, ulong end);
        [DllImport(Dll)] public static extern void Close(ulong id);
        [DllImport(Dll)] public static extern void SetViewDim(ulong id, int width, int height);
        [DllImport(Dll)] public static extern void Play(ulong id, ulong position);
        [DllImport(Dll)] public static extern void Pause(ulong id);
        [DllImport(Dll)] public static extern void Stop(ulong id);
        [DllImport(Dll)] public static extern void Seek(ulong id, ulong position);
        [DllImport(Dll)] public static extern void SetVolume(ulong id, int volume);
        /// <summary>
        /// With no MarshalAs attribute, the bool is marshalled as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport(Dll)] public static extern void Mute(ulong id, bool mute);
        /// <summary>
        /// rotation and zoom are passed through unchanged; the declaration does not fix their
        /// units.
        /// </summary>
        [DllImport(Dll)] public static extern void SetView(ulong id, double zoom, double positionX, double positionY, double rotation);
        [DllImport(Dll)] public static extern void StartPan(ulong id);
        [DllImport(Dll)] public static extern void AddPan(ulong id, double pan, double tilt);
        [DllImport(Dll)] public static extern void EndPan(ulong id);
        [DllImport(Dll)] public static extern void StartZoom(ulong id);
        [DllImport(Dll)] public static extern void AddZoom(ulong id, double zoom);
        [DllImport(Dll)] public static extern void EndZoom(ulong id);
        [DllImport(Dll)] public static extern void StartChange(ulong id);
        [DllImport(Dll)] public static extern void AddChangeParameter(ulong id, double zoom, double positionX, double positionY, double rotation);
        [DllImport(Dll)] public static extern void EndChange(ulong id);
    }
}
