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

	// Without the engine every object offers the sequence interface itself.
	public static unsafe void* GetSequenceInterface(void* obj)
	{
		return obj;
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

	/// <summary>Without the engine no object is an IMG title, so none has an IMG string.</summary>
	public static unsafe string GetIMGString(void* obj)
	{
		return string.Empty;
	}

	// The volume curve: a gain (1 = unchanged) maps to a slider place in 0..1 on a decibel scale
	// from -60 dB to +6 dB; silence and gains below the scale are 0, gains above it 1.
	private const double VolMinDb = -60.0;
	private const double VolMaxDb = 6.0;

	public static double VolMapTo(double v)
	{
		if (v <= 0.0)
			return 0.0;
		double place = (20.0 * System.Math.Log10(v) - VolMinDb) / (VolMaxDb - VolMinDb);
		return System.Math.Max(0.0, System.Math.Min(1.0, place));
	}

	public static double VolMapFrom(double v)
	{
		if (v <= 0.0)
			return 0.0;
		double place = System.Math.Min(1.0, v);
		return System.Math.Pow(10.0, (VolMinDb + place * (VolMaxDb - VolMinDb)) / 20.0);
	}
}
