/*
 * Builds and runs the "Runtime" settings panel, which reads playback and preview options from the
 * runtime service and the settings store, shows them as inspector properties, and writes them back
 * when the panel is closed with apply. The constructor builds the panel header, the description
 * text and the full-screen preview list, which depends on the number of attached monitors and the
 * stored monitor choice. The first OnActivate creates the rest of the sections and then loads each
 * selection from IRuntime, with IsLoadData set so change callbacks do not flag unsaved changes
 * while values are loaded. Every list is matched by position: the order in which a section adds
 * its items is the index that the Select methods set and that OnClose turns back into runtime enum
 * values. The class also answers IPreviewSettings queries from the same full-screen list and the
 * IsFullScreenMode flag.
 */
using System;
using System.Linq;
using System.Windows;

using Braveren . TaltaNia;
using Braveren . RenroTia . Api;
using Braveren . RenroTia . ElromexTools;
using Braveren . RenroTia . EditorComponents . ControlPanelComponents;
using Braveren . AppFramework;
using Braveren . AppFramework . WPF;
using Desktop;


namespace DesktopNS
{
 /// <summary>
 /// Settings panel model that keeps every editable value in the inherited PropertyBag, keyed by the
 /// id strings below, and moves those values between the bag, IRuntime and ISettings.
 /// </summary>
 public class RuntimeInspectorControlPanelModel : InspectorControlPanelModel, Braveren . RenroTia .Api . IPreviewSettings, IPublicInterface
    {
        #region static Id Strings

        /// <summary>
        /// Value the runtime would hold at the top slider position: 100 slider steps times the
        /// factor 1000 used when loading and applying RenderYellow gives 100000.
        /// </summary>
        const int RENDER_YELLOW_MAX = 100000;
        /// <summary>
        /// Top value and UI range of the RenderYellow slider, which runs from 0 to this number.
        /// </summary>
        const int RENDER_YELLOW_UIRANGE = 100;

        /// <summary>
        /// Key of the full-screen preview list; GetVideoPreviewMode reads that list through the
        /// PreviewModeList field rather than through this key.
        /// </summary>
        static string _showVideoPreviewId = "ShowVideoPreview";
        static string _isEnabledHardwareAccelerationId = "IsEnabledHardwareAcceleration";
        /// <summary>
        /// Keys of the two items the constructor adds above all other sections: an empty label and
        /// the description text block.
        /// </summary>
        static string ValuePropertyHeaderId         = "ValuePropertyHeader";
        static string ValuePropertyTextId           = "ValuePropertyText";

        /// <summary>
        /// Keys of the section header labels, each added at the start of its section.
        /// </summary>
        static string StereoHeaderId                = "StereoHeader";
        static string OptimizationHeaderId          = "OptimizationHeader";
        static string DeveloperHeaderId             = "DeveloperHeader";
        static string HWAccHeaderId                 = "HardwareAccelerationHeader";

        /// <summary>
        /// Keys used by the CreateItems methods to add properties and by the Select methods and
        /// OnClose to find them again; a lookup returns null when its section was not created for
        /// this session.
        /// </summary>
        static string YellowRenderId                    = "RenderYellow";
        static string QualityId                         = "Quality";
        static string DefaultViewingModeId              = "DefaultViewingMode";
        static string DefaultViewingStereoHardwareAlwaysOnID = "DefaultViewingStereoHardwareAlways";
        static string OutputsId                         = "Outputs";
        static string OutputStandardId                  = "OutputStandard";
        static string BGRenderId                        = "BackgroundRendering";
        static string StillFieldId                      = "StillFields";
        static string RenderFilesId                     = "RenderFiles";
        static string RenderWhilePlayId                 = "RenderWhilePlay";
        static string HardwareAccelerationId            = "HardwareAcceleration";
        static string ThirdPartyCodecId                 = "ThirdPartyCodec";
        static string ThirdPartyCodecDescId             = "ThirdPartyCodecDesc";
        static string FloatingPreviewThumbnailId        = "FloatingPreviewThumbnail";
        static string TitleSafeId                       = "TitleSafe";
        #endregion

        /// <summary>
        /// Full-screen monitor list, built and given its selection in the constructor, added to the
        /// bag by PreviewSectionCreateItems and read by GetVideoPreviewMode and OnClose.
        /// </summary>
        ValuePropertyItemList PreviewModeList;
        /// <summary>
        /// Set from outside through IsFullScreenMode; while true, changing the full-screen preview
        /// choice shows a warning.
        /// </summary>
        bool _fullScreenMode;
        /// <summary>
        /// Makes OnActivate build the sections only once per instance, so the bag never gets a
        /// second copy of each item.
        /// </summary>
        bool _isActivated;
        /// <summary>
        /// Third-party codec state, loaded from the settings key ThirdPartyState, updated by
        /// OnThirdPartyChanges and saved back to that key in OnClose.
        /// </summary>
        bool _isthirdParty;
        /// <summary>
        /// True only while Activate fills the panel, so change callbacks firing while values are
        /// loaded do not flag the panel as having unsaved changes.
        /// </summary>
        bool IsLoadData;

        /// <summary>
        /// Captions looked up once when the instance is created and reused as property labels and
        /// tooltips.
        /// </summary>
        string c_Quality                              = StringTranslator.GetString("Desktop.RuntimeSettings.Quality");
        string c_DefaultViewingMode                   = StringTranslator.GetString("Desktop.RuntimeSettings.DefaultViewingMode");
        string c_DefaultViewingStereoHardwareAlwaysOn = StringTranslator.GetString("Desktop.RuntimeSettings.DefaultViewingStereoHardwareAlwaysOn");
        string c_BGRender                             = StringTranslator.GetString("Desktop.RuntimeSettings.BackgroundRendering");
        string c_StillField                           = StringTranslator.GetString("Desktop.RuntimeSettings.StillFields");
        string c_RenderWhilePlay                      = StringTranslator.GetString("Desktop.RuntimeSettings.RenderWhilePlay");
        string c_HardwareAcceleration                 = StringTranslator.GetString("Desktop.RuntimeSettings.HardwareAcceleration");
        string c_HardwareAccelerationToolTip          = StringTranslator.GetString("Desktop.RuntimeSettings.HardwareAcceleration.ToolTip");
        /// <summary>
        /// Marker removed from hardware driver and output names before they are passed to the
        /// translator.
        /// </summary>
        string _translateTag                          = "##translate##";
        /// <summary>
        /// Second condition, next to _fullScreenMode, for the full-screen warning; Activate sets it
        /// to true again.
        /// </summary>
        bool _applyChanges = true;

