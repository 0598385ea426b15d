/*
 * Model that applies presets to titles. It takes its player model and RecIn through write-only
 * properties. ApplyMotion takes a database object and an isSimulate flag.
 */
using System.ComponentModel;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Model used for apply presets
    /// </summary>
    public interface ILegacyPresets : IModel, INotifyPropertyChanged, IBaseTitleEditorModel
    {
        IIMGPlayerModel IMGPlayerModel { set; }
        double RecIn { set; }
        void ApplyMotion(IDbObject obj, bool isSimulate);
    }
}
