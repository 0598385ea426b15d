// Stand-in for the native engine system (start-up, the native system object and the asset-handle count); it starts and stops nothing real.
using System;
using System.Collections.Generic;
using Braveren.TaltaNia;

public static class NGSystem
{
	private static readonly Dictionary<IntPtr, object> _systems = new Dictionary<IntPtr, object>();
	private static int _next;
	private static bool _initialized;

	/// <summary>
	/// Starts the engine for a language; returns 0 on failure.
	/// </summary>
	public static int Initialize(_UMGD language, int codePage, bool debuggerAttached)
	{
		_initialized = true;
		return 1;
	}

	public static bool IsInitialized
	{
		get { return _initialized; }
	}

	public static IntPtr New()
	{
		lock (_systems)
		{
			IntPtr handle = new IntPtr(++_next);
			_systems[handle] = null;
			return handle;
		}
	}

	public static void SetSystemInstance(IntPtr handle, object system)
	{
		lock (_systems)
			_systems[handle] = system;
	}

	public static void ClearSystemInstance(IntPtr handle)
	{
		lock (_systems)
			_systems[handle] = null;
	}

	public static void Delete(IntPtr handle)
	{
		lock (_systems)
			_systems.Remove(handle);
		_initialized = false;
	}

	/// <summary>
	/// The engine's count of asset handles: one for the engine itself while it runs.
	/// </summary>
	public static int AssetHandleCount()
	{
		return _initialized ? 1 : 0;
	}
}
