/*
 * Describes an edit that chooses whether the selected DVD button shows a still thumbnail. IsStill
 * is written into a nullable bool, so false is a real setting while null means the flag was never
 * given. OnIsInitialized is true only once the flag has been set. The command reports no progress,
 * is not a sub-command, and its can-do check returns OnDoEditTitle's result.
 */
using System;
using Braveren.TaltaNia;

[Serializable]
internal partial class CSetDVDButtonStillThumbnailFromSelectionTitleCommand : CBaseTitleCommand, ISetDVDButtonStillThumbnailFromSelectionTitleCommand
{
    #region instance variables

    protected bool? _IsStill;

    #endregion

    #region construction/destruction

    public CSetDVDButtonStillThumbnailFromSelectionTitleCommand() : base()
    {
    }

    #endregion

    #region accessors

    public override bool ProvidesProgress => false;

    public override bool SubCommand => false;

    public override bool ProtectDocumentVesion => false;

    public override string Name => "\"Set DVD Button as still thumbnail\"";

    public override string Description => "\"Set DVD Button as still thumbnail\"";

    #region ISetDVDButtonStillThumbnailFromSelectionTitleCommand implementation

    public virtual bool IsStill
    {
        set { _IsStill = value; }
    }

    #endregion

    #endregion

    #region methods

    public override Type GetPublicType()
    {
        return typeof(ISetDVDButtonStillThumbnailFromSelectionTitleCommand);
    }

    public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle)
    {
        return this.OnDoEditTitle(iTitle);
    }

    public override bool OnIsInitialized()
    {
        return (_IsStill != null);
    }

    #endregion

}
