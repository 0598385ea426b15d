// Stand-in for the C++/CLI helpers' DisposableInstanceTracker, which keeps the managed handles that still own a native object.
using System.Collections.Generic;

public static class DisposableInstanceTracker
{
	private static readonly HashSet<object> _instances = new HashSet<object>();

	public static void AddInstance(object instance)
	{
		lock (_instances)
		{
			_instances.Add(instance);
		}
	}

	public static void RemoveInstance(object instance)
	{
		lock (_instances)
		{
			_instances.Remove(instance);
		}
	}
}
