/*
 * Describes setting one named parameter of a title detail to a TitlerValue at a given time,
 * together with a group id. OnIsInitialized requires all five inputs: detail id, parameter name,
 * value, time and group id. The values arrive through write-only setters and stay null until set.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using vfcore;

[Serializable]
internal class CUpdateDetailTitleCommand : CBaseTitleCommand, IUpdateDetailTitleCommand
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
			return "\"Update Detail\"";
		}
	}

	public override string Description
	{
		get
		{
			return "\"Update Detail\"";
		}
	}

	public override Type GetPublicType()
	{
		return typeof(IUpdateDetailTitleCommand);
	}

	protected int? _DetailId = null;

	protected string _ParameterName = null;

	/// <summary>
	/// A reference type, so its unset state is plain null rather than an empty nullable wrapper.
	/// </summary>
	protected TitlerValue _ParameterValue = null;

	protected double? _Time = null;

	protected int? _GroupID = null;

	public CUpdateDetailTitleCommand()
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
		// One missing input, for example GroupID, makes the whole command report false.
		return _DetailId.HasValue && _ParameterValue != null && _ParameterName != null && _Time.HasValue && _GroupID.HasValue;
	}

	public virtual int DetailId
	{
		set
		{
			_DetailId = value;
		}
	}

	public virtual string ParameterName
	{
		set
		{
			_ParameterName = value;
		}
	}

	public virtual TitlerValue ParameterValue
	{
		set
		{
			_ParameterValue = value;
		}
	}

	public virtual double Time
	{
		set
		{
			_Time = value;
		}
	}

	public virtual int GroupID
	{
		set
		{
			_GroupID = value;
		}
	}
}
