/*
 * Holds a single, process-wide instance of the licensing library (CPixie) and uses it to work out
 * which product tier is installed, report the license details to a model, and answer feature
 * queries from the rest of the application. Init creates the library instance and maps its product
 * ID to a PixieSKUCode through SKUMap. It then lets a "-sku" command-line switch lower that tier
 * and reports registration, serial, beta and codec details to Model. IsFeatureEnabled answers most
 * queries from the static per-tier table FeatureMatrix; for codec rows it falls back to asking the
 * library and caches any positive answer in that table. The unlock and dialog methods flush the
 * library cache, run the library's UI, and then ask the asset database watcher to refresh record
 * lock status; dialogs run on a background thread and report back on the UI dispatcher through
 * PixieDialogClosed.
 */
using System;
using System.Collections.Generic;

using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetWatcherService;
using Braveren.TaltaNia.AssetDb;

using Braveren.AppFramework;
using Braveren.RenroTia.Api;

using Braveren.Pixie;

namespace Braveren.RenroTia.ElromexTools
{
    /// <summary>
    /// The constructor is private, so callers reach the handler through Instance; Init must run
    /// before any member that uses _pixie.
    /// </summary>
    public sealed class PixieHandler : IPixieHandler, IPublicInterface
    {
        #region Const defnitions for Pixie Product Ids
        /// <summary>
        /// Product ID strings that are compared exactly, through SKUMap, with the ID the library
        /// returns in Init. They are also handed back through CPixie.OverridePID when a
        /// command-line switch lowers the tier.
        /// </summary>
        public const string PID_STUDIO_ULTIMATE = "31193";
        public const string PID_STUDIO_PLUS = "31192";
        public const string PID_STUDIO = "31191";
        public const string PID_STUDIO17_TRIAL = "31111";
        public const string PID_STUDIO17_OEM = "31112";
        public const string PID_STUDIO_TRIAL = "39001";
        #endregion

        #region const definitions for Creative Element
        /// <summary>
        /// This GUID string is passed as both the effect and the UI identifier to
        /// RegisterFeatureMatrixCreativeElement at the end of Init, which ties that creative
        /// element to the stream-combining feature row.
        /// </summary>
        private const string StreamCombine_FX = "D7E6F7A5-FC26-4B67-93D0-275BE54B9874";
        private const string StreamCombine_UI = "D7E6F7A5-FC26-4B67-93D0-275BE54B9874";
        private const string EyeSelector_FX = "9DFB93C1-8EE7-4BD7-904E-DC0A7592DCD7";
        private const string EyeSelector_UI_1 = "9DFB93C1-8EE7-4BD7-904E-DC0A7592DCD7";
        private const string EyeSelector_UI_2 = "A40C7125-3B8A-417B-AFF3-864D28514ECD";
        #endregion

        /// <summary>
        /// Static field initializers run in textual order, so this instance is built before
        /// featuresOEMLessThanHD, FeatureMatrix, SKUMap and SKUNameMap are assigned. The
        /// constructor must therefore not read any of those statics.
        /// </summary>
        private static readonly PixieHandler _instance = new PixieHandler();
        public static PixieHandler Instance => _instance;

        /// <summary>
        /// Long-lived library instance, created by Init and freed by a later Init or by Shutdown.
        /// The dialog worker thread does not share it and uses its own instance.
        /// </summary>
        private CPixie _pixie;
        /// <summary>
        /// Written by ShowPixieDialog on the calling thread and read by PixieWorkThread once that
        /// thread runs, to choose which library dialog to open.
        /// </summary>
        private PixieDialogType _PixieDialogType = PixieDialogType.None;
        /// <summary>
        /// Dispatcher of the thread that called ShowPixieDialog. OnPixieDialogClosed posts back to
        /// it, so the desktop is re-enabled and event handlers run on that thread rather than on
        /// the worker.
        /// </summary>
        private System.Windows.Threading.Dispatcher _UIDispatcher = null;
        /// <summary>
        /// Main window handle captured in ShowPixieDialog; the activation-key calls receive it as
        /// text through IntPtr.ToString, which gives the decimal value.
        /// </summary>
        private IntPtr _MainWindowHandle = IntPtr.Zero;

        /// <summary>
        /// Each successful Init sends it one Report per license fact and one Feature report for
        /// each codec the library says is available.
        /// </summary>
        private PixieHandlerMainModel _model = new PixieHandlerMainModel();
        public PixieHandlerMainModel Model => _model;

        /// <summary>
        /// Diagnostic text built while FeatureMatrix is constructed. Every row whose OEM column is
        /// true while its HD column is false appends "Failed on &lt;feature&gt;" and a newline. For
        /// example, the CaptureImport_Import_Video_3GP row (oem true, hd false) adds a line.
        /// </summary>
        private static string featuresOEMLessThanHD = "Checking: all features that disabled in HD SKU are disabled in OEM SKU: \n";

        /// <summary>
        /// Leaves the object in the "no license" state. With SKU None, IsFeatureEnabled returns
        /// false for everything and SKUName is empty until Init succeeds.
        /// </summary>
        private PixieHandler()
        {
            SKU = PixieSKUCode.None;
            IsRegistered = false;
            IsBetaExpired = false;
            BetaPeriod = string.Empty;
            this.TrialDays = 0;
        }

        #region Public properties and methods
        /// <summary>
        /// Tier detected by Init and possibly lowered by CheckCommandLineArgs. None means the
        /// product ID was not recognised, and IsFeatureEnabled and CheckCommandLineArgs then return
        /// early.
        /// </summary>
        public PixieSKUCode SKU { get; private set; }

        public string SKUName
        {
            // Looks the tier up through the dictionary indexer, so a tier with no entry in
            // SKUNameMap would throw KeyNotFoundException. None is handled separately and gives an
            // empty string.
            get => (SKU != PixieSKUCode.None) ? SKUNameMap[SKU] : string.Empty;
        }

        /// <summary>
        /// Read from the library in Init. Together with the tier not being Trial, it decides
        /// whether Init calls UnlockFreeWithRegFeature.
        /// </summary>
        public bool IsRegistered { get; private set; }
        /// <summary>
        /// Set to true only when the library reports BetaState.Expired. Init does not reset it to
        /// false, so a later Init keeps an earlier true value.
        /// </summary>
        public bool IsBetaExpired { get; private set; }
        /// <summary>
        /// If not empty, contains the string to display in the GUI indicating additional information about the release status
        /// </summary>
        public string BetaPeriod { get; private set; }
        /// <summary>
        /// Parsed from the library's trial-period text. For example, "14" gives 14, while text that
        /// is not an integer leaves the previous value (0 after construction).
        /// </summary>
        public int TrialDays { get; private set; }

