// Stands in for the Windows API Code Pack's ShellProperty<T>: one property value.
namespace Microsoft.WindowsAPICodePack.Shell
{
	public class ShellProperty<T>
	{
		internal ShellProperty(T value)
		{
			Value = value;
		}

		public T Value { get; private set; }
	}
}
