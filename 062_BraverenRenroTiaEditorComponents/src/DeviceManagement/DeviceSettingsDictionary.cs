/*
 * Maps device names to VideoSettings or AudioSettings values and stores the map as a list of XML
 * strings, one per value, through a single XmlSerializer shared by every instance with the same T.
 * Keys are not written. Deserialize rebuilds each key from the value's DeviceName, so a key and
 * its value's name must agree for a round trip to keep the map unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement
{
	public class DeviceSettingsDictionary<T> : Dictionary<String, T>
	{
        private static XmlSerializer _serializer = new XmlSerializer(typeof(T));

        private static MemoryStream Serialize(T value)
        {
            MemoryStream stream = new MemoryStream();
            _serializer.Serialize(stream, value);
            return stream;
        }

        private static String StreamToString(MemoryStream stream)
        {
            Char[] chars = Encoding.UTF8.GetChars(stream.ToArray());
            return new string(chars);
        }

        private static MemoryStream StringToStream(String value)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(value));
        }

        private static T Deserialize(MemoryStream stream)
        {
            stream.Position = 0;
            return (T) _serializer.Deserialize(stream);
        }

        /// <summary>
        /// Each value is serialized to its own stream and decoded as UTF-8 text, in the
        /// dictionary's enumeration order.
        /// </summary>
        public List<String> Serialize()
        {
            List<String> result = new List<string>();
            foreach (String key in this.Keys)
            {
                MemoryStream stream = new MemoryStream();
                _serializer.Serialize(stream, this[key]);
                result.Add(StreamToString(stream));
            }

            return result;
        }

        /// <summary>
        /// The map is cleared first, so entries missing from the list are dropped. Two strings with
        /// the same DeviceName make Dictionary.Add throw, leaving the earlier entries loaded.
        /// </summary>
        public void Deserialize(List<String> list)
        {
            this.Clear();
            foreach (String value in list)
            {
                T deserializedValue = Deserialize(StringToStream(value));

                if (deserializedValue is VideoSettings)
                {
                    this.Add((deserializedValue as VideoSettings).DeviceName, deserializedValue);
                }
                else
                {
                    this.Add((deserializedValue as AudioSettings).DeviceName, deserializedValue);
                }
            }
        }
	}
}
