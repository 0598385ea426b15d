/*
 * Edits one soundstage variation object through the single-object command base. VariationId names
 * the target, and the other setters collect name, organization, cookie and default duration. When
 * the base resolves the target, it is cast to ImageRef and passed to
 * NativeSoundstageVariation.Set.
 */
using System;
using Braveren.TaltaNia;

[Serializable]
class CSetSoundstageVariationCommand : BaseSingleObjectCommand, ISetSoundstageVariationCommand
{
	protected string _name;
	protected string _organization;
	protected string _cookie;
	/// <summary>
	/// Starts at zero, and the check below requires at least 1.
	/// </summary>
	protected MTime _default_duration;

	public override bool ProvidesProgress
	{ get { return false; } }

	public override bool SubCommand
	{ get { return false; } }

	public override bool ProtectDocumentVesion
	{ get { return false; } }

	public override string Name
	{ get { return "\"Modify Soundstage Variation\""; } }

	public override string Description
	{ get { return "\"Modify Soundstage Variation\""; } }

	public override Type GetPublicType()
	{ return typeof(ISetSoundstageVariationCommand); }

	public CSetSoundstageVariationCommand()
	{
		_name = "";
		// The Organization setter falls back to this same "Style" value when it is given null or
		// empty.
		_organization = "Style";
		_cookie = "";
		_default_duration = new MTime(0d);
	}

	public virtual string VariationName
	{ set { _name = value; } }

	public virtual string Organization
	{
		set
		{
			// set to default if no string is passed in
			if (String.IsNullOrEmpty(value))
			{
				value = "Style";
			}
			_organization = value;
		}
	}

	public virtual string SelectionCookie
	{ set { _cookie = value; } }

	// The variation is the target object of the edit.
	public virtual ID VariationId
	{ set { _idTargetObject = value as NGID; } }

	public virtual MTime DefaultDuration
	{ set { _default_duration = value; } }

	public override bool IsInitialized
	{ get { return base.IsInitialized && OnIsInitialized(); } }

	public virtual unsafe bool OnDoEditSoundstageVariation(ImageRef* iNGSoundstageVariation)
	{
		return NativeSoundstageVariation.Set(iNGSoundstageVariation, _organization, _cookie, _default_duration, _name);
	}

	// The target object resolved by BaseSingleObjectCommand is handed on as this level's native type.
	public unsafe override CPNGObject* OnCanDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnCanDoEditSoundstageVariation((ImageRef*)cpTarget) ? cpTarget : null; }
	/// <summary>
	/// Returns the target pointer when the edit succeeds and null when it fails, so the base sees
	/// failure as a null result.
	/// </summary>
	public unsafe override CPNGObject* OnDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnDoEditSoundstageVariation((ImageRef*)cpTarget) ? cpTarget : null; }

	public override bool OnIsSimulateAbsolute()
	{
		return true;
	}

	public virtual unsafe bool OnCanDoEditSoundstageVariation(ImageRef* iNGSoundstageVariation)
	{
		return this.OnIsInitialized();
	}

	public virtual bool OnIsInitialized()
	{
		// There is no target-id check here, since the target lives in the base; the cookie must be
		// set, and DefaultDuration must be raised from zero to at least MTime(1).
		return !String.IsNullOrEmpty(_organization) &&
			!String.IsNullOrEmpty(_cookie) &&
			_default_duration.IsAssigned &&
			_default_duration >= new MTime(1d);
	}
}
