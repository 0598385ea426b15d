using Braveren.AppFramework;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Base for bucket commands: initialization requires a bucket id, and _testOnly defaults to false.
/// </summary>
[Serializable]
internal abstract class CBaseDVDBucketCommand : BaseSingleObjectCommand
{
	#region member variables
	protected NGID _bucketId;

	// Optional
	protected Boolean _testOnly;
	#endregion

	#region constructors
	public CBaseDVDBucketCommand()
	{
		_testOnly = false;
	}
	#endregion

	#region override methods
	/// <summary>
	/// Always reports absolute simulation for every bucket command.
	/// </summary>
	public override Boolean OnIsSimulateAbsolute()
	{
		return true;
	}

	public virtual bool OnIsInitialized()
	{
		return _bucketId != null;
	}

	/// <summary>
	/// Ready only when the DVD project is set and the subclass's own check passes.
	/// </summary>
	public override bool IsInitialized
	{
		get { return base.IsInitialized && OnIsInitialized(); }
	}

	// The bucket is edited through its DVD project, the command's target.
	public virtual ID DVDProjectId
	{
		set { _idTargetObject = value as NGID; }
	}

	public virtual ID BucketId
	{
		set { _bucketId = value as NGID; }
	}

	public unsafe override CPNGObject* OnCanDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnDoEdit(p0, cpTarget); }
	public unsafe override CPNGObject* OnDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return NativeEdit.Apply(this, cpTarget) ? cpTarget : null; }

	#endregion

	#region protected methods
	/// <summary>
	/// Shared guard used before building command info from mandatory fields.
	/// </summary>
	public void ThrowIfNotInitialized()
	{
		if (IsInitialized == false)
		{
			throw (new InvalidOperationException("Command is not initialized properly. Set all mandatory parameters!"));
		}
	}
	#endregion
}
