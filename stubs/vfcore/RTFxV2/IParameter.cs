// Stand-in for one native RTFx parameter: the attributes of its Parameter element (ID, Name, Type,
// Min, Max, Default, Granularity, Interpolation, Keyframes, EaseInOut, CanDeactivate, Active, Value)
// and its Keyframe children (Time, Value, Interpolation, TimeInterpolation).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;

namespace RTFxV2
{
	public unsafe struct IParameter
	{
		private IntPtr _element;

		internal static IParameter* Create(XmlElement element)
		{
			IParameter* self = (IParameter*)Marshal.AllocHGlobal(sizeof(IParameter));
			self->_element = GCHandle.ToIntPtr(GCHandle.Alloc(element));
			return self;
		}

		public static void Release(IParameter* self)
		{
			if (self == null)
				return;
			GCHandle.FromIntPtr(self->_element).Free();
			Marshal.FreeHGlobal((IntPtr)self);
		}

		private static XmlElement Element(IParameter* self)
		{
			return (XmlElement)GCHandle.FromIntPtr(self->_element).Target;
		}

		public static string Get(IParameter* self, string name, string defaultValue)
		{
			XmlElement element = Element(self);
			return element.HasAttribute(name) ? element.GetAttribute(name) : defaultValue;
		}

		public static double GetNumber(IParameter* self, string name, double defaultValue)
		{
			double value;
			return double.TryParse(Get(self, name, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public static void Set(IParameter* self, string name, string value)
		{
			Element(self).SetAttribute(name, value);
		}

		/// <summary>
		/// Each keyframe as time, value, interpolation and time interpolation.
		/// </summary>
		public static List<string[]> GetKeyframes(IParameter* self)
		{
			List<string[]> keyframes = new List<string[]>();
			foreach (XmlElement key in Element(self).GetElementsByTagName("Keyframe"))
				keyframes.Add(new string[] { key.GetAttribute("Time"), key.GetAttribute("Value"), key.GetAttribute("Interpolation"), key.GetAttribute("TimeInterpolation") });
			return keyframes;
		}

		public static void SetKeyframes(IParameter* self, List<string[]> keyframes)
		{
			XmlElement element = Element(self);
			foreach (XmlElement old in new List<XmlElement>(KeyElements(element)))
				element.RemoveChild(old);
			foreach (string[] k in keyframes)
			{
				XmlElement key = element.OwnerDocument.CreateElement("Keyframe");
				key.SetAttribute("Time", k[0]);
				key.SetAttribute("Value", k[1]);
				key.SetAttribute("Interpolation", k[2]);
				key.SetAttribute("TimeInterpolation", k[3]);
				element.AppendChild(key);
			}
		}

		private static IEnumerable<XmlElement> KeyElements(XmlElement element)
		{
			foreach (XmlNode node in element.ChildNodes)
				if (node is XmlElement && node.Name == "Keyframe")
					yield return (XmlElement)node;
		}
	}
}
