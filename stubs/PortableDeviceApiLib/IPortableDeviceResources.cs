// Stand-in for the Portable Devices API's resource access (an object's data and thumbnail).
namespace PortableDeviceApiLib
{
	public interface IPortableDeviceResources
	{
		void GetStream(string objectId, ref _tagpropertykey key, uint mode, ref uint optimalBufferSize, out IStream stream);
	}
}
