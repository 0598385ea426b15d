// Stand-in for the C++/CLI glue's CExportFeatureManager, the native feature manager handed to the export modules: it keeps its managed owner; no module asks it to activate a feature here.
using System;
using System.Runtime.InteropServices;

public unsafe struct CExportFeatureManager
{
	private IntPtr _owner;

	public CExportFeatureManager* Construct(object owner)
	{
		_owner = GCHandle.ToIntPtr(GCHandle.Alloc(owner, GCHandleType.Weak));
		fixed (CExportFeatureManager* self = &this)
		{
			return self;
		}
	}

	public void Destruct()
	{
		if (_owner != IntPtr.Zero)
			GCHandle.FromIntPtr(_owner).Free();
		_owner = IntPtr.Zero;
	}
}
