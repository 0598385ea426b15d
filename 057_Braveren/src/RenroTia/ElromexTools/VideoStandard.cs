using System;
using Braveren.AppFramework.WPF;
using Microsoft.Win32;
using System.Xml;

namespace Braveren.RenroTia.ElromexTools
{
    /// <summary>
    /// Represents a video standard.
    /// </summary>
    public class VideoStandard
    {
        /// <summary>
        /// Represents the NTSC standard.
        /// </summary>
        public static readonly VideoStandard NTSC = new VideoStandard(0);

        /// <summary>
        /// Represents the PAL standard.
        /// </summary>
        public static readonly VideoStandard PAL = new VideoStandard(1);

        /// <summary>
        /// Represents the SECAM standard.
        /// </summary>
        public static readonly VideoStandard SECAM = new VideoStandard(2);

        /// <summary>
        /// Represents the automatic standard, where assets can be of different standards.
        /// </summary>
        public static readonly VideoStandard Auto = new VideoStandard(3);

        /// <summary>
        /// Gets the default standard - the last standard the user selected.
        /// </summary>
        public static VideoStandard Default
        {
            // Order matters: saved capture settings win over the region, and NTSC is used when
            // both lookups throw.
            get
            {
                VideoStandard standard;
                try
                {
                    // Throws InvalidOperationException when neither capture key holds a value,
                    // which drops to the region lookup.
                    standard = GetDefaultStandardFromPacinoRegisterKey();
                    return standard;
                }
                catch (InvalidOperationException e) { }
                catch (System.Security.SecurityException e) { }
                catch (System.IO.IOException w) { }

                try
                {
                    // A non-numeric Nation value makes int.Parse throw FormatException, which is
                    // not caught here.
                    standard = GetDefaultStandardFromGeoID();
                    return standard;
                }
                catch (System.Security.SecurityException e) { }
                catch (System.IO.IOException w) { }


                standard = NTSC;
                return standard;
            }
        }

        /// <summary>
        /// Reads the value from an XML stream.
        /// </summary>
        /// <param name="reader">XML reader.</param>
        /// <returns>Resulting <see cref="VideoStandard"/>.</returns>
        public static VideoStandard ReadXml(XmlReader reader)
        {
            // Expects the element written by WriteXml, for example an element named VideoStandard
            // holding PAL.
            reader.ReadStartElement();

            // Read video standard (NTSC/PAL).
            string input = reader.ReadString();

            reader.ReadEndElement();

            // Unknown text yields null, so callers must handle a null standard.
            return Parse(input);
        }

        /// <summary>
        /// Writes the value to an XML stream.
        /// </summary>
        /// <param name="writer">XML writer.</param>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("VideoStandard");
            writer.WriteString(ToString());
            writer.WriteEndElement();
        }

        public override int GetHashCode()
        {
            // Hash and equality use only the integer, so a standard built from an int equals the
            // matching static instance.
            return _value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is VideoStandard && (obj as VideoStandard)._value == _value;
        }

        /// <summary>
        /// Converts to a string representation.
        /// </summary>
        /// <returns>A string representation of the <see cref="VideoStandard"/></returns>
        public override string ToString()
        {
            switch (_value)
            {
                case 0: return "NTSC";
                case 1: return "PAL";
                case 2: return "SECAM";
                case 3: return "Auto";
                // Values outside 0 to 3 have no name, so WriteXml writes empty text and Parse
                // cannot read it back.
                default: return null;
            }
        }

        /// <summary>
        /// Casts the <see cref="VideoStandard"/> to an integer value.
        /// </summary>
        /// <param name="standard">a <see cref="VideoStandard"/>.</param>
        /// <returns>an integer.</returns>
        public static explicit operator int(VideoStandard standard)
        {
            // Throws NullReferenceException on a null standard.
            return standard._value;
        }
        /// <summary>
        /// Casts an integer to a <see cref="VideoStandard"/>.
        /// </summary>
        /// <param name="value">an integer.</param>
        /// <returns>a <see cref="VideoStandard"/>.</returns>
        public static implicit operator VideoStandard(int value)
        {
            switch (value)
            {
                case 0: return NTSC;
                case 1: return PAL;
                case 2: return SECAM;
                case 3: return Auto;
                // Unknown integers get a new instance instead of failing; it still equals any
                // other instance with that value.
                default: return new VideoStandard(value);
            }
        }

        private int _value;

        private VideoStandard(int value)
        {
            _value = value;
        }

        public static VideoStandard Parse(string input)
        {
            // Matching is exact and case sensitive: "pal" returns null.
            if (input == VideoStandard.NTSC.ToString())
                return VideoStandard.NTSC;
            else if (input == VideoStandard.PAL.ToString())
                return VideoStandard.PAL;
            else if (input == VideoStandard.SECAM.ToString())
                return VideoStandard.SECAM;
            else if (input == VideoStandard.Auto.ToString())
                return VideoStandard.Auto;
            else return null;
        }

        private const string _BraverenTCRegKey = @"HKEY_CURRENT_USER\Software\Pinnacle Systems\CyriRel3";

        private const string _PinnacleTCRegKey = @"HKEY_USERS\.DEFAULT\Software\Pinnacle Systems\CyriRel3";

        // look up based on GeoID
        //
        private static VideoStandard GetDefaultStandardFromGeoID()
        {
            // The current region is the fallback when the registry has no Nation value.
            int gID = System.Globalization.RegionInfo.CurrentRegion.GeoId;

            object reg = Registry.GetValue
            ("HKEY_CURRENT_USER\\Control Panel\\International\\Geo",
                "Nation",
                null);

            if (reg != null)
            {
                gID = int.Parse(reg.ToString());
            }

            // These geographical IDs map to NTSC; every other ID, including unknown ones, maps to
            // PAL.
            switch (gID)
            {
                case 2:
                case 10:
                case 11:
                case 18:
                case 20:
                case 22:
                case 24:
                case 26:
                case 37:
                case 39:
                case 40:
                case 46:
                case 51:
                case 54:
                case 56:
                case 63:
                case 65:
                case 66:
                case 72:
                case 78:
                case 93:
                case 99:
                case 103:
                case 106:
                case 122:
                case 124:
                case 134:
                case 166:
                case 182:
                case 185:
                case 187:
                case 192:
                case 201:
                case 202:
                case 225:
                case 227:
                case 244:
                case 249:
                case 300:
                case 302:
                case 307:
                case 310:
                case 321:
                case 322:
                case 323:
                case 330:
                case 332:
                case 333:
                case 340:
                case 21242:
                    return NTSC;
            }
            return PAL;
        }

        //look up based on Pacino Settings
        private static VideoStandard GetDefaultStandardFromPacinoRegisterKey()
        {
            // The per-user key is read first, then the default user key.
            int? standard;
            object reg = Registry.GetValue(_BraverenTCRegKey,
                                            "Video standard",
                                            null);

            // DV hardware or Pinnacle Show TC in (NTSC/PAL) format, the media project video standard reflects regstry value
            if (reg == null)
                reg = Registry.GetValue(_PinnacleTCRegKey,
                                            "Video standard",
                                            null);

            if (reg != null)
            {
                // The unboxing cast throws InvalidCastException unless the value is stored as a
                // DWORD.
                standard = (int)reg;
                return (VideoStandard)standard.Value;
            }

            throw new InvalidOperationException();
        }
    }
}
