// Stand-in for the native engine's module functions that the handles call: object validity, class names and interface look-ups.
public static class NativeModule
{
	public static unsafe bool IsValidObject(void* obj)
	{
		return obj != null;
	}

	public static unsafe bool IsObjectValid(void* obj)
	{
		return obj != null;
	}

	public static unsafe string GetClassName(void* obj)
	{
		return obj == null ? string.Empty : "CPRTObject";
	}

	// Every engine object is its own run-time object.
	public static unsafe vfcore.CRTObject* GetRTObject(vfcore.CPRTObject* obj)
	{
		return (vfcore.CRTObject*)obj;
	}

	public static unsafe void AssignPrtObject(void* target, void* source)
	{
	}

	public static unsafe void DestroyPrtObject(void* obj)
	{
	}

	public static unsafe void Delete(void* obj, ulong size)
	{
	}

	public static unsafe string GetIMGString(void* obj)
	{
		return ((long)obj).ToString("X");
	}
}
