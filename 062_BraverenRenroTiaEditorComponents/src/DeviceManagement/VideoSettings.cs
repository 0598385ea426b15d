/*
 * Holds one video input's name, source index, standard, aspect ratio, nine adjustable parameters
 * and a capture profile, and converts them to and from a VideoSettings XML element. ReadXml
 * expects the children in the order WriteXml emits them: standard, aspect ratio, five picture
 * parameters, profile, then four crop values. Optional elements get defaults while reading.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using Braveren.RenroTia.EditorComponents.Import.CaptureManagement;
using CyriRel;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement
{
	public class VideoSettings : IXmlSerializable
	{
		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// DeviceId and VideoSource are matched by position, and VideoSource is optional. A picture
		/// parameter that already exists is refilled in place, so the object keeps its identity,
		/// and a missing one is created.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			reader.Read();

			DeviceName = reader[0];
			if (reader.AttributeCount > 1)
			{
				VideoSourceIndex = Int32.Parse(reader[1]);
			}
			VideoStandard = VideoStandard.ReadXml(reader);
			// When the reader is not on this element, Normal is used and nothing is consumed.
			if (reader.Name == "AspectRatio")
			{
				AspectRatio = AspectRatio.ReadXml(reader);
			}
			else
			{
				AspectRatio = AspectRatio.Normal;
			}

			if (Brightness == null)
			{
				Brightness = DeviceParameter.Deserialize(reader);
			}
			else
			{
				Brightness.ReadXml(reader);
			}

			if (Contrast == null)
			{
				Contrast = DeviceParameter.Deserialize(reader);
			}
			else
			{
				Contrast.ReadXml(reader);
			}

			if (Hue == null)
			{
				Hue = DeviceParameter.Deserialize(reader);
			}
			else
			{
				Hue.ReadXml(reader);
			}

			if (ColorSaturation == null)
			{
				ColorSaturation = DeviceParameter.Deserialize(reader);
			}
			else
			{
				ColorSaturation.ReadXml(reader);
			}

			if (Sharpness == null)
			{
				Sharpness = DeviceParameter.Deserialize(reader);
			}
			else
			{
				Sharpness.ReadXml(reader);
			}

			// A profile element is read into the profile already held, or into a new one.
			if (customProfile == null)
			{
				customProfile = new CaptureProfile();
			}
			customProfile.ReadXml(reader);

			// The four crop values share one element name, so order alone decides which is which.
			// A document with two crop elements fills CropTop and CropBottom and gives the other
			// two new parameters if they are null.
			if (reader.Name == "DeviceParameter")
			{
				CropTop = DeviceParameter.Deserialize(reader);
			}
			else if (CropTop == null)
			{
				CropTop = DeviceParameter.NewDeviceParameter();
			}

			if (reader.Name == "DeviceParameter")
			{
				CropBottom = DeviceParameter.Deserialize(reader);
			}
			else if (CropBottom == null)
			{
				CropBottom = DeviceParameter.NewDeviceParameter();
			}

			if (reader.Name == "DeviceParameter")
			{
				CropLeft = DeviceParameter.Deserialize(reader);
			}
			else if (CropLeft == null)
			{
				CropLeft = DeviceParameter.NewDeviceParameter();
			}

			if (reader.Name == "DeviceParameter")
			{
				CropRight = DeviceParameter.Deserialize(reader);
			}
			else if (CropRight == null)
			{
				CropRight = DeviceParameter.NewDeviceParameter();
			}
		}

		/// <summary>
		/// Only the profile is null-checked; the nine parameters must all be set before writing.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("VideoSettings");
			writer.WriteStartAttribute("DeviceId");
			writer.WriteString(DeviceName);
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("VideoSource");
			writer.WriteString(VideoSourceIndex.ToString());
			writer.WriteEndAttribute();

			VideoStandard.WriteXml(writer);
			AspectRatio.WriteXml(writer);
			Brightness.WriteXml(writer);
			Contrast.WriteXml(writer);
			Hue.WriteXml(writer);
			ColorSaturation.WriteXml(writer);
			Sharpness.WriteXml(writer);
			if (customProfile != null)
			{
				customProfile.WriteXml(writer);
			}

			CropTop.WriteXml(writer);
			CropBottom.WriteXml(writer);
			CropLeft.WriteXml(writer);
			CropRight.WriteXml(writer);

			writer.WriteEndElement();
		}

		#endregion

		public void SetCustomProfiles(CaptureProfile profile)
		{
			customProfile = profile;
		}

		/// <summary>
		/// Does nothing for the profile already held. Otherwise the held profile goes to the new
		/// one's ApplyFromProfile, and the new one replaces it.
		/// </summary>
		public void ApplyCustomProfiles(CaptureProfile profile)
		{
			if (customProfile != profile)
			{
				profile.ApplyFromProfile(customProfile);
				customProfile = profile;
			}
		}

		/// <summary>
		/// Device name, standard, aspect ratio and profile keep their values.
		/// </summary>
		public void SetDefault()
		{
			if (Brightness != null)
				Brightness.SetDefault(); 
			if (Contrast != null)
				Contrast.SetDefault();
			if (Sharpness != null)
				Sharpness.SetDefault();
			if (Hue != null)
				Hue.SetDefault();
			if (ColorSaturation != null)
				ColorSaturation.SetDefault();
			if (CropTop != null)
				CropTop.SetDefault();
			if (CropBottom != null)
				CropBottom.SetDefault();
			if (CropLeft != null)
				CropLeft.SetDefault();
			if (CropRight != null)
				CropRight.SetDefault();
			VideoSourceIndex = 0;
		}

		#region Properties

		public string DeviceName{ get; set; }
		CaptureProfile customProfile;

		#region Input Device Parameters


		public DeviceParameter Brightness { get; set; }
		public DeviceParameter Contrast { get; set; }
		public DeviceParameter Sharpness { get; set; }
		public DeviceParameter Hue { get; set; }
		public DeviceParameter ColorSaturation { get; set; }
		public DeviceParameter CropTop { get; set; }
		public DeviceParameter CropBottom { get; set; }
		public DeviceParameter CropLeft { get; set; }
		public DeviceParameter CropRight { get; set; }

		public VideoStandard VideoStandard { get; set; }
		public int VideoSourceIndex { get; set; }

		#region AspectRatio;

		public AspectRatio AspectRatio { get; set; }

		#endregion
		#endregion

		#endregion
	}
}
