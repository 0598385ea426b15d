/*
 * Layer list model for the title editor. The player model, transport, playhead position, start and
 * end positions and playing state are pushed in through write-only properties. Only Duration is
 * read back, and MinimumMotionTime can be both read and written.
 */
using System.ComponentModel;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.Api
{
    public interface ILayerListModel : IModel, INotifyPropertyChanged, IBaseTitleEditorModel
    {
        IIMGPlayerModel IMGPlayerModel { set; }
        ITransportModel Transport { set; }
        MTime Position { set; }
        MTime StartPos { set; }
        MTime EndPos { set; }
        MTime Duration { get; }
        bool IsPlaying { set; }

        double MinimumMotionTime { get; set; }
    }
}
