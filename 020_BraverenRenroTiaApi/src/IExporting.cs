/*
 * Callback contract with a single argument-free OnExporting method that returns nothing.
 */
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    public interface IExporting
    {
        void OnExporting();
    }
}
