/*
 * Gathers timing changes for one title object: a delta, start and end times, start times and
 * durations for the open and close motions, a body motion duration, and a list of ILayerTimeChange
 * entries. Each value sits in a nullable field or a null reference until its setter runs. Only
 * ObjectId is required by OnIsInitialized, so every timing value is optional.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using vfcore;

[Serializable]
internal class CSetLayerTimesTitleCommand : CBaseTitleCommand, ISetLayerTimesTitleCommand
{
	public override bool ProvidesProgress
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return default(bool);
		}
	}

	public override bool SubCommand
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return default(bool);
		}
	}

	public override bool ProtectDocumentVesion
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return default(bool);
		}
	}

	public override string Name
	{
		get
		{
			return "\"Set Layer Times\"";
		}
	}

	public override string Description
	{
		get
		{
			return "\"Set Layer Times\"";
		}
	}

	public override Type GetPublicType()
	{
		return typeof(ISetLayerTimesTitleCommand);
	}

	protected int? _ObjectId = null;

	/// <summary>
	/// Each double? below stays null when its setter is not called, which keeps a supplied 0.0
	/// separate from an absent value.
	/// </summary>
	protected double? _DeltaTime = null;

	protected double? _StartTime = null;

	protected double? _EndTime = null;

	protected double? _BodyMotionDuration = null;

	protected double? _OpenMotionStartTime = null;

	protected double? _OpenMotionDuration = null;

	protected double? _CloseMotionStartTime = null;

	protected double? _CloseMotionDuration = null;

	/// <summary>
	/// Stored as passed in. A null list and an empty list are both accepted, since the readiness
	/// check ignores this field.
	/// </summary>
	protected System.Collections.Generic.IList<ILayerTimeChange> _LayerTimeChanges = null;

	public CSetLayerTimesTitleCommand()
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe override bool OnCanDoEditTitle(ColorPair* iTitle)
	{
		return OnDoEditTitle(iTitle);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool OnIsInitialized()
	{
		// With only ObjectId = 2 assigned and no times at all, this already returns true.
		return _ObjectId.HasValue;
	}

	public virtual int ObjectId
	{
		set
		{
			_ObjectId = value;
		}
	}

	public virtual double DeltaTime
	{
		set
		{
			_DeltaTime = value;
		}
	}

	public virtual double StartTime
	{
		set
		{
			_StartTime = value;
		}
	}

	public virtual double EndTime
	{
		set
		{
			_EndTime = value;
		}
	}

	public virtual double BodyMotionDuration
	{
		set
		{
			_BodyMotionDuration = value;
		}
	}

	public virtual double OpenMotionStartTime
	{
		set
		{
			_OpenMotionStartTime = value;
		}
	}

	public virtual double OpenMotionDuration
	{
		set
		{
			_OpenMotionDuration = value;
		}
	}

	public virtual double CloseMotionStartTime
	{
		set
		{
			_CloseMotionStartTime = value;
		}
	}

	public virtual double CloseMotionDuration
	{
		set
		{
			_CloseMotionDuration = value;
		}
	}

	public virtual System.Collections.Generic.IList<ILayerTimeChange> LayerTimeChanges
	{
		set
		{
			_LayerTimeChanges = value;
		}
	}
}
