/*
 * Drop handler for an inlay: it receives the id of the target object, the database objects that
 * were dropped and a WPF point, and returns a success flag.
 */
using System.Collections.Generic;
using System.Windows;
using Braveren.AppFramework;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.Api
{
    public interface IIMGPlayerModelHandle
    {
        bool AddDbObjectsToInlayCommand(int ObjectIdDroppedOn, IList<IDbObject> DbObjectsDropped, Point Pos);
    }
}