        #region Public "IInitializable" Interface
        /// <summary>
        /// Returns false without touching SKU or the other properties if the library fails to
        /// initialise or gives no product ID; _pixie still holds the new instance in that case. On
        /// success the order matters. SKU must be set before CheckCommandLineArgs, which returns
        /// early on None and may lower it. CheckCommandLineArgs must run before the reports and the
        /// final IsFeatureEnabled call, so that all of them see the final tier.
        /// </summary>
        public bool Init()
        {
            string sku = string.Empty;
            int trialDays = 0;
            string trialDaysText = "0";
            string serialNum = string.Empty;
            string upgradeID = string.Empty;

            // A repeated Init frees the instance it is about to replace before creating the next
            // one.
            if (_pixie != null)
                _pixie.PixieFree();

            _pixie = new CPixie();

            // Because of short-circuiting, GetProductID is called only when PixieInit succeeds.
            // After a failure, the new instance stays in _pixie until a later Init or Shutdown
            // frees it.
            if (!_pixie.PixieInit() || !_pixie.GetProductID(ref sku))
                return false;

            PixieSKUCode code;
            // An unrecognised product ID becomes None. That turns off every IsFeatureEnabled query
            // and makes the Trial report below true.
            if (!SKUMap.TryGetValue(sku, out code))
                code = PixieSKUCode.None;

            SKU = code;

            this.IsRegistered = _pixie.IsRegistered();

            // Get (and display) the serial number and upgrade ID
            _pixie.GetSerialNumber(ref serialNum);
            _pixie.GetUpgradedID(ref upgradeID);
            _pixie.GetTrialPeriod(ref trialDaysText);
            // A failed parse leaves TrialDays as it was, so the TrialPeriod report then carries
            // the earlier value.
            if (int.TryParse(trialDaysText, out trialDays))
                TrialDays = trialDays;

            //Check the beta values
            string sExpireDate = string.Empty;
            // Only three beta states are handled; any other return leaves IsBetaExpired and
            // BetaPeriod unchanged. In the Period case the date text filled in by the library is
            // appended, so date text D gives "Beta will expire: D".
            switch (_pixie.GetBetaPeriod(ref sExpireDate))
            {
                case BetaState.Expired:
                    this.IsBetaExpired = true;
                    break;
                case BetaState.Period:
                    this.BetaPeriod = "Beta will expire: " + sExpireDate;
                    break;
                case BetaState.Release:
                    this.BetaPeriod = "Release";
                    break;
            }

            // Runs after SKU is set because it returns at once on None and may lower SKU. It runs
            // before the reports so that Model sees the overridden tier.
            CheckCommandLineArgs();

            _model.Report(PixieReportType.SKU, SKU);
            _model.Report(PixieReportType.Registered, IsRegistered);
            _model.Report(PixieReportType.SerialNumber, serialNum);
            _model.Report(PixieReportType.UpgradeID, upgradeID);
            _model.Report(PixieReportType.BetaPeriod, this.BetaPeriod);
            // Trial is reported as true when the product ID matched no known tier (SKU None), not
            // when SKU is Trial.
            _model.Report(PixieReportType.Trial, SKU == PixieSKUCode.None);
            _model.Report(PixieReportType.TrialPeriod, this.TrialDays);

            // Passing false is the silent form: IsCodecEnabled turns silent=true into this same
            // false argument. Each available codec adds a separate Feature report with its short
            // name.
            if (_pixie.IsFeatureMPEG2(false))
                _model.Report(PixieReportType.Feature, "MPEG2");
            if (_pixie.IsFeatureMPEG4(false))
                _model.Report(PixieReportType.Feature, "MPEG4");
            if (_pixie.IsFeatureH264(false))
                _model.Report(PixieReportType.Feature, "H264");
            if (_pixie.IsFeatureH264MVC(false))
                _model.Report(PixieReportType.Feature, "MVC");
            if (_pixie.IsFeatureDolby51(false))
                _model.Report(PixieReportType.Feature, "Dolby5.1");
            if (_pixie.IsFeatureDolby2(false))
                _model.Report(PixieReportType.Feature, "Dolby2");
            if (_pixie.IsFeatureMP3(false))
                _model.Report(PixieReportType.Feature, "MP3");
            if (_pixie.IsFeatureAMR(false))
                _model.Report(PixieReportType.Feature, "AMR");
            if (_pixie.IsFeatureAAC(false))
                _model.Report(PixieReportType.Feature, "AAC");

            // Registered installs of any tier other than Trial get the registration-gated features
            // unlocked. Because the override has already run, a tier lowered to Trial on the
            // command line skips this step.
            if (IsRegistered && SKU != PixieSKUCode.Trial)
                _pixie.UnlockFreeWithRegFeature();

            // Resolved through the feature table. That row is on for Plus, Ultimate and Trial and
            // off for HD and OEM, so only those three tiers register the stream-combining element
            // as enabled, and SKU None registers it as disabled.
            bool enabled = this.IsFeatureEnabled(PixieFeatureenum.General_Combining_video_two_streams_to_one_S3D_stream);

            CPixie.RegisterFeatureMatrixCreativeElement(StreamCombine_FX, StreamCombine_UI, enabled);

            return true;
        }

        /// <summary>
        /// Uses _pixie directly, so Init must have run first. Afterwards every PixieDialogClosed
        /// handler is detached, so the singleton no longer holds references to subscribers.
        /// </summary>
        public void Shutdown()
        {
            _pixie.PixieFree();

            if (PixieDialogClosed != null)
            {
                // GetInvocationList returns an array, so removing handlers from the event does not
                // affect the loop over it; each entry is removed with the same delegate it was
                // added as.
                Delegate[] subscribers = PixieDialogClosed.GetInvocationList();
                foreach (Delegate subscriber in subscribers)
                {
                    PixieDialogClosed -= subscriber as Action<bool>;
                }
            }
        }

        #endregion

        #region Public "IPublicInterface" Interface
        /// <summary>
        /// Fixed name exposed through IPublicInterface.
        /// </summary>
        public string Description { get { return "Pixie Handler"; } }
        #endregion

