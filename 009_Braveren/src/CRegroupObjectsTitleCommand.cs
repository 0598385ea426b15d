/*
 * Holds a single SelectGroupObject flag for a regroup-title-objects command, and reports
 * always-false flags, its public interface type and a quoted name. OnIsInitialized is true once
 * that flag has been set, to either value.
 */
using System;
using System.Windows.Forms;
using Braveren;
using Braveren.TaltaNia;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.TextFormatting;

[Serializable]
internal class CRegroupObjectsTitleCommand : CBaseTitleCommand, IRegroupObjectsTitleCommand
{
    protected bool? _SelectGroupObject = null; // IN: nullable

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
            return @"""Regroup Title Objects""";
        }
    }

    public override string Description
    {
        get
        {
        return @"""Regroup Title Objects""";
        }
    }

    public override Type GetPublicType()
    {
        return typeof(IRegroupObjectsTitleCommand);
    }

    public CRegroupObjectsTitleCommand() : base()
    {
    }

    /// <summary>
    /// Hands the title pointer on unchanged, so this answer always equals OnDoEditTitle's for the
    /// same title.
    /// </summary>
    unsafe public override bool OnCanDoEditTitle(ColorPair* iTitle)
    {
        return OnDoEditTitle(iTitle);
    }

    public override bool OnIsInitialized()
    {
        return (
            _SelectGroupObject.HasValue
        );
    }

    /// <summary>
    /// Write-only, so the value cannot be read back through this class, and once set the field
    /// cannot return to null.
    /// </summary>
    public virtual bool SelectGroupObject
    {
        set
        {
            this._SelectGroupObject = value;
        }
    }
}
