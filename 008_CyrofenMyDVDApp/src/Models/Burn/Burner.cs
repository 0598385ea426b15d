using DSBurner;
using GraphBuilderLib;

namespace Cyrofen.MyDVDApp.Models.Burn
{
    /// <summary>
    /// Single shared wrapper over the COM burner. The constructor is private, so InitBurner is the
    /// only place an instance is created.
    /// </summary>
    public class Burner : CDSBurnerClass
    {
        //Dshow FilterGraph event code
        public static long GEventBase = 0x1000;
        /// <summary>
        /// The event codes are fixed offsets from GEventBase, for example 0x1000 + 25 = 0x1019.
        /// They are computed once when the type is initialized, so changing GEventBase later does
        /// not change them.
        /// </summary>
        public static long GEV_LVM_MEDIA_ARRIVED = GEventBase + 25;
        public static long GEV_LVM_MEDIA_REMOVED = GEventBase + 24;
        public static long GEV_LVM_PROGRESS = GEventBase + 20;
        //User defined FilterGraph event code
        public static long EC_USER = 0x00008000;
        /// <summary>
        /// These are the lParam1 values that OnGraphManagerEvent accepts with an EC_USER event to
        /// switch IsSmartEncoding.
        /// </summary>
        public static long PROD_OUTPUT_SMART_PRODUCE = 0x08000001;
        public static long PROD_OUTPUT_NO_SMART_PRODUCE = 0x08000002;

        #region private members
        private static Burner _Burner;
        private VCEGraphManager _GraphMgr;
        #endregion

        #region construct

        private Burner()
        {

        }
        #endregion

        #region public API
        /// <summary>
        /// Returns null until InitBurner has run, and afterwards it returns the instance from the
        /// most recent InitBurner call.
        /// </summary>
        public static Burner GetInstance()
        {
            return _Burner;
        }

        /// <summary>
        /// Each call replaces the static instance with a new one. Handlers attached to an earlier
        /// instance stay on that object and are not moved across.
        /// </summary>
        public static Burner InitBurner(object projectDataObject, _IDSBurnerEvents_ProgressEventHandler onBurningProgress,
                                                                               _IDSBurnerEvents_ErrorEventHandler onBurningError,
                                                                               _IDSBurnerEvents_StateChangedEventHandler onBurningStateChanged,
                                                                               _IDSBurnerEvents_PlasmaEventEventHandler onPlasmaEvent)
        {
            //Initial static class referent
            _Burner = new Burner();

            _Burner.InitDSBurn(projectDataObject);
            // Project data is set before the handlers are attached.
            _Burner.AttachBurnEventHandler(onBurningProgress, onBurningError, onBurningStateChanged, onPlasmaEvent);
            return _Burner;
        }
        public bool IsSmartEncoding { get; set; }
        /// <summary>
        /// Only EC_USER events are read. Any other lParam1 value leaves IsSmartEncoding unchanged.
        /// The int arguments widen to long for the comparison, and both codes fit in an int.
        /// </summary>
        public void OnGraphManagerEvent(uint dwGraphType, int lEvent, int lParam1, int lParam2)
        { 
            if (lEvent == Burner.EC_USER)
            {
                if (lParam1 == Burner.PROD_OUTPUT_SMART_PRODUCE)
                    this.IsSmartEncoding = true;
                else if (lParam1 == Burner.PROD_OUTPUT_NO_SMART_PRODUCE)
                    this.IsSmartEncoding = false;
            }
        }
  
        /// <summary>
        /// Works on the static instance rather than this, so calling it on a replaced Burner
        /// detaches from the current one.
        /// </summary>
        public void DetachBurnEventHandler(_IDSBurnerEvents_ProgressEventHandler onBurningProgress,
                                                                               _IDSBurnerEvents_ErrorEventHandler onBurningError,
                                                                               _IDSBurnerEvents_StateChangedEventHandler onBurningStateChanged,
                                                                               _IDSBurnerEvents_PlasmaEventEventHandler onPlasmaEvent)
        {
            _Burner.Progress -= onBurningProgress;
            _Burner.Error -= onBurningError;
            _Burner.StateChanged -= onBurningStateChanged;
            _Burner.PlasmaEvent -= onPlasmaEvent;
        }

