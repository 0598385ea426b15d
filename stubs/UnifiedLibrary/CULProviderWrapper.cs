// Stand-in for the cloud library's C++ provider wrapper: a counted reference to a provider.
using UnifiedLibrary;

internal unsafe struct CULProviderWrapper
{
    internal IULProvider* _provider;

    private Provider Provider
    {
        get { return NativeObject.From<Provider>(_provider); }
    }

    internal int ID
    {
        get { return Provider.ID; }
    }

    internal string Name
    {
        get { return Provider.Name; }
    }

    internal uint Capabilities
    {
        get { return Provider.Capabilities; }
    }

    internal int AppId
    {
        get { return Provider.AppId; }
    }
}
