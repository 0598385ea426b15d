/*
 * Wraps native objects in disposable managed handles that each hold one raw pointer in `_t`, hand
 * it out through `op_MemberSelection` and an accessor, and free it from both `Destroy` and
 * `Dispose`. `Dispose()` runs `Dispose(true)` and then stops finalization. `OutputHandle`'s
 * release unregisters the instance from `DisposableInstanceTracker` before freeing the native
 * object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

public class OutputHandle : CDisposableInstance, IDisposable
{
	private unsafe CNGRTOutput* _t;

	private void Destroy()
	{
		this.Release();
	}

	private unsafe void Release()
	{
		DisposableInstanceTracker.RemoveInstance(this);
		// The pointer is copied and the field cleared before anything is freed, so a second
		// `Release` call sees null and skips the free.
		CNGRTOutput* ct = this._t;
		this._t = null;
		if (ct != null)
		{
			// `Module1.miq` runs on the object before `delete` releases its memory.
			Module1.miq(ct);
			Module1.delete(ct, 236UL);
		}
		// Keeps this instance reachable until the native object is freed, so it cannot be
		// finalized partway through the release.
		GC.KeepAlive(this);
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose(bool disposing)
	{
		this.Release();
	}

	public void Dispose()
	{
		this.Dispose(true);
		// The native object is already released by this point, so finalization is not needed.
		GC.SuppressFinalize(this);
	}

	public unsafe static CNGRTOutput* op_MemberSelection(OutputHandle Ptr)
	{
		return Ptr._t;
	}

	public unsafe CNGRTOutput* Obj()
	{
		return this._t;
	}
}

public partial class StateHandle : CDisposableInstance, IDisposable
{
	private unsafe CNGVCGetState* _t;

	private void Destroy()
	{
		this.orq();
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose(bool disposing)
	{
		this.orq();
	}

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}

	public unsafe static CNGVCGetState* op_MemberSelection(StateHandle Ptr)
	{
		return Ptr._t;
	}

	public unsafe CNGVCGetState* Obj()
	{
		return this._t;
	}
}

public partial class PeakHandle : CDisposableInstance, IDisposable
{
	private unsafe CNGVCGetPeak* _t;

	private void Destroy()
	{
		this.ors();
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose(bool disposing)
	{
		this.ors();
	}

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}

	public unsafe static CNGVCGetPeak* op_MemberSelection(PeakHandle Ptr)
	{
		return Ptr._t;
	}

	public unsafe CNGVCGetPeak* Obj()
	{
		return this._t;
	}
}

public partial class CoreHandle : CDisposableInstance, IDisposable
{
	private unsafe HookHandle* _t;

	private void Destroy()
	{
		this.oru();
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose(bool disposing)
	{
		this.oru();
	}

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}

	public unsafe static HookHandle* op_MemberSelection(CoreHandle Other)
	{
		return Other._t;
	}

	/// <summary>
	/// Lets a `CoreHandle` be passed directly where a `HookHandle*` is expected; a null handle
	/// throws here, because `Other._t` is dereferenced.
	/// </summary>
	public unsafe static implicit operator HookHandle*(CoreHandle Other)
	{
		return Other._t;
	}

	public unsafe HookHandle* GetHandle()
	{
		return this._t;
	}

	protected unsafe HookHandle* GetProtectedHandle()
	{
		return this._t;
	}
}
