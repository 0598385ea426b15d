using Braveren.AppFramework;
using Braveren.AppFramework.Attributes;
using Braveren.TaltaNia.V4;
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
