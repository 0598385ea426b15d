/*
 * Builds the project settings inspector panel as one property bag. The bag holds description
 * labels, codec selection, first clip detection, default durations, transition drag type, ruler
 * zooming, optional dynamic trim mode, a high definition flag and montage scaling. Typed getters
 * fetch each value back by its string key. The constructor fills the bag, assigns it to
 * PropertyBag, publishes the model under its interface and pushes the still, transition and title
 * durations and the scaling index into the global settings. Edits raise HasPanelUnsavedChanges,
 * the first OnActivate seeds the scaling choice, and OnClose with apply set republishes the
 * settings and broadcasts an asset change.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.ControlPanelComponents;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.ElrenoServices;
using Braveren.TaltaNia;
using Braveren.ElrenoServices.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;

using Desktop;

#endregion Using Directives
namespace DesktopNS
{
    /// <summary>
    /// Project settings inspector model
    /// </summary>
    public class ProjectSettingsInspectorControlPanelModel : InspectorControlPanelModel, IProjectSettingsInspectorControlPanelModel
    {
        #region Private Member Variables

        /// <summary>
        /// Static list of duration
        /// </summary>
        public static IList<uint> Durations { get; private set; }
        /// <summary>
        /// For usecodec settings
        /// </summary>
        public static IList<VideoSourceInfo> VideoSourceInfoPresets
        {
            // Builds a new list on each read, one entry per preset in VideoFormatPresets.Presets
            // order, so index n here lines up with preset number n as used by SelectedPresetNumber
            // and DefaultVideoFormat.
            get
            {
                var result = new List<VideoSourceInfo>();
                foreach (VideoFormatPresets.Preset sourceInfo in VideoFormatPresets.Presets)
                {
                    result.Add(sourceInfo.VideoSourceInfo);
                }

                return result;
            }
        }

        /// <summary>
        /// Cached configuration service, filled on the first read of Configuration.
        /// </summary>
        private IConfiguration _configuration;
        private IConfiguration Configuration
        {
            get
            {
                // Looks the service up on first use and stores it; if the lookup yields null
                // nothing is stored, so the next read tries the lookup again.
                return _configuration ?? (_configuration = PublicInterface.Get<IConfiguration>());
            }
        }

        /// <summary>
        /// Get the Guid identifier of the inspector container.
        /// </summary>
        public override Guid Id
        {
            get
            {
                // The container Id comes from configuration rather than from this model, so it
                // follows whatever the configuration service reports.
                return Configuration.ProjectSettings_Id;
            }
        }

        /// <summary>
        /// String keys for the properties in the bag. The constructor adds each property under one
        /// of these keys and the getters below fetch it back with the same key, so renaming one
        /// side alone makes GetProperty miss.
        /// </summary>
        private const string ValuePropertyHeaderId = "ValuePropertyHeader";
        private const string ValuePropertyTextId = "ValuePropertyText";
        private const string ValuePropertyNoteId = "ValuePropertyNote";
        private const string ValuePropertyHeaderFrameId = "ValuePropertyHeaderFrame";
        private const string ValuePropertyUseCodecId = "ValuePropertyUseCodec";
        private const string ValuePropertyHeaderDurationsFrameId = "ValuePropertyHeaderDurationsFrame";
        private const string ValuePropertyDetectFirstClipId = "DetectFirstClip";
        private const string ValuePropertyDetectFirstClipDescId = "DetectFirstClipDesc";
        private const string ValuePropertyTitleDurationId = "TitleDurationValue";
        private const string ValueProperty3DTitleDurationId = "Title3DDurationValue";
        private const string ValuePropertyStillDurationId = "StillDurationValue";
        private const string ValuePropertyTransitionDurationId = "TransitionDurationValue";
        private const string ValuePropertyMaskDurationId = "MaskDurationValue";
        private const string ValuePropertyRulerZoomingId = "MovieeditorTimelineRulerZooming";
        private const string ValuePropertyIsDynamicTrimModeId = "EditorIsDynamicTrimMode";
        private const string ValuePropertyIsDynamicTrimModeDescId = "EditorIsDynamicTrimModeDesc";
        private const string ValuePropertyIsHighDefinitionId = "IsHighDefinition";
        private const string ValuePropertyMontageScalingId = "ValuePropertyScaling";
        /// <summary>
        /// Fallback durations: the transition value seeds the transition box, and the mask value
        /// both seeds the mask box and is returned by DefaultMasksDuration when that box was never
        /// added.
        /// </summary>
        private const string ValuePropertyTransitionTypeId = "TransitionType";        const double DefaultTransitionDuration = 1f;
        const double DefaultMaskDuration = 10f;
        /// <summary>
        /// Guards OnActivate so that Activate runs only once per instance.
        /// </summary>
        bool _isActivated;
        /// <summary>
        /// While true, RefreshAllTracks returns without sending its asset message; it is set only
        /// around ApplyChanges in the IsOverLapOrMaintainTimeline setter.
        /// </summary>
        bool _pauseRefreshAllTrack;
        #endregion Private Member Variables

        #region Constructors

        /// <summary>
        /// Construct
        /// </summary>
        public ProjectSettingsInspectorControlPanelModel()
        {
            // Properties are added in display order: description labels, media format with codec
            // selection, first clip detection, default durations, transition drag type, ruler
            // zooming, optional dynamic trim mode, the high definition flag and montage scaling.
            var propertyBag = new ValuePropertyBag("Project");
            IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();

            // "Project Settings" header
            propertyBag.Add(new ValuePropertyNonSerializableLabel(ValuePropertyHeaderId, String.Empty, String.Empty, String.Empty, true, true, true,
                            typeof(Braveren.AppFramework.WPF.InspectorItemLabel).AssemblyQualifiedName));
            // "Project Settings" description text
            propertyBag.Add(new ValuePropertyNonSerializableLabel(ValuePropertyTextId, String.Empty, String.Empty, StringTranslator.GetString("Desktop.ProjectSettings.MovieProjectSettingsDescription"), true, true, true, typeof(InspectorItemTextBlock).AssemblyQualifiedName));

            // "Project Settings" description note
            propertyBag.Add(new ValuePropertyNonSerializableLabel(ValuePropertyNoteId, String.Empty, String.Empty, StringTranslator.GetString("Desktop.ProjectSettings.MovieProjectSettingsNodeContent"), true, true, true, typeof(InspectorItemNoteTextBlock).AssemblyQualifiedName));

            // "Media Format" header
            propertyBag.Add(new ValuePropertyNonSerializableLabel(ValuePropertyHeaderFrameId, String.Empty, String.Empty, StringTranslator.GetString("Desktop.ProjectSettings.NewMovieFormat"), true, true, true,
                            typeof(Braveren.AppFramework.WPF.InspectorItemLabel).AssemblyQualifiedName) { IsHeaderSection = true });            // Use codec selection
            // Codec selection is added with no change handler, so picking a preset does not by
            // itself raise HasPanelUnsavedChanges.
            propertyBag.Add(new ValuePropertyUseCodec(ValuePropertyUseCodecId, String.Empty, String.Empty,
                                                      true, true, true, typeof(InspectorItemUseCodec).AssemblyQualifiedName,
                                                      null /* changeEventHandler*/));
            // Detect first clip on timeline.
            propertyBag.AddProperty(new ValuePropertyBool(ValuePropertyDetectFirstClipId, StringTranslator.GetString("Desktop.ProjectSettings.DetectFirstClip"),
                                                          StringTranslator.GetString("Desktop.ProjectSettings.DetectFirstClip"),
                                                          true, true, true, true,
                                                          null /* itemType */, OnItemsChanges) { IsHeaderSection = true });

            propertyBag.Add(new ValuePropertyNonSerializableLabel(ValuePropertyDetectFirstClipDescId, String.Empty, String.Empty, StringTranslator.GetString("Desktop.ProjectSettings.DetectFirstClipDesc"), true, true, true, typeof(InspectorItemTextBlock).AssemblyQualifiedName));    // "Default Durations" header
            ValuePropertyNonSerializableLabel headerDurations = new ValuePropertyNonSerializableLabel(ValuePropertyHeaderDurationsFrameId, String.Empty, String.Empty, StringTranslator.GetString("Desktop.ProjectSettings.DefaultDurations"), true, true, true,
                                                                                                      typeof(Braveren.AppFramework.WPF.InspectorItemLabel).AssemblyQualifiedName) { IsHeaderSection = true };
            propertyBag.Add(headerDurations);

            // Title Default Duration
            ValuePropertyNumericalTextBox titleDuration = new ValuePropertyNumericalTextBox(ValuePropertyTitleDurationId, String.Empty, String.Empty,
                                                                                      true, true, true, typeof(InspectorItemMaskedTextBox).AssemblyQualifiedName);
            // Duration boxes report edits through their value's PropertyChanged event instead of a
            // property callback, so the object overload of OnItemsChanges handles them; the
            // subscription is tied to this value instance, so a value assigned later would not be
            // watched.
            titleDuration.Value = new NumericalTextBoxValue { Text = StringTranslator.GetString("Desktop.ProjectSettings.TitleDefaultDuration") };
            titleDuration.Value.PropertyChanged += OnItemsChanges;
            propertyBag.Add(titleDuration);

            // 3D Title Default Duration
            ValuePropertyNumericalTextBox title3DDuration = new ValuePropertyNumericalTextBox(ValueProperty3DTitleDurationId, String.Empty, String.Empty,
                                                                                      true, true, true, typeof(InspectorItemMaskedTextBox).AssemblyQualifiedName);
            title3DDuration.Value = new NumericalTextBoxValue { Text = StringTranslator.GetString("Desktop.ProjectSettings.3DTitleDefaultDuration") };
            title3DDuration.Value.PropertyChanged += OnItemsChanges;
            propertyBag.Add(title3DDuration);

            // Stills Default Duration
            ValuePropertyNumericalTextBox stillDuration = new ValuePropertyNumericalTextBox(ValuePropertyStillDurationId, String.Empty, String.Empty,
                                                                                      true, true, true, typeof(InspectorItemMaskedTextBox).AssemblyQualifiedName);
            stillDuration.Value = new NumericalTextBoxValue { Text = StringTranslator.GetString("Desktop.ProjectSettings.StillsDefaultDuration") };
            stillDuration.Value.PropertyChanged += OnItemsChanges;
            propertyBag.Add(stillDuration);

            // Transitions Default Duration
            ValuePropertyNumericalTextBox transitionDuration = new ValuePropertyNumericalTextBox(ValuePropertyTransitionDurationId, String.Empty, String.Empty,
                                                                                      true, true, true, typeof(InspectorItemMaskedTextBox).AssemblyQualifiedName);
            // Only the transition and mask boxes get a starting Duration from the constants; the
            // title, 3D title and stills boxes keep whatever NumericalTextBoxValue starts with.
            transitionDuration.Value = new NumericalTextBoxValue { Text = StringTranslator.GetString("Desktop.ProjectSettings.TransitionDefaultDuration"), Duration = (MTime)DefaultTransitionDuration };
            transitionDuration.Value.PropertyChanged += OnItemsChanges;
            propertyBag.Add(transitionDuration);

            // Masks Default Duration
            if (pixieHandler.SKU == PixieSKUCode.PixieSKUCode_Title)
            {
                // The mask box exists only for the title SKU; for any other SKU
                // DefaultMasksDuration finds no property and returns the constant 10.
                ValuePropertyNumericalTextBox maskDuration = new ValuePropertyNumericalTextBox(ValuePropertyMaskDurationId, String.Empty, String.Empty,
                                                                                               true, true, true, typeof(InspectorItemMaskedTextBox).AssemblyQualifiedName);
                maskDuration.Value = new NumericalTextBoxValue { Text = StringTranslator.GetString("Desktop.ProjectSettings.MaskDefaultDuration"), Duration = (MTime)DefaultMaskDuration };
                maskDuration.Value.PropertyChanged += OnItemsChanges;
                propertyBag.Add(maskDuration);
            }

            // Radio list for how a dragged transition is placed: index 0 keeps the timeline, index
            // 1 overlaps. IsOverLapOrMaintainTimeline reads and writes this index.
            ValuePropertyMappedItemList itemList = new ValuePropertyMappedItemList(ValuePropertyTransitionTypeId, StringTranslator.GetString("Desktop.ProjectSettings.TransitionDragType"),
                                                         StringTranslator.GetString("Desktop.ProjectSettings.TransitionDragType_Hint"),
                                                         true, true, false, "EnumRadio", OnItemsChanges);

            itemList.Value.ItemList.Add(StringTranslator.GetString("Desktop.ProjectSettings.TransitionDragType_MaintainTimeline"));
            itemList.Value.ItemList.Add(StringTranslator.GetString("Desktop.ProjectSettings.TransitionDragType_Overlap"));
            // Starts on index 0, maintain timeline, so IsOverLapOrMaintainTimeline reads false
            // until it is changed.
            itemList.SelectedItem = 0;
            itemList.Margin = "0,20,0,0";

            propertyBag.AddProperty(itemList);

            // Ruler zooming uses its own handler so that listeners of IsZoomOnRuler are told about
            // the change as well as the unsaved flag.
            propertyBag.AddProperty(new ValuePropertyBool(ValuePropertyRulerZoomingId, StringTranslator.GetString("Desktop.ProjectSettings.RulerZooming"), StringTranslator.GetString("Desktop.ProjectSettings.RulerZooming"),
                                                          true, true, true, true,
                                                          null /* itemType */, OnRulerZoomingChanged) { IsHeaderSection = true });

            // The dynamic trim checkbox and its note are added only when the feature is enabled;
            // IsDynamicTrimMode checks the same feature before touching the property.
            if (pixieHandler.IsFeatureEnabled (PixieFeatureenum.DynamicTrimModeToggle))
            {
                propertyBag.AddProperty(new ValuePropertyBool(ValuePropertyIsDynamicTrimModeId, StringTranslator.GetString("Desktop.ProjectSettings.IsDynamicTrimMode"), StringTranslator.GetString("Desktop.ProjectSettings.IsDynamicTrimMode"),
                                                          true, true, true, true,
                                                          null /* itemType */, OnItemsChanges) { IsHeaderSection = true });

                propertyBag.Add(new ValuePropertyNonSerializableLabel(ValuePropertyIsDynamicTrimModeDescId, String.Empty, String.Empty, StringTranslator.GetString("Desktop.ProjectSettings.IsDynamicTrimModeDesc"), true, true, true, typeof(InspectorItemTextBlock).AssemblyQualifiedName));
            }

            // The high definition flag gets no label and no change handler; it is set and read
            // only through IsHighDefinition, so changing it does not mark the panel as having
            // unsaved changes.
            ValuePropertyBool isHd = new ValuePropertyBool(ValuePropertyIsHighDefinitionId, string.Empty, string.Empty, true, false, false, false, null /* itemType */, null);
            propertyBag.Add(isHd);            ValuePropertyItemList montageScaling
                = new ValuePropertyItemList(ValuePropertyMontageScalingId, StringTranslator.GetString("Desktop.ProjectSettings.MontageScaling"),
                                            null, true, true, false, null /* itemType*/, OnItemsChanges) { IsHeaderSection = true };
            // Scaling choices map to indices 0 None, 1 Fit, 2 Crop. That index, not the text, is
            // what Activate defaults and TellGALROZAServices publishes.
            montageScaling.Value.ItemList.Add(StringTranslator.GetString("Desktop.ProjectSettings.MontageScaling.None"));
            montageScaling.Value.ItemList.Add(StringTranslator.GetString("Desktop.ProjectSettings.MontageScaling.Fit"));
            montageScaling.Value.ItemList.Add(StringTranslator.GetString("Desktop.ProjectSettings.MontageScaling.Crop"));
            propertyBag.Add(montageScaling);
            // PropertyBag must be assigned before TellGALROZAServices, which reads every duration
            // and the scaling choice back through PropertyBag.GetProperty.
            PropertyBag = propertyBag;

            // Registers this instance under the panel interface so other code can obtain it
            // through PublicInterface.Get.
            PublicInterface.Publish<IProjectSettingsInspectorControlPanelModel>(this);

            // make sure editor settings are published on startup
            TellGALROZAServices();
        }
        #endregion Constructors

