/*
 * Defines small value types used by capture and import settings: fixed-instance classes
 * (CaptureFormat, Quality, Switcher, AspectRatio) that map between an int or bool, a display
 * string and a shared static instance, plus Resolution, a framerate helper and the TimeCodeVisual
 * struct. Quality, Switcher and Resolution carry SwitcherConverter, which turns a value into
 * localized text keyed by its type name and ToString result, and a tooltip provider.
 * TimeCodeVisual keeps minutes, seconds and frames clamped (frames to the current framerate) and
 * converts to and from TimeCode. Unrecognised ints and names fall back to DV or Normal in the
 * format and aspect-ratio conversions.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Globalization;
using System.Xml;
using System.Text.RegularExpressions;
using Braveren.RenroTia.ElromexTools;
using Braveren.LocalizationTools;

namespace CyriRel
{
	/// <summary>
	/// Closed set of eight formats; the private constructor means only these static instances
	/// exist, and each conversion returns one of them.
	/// </summary>
	public class CaptureFormat
	{
		public static readonly CaptureFormat DV = new CaptureFormat(0);
		public static readonly CaptureFormat MJPEG = new CaptureFormat(1);
		public static readonly CaptureFormat DIVX = new CaptureFormat(2);
        public static readonly CaptureFormat MPEG1 = new CaptureFormat(3);
        public static readonly CaptureFormat MPEG2 = new CaptureFormat(4);
		public static readonly CaptureFormat MPEG_TS = new CaptureFormat(5);
		public static readonly CaptureFormat MPEG_ES = new CaptureFormat(6);
		public static readonly CaptureFormat MPEG4 = new CaptureFormat(7);

        /// <summary>
        /// Display names shared by ToString and Parse, so Parse(format.ToString()) returns the same
        /// instance for every format.
        /// </summary>
        private const string formatDV = "DV";
        private const string formatMJPEG = "M-JPEG";
        private const string formatDIVX = "DIVX";
        private const string formatMPEG1 = "MPEG1";
        private const string formatMPEG2 = "MPEG2";
        private const string formatMPEG_TS = "MPEG2 TS";
        private const string formatMPEG_ES = "MPEG2 ES";
        private const string formatMPEG4 = "MPEG4";

		int _value;

		private CaptureFormat(int value)
		{
			_value = value;
		}

		public override string ToString()
        {
			// Value 0 falls through to the default branch and gives "DV".
			switch (_value)
			{
			case 1 : return formatMJPEG;
			case 2 : return formatDIVX;
			case 3 : return formatMPEG1;
			case 4 : return formatMPEG2;
				case 5 : return formatMPEG_TS;
				case 6 : return formatMPEG_ES;
				case 7 : return formatMPEG4;
			default: return formatDV;
			}
		}

		public static explicit operator int(CaptureFormat format)
		{
			return format._value;
		}

		public static implicit operator CaptureFormat(int value)
		{
			// Out-of-range ints such as -1 or 8 map to DV instead of throwing, so any stored int
			// converts back to a valid format.
			switch (value)
			{
			case 1 : return CaptureFormat.MJPEG;
			case 2 : return CaptureFormat.DIVX;
			case 3 : return CaptureFormat.MPEG1;
			case 4 : return CaptureFormat.MPEG2;
			case 5 : return CaptureFormat.MPEG_TS;
			case 6 : return CaptureFormat.MPEG_ES; 
			case 7 : return CaptureFormat.MPEG4; 
			default: return CaptureFormat.DV;
			}
		}

		public static CaptureFormat Parse(string input)
		{
			// Matching is exact and case-sensitive: "mpeg2" or an unknown name returns DV, and a
			// null input also reaches the default branch.
			switch (input)
			{
				case formatMJPEG : return MJPEG;
				case formatDIVX : return DIVX;
                case formatMPEG1 : return MPEG1;
                case formatMPEG2 : return MPEG2;
                case formatMPEG_TS : return MPEG_TS;
                case formatMPEG_ES : return MPEG_ES;
                case formatMPEG4 : return MPEG4;
                default: return DV;
			}
		}
	}

	/// <summary>
	/// Class with real framerates of device can import.
	/// </summary>
	public class CaptureFramerate
	{
        /// <summary>
        /// Returns default capture framerate for current video standard.
        /// </summary>
        /// <returns></returns>
        public static double GetDefaultFramerate(VideoStandard standard)
        {
            double result = 0;

            // Only NTSC picks the FPS_2997 rate; every other standard gets FPS_25.
            if (standard == VideoStandard.NTSC)
                result = Util.ConvertFrameRateToDouble(MediaFrameRateType.FPS_2997);
            else
                result = Util.ConvertFrameRateToDouble(MediaFrameRateType.FPS_25);
            return result;
        }
	}

	[TypeConverter(typeof(SwitcherConverter))]
	[LocalizedToolTipProvider(typeof(Braveren.RenroTia.EditorComponents.Import.SwitcherLocalizedToolTipConverter))]	
	public class Quality
	{
		/// <summary>
		/// FillSize holds true and shows "Full size"; QuarterSize holds false and shows "Quarter
		/// size".
		/// </summary>
		public static readonly Quality FillSize = new Quality(true);
		public static readonly Quality QuarterSize = new Quality(false);

        bool _value;

		private Quality(bool value)
		{
			_value = value;
		}

		public override string ToString()
		{
			return _value == false ? "Quarter size" : "Full size"; 
		}

		/// <summary>
		/// Implicit, so a Quality can be tested directly as a bool; a null Quality throws
		/// NullReferenceException here.
		/// </summary>
		public static implicit operator bool(Quality s)
		{
			return s._value;
		}

		public static explicit operator Quality(bool value)
		{
			// Returns one of the two shared instances, so a bool to Quality to bool round trip
			// keeps the value.
			return value == false ? QuarterSize : FillSize;
		}
	}

    [TypeConverter(typeof(SwitcherConverter))]
    [LocalizedToolTipProvider(typeof(Braveren.RenroTia.EditorComponents.Import.SwitcherLocalizedToolTipConverter))]
    public class Switcher
    {
        /// <summary>
        /// ON holds true and OFF false; the operators below convert between them and bool in the
        /// same way as Quality.
        /// </summary>
        public static readonly Switcher ON = new Switcher(true);
        public static readonly Switcher OFF = new Switcher(false);
        bool _value;

        private Switcher(bool value)
        {
            _value = value;
        }

        public override string ToString()
        {
            return _value == false ? "OFF" : "ON";
        }

        public static implicit operator bool(Switcher s)
        {
            return s._value;
        }

        public static explicit operator Switcher(bool value)
        {
            return value == false ? OFF : ON;
        }
    }

	/// <summary>
	/// Converts a value to display text via localization: the key is the value's type full name
	/// plus its ToString result, and without a translation the key itself is returned.
	/// </summary>
	public class SwitcherConverter : System.ComponentModel.TypeConverter
		{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
			// A string input is keyed under its own type, so "ON" becomes the key
			// "System.String/ON", not the Switcher key.
			if (value is string)
				{
				string text = GetValueText(value);
                if (text != null)
                {
                    return text;
				}
				}
			// Non-string input goes to the base converter.
			return base.ConvertFrom (context, culture, value);
			}

			private string GetValueText(object value)
				{
				Type valueType = value.GetType();

                // Key is "<type full name>/<ToString>", e.g. "CyriRel.Switcher/ON"; without a
                // translation the raw key itself is shown.
                string sourceString = string.Format("{0}/{1}", valueType.FullName, value.ToString());
                if (!LocalizationHelper.ContainsString(sourceString))
                    return sourceString;

                return LocalizationHelper.GetString(sourceString);
				}

		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
			{
			// For example, a Resolution of 720x576 looks up "CyriRel.Resolution/720x576".
			if (value != null && destinationType == typeof(string))
				return GetValueText(value); 
			else
				return base.ConvertTo (context, culture, value, destinationType);
			}
		}

	[TypeConverter(typeof(SwitcherConverter))]
	[LocalizedToolTipProvider(typeof(Braveren.RenroTia.EditorComponents.Import.SwitcherLocalizedToolTipConverter))]
	public class Resolution
	{
        /// <summary>
        /// WPF Size struct with double Width and Height, held by value, so the constructors and
        /// Size() work on copies.
        /// </summary>
        private Size _resolution;
        public Resolution(Size value)
        {
            _resolution = value;
        }

        /// <summary>
        /// _resolution starts as a 0x0 Size before both dimensions are set; Size's setters throw
        /// ArgumentException for negative values.
        /// </summary>
        public Resolution(int w, int h)
        {
            _resolution.Width = w;
            _resolution.Height = h;
        }

        public Resolution(Resolution resolution)
        {
            _resolution = resolution._resolution;
        }

		public override string ToString()
		{ 
            // Gives "720x576" for integral sizes, the form GetSizeBySting reads back.
            return _resolution.Width.ToString() + "x" + _resolution.Height.ToString();
		}

		public override bool Equals(object obj)
		{
			// Requires the exact runtime type Resolution, so an instance of a derived class never
			// equals one.
			if (obj == null || !(obj.GetType() == typeof(Resolution)))
				return false;

            Resolution r = obj as Resolution;
            if (Object.Equals(r, null))
            {
                return false;
            }

            // Compares width and height through Size's == operator.
            return r._resolution == this._resolution;
		}

        public static bool operator ==(Resolution a, Resolution b)
        {
            // Object.Equals is used for the null tests so they do not recurse into this operator.
            if (System.Object.Equals(a, null) && System.Object.Equals(b, null))
            {
                return true;
            }

            if (System.Object.Equals(a, null) || System.Object.Equals(b, null))
            {
                return false;
            }

            return a._resolution == b._resolution;
        }

        public static bool operator !=(Resolution a, Resolution b)
        {
            return !(a == b);
        }
 
        /// <summary>
        /// Returns a copy of the stored Size.
        /// </summary>
        public Size Size()
        { return _resolution; }

        public static Size GetSizeBySting(string str)
        {
            Size size = new Size(0, 0);
            // "720x576" splits into two parts; any other shape, such as "720" or "1x2x3", leaves
            // the result 0x0, and non-numeric parts make int.Parse throw FormatException.
            string[] parts = str.Split('x');
            if (parts.Length == 2)
            {
                size.Width = int.Parse(parts[0]);
                size.Height = int.Parse(parts[1]);
            }
            return size; 
        }

        /// <summary>
        /// An input of the wrong shape yields a 0x0 Resolution.
        /// </summary>
        public static Resolution GetResolutionBySting(string str)
        {
            return new Resolution(GetSizeBySting(str));
        }
    }

    /// <summary>
    /// Editable timecode split into fields; _isEmpty tells "not set" apart from 00:00:00.00 and is
    /// cleared by the Hours, Minutes, Seconds and Frames setters.
    /// </summary>
    public struct TimeCodeVisual
    {
        private int _hours;
        private int _minutes;
        private int _seconds;
        private int _frames;
        /// <summary>
        /// _timecode holds a total frame count set through Timecode; when nonzero, GetTimeCode uses
        /// it instead of the separate fields.
        /// </summary>
        private int _framerate;
        private int _timecode;
        private bool _isEmpty;

        /// <summary>
        /// Starts empty with every field zero; default(TimeCodeVisual) instead has framerate 0.
        /// </summary>
        public TimeCodeVisual(int framerate)
        {
            _framerate = framerate;
            _hours = 0;
            _minutes = 0;
            _seconds = 0;
            _frames = 0;
            _timecode = 0;
            _isEmpty = true;
        }

        public int Hours
        {
            get
            {
                return _hours;
            }

            set
            {
                // Hours has no upper bound, unlike minutes and seconds.
                _hours = value;
                _isEmpty = false;
            }
        }

        public int Minutes
        {
            get
            {
                return _minutes;
            }

            set
            {
                // Clamped to 0..59: 75 becomes 59 and -3 becomes 0.
                if (value < 0)
                {
                    value = 0;
                }
                if (value > 59)
                {
                    value = 59;
                }
                _minutes = value;
                _isEmpty = false;
            }
        }

        public int Seconds
        {
            get
            {
                return _seconds;
            }

            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                if (value > 59)
                {
                    value = 59;
                }
                _seconds = value;
                _isEmpty = false;
            }
        }

        public int Frames
        {
            get
            {
                return _frames;
            }

            set
            {
                if (value < 0)
                {
                    value = 0;
                }

                // Clamped to 0..framerate-1, e.g. at 25 fps a value of 30 becomes 24.
                if (value >= _framerate)
                {
                    value = _framerate - 1;
                }

                _frames = value;
                _isEmpty = false;
            }
        }

        public int Framerate
        {
            get
            {
                return _framerate;
            }

            set
            {
                // Values above 60 become 60; zero or negative values leave the framerate
                // unchanged.
                if (value > 60)
                {
                    value = 60;
                }
                if (value > 0)
                {
                    _framerate = value;
                }
                // Re-applies Frames so the frame count fits the new rate (frame 29 at 30 fps
                // becomes 24 after switching to 25), while keeping the empty flag the Frames
                // setter would clear.
                bool saveIsEmpty = _isEmpty;
                Frames = _frames;
                _isEmpty = saveIsEmpty;
            }
        }

        public int Timecode
        {
            get
            {
                return _timecode;
            }

            set
            {
                // Fields are recomputed only when the value changes and the framerate is nonzero.
                // Example at 25 fps: 90130 gives secs 3605, so 1 h, 0 min, 5 s and frame 90130 -
                // 3605*25 = 5.
                if (_timecode != value)
                {
                    _timecode = value;
                    if (_framerate != 0)
                    {
                        int secs = _timecode / _framerate;
                        _hours = secs / 3600;
                        _minutes = (secs / 60) % 60;
                        _seconds = secs % 60;
                        _frames = _timecode - secs * _framerate;
                        _isEmpty = false;
                    }
                }
            }
        }

        public TimeCode GetTimeCode()
        {
            // Exactly 25 fps selects PAL; every other rate, including 30 or 60, selects NTSC.
            uint standart = _framerate == 25 ? TimeCode.SystemPAL : TimeCode.SystemNTSC;
            // Otherwise the frame total is summed from the fields, e.g. 01:00:05.05 at 25 fps
            // gives 5 + 125 + 0 + 90000 = 90130.
            if (_timecode != 0)
            {
                return new TimeCode(_timecode, standart);
            }
            else
            {
                return new TimeCode(_frames + _seconds * _framerate + _minutes * 60 * _framerate + _hours * 60 * 60 * _framerate, standart);
            }
        }

        public void FillTimeCode(TimeCode tc)
        {
            // Copies the fields into an existing TimeCode, or resets it when nothing has been set.
            if (_isEmpty)
            {
                tc.Reset();
            }
            else
            {
                tc.SetTime(Hours, Minutes, Seconds, Frames);
            }
        }

        public void Reset()
        {
            _hours = 0;
            _minutes = 0;
            _seconds = 0;
            _frames = 0;
            _timecode = 0;
            _isEmpty = true;
        }

        public bool IsEmpty
        {
            get
            {
                return _isEmpty;
            }
        }

        public override string ToString()
        {
            return string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D2}", _hours, _minutes, _seconds, _frames);
        }

        public static explicit operator TimeCodeVisual(TimeCode time)
        {
            // Initializer assignments run in order: the setters clamp against the given framerate
            // and clear _isEmpty, then the last assignment restores the source's empty state.
            return new TimeCodeVisual(time.Framerate) { Hours = time.Hours, Minutes = time.Minutes, Seconds = time.Seconds, Frames = time.Frames, _isEmpty = time.IsEmpty };
        }

        public static bool operator >(TimeCodeVisual t1, TimeCodeVisual t2)
        {
            // Compares hours, then minutes, seconds and frames; framerate and _timecode are
            // ignored, so values at different rates compare by their displayed fields.
            if (t1._hours != t2._hours)
            {
                return t1._hours > t2._hours;
            }

            if (t1._minutes != t2._minutes)
            {
                return t1._minutes > t2._minutes;
            }

            if (t1._seconds != t2._seconds)
            {
                return t1._seconds > t2._seconds;
            }

            return t1._frames > t2._frames;
        }

        public static bool operator <(TimeCodeVisual t1, TimeCodeVisual t2)
        {
            // Same field order as the > operator; two equal values make both operators return
            // false.
            if (t1._hours != t2._hours)
            {
                return t1._hours < t2._hours;
            }

            if (t1._minutes != t2._minutes)
            {
                return t1._minutes < t2._minutes;
            }

            if (t1._seconds != t2._seconds)
            {
                return t1._seconds < t2._seconds;
            }

            return t1._frames < t2._frames;
        }
    }

    /// <summary>
    /// Two shared instances: 0 is Normal (4:3) and 1 is Wide (16:9).
    /// </summary>
    public class AspectRatio
    {
        public static readonly AspectRatio Normal = new AspectRatio(0);
        public static readonly AspectRatio Wide = new AspectRatio(1);
        int _value;

        private AspectRatio(int value)
        {
            _value = value;
        }

        public override string ToString()
        {
            return _value == 0
                ? "4:3"
                : "16:9";
        }

        public static explicit operator int(AspectRatio ratio)
        {
            return ratio._value;
        }

        public static implicit operator AspectRatio(int value)
        {
            // Only 1 gives Wide; any other int, including 2 or -1, gives Normal.
            return value != 1 ? Normal : Wide;
        }

        public static AspectRatio Parse(string input)
        {
            // \S accepts any single non-space separator, so "4:3" and "4/3" match, as do "16:9"
            // and "16x9"; anything else, such as "21:9", gives Normal.
            if (Regex.IsMatch(input, "^4\\S3$"))
                return Normal;

            if (Regex.IsMatch(input, "^16\\S9$"))
                return Wide;

            return Normal;
        }

        public static AspectRatio ReadXml(XmlReader reader)
        {
            // The reader must be on a start element, whose name is not checked; its text and end
            // tag are then consumed.
            reader.ReadStartElement();
            string value = reader.ReadString();
            reader.ReadEndElement();

            return Parse(value);
        }

        public void WriteXml(XmlWriter writer)
        {
            // Writes <AspectRatio>4:3</AspectRatio>, the shape ReadXml consumes.
            writer.WriteStartElement("AspectRatio");
            writer.WriteString(ToString());
            writer.WriteEndElement();
        }
    }
}
