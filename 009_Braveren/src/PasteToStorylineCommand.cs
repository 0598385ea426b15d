/*
 * Holds the settings of a "Paste to Storyline" sequence command: a position, a clipboard object
 * and an optional track index, each in a nullable field. OnIsInitialized reports ready once the
 * position and the clipboard are set.
 */
using System;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
class PasteToStorylineCommand : BaseSequenceCommand, IPasteToStorylineCommand
{
    public override bool ProvidesProgress { get { return false; } }
    public override bool SubCommand { get { return false; } }
    public override bool ProtectDocumentVesion { get { return false; } }

    public override string Name { get { return "\"Paste to Storyline\""; } }
    public override string Description { get { return "\"Paste to Storyline\""; } }

    public override Type GetPublicType()
    {
        return typeof(IPasteToStorylineCommand);
    }

    private MTime? _position = null;
    private uint? _trackIndex = null;
    private IClipboardObject _clipboardObject = null;
    public uint TrackIndex
    {
        set
        {
            // The value is wrapped in uint? so that index zero counts as set.
            uint? newValue = value;
            _trackIndex = newValue;
        }
    }
    public override bool OnIsInitialized()
    {
        // The track index may stay unset; only the position and the clipboard are required.
        return _position != null && _clipboardObject != null;
    }

    public virtual MTime Position
    {
        set { _position = value; }
    }

    public virtual IClipboardObject Clipboard
    {
        set { _clipboardObject = value; }
    }
}
