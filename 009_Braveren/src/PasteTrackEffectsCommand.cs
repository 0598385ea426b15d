/*
 * Holds the settings of a "Paste effects to track" sequence command: a track index and a clipboard
 * object. The command counts as ready only when both are set.
 */
using System;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
class PasteTrackEffectsCommand : BaseSequenceCommand, IPasteTrackEffectsCommand
{
    public override bool ProvidesProgress { get { return false; } }
    public override bool SubCommand { get { return false; } }
    public override bool ProtectDocumentVesion { get { return false; } }

    public override string Name { get { return "\"Paste effects to track\""; } }
    public override string Description { get { return "\"Paste effects to track\""; } }

    public override Type GetPublicType()
    {
        return typeof(IPasteTrackEffectsCommand);
    }

    private IClipboardObject _clipboardObject = null;
    private uint? _trackIndex = null;
    public override bool OnIsInitialized()
    {
        return _trackIndex != null && _clipboardObject != null;
    }

    public virtual uint TrackIndex
    {
        // The uint converts implicitly to uint?, so any index, zero included, marks the track as
        // set.
        set { _trackIndex = value; }
    }

    public virtual IClipboardObject Clipboard
    {
        set { _clipboardObject = value; }
    }
}
