// Stands in for the DSProjectUtilitiesCOMLib COM library (the disc-authoring engine's project utilities): works on the DSProjectData stand-in's project; nothing is rendered or encoded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DSProjectData;

namespace DSProjectUtilitiesCOMLib
{
	public partial class CDSProjectUtilitiesProxyClass : CDSProjectUtilitiesProxy
	{
		private const uint MenuMain = 0x01;
		private const uint MenuChapter = 0x02;
		private const uint MenuTemplateMain = 0x04;
		private const uint MenuTemplateChapter = 0x08;
		private const uint ButtonNav = 0x0F;
		private const uint ButtonCommand = 0x20;

		private static readonly string[] StillImages = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff" };
		private static readonly string[] Media = { ".mpg", ".mpeg", ".mp4", ".m2ts", ".mts", ".ts", ".vob", ".avi", ".wmv", ".mov", ".mkv", ".m4v", ".mp3", ".wav", ".wma", ".m4a", ".aac" };

		private static CDSProjectDataClass Project(object projectData)
		{
			return (CDSProjectDataClass)projectData;
		}

		private static DSMenu Menu(object projectData, int menuId)
		{
			return (DSMenu)Project(projectData).FindByID(menuId);
		}

		public void LoadTheme(object projectData, string themePath, int loadMenus)
		{
			ProjectFile.Load(Project(projectData), themePath);
		}

		public void ApplyNativeTemplate(object projectData, object mainMenu, object chapterMenu)
		{
			DSMenu main = GetMainTemplateMenu(projectData) as DSMenu;
			DSMenu chapter = GetChapterTemplateMenu(projectData) as DSMenu;
			if (main != null && mainMenu != null)
				main.RestoreState((DSMenu)mainMenu);
			if (chapter != null && chapterMenu != null)
				chapter.RestoreState((DSMenu)chapterMenu);
		}

		private static DSMenu FindMenu(object projectData, uint template, uint plain)
		{
			List<DSMenu> menus = Project(projectData).Menus;
			return menus.FirstOrDefault(m => (m.Tag & template) != 0) ?? menus.FirstOrDefault(m => (m.Tag & plain) != 0);
		}

		public object GetMainTemplateMenu(object projectData)
		{
			return FindMenu(projectData, MenuTemplateMain, MenuMain);
		}

		public object GetChapterTemplateMenu(object projectData)
		{
			return FindMenu(projectData, MenuTemplateChapter, MenuChapter);
		}

		public object GetRootMenu(object projectData)
		{
			return Project(projectData).Menus.FirstOrDefault(m => (m.Tag & MenuMain) != 0);
		}

		public object GetNavButtons(object menu)
		{
			return ((DSMenu)menu).Buttons.Where(b => (b.Tag & ButtonNav) != 0).ToList();
		}

		/// <summary>What a button links to when it is a menu; a menu stands for itself.</summary>
		public object GetLinkedMenu(object button)
		{
			if (button is DSMenu)
				return button;
			DSMenuButton menuButton = button as DSMenuButton;
			return menuButton == null ? null : menuButton.LinkedObject as DSMenu;
		}

		/// <summary>A button style file holds one button element as the project file writes it.</summary>
		public object GetButtonFromXml(string filePath)
		{
			return ProjectFile.LoadElement(new CDSProjectDataClass(), XElement.Load(filePath)) as DSMenuButton;
		}

		public object AddTextObject(object projectData, object menu, string text)
		{
			DSMenuText element = new DSMenuText(Project(projectData).NewID(), text);
			((DSMenu)menu).Elements.Add(element);
			return element;
		}

		public object AddOverlay(object projectData, object menu, string mediaPath)
		{
			DSMenuOverlay element = new DSMenuOverlay(Project(projectData).NewID(), mediaPath, OverlayHighlight.OVERLAY_STATE_NONE, SourceTypes.SOURCE_TYPE_DEFAULT);
			((DSMenu)menu).Elements.Add(element);
			return element;
		}

		public void DeleteElement(object projectData, ulong elementId)
		{
			foreach (DSMenu menu in Project(projectData).Menus)
			{
				menu.Elements.RemoveAll(e => e.ID == (int)elementId);
				foreach (GroupInfoNode group in menu.Groups)
					group.Members.Remove((int)elementId);
				menu.Groups.RemoveAll(g => g.Members.Count == 0);
			}
		}

		public void ReplaceTextToOverlay(object projectData, object element, string normalSource, string highlightSource)
		{
			DSMenuButton button = element as DSMenuButton;
			if (button == null)
				return;
			button.BindText = null;
			button.Overlays.Clear();
			button.Overlays.Add(new DSMenuOverlay(Project(projectData).NewID(), normalSource, OverlayHighlight.OVERLAY_STATE_NONE, SourceTypes.SOURCE_TYPE_DEFAULT));
			if (!string.IsNullOrEmpty(highlightSource))
				button.Overlays.Add(new DSMenuOverlay(Project(projectData).NewID(), highlightSource, OverlayHighlight.OVERLAY_STATE_SELECTED, SourceTypes.SOURCE_TYPE_DEFAULT));
		}

