// Stand-in for the Portable Devices API's object id enumerator over a folder's entries.
namespace PortableDeviceApiLib
{
	internal class ObjectIdEnumerator : IEnumPortableDeviceObjectIDs
	{
		private readonly string[] _ids;
		private int _next;

		public ObjectIdEnumerator(string[] ids)
		{
			_ids = ids;
		}

		public void Next(uint count, out string objectId, ref uint fetched)
		{
			objectId = _next < _ids.Length ? _ids[_next++] : null;
			fetched = objectId == null ? 0u : 1u;
		}
	}
}
