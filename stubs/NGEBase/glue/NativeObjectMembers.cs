// Stand-in for the members of the native run-time object classes (CPRTObject, CRTObject) that the S_iaf_NGEBase glue calls.
using vfcore;

internal static unsafe class NativeObjectMembers
{
	// Every engine object is its own run-time object.
	internal static CRTObject* Get(ref this CPRTObject obj)
	{
		fixed (CPRTObject* p = &obj)
		{
			return (CRTObject*)p;
		}
	}

	internal static bool IsValid(ref this CPRTObject obj)
	{
		return true;
	}

	internal static string GetClassName(ref this CRTObject obj)
	{
		fixed (CRTObject* p = &obj)
		{
			return NativeModule.GetClassName(p);
		}
	}

	// Without the engine no object is of a registered class.
	internal static bool QIsKindOf(ref this CRTObject obj, _GUID* classId)
	{
		return false;
	}
}