        /// <summary>
        /// Builds the parts of the panel that exist before activation: the header label, the
        /// description and the full-screen preview list with its stored selection.
        /// </summary>
        public RuntimeInspectorControlPanelModel()
        {
            // All properties of the panel live in this bag under the name "Runtime".
            ValuePropertyBag PropertyBag = new ValuePropertyBag("Runtime");

            // First row of the panel: a label with empty caption, tooltip and value, drawn with
            // the InspectorItemLabel control.
            ValuePropertyLabel PropertyItemLabel = new ValuePropertyNonSerializableLabel(
                ValuePropertyHeaderId,
                ""
                , ""
                , ""
                , true        // Enabled
                , true        // Visible
                , true
                , typeof(InspectorItemLabel).AssemblyQualifiedName);
            PropertyBag.Add(PropertyItemLabel);

            // Read-only description row drawn as InspectorItemTextBlock; it is added before the
            // bag is assigned to the base class.
            ValuePropertyNonSerializableString InfoTextLabel = new ValuePropertyNonSerializableString(
                ValuePropertyTextId,
                ""
                , ""
                , StringTranslator.GetString("Desktop.VideoPreview.Description")
                , true        // Enabled
                , true        // Visible
                , true
                , false                                                             // IsHeaderSection
                , typeof(InspectorItemTextBlock).AssemblyQualifiedName
                , null );
            PropertyBag.Add(InfoTextLabel);

            // Video Preview
            base.PropertyBag = PropertyBag;

            // Stored full-screen choice, kept as an int under Runtime/FullScreenMonitor with 0 as
            // the default, and cast to FullScreenStorageIDs.
            ISettings Settings = PublicInterface.Get<ISettings>();
            FullScreenStorageIDs RuntimeFullScreenMode = (FullScreenStorageIDs )Settings.ReadSettingInt("Runtime", "FullScreenMonitor", 0);
            // Number of monitors reported by Windows Forms; it decides which choices the preview
            // list gets.
            int DisplayCount = System.Windows.Forms.Screen.AllScreens.Length;

            // The list's callback, OnShowFullScreenPreviewOn, only shows a warning when
            // full-screen mode is active.
            string Item = StringTranslator.GetString("Desktop.VideoPreview.ShowFullScreenPreviewOn");
            PreviewModeList = new ValuePropertyItemList(
                _showVideoPreviewId,
                Item,
                ""
                , true        // Enabled
                , true        // Visible
                , false
                , null
                , OnShowFullScreenPreviewOn);

            // SelectedPreviewIndex stays 0, the first item, when the stored value matches none of
            // the items added; ValueIndex counts the items added so far, so each match records the
            // index of its own item.
            int SelectedPreviewIndex = 0;
            int ValueIndex = 0;
            // Which items appear depends on the monitor count. One monitor gives only MainMonitor
            // at index 0. Two give SameAsApp 0, OtherThanApp 1, MainMonitor 2 and SecondMonitor 3.
            // Three give SameAsApp 0, MainMonitor 1, SecondMonitor 2 and ThirdMonitor 3. Four or
            // more add FourthMonitor at 4.
            if ( DisplayCount > 1 )
            {
                Item = StringTranslator.GetString("Desktop.VideoPreview.SameAsApp");
                PreviewModeList.Value.ItemList.Add(Item);
                if ( RuntimeFullScreenMode == FullScreenStorageIDs.SameAsApp )
                    SelectedPreviewIndex = ValueIndex;
                ValueIndex++;
            }
            // OtherThanApp is offered only when exactly two monitors are attached.
            if ( DisplayCount==2 ) //we only want to show this item in 2 monitor systems
            {
                Item = StringTranslator.GetString("Desktop.VideoPreview.OtherThanApp");
                PreviewModeList.Value.ItemList.Add(Item);
                if ( RuntimeFullScreenMode == FullScreenStorageIDs.OtherThanApp )
                    SelectedPreviewIndex = ValueIndex;
                ValueIndex++;
            }
            // MainMonitor is added for every monitor count, so the list never ends up empty.
            Item = StringTranslator.GetString("Desktop.VideoPreview.MainMonitor");
            PreviewModeList.Value.ItemList.Add(Item);
            if ( RuntimeFullScreenMode == FullScreenStorageIDs.MainMonitor )
                SelectedPreviewIndex = ValueIndex;
            ValueIndex++;
            if ( DisplayCount > 1 ) 
            {
                Item = StringTranslator.GetString("Desktop.VideoPreview.SecondMonitor");
                PreviewModeList.Value.ItemList.Add(Item);
                if ( RuntimeFullScreenMode == FullScreenStorageIDs.SecondMonitor )
                    SelectedPreviewIndex = ValueIndex;
                ValueIndex++;
            }
            if (DisplayCount > 2 )
            {
                Item = StringTranslator.GetString("Desktop.VideoPreview.ThirdMonitor");
                PreviewModeList.Value.ItemList.Add(Item);
                if ( RuntimeFullScreenMode == FullScreenStorageIDs.ThirdMonitor )
                    SelectedPreviewIndex = ValueIndex;
                ValueIndex++;
            }
            if (DisplayCount > 3 )
            {
                Item = StringTranslator.GetString("Desktop.VideoPreview.FourthMonitor");
                PreviewModeList.Value.ItemList.Add(Item);
                if ( RuntimeFullScreenMode == FullScreenStorageIDs.FourthMonitor )
                    SelectedPreviewIndex = ValueIndex;
                ValueIndex++;
            }

            // With three monitors and a stored ThirdMonitor value, the selection becomes 3.
            PreviewModeList.SelectedItem = SelectedPreviewIndex;

            // Subscribes to FlushCache events so the runtime cache is flushed whenever one is
            // published.
            PublicEvent.Attach<FlushCache>(new FlushCache(OnFlushCache));
        }

        #region Events


        /// <summary>
        /// Ignores the hint and flushes the runtime service, doing nothing when no IRuntime is
        /// registered.
        /// </summary>
        void OnFlushCache(object Hint)
        {
            IRuntime rt = PublicInterface.Get(typeof(IRuntime)) as IRuntime;

            if (rt == null)
                return;

            rt.Flush();
        }
        #endregion 

        #region InspectorControlPanel

        /// <summary>
        /// Builds and loads the sections on the first activation only; later activations keep the
        /// items and selections the user has already changed.
        /// </summary>
        public override void OnActivate()
        {
            if (_isActivated) // dont need to reset it
                return;

            Activate();
            _isActivated = true;
        }

