/*
 * Stores the detail id, parameter name and time that pick out one keyframe to delete from a title
 * detail, each behind a write-only setter. OnIsInitialized returns true only when all three are
 * present.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using vfcore;

[Serializable]
internal class CDetailDeleteKeyframeCommand : CBaseTitleCommand, IDetailDeleteKeyframeCommand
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
			return "\"Delete keyframe\"";
		}
	}

	public override string Description
	{
		get
		{
			return "\"Delete keyframe\"";
		}
	}

	public override Type GetPublicType()
	{
		return typeof(IDetailDeleteKeyframeCommand);
	}

	protected string _ParameterName = null;

	protected int? _DetailId = null;

	/// <summary>
	/// Nullable so that a time of 0.0 is a valid setting and still differs from an unset time.
	/// </summary>
	protected double? _Time = null;

	public CDetailDeleteKeyframeCommand()
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe override bool OnCanDoEditTitle(ColorPair* iTitle)
	{
		// Hands the same title pointer to OnDoEditTitle and returns its result unchanged.
		return OnDoEditTitle(iTitle);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool OnIsInitialized()
	{
		return _DetailId.HasValue && _ParameterName != null && _Time.HasValue;
	}

	public virtual string ParameterName
	{
		set
		{
			_ParameterName = value;
		}
	}

	public virtual int DetailId
	{
		set
		{
			_DetailId = value;
		}
	}

	public virtual double Time
	{
		set
		{
			_Time = value;
		}
	}
}
