namespace Braveren.TaltaNia.AssetDb
{
	/// <summary>
	/// "AppFramework Command" based interface for command type information sharing.
	/// </summary>
	public interface IAssetDbRemoveRecordCommandInfo : Braveren.AppFramework.ICommandInfo
	{
		/// <summary>
		/// Files that could not be deleted, and whether the user stopped the remove operation.
		/// </summary>
		string[] NotDeletedFiles { get; }
		string CurrentRecordName { get; }
		bool IsCanceled { get; set; }
	}
	
}
