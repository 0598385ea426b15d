/*
 * Collects a detail id, a parameter name, a keyframe time and an enabled flag for turning one
 * keyframe on or off in a title detail. Each value is written through its own setter, and
 * OnIsInitialized returns true only after all four have been assigned.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using vfcore;

[Serializable]
internal class CDetailSetKeyframeEnabledCommand : CBaseTitleCommand, IDetailSetKeyframeEnabledCommand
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
			return "\"Set keyframe enable\"";
		}
	}

	public override string Description
	{
		get
		{
			return "\"Set keyframe enable\"";
		}
	}

	public override Type GetPublicType()
	{
		return typeof(IDetailSetKeyframeEnabledCommand);
	}

	protected string _ParameterName = null;

	protected int? _DetailId = null;

	/// <summary>
	/// A nullable bool gives three states: unset, true or false. Setting false still counts as
	/// initialized.
	/// </summary>
	protected bool? _IsKeyframeEnable = null;

	protected double? _Time = null;

	public CDetailSetKeyframeEnabledCommand()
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
		return _DetailId.HasValue && _ParameterName != null && _IsKeyframeEnable.HasValue && _Time.HasValue;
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

	public virtual bool IsKeyframeEnable
	{
		// The incoming bool is marshalled as a single byte, matching the one-byte returns on the
		// flag getters.
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			_IsKeyframeEnable = value;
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
