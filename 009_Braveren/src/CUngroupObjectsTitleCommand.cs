/*
 * Holds one flag, SelectUngroupedObjects, for an ungroup-title-objects command, and reports
 * always-false flags, its public interface type and a quoted name. OnIsInitialized is true once
 * the flag has been set, to true or false. OnCanDoEditTitle mirrors OnDoEditTitle.
 */
using System;
using System.Windows.Forms;
using Braveren;
using Braveren.TaltaNia;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.TextFormatting;

[Serializable]
internal class CUngroupObjectsTitleCommand : CBaseTitleCommand, IUngroupObjectsTitleCommand
{
    /// <summary>
    /// Starts null so that an explicit false from the caller counts as set; a plain bool, which
    /// defaults to false, could not tell the two apart.
    /// </summary>
    protected bool? _SelectUngroupedObjects = null; // IN: nullable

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
            // Each doubled quote in the verbatim literal yields one quote character, so the name
            // is returned wrapped in quotation marks.
            return @"""Ungroup Title Objects""";
        }
    }

    public override string Description
    {
        get
        {
        return @"""Ungroup Title Objects""";
        }
    }

    public override Type GetPublicType()
    {
        return typeof(IUngroupObjectsTitleCommand);
    }

    public CUngroupObjectsTitleCommand() : base()
    {
    }

    unsafe public override bool OnCanDoEditTitle(ColorPair* iTitle)
    {
        return OnDoEditTitle(iTitle);
    }

    public override bool OnIsInitialized()
    {
        return (
            _SelectUngroupedObjects.HasValue
        );
    }

    public virtual bool SelectUngroupedObjects
    {
        set
        {
            this._SelectUngroupedObjects = value;
        }
    }
}
