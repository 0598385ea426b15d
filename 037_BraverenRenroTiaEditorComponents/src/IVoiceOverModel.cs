using System;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The voice-over recorder of the movie editor: records a take over the timeline and puts it
    /// on the narrator track.
    /// </summary>
    public interface IVoiceOverModel : IModel
    {
        void StartRecord(string directory, string filename, bool muteAllAudio);

        void StopRecord();

        void Reset();

        void AcceptAudioFile();

        void SaveSettings(string directoryPath, string filename, bool muteAllAudioDuringRecording);

        string LoadSettingVoiceOverDirectory();

        bool LoadSettingMuteAllAudioDuringRecording();

        string DefaultVoiceOverFilename { get; }

        double AudioInCurrentLevel { get; set; }

        bool IsRecording { get; }

        bool IsPrerollState { get; }

        event EventHandler RecordingStopped;
    }
}
