/*
 * Holds the inputs for grouping title objects: the ids to group, a SelectGroupObject flag and a
 * prefix for the group layer name. OnIsInitialized needs the flag and the prefix; the ids are
 * stored but not checked. OnCanDoEditTitle mirrors OnDoEditTitle.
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
internal class CGroupObjectsTitleCommand : CBaseTitleCommand, IGroupObjectsTitleCommand
{
    /// <summary>
    /// ObjectIds may stay null without blocking readiness. The setter keeps the caller's list
    /// reference rather than a copy.
    /// </summary>
    protected IList<int> _ObjectIds = null; // IN
    protected bool? _SelectGroupObject = null; // IN: nullable
    protected string _TranslatedGroupLayerNamePrefix = null; // IN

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
            return @"""Group Title Objects""";
        }
    }

    public override string Description
    {
        get
        {
        return @"""Group Title Objects""";
        }
    }

    public override Type GetPublicType()
    {
        return typeof(IGroupObjectsTitleCommand);
    }

    public CGroupObjectsTitleCommand() : base()
    {
    }

    unsafe public override bool OnCanDoEditTitle(ColorPair* iTitle)
    {
        return OnDoEditTitle(iTitle);
    }

    public override bool OnIsInitialized()
    {
        // Any non-null prefix passes, whatever its content. With SelectGroupObject set to false
        // and a prefix given, this returns true, since false still counts as a value.
        return (
            _SelectGroupObject.HasValue &&
            _TranslatedGroupLayerNamePrefix != null
        );
    }

    public virtual IList<int> ObjectIds
    {
        set
        {
            this._ObjectIds = value;
        }
    }

    public virtual bool SelectGroupObject
    {
        set
        {
            this._SelectGroupObject = value;
        }
    }

    public virtual string TranslatedGroupLayerNamePrefix
    {
        set
        {
            this._TranslatedGroupLayerNamePrefix = value;
        }
    }
}
