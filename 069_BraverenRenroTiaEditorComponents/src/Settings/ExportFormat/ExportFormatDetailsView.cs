/*
 * Shows the details of the selected export preset. Initialize makes this view the control's
 * DataContext and subscribes to the IExportFormatModel's PropertyChanged. Each
 * "PresetDetailsSettings" change runs UpdatePresetDetails, which refills the video and audio
 * detail lists from XML strings the model returns, sets the description caption and copies media
 * details into JalreVia.exportAccess. For the "Custom" preset the caption is formatted with the
 * name of the chosen image type. Shutdown removes the subscription, so the two calls pair up, and
 * Model must be an IExportFormatModel before either runs.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Xml;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.TaltaNia;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat
{
    /// <summary>
    /// Immutable event data: the editable flag is set once in the constructor and only read
    /// afterward.
    /// </summary>
    public class ApplyPresetEventArgs : EventArgs
    {
        bool _editable;
        public ApplyPresetEventArgs(bool editable)
        {
            _editable = editable;
        }

        public bool Editable
        {
            get
            {
                return _editable;
            }
        }
    }

    /// <summary>
    /// ExportFormatDetailsView
    /// </summary>
    public partial class ExportFormatDetailsView : View
    {
        #region Const
        public const string ViewId = "ExportFormatDetailsView";
        public const string AdvancedViewId = "AdvancedExportFormatDetailsView";
        #endregion

        string _viewId;
        ExportFormatDetailsControl _userControl;
        /// <summary>
        /// Id of the parameter read from the export collection's parameter set to find the image
        /// type used in the Custom preset caption.
        /// </summary>
        public const int ImageTypeParameterId = 1000;
        string _presetDescription;
        bool _videoPresetDetailsVisible = true;
        bool _audioPresetDetailsVisible = true;
        bool _descriptionCaptionVisible = true;
        /// <summary>
        /// Both lists are exposed through getter-only properties and are cleared and refilled in
        /// place, so bindings to them keep the same collection instance.
        /// </summary>
        ObservableCollection<ExportFormatDescription> _videoPresetDetails = new ObservableCollection<ExportFormatDescription>();
        ObservableCollection<ExportFormatDescription> _audioPresetDetails = new ObservableCollection<ExportFormatDescription>();

        /// <summary>
        /// ExportFormatDetailsView
        /// </summary>
        public ExportFormatDetailsView(string viewId)
        {
            // Empty strings are rejected as well as null.
            if (string.IsNullOrEmpty(viewId))
            {
                throw new InvalidOperationException("View id is null");
            }

            _viewId = viewId;

            // The control is created here, but its DataContext is only set in Initialize.
            _userControl = new ExportFormatDetailsControl();

        }

        /// <summary>
        /// PresetDescription
        /// </summary>
        public string PresetDescription
        {
            get
            {
                return _presetDescription;
            }
            set
            {
                // Raises PropertyChanged only when the value really changes; the three visibility
                // setters follow the same rule.
                if (_presetDescription != value)
                {
                    _presetDescription = value;
                    OnPropertyChanged("PresetDescription");
                }
            }
        }

        public bool VideoPresetDetailsVisible
        {
            get
            {
                return _videoPresetDetailsVisible;
            }
            set
            {
                if (_videoPresetDetailsVisible != value)
                {
                    _videoPresetDetailsVisible = value;
                    OnPropertyChanged("VideoPresetDetailsVisible");
                }
            }
        }
        public ObservableCollection<ExportFormatDescription> VideoPresetDetails
        {
            get
            {
                return _videoPresetDetails;
            }
        }
        public bool AudioPresetDetailsVisible
        {
            get
            {
                return _audioPresetDetailsVisible;
            }
            set
            {
                if (_audioPresetDetailsVisible != value)
                {
                    _audioPresetDetailsVisible = value;
                    OnPropertyChanged("AudioPresetDetailsVisible");
                }
            }
        }

        public ObservableCollection<ExportFormatDescription> AudioPresetDetails
        {
            get
            {
                return _audioPresetDetails;
            }
        }
        public bool DescriptionCaptionVisible
        {
            get
            {
                return _descriptionCaptionVisible;
            }
            set
            {
                if (_descriptionCaptionVisible != value)
                {
                    _descriptionCaptionVisible = value;
                    OnPropertyChanged("DescriptionCaptionVisible");
                }
            }
        }
        /// <summary>
        /// Null when Model is not an IExportFormatModel; Initialize, Shutdown and
        /// UpdatePresetDetails use it without a null check.
        /// </summary>
        private IExportFormatModel ExportFormatModel
        {
            get
            {
                return Model as IExportFormatModel;
            }
        }
        #region View Members

        public override string ViewName
        {
            get { return _viewId; }
        }

        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        public override void Initialize(MVCInfo info)
        {
            _userControl.DataContext = this;
            ExportFormatModel.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
            base.Initialize(info);
        }

        public override void Shutdown()
        {
            // Removing a freshly created delegate works because delegates compare equal when
            // target and method match, so the handler added in Initialize is the one removed.
            ExportFormatModel.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
            base.Shutdown();
        }
        /// <summary>
        /// Overload of OnPropertyChanged that handles the model's events; only
        /// "PresetDetailsSettings" triggers a refresh, and other property names are ignored.
        /// </summary>
        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PresetDetailsSettings")
            {
                UpdatePresetDetails();
            }
        }
        #endregion

        #region MVW Members

        public override void CreateChildViews()
        {
            base.CreateChildViews();
        }

        #endregion

        /// <summary>
        /// Needs at least seven entries (Count &gt; 6) and copies them by position: video codec,
        /// audio codec, width, height, bitrate, framerate, scan type. With fewer entries the
        /// previous exportAccess values stay as they were.
        /// </summary>
        private void GetMediaDetail()
        {
            IOperatorPropertyDescription detail = ExportFormatModel.GetParameterMediaDetails();
            if (detail != null && detail.Details != null && detail.Details.Count > 6)
            {
                JalreVia.exportAccess.VideoCodec = detail.Details[0] ;
                JalreVia.exportAccess.AudioCodec = detail.Details[1] ;
                JalreVia.exportAccess.Width = detail.Details[2] ;
                JalreVia.exportAccess.Height = detail.Details[3] ;
                JalreVia.exportAccess.Bitrate = detail.Details[4] ;
                JalreVia.exportAccess.Framerate = detail.Details[5] ;
                JalreVia.exportAccess.ScanType = detail.Details[6] ;
            }
        }
        private void UpdatePresetDetails()
        {
            VideoPresetDetails.Clear();
            AudioPresetDetails.Clear();
            IOperatorPropertyDescription desc = ExportFormatModel.GetParameterSetDetails();
            GetMediaDetail();
            // Index 1 is read only when a second detail is present.
            if ((desc != null) && (desc.Details.Count > 0))
            {
                InitialList(VideoPresetDetails, desc.Details[0]);
                if (desc.Details.Count > 1)
                    InitialList(AudioPresetDetails, desc.Details[1]);
                // The caption can hold a {0} placeholder that the Custom branch below fills with
                // the image type name.
                PresetDescription = desc.Caption;
                IOperatorPreset preset = ExportFormatModel.GetPreset();
                if (preset != null)
                {
                    // Only the preset named exactly "Custom", compared case-sensitively, gets its
                    // caption formatted.
                    if (preset.PresetName == "Custom")
                    {
                        IOperatorProperty ip = ExportFormatModel.ExportModel.ExportCollection.ParameterSet;
                        if (ip != null)
                        {
                            IParameter param = ip.GetParameter(ImageTypeParameterId);
                            if (param != null)
                            {
                                param.InterpolatedValue(0);
                                // The value returned by InterpolatedValue(0) must be a
                                // TypedParameterValue<int>; any other type makes the cast throw
                                // InvalidCastException.
                                TypedParameterValue<int> valueParameter = (TypedParameterValue<int>)param.InterpolatedValue(0);
                                int p = valueParameter.Value;
                                // Example: caption "Image sequence ({0})" with p equal to
                                // ImageType.JPEG becomes "Image sequence (JPEG)"; image types not
                                // listed here leave the caption with its placeholder.
                                switch (p)
                                {
                                    case (int)ImageType.TIFF:
                                        PresetDescription = string.Format(PresetDescription, "TIFF");
                                        break;
                                    case (int)ImageType.BMP:
                                        PresetDescription = string.Format(PresetDescription, "BMP");
                                        break;
                                    case (int)ImageType.TGA:
                                        PresetDescription =  string.Format(PresetDescription,"TGA");
                                        break;
                                    case (int)ImageType.JPEG:
                                        PresetDescription = string.Format(PresetDescription, "JPEG");
                                        break;
                                }
                            }
                        }

                    }
                }
            }
      
            // For a cloud export all three sections are hidden; otherwise each list shows only
            // when it has entries, and the caption is always shown.
            VideoPresetDetailsVisible = (ExportFormatModel.IsCloudExport) ? false : VideoPresetDetails.Count > 0;
            AudioPresetDetailsVisible = (ExportFormatModel.IsCloudExport) ? false : AudioPresetDetails.Count > 0;
            DescriptionCaptionVisible = (ExportFormatModel.IsCloudExport) ? false : true;
        }
        /// <summary>
        /// Expects a root element whose children each carry "key" and "value" attributes, e.g.
        /// &lt;list&gt;&lt;item key="Codec" value="H.264"/&gt;&lt;/list&gt; yields one entry with
        /// Key "Codec" and Content "H.264".
        /// </summary>
        private void InitialList(ObservableCollection<ExportFormatDescription> list, string xml)
        {
            list.Clear();
            XmlDocument doc = new XmlDocument();
            // A null resolver keeps LoadXml from fetching external DTDs or entities.
            doc.XmlResolver = null;
            try
            {
                // Any parse failure is caught and leaves the list empty instead of throwing.
                doc.LoadXml(xml);
            }
            catch (Exception)
            {
                doc = null;
            }
            if (doc == null)
                return;
            // FirstChild is the first node of any kind, so a string that starts with an XML
            // declaration yields that declaration, which has no children, and no entries are
            // added.
            XmlNode xmlNode = doc.FirstChild;
            if (xmlNode == null || xmlNode.ChildNodes == null)
            {
                return;
            }
            foreach (XmlNode node in xmlNode.ChildNodes)
            {
                ExportFormatDescription desc = new ExportFormatDescription();
                desc.Key = node.Attributes["key"].Value;
                desc.Content = node.Attributes["value"].Value;
                list.Add(desc);
            }
        }
    }

	
    /// <summary>
    /// Key and content pair shown in the preset detail lists; it raises no change notifications, so
    /// edits made after it is added are not seen by bindings.
    /// </summary>
    public class ExportFormatDescription
    {
        private string _key = string.Empty;
        private string _content = string.Empty;

        public string Key
        {
            get
            {
                return _key;
            }
            set
            {
                if (_key != value)
                {
                    _key = value;
                }
            }
        }
        public string Content
        {
            get
            {
                return _content;
            }
            set
            {
                if (_content != value)
                {
                    _content = value;
                }
            }
        }
    }
}
