// Replacement for the Windows audio mixer wrapper: the mixer of the default wave device, read through winmm.
using System;
using System.Runtime.InteropServices;

namespace AudioMixer
{
    public class Mixer
    {
        private const int MMSYSERR_NOERROR = 0;
        private const int MMSYSERR_BADDEVICEID = 2;
        private const int MMSYSERR_NODRIVER = 6;
        private const uint MIXER_OBJECTF_WAVEOUT = 0x10000000;
        private const uint MIXER_OBJECTF_WAVEIN = 0x20000000;
        private const uint WAVE_MAPPER = 0xFFFFFFFF;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct MIXERCAPS
        {
            public ushort wMid;
            public ushort wPid;
            public uint vDriverVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szPname;
            public uint fdwSupport;
            public uint cDestinations;
        }

        [DllImport("winmm.dll")]
        private static extern int mixerGetID(IntPtr hmxobj, out uint puMxId, uint fdwId);

        [DllImport("winmm.dll", CharSet = CharSet.Unicode)]
        private static extern int mixerGetDevCaps(UIntPtr uMxId, ref MIXERCAPS pmxcaps, int cbmxcaps);

        private readonly MixerType _type;

        public Mixer(MixerType type)
        {
            _type = type;
        }

        public MixerType MixerType
        {
            get { return _type; }
        }

        /// <summary>
        /// The mixer of the system's default wave device of this type; null when the system has
        /// no such device.
        /// </summary>
        public MixerDetail DeviceDetail
        {
            get
            {
                uint id;
                uint flags = _type == MixerType.Input ? MIXER_OBJECTF_WAVEIN : MIXER_OBJECTF_WAVEOUT;
                int result = mixerGetID(new IntPtr(unchecked((int)WAVE_MAPPER)), out id, flags);
                if (result == MMSYSERR_BADDEVICEID || result == MMSYSERR_NODRIVER)
                    return null;
                if (result != MMSYSERR_NOERROR)
                    throw new MixerException("mixerGetID", result);

                MIXERCAPS caps = new MIXERCAPS();
                result = mixerGetDevCaps(new UIntPtr(id), ref caps, Marshal.SizeOf(typeof(MIXERCAPS)));
                if (result != MMSYSERR_NOERROR)
                    throw new MixerException("mixerGetDevCaps", result);
                return new MixerDetail((int)id, caps.szPname);
            }
        }
    }
}
