/*
 * Public, change-notifying contract for project settings shown in an inspector panel. The video
 * format, high-definition flag, first-clip flag and overlap flag can be set, while the preset
 * number, default durations, ruler zoom and dynamic trim are read-only here. ApplyChanges reports
 * success as a bool.
 */
namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework;
    using Braveren.TaltaNia;
    using System.ComponentModel;

    public interface IProjectSettingsInspectorControlPanelModel : IPublicInterface, INotifyPropertyChanged
    {
        ///<summary>
        /// 首次添加媒体进入 时间线后，是否立即使用，所添加媒体的视频属性，
        /// 使用，视频格式以首次添加的媒体属性为准
        /// 不使用，视频格式以当前预设的【时间线格式】为准
        ///</summary>
        bool IsUseFirstClipSettings { get; set;}


        int SelectedPresetNumber { get;}
      
        VideoFormat DefaultVideoFormat { get; set;}

        bool IsHighDefinition { get; set;}

        /// <summary>
        /// These five default durations are plain doubles; the interface does not fix their unit.
        /// </summary>
        double DefaultTitleDuration { get;}
        double Default3DTitleDuration { get;}
        double DefaultStillsDuration { get;}
        double DefaultTransitionsDuration { get;}
        double DefaultMasksDuration { get;}
        bool IsZoomOnRuler { get;}
        bool IsDynamicTrimMode { get;}
        bool IsOverLapOrMaintainTimeline { get; set; }

        /// <summary>
        /// Applies the settings changed on the model and stores them.
        /// </summary>
        bool ApplyChanges();
    }
}
