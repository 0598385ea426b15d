// Stand-in for the cloud library's provider: one entry of the web service's provider list.
namespace UnifiedLibrary
{
    internal class Provider : NativeObject
    {
        internal int ID;
        internal string Name;
        internal uint Categories;
        internal uint Capabilities;
        internal int AppId;
        internal string WebAppUrl;
    }
}
