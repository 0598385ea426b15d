// Stand-in for the Portable Devices API's resource stream: reads an object's file.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace PortableDeviceApiLib
{
	internal class FileObjectStream : IStream, System.Runtime.InteropServices.ComTypes.IStream
	{
		private readonly FileStream _stream;

		public FileObjectStream(string path)
		{
			_stream = File.OpenRead(path);
		}

		public void Read(byte[] pv, int cb, IntPtr pcbRead)
		{
			int read = _stream.Read(pv, 0, cb);
			if (read == 0)
				_stream.Dispose();
			if (pcbRead != IntPtr.Zero)
				Marshal.WriteInt32(pcbRead, read);
		}

		public void Write(byte[] pv, int cb, IntPtr pcbWritten) { throw new NotSupportedException(); }
		public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) { throw new NotSupportedException(); }
		public void SetSize(long libNewSize) { throw new NotSupportedException(); }
		public void CopyTo(System.Runtime.InteropServices.ComTypes.IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw new NotSupportedException(); }
		public void Commit(int grfCommitFlags) { }
		public void Revert() { }
		public void LockRegion(long libOffset, long cb, int dwLockType) { }
		public void UnlockRegion(long libOffset, long cb, int dwLockType) { }
		public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag) { throw new NotSupportedException(); }
		public void Clone(out System.Runtime.InteropServices.ComTypes.IStream ppstm) { throw new NotSupportedException(); }
	}
}
