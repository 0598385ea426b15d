/*
 * Public contract that opens the Windows audio control panel and holds a VoiceOverInput string.
 */
using Braveren.AppFramework;

namespace Braveren.RenroTia.Api
{
    public interface IAudioVideoInspectorControlPanelModel : IPublicInterface
    {
        void ShowWindowsAudioControlPanel();

        string VoiceOverInput { get; set; }
    }
}
