// Stand-in for the native vfcore type MetricPair (the smart collection's native object), which the C++/CLI glue only handles by pointer.
using System.Collections.Generic;

namespace vfcore
{
	public struct MetricPair
	{
		/// <summary>
		/// The stand-in collection holds no tracks, so clearing it always succeeds.
		/// </summary>
		public bool RemoveAllTracks()
		{
			return true;
		}

		/// <summary>
		/// False for any index, as the stand-in collection has no track at any index.
		/// </summary>
		public bool RemoveTracksByIndices(List<uint> indices)
		{
			return indices == null || indices.Count == 0;
		}
	}
}
