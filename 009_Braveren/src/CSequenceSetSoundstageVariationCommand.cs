/*
 * Builds a sequence command that sets a soundstage variation. The setters collect name,
 * organization, cookie, duration and variation id, and OnIsInitialized gates the edit.
 * OnDoEditSequence then passes the values to NativeSoundstageVariation.Set on the document object
 * the id points to.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
class CSequenceSetSoundstageVariationCommand : BaseSequenceCommand, ISequenceSetSoundstageVariationCommand
{
	protected string _name;
	protected string _organization;
	protected string _cookie;
	protected MTime _duration;
	protected NGID	_idVariation;

	public override bool ProvidesProgress
	{ get { return false; } }

	public override bool SubCommand
	{ get { return false; } }

	public override bool ProtectDocumentVesion
	{ get { return false; } }

	public override string Name
	{
		get { return "\"Modify Soundstage Variation in Sequence\""; } }

	public override string Description
	{ get { return "\"Modify Soundstage Variation in Sequence\""; } }

	public override Type GetPublicType()
	{ return typeof(ISequenceSetSoundstageVariationCommand); }

	public CSequenceSetSoundstageVariationCommand()
	{
		_name = "";
		_organization = "Style";
		_cookie = "";
		_duration = new MTime(0d);
		_idVariation = NGID.InvalidId;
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


	public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
	{
		return this.OnIsInitialized();
	}

	public override bool OnIsInitialized()
	{
		// The cookie starts empty and the duration at zero, so both must be set; a duration of
		// MTime(0.5) fails the lower bound, while MTime(1) passes.
		return (_idVariation != null) && (!_idVariation.IsInvalid()) &&
			!String.IsNullOrEmpty(_organization) &&
			!String.IsNullOrEmpty(_cookie) &&
			_duration.IsAssigned &&
			_duration >= new MTime(1d);
	}

	public virtual MTime Duration
	{
		set { _duration = value; }
	}

	public virtual ID VariationId
	{
		// An ID that isn't an NGID becomes null here, which OnIsInitialized rejects.
		set { _idVariation = value as NGID; }
	}

	// The variation of the sequence's document is replaced where it stands by the song with the selection and duration set.
	public override unsafe bool OnDoEditSequence(SequenceHandle* iSequence)
	{
		// The sequence pointer is not used; the target is found by the variation id's DocId and
		// ObjPath, and Set's result becomes the command's result.
		return NativeSoundstageVariation.Set(Module1.GetDocumentObject(_idVariation.DocId, _idVariation.ObjPath), _organization, _cookie, _duration, _name);
	}
}