        /// <summary>
        /// Adds the Quality, full-screen, hardware output, output standard, floating thumbnail and
        /// title safe items; the order of each list's items is the index mapping used by
        /// PreviewSectionSelect and OnClose.
        /// </summary>
        void PreviewSectionCreateItems()
        {
            ValuePropertyItemList PropertyItem = null;
            ValuePropertyBag PropertyBag = this.PropertyBag;

            IRuntime rt = PublicInterface.Get(typeof(IRuntime)) as IRuntime;

            #region Preview Resolution
            // String.Format puts a newline wherever the translated tooltip has a {0} placeholder,
            // giving a tooltip over several lines.
            string tooltip = StringTranslator.GetString("Desktop.RuntimeSettings.Quality.ToolTip");

            PropertyItem = new ValuePropertyItemList(
                QualityId,
                c_Quality,
                String.Format(tooltip, "\n")
                , true        // Enabled
                , true        // Visible
                , false
                , null
                , OnItemsChanges);

            // Best quality is index 0, Balanced 1 and Fastest playback 2, matching the
            // PQ_High/PQ_Mid/PQ_Low cases in PreviewSectionSelect and OnClose.
            PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.BestQuality"));
            PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.Balanced"));
            PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.FastestPlayback"));
            PropertyBag.Add(PropertyItem);
            #endregion //Preview Resolution

            #region Fullscreen Mode

            // The list built in the constructor goes into the bag here, so it is shown just after
            // Quality.
            PropertyBag.Add(PreviewModeList);
            #endregion

            #region Hardware Outputs selection
            // The Outputs and OutputStandard items exist only when the runtime reports at least
            // one hardware output; the later lookups of these keys handle their absence.
            RTHWOutputInfo[] Outputs = rt.GetHWOutputs();

            if (Outputs.Count() > 0)
            {
                PropertyItem = new ValuePropertyItemList(
                    OutputsId,
                    StringTranslator.GetString("Desktop.RuntimeSettings.Outputs")
                    , null
                    , true        // Enabled
                    , true        // Visible
                    , false
                    , null
                    , OnItemsChanges);

                // Item i describes Outputs[i]; OnClose relies on this to turn the selected index
                // back into an output ID from a fresh GetHWOutputs call.
                for (int i = 0; i < Outputs.Count(); i++)
                {
                    string driver_str = "";
                    string output_str = "";
                    // A driver named "None" is shown as the translated word None on both sides of
                    // the arrow, and its output name is not used.
                    if (Outputs[i].DriverName.Equals("None"))
                    {
                        driver_str = StringTranslator.GetString("Desktop.RuntimeSettings.None");
                        output_str = StringTranslator.GetString("Desktop.RuntimeSettings.None");
                    }
                    else
                    {
                        IStringTranslator TheTransLator = PublicInterface.Get<IStringTranslator>();
                        // Other names have the translate marker removed and are then passed to the
                        // translator with "__AUTO__" as the second argument.
                        driver_str = Outputs[i].DriverName.Replace(_translateTag, string.Empty);
                        output_str = Outputs[i].OutputName.Replace(_translateTag, string.Empty);
                        driver_str = TheTransLator.Translate(driver_str, "__AUTO__");
                        output_str = TheTransLator.Translate(output_str, "__AUTO__");
                    }

                    // Each row reads "driver --> output", for example "None --> None" for the case
                    // above.
                    string item = driver_str + " --> " + output_str;
                    PropertyItem.Value.ItemList.Add(item);
                }
                PropertyBag.Add(PropertyItem);

                #region HW Out Standard
                PropertyItem = new ValuePropertyItemList(
                    OutputStandardId,
                    StringTranslator.GetString("Desktop.RuntimeSettings.OutputStandard")
                    , null
                    , true        // Enabled
                    , true        // Visible
                    , false
                    , null 
                    , OnItemsChanges);

                // PAL is index 0 and NTSC 1; OnClose writes PAL only for index 0.
                PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.PAL"));
                PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.NTSC"));
                PropertyBag.Add(PropertyItem);
                #endregion //HW Out Standard
            }
            #endregion   //Hardware out

            #region "floating preview thumbnail"
            PropertyItem = new ValuePropertyItemList(
                    FloatingPreviewThumbnailId,
                    StringTranslator.GetString("Desktop.RuntimeSettings.FloatingPreviewThumbnail")
                    , null
                    , true        // Enabled
                    , true        // Visible
                    , false
                    , null
                    , OnItemsChanges);

            // On is index 0 and Off 1, matching rt.FloatingPreviewThumbnail true and false.
            PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.on"));
            PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.off"));
            PropertyBag.Add(PropertyItem);
            #endregion //"floating preview thumbnail"

            #region Title Safe
            PropertyItem = new ValuePropertyItemList(
                    TitleSafeId
                    , StringTranslator.GetString("Desktop.RuntimeSettings.TitleSafeBoundary")
                    , null
                    , true        // Enabled
                    , true        // Visible
                    , false
                    , null
                    , OnItemsChanges);

            // HDTV is index 0 and MobileDevice 1; this choice is stored in the settings store, not
            // in the runtime.
            PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.HDTV"));
            PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.MobileDevice"));
            PropertyBag.Add(PropertyItem);
            #endregion
        }

        /// <summary>
        /// Sets each preview item's selection from the runtime's current values; it expects
        /// PreviewSectionCreateItems to have run first.
        /// </summary>
        void PreviewSectionSelect()
        {
            ValuePropertyItemList PropertyItem = null;
            ValuePropertyBag       PropertyBag = this.PropertyBag;
            IRuntime              rt          = PublicInterface.Get( typeof(IRuntime)) as IRuntime;
            ISettings             Setting     = PublicInterface.Get<ISettings>();
            #region HW Resolution
            PropertyItem = (ValuePropertyItemList)PropertyBag.GetProperty(QualityId);


            // PQ_High selects 0 and PQ_Mid selects 1; any other processing quality selects 2.
            PropertyItem.SelectedItem = 
                ( rt.ProcessingQuality == RTProcessingQuality.PQ_High ) 
                ? 0 : (( rt.ProcessingQuality == RTProcessingQuality.PQ_Mid ) ? 1 : 2);

            #endregion

            #region Hardware Outputs selection
            // When no outputs exist the loop below has nothing to do, so the missing Outputs item
            // is never touched.
            PropertyItem = (ValuePropertyItemList)PropertyBag.GetProperty(OutputsId);
            RTHWOutputInfo[] Outputs = rt.GetHWOutputs();
            // Selects the row whose output ID equals rt.HWOutput; when none match, the list keeps
            // its default selection.
            for (int i = 0; i < Outputs.Count(); i++)
            {
                if ( Outputs[i].ID == rt.HWOutput )
                {
                    PropertyItem.SelectedItem = i;
                    break;
                }
            }
            #region HW Out Standard
            PropertyItem = (ValuePropertyItemList)PropertyBag.GetProperty(OutputStandardId);

            // The output standard item exists only when hardware outputs were found, hence the
            // null test.
            if ( PropertyItem != null )
            PropertyItem.SelectedItem =
                ( rt.HWOutStandard == RTHWOutStandard.PAL ) 
                ? 0 : 1;
            #endregion //HW Out Standard
            #endregion   //Hardware out

            #region "floating preview thumbnail"
            PropertyItem = (ValuePropertyItemList)PropertyBag.GetProperty(FloatingPreviewThumbnailId);

            PropertyItem.SelectedItem = (rt.FloatingPreviewThumbnail) ? 0 : 1;
            #endregion //"floating preview thumbnail"

            #region Title Safe
            PropertyItem = (ValuePropertyItemList) PropertyBag.GetProperty(TitleSafeId);
            // Title safe comes from Runtime/TitleSafe in the settings store, defaulting to HDTV;
            // any stored value other than HDTV shows as MobileDevice (index 1).
            SafeAreaType titleSafe = (SafeAreaType)(Setting.ReadSettingInt("Runtime", "TitleSafe", (int)SafeAreaType.HDTV));
            PropertyItem.SelectedItem = (titleSafe == SafeAreaType.HDTV) ? 0 : 1;
            #endregion

        }

