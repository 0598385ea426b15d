using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Braveren.RenroTia.EditorComponents.Export.Tools
{
	/// <summary>
	/// Plays a wave held in memory without waiting for it to end. The wave's bytes are kept in an
	/// unmanaged block until the next sound or FreeHandle, since the sound plays from that block.
	/// </summary>
	public class SoundPlayerAsync
	{
		private IntPtr _handle = IntPtr.Zero;

		[DllImport("winmm.dll", SetLastError = true)]
		private static extern bool PlaySound(IntPtr pszSound, IntPtr hmod, SoundFlags fdwSound);

		public void PlaySound(Stream stream)
		{
			byte[] data = new byte[stream.Length];
			stream.Read(data, 0, data.Length);
			// Stops the sound that plays from the old block before the block is freed.
			FreeHandle();
			_handle = Marshal.AllocHGlobal(data.Length);
			Marshal.Copy(data, 0, _handle, data.Length);
			PlaySound(_handle, IntPtr.Zero, SoundFlags.SND_MEMORY | SoundFlags.SND_ASYNC | SoundFlags.SND_NODEFAULT);
		}

		public void FreeHandle()
		{
			if (_handle == IntPtr.Zero)
				return;
			PlaySound(IntPtr.Zero, IntPtr.Zero, SoundFlags.SND_SYNC);
			Marshal.FreeHGlobal(_handle);
			_handle = IntPtr.Zero;
		}
	}
}
