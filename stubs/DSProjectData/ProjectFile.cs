// Stands in for the DSProjectData COM library (the disc-authoring project model): the project file, kept as plain XML: menus with their elements, groups and settings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SbdDataLib;

namespace DSProjectData
{
	/// <summary>
	/// Writes a project to XML and reads it back. Save turns the settings, the titles with their
	/// chapter times and the menus into attributes and child elements, and Load clears the project
	/// and rebuilds them in the same order. Titles are read before menus, so a menu's ChapterTitle
	/// can be found by ID. Button links are only collected during the menu pass and are resolved at
	/// the end, because a button may point to a menu that comes later in the file. Groups store
	/// each member as its index in the menu's element list and are written after the elements, so
	/// on load each index refers to an element already added; each loaded group gets a new ID from
	/// NewID. SaveElement and LoadElement recurse through a button's overlays and bound text, using
	/// the element's type name as the node name, and LoadElement throws FormatException for any
	/// other name.
	/// </summary>
	public static class ProjectFile
	{
		public static void Save(CDSProjectDataClass project, string path)
		{
			XElement root = new XElement("DSProject",
				new XAttribute("Options", project.Options),
				new XAttribute("DiscFormat", (int)project.DiscFormat),
				new XAttribute("TVStandard", (int)project.TVStandard),
				project.DisplayName == null ? null : new XAttribute("DisplayName", project.DisplayName),
				project.Label == null ? null : new XAttribute("Label", project.Label),
				project.VolumeName == null ? null : new XAttribute("VolumeName", project.VolumeName),
				new XAttribute("DiscSize", (int)project.DiscSize),
				new XAttribute("AspectRatio", (int)project.AspectRatio),
				new XAttribute("MenuLess", project.MenuLess),
				project.ThemeSource == null ? null : new XAttribute("ThemeSource", project.ThemeSource),
				project.Titles.Select(t => new XElement("Title",
					new XAttribute("ID", t.ID), new XAttribute("Tag", t.Tag),
					new XAttribute("Source", t.Source ?? string.Empty), new XAttribute("Label", t.Label ?? string.Empty),
					t.Production.Markers.Select(m => new XElement("Chapter", new XAttribute("Time", m.fTime))))),
				project.Menus.Select(SaveMenu));
			root.Save(path);
		}

		public static void Load(CDSProjectDataClass project, string path)
		{
			XElement root = XElement.Load(path);
			project.Clear();
			project.Options = (uint)root.Attribute("Options");
			project.DiscFormat = (DiscFormat)((int?)root.Attribute("DiscFormat") ?? 0);
			project.TVStandard = (TVStandard)((int?)root.Attribute("TVStandard") ?? 0);
			project.DisplayName = (string)root.Attribute("DisplayName");
			project.Label = (string)root.Attribute("Label");
			project.VolumeName = (string)root.Attribute("VolumeName");
			project.DiscSize = (DiscSizeEnum)((int?)root.Attribute("DiscSize") ?? 0);
			project.AspectRatio = (AspectRatio)((int?)root.Attribute("AspectRatio") ?? (int)AspectRatio.H16x9);
			project.MenuLess = (bool?)root.Attribute("MenuLess") ?? false;
			project.ThemeSource = (string)root.Attribute("ThemeSource");
			foreach (XElement titleNode in root.Elements("Title"))
			{
				DSTitle title = project.AddTitle((string)titleNode.Attribute("Source"), (int)titleNode.Attribute("ID"));
				title.Tag = (uint)titleNode.Attribute("Tag");
				title.Label = (string)titleNode.Attribute("Label");
				foreach (XElement chapter in titleNode.Elements("Chapter"))
					title.Production.MarkerAdd((double)chapter.Attribute("Time"), eMarkerType.mrkCHAPTER_POINT, tagENM_MARKER_STATE.enStateNormal);
			}
			List<KeyValuePair<DSMenuButton, int>> links = new List<KeyValuePair<DSMenuButton, int>>();
			foreach (XElement menuNode in root.Elements("Menu"))
			{
				DSMenu menu = project.AddMenu((int?)menuNode.Attribute("ID"));
				menu.Tag = (uint)menuNode.Attribute("Tag");
				menu.Label = (string)menuNode.Attribute("Label");
				menu.ButtonPosition = (string)menuNode.Attribute("ButtonPosition");
				menu.TemplateID = (int?)menuNode.Attribute("TemplateID") ?? 0;
				menu.Background = (string)menuNode.Attribute("Background");
				menu.BackgroundAudio = (string)menuNode.Attribute("BackgroundAudio");
				menu.AspectRatio = (AspectRatio)(int)menuNode.Attribute("AspectRatio");
				menu.LayoutRows = (short)(int)menuNode.Attribute("Rows");
				menu.LayoutColumns = (short)(int)menuNode.Attribute("Columns");
				if (menuNode.Attribute("ChapterTitle") != null)
					menu.ChapterTitle = (DSTitle)project.FindByID((int)menuNode.Attribute("ChapterTitle"));
				foreach (XElement node in menuNode.Elements())
				{
					if (node.Name == "Group")
					{
						GroupInfoNode group = new GroupInfoNode(project.NewID());
						group.Members.AddRange(node.Elements("Member").Select(m => menu.Elements[(int)m.Attribute("Index")].ID));
						menu.Groups.Add(group);
					}
					else
					{
						DSMenuElement element = LoadElement(project, node);
						if (node.Attribute("Link") != null)
							links.Add(new KeyValuePair<DSMenuButton, int>((DSMenuButton)element, (int)node.Attribute("Link")));
						menu.Elements.Add(element);
					}
				}
			}
			foreach (KeyValuePair<DSMenuButton, int> link in links)
				link.Key.LinkedObject = project.FindByID(link.Value);
		}

