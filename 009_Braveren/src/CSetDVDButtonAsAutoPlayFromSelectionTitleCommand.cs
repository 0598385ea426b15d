/*
 * Describes an edit that marks or unmarks the selected DVD button as auto play, taking the flag
 * through the write-only IsAutoPlay setter. The flag is stored as a nullable bool so that false,
 * which is a real choice, is told apart from a flag that was never set. OnIsInitialized is true
 * only once the flag has been assigned.
 */
using System;
using Braveren.TaltaNia;

[Serializable]
internal partial class CSetDVDButtonAsAutoPlayFromSelectionTitleCommand : CBaseTitleCommand, ISetDVDButtonAsAutoPlayFromSelectionTitleCommand
{
    #region instance variables

    protected bool? _IsAutoPlay;

    #endregion

    #region construction/destruction

    public CSetDVDButtonAsAutoPlayFromSelectionTitleCommand() : base()
    {
    }

    #endregion

    #region accessors

    public override bool ProvidesProgress => false;

    public override bool SubCommand => false;

    public override bool ProtectDocumentVesion => false;

    public override string Name => "\"Set DVD Button as Auto Play\"";

    public override string Description => "\"Set DVD Button as Auto Play\"";

    #region ISetDVDButtonAsAutoPlayFromSelectionTitleCommand implementation

    public virtual bool IsAutoPlay
    {
        set { _IsAutoPlay = value; }
    }

    #endregion

    #endregion

    #region methods

    public override Type GetPublicType()
    {
        return typeof(ISetDVDButtonAsAutoPlayFromSelectionTitleCommand);
    }

    /// <summary>
    /// Returns whatever OnDoEditTitle returns for the same title pointer.
    /// </summary>
    public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle)
    {
        return this.OnDoEditTitle(iTitle);
    }

    public override bool OnIsInitialized()
    {
        // Setting IsAutoPlay to false still makes this true. Only a command whose flag was never
        // set is uninitialized.
        return (_IsAutoPlay != null);
    }

    #endregion

}