#region Event Handlers
        /// <summary>
        /// Handler for PropertyChanged on the duration values; a change of any member of a value
        /// raises HasPanelUnsavedChanges.
        /// </summary>
        private void OnItemsChanges(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged("HasPanelUnsavedChanges");
        }

        /// <summary>
        /// Callback overload for bag items such as first clip detection, transition type, dynamic
        /// trim and scaling; it raises the same notification as the event overload.
        /// </summary>
        private void OnItemsChanges(ValuePropertyBase sender, String propertyname)
        {
            OnPropertyChanged("HasPanelUnsavedChanges");
        }
#endregion
        #region Private methods
        /// <summary>
        /// Publish the settings to ElrenoServices, where other parties
        /// can access them easily.
        /// </summary>
        void TellGALROZAServices()
        {
            // Without a global settings service the publish is skipped entirely and no error is
            // raised.
            IGlobalSettings globalSettings = PublicInterface.Get<IGlobalSettings>();

            if (globalSettings == null)
            {
                return;
            }
            // Durations are read in seconds and narrowed to float. The title box feeds
            // GS_SEWPDuration, while the 3D title and mask durations are not published here.
            globalSettings.Set (GlobalSetting.GS_StillDuration,       (float) ((ValuePropertyNumericalTextBox)PropertyBag.GetProperty (ValuePropertyStillDurationId)).Value.Duration.Seconds);
            globalSettings.Set (GlobalSetting.GS_TransitionDuration,  (float) ((ValuePropertyNumericalTextBox)PropertyBag.GetProperty (ValuePropertyTransitionDurationId)).Value.Duration.Seconds);
            globalSettings.Set (GlobalSetting.GS_SEWPDuration,       (float) ((ValuePropertyNumericalTextBox)PropertyBag.GetProperty (ValuePropertyTitleDurationId)).Value.Duration.Seconds);
            // Publishes the scaling index, for example 2 for Crop, or -1 while nothing is
            // selected.
            globalSettings.Set (GlobalSetting.GS_SEWPMontageScaling, ((ValuePropertyItemList)PropertyBag.GetProperty (ValuePropertyMontageScalingId)).SelectedItem);
        }

        private void RefreshAllTracks()
        {
            // Skipped while the overlap setter is applying changes.
            if (_pauseRefreshAllTrack)
                return;

            var desktop = PublicInterface.Get<IDesktop>();
            // Also skipped while the desktop reports a project bin sample still to be added; when
            // no desktop is registered this check lets the refresh through.
            if (desktop != null && desktop.IsNeedToAddProjectBinSample)
                return;

            IAssetMessageTransceiver tx = PublicInterface.Get<IAssetMessageTransceiver>();
            // Broadcasts a general assets changed message tagged with the montage scaling text so
            // that asset listeners refresh.
            tx.SendMessage (AssetMessageType.AssetsChanged, "MontageScalingChanged");
        }

