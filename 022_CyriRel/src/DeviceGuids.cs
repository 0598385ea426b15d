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
                Guid id = Util.FromGUID(NativeMethods.DEVID_BigBen);
                return id;
            }
        }

        /// <summary>	Gets the bendino. </summary>
        /// <value>	The bendino. </value>
        public static Guid Bendino
        {
            get
            {
                Guid id = Util.FromGUID(NativeMethods.DEVID_Bendino);
                return id;
            }
        }

        /// <summary>	Gets the dc 10 plus b. </summary>
        /// <value>	The dc 10 plus b. </value>
        public static Guid DC10PlusB
        {
            get
            {
                Guid id = Util.FromGUID(NativeMethods.DEVID_DC10PlusB);
                return id;
            }
        }

        /// <summary>	Gets the marvin. </summary>
        /// <value>	The marvin. </value>
        public static Guid Marvin
        {
            get
            {
                Guid id = Util.FromGUID(NativeMethods.DEVID_Marvin);
                return id;
            }
        }

        /// <summary>	Gets the marvin pro. </summary>
        /// <value>	The marvin pro. </value>
        public static Guid MarvinPro
        {
            get
            {
                Guid id = Util.FromGUID(NativeMethods.DEVID_MarvinPro);
                return id;
            }
        }

        /// <summary>	Gets the 500usb. </summary>
        /// <value>	The 500usb. </value>
        public static Guid Marvin500USB
        {
            get
            {
                Guid id = Util.FromGUID(NativeMethods.DEVID_Marvin500USB);
                return id;
            }
        }

        /// <summary>	Gets the marvin 700 usb. </summary>
        /// <value>	The marvin 700 usb. </value>
        public static Guid Marvin700USB
        {
            get
            {
                Guid id = Util.FromGUID(NativeMethods.DEVID_Marvin700USB);
                return id;
            }
        }

        /// <summary>	Gets the 510usb. </summary>
        /// <value>	The 510usb. </value>
        public static Guid Marvin510USB
        {
            get
            {
                Guid id = Util.FromGUID(NativeMethods.DEVID_Marvin510USB);
                return id;
            }
        }

        /// <summary>	Gets the marvin 710 usb. </summary>
        /// <value>	The marvin 710 usb. </value>
        public static Guid Marvin710USB
        {
            get
            {
                Guid id = Util.FromGUID(NativeMethods.DEVID_Marvin710USB);
                return id;
            }
        }

        /// <summary>	Gets the amoeba. </summary>
        /// <value>	The amoeba. </value>
        public static Guid Amoeba
        {
            get
            {
                Guid id = Util.FromGUID(NativeMethods.DEVID_Amoeba);
                return id;
            }
        }

        /// <summary>	Gets the dvc 100. </summary>
        /// <value>	The dvc 100. </value>
        public static Guid Dvc100
        {
            get
            {
                Guid id = Util.FromGUID(NativeMethods.DEVID_Dvc100);
                return id;
            }
        }

        /// <summary>	Gets the dv. </summary>
        /// <value>	The dv. </value>
        public static Guid DV
        {
            get
            {
                Guid id = Util.FromGUID(NativeMethods.DEVID_DV);
                return id;
            }
        }

        /// <summary>	Gets the south park. </summary>
        /// <value>	The south park. </value>
        public static Guid SouthPark
        {
            get
            {
                Guid id = Util.FromGUID(NativeMethods.DEVID_SouthPark);
                return id;
            }
        }

        /// <summary>	Gets the dvc 130. </summary>
        /// <value>	The dvc 130. </value>
        public static Guid DVC130
        {
            get
            {
                Guid id = Util.FromGUID(NativeMethods.DEVID_DVC130);
                return id;
            }
        }

        /// <summary>	Gets the dvc 170. </summary>
        /// <value>	The dvc 170. </value>
        public static Guid DVC170
        {
            get
            {
                Guid id = Util.FromGUID(NativeMethods.DEVID_DVC170);
                return id;
            }
        }

        /// <summary>	Gets the dvts. </summary>
        /// <value>	The dvts. </value>
        public static Guid DVTS
        {
            get
            {
                Guid id = Util.FromGUID(NativeMethods.DEVID_DVTS);
                return id;
            }
        }

        /// <summary>	Gets the micromv 2. </summary>
        /// <value>	The micromv 2. </value>
        public static Guid MICROMV2
        {
            get
            {
                Guid id = Util.FromGUID(NativeMethods.DEVID_MICROMV2);
                return id;
            }
        }

        /// <summary>	Gets the webcam. </summary>
        /// <value>	The webcam. </value>
        public static Guid WEBCAM
        {
            get
            {
                Guid id = Util.FromGUID(NativeMethods.DEVID_WEBCAM);
                return id;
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
                Guid id = Util.FromGUID(NativeMethods.DEVID_Generic);
                return id;
            }
        }
    }
}
