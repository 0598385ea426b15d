/*
 * Holds a detail id, a look id and the id of the detail to insert after, for reordering details in
 * a title. OnIsInitialized returns true only when all three ids are set, and the flag properties
 * return fixed false values.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using vfcore;

[Serializable]
internal class CReorderDetailTitleCommand : CBaseTitleCommand, IReorderDetailTitleCommand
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
			return "\"Reorder Detail\"";
		}
	}

	public override string Description
	{
		get
		{
			return "\"Reorder Detail\"";
		}
	}

	public override Type GetPublicType()
	{
		return typeof(IReorderDetailTitleCommand);
	}

	protected int? _DetailId = null;

	protected int? _LookId = null;

	/// <summary>
	/// Must be set explicitly like the other two ids. Leaving it null makes the command
	/// uninitialized, even when the other two ids are present.
	/// </summary>
	protected int? _InsertAfterDetailId = null;

	public CReorderDetailTitleCommand()
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe override bool OnCanDoEditTitle(ColorPair* iTitle)
	{
		// Delegates to OnDoEditTitle with the same pointer and returns its answer.
		return OnDoEditTitle(iTitle);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool OnIsInitialized()
	{
		return _DetailId.HasValue && _LookId.HasValue && _InsertAfterDetailId.HasValue;
	}

	public virtual int DetailId
	{
		set
		{
			_DetailId = value;
		}
	}

	public virtual int LookId
	{
		set
		{
			_LookId = value;
		}
	}

	public virtual int InsertAfterDetailId
	{
		set
		{
			_InsertAfterDetailId = value;
		}
	}
}
