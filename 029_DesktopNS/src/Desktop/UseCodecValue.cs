/*
 * Holds a codec choice: two flags plus a preset index into VideoFormatPresets.Presets, with a
 * snapshot of that preset's video format. ToString and FromString turn it into XML text through
 * DataContractSerializer and back. On loading, the preset is found again by matching the stored
 * format. A format with no match is replaced by DefaultValue. Equality and hashing use only the
 * two flags and the preset number.
 */
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using Braveren.RenroTia.ElromexTools;

namespace Desktop
{
	[DataContract]
	public class UseCodecValue : INotifyPropertyChanged, System.IEquatable<UseCodecValue>
	{
		[DataMember]
		private bool _useFirstClipSettings = true;
		[DataMember]
		private bool _useCustomCodec = false;
		[DataMember]
		private int _selectedPresetNumber = 0;
		/// <summary>
		/// The format fields are only a snapshot taken from the selected preset. They are stored so
		/// FromString can look the preset up by format rather than trust the stored index.
		/// </summary>
		[DataMember]
		private uint _pixelX;
		[DataMember]
		private uint _pixelY;
		[DataMember]
		private double _pixelAspect;
		[DataMember]
		private uint _interlacedType = 0;
		[DataMember]
		private uint _stereoscopicType = 0;
		[DataMember]
		private double _frameLength;
		[DataMember]
		private int _standard;

		public bool UseFirstClipSettings
		{
			get
			{
				return _useFirstClipSettings;
			}
			set
			{
				if (_useFirstClipSettings != value)
				{
					_useFirstClipSettings = value;
					OnPropertyChanged("UseFirstClipSettings");
				}
			}
		}

	    public bool UseCustomCodec
		{
			get
			{
				return _useCustomCodec;
			}
			set
			{
				if (_useCustomCodec != value)
				{
					_useCustomCodec = value;
					OnPropertyChanged("UseCustomCodec");
				}
			}
		}

