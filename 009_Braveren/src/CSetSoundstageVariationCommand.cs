using System;
using Braveren.TaltaNia;

[Serializable]
class CSetSoundstageVariationCommand : BaseSingleObjectCommand, ISetSoundstageVariationCommand
{
	/// <summary>
	/// The name is not part of the initialization check, so an empty name is allowed.
	/// </summary>
	protected string _name;
	protected string _organization;
	protected string _cookie;
	/// <summary>
	/// Only the constructor sets this, to zero, and the check below requires at least 1, so this
	/// command never reports itself initialized.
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
		_organization = "Style";
		_cookie = "";
		_default_duration = new MTime(0d);
	}

	public virtual string VariationName
	{ set { _name = value; } }

	/// <summary>
	/// Null or empty input falls back to "Style", so the organization can never be empty.
	/// </summary>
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

	public override bool OnIsSimulateAbsolute()
	{
		return true;
	}

	public virtual unsafe bool OnCanDoEditSoundstageVariation(ImageRef* iNGSoundstageVariation)
	{
		return this.OnIsInitialized();
	}

	/// <summary>
	/// Needs a non-empty cookie and a duration that is assigned and at least 1.
	/// </summary>
	public virtual bool OnIsInitialized()
	{
		return !String.IsNullOrEmpty(_organization) &&
			!String.IsNullOrEmpty(_cookie) &&
			_default_duration.IsAssigned &&
			_default_duration >= new MTime(1d);
	}
}