        /// <summary>
        /// Adds the stereoscopic header, the default viewing mode list and, with stereo hardware
        /// present, the hardware always-on switch; Activate calls it only when the StereoHW feature
        /// is enabled.
        /// </summary>
        void StereoscopicSectionCreateItems()
        {
            ValuePropertyItemList PropertyItem = null;
            ValuePropertyBag PropertyBag = this.PropertyBag;
            IRuntime rt = PublicInterface.Get(typeof(IRuntime)) as IRuntime;

            ValuePropertyNonSerializableLabel ItemLabel = new ValuePropertyNonSerializableLabel( 
                StereoHeaderId, 
                StringTranslator.GetString( "Desktop.RuntimeSettings.StereoHeader" ),
                "",
                "",
                true,
                true,
                true,
                typeof( InspectorItemLabel ).AssemblyQualifiedName ) { IsHeaderSection = true };
            PropertyBag.Add( ItemLabel );

            #region Default Viewing Mode

            string tooltip = StringTranslator.GetString("Desktop.RuntimeSettings.DefaultViewingMode.ToolTip");

            PropertyItem = new ValuePropertyItemList(
                DefaultViewingModeId,
                c_DefaultViewingMode,
                String.Format(tooltip, "\n")
                , true        // Enabled
                , true        // Visible
                , false
                , null
                , OnItemsChanges);

            // Seven modes take indexes 0 to 6; StereoscopicSectionSelect and OnClose use the same
            // index per mode.
            PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.LeftEye"));
            PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.RightEye"));
            PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.SideBySide"));
            PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.Difference"));
            PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.Checkerboard"));
            PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.SideBySide50"));
            PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.Anaglyph"));

            // The eighth entry, index 7, is added only when the runtime reports stereo hardware,
            // so the list has 7 or 8 items.
            if ( rt.StereoHardware == RTStereoHardware.StereoAvailable)
                PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.3DVision"));
            
            PropertyBag.Add(PropertyItem);
            #endregion //Viewing Mode

            // The always-on switch exists only with stereo hardware; later lookups of its key
            // return null otherwise.
            if ( rt.StereoHardware == RTStereoHardware.StereoAvailable)
            {
                tooltip = StringTranslator.GetString("Desktop.RuntimeSettings.DefaultViewingStereoHardwareAlwaysOn.ToolTip");

                PropertyItem = new ValuePropertyItemList(
                    DefaultViewingStereoHardwareAlwaysOnID,
                    c_DefaultViewingStereoHardwareAlwaysOn,
                    String.Format(tooltip, "\n")
                    , true        // Enabled
                    , true        // Visible
                    , false
                    , null
                    , OnItemsChanges);

                // On is index 0 and Off 1; OnClose treats only index 0 as always on.
                PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.on"));
                PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.off"));
                
                PropertyBag.Add(PropertyItem);
            }
        }

        /// <summary>
        /// Sets the stereoscopic selections from the runtime; Activate calls it only under the same
        /// StereoHW condition as the creation step.
        /// </summary>
        void StereoscopicSectionSelect()
        {
            ValuePropertyItemList PropertyItem = null;
            ValuePropertyBag       PropertyBag = this.PropertyBag;
            IRuntime              rt          = PublicInterface.Get( typeof(IRuntime)) as IRuntime;

            #region Default Viewing Mode
            PropertyItem = (ValuePropertyItemList)PropertyBag.GetProperty(DefaultViewingModeId);
            // Maps each viewing mode to the list index that OnClose maps back, so load and apply
            // agree.
            switch (rt.DefaultViewingMode)
            {
                case PlaybackDisplayMode.PS_Stereo_LeftEye:
                    PropertyItem.SelectedItem = 0;
                    break;
                case PlaybackDisplayMode.PS_Stereo_RightEye:
                    PropertyItem.SelectedItem = 1;
                    break;
                case PlaybackDisplayMode.PS_Stereo_SBS50:
                    PropertyItem.SelectedItem = 2;
                    break;
                case PlaybackDisplayMode.PS_Stereo_Difference:
                    PropertyItem.SelectedItem = 3;
                    break;
                case PlaybackDisplayMode.PS_Stereo_Checkerboard:
                    PropertyItem.SelectedItem = 4;
                    break;
                case PlaybackDisplayMode.PS_Stereo_SBS100:
                    PropertyItem.SelectedItem = 5;
                    break;
                case PlaybackDisplayMode.PS_Stereo_Anaglyph:
                    PropertyItem.SelectedItem = 6;
                    break;
                case PlaybackDisplayMode.PS_Stereo_Hardware:
                    // The hardware mode has an item only when stereo hardware is available;
                    // without it, index 7 would lie past the seven items, so index 6 is selected
                    // instead.
                    PropertyItem.SelectedItem = rt.StereoHardware == RTStereoHardware.StereoAvailable ? 7:6;
                    break;
                // Any mode not listed also shows as index 6.
                default:
                    PropertyItem.SelectedItem = 6;
                    break;

            }
            #endregion //Default Viewing Mode

            if ( rt.StereoHardware == RTStereoHardware.StereoAvailable)
            {
                #region Viewing Mode stereo hardware is always on
                // Looked up only with stereo hardware present, the same condition under which the
                // item was created.
                PropertyItem = (ValuePropertyItemList)PropertyBag.GetProperty(DefaultViewingStereoHardwareAlwaysOnID);
                if ( PropertyItem != null )
                    PropertyItem.SelectedItem = rt.StereoHardwareAlwaysOn ? 0 : 1;
                #endregion //Viewing Mode stereo hardware is always on
            }
        }

        /// <summary>
        /// Adds the optimization header, the RenderYellow slider and the render-while-play list.
        /// </summary>
        void OptimizationSectionCreateItems()
        {
            ValuePropertyItemList PropertyItem = null;
            ValuePropertyBag PropertyBag = this.PropertyBag;
            IRuntime rt = PublicInterface.Get(typeof(IRuntime)) as IRuntime;

            ValuePropertyNonSerializableLabel ItemLabel = new ValuePropertyNonSerializableLabel( 
                OptimizationHeaderId, 
                StringTranslator.GetString( "Desktop.RuntimeSettings.OptimizationHeader" ),
                "",
                "",
                true,
                true,
                true,
                typeof( InspectorItemLabel ).AssemblyQualifiedName ) { IsHeaderSection = true };
            PropertyBag.Add( ItemLabel );

            #region Render Yellow
            string item = StringTranslator.GetString("Desktop.RuntimeSettings.RenderYellow");
            string item_toolTip = StringTranslator.GetString("Desktop.RuntimeSettings.RenderYellow.ToolTip");

            string min_string = StringTranslator.GetString("Desktop.RuntimeSettings.RenderYellow.Off");
            string max_string = StringTranslator.GetString("Desktop.RuntimeSettings.RenderYellow.Aggressive");
            // Integer range from 0 to RENDER_YELLOW_UIRANGE, with captions at both ends; its value
            // is the runtime's RenderYellow divided by 1000.
            ValuePropertyIntCaptionedRange caption_range = new Braveren.AppFramework.ValuePropertyIntCaptionedRange(
                        YellowRenderId,
                        item,
                        item_toolTip,
                        min_string,
                        max_string,
                       0, // min value
                       RENDER_YELLOW_UIRANGE, // max value
                       RENDER_YELLOW_UIRANGE, // uimaxrange
                       true,        // Enabled
                       true,        // Visible
                       false,
                       null,
                       OnItemsChanges);
            PropertyBag.Add(caption_range);
            #endregion 

            #region Render While Play
            string tooltip = StringTranslator.GetString("Desktop.RuntimeSettings.RenderWhilePlay.ToolTip");

            // On is index 0, Off 1 and Auto 2, matching BGR_Play_On, BGR_Play_Off and
            // BGR_Play_Auto in OnClose.
            PropertyItem = new ValuePropertyItemList(
                RenderWhilePlayId
                , c_RenderWhilePlay 
                ,String.Format(tooltip, "\n")
                , true        // Enabled
                , true        // Visible
                , false
                , null
                ,OnItemsChanges);

            PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.on"));
            PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.off"));
            PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.auto"));

            PropertyBag.Add(PropertyItem);
            #endregion //Render While Play
        }

