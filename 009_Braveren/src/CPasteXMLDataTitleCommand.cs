/*
 * Carries a block of XML text for a paste edit on a title. The text is set through the write-only
 * XMLData property, and OnIsInitialized is true once it is non-null. The can-do check returns the
 * result of OnDoEditTitle for the same title.
 */
using System;
using Braveren.TaltaNia;

[Serializable]
internal partial class CPasteXMLDataTitleCommand : CBaseTitleCommand, IPasteXMLDataTitleCommand
{
    #region instance variables

    /// <summary>
    /// Stays null until XMLData is assigned. OnIsInitialized checks only for null and does not look
    /// at the content.
    /// </summary>
    protected string _XMLData;

    #endregion

    #region construction/destruction

    public CPasteXMLDataTitleCommand() : base()
    {
    }

    #endregion

    #region accessors

    public override bool ProvidesProgress => false;

    public override bool SubCommand => false;

    public override bool ProtectDocumentVesion => false;

    public override string Name => "\"Paste\"";

    public override string Description => "\"Paste\"";

    #region IPasteXMLDataTitleCommand implementation

    public virtual string XMLData
    {
        set { _XMLData = value; }
    }

    #endregion

    #endregion

    #region methods

    public override Type GetPublicType()
    {
        return typeof(IPasteXMLDataTitleCommand);
    }

    public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle)
    {
        return this.OnDoEditTitle(iTitle);
    }

    public override bool OnIsInitialized()
    {
        return (_XMLData != null);
    }

    #endregion

}