        #region Public methods
        /// <summary>
        /// Returns false without showing any UI when the effect manager service is missing or the
        /// operator named by the three GUIDs is not locked; the library cache is flushed before
        /// that lock check. Otherwise it shows the library's unlock UI for the effect and UI GUIDs
        /// (the engine GUID takes part only in the lock check), refreshes database record status,
        /// asks the runtime to recompile, and returns the library's result. The record status
        /// refresh runs on both paths.
        /// </summary>
        public bool UnlockCreativeElement(Guid engGUID, Guid fxGUID, Guid uiGUID)
        {
            IEffectManager fxManager = PublicInterface.Get<IEffectManager>();
            if (fxManager == null)
                return false;

            ClearCache();

            if (!fxManager.IsLocked(new OperatorId(engGUID, fxGUID, uiGUID)))
            {
                UpdateDbRecordStatus();
                return false;
            }
            bool res = _pixie.UnlockCreativeElementWithUI(fxGUID.ToString(), uiGUID.ToString());
            UpdateDbRecordStatus();

            // The recompile runs after any unlock attempt, whatever its result, and only when a
            // runtime service is registered.
            IRuntime runtime = PublicInterface.Get<IRuntime>();
            if (runtime != null)
                runtime.Recompile();

            return res;
        }

        /// <summary>
        /// Takes one of two paths depending on the record type of guid. A file record goes through
        /// the import service's media-file lock check and its UI variant. Any other record treats
        /// selection (or just guid when selection is null) as effect items, collects the distinct
        /// locked effect/UI GUID pairs, and shows one unlock UI for all of them. Returns false when
        /// a service or the record is missing, when the file is not locked, or when no locked
        /// effect is found. Once the record has been found, record status is refreshed before every
        /// return.
        /// </summary>
        public bool UnlockLibraryElement(Guid guid, List<Guid> selection)
        {
            IAssetDbQuery assetdb = PublicInterface.Get<IAssetDbQuery>();
            IEffectManager fxManager = PublicInterface.Get<IEffectManager>();
            if (assetdb == null || fxManager == null)
                return false;

            bool res = false;

            ClearCache();

            // Get the record of the given guid
            IDbObject db = assetdb.GetDbObject(guid);

            if (db == null || db.Record == null)
                return false;

            if (db.Record is DbFileRecord)
            {
                DbFileRecord file = (db.Record as DbFileRecord);
                IAssetDbImport import = PublicInterface.Get<IAssetDbImport>();
                // A media file that is not feature-locked ends the call with false after the
                // status refresh, and no UI is shown.
                if (!import.IsMediaFileFeatureLocked(file.FullPath))
                {
                    UpdateDbRecordStatus();
                    return false;
                }

                // Reset the next display UI request
                IMediaManager mediaMgr = PublicInterface.Get<IMediaManager>();
                if(mediaMgr != null)
                    mediaMgr.ResetNextDisplayUIRequest();

                // res takes the return value of the UI variant of the lock check for the file's
                // full path and is returned unchanged after the final status refresh.
                res = import.IsMediaFileFeatureLockedWithUI(file.FullPath);
            }
            else
            {
                // Do an UI unlock of CreativeComponent GUID's.

                // First put the guid into the selection
                if (selection == null)
                {
                    selection = new List<Guid>();
                    selection.Add(guid);
                }

                // Parallel lists: index k in fxGuidList and index k in uiGuidList together name
                // one effect, so they are always appended together and stay the same length.
                List<string> fxGuidList = new List<string>();
                List<string> uiGuidList = new List<string>();

                foreach (Guid g in selection)
                {
                    IDbObject sdb = assetdb.GetDbObject(g);
                    if (sdb != null && sdb.Record != null)
                    {
                        DbFxRecord fxRec = null;
                        // Sub-records resolve to the effect record of their SuperRecord. Records
                        // of other types, and sub-records whose parent is not an effect record,
                        // leave fxRec null and are skipped.
                        if (sdb.Record is DbFxRecord)
                        {
                            fxRec = sdb.Record as DbFxRecord;
                        }
                        else if (sdb.Record is DbSubRecord)
                        {
                            DbSubRecord subrec = (sdb.Record as DbSubRecord);
                            if (subrec != null)
                                fxRec = subrec.SuperRecord as DbFxRecord;
                        }

                        // Only operators the effect manager reports as locked are queued. The lock
                        // check uses all three GUIDs, while only the effect and UI GUIDs are sent
                        // to the library.
                        if (fxRec != null && fxManager.IsLocked(new OperatorId(fxRec.EngineGuid, fxRec.EffectGuid, fxRec.UIGuid)))
                        {
                            bool addFxGuid = true;
                            string fxGuid = fxRec.EffectGuid.ToString();
                            string uiGuid = fxRec.UIGuid.ToString();

                            // Linear duplicate check on the (effect, UI) pair. For example, two
                            // selected sub-records of the same effect resolve to one pair and are
                            // queued once, while the same effect GUID with a different UI GUID is
                            // queued separately.
                            for (int i = 0; i < fxGuidList.Count; i++)
                            {
                                if (fxGuidList[i] == fxGuid && uiGuidList[i] == uiGuid)
                                {
                                    addFxGuid = false;
                                    break;
                                }
                            }

                            if (addFxGuid)
                            {
                                fxGuidList.Add(fxGuid);
                                uiGuidList.Add(uiGuid);
                            }
                        }
                    }
                }

                // When nothing in the selection is locked, no UI is shown and res stays false.
                if (fxGuidList.Count > 0)
                {
                    res = _pixie.UnlockCreativeElementListWithUI(fxGuidList, uiGuidList);
                }
            }

            // Runs for both branches, including when no unlock UI was shown, so lock indicators
            // follow whatever the library now reports.
            UpdateDbRecordStatus();
            return res;
        }

        /// <summary>
        /// Static flush of the library cache. This class calls it before lock checks, before record
        /// status refreshes, and at the start of each unlock method.
        /// </summary>
        public void ClearCache()
        {
            CPixie.FlushCache();
        }

