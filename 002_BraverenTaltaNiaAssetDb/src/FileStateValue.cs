namespace Braveren.TaltaNia.AssetDb
{
	/// <summary>
	/// The file states a record's status flags are tested against.
	/// </summary>
	public static class FileStateValue
	{
		/// <summary>
		/// The record stands for a folder, not a media file.
		/// </summary>
		public const DbRecordStatusFlags FsvFolder = DbRecordStatusFlags.Folder;
	}
}