#endregion Private methods

#region InspectorControlPanelModel overrides
        /// <summary>
        /// Called when look is activating the inspector pane.
        /// Set up the UI.
        /// </summary>
         public override void OnActivate ()
        {
            // Runs on the first activation only, so later activations leave user edits alone.
            if (_isActivated == false)
            {
                Activate ();
                _isActivated = true;
            }
        }

        void Activate ()
        {
            ValuePropertyItemList montageScaling = null;
            ValuePropertyBag propertyBag = PropertyBag;
            // A selected index of -1 means no choice; Activate then sets index 2, Crop, before
            // applying, so a fresh panel shows Crop.
            montageScaling = (ValuePropertyItemList) propertyBag.GetProperty (ValuePropertyMontageScalingId);
            if (montageScaling != null && montageScaling.SelectedItem == -1)
            {
                // Force default setting in inspector.
                montageScaling.SelectedItem = 2;
            }

            // Goes through the override below, so IsDynamicTrimMode listeners are notified on the
            // first activation too.
            ApplyChanges();
        }

        /// <summary>
        /// Called when look is closing the inspector pane.
        /// Tell GALROZA services to update their global settings.
        /// </summary>
         public override void OnClose (bool apply)
         {
            // Closing without apply publishes no settings and sends no refresh message.
            if (apply==false) return;

            // Order matters for listeners of the asset message that read the global settings:
            // those settings are already updated when the message is sent.
            TellGALROZAServices();
            RefreshAllTracks();
        }

        /// <summary>
        /// Apply the changes and notify that the dynamic trim mode may have changed.
        /// </summary>
        public override bool ApplyChanges()
        {
            // Raised before the base apply, so listeners are told on every apply whether or not
            // the trim setting actually changed.
            OnPropertyChanged("IsDynamicTrimMode");
            return base.ApplyChanges();
        }
