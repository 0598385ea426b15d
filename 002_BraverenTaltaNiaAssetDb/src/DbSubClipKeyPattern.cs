
/*
 * Search key for a sub-record by its super record's id and a time offset.
 */
namespace Braveren.TaltaNia.AssetDb
{
	public class DbSubClipKeyPattern : DbRecordKeyPattern
	{
		public uint SuperRecordId { get; set; }
		public MTime Offset { get; set; }
	}
}
