/*
 * Declares a view taking objects and a library model untyped, a write-only drag flag, and an item
 * removal callback.
 */
using Braveren.TaltaNia.AssetDb;
using System;

namespace Braveren.RenroTia.Api
{
    public interface IMultiCamTrackView
    {
        void AddObject(Object objectData);
        void SetMediaLib(Object imodel);
        bool IsDrag { set; }
        void OnRemoveItem(IDbObject dbObject, Object tag, IMediaLibraryModel libraryModel);
    }
}
