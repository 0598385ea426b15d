/*
 * Describes a delete-in-text-layer title command that carries no inputs, so it reports itself
 * ready at all times. Its Name and Description differ, and only the description mentions text.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Braveren;
using Braveren.TaltaNia;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.TextFormatting;

[Serializable]
internal class CDeleteInTextLayerTitleCommand : CBaseTitleCommand, IDeleteInTextLayerTitleCommand
{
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
            return @"""Delete In Text Layer""";
        }
    }

    public override string Description
    {
        get
        {
        return @"""Delete Text In Text Layer""";
        }
    }

    public override Type GetPublicType()
    {
        return typeof(IDeleteInTextLayerTitleCommand);
    }

    public CDeleteInTextLayerTitleCommand() : base()
    {
    }

    unsafe public override bool OnCanDoEditTitle(ColorPair* iTitle)
    {
        return OnDoEditTitle(iTitle);
    }

    /// <summary>
    /// Because OnIsInitialized returns true, this returns true for any pointer, null included,
    /// without reading the title. OnCanDoEditTitle passes that answer straight back.
    /// </summary>
    unsafe public override bool OnDoEditTitle(ColorPair* iTitle)
    {
        if (this.OnIsInitialized() == true)
        {
            return true;
        }
        return false;
    }

    public override bool OnIsInitialized()
    {
        return true;
    }
}
