/*
 * Holds one audio input's device name, source index and volume and balance parameters, and
 * converts them to and from an AudioSettings XML element. WriteXml emits the DeviceId and
 * AudioSource attributes followed by the two parameters, and ReadXml reads them back in that
 * order, so the two methods must change together.
 */
using CyriRel;
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement
{
	public class AudioSettings : IXmlSerializable
	{
		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Attributes are taken by position, so DeviceId must stay first, and AudioSource is
		/// optional. Volume and Balance are read only while still null. IsMono is neither written
		/// nor read.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			reader.Read();

			DeviceName = reader[0];
			if (reader.AttributeCount > 1)
			{
				AudioSourceIndex = Int32.Parse(reader[1]);
			}

			if (Volume == null)
			{
				Volume = DeviceParameter.Deserialize(reader);
			}

			if (Balance == null)
			{
				Balance = DeviceParameter.Deserialize(reader);
			}
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("AudioSettings");
			writer.WriteStartAttribute("DeviceId");
			writer.WriteString(DeviceName);
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("AudioSource");
			writer.WriteString(AudioSourceIndex.ToString());
			writer.WriteEndAttribute();

			Volume.WriteXml(writer);
			Balance.WriteXml(writer);
 
			writer.WriteEndElement();
		}

		#endregion

		public void SetDefault()
		{
			if (Volume != null)
				Volume.SetDefault();
			if (Balance != null)
				Balance.SetDefault();
		}

		#region Properties

		public string DeviceName{ get; set; }
		public int AudioSourceIndex { get; set; }
		public bool IsMono { get; set; }

		#region Input Device Parameters

		public DeviceParameter Volume { get; set; }
		public DeviceParameter Balance { get; set; }

		#endregion

		#endregion
	}
}
