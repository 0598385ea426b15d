// Stand-in for a COM IUnknown handed between the engine's analysis objects: here a block of values
// (settings or analysis results) owned by the engine.
using System;
using System.Runtime.InteropServices;

public unsafe struct IUnknown
{
	public int Count;
	public double* Values;

	public static IUnknown* Create(double[] values)
	{
		IUnknown* self = (IUnknown*)Marshal.AllocHGlobal(sizeof(IUnknown));
		self->Count = values.Length;
		self->Values = (double*)Marshal.AllocHGlobal(sizeof(double) * Math.Max(1, values.Length));
		for (int i = 0; i < values.Length; i++)
			self->Values[i] = values[i];
		return self;
	}

	public static void Release(IUnknown* self)
	{
		if (self == null)
			return;
		Marshal.FreeHGlobal((IntPtr)self->Values);
		Marshal.FreeHGlobal((IntPtr)self);
	}
}
