/*
 * Carries thumbnail data (position, mark-in and mark-out times, a picon path and a debug name) in
 * public fields. It also has a variant that owns a compile handle and disposes it.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

public class BaseThumbnailInfo
{
	public MTime		_position;
	public MTime		_markIn;
	public MTime		_markOut;
	public string		_PiconPath;
	public string		_DebugName;
	
	public BaseThumbnailInfo()
	{
	}
}

public class ThumbnailInfo_ICompile : BaseThumbnailInfo, IDisposable
{
	public readonly CompileHandle		_iCompile;

	public ThumbnailInfo_ICompile(CompileHandle iCompile)
	{
		_iCompile = iCompile;
	}

	public void	Refresh()
	{
	}
	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs (UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			try
			{
			}
			finally
			{
				// Only the explicit Dispose path, where disposing is true, frees the handle, and a
				// null handle is skipped.
				if (this._iCompile != null)
				{
					this._iCompile.Dispose();
				}
			}
		}
	}

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
}
