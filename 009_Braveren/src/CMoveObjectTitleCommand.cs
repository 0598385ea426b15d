/*
 * Carries a direction and an optional pixel count for a move-object title command, and reports
 * always-false flags, its public interface type and a quoted name. Only the direction decides
 * readiness. OnCanDoEditTitle gives the same answer as OnDoEditTitle for the title passed in.
 */
using System;
using System.Windows.Forms;
using Braveren;
using Braveren.TaltaNia;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.TextFormatting;

[Serializable]
internal class CMoveObjectTitleCommand : CBaseTitleCommand, IMoveObjectTitleCommand
{
    /// <summary>
    /// NumberOfPixels is not checked, so a command can be ready with it null; zero or negative
    /// counts are not rejected here either.
    /// </summary>
    protected int? _NumberOfPixels = null; // IN: nullable
    protected MoveDirection? _Direction = null; // IN: nullable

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
            return @"""Move Object""";
        }
    }

    public override string Description
    {
        get
        {
        return @"""Move Object""";
        }
    }

    public override Type GetPublicType()
    {
        return typeof(IMoveObjectTitleCommand);
    }

    public CMoveObjectTitleCommand() : base()
    {
    }

    unsafe public override bool OnCanDoEditTitle(ColorPair* iTitle)
    {
        return OnDoEditTitle(iTitle);
    }

    public override bool OnIsInitialized()
    {
        return (
            _Direction.HasValue
        );
    }

    public virtual int NumberOfPixels
    {
        set
        {
            this._NumberOfPixels = value;
        }
    }

    public virtual MoveDirection Direction
    {
        set
        {
            this._Direction = value;
        }
    }
}