		public int SelectedPresetNumber
		{
			get
			{
				return _selectedPresetNumber;
			}
			set
			{
				if (_selectedPresetNumber != value)
				{
					_selectedPresetNumber = value;
					// The value is used as an index without a check, so it must be a valid
					// position in VideoFormatPresets.Presets.
					_pixelX = VideoFormatPresets.Presets[value].VideoSourceInfo.VideoFormat.PixelX.Value;
					_pixelY = VideoFormatPresets.Presets[value].VideoSourceInfo.VideoFormat.PixelY.Value;
					_pixelAspect = VideoFormatPresets.Presets[value].VideoSourceInfo.VideoFormat.PixelAspect.Value;
					_interlacedType = (uint)VideoFormatPresets.Presets[value].VideoSourceInfo.VideoFormat.InterlacedType.Value;
					_stereoscopicType = (uint)VideoFormatPresets.Presets[value].VideoSourceInfo.VideoFormat.StereoscopicType.Value;
					_frameLength = VideoFormatPresets.Presets[value].VideoSourceInfo.VideoFormat.FrameLength.Seconds;
					_standard = (int)VideoFormatPresets.Presets[value].Standard;
					OnPropertyChanged("SelectedPresetNumber");
					JalreVia.SelectedPresetNumberChanges = true;
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			if (null != PropertyChanged) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		public override string ToString()
		{
			using (MemoryStream ms = new MemoryStream())
			{
				// The XML produced here is the exact text that FromString expects to read.
				DataContractSerializer serializer = new DataContractSerializer(typeof(UseCodecValue));
				serializer.WriteObject(ms, this);
				ms.Seek(0, SeekOrigin.Begin);
				string serializedInfo = new StreamReader(ms).ReadToEnd();
				return serializedInfo;
			}
		}

		public static UseCodecValue FromString(string serializedInfo)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (StreamWriter sw = new StreamWriter(ms))
				{
					sw.Write(serializedInfo);
					sw.Flush();
					ms.Seek(0, SeekOrigin.Begin);
					DataContractSerializer serializer = new DataContractSerializer(typeof(UseCodecValue));
					UseCodecValue tempITVVF = (UseCodecValue)serializer.ReadObject(ms);

					//Fill VideoFormatPresetList
					VideoFormatPresets.FillVideoFormatPresetList((VideoStandard)tempITVVF._standard);
					Braveren.TaltaNia.VideoFormat selectedVF = new Braveren.TaltaNia.VideoFormat();
					selectedVF.PixelX = tempITVVF._pixelX;
					selectedVF.PixelY = tempITVVF._pixelY;
					selectedVF.PixelAspect = tempITVVF._pixelAspect;
					selectedVF.InterlacedType = (Braveren.TaltaNia.InterlacedType)tempITVVF._interlacedType;
					selectedVF.StereoscopicType = (Braveren.TaltaNia.StereoscopicType)tempITVVF._stereoscopicType;
					selectedVF.FrameLength = (Braveren.TaltaNia.MTime)tempITVVF._frameLength;
					int findIndex = VideoFormatPresets.Presets.FindIndex(preset => preset.IsVideoFormat(selectedVF));

					if (-1 == findIndex)     // Not in the list
					{
						// The result is a new object, so both stored flags are lost too:
						// UseFirstClipSettings returns to true and UseCustomCodec to false.
						return DefaultValue(); //if the type is customized, set the default value.
					}
					else
					{
						if (findIndex != tempITVVF._selectedPresetNumber)
						{
							// Goes through the setter, so the format fields are copied again from
							// the matched preset and JalreVia.SelectedPresetNumberChanges is set.
							tempITVVF.SelectedPresetNumber = findIndex;
						}

						return tempITVVF;
					}

				}
			}
		}

		public static UseCodecValue DefaultValue()
		{
			// The default is 1920x1080 with square pixels. Frame length is 0.04 s, which is 25
			// frames per second, unless the standard is NTSC. In that case it is about 0.0333667
			// s, roughly 29.97 frames per second.
			UseCodecValue retVal = new UseCodecValue
		    {
				_pixelAspect = 1.0,
				_pixelX = 1920,
				_pixelY = 1080,
				_frameLength = IsLocalNTSC() ? 0.03336666666666667 : 0.04,
				_interlacedType = 0,
				_stereoscopicType = 0
			};
			var selectedVF = new Braveren.TaltaNia.VideoFormat();
			selectedVF.PixelX = retVal._pixelX;
			selectedVF.PixelY = retVal._pixelY;
			selectedVF.PixelAspect = retVal._pixelAspect;
			selectedVF.FrameLength = (Braveren.TaltaNia.MTime)retVal._frameLength;
			selectedVF.InterlacedType = (Braveren.TaltaNia.InterlacedType)retVal._interlacedType;
			selectedVF.StereoscopicType = (Braveren.TaltaNia.StereoscopicType)retVal._stereoscopicType;

			int findIndex = VideoFormatPresets.Presets.FindIndex(preset => preset.IsVideoFormat(selectedVF));

			if (-1 == findIndex)     // Not in the list
			{
				// When no preset matches, the choice falls back to the first preset whose Standard
				// is VideoStandard.Default.
				retVal.SelectedPresetNumber = VideoFormatPresets.Presets.FindIndex(preset => preset.Standard == VideoStandard.Default);
            }
            else
			{
				// _selectedPresetNumber starts at 0. If the match is preset 0, the setter is
				// skipped and the format fields keep the values set above.
				if (findIndex != retVal._selectedPresetNumber)
				{
					retVal.SelectedPresetNumber = findIndex;
				}
			}

			return retVal;
		}

		private static bool IsLocalNTSC()
		{
			// The result depends only on whether VideoStandard.Default equals NTSC.
			var standard = VideoStandard.Default;
			return standard == VideoStandard.NTSC;
        }

		#region IEquatable<UseCodecValue> members
		public bool Equals(UseCodecValue other)
		{
			if (other == null)     // 'this' can't be null within an instance method
				return false;

			if (ReferenceEquals(this, other))
				return true;

			// The format fields are left out here and in GetHashCode, so the two methods stay
			// consistent.
			return other._useFirstClipSettings.Equals(this._useFirstClipSettings) &&
				other._useCustomCodec.Equals(this._useCustomCodec) && other._selectedPresetNumber == this._selectedPresetNumber;
		}
		#endregion

		#region overrides
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			// The type must match exactly, so an instance of a derived type is never equal.
			if (obj.GetType() != typeof(UseCodecValue)) return false;

			return Equals((UseCodecValue)obj);
		}

		public override int GetHashCode()
		{
			// Example: with true, false and preset 3, the hash goes 1, then 1*397^0 = 397, then
			// 397*397 = 157609, and 157609^3 = 157610.
			int result = _useFirstClipSettings.GetHashCode();
			result = (result * 397) ^ _useCustomCodec.GetHashCode();
			result = (result * 397) ^ _selectedPresetNumber;
			return result;
		}
		#endregion
	}
}
