// Replacement for the Windows audio mixer wrapper: which side of the sound card a mixer serves.
namespace AudioMixer
{
    public enum MixerType
    {
        Output,
        Input
    }
}
