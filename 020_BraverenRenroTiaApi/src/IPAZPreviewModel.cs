/*
 * Declares a preview model for a PAZ effect on one clip, located by sequence, track index, clip
 * index and effect id. It carries the video format, operator property and command sequence. It
 * offers stop, first and last frame selection, on-the-fly, countdown and stay-in-area toggles.
 */
using System;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using Braveren.AppFramework;

namespace Braveren.RenroTia.Api
{
    public interface IPAZPreviewModel : IModel, INotifyPropertyChanged 
    {
        Boolean IsChanging { get; set; }
        
        double CurTime { get; set; }

        uint TrackIndex { get; set; }

        uint ClipIndex { get; set; }

        bool IsDualMode { get; set; }

        int Idx { get; set; }

        ID EffectId { get; set; }

        VideoFormat VideoFormat { get; set; }

        IBaseClip PAZClip { get; set; }

        ISequence Sequence { get; set; }

        // These two have to become IOperatorProperty and IModel.

        IOperatorProperty Property { get; set; }//将IModel转向IOperatorProperty

        ICommandSequence CommandSequence { get; set; }//data preloader 20130830

        /// <summary>
        /// This is a settable delegate property, not an event, so assigning it replaces any earlier
        /// handler instead of adding one.
        /// </summary>
        PAZEffectChangedEventHandler PAZEffectChanged { get; set; }

        void UpdateProperty(IOperatorProperty property);

        void UpdatePropertyFormat(IOperatorProperty property);

        void Stop();

        void SelectFirstFrame();

        void SelectLastFrame();

        /// <summary>
        /// On-the-fly state is switched by two separate calls rather than a bool property.
        /// </summary>
        void IsOnTheFly();

        void IsNotOnTheFly();

        void IsPAZCountDownOn(bool isOn);

        bool KeyframeEnabled { get; }

        void IsStayInTheArea(bool stayIn);
    }
}
