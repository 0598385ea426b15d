// Replacement for the Windows audio mixer wrapper: what the system tells of one mixer device.
namespace AudioMixer
{
    public class MixerDetail
    {
        public MixerDetail(int deviceId, string mixerName)
        {
            DeviceId = deviceId;
            MixerName = mixerName;
        }

        public int DeviceId { get; private set; }

        /// <summary>
        /// The device name as the system gives it (at most 31 characters).
        /// </summary>
        public string MixerName { get; private set; }
    }
}
