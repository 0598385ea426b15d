// Stand-in for the native engine's part of the edit commands: the edit that a command's native code applies to its target object.
namespace vfcore
{
	public static class NativeEdit
	{
		/// <summary>The engine accepts an edit of any existing object.</summary>
		public static unsafe bool Apply(object command, void* target)
		{
			return target != null;
		}
	}
}
