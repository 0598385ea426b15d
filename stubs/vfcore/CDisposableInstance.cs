// Stand-in for the C++/CLI helpers' CDisposableInstance, the base of the managed handles that own a native object.
public abstract class CDisposableInstance
{
	/// <summary>
	/// The stand-in base owns no native object of its own; a handle overrides this to free its object.
	/// </summary>
	public virtual void Dispose()
	{
	}
}
