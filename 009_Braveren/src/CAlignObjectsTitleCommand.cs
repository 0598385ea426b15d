/*
 * Collects the object ids and alignment kind for an align-title-objects command, and reports
 * always-false flags, its public interface type and a quoted name. Readiness depends only on the
 * alignment kind being set; the id list is stored but not checked.
 */
using System;
using System.Windows.Forms;
using Braveren;
using Braveren.TaltaNia;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.TextFormatting;

[Serializable]
internal class CAlignObjectsTitleCommand : CBaseTitleCommand, IAlignObjectsTitleCommand
{
    /// <summary>
    /// Null until ObjectIds is assigned. OnIsInitialized ignores it, so a command with no list, or
    /// an empty one, still counts as ready.
    /// </summary>
    protected IList<int> _ObjectIds = null; // IN
    protected AlignTypes? _AlignType = null; // IN: nullable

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
            return @"""Align Title Objects""";
        }
    }

    public override string Description
    {
        get
        {
        return @"""Align Title Objects""";
        }
    }

    public override Type GetPublicType()
    {
        return typeof(IAlignObjectsTitleCommand);
    }

    public CAlignObjectsTitleCommand() : base()
    {
    }

    unsafe public override bool OnCanDoEditTitle(ColorPair* iTitle)
    {
        return OnDoEditTitle(iTitle);
    }

    public override bool OnIsInitialized()
    {
        return (
            _AlignType.HasValue
        );
    }

    /// <summary>
    /// Keeps the caller's list reference, so later changes the caller makes to that list are
    /// visible through this field.
    /// </summary>
    public virtual IList<int> ObjectIds
    {
        set
        {
            this._ObjectIds = value;
        }
    }

    public virtual AlignTypes AlignType
    {
        set
        {
            this._AlignType = value;
        }
    }
}