		public static XElement SaveElement(DSMenuElement element)
		{
			float x, y, width, height;
			element.GetPosition(out x, out y);
			element.GetWidthHeight(out width, out height);
			XElement node = new XElement(element.GetType().Name,
				new XAttribute("ID", element.ID),
				new XAttribute("Tag", element.Tag),
				new XAttribute("X", x), new XAttribute("Y", y),
				new XAttribute("Width", width), new XAttribute("Height", height),
				new XAttribute("Rotation", element.Rotation));
			DSMenuText text = element as DSMenuText;
			if (text != null)
			{
				node.Add(new XAttribute("String", text.String ?? string.Empty), new XAttribute("Font", text.Font ?? string.Empty),
					new XAttribute("FontHeight", text.height), new XAttribute("Style", text.Style), new XAttribute("Justify", text.Justify),
					new XAttribute("TextType", (int)text.TextType), new XAttribute("CommandIndex", text.CommandIndex),
					new XAttribute("IsEditable", text.IsEditable),
					Enum.GetValues(typeof(TextColor)).Cast<TextColor>().Select(c => new XElement("Color", new XAttribute("Kind", (int)c), new XAttribute("RGB", text.GetColor(c)))));
			}
			DSMenuOverlay overlay = element as DSMenuOverlay;
			if (overlay != null)
			{
				node.Add(new XAttribute("Source", overlay.Source ?? string.Empty), new XAttribute("Highlight", (int)overlay.Highlight),
					new XAttribute("OverlayType", (int)overlay.OverlayType), new XAttribute("SourceType", (int)overlay.SourceType));
			}
			DSMenuButton button = element as DSMenuButton;
			if (button != null)
			{
				node.Add(button.Overlays.Select(SaveElement));
				if (button.LinkedObject != null)
					node.Add(new XAttribute("Link", button.LinkedObject is DSMenu ? ((DSMenu)button.LinkedObject).ID : ((DSTitle)button.LinkedObject).ID));
				if (button.BindText != null)
					node.Add(SaveElement(button.BindText));
			}
			return node;
		}

		public static DSMenuElement LoadElement(CDSProjectDataClass project, XElement node)
		{
			DSMenuElement element;
			int id = project.TakeID((int?)node.Attribute("ID"));
			switch (node.Name.LocalName)
			{
				case "DSMenuText":
					DSMenuText text = new DSMenuText(id, (string)node.Attribute("String"));
					text.Font = (string)node.Attribute("Font");
					text.height = (int)node.Attribute("FontHeight");
					text.Style = (uint)node.Attribute("Style");
					text.Justify = (uint)node.Attribute("Justify");
					text.TextType = (TextType)(int)node.Attribute("TextType");
					text.CommandIndex = (int)node.Attribute("CommandIndex");
					text.IsEditable = (int)node.Attribute("IsEditable");
					foreach (XElement color in node.Elements("Color"))
						text.SetColor((TextColor)(int)color.Attribute("Kind"), (uint)color.Attribute("RGB"));
					element = text;
					break;
				case "DSMenuOverlay":
					DSMenuOverlay overlay = new DSMenuOverlay(id, (string)node.Attribute("Source"),
						(OverlayHighlight)(int)node.Attribute("Highlight"), (SourceTypes)(int)node.Attribute("SourceType"));
					overlay.OverlayType = (OverlayTypes)(int)node.Attribute("OverlayType");
					element = overlay;
					break;
				case "DSMenuButton":
					DSMenuButton button = new DSMenuButton(id);
					foreach (XElement child in node.Elements())
					{
						DSMenuElement part = LoadElement(project, child);
						if (part is DSMenuOverlay)
							button.Overlays.Add((DSMenuOverlay)part);
						else if (part is DSMenuText)
							button.BindText = (DSMenuText)part;
					}
					element = button;
					break;
				default:
					throw new FormatException("Unknown menu element " + node.Name);
			}
			element.Tag = (uint)node.Attribute("Tag");
			element.Rotation = (float)node.Attribute("Rotation");
			element.SetPosition((float)node.Attribute("X"), (float)node.Attribute("Y"));
			element.SetWidthHeight((float)node.Attribute("Width"), (float)node.Attribute("Height"));
			return element;
		}

		private static XElement SaveMenu(DSMenu menu)
		{
			return new XElement("Menu",
				new XAttribute("ID", menu.ID),
				new XAttribute("Tag", menu.Tag),
				menu.Label == null ? null : new XAttribute("Label", menu.Label),
				menu.ButtonPosition == null ? null : new XAttribute("ButtonPosition", menu.ButtonPosition),
				new XAttribute("TemplateID", menu.TemplateID),
				menu.ChapterTitle == null ? null : new XAttribute("ChapterTitle", menu.ChapterTitle.ID),
				menu.Background == null ? null : new XAttribute("Background", menu.Background),
				menu.BackgroundAudio == null ? null : new XAttribute("BackgroundAudio", menu.BackgroundAudio),
				new XAttribute("AspectRatio", (int)menu.AspectRatio),
				new XAttribute("Rows", menu.LayoutRows), new XAttribute("Columns", menu.LayoutColumns),
				menu.Elements.Select(SaveElement),
				menu.Groups.Select(g => new XElement("Group",
					g.Members.Select(m => new XElement("Member", new XAttribute("Index", menu.Elements.FindIndex(e => e.ID == m)))))));
		}
	}
}
