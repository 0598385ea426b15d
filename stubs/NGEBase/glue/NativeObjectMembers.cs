// Stand-in for the members of the native run-time object classes (CPRTObject, CRTObject) that the S_iaf_NGEBase glue calls.
using vfcore;

internal static unsafe class NativeObjectMembers
{
	internal static CRTObject* Get(ref this CPRTObject obj)
	{
		fixed (CPRTObject* p = &obj)
		{
			return NativeModule.GetRTObject(p);
		}
	}

	internal static bool IsValid(ref this CPRTObject obj)
	{
		fixed (CPRTObject* p = &obj)
		{
			return NativeModule.IsValidObject(p);
		}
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
