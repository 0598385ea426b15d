/*
 * Holds the sequence to build a DVD from and a database object to insert as the menu.
 */
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    public interface ICreateDVDFromSequence
    {
        ISequence Sequence
        {
            get;
            set;
        }

        Braveren.TaltaNia.AssetDb.IDbObject InsertMenu
        {
            get;
            set;
        }
    }
}
