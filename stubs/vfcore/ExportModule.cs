// Stand-in for one installed export module (a file encoder, the device folder writer, an upload module): its UI
// description in the operator description form, read from ExportModules/*.xml in the program's folder, with the
// operator and the category (File, Device, Disc or Web) that say what its export does (see ExportJob).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Braveren.TaltaNia;

public class ExportModule
{
	private static IList<ExportModule> _installed;

	private ExportModule(string description)
	{
		XmlDocument xml = new XmlDocument();
		xml.LoadXml(description);
		Description = description;
		Name = xml.DocumentElement.GetAttribute(OperatorXMLTags.Root_Name);
		Operator = new Guid(xml.DocumentElement.GetAttribute(OperatorXMLTags.Root_EffectGuid));
		Category = (OperatorCategory)Enum.Parse(typeof(OperatorCategory), xml.DocumentElement.GetAttribute(OperatorXMLTags.UIDesc_Root_Category));
	}

	public string Description { get; private set; }
	public string Name { get; private set; }
	public Guid Operator { get; private set; }
	public OperatorCategory Category { get; private set; }

	/// <summary>The modules described in the ExportModules folder, read once.</summary>
	public static IList<ExportModule> Installed
	{
		get
		{
			lock (typeof(ExportModule))
			{
				if (_installed == null)
				{
					List<ExportModule> modules = new List<ExportModule>();
					string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExportModules");
					if (Directory.Exists(folder))
					{
						foreach (string file in Directory.GetFiles(folder, "*.xml"))
							modules.Add(new ExportModule(File.ReadAllText(file)));
					}
					_installed = modules;
				}
				return _installed;
			}
		}
	}

	public static ExportModule Find(Guid operatorId)
	{
		foreach (ExportModule module in Installed)
		{
			if (module.Operator == operatorId)
				return module;
		}
		return null;
	}
}
