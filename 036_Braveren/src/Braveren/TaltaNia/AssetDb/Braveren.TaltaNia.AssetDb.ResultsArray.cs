/*
 * Holds a pointer to a native integer array of record ids and forwards add, insert, delete, clear,
 * copy and count to Module1 helpers, alongside two levels of sort key and order that are only
 * stored and read back here. Each native call is followed by GC.KeepAlive(this) so the wrapper
 * stays reachable until that call has finished with _array.
 */
using System;
using System.Runtime.InteropServices;

namespace Braveren.TaltaNia.AssetDb;

internal partial class ResultsArray : IDisposable
{
	private DbRecordSortKey _level1Key;

	private DbRecordSortKey _level2Key;

	private DbRecordSortOrder _level1Order;

	private DbRecordSortOrder _level2Order;

	/// <summary>
	/// GetArray returns this pointer itself rather than a copy, so callers see every later change
	/// made through the wrapper.
	/// </summary>
	private unsafe vfcore.CPUIntArray* _array;

	private void ReleaseArray()
	{
		dxk();
	}

	public unsafe vfcore.CPUIntArray* GetArray()
	{
		return _array;
	}

	public unsafe void CopyFrom(vfcore.CPUIntArray* srcArray)
	{
		Module1.dwj(_array, srcArray);
		GC.KeepAlive(this);
	}

	public unsafe void CopyFrom(ResultsArray srcArray)
	{
		Module1.dwj(_array, srcArray._array);
		GC.KeepAlive(this);
	}

	public unsafe void Clear()
	{
		Module1.dwn((vfcore.CPMemory*)_array);
		GC.KeepAlive(this);
	}

	public unsafe void Delete(int index)
	{
		Module1.dwm((vfcore.CPDynArray*)_array, (uint)index);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// A negative index is cast to uint, so -1 reaches the native call as 4294967295.
	/// </summary>
	public unsafe void Insert(int index, uint recordId)
	{
		Module1.dwl(_array, (uint)index, recordId);
		GC.KeepAlive(this);
	}

	public unsafe void Add(uint recordId)
	{
		Module1.drn(_array, recordId);
		GC.KeepAlive(this);
	}

	public void SetSortParameters(DbRecordSortKey level1Key, DbRecordSortOrder level1Order, DbRecordSortKey level2Key, DbRecordSortOrder level2Order)
	{
		_level1Key = level1Key;
		_level2Key = level2Key;
		_level1Order = level1Order;
		_level2Order = level2Order;
	}

	public unsafe uint Count
	{
		get
		{
			uint result = Module1.dwk((vfcore.CPDynArray*)_array);
			GC.KeepAlive(this);
			return result;
		}
	}

	public DbRecordSortKey Level1SortKey => _level1Key;

	public DbRecordSortKey Level2SortKey => _level2Key;

	public DbRecordSortOrder Level1SortOrder => _level1Order;

	public DbRecordSortOrder Level2SortOrder => _level2Order;

	[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// Both paths end in dxk: through ReleaseArray when disposing, directly otherwise.
		if (disposing)
		{
			ReleaseArray();
			return;
		}
		dxk();
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}
}
