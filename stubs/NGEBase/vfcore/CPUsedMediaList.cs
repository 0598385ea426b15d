// Stand-in for the engine's list of the media a document uses, behind 009's CUsedMediaContainer: without the engine a document uses no media.
using System;

namespace vfcore
{
	public struct CPUsedMediaList
	{
		public uint HasMedia()
		{
			return 0;
		}

		public uint GetMediaCount()
		{
			return 0;
		}

		public Guid GetMedia(uint index)
		{
			throw new ArgumentOutOfRangeException("index");
		}

		public uint ContainsMedia(Guid guid, double clipIn, double clipOut)
		{
			return 0;
		}

		public static unsafe void destroy(CPUsedMediaList* list)
		{
		}
	}
}
