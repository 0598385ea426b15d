using System;
using System.Globalization;
using System.Xml;

namespace CyriRel
{
    /// <summary>
    /// A numeric device setting with its range and default. A parameter read from the driver keeps
    /// the driver in step on every write; one read from saved settings holds the value only, until
    /// it is written to a device parameter.
    /// </summary>
    public class DeviceParameter
    {
        private Guid _id;
        private Int32 _value;
        private Int32 _min;
        private Int32 _max;
        private Int32 _step = 1;
        private Int32 _default;

        public DeviceParameter(Guid id)
        {
            _id = id;
        }

        public Guid Id
        {
            get { return _id; }
        }

        public Int32 Value
        {
            get { return _value; }
            set
            {
                _value = value;
                Write(value);
            }
        }

        public Int32 Min
        {
            get { return _min; }
        }

        public Int32 Max
        {
            get { return _max; }
        }

        public Int32 Step
        {
            get { return _step; }
        }

        public Int32 Default
        {
            get { return _default; }
        }

        public void SetDefault()
        {
            Value = _default;
        }

        /// <summary>
        /// A parameter that belongs to no device and stands at zero.
        /// </summary>
        public static DeviceParameter NewDeviceParameter()
        {
            return new DeviceParameter(Guid.Empty);
        }

        /// <summary>
        /// Reads a parameter from the element WriteXml writes.
        /// </summary>
        public static DeviceParameter Deserialize(XmlReader reader)
        {
            DeviceParameter parameter = NewDeviceParameter();
            parameter.ReadXml(reader);
            return parameter;
        }

        /// <summary>
        /// Reads &lt;DeviceParameter Id="..." Value=".." Min=".." Max=".." Step=".." Default=".."/&gt;
        /// and moves past it. The range is kept only when the reader holds the parameter's own id.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            Guid id = new Guid(reader.GetAttribute("Id"));
            if (_id == Guid.Empty)
                _id = id;
            Int32 value = Int32.Parse(reader.GetAttribute("Value"), CultureInfo.InvariantCulture);
            if (_id == id)
            {
                _min = Int32.Parse(reader.GetAttribute("Min"), CultureInfo.InvariantCulture);
                _max = Int32.Parse(reader.GetAttribute("Max"), CultureInfo.InvariantCulture);
                _step = Int32.Parse(reader.GetAttribute("Step"), CultureInfo.InvariantCulture);
                _default = Int32.Parse(reader.GetAttribute("Default"), CultureInfo.InvariantCulture);
            }
            Value = value;
            reader.Read();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("DeviceParameter");
            writer.WriteAttributeString("Id", _id.ToString());
            writer.WriteAttributeString("Value", _value.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Min", _min.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Max", _max.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Step", _step.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Default", _default.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads value and range from the driver.
        /// </summary>
        public void Refresh()
        {
            Int32 value, min, max, step, def;
            if (Read(out value, out min, out max, out step, out def))
            {
                _value = value;
                _min = min;
                _max = max;
                _step = step;
                _default = def;
            }
        }

        /// <summary>
        /// Writes the value to the driver; a parameter of no device has nothing to write.
        /// </summary>
        protected virtual void Write(Int32 value)
        {
        }

        protected virtual bool Read(out Int32 value, out Int32 min, out Int32 max, out Int32 step, out Int32 def)
        {
            value = min = max = step = def = 0;
            return false;
        }

        /// <summary>
        /// Reads a parameter of a native control.
        /// </summary>
        internal static unsafe bool ReadNative(void* control, Guid id, out Int32 value, out Int32 min, out Int32 max, out Int32 step, out Int32 def)
        {
            Int32 v = 0, mn = 0, mx = 0, st = 0, df = 0;
            _GUID nativeId = Util.ToGUID(id);
            bool success = NativeCyriRelKernel.GetParameter(control, nativeId, &v) >= 0
                && NativeCyriRelKernel.GetParameterRange(control, nativeId, &mn, &mx, &st, &df) >= 0;
            value = v; min = mn; max = mx; step = st; def = df;
            return success;
        }
    }
}
