/*
 * Stores the object ids and a csGeometryAxes direction for a space-title-objects-evenly command,
 * and reports always-false flags, its public interface type and a quoted name. Readiness needs
 * only the direction; the id list is stored as given.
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
internal class CSpaceObjectsTitleCommand : CBaseTitleCommand, ISpaceObjectsTitleCommand
{
    protected IList<int> _ObjectIds = null; // IN
    /// <summary>
    /// Only this field is tested by OnIsInitialized, so _ObjectIds may stay null.
    /// </summary>
    protected csGeometryAxes? _Direction = null; // IN: nullable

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
            return @"""Space Title Objects Evenly""";
        }
    }

    public override string Description
    {
        get
        {
        return @"""Space Title Objects Evenly""";
        }
    }

    public override Type GetPublicType()
    {
        return typeof(ISpaceObjectsTitleCommand);
    }

    public CSpaceObjectsTitleCommand() : base()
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

    /// <summary>
    /// Stores the caller's reference, so the list is shared rather than copied, and later edits by
    /// the caller show through.
    /// </summary>
    public virtual IList<int> ObjectIds
    {
        set
        {
            this._ObjectIds = value;
        }
    }

    public virtual csGeometryAxes Direction
    {
        set
        {
            this._Direction = value;
        }
    }
}
