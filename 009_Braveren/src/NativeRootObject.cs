using System;
using vfcore;

/// <summary>
/// Holds a native root object (a document's or a frozen view's) for as long as the wrapper lives:
/// op_Assign takes the pointer over, W hands it out, Dispose lets it go.
/// </summary>
public unsafe class NativeRootObject : IDisposable
{
	private CPNGObject* _t;

	public NativeRootObject op_Assign(CPNGObject* pT)
	{
		_t = pT;
		return this;
	}

	public CPNGObject* W()
	{
		return _t;
	}

	public void Dispose()
	{
		_t = null;
		GC.SuppressFinalize(this);
	}
}
