using System.Collections.Generic;
using Braveren.AppFramework;	//	define in braveren.appframework.exe


namespace Braveren.TaltaNia.AssetDb
{
	// AssetDb "AddRecord" command interface.
	public interface IAssetDbCommitRecordCmd : ICommandControl
	{
		/// <summary>
		/// The record to be added or saved when the command runs.
		/// </summary>
		DbRecord Record { get; set; }
	}

	// AssetDb "IAssetDbRecordReplaceTagCmd" command interface.
	public interface IAssetDbRecordReplaceTagCmd : IAssetDbRecordBaseCmd
	{
		/// <summary>
		/// The tag class the command works on, as a class id from SystemTagsClass.
		/// </summary>
		string SysTagClassId { get; set; }
		string Tag { get; set; }
		string NewTag { get; set; }
	}

	// AssetDb "IAssetDbRecordSetCommentCmd" command interface.
	public interface IAssetDbRecordSetCommentCmd : IAssetDbRecordBaseCmd
	{
		string Comment { set; }
	}

	// AssetDb "IAssetDbRecordSetRatingCmd" command interface.
	public interface IAssetDbRecordSetRatingCmd : IAssetDbRecordBaseCmd
	{
		int Rating { set; }
	}

	// AssetDb "IAssetDbRecordSetTitleCmd" command interface.
	public interface IAssetDbRecordSetTitleCmd : IAssetDbRecordBaseCmd
	{
		string Title { set; }
	}

	// AssetDb "IAssetDbRemoveRecordCmd" command interface.
	public interface IAssetDbRemoveRecordCmd : IAssetDbRecordBaseCmd
	{
		/// <summary>
		/// When true, the command deletes the files on disk as well as the records.
		/// </summary>
		bool DeleteFiles { get; set; }
	}

	// AssetDb "IAssetDbTagBaseCmd" command interface.
	public interface IAssetDbTagBaseCmd : ICommandControl
	{
		string SysTagClassId { get; set; }
		string Tag { get; set; }
	}

	// AssetDb "IAssetDbTagsBaseCmd" command interface.
	public interface IAssetDbTagsBaseCmd : ICommandControl
	{
		string SysTagClassId { get; set; }
		IList<string> Tags { get; set; }
	}

	// AssetDb "AddTagHeirarchyCmd" command interface.
	public interface IAssetDbAddTagPathCmd : IAssetDbTagBaseCmd
	{
		/// <summary>
		/// The character used to split Tag into a path of nested tags.
		/// </summary>
		char PathSeparator { set; }
	}

	// AssetDb "RenameTagCmd" command interface.
	public interface IAssetDbRenameTagCmd : IAssetDbTagBaseCmd
	{
		string NewTag { get; set; }
	}

	// AssetDb "SplitSubClipCmd" command interface.
	public interface IAssetDbSplitSubClipCmd : IAssetDbRecordBaseCmd
	{
		MTime SplitTime { set; }
		/// <summary>
		/// The new sub-clip created by the split, read after the command has run.
		/// </summary>
		DbSubRecord NewRecord { get; }
	}

	// AssetDb "AddTagCmd" command interface.
	public interface IAssetDbAddTagCmd : IAssetDbTagBaseCmd
	{
	}

	// AssetDb "DeleteTagsCmd" command interface.
	public interface IAssetDbDeleteTagsCmd : IAssetDbTagsBaseCmd
	{
	}

	// AssetDb "RecordAddTagsCmd" command interface.
	public interface IAssetDbRecordAddTagsCmd : IAssetDbRecordBaseCmd, IAssetDbTagsBaseCmd
	{
	}

	// AssetDb "RecordRemoveTagsCmd" command interface.
	public interface IAssetDbRecordRemoveTagsCmd : IAssetDbRecordBaseCmd, IAssetDbTagsBaseCmd
	{
	}

	// AssetDb "PurgeCmd" command interface.
	public interface IAssetDbPurgeCmd : ICommandControl
	{
	}

	// AssetDb "CombineSubClipsCmd" command interface.
	public interface IAssetDbCombineSubClipsCmd : IAssetDbRecordBaseCmd
	{
	}
}
