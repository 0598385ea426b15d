using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Braveren.TaltaNia.AssetDb;

internal partial class ResultsArray
{
	public unsafe ResultsArray(IEnumerable<uint> recordIds)
	{
		_array = Module1.NewUIntArray();
		foreach (uint recordId in recordIds)
		{
			Add(recordId);
		}
	}

	~ResultsArray()
	{
		Dispose(disposing: false);
	}

	public unsafe List<uint> ToList()
	{
		uint count = Count;
		List<uint> list = new List<uint>((int)count);
		for (uint i = 0; i < count; i++)
		{
			list.Add(Module1.GetUIntAt(_array, i));
		}
		GC.KeepAlive(this);
		return list;
	}

	private unsafe void dxk()
	{
		if (_array != null)
		{
			Module1.DeleteUIntArray(_array);
			_array = null;
		}
	}
}
