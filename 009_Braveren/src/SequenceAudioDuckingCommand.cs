/*
 * Holds a list of ducking items for the audio ducking edit, set through a write-only property. The
 * command reports itself editable whenever it is initialized, and OnIsInitialized always answers
 * true.
 */
using System;
using System.Collections.Generic;
using Braveren.TaltaNia.Commands.Sequence;
using vfcore;

[Serializable]
class SequenceAudioDuckingCommand : BaseSequenceCommand, ISequenceAudioDuckingCommand
{
    public override bool ProvidesProgress { get { return false; } }
    public override bool SubCommand { get { return false; } }
    public override bool ProtectDocumentVesion { get { return false; } }
    public override string Name { get { return "\"Audio Ducking\""; } }
    public override string Description { get { return "\"Audio Ducking\""; } }
    public override Type GetPublicType() { return typeof(ISequenceAudioDuckingCommand); }

    private List<DuckingItem> _duckingitemlist;

    public virtual List<DuckingItem> DuckingItemList
    {
        set
        {
            // The caller's list is kept by reference, so items later added or removed through it
            // are seen by the command.
            _duckingitemlist = value;
        }
    }

    public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
        return this.IsInitialized;
    }

    public override bool OnIsInitialized()
    {
        return true;
    }
}
