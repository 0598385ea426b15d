/*
 * Carries the id of the detail to remove from a title, and counts as initialized once that id has
 * been set. Each flag property returns false, and the can-edit check returns the result of
 * OnDoEditTitle.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using vfcore;

[Serializable]
internal class CDeleteDetailTitleCommand : CBaseTitleCommand, IDeleteDetailTitleCommand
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
			return "\"Delete Detail\"";
		}
	}

	public override string Description
	{
		get
		{
			return "\"Delete Detail\"";
		}
	}

	public override Type GetPublicType()
	{
		return typeof(IDeleteDetailTitleCommand);
	}

	/// <summary>
	/// Null until DetailId is assigned. Any int, including 0 or a negative id, makes HasValue true.
	/// </summary>
	protected int? _DetailId = null;

	public CDeleteDetailTitleCommand()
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
		return _DetailId.HasValue;
	}

	public virtual int DetailId
	{
		set
		{
			_DetailId = value;
		}
	}
}
