using Braveren.TaltaNia;

/// <summary>
/// Conversions between the engine's native values and the program's types that this assembly's
/// glue calls.
/// </summary>
public class ConvertTypes
{
	/// <summary>
	/// The engine keeps a source's volume as the volume commands set it, on the wrapper's scale.
	/// </summary>
	public static double ConvertVolumeToWrapper(double volume)
	{
		return volume;
	}

	/// <summary>
	/// A trim value of the engine: the edge in its two top bits (see ConvertTrimPosition), the trim
	/// kind below them, numbered as the program's TrimType.
	/// </summary>
	public static TrimType ConvertTrimType(uint trimValue)
	{
		return (TrimType)(trimValue & ~0xC0000000u);
	}

	public static TrimPosition ConvertTrimPosition(uint dwTrimPosition)
	{
		// The top bit is tested before bit 30, so a value with both set, such as 0xC0000000,
		// yields the start (in) edge.
		if ((dwTrimPosition & 0x80000000u) != 0u)
		{
			return TrimPosition.In;
		}
		if ((dwTrimPosition & 0x40000000u) != 0u)
		{
			return TrimPosition.Out;
		}
		return TrimPosition.None;
	}

	/// <summary>
	/// The engine numbers its change kinds as the program does (None, Added, Deleted, Modified,
	/// DependentModified, ChildParentModification).
	/// </summary>
	public static ObjectChangeType Convert(eObjectChangeType changeType)
	{
		return (ObjectChangeType)(int)changeType;
	}
}