        /// <summary>
        /// Flushes the cache, then asks the watcher registered under "DbEntryWatcher" to refresh
        /// record status. It does nothing further when the watcher service is missing or the named
        /// watcher is not an IDbEntryWatcher. It is called after unlock attempts and after a
        /// successful dialog, in the latter case on the dialog worker thread.
        /// </summary>
        public void UpdateDbRecordStatus()
        {
            ClearCache();

            IAssetWatcherService assetWatcherService = PublicInterface.Get<IAssetWatcherService>();
            if (assetWatcherService != null)
            {
                IDbEntryWatcher watcher = assetWatcherService.GetWatcherByName("DbEntryWatcher") as IDbEntryWatcher;
                if (watcher != null)
                    watcher.UpdateDbRecordStatus();
            }
        }
        #endregion

        /// <summary>
        /// Asks the library directly on every call and does not consult SKU or FeatureMatrix.
        /// silent is inverted into the library's flag, so silent=false passes true. Any value not
        /// listed, including every non-codec feature, returns false. Requires _pixie from Init.
        /// </summary>
        public bool IsCodecEnabled(PixieFeatureenum codec, bool silent)
        {
            switch (codec)
            {
                case PixieFeatureenum.Pixie_IsMP3Activated:
                    return _pixie.IsFeatureMP3(!silent);
                case PixieFeatureenum.Pixie_Mpeg2Activated:
                    return _pixie.IsFeatureMPEG2(!silent);
                case PixieFeatureenum.Pixie_Mpeg4Activated:
                    return _pixie.IsFeatureMPEG4(!silent);
                case PixieFeatureenum.Pixie_H264Activated:
                    return _pixie.IsFeatureH264(!silent);
                case PixieFeatureenum.Pixie_IsMVCActivated:
                    return _pixie.IsFeatureH264MVC(!silent);
                case PixieFeatureenum.Pixie_IsAACActivated:
                    return _pixie.IsFeatureAAC(!silent);
                case PixieFeatureenum.Pixie_IsDolby2Activated:
                    return _pixie.IsFeatureDolby2(!silent);
                case PixieFeatureenum.Pixie_IsDolby5Activated:
                    return _pixie.IsFeatureDolby51(!silent);
                case PixieFeatureenum.Pixie_IsAMRActivated:
                    return _pixie.IsFeatureAMR(!silent);
                default:
                    return false;
            }
        }

        #region Pixie Feature Matrix
        /// <summary>
        /// One table row: a feature plus an on/off flag for each tier. The constructor takes its
        /// flags in the order oem, hd, plus, ultimate, trial, which differs from the field order,
        /// so row literals list OEM first. For example, (Export_Export_to_Disk_DVD, true, true,
        /// true, true, false) is on for every tier except Trial.
        /// </summary>
        struct _FeatureMatrix
        {
            public PixieFeatureenum Feature;
            public bool HD;
            public bool Plus;
            public bool Ultimate;
            public bool OEM;
            public bool Trial;
            
            public _FeatureMatrix(PixieFeatureenum feature, bool oem, bool hd, bool plus, bool ultimate, bool trial)
            {
                Feature = feature;
                HD = hd;
                Plus = plus;
                Ultimate = ultimate;
                OEM = oem;
                Trial = trial;

                // Runs while the static FeatureMatrix array is built and appends to
                // featuresOEMLessThanHD. That field is declared earlier in the class, so it is
                // already initialised when the rows are constructed.
                if(OEM && !HD)
                    featuresOEMLessThanHD += "Failed on " + feature.ToString() + "\n"; 
            }

        }

