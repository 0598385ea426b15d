/*
 * Collects the settings of one export and the list of effects it used, and forwards them to
 * UEIPAdapter. Callers set the properties, then call ReportExportPreset or ReportExportFailure,
 * which each pass the array produced by GatherExportInfo, and ReportEffect, which converts the
 * effect list into adapter records. ToUEIPEffectType maps a timeline object type to the adapter's
 * effect category for building EffectInfo entries. Clear returns every field to its starting value
 * so the same instance can describe a later export.
 */
using Braveren.UEIPBox;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using UEIPCS;

namespace Braveren.RenroTia.ElromexTools
{
    public partial class UEIPExportAccess
    {
        uint _trackNumber;
        string _format;
        string _videoCodec;
        string _audioCodec;
        /// <summary>
        /// Width, height, bitrate and frame rate are kept as text exactly as set; nothing here
        /// parses or checks them.
        /// </summary>
        string _width;
        string _height;
        string _bitrate;
        string _framerate;
        string _scanType;
        string _exportType;
        string _exportPreset;
        /// <summary>
        /// Non-null after construction and after Clear, which ReportEffect relies on when it reads
        /// Count; only the EffectsInfo setter can replace it.
        /// </summary>
        List<EffectInfo> _effectsInfo;
        uint _videoCountInTrack;
        uint _audioCountInTrack;
        bool _isSampleProject;
        string _exportFileName;

        public UEIPExportAccess()
        {
            Init();
        }

        public void ReportExportPreset()
        {
            // The array starts as null and is passed by reference, so whatever GatherExportInfo
            // leaves in it is what UEIPAdapter receives.
            UEIPCS.UEIPExportPreset[] exportPreset = null;
            GatherExportInfo(ref exportPreset);

            UEIPAdapter.ReportExportPresets(ref exportPreset);
        }

        public void ReportExportFailure()
        {
            // Same gathering as ReportExportPreset; only the adapter call differs, so both report
            // the same settings.
            UEIPCS.UEIPExportPreset[] exportPreset = null;
            GatherExportInfo(ref exportPreset);

            UEIPAdapter.ReportExportFailure(ref exportPreset);
        }

        public void ReportEffect()
        {
            // With no effects nothing is reported, so the adapter is never handed an empty array.
            if(_effectsInfo.Count == 0)
            {
                return;
            }

            UEIPCS.UEIPEffect[] effect = new UEIPCS.UEIPEffect[_effectsInfo.Count];
            // Each list entry is copied into a new UEIPEffect at the same index, keeping list
            // order; two entries give a two-element array.
            for(int i = 0; i < _effectsInfo.Count; ++i)
            {
                effect[i] = new UEIPCS.UEIPEffect();
                effect[i].type = _effectsInfo[i].Type;
                effect[i].name = _effectsInfo[i].Name;
            }

            UEIPAdapter.ReportEffects(ref effect);
        }

        /// <summary>
        /// Blend types map to the GPU categories and CPU types to the CPU categories, split by
        /// video or audio, and the audio router has its own category. Any other object type matches
        /// no case and leaves ueipEffectTypeNone, for example any video type other than the two
        /// listed.
        /// </summary>
        public static UEIPEffectType ToUEIPEffectType(Braveren.TaltaNia.ObjectType Type)
        {
            UEIPEffectType NameType = UEIPEffectType.ueipEffectTypeNone;

            switch (Type)
            {
                case Braveren.TaltaNia.ObjectType.VideoBlendFx:
                    {
                        NameType = UEIPEffectType.ueipEffectTypeVideoGPU;
                        break;
                    }
                case Braveren.TaltaNia.ObjectType.VideoCPUFx:
                    {
                        NameType = UEIPEffectType.ueipEffectTypeVideoCPU;
                        break;
                    }
                case Braveren.TaltaNia.ObjectType.AudioCPUFx:
                    {
                        NameType = UEIPEffectType.ueipEffectTypeAudioCPU;
                        break;
                    }
                case Braveren.TaltaNia.ObjectType.AudioBlendFx:
                    {
                        NameType = UEIPEffectType.ueipEffectTypeAudioGPU;
                        break;
                    }
                case Braveren.TaltaNia.ObjectType.AudioRouterFx:
                    {
                        NameType = UEIPEffectType.ueipEffectTypeAudioRouter;
                        break;
                    }
            }
            return NameType;
        }

