// Stand-in for the native side of ngoFilterList: the engine's filter list of the object.
using vfcore;

unsafe partial class ngoFilterList
{
	private CNGFilterList* GetCNGFilterList()
	{
		return (CNGFilterList*)_pObj.GetRtObject();
	}
}