        /// <summary>
        /// Also works on the static instance. Attaching the same handlers twice subscribes them
        /// twice.
        /// </summary>
        public void AttachBurnEventHandler(_IDSBurnerEvents_ProgressEventHandler onBurningProgress,
                                                                               _IDSBurnerEvents_ErrorEventHandler onBurningError,
                                                                               _IDSBurnerEvents_StateChangedEventHandler onBurningStateChanged,
                                                                               _IDSBurnerEvents_PlasmaEventEventHandler onPlasmaEvent)
        {
            _Burner.Progress += onBurningProgress;
            _Burner.Error += onBurningError;
            _Burner.StateChanged += onBurningStateChanged;
            _Burner.PlasmaEvent += onPlasmaEvent;
        }
        #endregion
    }
    /// <summary>
    /// Each value is a distinct single bit, for example DVD_R is 0x200, so types that have been
    /// combined into a mask can be tested with a bitwise AND.
    /// </summary>
    public enum MediaType
    {
        RPLS_MEDIATYPE_UNKNOWN = 0x00000000,
        RPLS_MEDIATYPE_FILEDRIVE = 0x00000001,              // it is a normal file drive (e.g, HD, CD-ROM, DVD-ROM, But NOT CD-R or DVD-R)
        RPLS_MEDIATYPE_IMAGEFILE = 0x00000002,              // it is a disk image file
        RPLS_MEDIATYPE_IMAGEFILE_R = 0x00000004,            // it is a disk image file ends with ".r"
        RPLS_MEDIATYPE_CD_ROM = 0x00000008,         // Compact Discs - Read Only 
        RPLS_MEDIATYPE_CD_R = 0x00000010,           // Compact Discs - Recordable 
        RPLS_MEDIATYPE_CD_RW = 0x00000020,          // Compact Discs - Read/Write 
        RPLS_MEDIATYPE_DVD_ROM = 0x00000040,                // DVD-ROM - Read Only 
        RPLS_MEDIATYPE_DVD_RAM = 0x00000080,                // DVD-RAM - Random Access Memory 
        RPLS_MEDIATYPE_DVD_RW = 0x00000100,         // DVD-RW - DVD ReWritable 
        RPLS_MEDIATYPE_DVD_R = 0x00000200,          // DVD-R - DVD Recordable 
        RPLS_MEDIATYPE_DVD_PLUS_RW = 0x00000400,            // DVD+RW - DVD ReWritable 
        RPLS_MEDIATYPE_DVD_PLUS_R = 0x00000800,             // DVD+R - DVD Recordable 
        RPLS_MEDIATYPE_DVD_PLUS_R_DL = 0x00001000,  // DVD+R DL - DVD Dual Layer, Recordable 
        RPLS_MEDIATYPE_DVD_R_DL = 0x00002000,               // DVD-R DL - DVD Dual Layer, Recordable 
        RPLS_MEDIATYPE_BD_ROM = 0x00010000,         // Blu-ray Disc Read Only 
        RPLS_MEDIATYPE_BD_R = 0x00020000,           // Blu-ray Disc Recordable 
        RPLS_MEDIATYPE_BD_RE = 0x00040000,          // Blu-ray Disc Rewritable 
        RPLS_MEDIATYPE_HDDVD_ROM = 0x00100000,              // HD DVD-ROM 
        RPLS_MEDIATYPE_HDDVD_R = 0x00200000,                // HD DVD-R 
        RPLS_MEDIATYPE_HDDVD_RW = 0x00400000,               // HD DVD-RW 
        RPLS_MEDIATYPE_HDDVD_R_DL = 0x00800000              // HD DVD-R Dual Layer
    }
}

namespace Cyrofen.MyDVDApp.Models
{
    /// <summary>
    /// UNKNOWN is 0, so an uninitialized DiscType reads as UNKNOWN.
    /// </summary>
    public enum DiscType
    {
        UNKNOWN = 0,
        DVD14 = 1,
        DVD47 = 2,
        DVD85 = 3,
        BD25 = 4,//common blu-ray disc type
        BD50 = 5,//common blu-ray disc type
        UHDBD25 = 6,//Ultra HD blu-ray disc type
        UHDBD50 = 7,//Ultra HD blu-ray disc type
        UHDBD100 = 8,//Ultra HD blu-ray disc type
        UHDBD128 = 9 //Ultra HD blu-ray disc type
    }
}
