// Stand-in for the native ATL.ATLImplementationDetails type CAtlStringMgrStaticInitializer, which the C++/CLI glue only handles by pointer.
namespace ATL.ATLImplementationDetails
{
	public struct CAtlStringMgrStaticInitializer
	{
	}
}