        /// <summary>
        /// Static table shared by the singleton and searched linearly by IsFeatureEnabled. The
        /// codec rows come first and end at the Nicholson_LastCodec row, and the whole table ends
        /// at the Nicholson_LastFeature row; searches stop on reaching those rows. A feature whose
        /// enum value is below IsFeatureEnabled's threshold must therefore sit before
        /// Nicholson_LastCodec, or it is reported as disabled. Codec rows are not fixed:
        /// IsFeatureEnabled sets a tier column to true once the library reports that codec
        /// available.
        /// </summary>
        private static readonly _FeatureMatrix[] FeatureMatrix = new _FeatureMatrix[]
        {
            new _FeatureMatrix( PixieFeatureenum.Pixie_Mpeg2Activated, false, false, false, false, false ),
            new _FeatureMatrix( PixieFeatureenum.Pixie_Mpeg4Activated, false, false, false, false, false ),
            new _FeatureMatrix( PixieFeatureenum.Pixie_H264Activated, false, false, false, false, false ),
            new _FeatureMatrix( PixieFeatureenum.Pixie_IsMP3Activated, false, false, false, false, false ),
            new _FeatureMatrix( PixieFeatureenum.Pixie_IsAACActivated, false, false, false, false, false ),
            new _FeatureMatrix( PixieFeatureenum.Pixie_IsDolby2Activated, false, false, false, false, false ),
            new _FeatureMatrix( PixieFeatureenum.Pixie_IsDolby5Activated, false, false, false, false, false ),
            new _FeatureMatrix( PixieFeatureenum.Pixie_IsAMRActivated, false, false, false, false, false ),
            new _FeatureMatrix( PixieFeatureenum.Pixie_IsMVCActivated, false, false, false, false, false ),
            new _FeatureMatrix( PixieFeatureenum.Pixie_Is4KActivated, false, false, false, true, true),
            new _FeatureMatrix( PixieFeatureenum.Pixie_Is360Activated, false, false, false, true, true),
            new _FeatureMatrix( PixieFeatureenum.Pixie_IsCineFormActivated, false, true, true, true, false ), // For consistency purposes in this table CineForm should match with Export_Export_to_File_CineForm
            new _FeatureMatrix( PixieFeatureenum.Pixie_IsGIFActivated, false, false, true, true, false ), // For consistency purposes in this table GIF should match with Export_Export_to_Image_GIF_Animated

            new _FeatureMatrix( PixieFeatureenum.Nicholson_LastCodec, false, false, false, true, true ),
            new _FeatureMatrix( PixieFeatureenum.CaptureImport_AddChange_Meta_data_create_collection, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.CaptureImport_AddChange_Meta_data_create_new_tag, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.CaptureImport_Import_Video_3GP, true, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.CaptureImport_Mark_InMark_Out_on_source, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.ControlPanel_Keyboard_Settings, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.ControlPanel_Watchfolders_as_is, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.DVD_Editor, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.DVD_Multiple_DVD_menus, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.DVD_EntryLevelUser_Tracks_Set, false, false, false, false, false ),
            new _FeatureMatrix( PixieFeatureenum.DVD_Trim_button_thumbnail, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Export_Codec_Support, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Export_Export_to_Disk, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Export_Export_to_Disk_Blu_ray_Disc, false, true, true, true, false ),
            new _FeatureMatrix( PixieFeatureenum.Export_Export_to_Disk_DVD, true, true, true, true, false ),
            new _FeatureMatrix( PixieFeatureenum.Export_Export_to_File_3GPP_DecodeEncode, true, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Export_Export_to_File_XAVC, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Export_Export_to_File_Audio_MP3_Encode, true, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Export_Export_to_File_H_265, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Export_Export_to_File_CineForm, false, false, false, true, false ),
            new _FeatureMatrix( PixieFeatureenum.Export_Export_to_Image_Sequence_, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Export_Export_to_Image_GIF_Animated, false, false, true, true, false ),
            new _FeatureMatrix( PixieFeatureenum.General_Green_sheet, false, false, false, true, true ),
            new _FeatureMatrix( PixieFeatureenum.General_Project_imports_in_PS, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.General_ScoreFitter_in_PS, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.General_3D_Support, true, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.General_Advanced_stereoscopic_3D_workflow_MVC_prosumer, true, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.General_Combining_video_two_streams_to_one_S3D_stream, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Import_Cloud, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Import_Scan_for_assets, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Import_Stop_motion, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Import_Modes, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Import_Metadata, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.ControlPannel_StorageLocation_DiscProjects, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.ControlPannel_StorageLocation_DiscMenus, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.ControlPanel_ProjectSettings_Trim_Mode, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Library_Full_Size_Library, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Library_AddingManaging_Tags, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Library_Smart_ArchiveRestore_of_Project_and_Used_Media, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Library_Collections, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Library_ProjectBins, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Library_Filtering_by_Date, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Library_Filtering_by_Tags, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Library_List_view, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Library_Make_New_Shortcut_to_Media, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Library_Create_Media_Subclip, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Library_Property_View, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Library_Show_thumbnail_indicators, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Library_Sub_Collections, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Library_Upload_to_Cloud, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Media_Editor_Compress_Adjust_Settings, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Media_Editor_Disabling_Effects, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Media_Editor_De_Esser_Presets, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Media_Editor_De_Esser_Adjust_Settings, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Media_Editor_Expand_Presets, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Media_Editor_Expand_Adjust_Settings, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Media_Editor_FX_CopyPaste, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Media_Editor_Selective_Brightness_Saturation, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Media_Editor_Image_Zoom, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Media_Editor_Markers, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Media_Editor_Navigator, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Media_Editor_Audio_normalize, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Media_Editor_WaveformFrequency_Toggle, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Media_Editor_Zoom_Slider, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Media_Editor_Audio_Audio_noise_removal, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Media_Editor_FX_SoloComposite, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Media_Editor_FX_Save_as_Effect_Composition, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Media_Editor_TransitionsInOut, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.MenuItem_New_Disc, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.MenuItem_Disc_From_Movie, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.OpenProjectDialog_MovieProjects, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.OpenProjectDialog_DvdProjects, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Plug_ins_3rd_Party_high_value_plug_ins_Red_Giant, false, false, false, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Plug_ins_Allow_additional_plug_ins, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Plug_ins_Braveren_Pinnacle_Plug_ins_all, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Plug_ins_100_x_3rd_party_transitions_ProDad, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Plug_ins_Scorefitter_Vol__1, false, false, false, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Plug_ins_Scorefitter_Vol__2, false, false, false, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Plug_ins_Creative_Pack_Vol__1, false, false, false, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_6_Tracks, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_24_12V12A_Tracks, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_EntryLevelUser_Tracks_Set, false, false, false, false, false ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Unlimited_VideoAudio_Tracks, false, false, false, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Alternate_editing_modes_accesed_via_ALT_key, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_FX_Filter_Operations__CopyPaste_to_another_clip_on_timeline, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Correction_Operations_CopyPaste_to_another_clip_on_timeline, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Save_as_Correction_Composition, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Effects_Keyframes, true, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Audio_keyframing_in_track, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_AudioDucking, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Markers, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Preview_window_Jog_wheel, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Timeline_in_Timeline, true, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Project_inside_Timeline, true, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Edit_modes, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Selection_Operations_Select_after_Playline, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Allow_second_trim_point_on_a_track, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Source_Preview_InsertToTimelineSendToTimeline, true, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Source_Preview_MarkInMarkOut_handling, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Source_Preview_SaveRestore_last_MIMO_settings, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Source_Preview_VA_toggle_button, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Preview_Marker_display, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Preview_Scrubber_time_code_detials, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Preview_Time_code_duration_display, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Preview_Time_code_position_display, true, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Preview_Dual_view_in_editing, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Preview_Trim_view_Single_display, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Navigator_view_in_timeline, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_NavigatorMode_State_in_movie, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_NavigatorMode_State_in_dvd, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Classic_clip_insert_simulation, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Tool_buttons_Trim, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Tool_buttons__Customize_tool_bar, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Tool_buttons__Dynamic_transition, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Tool_buttons_Create_Range, false, false, false, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Range_Operations, false, false, false, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Track_Copy, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Track_Move, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Track_Primary_track_selector, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Track__Protection, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Track_Track_FX, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Save_as_Effect_Composition, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Transition_Operations__CopyPaste_to_another_position, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Audio_Audio_mixer_Keyframe_Levels, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Audio_Audio_mixer__Pan, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Audio_Selection_Disband_Audio_Tracks, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_Audio_Surround_mixing_Dolby_5_1, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Titler_Add_motion_from_Upper_Library_, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Titler_Animate_motions_picons_for_preview, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Titler_Compact_Library, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Titler_Group_Align, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Titler_Group_layers, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Titler_More_than_8_layers_allowed, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Titler_My_Looks, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Titler_Motion_Titles, true, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Titler_Settings, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.TrackTransparency, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Titler_Vector_shapes_w_editable_nodes, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Titler_VideoPhoto_as_texture_in_text, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Titler_Pan_scene_freely, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Library_Triple_scoop_music, true, true, true, true, false ),
            new _FeatureMatrix( PixieFeatureenum.Library_Muserk_music, true, true, true, true, false ),
            new _FeatureMatrix( PixieFeatureenum.MotionTrack, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.MotionTrackWithFilterMask, false, false, false, true, true ),
            new _FeatureMatrix( PixieFeatureenum.FollowObjectsFeature, false, false, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.MorphingTransitionFeature, false, false, false, true, true ),
            new _FeatureMatrix( PixieFeatureenum.PaintEffectsFeature, false, false, false, true, true ),
            new _FeatureMatrix( PixieFeatureenum.LensCorrectionFeature, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.MatchColorFeature, false, false, false, false, false ),
            new _FeatureMatrix( PixieFeatureenum.ClipFitFeature, false, true, true, true, false ),
            new _FeatureMatrix( PixieFeatureenum.Timeline_34PointFeature, false, false, true, true, false ),
            new _FeatureMatrix( PixieFeatureenum.MediaEditorColorFeature, false, true, true, true, false ),
            new _FeatureMatrix( PixieFeatureenum.SeamlessTransition, false, false, false, true, false ),
            new _FeatureMatrix( PixieFeatureenum.DynamicSplitScreenFeature, false, false, false, true, false ),
            new _FeatureMatrix( PixieFeatureenum.ColorToneCurve, false, false, true, true, false ),
            new _FeatureMatrix( PixieFeatureenum.ColorWheels, false, false, false, true, false ),
            new _FeatureMatrix( PixieFeatureenum.ColorWaveForm, false, false, false, true, false ),
            new _FeatureMatrix( PixieFeatureenum.Color_SelectiveVectorScope, false, false, false, true, false ),
            new _FeatureMatrix( PixieFeatureenum.Color_Operations_CopyPaste, false, false, false, true, false ),
            new _FeatureMatrix( PixieFeatureenum.PanoramaTimeFreeze, false, false, false, true, false ),
            new _FeatureMatrix( PixieFeatureenum.BatchExport, false, false, true, true, false ),
            new _FeatureMatrix( PixieFeatureenum.MaskClipAndTrack, false, false, false, true, false ),
            new _FeatureMatrix( PixieFeatureenum.TimeRemap, false, true, true, true, false ),
            new _FeatureMatrix( PixieFeatureenum.KeyFramesFeature, false, true, true, true, true ),
            new _FeatureMatrix( PixieFeatureenum.Motion3DTrack, false, false, false, false, false ),
            new _FeatureMatrix( PixieFeatureenum.Nesting, false, false, true, true, false ),
            new _FeatureMatrix( PixieFeatureenum.MaskSaveLoad, false, false, false, true, false ),
            new _FeatureMatrix( PixieFeatureenum.ClipMask, false, false, false, true, false ),
            new _FeatureMatrix( PixieFeatureenum.MaskImportAsShape, false, false, false, true, false ),
            new _FeatureMatrix( PixieFeatureenum.AddObjectToMask, false, false, false, true, false ),
            new _FeatureMatrix( PixieFeatureenum.MaskFreeHandTool, false, false, false, true, false ),
            new _FeatureMatrix( PixieFeatureenum.DynamicRasterMaskShape, false, false, false, true, false ),
            new _FeatureMatrix( PixieFeatureenum.FaceMotionTrack, false, false, false, true, false ),
            new _FeatureMatrix( PixieFeatureenum.ClipBlendModes, false, false, true, true, false ),
            new _FeatureMatrix( PixieFeatureenum.Nicholson_LastFeature, false, false, false, true, true ),
        };
        #endregion

