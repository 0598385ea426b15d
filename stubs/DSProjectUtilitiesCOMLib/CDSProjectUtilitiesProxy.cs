// Stands in for the DSProjectUtilitiesCOMLib COM library (the disc-authoring engine's project utilities): the proxy coclass interface.
namespace DSProjectUtilitiesCOMLib
{
	public interface CDSProjectUtilitiesProxy : ICDSProjectUtilitiesProxy
	{
	}
}
