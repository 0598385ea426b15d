/*
 * Holds a detail id, a solid-color brush value and a time for changing the fill color of a detail
 * in a title. Readiness depends only on the detail id and the color.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using vfcore;

[Serializable]
internal class CUpdateFillColorDetailTitleCommand : CBaseTitleCommand, IUpdateFillColorDetailTitleCommand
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
			return "\"Update Fill Color Detail\"";
		}
	}

	public override string Description
	{
		get
		{
			return "\"Update Fill Color Detail\"";
		}
	}

	public override Type GetPublicType()
	{
		return typeof(IUpdateFillColorDetailTitleCommand);
	}

	protected int? _DetailId = null;

	/// <summary>
	/// Null until Color is assigned. Assigning null again puts the command back in the
	/// uninitialized state.
	/// </summary>
	protected ISolidColorBrushParameterValue _Color = null;

	/// <summary>
	/// Not needed for readiness: a command with DetailId and Color set but no Time still reports
	/// true from OnIsInitialized.
	/// </summary>
	protected double? _Time = null;

	public CUpdateFillColorDetailTitleCommand()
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
		return _DetailId.HasValue && _Color != null;
	}

	public virtual int DetailId
	{
		set
		{
			_DetailId = value;
		}
	}

	public virtual ISolidColorBrushParameterValue Color
	{
		set
		{
			_Color = value;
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