        #region Pixie shortcut methods
        /// <summary>
        /// Returns false whenever SKU is None. Three aliases are first redirected to their export
        /// rows; for example, Pixie_IsGIFActivated reads the Export_Export_to_Image_GIF_Animated
        /// row, which is on for Plus and Ultimate. Features whose enum value is below n take the
        /// codec path, which searches only the rows before Nicholson_LastCodec and may ask the
        /// library. All other features search up to Nicholson_LastFeature and use only the table. A
        /// tier value not handled by the switches leaves the result false.
        /// </summary>
        public bool IsFeatureEnabled(PixieFeatureenum feature)
        {
            if (SKU == PixieSKUCode.None)
                return false;

            //The below loop will exit the function if it goes to the end of the array
            int n = 15;
            int i;
            bool enabled = false;

            switch (feature)
            {
                case PixieFeatureenum.Pixie_IsBluRayDiscActivated: feature = PixieFeatureenum.Export_Export_to_Disk_Blu_ray_Disc; break;
                case PixieFeatureenum.Pixie_IsImageSeqActivated: feature = PixieFeatureenum.Export_Export_to_Image_Sequence_; break;
                case PixieFeatureenum.Pixie_IsGIFActivated: feature = PixieFeatureenum.Export_Export_to_Image_GIF_Animated; break;
            }

            // The path is chosen by the numeric values of PixieFeatureenum, so reordering that
            // enum changes which features are treated as codecs.
            if ((int)feature < n)
            {
                // The loop compares the current row first and checks the advanced row against the
                // sentinel, so a match at index 0 needs no step and reaching the
                // Nicholson_LastCodec row returns false. For example, Pixie_H264Activated stops at
                // index 2, after Mpeg2 and Mpeg4.
                for (i = 0; feature != FeatureMatrix[i].Feature; )
                {
                    if (FeatureMatrix[++i].Feature == PixieFeatureenum.Nicholson_LastCodec)
                    {
                        return false;
                    }
                }

                // All codec rows start false for every tier, so the first query for a codec under
                // any tier falls through to the library probe below.
                switch (SKU)
                {
                    case PixieSKUCode.HD:
                        {
                            enabled = FeatureMatrix[i].HD;
                            break;
                        }
                    case PixieSKUCode.Plus:
                        {
                            enabled = FeatureMatrix[i].Plus;
                            break;
                        }
                    case PixieSKUCode.Trial:
                        {
                            enabled = FeatureMatrix[i].Trial;
                            break;
                        }
                    case PixieSKUCode.Ultimate:
                        {
                            enabled = FeatureMatrix[i].Ultimate;
                            break;
                        }
                    case PixieSKUCode.OEM:
                        {
                            enabled = FeatureMatrix[i].OEM;
                            break;
                        }
                }

                if (enabled) // Feature is enabled in this product - return "enabled".
                {
                    return true;
                }

                // If the result was disabled, then continue to probe the SKU for this codec.
                switch (feature)
                {
                    case PixieFeatureenum.Pixie_IsMP3Activated:
                        {
                            enabled = _pixie.IsFeatureMP3(true);
                            break;
                        }
                    case PixieFeatureenum.Pixie_Mpeg2Activated:
                        {
                            enabled = _pixie.IsFeatureMPEG2(true);
                            break;
                        }
                    case PixieFeatureenum.Pixie_Mpeg4Activated:
                        {
                            enabled = _pixie.IsFeatureMPEG4(true);
                            break;
                        }
                    case PixieFeatureenum.Pixie_H264Activated:
                        {
                            enabled = _pixie.IsFeatureH264(true);
                            break;
                        }
                    case PixieFeatureenum.Pixie_IsMVCActivated:
                        {
                            enabled = _pixie.IsFeatureH264MVC(true);
                            break;
                        }
                    case PixieFeatureenum.Pixie_IsAACActivated:
                        {
                            enabled = _pixie.IsFeatureAAC(true);
                            break;
                        }
                    case PixieFeatureenum.Pixie_IsDolby2Activated:
                        {
                            enabled = _pixie.IsFeatureDolby2(true);
                            break;
                        }
                    case PixieFeatureenum.Pixie_IsDolby5Activated:
                        {
                            enabled = _pixie.IsFeatureDolby51(true);
                            break;
                        }
                    case PixieFeatureenum.Pixie_IsAMRActivated:
                        {
                            enabled = _pixie.IsFeatureAMR(true);
                            break;
                        }
                }

                // The probe above passes true, the same argument IsCodecEnabled passes when silent
                // is false. A positive answer is written into the current tier's column, and
                // because array elements of a struct type are changed in place, later calls for
                // that codec and tier return true from the table without probing. A negative
                // answer is not stored and is probed again next time. Example: a first Plus query
                // for Pixie_Mpeg2Activated finds false, the library says true, and the Plus column
                // becomes true.
                if (enabled)
                {
                    // Save out the local copy of the SKU codec enablement to spare the querying of the SKU next time.
                    switch (SKU)
                    {
                        case PixieSKUCode.HD:
                            {
                                FeatureMatrix[i].HD = true;
                                break;
                            }
                        case PixieSKUCode.Plus:
                            {
                                FeatureMatrix[i].Plus = true;
                                break;
                            }
                        case PixieSKUCode.Trial:
                            {
                                FeatureMatrix[i].Trial = true;
                                break;
                            }
                        case PixieSKUCode.Ultimate:
                            {
                                FeatureMatrix[i].Ultimate = true;
                                break;
                            }
                        case PixieSKUCode.OEM:
                            {
                                FeatureMatrix[i].OEM = true;
                                break;
                            }
                    }
                }
            }
            else
            {
                //Figure out if the feature is enabled.

                for (i = 0; feature != FeatureMatrix[i].Feature; )
                {
                    // Same search as the codec path but bounded by Nicholson_LastFeature, so codec
                    // rows can also be matched here. A feature missing from the table returns
                    // false.
                    if (FeatureMatrix[++i].Feature == PixieFeatureenum.Nicholson_LastFeature)
                    {
                        return false;
                    }
                }

                // Table-only answer with no library fallback. For example, Timeline_Track_Copy is
                // off for OEM and HD and on for Plus, Ultimate and Trial.
                switch (SKU)
                {
                    case PixieSKUCode.HD:
                        {
                            enabled = FeatureMatrix[i].HD;
                            break;
                        }
                    case PixieSKUCode.Plus:
                        {
                            enabled = FeatureMatrix[i].Plus;
                            break;
                        }
                    case PixieSKUCode.Trial:
                        {
                            enabled = FeatureMatrix[i].Trial;
                            break;
                        }
                    case PixieSKUCode.Ultimate:
                        {
                            enabled = FeatureMatrix[i].Ultimate;
                            break;
                        }
                    case PixieSKUCode.OEM:
                        {
                            enabled = FeatureMatrix[i].OEM;
                            break;
                        }
                }
            }

            return enabled;
        }
        #endregion

