/*
 * Heap cell holding a GCHandle to a managed FcRecord, so that unmanaged memory can refer to the
 * record. Create allocates the cell with AllocHGlobal along with a normal handle that keeps the
 * record alive. Each Create needs exactly one Release to free both. The cast methods return this
 * same address as a file, effect or sub-record view when the record's Kind matches, and null
 * otherwise.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CPMainRecord
{
	private long _storage;

	/// <summary>
	/// The first word holds the media database's record as a GCHandle; the main, file, effect and
	/// sub-record views of one record share it.
	/// </summary>
	internal FcRecord Record
	{
		get { return (FcRecord)GCHandle.FromIntPtr((IntPtr)_storage).Target; }
	}

	internal static unsafe CPMainRecord* Create(FcRecord record)
	{
		CPMainRecord* self = (CPMainRecord*)Marshal.AllocHGlobal(sizeof(CPMainRecord));
		self->_storage = (long)GCHandle.ToIntPtr(GCHandle.Alloc(record));
		return self;
	}

	internal static unsafe void Release(CPMainRecord* self)
	{
		GCHandle.FromIntPtr((IntPtr)self->_storage).Free();
		Marshal.FreeHGlobal((IntPtr)self);
	}

	internal unsafe CFileRecord* CastToFileRecord()
	{
		fixed (CPMainRecord* self = &this)
		{
			return Record.Kind == FcRecordKind.File ? (CFileRecord*)self : null;
		}
	}

	internal unsafe CFXRecord* CastToFXRecord()
	{
		fixed (CPMainRecord* self = &this)
		{
			return Record.Kind == FcRecordKind.Fx ? (CFXRecord*)self : null;
		}
	}

	internal unsafe CSubRecord* CastToSubRecord()
	{
		fixed (CPMainRecord* self = &this)
		{
			return Record.Kind == FcRecordKind.Sub ? (CSubRecord*)self : null;
		}
	}
}
