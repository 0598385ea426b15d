// Stands in for the native half of the mixed assembly: the unsigned int array behind ResultsArray.
using System;
using System.Runtime.InteropServices;

/// <summary>
/// The array block holds the data pointer, the count and the capacity.
/// </summary>
internal unsafe partial class Module1
{
	private struct UIntArrayBlock
	{
		public uint* Data;
		public uint Count;
		public uint Capacity;
	}

	internal static vfcore.CPUIntArray* NewUIntArray()
	{
		UIntArrayBlock* block = (UIntArrayBlock*)Marshal.AllocHGlobal(sizeof(UIntArrayBlock));
		block->Data = null;
		block->Count = 0;
		block->Capacity = 0;
		return (vfcore.CPUIntArray*)block;
	}

	internal static void DeleteUIntArray(vfcore.CPUIntArray* array)
	{
		UIntArrayBlock* block = (UIntArrayBlock*)array;
		if (block->Data != null)
		{
			Marshal.FreeHGlobal((IntPtr)block->Data);
		}
		Marshal.FreeHGlobal((IntPtr)block);
	}

	internal static uint GetUIntAt(vfcore.CPUIntArray* array, uint index)
	{
		return ((UIntArrayBlock*)array)->Data[index];
	}

	/// <summary>
	/// Count of the array.
	/// </summary>
	internal static uint dwk(vfcore.CPDynArray* array)
	{
		return ((UIntArrayBlock*)array)->Count;
	}

	/// <summary>
	/// Appends a value.
	/// </summary>
	internal static void drn(vfcore.CPUIntArray* array, uint value)
	{
		dwl(array, ((UIntArrayBlock*)array)->Count, value);
	}

	/// <summary>
	/// Inserts a value at index, growing the storage as needed.
	/// </summary>
	internal static void dwl(vfcore.CPUIntArray* array, uint index, uint value)
	{
		UIntArrayBlock* block = (UIntArrayBlock*)array;
		if (index > block->Count)
		{
			throw new ArgumentOutOfRangeException("index");
		}
		if (block->Count == block->Capacity)
		{
			uint capacity = block->Capacity == 0 ? 16u : block->Capacity * 2;
			block->Data = (uint*)(block->Data == null
				? Marshal.AllocHGlobal((int)(capacity * sizeof(uint)))
				: Marshal.ReAllocHGlobal((IntPtr)block->Data, (IntPtr)(capacity * sizeof(uint))));
			block->Capacity = capacity;
		}
		for (uint i = block->Count; i > index; i--)
		{
			block->Data[i] = block->Data[i - 1];
		}
		block->Data[index] = value;
		block->Count++;
	}

	/// <summary>
	/// Removes the value at index.
	/// </summary>
	internal static void dwm(vfcore.CPDynArray* array, uint index)
	{
		UIntArrayBlock* block = (UIntArrayBlock*)array;
		if (index >= block->Count)
		{
			throw new ArgumentOutOfRangeException("index");
		}
		for (uint i = index; i + 1 < block->Count; i++)
		{
			block->Data[i] = block->Data[i + 1];
		}
		block->Count--;
	}

	/// <summary>
	/// Empties the array.
	/// </summary>
	internal static void dwn(vfcore.CPMemory* array)
	{
		((UIntArrayBlock*)array)->Count = 0;
	}

	/// <summary>
	/// Copies the values of source into target.
	/// </summary>
	internal static void dwj(vfcore.CPUIntArray* target, vfcore.CPUIntArray* source)
	{
		dwn((vfcore.CPMemory*)target);
		UIntArrayBlock* src = (UIntArrayBlock*)source;
		for (uint i = 0; i < src->Count; i++)
		{
			drn(target, src->Data[i]);
		}
	}
}
