// Replacement for the Windows audio mixer wrapper: a mixer call that the system refused.
using System;

namespace AudioMixer
{
    public class MixerException : Exception
    {
        public MixerException(string call, int result)
            : base(call + " failed with result " + result)
        {
            Result = result;
        }

        public int Result { get; private set; }
    }
}
