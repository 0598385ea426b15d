using System;

namespace CyriRel
{
    /// <summary>	Device guids. </summary>
    public class DeviceGuids
    {
        /// <summary>	Gets the big ben. </summary>
        /// <value>	The big ben. </value>
        public static Guid BigBen
        {
            // Each access converts the native _GUID again, so every read returns a new Guid value
            // rather than a cached one.
            get
            {
                return Util.FromGUID(NativeMethods.DEVID_BigBen);
            }
        }

        /// <summary>	Gets the bendino. </summary>
        /// <value>	The bendino. </value>
        public static Guid Bendino
        {
            get
            {
                return Util.FromGUID(NativeMethods.DEVID_Bendino);
            }
        }

        /// <summary>	Gets the dc 10 plus b. </summary>
        /// <value>	The dc 10 plus b. </value>
        public static Guid DC10PlusB
        {
            get
            {
                return Util.FromGUID(NativeMethods.DEVID_DC10PlusB);
            }
        }

        /// <summary>	Gets the marvin. </summary>
        /// <value>	The marvin. </value>
        public static Guid Marvin
        {
            get
            {
                return Util.FromGUID(NativeMethods.DEVID_Marvin);
            }
        }

        /// <summary>	Gets the marvin pro. </summary>
        /// <value>	The marvin pro. </value>
        public static Guid MarvinPro
        {
            get
            {
                return Util.FromGUID(NativeMethods.DEVID_MarvinPro);
            }
        }

        /// <summary>	Gets the 500usb. </summary>
        /// <value>	The 500usb. </value>
        public static Guid Marvin500USB
        {
            get
            {
                return Util.FromGUID(NativeMethods.DEVID_Marvin500USB);
            }
        }

        /// <summary>	Gets the marvin 700 usb. </summary>
        /// <value>	The marvin 700 usb. </value>
        public static Guid Marvin700USB
        {
            get
            {
                return Util.FromGUID(NativeMethods.DEVID_Marvin700USB);
            }
        }

        /// <summary>	Gets the 510usb. </summary>
        /// <value>	The 510usb. </value>
        public static Guid Marvin510USB
        {
            get
            {
                return Util.FromGUID(NativeMethods.DEVID_Marvin510USB);
            }
        }

        /// <summary>	Gets the marvin 710 usb. </summary>
        /// <value>	The marvin 710 usb. </value>
        public static Guid Marvin710USB
        {
            get
            {
                return Util.FromGUID(NativeMethods.DEVID_Marvin710USB);
            }
        }

        /// <summary>	Gets the amoeba. </summary>
        /// <value>	The amoeba. </value>
        public static Guid Amoeba
        {
            get
            {
                return Util.FromGUID(NativeMethods.DEVID_Amoeba);
            }
        }

        /// <summary>	Gets the dvc 100. </summary>
        /// <value>	The dvc 100. </value>
        public static Guid Dvc100
        {
            get
            {
                return Util.FromGUID(NativeMethods.DEVID_Dvc100);
            }
        }

        /// <summary>	Gets the dv. </summary>
        /// <value>	The dv. </value>
        public static Guid DV
        {
            get
            {
                return Util.FromGUID(NativeMethods.DEVID_DV);
            }
        }

        /// <summary>	Gets the south park. </summary>
        /// <value>	The south park. </value>
        public static Guid SouthPark
        {
            get
            {
                return Util.FromGUID(NativeMethods.DEVID_SouthPark);
            }
        }

        /// <summary>	Gets the dvc 130. </summary>
        /// <value>	The dvc 130. </value>
        public static Guid DVC130
        {
            get
            {
                return Util.FromGUID(NativeMethods.DEVID_DVC130);
            }
        }

        /// <summary>	Gets the dvc 170. </summary>
        /// <value>	The dvc 170. </value>
        public static Guid DVC170
        {
            get
            {
                return Util.FromGUID(NativeMethods.DEVID_DVC170);
            }
        }

        /// <summary>	Gets the dvts. </summary>
        /// <value>	The dvts. </value>
        public static Guid DVTS
        {
            get
            {
                return Util.FromGUID(NativeMethods.DEVID_DVTS);
            }
        }

        /// <summary>	Gets the micromv 2. </summary>
        /// <value>	The micromv 2. </value>
        public static Guid MICROMV2
        {
            get
            {
                return Util.FromGUID(NativeMethods.DEVID_MICROMV2);
            }
        }

        /// <summary>	Gets the webcam. </summary>
        /// <value>	The webcam. </value>
        public static Guid WEBCAM
        {
            get
            {
                return Util.FromGUID(NativeMethods.DEVID_WEBCAM);
            }
        }

        /// <summary>	Gets the generic. </summary>
        /// <value>	The generic. </value>
        public static Guid Generic
        {
            // Like the other properties, this reads a native device identifier. Compare it with
            // GalrozaDeviceInfo.DeviceId to tell device families apart.
            get
            {
                return Util.FromGUID(NativeMethods.DEVID_Generic);
            }
        }
    }
}