		public void GetTempCmdBtnAndSubMenuText(object projectData, int menuId, ref object commandButton, ref object subMenuText)
		{
			DSMenu menu = Menu(projectData, menuId);
			commandButton = menu.Buttons.FirstOrDefault(b => (b.Tag & ButtonCommand) != 0);
			subMenuText = menu.Elements.OfType<DSMenuText>().FirstOrDefault(t => t.TextType == TextType.TEXT_TYPE_SUBMENU);
		}

		public void SetContentLayout(object projectData, object menu, int rows, int columns, int style, object commandButton, object subMenuText)
		{
			DSMenu dsMenu = (DSMenu)menu;
			dsMenu.LayoutRows = (short)rows;
			dsMenu.LayoutColumns = (short)columns;
			dsMenu.ContentStyle = style;
		}

		public void GetButtonLayout(object projectData, object menu, out short rows, out short columns)
		{
			rows = ((DSMenu)menu).LayoutRows;
			columns = ((DSMenu)menu).LayoutColumns;
		}

		public int IsStillImage(string path)
		{
			return StillImages.Contains((Path.GetExtension(path) ?? string.Empty).ToLowerInvariant()) ? 1 : 0;
		}

		public int IsMediaFileValid(string path)
		{
			return File.Exists(path) && (IsStillImage(path) != 0 || Media.Contains(Path.GetExtension(path).ToLowerInvariant())) ? 1 : 0;
		}

		public void SetMenuBackground(object projectData, int menuId, string mediaPath, double inPoint, double outPoint)
		{
			Menu(projectData, menuId).Background = mediaPath;
		}

		public void RemoveMenuBackground(object projectData, int menuId)
		{
			Menu(projectData, menuId).Background = null;
		}

		public int IsDefaultMenuBackground(object projectData, int menuId)
		{
			return Menu(projectData, menuId).Background == null ? 1 : 0;
		}

		public int IsMenuBackgroundVideofile(object projectData, int menuId)
		{
			string background = Menu(projectData, menuId).Background;
			return background != null && IsStillImage(background) == 0 ? 1 : 0;
		}

		public void ResizeMenuBackground(object projectData, int menuId, int fit)
		{
			Menu(projectData, menuId).BackgroundFill = fit;
		}

		public void SetMenuBackgroundFadeInOut(object projectData, int menuId, int enable)
		{
			Menu(projectData, menuId).BackgroundFadeInOut = enable;
		}

		public void SetMenuBackgroundVolume(object projectData, int menuId, double volume)
		{
			Menu(projectData, menuId).BackgroundVolume = volume;
		}

		public double GetMenuBackgroundVolume(object projectData, int menuId)
		{
			return Menu(projectData, menuId).BackgroundVolume;
		}

		public void SetMenuBackgroundCrop(object projectData, int menuId, float top, float left, float bottom, float right)
		{
			Menu(projectData, menuId).BackgroundCrop = new[] { top, left, bottom, right };
		}

		public void GetMenuBackgroundCrop(object projectData, int menuId, out float top, out float left, out float bottom, out float right)
		{
			float[] crop = Menu(projectData, menuId).BackgroundCrop;
			top = crop[0];
			left = crop[1];
			bottom = crop[2];
			right = crop[3];
		}

		public void SetMenuBackgroundCropMode(object projectData, int menuId, int crop)
		{
			Menu(projectData, menuId).BackgroundCropMode = crop;
		}

		public void SetMenuBackgroundAudio(object projectData, int menuId, string audioPath, double inPoint, double outPoint)
		{
			Menu(projectData, menuId).BackgroundAudio = audioPath;
		}

		public void RemoveMenuBackgroundMusic(object projectData, int menuId)
		{
			Menu(projectData, menuId).BackgroundAudio = null;
		}

		public int IsMenuBackgroundMusicExist(object projectData, int menuId)
		{
			return Menu(projectData, menuId).BackgroundAudio != null ? 1 : 0;
		}

		/// <summary>A video background without a separate music file plays its own sound.</summary>
		public int IsBackgroundUseNativeAudio(object projectData, int menuId)
		{
			return Menu(projectData, menuId).BackgroundAudio == null && IsMenuBackgroundVideofile(projectData, menuId) != 0 ? 1 : 0;
		}

		public void SetMenuBackgroundAudioFadeEnable(object projectData, int menuId, int enable)
		{
			Menu(projectData, menuId).BackgroundAudioFadeEnable = enable;
		}

		public int GetMenuBackgroundAudioFadeEnable(object projectData, int menuId)
		{
			return Menu(projectData, menuId).BackgroundAudioFadeEnable;
		}

		public void SetMenuBackgroundAudioVolume(object projectData, int menuId, double volume)
		{
			Menu(projectData, menuId).BackgroundAudioVolume = volume;
		}

		public double GetMenuBackgroundAudioVolume(object projectData, int menuId)
		{
			return Menu(projectData, menuId).BackgroundAudioVolume;
		}
	}
}
