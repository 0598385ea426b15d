/*
 * Adapts a media player and a transport object into one bindable preview model for an editor's
 * preview area. Most properties read or write straight through to the player (M_Player) or the
 * transport (M_Transport). The two overridden change handlers re-raise chosen player and transport
 * notifications under this model's own property names, so views bind only to this class. The model
 * also derives display strings for shuttle speed and frame rate, finds enclosing editor models on
 * demand, and keeps flags that color-effect events set to show selection frames over the preview.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util.FloatWindow;
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Source of preview data model
    /// </summary>
    public class GenericPreviewModel : PreviewMediaPlayerModel, IGenericPreviewModel, IPreviewModelAssetInfo, IFeatureService
    {
        #region Player HouseKeeping
        /// <summary>
        /// Only the five player property names listed here are re-raised under the same names; any
        /// other player change goes only to the base handler.
        /// </summary>
        protected override void PlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.PlayerPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case "Player":
                    OnPropertyChanged("Player");
                    break;
                case "IsVideo":
                    OnPropertyChanged("IsVideo");
                    break;
                case "HasAudio":
                    OnPropertyChanged("HasAudio");
                    break;
                case "VideoMode":
                    OnPropertyChanged("VideoMode");
                    break;
                case "FPS":
                    OnPropertyChanged("FPS");

                    // _isFPSShow holds whatever the IsFPSShow getter last returned. IsFPSShow is
                    // raised only when the live flag now differs from that value, so a frame-rate
                    // update alone does not re-notify visibility. The cache only refreshes when
                    // something reads IsFPSShow.
                    if (_isFPSShow != ResDebug.Is_wPrintf_User_Level_Active(167u, 16u))
                    {
                        OnPropertyChanged("IsFPSShow");
                    }
                    break;
            }
        }
        #endregion
        #region TransportModel HouseKeeping
        /// <summary>
        /// Peaks and WantSeekPosition are re-raised as they are. A JogShuttleSpeed change also
        /// drives the speed label's visibility and text.
        /// </summary>
        protected override void TransportPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.TransportPropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                case "Peaks":
                    OnPropertyChanged("Peaks");
                    break;
                case "WantSeekPosition":
                    OnPropertyChanged("WantSeekPosition");
                    break;
                case "JogShuttleSpeed":
                    // Each speed change raises IsSpeedShow twice, first as Collapsed and then as
                    // Visible. A bound view therefore sees a Collapsed-to-Visible change every
                    // time, even when the label was already Visible. After the first speed change
                    // the field stays Visible.
                    _isSpeedShow = Visibility.Collapsed;
                    OnPropertyChanged("IsSpeedShow");
                    _isSpeedShow = Visibility.Visible;
                    OnPropertyChanged("IsSpeedShow");
                    OnPropertyChanged("Speed");
                    break;
            }
        }
        #endregion

        #region Speed label Display
        /// <summary>
        /// Starts Collapsed, so no speed label is shown until the transport reports its first
        /// JogShuttleSpeed change.
        /// </summary>
        private Visibility _isSpeedShow = Visibility.Collapsed;

        /// <summary>
        /// Gets the speed shown or not
        /// </summary>
        public Visibility IsSpeedShow
        {
            get { return _isSpeedShow; }
        }

        /// <summary>
        /// Gets the speed string
        /// </summary>
        public string Speed
        {
            get
            {
                // The bands are checked from most negative to most positive, and the first match
                // wins. The small offsets make exact multiples fall into their own band, for
                // example -4.0 matches the Negative_Four branch and 4.0 matches Speed_Four. Values
                // between multiples resolve differently by sign: -3 fails -3.9999 and matches
                // -1.9999, giving Negative_Two, while 3 matches 4.0001, giving Speed_Four.
                // Anything at or below -8, such as -16, gives Negative_Eight.
                if (M_Transport.JogShuttleSpeed < -7.9999)
                {
                    return StringTranslator.GetString("TimelineEditorPreview.Speed_Negative_Eight");
                }
                else if (M_Transport.JogShuttleSpeed < -3.9999)
                {
                    return StringTranslator.GetString("TimelineEditorPreview.Speed_Negative_Four");
                }
                else if (M_Transport.JogShuttleSpeed < -1.9999)
                {
                    return StringTranslator.GetString("TimelineEditorPreview.Speed_Negative_Two");
                }
                else if (M_Transport.JogShuttleSpeed < -0.9999)
                {
                    return StringTranslator.GetString("TimelineEditorPreview.Speed_Negative_One");
                }
                else if (M_Transport.JogShuttleSpeed < -0.4999)
                {
                    return StringTranslator.GetString("TimelineEditorPreview.Speed_Negative_A_Half");
                }
                else if (M_Transport.JogShuttleSpeed < -0.2499)
                {
                    return StringTranslator.GetString("TimelineEditorPreview.Speed_Negative_One_Fourth");
                }
                else if (M_Transport.JogShuttleSpeed < -0.1249)
                {
                    return StringTranslator.GetString("TimelineEditorPreview.Speed_Negative_One_Eighth");
                }
                else if (M_Transport.JogShuttleSpeed < 0.0001)
                {
                    // Speeds from -0.1249 up to just under 0.0001, including 0, give no label.
                    return "";
                }
                else if (M_Transport.JogShuttleSpeed < 0.1251)
                {
                    return StringTranslator.GetString("TimelineEditorPreview.Speed_One_Eighth");
                }
                else if (M_Transport.JogShuttleSpeed < 0.2501)
                {
                    return StringTranslator.GetString("TimelineEditorPreview.Speed_One_Fourth");
                }
                else if (M_Transport.JogShuttleSpeed < 0.5001)
                {
                    return StringTranslator.GetString("TimelineEditorPreview.Speed_A_Half");
                }
                else if (M_Transport.JogShuttleSpeed < 1.0001)
                {
                    return StringTranslator.GetString("TimelineEditorPreview.Speed_One");
                }
                else if (M_Transport.JogShuttleSpeed < 2.0001)
                {
                    return StringTranslator.GetString("TimelineEditorPreview.Speed_Two");
                }
                else if (M_Transport.JogShuttleSpeed < 4.0001)
                {
                    return StringTranslator.GetString("TimelineEditorPreview.Speed_Four");
                }
                else if (M_Transport.JogShuttleSpeed < 8.0001)
                {
                    return StringTranslator.GetString("TimelineEditorPreview.Speed_Eight");
                }
                // Speeds of 8.0001 or more give an empty label rather than Speed_Eight.
                return "";
            }
        }
        #endregion

        #region FPS
        /// <summary>
        /// Last value the IsFPSShow getter computed. PlayerPropertyChanged compares against it to
        /// decide whether to re-raise IsFPSShow.
        /// </summary>
        private bool _isFPSShow;

        public Visibility IsFPSShow
        {
            get
            {
                // Reading this property updates the cached flag as a side effect.
                _isFPSShow = ResDebug.Is_wPrintf_User_Level_Active(167u, 16u);
                if (!_isFPSShow)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets fps string
        /// </summary>
        public string FPS
        {
            // With no player this returns an empty string. Otherwise it uses two decimals, so a
            // rate of 25 gives "FPS : 25.00".
            get
            {
                //FPS string
                return ((M_Player == null) ? "" : "FPS : " + M_Player.FPS.ToString("0.00"));
            }
        }
        #endregion

        #region Data member
        private bool _isClipDirty;
        private bool _isFocusedTrimPoint = false;
        #endregion

        #region Public properties
        #region OnExecuteJump
        /// <summary>
        /// Write-only: the delegate is stored on the transport, which is the one that invokes it.
        /// </summary>
        public ExecuteJumpDelegate OnExecuteJump
        {
            set
            {
                M_Transport.OnExecuteJump = value;
            }
        }
        #endregion

        #region event handler
        /// <summary>
        /// Handlers are attached to and detached from the transport's event directly, so this model
        /// keeps no subscriber list. A removal only matters if it passes the same delegate that was
        /// added.
        /// </summary>
        public event TransPortGetStartEndEventHandler GetStartEnd
        {
            add
            {
                M_Transport.GetStartEnd += value;
            }
            remove
            {
                M_Transport.GetStartEnd -= value;
            }
        }

        /// <summary>
        /// Clip Property Changed Event
        /// </summary>
        public virtual event ClipPropertyChangedEventHandler ClipPropertyChanged;
        #endregion

        #region IsClipDirty
        /// <summary>
        /// Indicate if the clip is changed
        /// </summary>
        public bool IsClipDirty
        {
            get
            {
                return _isClipDirty;
            }
            set
            {
                // Equal assignments are ignored, so IsClipDirty is raised only on a real change.
                // The same guard pattern is used by the other flag setters below.
                if (_isClipDirty != value)
                {
                    _isClipDirty = value;
                    OnPropertyChanged("IsClipDirty");
                }
            }
        }
        #endregion
        #region TimelineModel
        /// <summary>
        /// Gets TimelieneModel
        /// </summary>
        public TimelineModel TimelineModel
        {
            get
            {
                // Each read looks the parent model up again, and nothing is cached. The as-cast
                // gives null when no TimelineModel is found. MaskModel and TimelineMediaModel work
                // the same way for their own types.
                TimelineModel model = FindParentModel(typeof(TimelineModel), true) as TimelineModel;
                return model;
            }
        }
        #endregion
        #region MaskModel
        /// <summary>
        /// Gets MaskEditorModel
        /// </summary>
        public MaskEditorModel MaskModel
        {
            get
            {
                MaskEditorModel model = FindParentModel(typeof(MaskEditorModel), true) as MaskEditorModel;
                return model;
            }
        }
        #endregion

        #region TimelineMediaModel
        /// <summary>
        /// Gets or sets TimelineMediaEditorModel
        /// </summary>
        public virtual TimelineMediaEditorModel TimelineMediaModel
        {
            get
            {
                TimelineMediaEditorModel model = FindParentModel(typeof(TimelineMediaEditorModel), true) as TimelineMediaEditorModel;
                return model;
            }
            set
            {
            }
        }
        #endregion
        #region IsTrimMode
        /// <summary>
        /// Gets or sets whether in trim mode
        /// </summary>
        public bool IsTrimMode
        {
            get
            {
                return M_Transport.IsTrimMode;
            }
            set
            {
                if (M_Transport.IsTrimMode != value)
                {
                    M_Transport.IsTrimMode = value;
                    // ShowTrimModeFrame is derived from IsTrimMode, so it is raised along with it.
                    // A derived class that overrides ShowTrimModeFrame also gets this
                    // notification.
                    OnPropertyChanged("IsTrimMode");
                    OnPropertyChanged("ShowTrimModeFrame");
                }
            }
        }
        #endregion

        #region IsFocusedTrimPoint
        /// <summary>
        /// Gets or sets whether the trim points are focused
        /// </summary>
        public bool IsFocusedTrimPoint
        {
            get
            {
                return _isFocusedTrimPoint;
            }
            set
            {
                if (_isFocusedTrimPoint != value)
                {
                    _isFocusedTrimPoint = value;
                    OnPropertyChanged("IsFocusedTrimPoint");
                }
            }
        }
        #endregion

        #region ShowTrimModeFrame
        /// <summary>
        /// Whether show "Trim Mode" frame around preview
        /// </summary>
        public virtual bool ShowTrimModeFrame
        {
            get
            {
                // Overridable, so a derived model can show the frame under other conditions while
                // still being notified through the IsTrimMode setter.
                return IsTrimMode;
            }
        }
        #endregion

        #region IsVideo
        /// <summary>
        /// Gets whether the player contains video
        /// </summary>
        public bool IsVideo
        {
            get
            {
                return M_Player.IsVideo;
            }
        }
        #endregion

        #region HasAudio
        /// <summary>
        /// Gets whether the player contains audio
        /// </summary>
        public bool HasAudio
        {
            get
            {
                return M_Player.HasAudio;
            }
        }
        #endregion

        #region VideoMode
        /// <summary>
        /// Gets or sets the whether the player is in video mode
        /// </summary>
        public bool VideoMode
        {
            get
            {
                return M_Player.VideoMode;
            }
            set
            {
                // No notification is raised here. Bindings learn of the change only if the player
                // raises VideoMode, which PlayerPropertyChanged re-raises.
                M_Player.VideoMode = value;
            }
        }
        #endregion

        #region IsDualMode
        private bool _isDualMode;
        /// <summary>
        /// Gets or sets whether the model is in dual mode
        /// </summary>
        public bool IsDualMode
        {
            get
            {
                return _isDualMode;
            }
            set
            {
                if (_isDualMode != value)
                {
                    _isDualMode = value;
                    OnPropertyChanged("IsDualMode");
                }
            }
        }
        #endregion

        #region Player
        /// <summary>
        /// Gets the query client interface for player
        /// </summary>
        public Braveren.TaltaNia.IPlayer Player
        {
            get
            {
                return M_Player.Player;
            }
        }
        #endregion

        #region SuspendClose
        /// <summary>
        /// Suspends closing
        /// </summary>
        public void SuspendClose()
        {
            M_Player.SuspendClose();
        }
        #endregion

        #region Unload
        /// <summary>
        /// closing resource
        /// </summary>
        public void Unload()
        {
            // The document is closed through the base class before the player unloads its
            // resources.
            CloseDocument();
            M_Player.Unload();
        }
        #endregion

        #region Suspend
        /// <summary>
        /// Suspends processing
        /// </summary>
        public void Suspend()
        {
            M_Player.Suspend();
        }
        #endregion

        #region Resume
        /// <summary>
        /// Resume processing
        /// </summary>
        public void Resume()
        {
            M_Player.Resume();
        }
        #endregion

        #region SetSeekMonitor
        /// <summary>
        /// Sets whether to enable the seek monitor(the JKL double clicks); when enabled, a seek is performed when
        /// the user double clicks forward or backward.  Disabled by default
        /// </summary>
        public void SetSeekMonitor(eSeekMonitor seekMonitor)
        {
            // Both this and SetSimulateMode write to the IPlayer taken from M_Player.Player on
            // each call, not to a stored copy.
            Player.SeekMonitor = seekMonitor;
        }
        #endregion

        #region SetSimulateMode
        /// <summary>
        /// Sets whether to enable the simulate mode, a.k.a dynamic relink; when enabled the preview will automatically
        /// stop playing if the player goes outside its bin, e.g. when the user presses stop or requests "play to",
        ///	a new bin can then be requested after work it done with the current bin.
        /// </summary>
        public void SetSimulateMode(eSimulateMode simulateMode)
        {
            Player.SimulateMode = simulateMode;
        }
        #endregion

        #region Clip
        public IBaseClip Clip
        {
            get
            {
                return M_Player.Clip;
            }
        }
        #endregion

        #region WantSeekPosition
        public double WantSeekPosition
        {
            get
            {
                return M_Transport.WantSeekPosition;
            }
        }
        #endregion

        #region PlaybackQualityMode
        public PlaybackQuality PlaybackQualityMode
        {
            get
            {
                return M_Player.PlaybackQualityMode;
            }
            set
            {
                M_Player.PlaybackQualityMode = value;
            }
        }
        #endregion

        #region EnableDoubleClick
        public bool EnableDoubleClick
        {
            get
            {
                return M_Player.EnableDoubleClick;
            }
            set
            {
                M_Player.EnableDoubleClick = value;
            }
        }
        #endregion

        #region VideoFormat
        public virtual VideoFormat VideoFormat
        {
            get
            {
                return M_Transport.VideoFormat;
            }
            set
            {
                // Unlike the flag setters, this raises VideoFormat on every assignment, even when
                // the value is unchanged.
                M_Transport.VideoFormat = value;
                OnPropertyChanged("VideoFormat");
            }
        }
        #endregion

        #region Peaks
        /// <summary>
        /// Gets wave Peaks for IWaveControlModel
        /// </summary>
        public float[] Peaks
        {
            get
            {
                // The data comes from the player, but the change notification for Peaks comes from
                // the transport's "Peaks" event in TransportPropertyChanged.
                return this.Player.Peaks;
            }
        }
        #endregion

        #region FeatureService
        private Braveren.RenroTia.Api.IPixieHelper _isFeatureEnabled;
        public Braveren.RenroTia.Api.IPixieHelper IsFeatureEnabled
        {
            get
            {
                // Resolved once and then cached. If Get returns null, the ?? lets the next read
                // try again.
                return _isFeatureEnabled ?? (_isFeatureEnabled = Braveren.AppFramework.PublicInterface.Get<Braveren.RenroTia.Api.IPixieHelper>());
            }
        }
        #endregion

        #region NotifyClipPropertyChanged
        /// <summary>
        /// Notify Clip Property Changed
        /// </summary>
        /// <param name="uTrackIndex"></param>
        /// <param name="uClipIndex"></param>
        /// <param name="actions"></param>
        public void NotifyClipPropertyChanged(UInt32 uTrackIndex, UInt32 uClipIndex, OperatorInterpolationAction[] actions, bool commit)
        {
            // Raised synchronously on the caller's thread. If no handler is attached, the call
            // does nothing.
            if (null != ClipPropertyChanged)
            {
                ClipPropertyChanged(uTrackIndex, uClipIndex, actions, commit);
            }
        }
        #endregion

        #region ColorEditor
        private bool _isColorSelectArea;
        private bool _isColorBasicWhiteBalance;
        private bool _isHSLAdjust;

        /// <summary>
        /// Whether show "Color Effect" frame around preview； true is selected false is not
        /// </summary>
        public bool IsColorSelect
        {
            get
            {
                // True when either the area selection or the white-balance selection is active.
                // Both of their setters therefore also raise IsColorSelect; HSL adjustment is not
                // part of this.
                return IsColorSelectArea || IsColorBasicWhiteBalance;
            }
        }

        public bool IsColorSelectArea
        {
            get { return _isColorSelectArea; }
            set
            {
                if (_isColorSelectArea != value)
                {
                    _isColorSelectArea = value;
                    this.OnPropertyChanged("IsColorSelectArea");
                    // IsColorSelect is raised after IsColorSelectArea, so bindings to the combined
                    // flag see the new area value.
                    this.OnPropertyChanged("IsColorSelect");
                }
            }
        }

        public ValuePropertyBinary ColorValue { get; set; }

        public void EffectColorSelectArea(object sender, EffectColorSelectAreaEventArgs args)
        {
            // ColorValue is stored before the flag changes, so handlers of IsColorSelectArea
            // already see the new value. If the flag is already true, the setter raises nothing,
            // and only ColorValue changes.
            this.ColorValue = args.Value;
            this.IsColorSelectArea = true;
        }

        public void ResetIsColorSelectArea()
        {
            // Raises both notifications without changing any field. Bindings re-read the current
            // values, for example after ColorValue has changed while the flag stayed true.
            this.OnPropertyChanged("IsColorSelectArea");
            this.OnPropertyChanged("IsColorSelect");
        }

        /// <summary>
        /// Whether show "Color Effect" frame around preview； true is selected false is not
        /// </summary>
        public bool IsColorBasicWhiteBalance
        {
            get { return _isColorBasicWhiteBalance; }
            set
            {
                if (_isColorBasicWhiteBalance != value)
                {
                    _isColorBasicWhiteBalance = value;
                    this.OnPropertyChanged("IsColorBasicWhiteBalance");
                    // Same pattern as IsColorSelectArea: the combined IsColorSelect flag is raised
                    // after the specific flag.
                    this.OnPropertyChanged("IsColorSelect");
                }
            }
        }

        public WhiteBalanceSelectorValueProperty WhiteBalanceValue { get; set; }

        public void EffectColorBasicWhiteBalance(object sender, EffectColorBasicWhiteBalanceEventArgs args)
        {
            this.WhiteBalanceValue = args.Value;
            this.IsColorBasicWhiteBalance = true;
        }

        public void ResetIsColorBasicWhiteBalance()
        {
            this.OnPropertyChanged("IsColorBasicWhiteBalance");
            this.OnPropertyChanged("IsColorSelect");
        }

        public bool IsHSLAdjust
        {
            get { return _isHSLAdjust; }
            set
            {
                if (_isHSLAdjust != value)
                {
                    _isHSLAdjust = value;
                    this.OnPropertyChanged("IsHSLAdjust");
                }
            }
        }


        public ValuePropertyBinary HSLValue { get; set; }

        public IEffectPropertyModel EffectPropertyModel { get; set; }

        public void ColorHSLAdjust(object sender, ColorHSLAdjustEventArgs args)
        {
            // The sender is kept only when it implements IEffectPropertyModel; any other sender
            // leaves EffectPropertyModel null. The model and HSLValue are set before IsHSLAdjust,
            // so its handlers see both.
            this.EffectPropertyModel = sender as IEffectPropertyModel;
            this.HSLValue = args.Value;
            this.IsHSLAdjust = true;
        }

        public void ResetIsHSLAdjust()
        {
            // Re-raises IsHSLAdjust with its current value and changes nothing.
            this.OnPropertyChanged("IsHSLAdjust");
        }

        #endregion

        #region IsFloat
        private bool _isFloat;
        public bool IsFloat
        {
            get { return _isFloat; }
            // A plain field with no change notification, so bindings do not see updates made here.
            set { _isFloat = value; }
        }
        #endregion
        #region Document
        /// <summary>
        /// Get Document object
        /// </summary>
        public IDocument Document
        {
            get
            {
                // Returns the document field held by the base class; this model never assigns it.
                return _document;
            }
        }
        #endregion
        #endregion

        #region IPreviewModelAssetInfo
        string IPreviewModelAssetInfo.DBAssetTypeName
        {
            get
            {
                // The explicit interface implementation simply forwards the base class's
                // DBAssetTypeName.
                return base.DBAssetTypeName;
            }
        }
        #endregion
    }
}
