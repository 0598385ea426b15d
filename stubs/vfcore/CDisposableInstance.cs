// Stand-in for the C++/CLI helpers' CDisposableInstance, the base of the managed handles that own a native object.
public abstract class CDisposableInstance
{
}
