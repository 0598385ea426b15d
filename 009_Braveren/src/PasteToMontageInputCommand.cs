/*
 * Holds the settings of a "Paste to Montage input" sequence command: track, clip and drop-zone
 * indices plus a clipboard object. Each index is kept as a nullable field, so a value never set
 * stays null. OnIsInitialized reports ready only when all four values are set.
 */
using System;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
class PasteToMontageInputCommand : BaseSequenceCommand, IPasteToMontageInputCommand
{
    /// <summary>
    /// The command reports no progress, is not a sub command, and sets ProtectDocumentVesion to
    /// false.
    /// </summary>
    public override bool ProvidesProgress { get { return false; } }
    public override bool SubCommand { get { return false; } }
    public override bool ProtectDocumentVesion { get { return false; } }

    public override string Name { get { return "\"Paste to Montage input\""; } }
    public override string Description { get { return "\"Paste to Montage input\""; } }

    public override Type GetPublicType()
    {
        return typeof(IPasteToMontageInputCommand);
    }

    private IClipboardObject _clipboardObject = null;
    private uint? _trackIndex = null;
    private uint? _clipIndex = null;
    private uint? _dropzoneIndex = null;

    public uint TrackIndex
    {
        set
        {
            // The value is wrapped in uint? so that index zero still counts as set.
            uint? newValue = value;
            _trackIndex = newValue;
        }
    }
    public uint ClipIndex
    {
        set
        {
            uint? newValue = value;
            _clipIndex = newValue;
        }
    }
    public uint DropZoneIndex
    {
        set
        {
            uint? newValue = value;
            _dropzoneIndex = newValue;
        }
    }
    public override bool OnIsInitialized()
    {
        // All three indices and the clipboard are required; unlike the position-based paste
        // commands, there is no optional value here.
        return _trackIndex != null && _clipIndex != null && _dropzoneIndex != null && _clipboardObject != null;
    }

    public virtual IClipboardObject Clipboard
    {
        set { _clipboardObject = value; }
    }
}