#endregion InspectorControlPanelModel overrides

#region Public methods
        /// <summary>
        /// getter that tells the model to use the first clip on the timeline
        /// as a settings indicator (if there is one.)
        /// </summary>
        public bool IsUseFirstClipSettings
        {
            get
            {
                // Returns false when the property is missing, and the setter then does nothing.
                ValuePropertyBool property = (ValuePropertyBool)PropertyBag.GetProperty(ValuePropertyDetectFirstClipId);
                return property != null && property.Value;
            }
            set
            {
                ValuePropertyBool property = (ValuePropertyBool)PropertyBag.GetProperty(ValuePropertyDetectFirstClipId);
                if (property != null)
                {
                    property.Value = value;
                }
            }
        }

        /// <summary>
        /// Access the UI choice to use one of the codecs.
        /// </summary>
        public int SelectedPresetNumber
        {
            get
            {
                // Falls back to preset 0 when the codec property or its value is missing, matching
                // the fallback in DefaultVideoFormat.
                ValuePropertyUseCodec property = PropertyBag.GetProperty(ValuePropertyUseCodecId) as ValuePropertyUseCodec;
                if (property != null && property.Value != null)
                {
                    return property.Value.SelectedPresetNumber;
                }
                return 0;
            }
        }

        /// <summary>
        /// Accessor to the default video format in the UI.
        /// </summary>
        public VideoFormat DefaultVideoFormat
        {
            get
            {
                ValuePropertyUseCodec property = (ValuePropertyUseCodec)PropertyBag.GetProperty(ValuePropertyUseCodecId);
                // Turns the preset number into a format through the preset list; for example,
                // preset number 2 yields Presets[2].VideoSourceInfo.VideoFormat, and a missing
                // codec value yields Presets[0].
                var sourceInfo = property != null && property.Value != null ? VideoFormatPresets.Presets[property.Value.SelectedPresetNumber].VideoSourceInfo : VideoFormatPresets.Presets[0].VideoSourceInfo;
                return sourceInfo.VideoFormat;
            }
            set
            {
                // An equal value is ignored. Otherwise the first preset whose IsVideoFormat
                // accepts the value wins; for example, if presets 1 and 4 both match, 1 is chosen.
                // If none match, or the codec value is null, the selection stays as it was.
                if (DefaultVideoFormat != value)
                {
                    for (int presetPos = 0; presetPos < VideoFormatPresets.Presets.Count; presetPos++)
                    {
                        if (VideoFormatPresets.Presets[presetPos].IsVideoFormat(value))
                        {
                            if (((ValuePropertyUseCodec)PropertyBag.GetProperty(ValuePropertyUseCodecId)).Value == null)
                                    break;

                            ((ValuePropertyUseCodec)PropertyBag.GetProperty(ValuePropertyUseCodecId)).Value.SelectedPresetNumber = presetPos;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Access the current project description.
        /// </summary>
        public string Description
        {
            get
            {
                // Read straight from configuration on each access; nothing in the panel edits it.
                return Configuration.ProjectSettings_Description;
            }
        }

        /// <summary>
        /// Defines IsHighDefinition flag.
        /// If true, new project will be created in high definition resolution.
        /// </summary>
        public bool IsHighDefinition
        {
            get
            {
                // No null check, unlike the first clip accessors: the constructor adds this flag
                // unconditionally.
                ValuePropertyBool isHdProperty = (ValuePropertyBool)PropertyBag.GetProperty(ValuePropertyIsHighDefinitionId);
                return isHdProperty.Value;
            }
            set
            {
                ValuePropertyBool isHdProperty = (ValuePropertyBool)PropertyBag.GetProperty(ValuePropertyIsHighDefinitionId);
                isHdProperty.Value = value;
            }
        }

        /// <summary>
        /// accessor to the DefaultTitleDuration user setting
        /// </summary>
        public double DefaultTitleDuration
        {
            get
            {
                // Each duration getter returns the box's Duration in seconds. The title, 3D title,
                // stills and transition boxes are always added, so their lookups find a property.
                NumericalTextBoxValue durationTextBox = ((ValuePropertyNumericalTextBox)PropertyBag.GetProperty(ValuePropertyTitleDurationId)).Value;
                return durationTextBox.Duration.Seconds;
            }
        }

        /// <summary>
        /// accessor to the Default3DTitleDuration user setting
        /// </summary>
        public double Default3DTitleDuration
        {
            get
            {
                NumericalTextBoxValue durationTextBox = ((ValuePropertyNumericalTextBox)PropertyBag.GetProperty(ValueProperty3DTitleDurationId)).Value;
                return durationTextBox.Duration.Seconds;
            }
        }

        /// <summary>
        /// accessor to the DefaultStillDuration user setting
        /// </summary>
        public double DefaultStillsDuration
        {
            get
            {
                NumericalTextBoxValue durationTextBox = ((ValuePropertyNumericalTextBox)PropertyBag.GetProperty(ValuePropertyStillDurationId)).Value;
                return durationTextBox.Duration.Seconds;
            }
        }

        /// <summary>
        /// accessor to the DefaultTransitionsDuration user setting
        /// </summary>
        public double DefaultTransitionsDuration
        {
            get
            {
                NumericalTextBoxValue durationTextBox = ((ValuePropertyNumericalTextBox)PropertyBag.GetProperty(ValuePropertyTransitionDurationId)).Value;
                return durationTextBox.Duration.Seconds;
            }
        }

        /// <summary>
        /// accessor to the Default masks duration user setting
        /// </summary>
        public double DefaultMasksDuration
        {
            get
            {
                // The mask box is added only for the title SKU, hence the null check and the
                // fallback to the constant.
                ValuePropertyNumericalTextBox maskProperty = (ValuePropertyNumericalTextBox)PropertyBag.GetProperty(ValuePropertyMaskDurationId);
                if (maskProperty == null)
                {
                    return DefaultMaskDuration;
                }
                NumericalTextBoxValue durationTextBox = maskProperty.Value;
                return durationTextBox.Duration.Seconds;
            }
        }
        /// <summary>
        /// Raises IsZoomOnRuler first, then the unsaved flag.
        /// </summary>
        void OnRulerZoomingChanged (ValuePropertyBase sender, string propertyname)
        {
            OnPropertyChanged("IsZoomOnRuler");
            OnPropertyChanged("HasPanelUnsavedChanges");
        }
        /// <summary>
        /// Property set to decide zooming feature on ruler in movieeditor.
        /// </summary>
        public bool IsZoomOnRuler
        {
            get
            {
                // Ruler zooming is always added by the constructor, so there is no null check.
                ValuePropertyBool rulerZoomingproperty = (ValuePropertyBool)PropertyBag.GetProperty(ValuePropertyRulerZoomingId);
                return rulerZoomingproperty.Value;
            }
        }

        public bool IsDynamicTrimMode
        {
            get
            {
                var pixieHandler = PublicInterface.Get<IPixieHandler>();
                // The feature check short-circuits: the checkbox exists only when the feature is
                // enabled, so with the feature disabled this returns false without reading the
                // property.
                return pixieHandler.IsFeatureEnabled(PixieFeatureenum.DynamicTrimModeToggle) && ((ValuePropertyBool)PropertyBag.GetProperty(ValuePropertyIsDynamicTrimModeId)).Value;
            }
        }

        public bool IsOverLapOrMaintainTimeline
        {
            get
            {
                // True means overlap (index 1), false means maintain timeline (index 0).
                return ((ValuePropertyMappedItemList)PropertyBag.GetProperty(ValuePropertyTransitionTypeId)).SelectedItem == 1;
            }

            set
            {
                ((ValuePropertyMappedItemList) PropertyBag.GetProperty(ValuePropertyTransitionTypeId)).SelectedItem = value ? 1 : 0;
                // Any RefreshAllTracks call made during this ApplyChanges returns early; the flag
                // is cleared again right after.
                _pauseRefreshAllTrack = true;
                ApplyChanges();
                _pauseRefreshAllTrack = false;
            }
        }
        #endregion
    }
}
