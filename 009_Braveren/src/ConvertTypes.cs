using Braveren.TaltaNia;

/// <summary>
/// Conversions between the engine's native values and the program's types that this assembly's
/// glue calls.
/// </summary>
public class ConvertTypes
{
	/// <summary>
	/// The engine numbers its change kinds as the program does (None, Added, Deleted, Modified,
	/// DependentModified, ChildParentModification).
	/// </summary>
	public static ObjectChangeType Convert(eObjectChangeType changeType)
	{
		return (ObjectChangeType)(int)changeType;
	}
}
