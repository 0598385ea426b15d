using System.Collections.Generic;
using System.Xml;

namespace Braveren.TaltaNia
{
	/// <summary>
	/// Entry point to the RTFx engine's operator properties: creates them from their XML and changes
	/// their parameters. Properties and parameters not made here are left alone.
	/// </summary>
	public class RTFx2Wrapper
	{
		public IOperatorProperty Properties_Create(XmlElement xml, OperatorId id)
		{
			if (xml == null)
				return null;
			return new CXMLEffectProperty(xml, id);
		}

		/// <summary>
		/// Starts from the defaults and takes from xml every parameter the defaults also have, so
		/// parameters added since xml was stored get their default.
		/// </summary>
		public IOperatorProperty Properties_Create(XmlElement xml, XmlElement defaultXml, OperatorId id)
		{
			if (defaultXml == null)
				return Properties_Create(xml, id);
			if (xml == null)
				return Properties_Create(defaultXml, id);

			XmlDocument merged = new XmlDocument();
			merged.AppendChild(merged.ImportNode(defaultXml, true));
			Dictionary<string, XmlElement> stored = new Dictionary<string, XmlElement>();
			foreach (XmlElement p in xml.GetElementsByTagName("Parameter"))
				stored[p.GetAttribute("ID")] = p;
			foreach (XmlElement p in new List<XmlElement>(Elements(merged.DocumentElement.GetElementsByTagName("Parameter"))))
			{
				XmlElement old;
				if (stored.TryGetValue(p.GetAttribute("ID"), out old))
					p.ParentNode.ReplaceChild(merged.ImportNode(old, true), p);
			}
			return new CXMLEffectProperty(merged.DocumentElement, id);
		}

		private static IEnumerable<XmlElement> Elements(XmlNodeList nodes)
		{
			foreach (XmlElement e in nodes)
				yield return e;
		}

		public void Properties_SetWritable(IOperatorProperty prop, bool bWritable)
		{
			CXMLEffectProperty p = prop as CXMLEffectProperty;
			if (p != null)
				p.SetWritable(bWritable);
		}

		public bool Properties_ApplyPreset(IOperatorProperty prop, IOperatorPreset preset)
		{
			return prop != null && prop.ApplyPreset(preset);
		}

		/// <summary>
		/// True for a property the engine holds.
		/// </summary>
		public unsafe bool Properties_Validate(IOperatorProperty prop)
		{
			return CXMLEffectProperty.GetIPC(prop as CXMLEffectProperty) != null;
		}

		public void Properties_EnableKeyframes(IOperatorProperty prop, bool bEnable)
		{
			if (prop == null || prop.Parameters == null)
				return;
			foreach (IParameter p in prop.Parameters)
			{
				CXMLEffectParameter param = p as CXMLEffectParameter;
				if (param != null)
					param.EnableKeyframes(bEnable);
			}
		}

		public bool Parameter_ModifyKeyframe(IParameter param, Keyframe oldKey, Keyframe newKey)
		{
			CXMLEffectParameter p = param as CXMLEffectParameter;
			return p != null && p.ModifyKeyframe(oldKey, newKey);
		}

		public bool Parameter_RemoveKeyframe(IParameter param, MTime position)
		{
			CXMLEffectParameter p = param as CXMLEffectParameter;
			return p != null && p.RemoveKeyframe(position);
		}

		public bool Parameter_SetValue(IParameter param, Keyframe key)
		{
			CXMLEffectParameter p = param as CXMLEffectParameter;
			return p != null && p.SetValue(key, false);
		}
	}
}
