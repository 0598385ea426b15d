// Stand-in for the native settings library: settings kept as text in an XML file,
// <Settings><Tag path="..."><Setting name="...">value</Setting></Tag></Settings>.
using System;
using System.IO;
using System.Xml;

namespace Braveren.TaltaNia.__Native
{
	public class SettingsFile
	{
		private readonly string _path;
		private readonly XmlDocument _doc = new XmlDocument();

		public SettingsFile(string path)
		{
			_path = path;
			if (File.Exists(path))
			{
				try { _doc.Load(path); }
				catch (XmlException) { _doc.RemoveAll(); }
			}
			if (_doc.DocumentElement == null)
				_doc.AppendChild(_doc.CreateElement("Settings"));
		}

		/// <summary>
		/// The file of a module: "?{UserCompanyVersData}Settings/" (all users: "?{AllCompanyVersData}Settings/")
		/// and the module name, "Settings" when none, with ".xml".
		/// </summary>
		public static SettingsFile Open(string moduleName, bool allUsers)
		{
			string folder = SymbolicPath.Expand(allUsers ? "?{AllCompanyVersData}Settings/" : "?{UserCompanyVersData}Settings/");
			return new SettingsFile(folder + (string.IsNullOrEmpty(moduleName) ? "Settings" : moduleName) + ".xml");
		}

		public XmlElement Tag(string tagPath, bool create)
		{
			foreach (XmlElement tag in _doc.DocumentElement.GetElementsByTagName("Tag"))
				if (tag.GetAttribute("path") == tagPath)
					return tag;
			if (!create)
				return null;
			XmlElement added = _doc.CreateElement("Tag");
			added.SetAttribute("path", tagPath);
			_doc.DocumentElement.AppendChild(added);
			return added;
		}

		public string Read(string tagPath, string tagName)
		{
			XmlElement tag = Tag(tagPath, false);
			if (tag == null)
				return null;
			foreach (XmlElement setting in tag.GetElementsByTagName("Setting"))
				if (setting.GetAttribute("name") == tagName)
					return setting.InnerText;
			return null;
		}

		public void Write(string tagPath, string tagName, string value)
		{
			XmlElement tag = Tag(tagPath, true);
			foreach (XmlElement setting in tag.GetElementsByTagName("Setting"))
			{
				if (setting.GetAttribute("name") == tagName)
				{
					setting.InnerText = value ?? string.Empty;
					return;
				}
			}
			XmlElement added = _doc.CreateElement("Setting");
			added.SetAttribute("name", tagName);
			added.InnerText = value ?? string.Empty;
			tag.AppendChild(added);
		}

		/// <summary>
		/// Copies a tag, or one setting of it when tagName is given, from this file into another.
		/// </summary>
		public bool CopyTo(SettingsFile other, string tagPath, string tagName)
		{
			XmlElement tag = Tag(tagPath, false);
			if (tag == null)
				return false;
			foreach (XmlElement setting in tag.GetElementsByTagName("Setting"))
			{
				string name = setting.GetAttribute("name");
				if (tagName == null || name == tagName)
					other.Write(tagPath, name, setting.InnerText);
			}
			return other.Save();
		}

		public bool Save()
		{
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(_path));
				_doc.Save(_path);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
