/*
 * Carries a detail id and a linear-gradient brush value for giving a title detail a gradient fill.
 * Unlike the color and image variants, it takes no time and no extra entries, and OnIsInitialized
 * needs just these two values.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using vfcore;

[Serializable]
internal class CUpdateFillGradientDetailTitleCommand : CBaseTitleCommand, IUpdateFillGradientDetailTitleCommand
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
			return "\"Update Fill Gradient Detail\"";
		}
	}

	public override string Description
	{
		get
		{
			return "\"Update Fill Gradient Detail\"";
		}
	}

	public override Type GetPublicType()
	{
		return typeof(IUpdateFillGradientDetailTitleCommand);
	}

	protected int? _DetailId = null;

	/// <summary>
	/// Holds the interface reference passed to the setter. Null means no gradient has been
	/// supplied.
	/// </summary>
	protected ILinearGradientBrushParameterValue _Gradient = null;

	public CUpdateFillGradientDetailTitleCommand()
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe override bool OnCanDoEditTitle(ColorPair* iTitle)
	{
		// Passes the title pointer on to OnDoEditTitle and returns its answer.
		return OnDoEditTitle(iTitle);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool OnIsInitialized()
	{
		return _DetailId.HasValue && _Gradient != null;
	}

	public virtual int DetailId
	{
		set
		{
			_DetailId = value;
		}
	}

	public virtual ILinearGradientBrushParameterValue Gradient
	{
		set
		{
			_Gradient = value;
		}
	}
}
