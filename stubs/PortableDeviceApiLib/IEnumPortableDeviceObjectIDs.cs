// Stand-in for the Portable Devices API's object id enumerator.
namespace PortableDeviceApiLib
{
	public interface IEnumPortableDeviceObjectIDs
	{
		void Next(uint count, out string objectId, ref uint fetched);
	}
}