        /// <summary>
        /// Returns null when the library call fails. Otherwise the text is parsed with
        /// System.Version, which throws on text that is not a valid version: "5.1" parses, while
        /// "5" throws because a minor part is required.
        /// </summary>
        public Version GetBuildNumber()
        {
            string version = string.Empty;

            if (!CPixie.GetBuildNumber(ref version))
                return null;
            return new Version(version);
        }

        /// <summary>
        /// Must be called on the UI thread, because it captures that thread's dispatcher and reads
        /// Application.Current.MainWindow. Returns false only for PixieDialogType.None. Otherwise
        /// it disables the desktop, starts a background worker and returns true at once; the
        /// dialog's result arrives later through PixieDialogClosed, by which time the desktop has
        /// been re-enabled. As a background thread, the worker does not keep the process alive at
        /// exit.
        /// </summary>
        public bool ShowPixieDialog(PixieDialogType dialog)
        {
            if (dialog == PixieDialogType.None)
                return false;

            _UIDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            _MainWindowHandle = new System.Windows.Interop.WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;

            IDesktop desktop = PublicInterface.Get<IDesktop>();
            if (desktop != null)
                desktop.DisableStudio();

            // The worker reads the dialog type from this field once it starts, rather than
            // receiving it as a thread argument.
            _PixieDialogType = dialog;

            System.Threading.Thread PixieThread = new System.Threading.Thread(PixieWorkThread);
            PixieThread.IsBackground = true;
            PixieThread.Start();

            return true;
        }

        /// <summary>
        /// Raised on the dispatcher captured by ShowPixieDialog with the dialog's success flag;
        /// Shutdown removes every handler.
        /// </summary>
        public event System.Action<bool> PixieDialogClosed;

        /// <summary>
        /// BeginInvoke queues the work and returns, so the worker thread finishes without waiting
        /// for the handlers. The desktop is re-enabled before the handlers run. Success is false
        /// after a library init failure or for a dialog type with no case.
        /// </summary>
        private void OnPixieDialogClosed(bool Success)
        {
            _UIDispatcher.BeginInvoke((Action)delegate()
            {
                IDesktop desktop = PublicInterface.Get<IDesktop>();
                if (desktop != null)
                    desktop.EnableStudio();

                if (PixieDialogClosed != null)
                    PixieDialogClosed(Success);
            });
        }

