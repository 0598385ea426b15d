/*
 * Names a track and a clip whose volume keys are to be checked, through two write-only indices.
 * Unlike the other commands here, it overrides no edit or initialization check.
 */
using System;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
class SequenceCheckClipVolumeKeyExistCommand : BaseSequenceCommand, ISequenceCheckClipVolumeKeyExistCommand
{
    public override bool ProvidesProgress { get { return false; } }
    public override bool SubCommand { get { return false; } }
    public override bool ProtectDocumentVesion { get { return false; } }
    public override string Name { get { return "\"CheckClipVolumeKeyExist\""; } }
    public override string Description { get { return "\"CheckClipVolumeKeyExist\""; } }
    public override Type GetPublicType() { return typeof(ISequenceCheckClipVolumeKeyExistCommand); }

    private uint _TrackIndex;
    private uint _ClipIndex;

    public SequenceCheckClipVolumeKeyExistCommand()
    {
        // Both indices start at uint.MaxValue (4294967295) instead of the default 0, so an index
        // that was never set differs from an explicit 0.
        _ClipIndex = uint.MaxValue;
        _TrackIndex = uint.MaxValue;
    }

    public virtual uint TrackIndex
    {
        set
        {
            _TrackIndex = value;
        }
    }
    public virtual uint ClipIndex
    {
        set
        {
            _ClipIndex = value;
        }
    }
}