        /// <summary>
        /// Loads the RenderYellow slider and the render-while-play choice from the runtime.
        /// </summary>
        void OptimizationSectionSelect()
        {
            ValuePropertyItemList PropertyItem = null;
            ValuePropertyBag       PropertyBag = this.PropertyBag;
            IRuntime              rt          = PublicInterface.Get( typeof(IRuntime)) as IRuntime;

            #region Render Yellow
            // The slider holds the runtime value divided by 1000 using integer division: 45678
            // shows as 45, and applying without moving it writes back 45000.
            ValuePropertyInt PropertyItem1 = (ValuePropertyInt) PropertyBag.GetProperty(YellowRenderId);
            PropertyItem1.Value = rt.RenderYellow / 1000;
            #endregion 

            #region Render While Play
            PropertyItem = (ValuePropertyItemList)PropertyBag.GetProperty(RenderWhilePlayId);

            // BGR_Play_On selects 0 and BGR_Play_Off selects 1; any other value selects 2 (Auto).
            PropertyItem.SelectedItem = (rt.BGRenderWhilePlay == RTBGRenderWhilePlay.BGR_Play_On )
                ? 0 : ((rt.BGRenderWhilePlay == RTBGRenderWhilePlay.BGR_Play_Off ) ? 1 : 2);

            #endregion //Render While Play
        }
        /// <summary>
        /// Adds the third-party codec switch as a header-style boolean whose changes go to
        /// OnThirdPartyChanges, followed by a description text block; its value is set later by
        /// UpdateThirdPartyState.
        /// </summary>
        void ThirdPartyCreateItems()
        {
            ValuePropertyBag PropertyBag = this.PropertyBag;
            PropertyBag.AddProperty(new ValuePropertyBool(
                 ThirdPartyCodecId
                ,StringTranslator.GetString("Desktop.RuntimeSettings.ThirdPartyHeader")
                ,string.Empty
                ,false
                ,true
                ,true
                ,false
                ,null
                ,OnThirdPartyChanges) {IsHeaderSection = true});

            PropertyBag.Add(new ValuePropertyNonSerializableLabel(
                ThirdPartyCodecDescId
                , ""
                , ""
                , StringTranslator.GetString("Desktop.RuntimeSettings.ThirdPartyHeaderDesc")
                , true 
                , true
                , true
                , typeof(InspectorItemTextBlock).AssemblyQualifiedName));
        }

        /// <summary>
        /// Adds the hardware acceleration header and a list whose changes go to
        /// OnHardwareAccelerationChanged instead of OnItemsChanges.
        /// </summary>
        void HWAccSectionCreateItems()
        {
            ValuePropertyItemList PropertyItem = null;
            ValuePropertyBag PropertyBag = this.PropertyBag;
            IRuntime rt = PublicInterface.Get(typeof(IRuntime)) as IRuntime;

            ValuePropertyNonSerializableLabel ItemLabel = new ValuePropertyNonSerializableLabel( 
                HWAccHeaderId, 
                StringTranslator.GetString( "Desktop.RuntimeSettings.HardwareAccelerationHeader" ),
                "",
                "",
                true,
                true,
                true,
                typeof( InspectorItemLabel ).AssemblyQualifiedName ) { IsHeaderSection = true };
            PropertyBag.Add( ItemLabel );

            #region "HW Acceleration"
            PropertyItem = new ValuePropertyItemList(
                    HardwareAccelerationId,
                    c_HardwareAcceleration,
                    string.Format(c_HardwareAccelerationToolTip, "\n")
                    , true        // Enabled
                    , true        // Visible
                    , false
                    , "HardwareAcceleration"
                    , OnHardwareAccelerationChanged);

            // Cuda is index 0, Intel 1, AMD 2 and None 3; HWAccSectionSelect,
            // OnHardwareAccelerationChanged and OnClose all use this order.
            PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.HardwareAccelerationCuda"));
            PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.HardwareAccelerationIntel"));
            PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.HardwareAccelerationAMD"));
            PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.HardwareAccelerationNone"));
            PropertyBag.Add(PropertyItem);
            #endregion 

        }
        /// <summary>
        /// Selects the runtime's current acceleration; any value other than Cuda, Intel or AMD
        /// shows as index 3 (None).
        /// </summary>
        void HWAccSectionSelect()
        {
            ValuePropertyBag PropertyBag = this.PropertyBag;
            IRuntime rt = PublicInterface.Get(typeof(IRuntime)) as IRuntime;

            #region HW Preview
            ValuePropertyItemList HWAccProperty = null;
    
            HWAccProperty = (ValuePropertyItemList)PropertyBag.GetProperty(HardwareAccelerationId);
            if (HWAccProperty != null )
            {
                HWAccProperty.SelectedItem = 
                ( rt.HardwareAcceleration == RTHardwareAcceleration.Cuda ) 
                ? 0 : 
                ( rt.HardwareAcceleration == RTHardwareAcceleration.Intel ) 
                ? 1 : 
                ( rt.HardwareAcceleration == RTHardwareAcceleration.AMD ) 
                ? 2 : 3;
            }
            #endregion //HW Preview


      
        }


        /// <summary>
        /// For a change named "AutoDetect", asks the runtime to detect an acceleration and selects
        /// it with the same index order as HWAccSectionSelect, falling back to 3 for anything else;
        /// every change then flags unsaved changes unless values are being loaded.
        /// </summary>
        void OnHardwareAccelerationChanged(ValuePropertyBase sender, string propertyName)
        {
            if (propertyName == "AutoDetect")
            {
                IRuntime rt = PublicInterface.Get(typeof(IRuntime)) as IRuntime;
                if (rt != null)
                {
                    RTHardwareAcceleration HA = rt.AutoDetectHardwareAcceleration();
                    ValuePropertyItemList PropertyItem = null;

                    PropertyItem = (ValuePropertyItemList)PropertyBag.GetProperty(HardwareAccelerationId);

                    if (PropertyItem != null)
                    {
                        PropertyItem.SelectedItem =
                            (HA == RTHardwareAcceleration.Intel)
                            ? 1 :
                            (HA == RTHardwareAcceleration.AMD)
                            ? 2 :
                            (HA == RTHardwareAcceleration.Cuda)
                            ? 0 : 3;
                    }
                }
            }


            // The unsaved-changes notification runs whether or not the auto-detect branch was
            // taken.
            if ( IsLoadData == false )
                OnPropertyChanged( "HasPanelUnsavedChanges" );
        }

