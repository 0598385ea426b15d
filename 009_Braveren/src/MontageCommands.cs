/*
 * Defines montage commands on the montage command base, each with write-only setters whose values
 * land in nullable or reference fields left null until set. OnIsInitialized reports whether every
 * required value has been supplied. The input commands answer the can-do query with the result of
 * OnDoEditMontage on the same scene. All but one are top-level commands with no progress; the
 * prepare-for-editing command is a sub-command that protects the document version and needs no
 * input.
 */
using System;
using System.Collections.Generic;
using Braveren.TaltaNia;

/// <summary>

/// SetInputCommand will set the original parameters of an input

/// </summary>
[Serializable]
class CMontageSetInputCommand : CBaseMontageCommand, IMontageSetInputCommand
{
	/// <summary>
	/// Null until SetInsertInfo is called; OnIsInitialized needs it.
	/// </summary>
	protected object	_insertInfo = null;
	/// <summary>
	/// Null marks an input id that hasn't been set; assigning any int, including zero or a
	/// negative, counts as set.
	/// </summary>
	protected int? _inputId = null;

	public override bool ProvidesProgress
	{ get { return false; } }

	public override bool SubCommand
	{ get { return false; } }

	public override bool ProtectDocumentVesion
	{ get { return false; } }

	/// <summary>
	/// Name and Description return text that includes the surrounding double quotes.
	/// </summary>
	public override string Name
	{ get { return "\"Set Input\""; } }

	public override string Description
	{ get { return "\"Set Input\""; } }

	public override Type GetPublicType()
	{ return typeof(IMontageSetInputCommand); }

	public CMontageSetInputCommand()
	{
	}

	public  virtual int InputId
	{ set { _inputId = value; } }

	/// <summary>
	/// Both overloads store into the same field, so a later call replaces an earlier one of either
	/// kind; each reports true.
	/// </summary>
	public virtual bool SetInsertInfo(RecordInsertInfo info)
	{
		_insertInfo = info;
		return true;
	}

	public virtual bool SetInsertInfo(SceneInsertInfo info)
	{
		_insertInfo = info;
		return true;
	}

	public override unsafe bool OnCanDoEditMontage(ColorPair* iScene)
	{
		// The can-do answer is whatever OnDoEditMontage returns for this scene.
		return this.OnDoEditMontage (iScene);
	}

	public override bool OnIsInitialized()
	{
		// Needs insert info from either overload and an input id; the order of the calls doesn't
		// matter.
		return (_insertInfo != null) && _inputId.HasValue;
	}
}

/// <summary>

/// Clears the original parameters of an input

/// </summary>
[Serializable]
class CMontageClearInputCommand : CBaseMontageCommand, IMontageClearInputCommand
{
	protected int? _inputId = null;

	public override bool ProvidesProgress
	{ get { return false; } }

	public override bool SubCommand
	{ get { return false; } }

	public override bool ProtectDocumentVesion
	{ get { return false; } }

	public override string Name
	{ get { return "\"Clear Input\""; } }

	public override string Description
	{ get { return "\"Clear Input\""; } }

	public override Type GetPublicType()
	{ return typeof(IMontageClearInputCommand); }

	public CMontageClearInputCommand()
	{
	}

	public virtual int InputId
	{ set { _inputId = value; } }

	public override unsafe bool OnCanDoEditMontage(ColorPair* iScene)
	{
		return this.OnDoEditMontage(iScene);
	}

	public override bool OnIsInitialized()
	{
		// Only the input id is required.
		return _inputId.HasValue;
	}
}

/// <summary>

/// Shift Input in Time

/// </summary>
[Serializable]
class CMontageShiftInputCommand : CBaseMontageCommand, IMontageShiftInputCommand
{
	protected int? _inputId = null;
	/// <summary>
	/// Stays null until TimeShift receives an assigned MTime.
	/// </summary>
	protected MTime? _timeShift = null;

	public override bool ProvidesProgress
	{ get { return false; } }

	public override bool SubCommand
	{ get { return false; } }

	public override bool ProtectDocumentVesion
	{ get { return false; } }

	public override string Name
	{ get { return "\"Shift Input\""; } }

	public override string Description
	{ get { return "\"Shift Input\""; } }

	public override Type GetPublicType()
	{ return typeof(IMontageShiftInputCommand); }

	public CMontageShiftInputCommand()
	{
	}

	public virtual int InputId
	{ set { _inputId = value; } }

	/// <summary>
	/// An unassigned MTime is ignored, leaving any earlier shift in place, or null so that
	/// OnIsInitialized stays false.
	/// </summary>
	public virtual MTime	TimeShift
	{ set { if (value.IsAssigned) _timeShift = value; } }


	public override unsafe bool OnCanDoEditMontage(ColorPair* iScene)
	{
		return this.OnDoEditMontage(iScene);
	}

	public override bool OnIsInitialized()
	{
		// Both the shift and the input id must be set; a zero shift still counts.
		return _timeShift.HasValue && _inputId.HasValue;
	}
}

