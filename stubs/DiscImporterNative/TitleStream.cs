// Stand-in for the native importer's title stream: a COM IStream that reads a title's files one after another.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

public class TitleStream : IStream
{
	private readonly string[] _files;
	private int _current;
	private FileStream _stream;

	public TitleStream(string[] files)
	{
		_files = files;
	}

	public void Read(byte[] pv, int cb, IntPtr pcbRead)
	{
		int read = 0;
		while (read < cb && _current < _files.Length)
		{
			if (_stream == null)
				_stream = File.OpenRead(_files[_current]);
			int n = _stream.Read(pv, read, cb - read);
			if (n == 0)
			{
				_stream.Dispose();
				_stream = null;
				_current++;
			}
			read += n;
		}
		if (pcbRead != IntPtr.Zero)
			Marshal.WriteInt32(pcbRead, read);
	}

	public void Write(byte[] pv, int cb, IntPtr pcbWritten) { throw new COMException("read-only", unchecked((int)0x80030005)); }
	public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) { throw new NotSupportedException(); }
	public void SetSize(long libNewSize) { throw new NotSupportedException(); }
	public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw new NotSupportedException(); }
	public void Commit(int grfCommitFlags) { }
	public void Revert() { }
	public void LockRegion(long libOffset, long cb, int dwLockType) { }
	public void UnlockRegion(long libOffset, long cb, int dwLockType) { }
	public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag) { throw new NotSupportedException(); }
	/// <summary>
	/// The clone starts again at the first byte of the first file, unlike an IStream clone, which
	/// begins at the original stream's current position.
	/// </summary>
	public void Clone(out IStream ppstm) { ppstm = new TitleStream(_files); }
}
