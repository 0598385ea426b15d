/*
 * Gathers an operator, a look id and a list of object ids for applying a look to a title, through
 * write-only properties backed by nullable fields. Readiness needs only one of the operator or the
 * look id, so setting just LookId = 5 is enough.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using vfcore;

[Serializable]
internal class CApplyLookTitleCommand : CBaseTitleCommand, IApplyLookTitleCommand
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
			return "\"Apply Look\"";
		}
	}

	public override string Description
	{
		get
		{
			return "\"Apply Look\"";
		}
	}

	public override Type GetPublicType()
	{
		return typeof(IApplyLookTitleCommand);
	}

	protected OperatorId? _Operator = null;

	protected int? _LookId = null;

	protected System.Collections.Generic.IList<int> _ObjectIds = null;

	public CApplyLookTitleCommand()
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
		// Uses OR, not AND: either field alone makes the command ready, and ObjectIds is not
		// checked.
		return _Operator.HasValue || _LookId.HasValue;
	}

	public virtual OperatorId Operator
	{
		set
		{
			_Operator = value;
		}
	}

	public virtual int LookId
	{
		set
		{
			_LookId = value;
		}
	}

	public virtual System.Collections.Generic.IList<int> ObjectIds
	{
		set
		{
			_ObjectIds = value;
		}
	}
}
