/*
 * Holds the settings of a "Paste to Sequence" sequence command: a position, a clipboard object,
 * and optional track and effect indices. Values are stored in nullable fields through write-only
 * setters. OnIsInitialized reports ready once the position and the clipboard are set.
 */
using System;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
class PasteToSequenceCommand : BaseSequenceCommand, IPasteToSequenceCommand
{
    public override bool ProvidesProgress { get { return false; } }
    public override bool SubCommand { get { return false; } }
    public override bool ProtectDocumentVesion { get { return false; } }

    public override string Name { get { return "\"Paste to Sequence\""; } }
    public override string Description { get { return "\"Paste to Sequence\""; } }

    public override Type GetPublicType()
    {
        return typeof(IPasteToSequenceCommand);
    }

    /// <summary>
    /// Null means "not set". The track and effect indices are never checked by OnIsInitialized.
    /// </summary>
    private MTime? _position = null;
    private uint? _trackIndex = null;
    private IClipboardObject _clipboardObject = null;
    private uint? _effectIndex = null;
    public PasteToSequenceCommand()
    {
    }
    public uint TrackIndex
    {
        set
        {
            // The value is wrapped in uint? so that index zero counts as set.
            uint? newValue = value;
            _trackIndex = newValue;
        }
    }
    public uint EffectIndex
    {
        set
        {
            uint? newValue = value;
            _effectIndex = newValue;
        }
    }
    public override bool OnIsInitialized()
    {
        // A missing track or effect index does not block readiness; only the position and the
        // clipboard are required.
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
