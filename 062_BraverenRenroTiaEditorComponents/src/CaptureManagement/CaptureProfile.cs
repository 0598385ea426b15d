using System;
using System.Collections.Generic;
using System.Xml;
using Braveren.RenroTia.Api.CyriRel;
using CyriRel;

namespace Braveren.RenroTia.EditorComponents.Import.CaptureManagement
{
    /// <summary>
    /// A capture format of a device profile with the settings the user chose for it. A profile
    /// whose settings were set or copied by the user is custom: selecting it writes those settings
    /// over the device profile's own.
    /// </summary>
    public class CaptureProfile
    {
        private CyriRel.CaptureFormat _captureFormat;
        private List<AudioEncodingFormat> _audioEncodingFormats = new List<AudioEncodingFormat>();
        private bool _isCustom;

        public Profile BaseProfile { get; set; }

        public CaptureMode CaptureMode { get; set; }

        public AudioEncodingFormat AudioEncodingFormat { get; set; }

        /// <summary>
        /// The format set on this profile; the device profile's own format until one is set.
        /// </summary>
        public CyriRel.CaptureFormat CaptureFormat
        {
            get
            {
                if (_captureFormat == null && BaseProfile != null)
                {
                    return BaseProfile.CaptureFormat;
                }
                return _captureFormat;
            }
            set
            {
                _captureFormat = value;
                _isCustom = true;
            }
        }

        public bool IsCustom
        {
            get { return _isCustom; }
        }

        public IEnumerable<AudioEncodingFormat> AudioEncodingFormats
        {
            get { return _audioEncodingFormats; }
        }

        public void SetAudioEncodingFormats(int[] formats)
        {
            _audioEncodingFormats = new List<AudioEncodingFormat>();
            if (formats != null)
            {
                foreach (int format in formats)
                {
                    _audioEncodingFormats.Add((AudioEncodingFormat)format);
                }
            }
        }

        /// <summary>
        /// Takes over the settings of another profile; this profile becomes custom.
        /// </summary>
        public void ApplyFromProfile(CaptureProfile profile)
        {
            if (profile == null)
            {
                return;
            }
            if (BaseProfile == null && profile.BaseProfile != null)
            {
                BaseProfile = profile.BaseProfile.Clone();
            }
            CaptureFormat = profile.CaptureFormat;
            CaptureMode = profile.CaptureMode;
            AudioEncodingFormat = profile.AudioEncodingFormat;
            if (profile._audioEncodingFormats.Count > 0)
            {
                _audioEncodingFormats = new List<AudioEncodingFormat>(profile._audioEncodingFormats);
            }
        }

        /// <summary>
        /// Writes the profile's format and audio encoding to the device. An audio encoding the
        /// format does not offer is left as the device has it.
        /// </summary>
        public void ApplyProfile(CaptureControl control)
        {
            control.CaptureFormat = (int)CaptureFormat;
            int[] audioFormats = control.AudioEncodingFormats;
            if (audioFormats != null && Array.IndexOf(audioFormats, (int)AudioEncodingFormat) >= 0)
            {
                control.AudioEncodingFormat = (int)AudioEncodingFormat;
            }
        }

        /// <summary>
        /// Reads &lt;CaptureProfile Format=".." Mode=".." AudioEncoding=".."/&gt; and moves past it; the
        /// reader is left where it is when it holds another element. A read profile is custom.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            if (reader.Name != "CaptureProfile")
            {
                return;
            }
            CaptureFormat = CyriRel.CaptureFormat.Parse(reader.GetAttribute("Format"));
            CaptureMode = (CaptureMode)Enum.Parse(typeof(CaptureMode), reader.GetAttribute("Mode"));
            AudioEncodingFormat = (AudioEncodingFormat)Enum.Parse(typeof(AudioEncodingFormat), reader.GetAttribute("AudioEncoding"));
            reader.Read();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("CaptureProfile");
            writer.WriteAttributeString("Format", CaptureFormat == null ? string.Empty : CaptureFormat.ToString());
            writer.WriteAttributeString("Mode", CaptureMode.ToString());
            writer.WriteAttributeString("AudioEncoding", AudioEncodingFormat.ToString());
            writer.WriteEndElement();
        }
    }
}