        /// <summary>
        /// Adds the developer section, created only in developer mode: a header, the still-field
        /// list, the background rendering switch and the render-files delete trigger.
        /// </summary>
        void DeveloperSectionCreateItems()
        {
            ValuePropertyItemList PropertyItem = null;
            ValuePropertyBag PropertyBag = this.PropertyBag;
            IRuntime rt = PublicInterface.Get(typeof(IRuntime)) as IRuntime;

            // This header caption is a fixed string, not looked up through StringTranslator.
            ValuePropertyNonSerializableLabel ItemLabel = new ValuePropertyNonSerializableLabel( 
                DeveloperHeaderId, 
                "Developer:",
                "",
                "",
                true,
                true,
                true,
                typeof( InspectorItemLabel ).AssemblyQualifiedName ) { IsHeaderSection = true };
            PropertyBag.Add( ItemLabel );

            #region Still Field
            // An existing still-field item is reused, so the bag never gets it twice; its
            // selection is set here because DeveloperSectionSelect does not load it.
            PropertyItem = (ValuePropertyItemList)this.PropertyBag.GetProperty(StillFieldId);
            if (PropertyItem == null)
            {
                PropertyItem = new ValuePropertyItemList(
                    StillFieldId,
                    c_StillField,
                    c_StillField
                    , true        // Enabled
                    , true        // Visible
                    , false
                    , null
                    , OnItemsChanges);

                PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.default"));
                PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.upper"));
                PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.lower"));
                PropertyItem.Value.ItemList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.both"));
                PropertyBag.Add(PropertyItem);
            }
            // SFD_Default selects 0, SFD_Upper 1 and SFD_Lower 2; any other value selects 3, which
            // OnClose writes back as SFD_Both.
            PropertyItem.SelectedItem =
              (rt.StillFieldDisplay == RTStillFieldDisplay.SFD_Default)
              ? 0 : 
              ( rt.StillFieldDisplay == RTStillFieldDisplay.SFD_Upper)
              ? 1 :
              ( rt.StillFieldDisplay == RTStillFieldDisplay.SFD_Lower)
              ? 2 : 3; 
            #endregion

            #region BG Render
            // Boolean for background rendering; DeveloperSectionSelect loads it from rt.BGRender.
            ValuePropertyBool BGRender = new ValuePropertyBool(BGRenderId, c_BGRender, "", false, true, true, false, null, OnItemsChanges);

            PropertyBag.Add(BGRender);
            #endregion //BG Render

            #region Render Files
            // Button captioned Delete; pressing it runs OnDeleteRenderfiles at once rather than
            // waiting for OnClose.
            ValuePropertyTrigger GenerateRenderFile = new ValuePropertyTrigger(
                RenderFilesId
                ,StringTranslator.GetString("Desktop.RuntimeSettings.RenderFiles")
                ,""
                ,StringTranslator.GetString("Desktop.RuntimeSettings.Delete")
                ,true        // Enabled
                ,true        // Visible
                ,false
                ,null
                ,OnDeleteRenderfiles);

            PropertyBag.Add(GenerateRenderFile);
            #endregion //Render Files
 
        }


        /// <summary>
        /// Shared change callback for most items: flags the panel as having unsaved changes, except
        /// while Activate is loading values.
        /// </summary>
        void OnItemsChanges(ValuePropertyBase sender, string propertyname)
        {
            if ( IsLoadData == false )
                OnPropertyChanged( "HasPanelUnsavedChanges" );
        }

        /// <summary>
        /// Copies the switch value into _isthirdParty, which OnClose stores in the settings store;
        /// the copy happens only when both the property and the settings service exist.
        /// </summary>
        void OnThirdPartyChanges(ValuePropertyBase sender, string propertyname)
        {
            ValuePropertyBag PropertyBag = this.PropertyBag;
            ValuePropertyBool ThirdParty = (ValuePropertyBool)PropertyBag.GetProperty(ThirdPartyCodecId);
            ISettings Settings = PublicInterface.Get<ISettings>();

            if (ThirdParty != null && Settings != null && ThirdParty.Value != _isthirdParty)
                _isthirdParty = ThirdParty.Value;

            if ( IsLoadData == false )
                OnPropertyChanged( "HasPanelUnsavedChanges" );
        }

        /// <summary>
        /// Loads only the background rendering switch; it is null-checked because the item exists
        /// only in developer mode.
        /// </summary>
        void DeveloperSectionSelect()
        {
            ValuePropertyBag       PropertyBag = this.PropertyBag;
            IRuntime              rt          = PublicInterface.Get( typeof(IRuntime)) as IRuntime;

            #region BG Render
            ValuePropertyBool BGRender = (ValuePropertyBool)PropertyBag.GetProperty(BGRenderId);
            if ( BGRender != null )
                BGRender.Value = rt.BGRender;
            #endregion //BG Render
        }
        /// <summary>
        /// Reads the third-party state from Runtime/ThirdPartyState (default false) into both the
        /// field and the switch; without a settings service both keep their current values.
        /// </summary>
        void UpdateThirdPartyState()
        {
            ISettings Settings = PublicInterface.Get<ISettings>();
            ValuePropertyBag PropertyBag = this.PropertyBag;
            ValuePropertyBool ThirdParty = (ValuePropertyBool)PropertyBag.GetProperty(ThirdPartyCodecId);
            if ( Settings != null && ThirdParty != null )
            {
                _isthirdParty = Settings.ReadSettingBool("Runtime", "ThirdPartyState", false);
                ThirdParty.Value = _isthirdParty;
            }
        }
        /// <summary>
        /// Fills the panel: first every section's items are added, then each section's selection is
        /// loaded, so the Select methods always find their items. IsLoadData stays true for the
        /// whole run, which stops change callbacks from flagging unsaved changes.
        /// </summary>
        void Activate()
        {
            IsLoadData = true;

            // The StereoHW feature test is made once before creation and once before selection;
            // both steps must get the same answer, or StereoscopicSectionSelect would look up an
            // item that was never added.
            IPixieHandler Pixie = PublicInterface.Get<IPixieHandler>();

            bool devMode = false;
            // Without a developer tools service, developer mode is treated as off.
            IDeveloperTools DeveloperTools = PublicInterface.Get<IDeveloperTools>();
            if (DeveloperTools != null)
                devMode = DeveloperTools.Developermode;

            PreviewSectionCreateItems();
            OptimizationSectionCreateItems();
            ThirdPartyCreateItems();
            HWAccSectionCreateItems();
            if (Pixie.IsFeatureEnabled(PixieFeatureenum.StereoHW))
                StereoscopicSectionCreateItems();

            if (devMode)
                DeveloperSectionCreateItems();

            PreviewSectionSelect();
            OptimizationSectionSelect();

            HWAccSectionSelect();
            if (Pixie.IsFeatureEnabled(PixieFeatureenum.StereoHW))
                StereoscopicSectionSelect();
            if (devMode)
                DeveloperSectionSelect();

            // Third-party state is loaded last and from the settings store, since
            // ThirdPartyCreateItems sets no value and there is no matching Select method.
            UpdateThirdPartyState();

            _applyChanges = true;
            IsLoadData = false;
        }

