using System.Collections.Generic;
using System.Windows.Media.Imaging;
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

		/// <summary>
		/// False for a property the engine does not hold.
		/// </summary>
		public bool Properties_SetWritable(IOperatorProperty prop, bool bWritable)
		{
			CXMLEffectProperty p = prop as CXMLEffectProperty;
			if (p == null)
				return false;
			p.SetWritable(bWritable);
			return true;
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

		/// <summary>
		/// Puts the key in as a keyframe, even while the parameter's keyframes are off.
		/// </summary>
		public bool Parameter_AddKeyframe(IParameter param, Keyframe key)
		{
			CXMLEffectParameter p = param as CXMLEffectParameter;
			return p != null && p.SetValue(key, true);
		}

		public void Parameter_EnableKeyframes(IParameter param, bool bEnable)
		{
			CXMLEffectParameter p = param as CXMLEffectParameter;
			if (p != null)
				p.EnableKeyframes(bEnable);
		}

		/// <summary>
		/// Sets the parameter to one value, without keyframes; false when it cannot be set.
		/// </summary>
		public bool Parameter_SetStaticValue(IParameter param, ParameterValue value)
		{
			CXMLEffectParameter p = param as CXMLEffectParameter;
			if (p == null || !p.SetConstantValue(value))
				return false;
			p.EnableKeyframes(false);
			return true;
		}

		private static readonly List<ModuleDef> _registered = new List<ModuleDef>();
		private List<ModuleDef> _job;

		/// <summary>
		/// Makes a module known to the engine once for the whole program.
		/// </summary>
		public void RegisterEffect(ModuleDef module)
		{
			lock (_registered)
			{
				if (module != null && !_registered.Contains(module))
					_registered.Add(module);
			}
		}

		public void InitJob()
		{
			_job = new List<ModuleDef>();
		}

		public void AddEffectToJob(ModuleDef module)
		{
			if (_job == null)
				InitJob();
			if (module != null)
				_job.Add(module);
		}

		/// <summary>
		/// Runs the job's modules over source into result. An empty job gives source itself. The
		/// native still-image renderer is a stand-in (stubs/vfcore) that renders no module, so a job
		/// with modules fails and leaves result as it was.
		/// </summary>
		public bool RunJob(BitmapSource source, ref BitmapSource result)
		{
			if (source == null)
				return false;
			if (_job == null || _job.Count == 0)
			{
				result = source;
				return true;
			}
			return false;
		}

		public void CleanJob()
		{
			_job = null;
		}
	}
}
