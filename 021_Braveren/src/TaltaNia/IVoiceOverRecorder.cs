/*
 * Records voice-over audio to a file: Init with path and format, then start, pause and stop, then
 * Uninit, each returning an int status.
 */
namespace Braveren.TaltaNia
{
    using Braveren.AppFramework;

    public interface IVoiceOverRecorder : IPublicInterface
    {
        string DeviceName { get; }

        string InputPinName { get; }

        int Init(string strFilepath , ushort wChannels , ushort wBitDepth , ushort dwSampleRate);

        int StartRecord();

        int PauseRecord();

        int StopRecord();

        int Uninit();
    }
}