[Serializable]
class CMontageMuteAudioInputCommand : CBaseMontageCommand, IMontageMuteAudioInputCommand
{
	protected int? _inputId = null;
	/// <summary>
	/// Null means no mute choice yet; false is a real choice, so setting Mute to false still
	/// satisfies OnIsInitialized.
	/// </summary>
	protected bool? _mute = null;

	public override bool ProvidesProgress
	{ get { return false; } }

	public override bool SubCommand
	{ get { return false; } }

	public override bool ProtectDocumentVesion
	{ get { return false; } }

	public override string Name
	{ get { return "\"Mute Audio Input\""; } }

	public override string Description
	{ get { return "\"Mute Audio Input\""; } }

	public override Type GetPublicType()
	{ return typeof(IMontageMuteAudioInputCommand); }

	public CMontageMuteAudioInputCommand()
	{
	}

	public virtual int InputId
	{ set { _inputId = value; } }

	public virtual bool Mute
	{ set { _mute = value; } }


	public override unsafe bool OnCanDoEditMontage(ColorPair* iScene)
	{
		return this.OnDoEditMontage(iScene);
	}

	public override bool OnIsInitialized()
	{
		return _mute.HasValue && _inputId.HasValue;
	}
}

[Serializable]
class CMontageSetFiltersInputCommand : CBaseMontageCommand, IMontageSetFiltersInputCommand
{
	protected int? _inputId = null;
	/// <summary>
	/// Any non-null list, even an empty one, satisfies OnIsInitialized; the list is stored as
	/// given, not copied.
	/// </summary>
	protected IList<IOperatorProperty>	_filterprops = null;

	public override bool ProvidesProgress
	{ get { return false; } }

	public override bool SubCommand
	{ get { return false; } }

	public override bool ProtectDocumentVesion
	{ get { return false; } }

	public override string Name
	{ get { return "\"Set Input Filters\""; } }

	public override string Description
	{ get { return "\"Set Input Filters\""; } }

	/// <summary>
	/// Returns the public interface, like the other commands.
	/// </summary>
	public override Type GetPublicType()
	{ return typeof(IMontageSetFiltersInputCommand); }

	public CMontageSetFiltersInputCommand()
	{
	}

	public virtual int InputId
	{ set { _inputId = value; } }

	public virtual IList<IOperatorProperty>	FilterProperties
	{ set { _filterprops = value; } }

	public override unsafe bool OnCanDoEditMontage(ColorPair* iScene)
	{
		return this.OnDoEditMontage(iScene);
	}

	public override bool OnIsInitialized()
	{
		return (_filterprops != null) && _inputId.HasValue;
	}
}

/// <summary>

/// Set Montage Sections

/// </summary>
[Serializable]
class CMontageSetSectionsCommand : CBaseMontageCommand, IMontageSetSectionsCommand
{
	protected MTime[] _Times = null;
	protected MTime? _MarkIn = null;
	protected MTime? _MarkOut = null;

	public override bool ProvidesProgress
	{ get { return false; } }

	public override bool SubCommand
	{ get { return false; } }

	public override bool ProtectDocumentVesion
	{ get { return false; } }

	public override string Name
	{ get { return "\"Set Montage Sections\""; } }

	public override string Description
	{ get { return "\"Set Montage Sections\""; } }

	public override Type GetPublicType()
	{ return typeof(IMontageSetSectionsCommand); }

	/// <summary>
	/// This command leaves OnCanDoEditMontage to the base.
	/// </summary>
	public CMontageSetSectionsCommand()
	{
	}

	/// <summary>
	/// The array is kept by reference, so later changes to it by the caller show through.
	/// </summary>
	public virtual MTime[] Times
	{ set { _Times = value; } }

	public virtual MTime MarkIn
	{ set { _MarkIn = value; } }

	public virtual MTime MarkOut
	{ set { _MarkOut = value; } }

	public override bool OnIsInitialized()
	{
		// Times, MarkIn and MarkOut are all required; an empty Times array counts as set, and no
		// ordering between the marks is checked here.
		return _MarkIn.HasValue &&
			_MarkOut.HasValue &&
			_Times != null;
	}
}

/// <summary>

/// Prepare montage for editing
/// </summary>
[Serializable]
class CMontagePrepareForEditingCommand : CBaseMontageCommand, IMontagePrepareForEditingCommand
{

	public override bool ProvidesProgress
	{ get { return false; } }

	/// <summary>
	/// Unlike the other commands here, this one runs as a sub-command and protects the document
	/// version.
	/// </summary>
	public override bool SubCommand
	{ get { return true; } }

	public override bool ProtectDocumentVesion
	{ get { return true; } }

	public override string Name
	{ get { return "\"Prepare montage for editing\""; } }

	public override string Description
	{ get { return "\"Prepare montage for editing\""; } }

	public override Type GetPublicType()
	{ return typeof(IMontagePrepareForEditingCommand); }

	public CMontagePrepareForEditingCommand()
	{
	}

	public override bool OnIsInitialized()
	{
		// There is nothing to collect, so the command is ready as soon as it is built.
		return true;
	}
}