        /// <summary>
        /// When full-screen mode is active and _applyChanges is set, changing the preview monitor
        /// shows a warning: through IErrorHandler when one is registered, otherwise with a message
        /// box on the main window.
        /// </summary>
        void OnShowFullScreenPreviewOn(ValuePropertyBase sender, string propertyname)
        {
            if (_fullScreenMode && _applyChanges)
            {
                string message = StringTranslator.GetString("Desktop.RuntimeSettings.Message");
                string header = StringTranslator.GetString("Desktop.RuntimeSettings.Header");
                IErrorHandler error = null;
                error = PublicInterface.Get<IErrorHandler>();
                if (error == null)
                    BraverenMessageBox.Show(
                          Application.Current.MainWindow
                        , message
                        , header
                        , MessageBoxButton.OK
                        , MessageBoxImage.Exclamation);
                else
                    error.ReportModalError(Application.Current.MainWindow, "RuntimeSettings", message, header);
            }
        }
        /// <summary>
        /// Deletes the runtime's render files right away, when the runtime exists, and flags the
        /// panel as changed.
        /// </summary>
        public void OnDeleteRenderfiles(ValuePropertyBase sender, string propertyName)
        {
            IRuntime rt = PublicInterface.Get(typeof(IRuntime)) as IRuntime;
            if (rt != null)
            {
                rt.DeleteRenderFiles();
                OnPropertyChanged( "HasPanelUnsavedChanges" );
            }
        }

        #endregion 

        #region IPreviewSettings Implementation

        /// <summary>
        /// Fixed description text for this IPreviewSettings implementation.
        /// </summary>
        public string Description { get { return "IPreviewSettings"; } }

        /// <summary>
        /// Works out the mode from the selected row's visible text by comparing it with each
        /// translated choice; any text that matches none of them, including MainMonitor itself,
        /// gives MainMonitor.
        /// </summary>
        public ShowVideoPreviewMode GetVideoPreviewMode()
        {
            string StoredMode = this.PreviewModeList.Value.ItemList[this.PreviewModeList.SelectedItem];
            if ( StoredMode == StringTranslator.GetString("Desktop.VideoPreview.SameAsApp") )
                return ShowVideoPreviewMode.SameAsApp;
            if ( StoredMode == StringTranslator.GetString("Desktop.VideoPreview.OtherThanApp") )
                return ShowVideoPreviewMode.OtherThanApp;
            if ( StoredMode == StringTranslator.GetString("Desktop.VideoPreview.SecondMonitor") )
                return ShowVideoPreviewMode.SecondMonitor;
            if ( StoredMode == StringTranslator.GetString("Desktop.VideoPreview.ThirdMonitor") )
                return ShowVideoPreviewMode.ThirdMonitor;
            if ( StoredMode == StringTranslator.GetString("Desktop.VideoPreview.FourthMonitor") )
                return ShowVideoPreviewMode.FourthMonitor;

            return ShowVideoPreviewMode.MainMonitor;
        }


