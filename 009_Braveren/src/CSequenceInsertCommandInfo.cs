/*
 * Carries the result of an insert command: the base command info plus the IDs the insert added,
 * which callers read as an array.
 */
using System;
using System.Collections.Generic;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.AppFramework;

/// <summary>
/// Insert Command info
/// </summary>
internal class CSequenceInsertCommandInfo : CommandInfo, ISequenceInsertCommandInfo
{
	public CSequenceInsertCommandInfo(Type type, bool success, long uniqueid
		, bool bSimulate, CommandExecutionMode execMode
		, List<ID> insertedIds)
		: base(type, success, uniqueid, bSimulate, execMode, null)
	{
		// InsertRange throws on a null list, and duplicates are kept as given.
		_insertedIds.InsertRange(0, insertedIds); //添加
	}
	/// <summary>
	/// insert ID list
	/// </summary>
	public virtual ID[] InsertedClips
	{
		// A new array is returned on each read, so callers cannot change the stored list.
		get { return _insertedIds.ToArray(); }
	}

	#region Variables
	readonly List<ID> _insertedIds = new List<ID>();	//所有添加到序列中的ID
	#endregion
}
