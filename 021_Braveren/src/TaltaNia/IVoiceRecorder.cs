/*
 * Records audio from a set device and input pin to a file: Init, then start, pause and stop, then
 * Release; a separate audio meter runs alongside, with input and volume levels.
 */
namespace Braveren.TaltaNia
{
    using Braveren.AppFramework;

    public interface IVoiceRecorder : IPublicInterface
    {
        string DeviceName { get; set; }

        string InputPinName { get; set; }

        int Init(string file_path, ushort channels, ushort bit_depth, uint sample_rate);

        int Release();

        int StartRecord();

        int PauseRecord();

        int StopRecord();

        double GetAudioInputLevel();

        void SetVolumeLevel(double level);

        double GetVolumeLevel();

        void StartAudioMeter();

        void StopAudioMeter();
    }
}