        /// <summary>
        /// Full-screen flag used only to decide whether OnShowFullScreenPreviewOn shows its
        /// warning.
        /// </summary>
        public bool IsFullScreenMode
        {
            get { return _fullScreenMode; }
            set
            {
                if (this._fullScreenMode != value)
                {
                    _fullScreenMode = value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Same Guid value on every call, parsed from a constant string.
        /// </summary>
        public override Guid Id
        {
            get
            {
                return new Guid("7E33E639-661A-4445-9E6C-1280583326E0");
            }
        }

        /// <summary>
        /// With apply false, the edits are discarded and nothing is written. Otherwise every value
        /// goes to the runtime service and a few go to the settings store; each lookup is
        /// null-checked because sections depend on hardware, features and developer mode.
        /// </summary>
        public override void OnClose(bool apply)
        {
            if ( !apply)
                return;

            IRuntime rt = PublicInterface.Get(typeof(IRuntime)) as IRuntime;

            if (rt == null)
                return;

            #region Preview Resolution
            ValuePropertyItemList PropertyItem = (ValuePropertyItemList)PropertyBag.GetProperty(QualityId);

            // Each quality choice sets both processing and display quality: 0 gives High/Full, 1
            // gives Mid/Auto and 2 gives Low/Quarter; any other index leaves both unchanged.
            if ( PropertyItem != null )
            {
                int sel = PropertyItem.SelectedItem;
                switch ( sel )
                {
                    case 0:
                    {
                        rt.ProcessingQuality = RTProcessingQuality.PQ_High;
                        rt.DisplayQuality = RTDisplayQuality.DQ_Full;
                        break;
                    }
                    case 1:
                    {
                        rt.ProcessingQuality = RTProcessingQuality.PQ_Mid;
                        rt.DisplayQuality = RTDisplayQuality.DQ_Auto;
                        break;
                    }
                    case 2:
                    {
                        rt.ProcessingQuality = RTProcessingQuality.PQ_Low;
                        rt.DisplayQuality = RTDisplayQuality.DQ_Quarter;
                        break;
                    }
                }
            }
            #endregion

            #region Default Viewing Mode
            PropertyItem = (ValuePropertyItemList)PropertyBag.GetProperty(DefaultViewingModeId);
            if ( PropertyItem != null )
            {
                // Reverse of the mapping in StereoscopicSectionSelect; index 7 exists only when
                // the stereo hardware item was added.
                switch (PropertyItem.SelectedItem)
                {
                    case 0:
                        rt.DefaultViewingMode = PlaybackDisplayMode.PS_Stereo_LeftEye  ;
                        break;
                    case 1:
                        rt.DefaultViewingMode = PlaybackDisplayMode.PS_Stereo_RightEye ;
                        break;
                    case 2:
                        rt.DefaultViewingMode = PlaybackDisplayMode.PS_Stereo_SBS50 ;
                        break;
                    case 3:
                        rt.DefaultViewingMode = PlaybackDisplayMode.PS_Stereo_Difference ;
                        break;
                    case 4:
                        rt.DefaultViewingMode = PlaybackDisplayMode.PS_Stereo_Checkerboard ;
                        break;
                    case 5:
                        rt.DefaultViewingMode = PlaybackDisplayMode.PS_Stereo_SBS100 ;
                        break;
                    case 6:
                        rt.DefaultViewingMode = PlaybackDisplayMode.PS_Stereo_Anaglyph ;
                        break;
                    case 7:
                        rt.DefaultViewingMode = PlaybackDisplayMode.PS_Stereo_Hardware;
                        break;
                }
            }
            #endregion //Default Viewing Mode

            #region Viewing Mode stereo hardware is always on
            // Present only with stereo hardware; index 0 (On) stores true, anything else false.
            PropertyItem = (ValuePropertyItemList)PropertyBag.GetProperty(DefaultViewingStereoHardwareAlwaysOnID);
            if ( PropertyItem != null )
                 rt.StereoHardwareAlwaysOn = (PropertyItem.SelectedItem == 0) ;

            #endregion //Viewing Mode stereo hardware is always on

            #region Render Yellow
            // Slider value times 1000: a slider at 45 writes 45000, and the top position 100
            // writes RENDER_YELLOW_MAX.
            var rvp = this.PropertyBag.GetProperty( YellowRenderId ) as ValuePropertyInt;
            if ( rvp != null )
                rt.RenderYellow = rvp.Value  * 1000;
            #endregion 

            #region Render While Play
            PropertyItem = (ValuePropertyItemList)PropertyBag.GetProperty(RenderWhilePlayId);
            if ( PropertyItem != null )
            {
                // Index 0 writes On and 1 writes Off; any other index writes Auto.
                rt.BGRenderWhilePlay = (PropertyItem.SelectedItem == 0) ? RTBGRenderWhilePlay.BGR_Play_On : (PropertyItem.SelectedItem == 1) ? RTBGRenderWhilePlay.BGR_Play_Off : RTBGRenderWhilePlay.BGR_Play_Auto;
            }
            #endregion //Render While Play
            #region Hardware Outputs selection
            // Output list present only when outputs were found at creation time.
            PropertyItem = (ValuePropertyItemList)PropertyBag.GetProperty(OutputsId);

            if (PropertyItem != null)
            {
                RTHWOutputInfo[] Outputs = rt.GetHWOutputs();
                // The output list is read again, and the ID is written only when the selection is
                // a valid index into that new array, so a shorter list leaves HWOutput unchanged.
                if ((PropertyItem.Count > 0)
                &&  (Outputs.Length > (int)PropertyItem.SelectedItem)
                &&  (PropertyItem.SelectedItem >= 0) )
                {
                    rt.HWOutput =  Outputs[PropertyItem.SelectedItem].ID;
                }

                #region HW Out Standard
                // The standard is written whenever the output standard item exists: index 0 gives
                // PAL, anything else NTSC.
                PropertyItem = (ValuePropertyItemList)PropertyBag.GetProperty(OutputStandardId);

                if (PropertyItem != null)
                {
                    rt.HWOutStandard = ( PropertyItem.SelectedItem == 0) ? RTHWOutStandard.PAL : RTHWOutStandard.NTSC ;
                }
                #endregion //HW Out Standard
            }
            #endregion

            #region "floating preview thumbnail"
            PropertyItem = (ValuePropertyItemList)PropertyBag.GetProperty(FloatingPreviewThumbnailId);

            if (PropertyItem != null)
            {
                // On (index 0) gives true, Off gives false.
                rt.FloatingPreviewThumbnail = (PropertyItem.SelectedItem == 0) ? true : false;            
            }
            #endregion //"floating preview thumbnail"
         

            #region Third Party Plugins
            // The switch value goes to the runtime here, while _isthirdParty is stored separately
            // in the settings store below.
            if (PropertyBag.GetProperty(ThirdPartyCodecId) != null)
                rt.ThirdPartyCodec = ((ValuePropertyBool)PropertyBag.GetProperty(ThirdPartyCodecId)).Value;
            #endregion 

            #region HW Acceleration
            // Cuda 0, Intel 1, AMD 2; any other index writes None.
            PropertyItem = (ValuePropertyItemList)PropertyBag.GetProperty(HardwareAccelerationId);
            if (PropertyItem != null)
                rt.HardwareAcceleration = (PropertyItem.SelectedItem == 0) ? RTHardwareAcceleration.Cuda :
                 (PropertyItem.SelectedItem == 1) ? RTHardwareAcceleration.Intel
                : (PropertyItem.SelectedItem == 2) ? RTHardwareAcceleration.AMD :
                RTHardwareAcceleration.None;
            #endregion  

            #region Still Field
            // Present only in developer mode; index 3 or above writes SFD_Both.
            PropertyItem = (ValuePropertyItemList)PropertyBag.GetProperty(StillFieldId);
            if (PropertyItem != null)
                rt.StillFieldDisplay = (PropertyItem.SelectedItem == 0) ? RTStillFieldDisplay.SFD_Default : 
                (PropertyItem.SelectedItem == 1) ? RTStillFieldDisplay.SFD_Upper: 
                (PropertyItem.SelectedItem == 2) ? RTStillFieldDisplay.SFD_Lower : 
                RTStillFieldDisplay.SFD_Both;
            #endregion 

            #region "Background rendering"
            // Present only in developer mode.
            if (PropertyBag.GetProperty(BGRenderId) != null)
                rt.BGRender = ((ValuePropertyBool)PropertyBag.GetProperty(BGRenderId)).Value;
            #endregion //"Background rendering"

            
            #region Store Preview Mode
            
            // Turns the preview mode into the stored enum that the constructor reads back from
            // Runtime/FullScreenMonitor the next time the panel is built.
            FullScreenStorageIDs StorePreviewMode = FullScreenStorageIDs.Unknown;
            if ( this.GetVideoPreviewMode()== ShowVideoPreviewMode.SameAsApp )
                StorePreviewMode = FullScreenStorageIDs.SameAsApp;
            else if (this.GetVideoPreviewMode() == ShowVideoPreviewMode.OtherThanApp)
                StorePreviewMode = FullScreenStorageIDs.OtherThanApp;
            else if (this.GetVideoPreviewMode() == ShowVideoPreviewMode.MainMonitor)
                StorePreviewMode = FullScreenStorageIDs.MainMonitor;
            else if (this.GetVideoPreviewMode() == ShowVideoPreviewMode.SecondMonitor)
                StorePreviewMode = FullScreenStorageIDs.SecondMonitor;
            else if (this.GetVideoPreviewMode() == ShowVideoPreviewMode.ThirdMonitor)
                StorePreviewMode = FullScreenStorageIDs.ThirdMonitor;
            else if (this.GetVideoPreviewMode() == ShowVideoPreviewMode.FourthMonitor)
                StorePreviewMode = FullScreenStorageIDs.FourthMonitor;

            ISettings Settings = PublicInterface.Get<ISettings>();
            Settings.WriteSettingInt("Runtime", "FullScreenMonitor", (int)StorePreviewMode);
            // The third-party state is saved next to the monitor choice and read back by
            // UpdateThirdPartyState on the next activation.
            Settings.WriteSettingBool("Runtime", "ThirdPartyState", _isthirdParty);
            #endregion 

            #region Title Safe
            // Title safe goes to the settings store, not the runtime: index 0 writes HDTV,
            // anything else MobileDevice, and PreviewSectionSelect reads it back.
            PropertyItem = (ValuePropertyItemList)PropertyBag.GetProperty(TitleSafeId);
            if (PropertyItem != null)
            {
                int titleSafe = (PropertyItem.SelectedItem == 0) ? (int)SafeAreaType.HDTV : (int)SafeAreaType.MobileDevice;
                Settings.WriteSettingInt("Runtime", "TitleSafe", titleSafe);
            }
            #endregion
        }
    }
}
