// Stand-in for the SCN scene list converter COM class: it reads an SCN file taken as text, one scene
// start frame a line, and writes the scene list XML (SceneList, count and method attributes, Scene elements with pos).
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace SceneListConverterLib
{
	public class SCNConverterClass
	{
		private readonly List<uint> _frames = new List<uint>();

		public void Load(string scnFilePath)
		{
			_frames.Clear();
			foreach (string line in File.ReadAllLines(scnFilePath))
			{
				string text = line.Trim();
				if (text.Length > 0)
					_frames.Add(uint.Parse(text));
			}
		}

		public void PersistXML(string xmlFilePath)
		{
			XmlDocument document = new XmlDocument();
			XmlElement root = document.CreateElement("SceneList");
			root.SetAttribute("count", _frames.Count.ToString());
			root.SetAttribute("method", "Video");
			document.AppendChild(root);
			foreach (uint frame in _frames)
			{
				XmlElement scene = document.CreateElement("Scene");
				scene.SetAttribute("pos", frame.ToString());
				root.AppendChild(scene);
			}
			document.Save(xmlFilePath);
		}
	}
}
