// Stand-in for the native vfcore filter list: without the engine it holds no filter and is not active.
namespace vfcore
{
	public struct CNGFilterList
	{
		public uint MGetFilterCount()
		{
			return 0;
		}

		public bool MGetActive()
		{
			return false;
		}
	}
}
