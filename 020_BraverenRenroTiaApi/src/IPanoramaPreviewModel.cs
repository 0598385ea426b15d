/*
 * Declares a preview model for a panorama effect on one clip, located by sequence, track index,
 * clip index and effect id. It has start and end positions, current time, video format, property
 * and command sequence, plus stop, timefreeze refresh and countdown calls.
 */
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using Braveren.AppFramework;

namespace Braveren.RenroTia.Api
{
    public interface IPanoramaPreviewModel : IModel, INotifyPropertyChanged 
    {
        double StartPos { get; set; }

        double EndPos { get; set; }

        double CurTime { get; set; }

        ISequence Sequence { get; set; }

        uint TrackIndex { get; set; }

        uint ClipIndex { get; set; }

        bool IsDualMode { get; set; }

        int Idx { get; set; }

        ID EffectId { get; set; }

        VideoFormat VideoFormat { get; set; }

        IBaseClip PanoramaClip { get; set; }

        IOperatorProperty Property { get; set; }

        ICommandSequence CommandSequence { get; set; }

        /// <summary>
        /// A settable delegate property rather than an event, so assigning it replaces any earlier
        /// handler.
        /// </summary>
        PanoramaEffectChangedEventHandler PanoramaEffectChanged { get; set; }

        void UpdateProperty(IOperatorProperty property);

        void UpdatePropertyFormat(IOperatorProperty property);
        void Stop();

        void RefreshTimefreeze();

        void IsCountDownOnTrue(bool isOn);

        bool IsPlayerClose { get; }
    }
}
