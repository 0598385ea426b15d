/*
 * Holds the detail type for an add-detail edit on a title, and reports itself ready once that type
 * is set. The three flag properties return false, and the can-edit check returns whatever
 * OnDoEditTitle returns.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using vfcore;

[Serializable]
internal class CAddDetailTitleCommand : CBaseTitleCommand, IAddDetailTitleCommand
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
			return "\"Add Detail\"";
		}
	}

	public override string Description
	{
		get
		{
			return "\"Add Detail\"";
		}
	}

	public override Type GetPublicType()
	{
		return typeof(IAddDetailTitleCommand);
	}

	/// <summary>
	/// Nullable so that an unset type can be told apart from any real DetailTypes value.
	/// OnIsInitialized reads only HasValue.
	/// </summary>
	protected DetailTypes? _DetailType = null;

	public CAddDetailTitleCommand()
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
		return _DetailType.HasValue;
	}

	public virtual DetailTypes DetailType
	{
		set
		{
			_DetailType = value;
		}
	}
}
