/*
 * Carries an array of placeholder items, given through SetPlaceItemList, for a sequence edit whose
 * name and description are fixed strings. Both readiness checks need that array to be non-null and
 * non-empty, whatever sequence is passed.
 */
using Braveren;
using Braveren.TaltaNia;
using System;
using vfcore;

#pragma warning disable CS1591
[Serializable]
internal class ReplaceWithPlaceHolderCommand : BaseSequenceCommand, IReplaceWithPlaceHolderCmd
{
    private PlaceHolderItem[] _itemList;

    public override bool ProvidesProgress => false;

    public override bool SubCommand => false;

    public override bool ProtectDocumentVesion => false;

    public override string Name => @"ReplaceWithPlaceHolderCommand";

    public override string Description => @"ReplaceWithPlaceHolderCommand";

    public override Type GetPublicType() => typeof(IReplaceWithPlaceHolderCmd);

    public ReplaceWithPlaceHolderCommand()
    {
    }

    public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
        return _itemList != null && _itemList.Length > 0;
    }

    public override bool OnIsInitialized()
    {
        return _itemList != null && _itemList.Length > 0;
    }

    /// <summary>
    /// Keeps the caller's array reference and always reports success; a null or empty array leaves
    /// the command uninitialized.
    /// </summary>
    public virtual bool SetPlaceItemList(PlaceHolderItem[] itemList)
    {
        _itemList = itemList;
        return true;
    }
}
#pragma warning restore CS1591
