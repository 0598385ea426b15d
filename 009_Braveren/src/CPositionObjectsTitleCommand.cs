/*
 * Stores which objects to position and a HandleTypes value as the position, and reports
 * always-false flags, its public interface type and a quoted name. Readiness needs only Position;
 * the id list is kept as given.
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
internal class CPositionObjectsTitleCommand : CBaseTitleCommand, IPositionObjectsTitleCommand
{
    protected IList<int> _ObjectIds = null; // IN
    protected HandleTypes? _Position = null; // IN: nullable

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
            return @"""Position Title Objects""";
        }
    }

    public override string Description
    {
        get
        {
        return @"""Position Title Objects""";
        }
    }

    public override Type GetPublicType()
    {
        return typeof(IPositionObjectsTitleCommand);
    }

    public CPositionObjectsTitleCommand() : base()
    {
    }

    unsafe public override bool OnCanDoEditTitle(ColorPair* iTitle)
    {
        return OnDoEditTitle(iTitle);
    }

    public override bool OnIsInitialized()
    {
        // The id list is not part of this check, so a null or empty ObjectIds still leaves the
        // command ready once Position holds a value.
        return (
            _Position.HasValue
        );
    }

    /// <summary>
    /// Assigning null here clears the list; assigning a list shares the caller's reference.
    /// </summary>
    public virtual IList<int> ObjectIds
    {
        set
        {
            this._ObjectIds = value;
        }
    }

    public virtual HandleTypes Position
    {
        set
        {
            this._Position = value;
        }
    }
}