        /// <summary>
        /// Uses a private CPixie instance, separate from _pixie, that is created, initialised and
        /// freed on this thread. Both exit paths free it and then call OnPixieDialogClosed once,
        /// which re-enables the desktop that ShowPixieDialog disabled.
        /// </summary>
        private void PixieWorkThread()
        {
            #region internal variables
            string sku = "";
            bool success = false;
            CPixie _Pixie = new CPixie();
            #endregion

            if (!_Pixie.PixieInit() || !_Pixie.GetProductID(ref sku))
            {
                _Pixie.PixieFree();
                // Notify the PixieHandler that moniters for such an event.
                OnPixieDialogClosed(false);
                return;
            }

            // A dialog type with no case here leaves success false, so only the notification is
            // sent.
            switch (_PixieDialogType)
            {
                case PixieDialogType.Registration:
                    success = _Pixie.Register();

                    // As in Init, registration-gated features are unlocked only for registered,
                    // non-trial installs. Here the trial test asks the library directly instead of
                    // using SKU.
                    if (_Pixie.IsRegistered() && !_Pixie.IsStudioTrial())
                        _Pixie.UnlockFreeWithRegFeature();
                    break;
                case PixieDialogType.UnlockStore:
                    success = _Pixie.PurchaseCategory("0");
                    break;
                case PixieDialogType.Purchase:
                    //Purchase category id "9" is Pinnacle Store, which allows you to buy upgrades among available purchase winodw.
                    success = _Pixie.PurchaseCategory("9");
                    break;
                case PixieDialogType.PurchaseActivationKeys:
                    // The activation-key calls receive the captured main window handle as text;
                    // the other dialog calls take no handle.
                    success = _Pixie.PurchaseKeys(_MainWindowHandle.ToString());
                    break;
                case PixieDialogType.EnterActivationKeys:
                    success = _Pixie.EnterKeys(_MainWindowHandle.ToString());
                    break;
                case PixieDialogType.ViewActivationKeys:
                    success = _Pixie.ViewKeys(_MainWindowHandle.ToString());
                    break;
                case PixieDialogType.RegenerateActivationKeys:
                    success = _Pixie.RegenerateKeys(_MainWindowHandle.ToString());
                    break;
                case PixieDialogType.Upgrade:
                    success = _Pixie.Upgrade();
                    break;
            }

            // The instance is freed before the status refresh and the notification.
            _Pixie.PixieFree();

            // Only a successful dialog refreshes database lock status. The refresh runs on this
            // worker thread and finishes before the notification is queued.
            if(success)
                UpdateDbRecordStatus();

            // Notify the PixieHandler that moniters for such an event.
            OnPixieDialogClosed(success);
        }

        /// <summary>
        /// Lets a "-sku &lt;tier&gt;" command-line switch lower the detected tier, and does nothing
        /// when no tier was detected. Switch names and values are compared after ToUpper, so "-sku
        /// plus" matches. Values are matched against HD, PLUS, ULTIMATE, OEM and TRIAL; anything
        /// else maps to None and changes nothing.
        /// </summary>
        internal void CheckCommandLineArgs()
        {
            if (SKU == PixieSKUCode.None)
                return;

            string[] args = Environment.GetCommandLineArgs();

            for (int i = 0; i < args.Length; i++)
            {
                string s = args[i].ToUpper();

                // A "-sku" in the last position has no value and is skipped. When a value follows,
                // i is advanced past it, so the value is not examined again as a switch. Several
                // switches are processed in order.
                if (s == "-SKU" && i < (args.Length - 1))
                {
                    i++;
                    s = args[i].ToUpper();

                    PixieSKUCode cmdSKU = PixieSKUCode.None;

                    switch (s)
                    {
                        case "HD": cmdSKU = PixieSKUCode.HD; break;
                        case "PLUS": cmdSKU = PixieSKUCode.Plus; break;
                        case "ULTIMATE": cmdSKU = PixieSKUCode.Ultimate; break;
                        case "OEM": cmdSKU = PixieSKUCode.OEM; break;
                        case "TRIAL": cmdSKU = PixieSKUCode.Trial; break;
                    }

                    //We will use the "-sku" switch to decrement the sku if the pid has been shifted.
                    if (this.SKU > cmdSKU && cmdSKU != PixieSKUCode.None)
                    {
                        this.SKU = cmdSKU;
                        // The library is given the product ID constant for the new tier. Trial is
                        // overridden with PID_STUDIO_TRIAL, although PID_STUDIO17_TRIAL also maps
                        // to Trial in SKUMap.
                        switch (this.SKU)
                        {
                            case PixieSKUCode.Ultimate:
                                CPixie.OverridePID(PID_STUDIO_ULTIMATE);
                                break;
                            case PixieSKUCode.Plus:
                                CPixie.OverridePID(PID_STUDIO_PLUS);
                                break;
                            case PixieSKUCode.HD:
                                CPixie.OverridePID(PID_STUDIO);
                                break;
                            case PixieSKUCode.OEM:
                                CPixie.OverridePID(PID_STUDIO17_OEM);
                                break;
                            case PixieSKUCode.Trial:
                                CPixie.OverridePID(PID_STUDIO_TRIAL);
                                break;
                        }
                    }
                }
            }
        }

        #region Map for Pixie SKU codes
        /// <summary>
        /// Exact-match lookup from product ID string to tier; Init turns any ID not listed into
        /// None. PID_STUDIO maps to HD, and two IDs map to Trial, so the map cannot be inverted
        /// one-to-one.
        /// </summary>
        static Dictionary<string, PixieSKUCode> SKUMap = new Dictionary<string, PixieSKUCode>()
        {
            { PID_STUDIO, PixieSKUCode.HD},
            { PID_STUDIO_PLUS, PixieSKUCode.Plus },
            { PID_STUDIO_ULTIMATE, PixieSKUCode.Ultimate },
            { PID_STUDIO17_TRIAL, PixieSKUCode.Trial },
            { PID_STUDIO17_OEM, PixieSKUCode.OEM },
            { PID_STUDIO_TRIAL, PixieSKUCode.Trial }
        };

        /// <summary>
        /// Display names read by SKUName; every tier other than None that SKU can hold needs an
        /// entry here, or SKUName throws.
        /// </summary>
        static Dictionary<PixieSKUCode, string> SKUNameMap = new Dictionary<PixieSKUCode, string>()
        {
            { PixieSKUCode.HD, "RalveTia HD" },
            { PixieSKUCode.Plus, "RalveTia Plus" },
            { PixieSKUCode.Ultimate, "RalveTia Ultimate" },
            { PixieSKUCode.Trial, "RalveTia Trial" },
            { PixieSKUCode.OEM, "RalveTia OEM" }
        };
        #endregion
        #endregion
    }
}
