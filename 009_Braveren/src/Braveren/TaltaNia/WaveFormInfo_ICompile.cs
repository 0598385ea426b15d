/*
 * Owns a compile handle and releases it when disposed through the public Dispose.
 */
using System;
using Braveren.AppFramework;
namespace Braveren.TaltaNia;
public class WaveFormInfo_ICompile : IDisposable
{
	public readonly CompileHandle _iCompile;

	public WaveFormInfo_ICompile(CompileHandle iCompile)
	{
		_iCompile = iCompile;
	}

	public void Reserved()
	{
	}

	[global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
	{
		// No flag guards repeated calls, so each Dispose call reaches the handle's Dispose.
		if (disposing)
		{
			try
			{
			}
			finally
			{
				((IDisposable)_iCompile).Dispose();
			}
		}
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}
}
