/*
 * Gathers the inputs for creating a text layer: starting text, font and look ids, position, and
 * optional fill-color sync, alignment, flow, parent id and after-object id. Callers set these
 * through write-only properties before asking OnIsInitialized, which needs five of them.
 * OnCanDoEditTitle returns whatever OnDoEditTitle returns for the same title pointer.
 */
using System;
using System.Windows.Forms;
using Braveren;
using Braveren.TaltaNia;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.TextFormatting;

[Serializable]
internal class CCreateTextLayerTitleCommand : CBaseTitleCommand, ICreateTextLayerTitleCommand
{
    /// <summary>
    /// Text is the only reference-type input here, so assigning null through InitialText puts the
    /// command back into the not-ready state; the other inputs cannot be cleared once set.
    /// </summary>
    protected string _InitialText = null; // IN
    protected int? _FontId = null; // IN: nullable
    protected int? _LookId = null; // IN: nullable
    protected bool? _SyncFillColor = null; // IN: nullable
    protected double? _PositionX = null; // IN: nullable
    protected double? _PositionY = null; // IN: nullable
    protected TextAlignTypes? _TextAlignType = null; // IN: nullable
    protected TextFlowTypes? _TextFlowType = null; // IN: nullable
    /// <summary>
    /// ParentId and AfterObjectId stay null unless set and do not affect OnIsInitialized.
    /// </summary>
    protected int? _ParentId = null; // IN: nullable
    protected int? _AfterObjectId = null; // IN: nullable

    public override bool ProvidesProgress
    {
        get { return false; }
    }

    public override bool SubCommand
    {
        get { return false; }
    }

    public override bool ProtectDocumentVesion
    {
        get { return false; }
    }

    public override string Name
    {
        get
        {
            // Returns the name wrapped in literal quotation marks, since each doubled quote in a
            // verbatim string yields one quote character.
            return @"""Create Text Layer""";
        }
    }

    public override string Description
    {
        get
        {
        return @"""Create Text Layer""";
        }
    }

    public override Type GetPublicType()
    {
        return typeof(ICreateTextLayerTitleCommand);
    }

    public CCreateTextLayerTitleCommand() : base()
    {
    }

    unsafe public override bool OnCanDoEditTitle(ColorPair* iTitle)
    {
        return OnDoEditTitle(iTitle);
    }

    public override bool OnIsInitialized()
    {
        // Requires InitialText to be non-null and FontId, LookId, PositionX and PositionY to be
        // set. SyncFillColor, TextAlignType, TextFlowType, ParentId and AfterObjectId are
        // optional. Setting every input except PositionY, for example, yields false.
        return (
            _InitialText != null &&
            _FontId.HasValue &&
            _LookId.HasValue &&
            _PositionX.HasValue &&
            _PositionY.HasValue
        );
    }

    public virtual string InitialText
    {
        set
        {
            this._InitialText = value;
        }
    }

    public virtual int FontId
    {
        set
        {
            this._FontId = value;
        }
    }

    public virtual int LookId
    {
        set
        {
            this._LookId = value;
        }
    }

    public virtual bool SyncFillColor
    {
        set
        {
            this._SyncFillColor = value;
        }
    }

    public virtual double PositionX
    {
        set
        {
            this._PositionX = value;
        }
    }

    public virtual double PositionY
    {
        set
        {
            this._PositionY = value;
        }
    }

    public virtual TextAlignTypes TextAlignType
    {
        set
        {
            this._TextAlignType = value;
        }
    }

    public virtual TextFlowTypes TextFlowType
    {
        set
        {
            this._TextFlowType = value;
        }
    }

    public virtual int ParentId
    {
        set
        {
            this._ParentId = value;
        }
    }

    public virtual int AfterObjectId
    {
        set
        {
            this._AfterObjectId = value;
        }
    }
}
