/*
 * Holds an object id and a MotionTypes value naming the motions to delete from a title object.
 * Readiness requires both to be set and the motion value to be non-zero.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using vfcore;

[Serializable]
internal class CDeleteMotionTitleCommand : CBaseTitleCommand, IDeleteMotionTitleCommand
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
			return "\"Delete Motion\"";
		}
	}

	public override string Description
	{
		get
		{
			return "\"Delete Motion\"";
		}
	}

	public override Type GetPublicType()
	{
		return typeof(IDeleteMotionTitleCommand);
	}

	protected int? _ObjectId = null;

	protected MotionTypes? _Motions = null;

	public CDeleteMotionTitleCommand()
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
		// A MotionTypes value equal to 0 counts the same as unset. With ObjectId = 3 and Motions
		// set to 0, this returns false.
		return _ObjectId.HasValue && _Motions.HasValue && _Motions.Value != 0;
	}

	public virtual int ObjectId
	{
		set
		{
			_ObjectId = value;
		}
	}

	public virtual MotionTypes Motions
	{
		set
		{
			_Motions = value;
		}
	}
}
