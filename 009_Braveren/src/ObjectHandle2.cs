/*
 * Holds a raw native ColorPair pointer for managed callers, reports through an implicit bool
 * whether that pointer is non-null and still valid to the engine, and on disposal only forgets the
 * pointer.
 */
using System;
using Braveren.AppFramework;
using vfcore;

	public unsafe partial class ObjectHandle2 : CDisposableInstance, IDisposable
	{
		private ColorPair* _t;

		public ColorPair* GetNative()
		{
			return _t;
		}

		protected ColorPair* GetNativeForDerived()
		{
			return _t;
		}

		protected virtual void Dispose(bool disposing)
		{
			ReleaseNative();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public static ColorPair* op_MemberSelection(ObjectHandle2 other)
		{
			return other._t;
		}

		public static implicit operator bool(ObjectHandle2 other)
		{
			ColorPair* native = other._t;
			// The && short-circuits, so IsObjectValid is never asked about a null pointer.
			return native != null && NativeModule.IsObjectValid((CPRTObject*)native);
		}

		// Lets go of the native object; the engine owns its memory.
		private unsafe void ReleaseNative()
		{
		    _t = null;
		}
	}
