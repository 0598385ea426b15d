/*
 * Collects the inputs for adding a motion to a title: a list of target object ids, a motion name
 * and an operator, each set through a write-only property. OnIsInitialized treats the command as
 * ready once the operator and the motion name are set. The object id list is stored but plays no
 * part in that test.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using vfcore;

[Serializable]
internal class CAddMotionTitleCommand : CBaseTitleCommand, IAddMotionTitleCommand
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
			return "\"Add Motion\"";
		}
	}

	public override string Description
	{
		get
		{
			return "\"Add Motion\"";
		}
	}

	public override Type GetPublicType()
	{
		return typeof(IAddMotionTitleCommand);
	}

	protected System.Collections.Generic.IList<int> _ObjectIds = null;

	protected string _MotionName = null;

	protected OperatorId? _Operator = null;

	public CAddMotionTitleCommand()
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
		// Both values must be present. An empty string still passes as a motion name, because only
		// null is rejected.
		return _Operator.HasValue && _MotionName != null;
	}

	public virtual System.Collections.Generic.IList<int> ObjectIds
	{
		set
		{
			_ObjectIds = value;
		}
	}

	public virtual string MotionName
	{
		set
		{
			_MotionName = value;
		}
	}

	public virtual OperatorId Operator
	{
		set
		{
			_Operator = value;
		}
	}
}