        public uint TrackNumber
        {
            get { return _trackNumber; }
            // Like every setter here, it assigns only when the value differs and raises nothing
            // else, so the outcome equals a plain assignment.
            set
            {
                if(_trackNumber != value)
                {
                    _trackNumber = value;
                }
            }
        }

        public string Format
        {
            get { return _format; }
            set
            {
                if(_format != value)
                {
                    _format = value;
                }
            }
        }

        public string VideoCodec
        {
            get { return _videoCodec; }
            set
            {
                if (_videoCodec != value)
                {
                    _videoCodec = value;
                }
            }
        }

        public string AudioCodec
        {
            get { return _audioCodec; }
            set
            {
                if (_audioCodec != value)
                {
                    _audioCodec = value;
                }
            }
        }

        public string Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    _width = value;
                }
            }
        }

        public string Height
        {
            get { return _height; }
            set
            {
                if (_height != value)
                {
                    _height = value;
                }
            }
        }

        public string Bitrate
        {
            get { return _bitrate; }
            set
            {
                if (_bitrate != value)
                {
                    _bitrate = value;
                }
            }
        }

        public string Framerate
        {
            get { return _framerate; }
            set
            {
                if (_framerate != value)
                {
                    _framerate = value;
                }
            }
        }

        public string ScanType
        {
            get { return _scanType; }
            set
            {
                if (_scanType != value)
                {
                    _scanType = value;
                }
            }
        }

        public string ExportType
        {
            get { return _exportType; }
            set
            {
                if (_exportType != value)
                {
                    _exportType = value;
                }
            }
        }

        public string ExportPreset
        {
            get { return _exportPreset; }
            set
            {
                if (_exportPreset != value)
                {
                    _exportPreset = value;
                }
            }
        }

        public List<EffectInfo> EffectsInfo
        {
            get { return _effectsInfo; }
            // The instance keeps the caller's list reference, so later changes the caller makes to
            // that list show up in ReportEffect.
            set
            {
                if(_effectsInfo != value)
                {
                    _effectsInfo = value;
                }
            }
        }

        public uint VideoCountInTrack
        {
            get { return _videoCountInTrack; }
            set
            {
                if (_videoCountInTrack != value)
                {
                    _videoCountInTrack = value;
                }
            }
        }

        public uint AudioCountInTrack
        {
            get { return _audioCountInTrack; }
            set
            {
                if (_audioCountInTrack != value)
                {
                    _audioCountInTrack = value;
                }
            }
        }

        public string ExportFileName
        {
            get { return _exportFileName; }
            set
            {
                if (_exportFileName != value)
                {
                    _exportFileName = value;
                }
            }
        }

        public bool IsSampleProject
        {
            get { return _isSampleProject; }
            set
            {
                if(_isSampleProject != value)
                {
                    _isSampleProject = value;
                }
            }
        }

        /// <summary>
        /// Init builds a fresh list rather than emptying the current one, so a list obtained
        /// earlier through EffectsInfo keeps its entries.
        /// </summary>
        public void Clear()
        {
            Init();
        }

        private void Init()
        {
            _trackNumber = 0;
            _format = string.Empty;
            _videoCodec = string.Empty;
            _audioCodec = string.Empty;
            _width = string.Empty;
            _height = string.Empty;
            _bitrate = string.Empty;
            _framerate = string.Empty;
            _scanType = string.Empty;
            _exportType = string.Empty;
            _exportPreset = string.Empty;
            _effectsInfo = new List<EffectInfo>();
            _videoCountInTrack = 0;
            _audioCountInTrack = 0;
            _isSampleProject = false;
            _exportFileName = string.Empty;
        }


        /// <summary>
        /// A struct, so reading an entry from the list yields a copy; changing an entry means
        /// assigning a whole new value back to its index.
        /// </summary>
        public struct EffectInfo
        {
            /// <summary>
            /// Copied unchanged into UEIPEffect.type and name by ReportEffect.
            /// </summary>
            public UEIPEffectType Type;
            public string Name;
        };
    }
}
