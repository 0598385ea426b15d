/*
 * Wraps a native runtime-object pointer and hands it back to a native pool on release. Both
 * dispose paths end in ReleaseUnmanaged, which removes the wrapper from the instance tracker and
 * releases the pointer at most once. Assignment forwards both native pointers to Module1, and the
 * conversions expose either the raw pointer or its validity.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

public class WCPRTObject : CDisposableInstance, IDisposable
{
	private unsafe vfcore.CPRTObject*	nativePtr;

	private void ReleaseManaged()
	{
		this.ReleaseUnmanaged();
	}

	private unsafe void ReleaseUnmanaged()
	{
		DisposableInstanceTracker.RemoveInstance(this);
		// The field is cleared before the pool call, so a second release finds null and does not
		// return the pointer again.
		vfcore.CPRTObject*	pointer = nativePtr;
		nativePtr = null;
		if (pointer != null)
		{
			Module1.ReleaseRtObjectToPool(pointer);
		}
		GC.KeepAlive(this);
	}

	[SpecialName]
	public unsafe WCPRTObject op_Assign(WCPRTObject other)
	{
		// Passes both native pointers to Module1.AssignRtObject; this wrapper keeps its own
		// pointer and returns itself.
		Module1.AssignRtObject(nativePtr, other.nativePtr);
		GC.KeepAlive(this);
		return this;
	}

	[SpecialName]
	public unsafe WCPRTObject op_Assign(vfcore.CPRTObject* other)
	{
		Module1.AssignRtObject(nativePtr, other);
		GC.KeepAlive(this);
		return this;
	}

	[SpecialName]
	public static unsafe vfcore.CPRTObject* op_MemberSelection(WCPRTObject other)
	{
		return other.nativePtr;
	}

	[return: MarshalAs (UnmanagedType.U1)]
	public static unsafe implicit operator bool(WCPRTObject other)
	{
		// Validity is decided by Module1 from the native pointer, not by a null check here.
		return Module1.IsRtObjectValid(other.nativePtr);
	}

	/// <summary>
	/// The raw pointer stays owned by this wrapper and must not be used after Dispose, which
	/// returns it to the pool and sets the field to null.
	/// </summary>
	public static unsafe implicit operator vfcore.CPRTObject*(WCPRTObject other)
	{
		return other.nativePtr;
	}

	public unsafe vfcore.CPRTObject* ToNativePointer()
	{
		return nativePtr;
	}

	protected unsafe vfcore.CPRTObject* GetNativePointer()
	{
		return nativePtr;
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs (UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			this.ReleaseManaged();
		}
		else
		{
			this.ReleaseUnmanaged();
		}
	}

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
}
