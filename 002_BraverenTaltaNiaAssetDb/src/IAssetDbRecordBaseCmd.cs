using System.Collections.Generic;
using Braveren.AppFramework;


namespace Braveren.TaltaNia.AssetDb
{
	/// <summary>
	/// "AppFramework Command" based interface for Record related commands.
	/// </summary>
	public interface IAssetDbRecordBaseCmd : ICommandControl
	{
		/// <summary>
		/// Commands can act on one record, through RecordId or Record, or on several, through
		/// RecordIds or Records.
		/// </summary>
		IList<uint> RecordIds { get; }
		uint RecordId { get; set; }
		IList<DbRecord> Records { get; }
		DbRecord Record { set; }
	}
}
