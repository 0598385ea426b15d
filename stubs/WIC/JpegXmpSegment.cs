// Stand-in storage of WIC metadata: a JPEG APP1 segment marked as XMP that holds the metadata's queries
// as <x:xmpmeta><Query path="...">value</Query></x:xmpmeta>, followed by padding blanks.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace System.Windows.Media.Imaging
{
	internal static class JpegXmpSegment
	{
		private static readonly byte[] Header = Encoding.ASCII.GetBytes("http://ns.adobe.com/xap/1.0/\0");

		public static bool IsJpeg(byte[] data)
		{
			return data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8;
		}

		/// <summary>
		/// Finds the XMP segment: the offset of its segment marker and the offset and length of its
		/// packet (after the XMP header). False when the image has none.
		/// </summary>
		public static bool Find(byte[] data, out int segment, out int packet, out int packetLength)
		{
			segment = packet = packetLength = 0;
			int pos = 2;
			while (pos + 4 <= data.Length && data[pos] == 0xFF)
			{
				byte marker = data[pos + 1];
				if (marker == 0xDA || marker == 0xD9)
					break;
				int length = (data[pos + 2] << 8) | data[pos + 3];
				if (marker == 0xE1 && length - 2 >= Header.Length && StartsWithHeader(data, pos + 4))
				{
					segment = pos;
					packet = pos + 4 + Header.Length;
					packetLength = length - 2 - Header.Length;
					return true;
				}
				pos += 2 + length;
			}
			return false;
		}

		private static bool StartsWithHeader(byte[] data, int pos)
		{
			for (int i = 0; i < Header.Length; i++)
				if (data[pos + i] != Header[i])
					return false;
			return true;
		}

		public static SortedDictionary<string, string> Read(byte[] data)
		{
			SortedDictionary<string, string> queries = new SortedDictionary<string, string>();
			int segment, packet, packetLength;
			if (!Find(data, out segment, out packet, out packetLength))
				return queries;
			XmlDocument document = new XmlDocument();
			document.LoadXml(Encoding.UTF8.GetString(data, packet, packetLength).TrimEnd(' ', '\0'));
			foreach (XmlElement query in document.DocumentElement.GetElementsByTagName("Query"))
				queries[query.GetAttribute("path")] = query.InnerText;
			return queries;
		}

		/// <summary>
		/// The packet of these queries, padded with blanks to at least minimumLength bytes.
		/// </summary>
		public static byte[] Packet(SortedDictionary<string, string> queries, int minimumLength)
		{
			XmlDocument document = new XmlDocument();
			XmlElement root = document.CreateElement("x", "xmpmeta", "adobe:ns:meta/");
			document.AppendChild(root);
			foreach (KeyValuePair<string, string> query in queries)
			{
				XmlElement element = document.CreateElement("Query");
				element.SetAttribute("path", query.Key);
				element.InnerText = query.Value;
				root.AppendChild(element);
			}
			byte[] xml = Encoding.UTF8.GetBytes(root.OuterXml);
			byte[] packet = new byte[Math.Max(xml.Length, minimumLength)];
			Array.Copy(xml, packet, xml.Length);
			for (int i = xml.Length; i < packet.Length; i++)
				packet[i] = (byte)' ';
			return packet;
		}

		/// <summary>
		/// The image with its XMP segment replaced by (or, without one, given) this packet after the
		/// start-of-image marker.
		/// </summary>
		public static byte[] Replace(byte[] data, byte[] packet)
		{
			int segment, oldPacket, oldLength;
			int cut = 2, resume = 2;
			if (Find(data, out segment, out oldPacket, out oldLength))
			{
				cut = segment;
				resume = oldPacket + oldLength;
			}
			MemoryStream output = new MemoryStream();
			output.Write(data, 0, cut);
			int length = 2 + Header.Length + packet.Length;
			if (length > 0xFFFF)
				throw new InvalidOperationException("Metadata too large for a JPEG segment.");
			output.WriteByte(0xFF);
			output.WriteByte(0xE1);
			output.WriteByte((byte)(length >> 8));
			output.WriteByte((byte)length);
			output.Write(Header, 0, Header.Length);
			output.Write(packet, 0, packet.Length);
			output.Write(data, resume, data.Length - resume);
			return output.ToArray();
		}
	}
}
