/*
 * Defines the static-source commands for sequences. CStaticSourceHelper looks up a source's bytes
 * through Module1. The abstract base keeps the sub-command flag and the track and clip indexes
 * that callers set before use. The add, replace and delete commands only store their id and, for
 * add and replace, a text payload. None of them reports progress or protects the document version,
 * and each answers GetPublicType with its own interface.
 */
using System;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
class CStaticSourceHelper : IStaticSourceHelper
{
    public CStaticSourceHelper()
        : base()
    {
    }

    public virtual String Description
    {
        get
        {
            return "CStaticSourceHelper";
        }
    }

    /// <summary>
    /// The data of the static source with this id, as the engine keeps it; null for an unknown id.
    /// </summary>
    public virtual byte[] GetStaticSource(Guid id)
    {
        return Module1.GetStaticSource(id);
    }
}

[Serializable]
abstract class SequenceStaticSourceBase : BaseSequenceCommand, ISequenceStaticSourceBase
{
    /// <summary>
    /// Set only through the explicit ISequenceStaticSourceBase.SubCommand setter; the concrete
    /// commands read it back through their SubCommand override.
    /// </summary>
    protected Boolean _IsSub;
    protected uint    _TrackIndex;
    protected uint    _ClipIndex;

    public SequenceStaticSourceBase() : base()
    {
        _IsSub = false;
    }

    /// <summary>
    /// Answers the can-edit question by calling OnDoEditSequence and returning its result, so the
    /// check and the edit give the same answer.
    /// </summary>
    public override unsafe Boolean OnCanDoEditSequence(SequenceHandle* iSequence)
    {
        return OnDoEditSequence(iSequence);
    }

    public override Boolean OnIsInitialized()
    {
        return true;
    }

    /// <summary>
    /// Write-only and explicit, so it can be reached only through the interface; the concrete
    /// commands expose the value read-only through their own SubCommand.
    /// </summary>
    Boolean ISequenceStaticSourceBase.SubCommand
    {
        set { _IsSub = value; }
    }

    public virtual uint TrackIndex
    {
        set { _TrackIndex = value; }
    }

    public virtual uint ClipIndex
    {
        set { _ClipIndex = value; }
    }
}

[Serializable]
class SequenceAddStaticSource : SequenceStaticSourceBase, ISequenceAddStaticSource
{
    private Guid   _id;
    private String _data;

    public override Boolean ProvidesProgress
    {
        get { return false; }
    }

    public override Boolean SubCommand
    {
        get { return _IsSub; }
    }

    public override Boolean ProtectDocumentVesion
    {
        get { return false; }
    }

    public override String Name
    {
        // The quote marks are part of the returned text, so Name and Description both read as "add
        // static source" with the quotes included.
        get { return "\"add static source\""; }
    }

    public override String Description
    {
        get { return "\"add static source\""; }
    }

    public SequenceAddStaticSource() : base()
    {
    }

    public override Type GetPublicType()
    {
        return typeof(ISequenceAddStaticSource);
    }

    public virtual Guid ID
    {
        set { _id = value; }
    }

    public virtual String Data
    {
        set { _data = value; }
    }
}

[Serializable]
class SequenceReplaceStaticSource : SequenceStaticSourceBase, ISequenceReplaceStaticSource
{
    private Guid   _id;
    private String _data;

    public override Boolean ProvidesProgress
    {
        get { return false; }
    }

    public override Boolean SubCommand
    {
        get { return _IsSub; }
    }

    public override Boolean ProtectDocumentVesion
    {
        get { return false; }
    }

    public override String Name
    {
        get { return "\"replace static source\""; }
    }

    public override String Description
    {
        get { return "\"replace static source\""; }
    }

    public SequenceReplaceStaticSource() : base()
    {
    }

    public override Type GetPublicType()
    {
        return typeof(ISequenceReplaceStaticSource);
    }

    public virtual Guid ID
    {
        // Unlike the add command, this one lets the id be read back.
        get { return _id; }
        set { _id = value; }
    }

    public virtual String Data
    {
        set { _data = value; }
    }
}

[Serializable]
class SequenceDeleteStaticSource : SequenceStaticSourceBase, ISequenceDeleteStaticSource
{
    private Guid _id;

    public override Boolean ProvidesProgress
    {
        get { return false; }
    }

    public override Boolean SubCommand
    {
        get { return _IsSub; }
    }

    public override Boolean ProtectDocumentVesion
    {
        get { return false; }
    }

    public override String Name
    {
        get { return "\"delete static source\""; }
    }

    public override String Description
    {
        get { return "\"delete static source\""; }
    }

    public SequenceDeleteStaticSource() : base()
    {
    }

    public override Type GetPublicType()
    {
        return typeof(ISequenceDeleteStaticSource);
    }

    /// <summary>
    /// The id is the only payload of a delete; there is no data field.
    /// </summary>
    public virtual Guid ID
    {
        get { return _id; }
        set { _id = value; }
    }
}
