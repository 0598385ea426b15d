using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
	/// <summary>
	/// One RTFx effect module as the still-image operators use it: the operator id and its parameters,
	/// read from the module's XML description. Values of parameters that no description holds are
	/// kept here, so a module without a description still keeps what was set on it.
	/// </summary>
	public class ModuleDef
	{
		private static ModuleDef _imageCorrection;
		private static ModuleDef _lensCorrection;
		private static ModuleDef _redEye;

		private OperatorId _id;
		private IOperatorProperty _param;
		private bool _allowKeyFrames = true;
		private Dictionary<int, double> _values = new Dictionary<int, double>();

		public ModuleDef(OperatorId id, string folder, string xmlFile)
		{
			_id = id;
			string path = Path.Combine(folder ?? string.Empty, xmlFile ?? string.Empty);
			if (File.Exists(path))
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(path);
				param = CreateProperty(doc.DocumentElement, id);
			}
		}

		private ModuleDef(OperatorId id)
		{
			_id = id;
		}

		/// <summary>
		/// The folder of the engine's first-generation plug-ins, ending with a separator so a
		/// sub-folder can be appended.
		/// </summary>
		public static string V1PluginPath
		{
			get
			{
				IOperatorManager manager = PublicInterface.Get<IOperatorManager>();
				string path = manager != null ? manager.V1PluginPath : null;
				if (String.IsNullOrEmpty(path))
					return String.Empty;
				char last = path[path.Length - 1];
				return (last == Path.DirectorySeparatorChar || last == Path.AltDirectorySeparatorChar) ? path : path + Path.DirectorySeparatorChar;
			}
		}

		/// <summary>
		/// The engine's own still-image modules; each is one instance for the whole program.
		/// </summary>
		public static ModuleDef ImageCorrection
		{
			get { return _imageCorrection ?? (_imageCorrection = new ModuleDef(new OperatorId(RTFxEngine, new Guid("6E1A0C01-5D2B-4E6A-9C1F-0A1B2C3D4E01"), Guid.Empty))); }
		}

		public static ModuleDef LensCorrection
		{
			get { return _lensCorrection ?? (_lensCorrection = new ModuleDef(new OperatorId(RTFxEngine, new Guid("6E1A0C01-5D2B-4E6A-9C1F-0A1B2C3D4E02"), Guid.Empty))); }
		}

		public static ModuleDef RedEye
		{
			get { return _redEye ?? (_redEye = new ModuleDef(new OperatorId(RTFxEngine, new Guid("6E1A0C01-5D2B-4E6A-9C1F-0A1B2C3D4E03"), Guid.Empty))); }
		}

		private static readonly Guid RTFxEngine = new Guid("6E1A0C00-5D2B-4E6A-9C1F-0A1B2C3D4E00");

		public OperatorId ID
		{
			get { return _id; }
		}

		/// <summary>
		/// The module's parameters; null while it has no description.
		/// </summary>
		public IOperatorProperty param
		{
			get { return _param; }
			set
			{
				_param = value;
				if (_param != null)
				{
					RTFx2Wrapper wrapper = new RTFx2Wrapper();
					wrapper.Properties_SetWritable(_param, true);
					wrapper.Properties_EnableKeyframes(_param, _allowKeyFrames);
				}
			}
		}

		/// <summary>
		/// The parameters as XML; setting it takes the parameters from the given XML (the first
		/// element that holds Parameter elements).
		/// </summary>
		public string paramstring
		{
			get { return _param != null && _param.XML != null ? _param.XML.OuterXml : null; }
			set
			{
				if (String.IsNullOrEmpty(value))
					return;
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(value);
				IOperatorProperty created = CreateProperty(doc.DocumentElement, _id);
				if (created != null)
					param = created;
			}
		}

		public void AllowKeyFrames(bool allow)
		{
			_allowKeyFrames = allow;
			if (_param != null)
				new RTFx2Wrapper().Properties_EnableKeyframes(_param, allow);
		}

		public double GetValue(int paramId)
		{
			IParameter p = _param != null ? _param.GetParameter(paramId) : null;
			if (p == null)
			{
				double held;
				return _values.TryGetValue(paramId, out held) ? held : 0.0;
			}
			ParameterValue value = p.InterpolatedValue(MTime.Zero);
			if (value is TypedParameterValue<double>)
				return ((TypedParameterValue<double>)value).Value;
			if (value is TypedParameterValue<int>)
				return ((TypedParameterValue<int>)value).Value;
			if (value is TypedParameterValue<byte>)
				return ((TypedParameterValue<byte>)value).Value;
			if (value is TypedParameterValue<bool>)
				return ((TypedParameterValue<bool>)value).Value ? 1.0 : 0.0;
			return 0.0;
		}

		public void SetValue(int paramId, double value)
		{
			IParameter p = _param != null ? _param.GetParameter(paramId) : null;
			if (p == null)
			{
				_values[paramId] = value;
				return;
			}
			switch (p.ValueType)
			{
				case ParameterType.Int32:
				case ParameterType.Enumeration:
					p.SetConstantValue(new TypedParameterValue<int>(p.ValueType, (int)Math.Round(value)));
					break;
				case ParameterType.Byte:
					p.SetConstantValue(new TypedParameterValue<byte>(p.ValueType, (byte)Math.Round(value)));
					break;
				case ParameterType.Boolean:
					p.SetConstantValue(new TypedParameterValue<bool>(p.ValueType, value != 0.0));
					break;
				default:
					p.SetConstantValue(new TypedParameterValue<double>(p.ValueType, value));
					break;
			}
		}

		private static IOperatorProperty CreateProperty(XmlElement root, OperatorId id)
		{
			if (root == null)
				return null;
			XmlElement holder = root.SelectSingleNode("descendant-or-self::*[Parameter]") as XmlElement;
			if (holder == null)
				return null;
			return new RTFx2Wrapper().Properties_Create(holder, id);
		}
	}
}
