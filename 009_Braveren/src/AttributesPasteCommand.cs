/*
 * Holds the settings of an "Attributes Paste" sequence command: a paste position, a clipboard
 * object, and an optional track and effect index. Each value is stored as a nullable field so that
 * a value never set can be told apart from one that was set. OnIsInitialized reports the command
 * as ready once the position and the clipboard are set.
 */
using System;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
class AttributesPasteCommand : BaseSequenceCommand, IAttributesPasteCommand
{
    /// <summary>
    /// The command reports no progress, is not a sub command, and sets ProtectDocumentVesion to
    /// false.
    /// </summary>
    public override bool ProvidesProgress { get { return false; } }
    public override bool SubCommand { get { return false; } }
    public override bool ProtectDocumentVesion { get { return false; } }

    public override string Name { get { return "\"Attributes Paste\""; } }
    public override string Description { get { return "\"Attributes Paste\""; } }

    public override Type GetPublicType()
    {
        return typeof(IAttributesPasteCommand);
    }

    /// <summary>
    /// Null means "not set yet". The setters are write-only, so these fields are read only by this
    /// class.
    /// </summary>
    private MTime? _position = null;
    private uint? _trackIndex = null;
    private IClipboardObject _clipboardObject = null;
    private uint? _effectIndex = null;
    public AttributesPasteCommand()
    {
    }
    public uint TrackIndex
    {
        set
        {
            // The value is wrapped in uint? so that any index, zero included, counts as set.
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
    /// <summary>
    /// Track and effect index may stay unset; only a missing position or clipboard keeps the
    /// command from being ready.
    /// </summary>
    public override bool OnIsInitialized()
    {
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
