// Stands in for the DSProjectUtilitiesCOMLib COM library (the disc-authoring engine's project utilities): projects, titles, menus and the buttons that link them; the jobs that end by a message to the main window post it there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using DSProjectData;
using MyDVDUtility;

namespace DSProjectUtilitiesCOMLib
{
	public partial class CDSProjectUtilitiesProxyClass
	{
		private const uint ButtonNext = 0x01;
		private const uint ButtonChapterIndex = 0x10;
		private const uint TitleIntro = 0x02;
		private const int DefaultMaxButtons = 6;

		private static bool _maintainButtonAspectRatio = true;
		private static bool _defaultForNewProject;
		private static bool _isNTSCStandard = true;

		/// <summary>No video user interface to skin here.</summary>
		public void InitVideoUISkin()
		{
		}

		private int _mainWindow;

		[DllImport("user32.dll")]
		private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

		/// <summary>The engine's job messages go to this window.</summary>
		public void SetMainWindowHWND(int hwnd)
		{
			_mainWindow = hwnd;
		}

		/// <summary>
		/// Tells the main window, once it has been given, that a job has ended; a project made is handed
		/// over as its IUnknown in lParam, whose reference the receiver releases.
		/// </summary>
		private void PostJobDone(MyDVDUtilityEvents message, object project = null)
		{
			if (_mainWindow == 0)
				return;
			IntPtr lParam = project == null ? IntPtr.Zero : Marshal.GetIUnknownForObject(project);
			PostMessage(new IntPtr(_mainWindow), (uint)message, IntPtr.Zero, lParam);
		}

		/// <summary>
		/// The menu type and aspect ratio asked for are the main menu's; the project keeps the 16:9 of a
		/// new project and takes the first 16:9 theme installed beside the engine, by name.
		/// </summary>
		public object NewProject(int discFormat, int menuType, int flags, int aspectRatio)
		{
			CDSProjectDataClass project = new CDSProjectDataClass();
			project.DiscFormat = (DiscFormat)discFormat;
			project.TVStandard = _isNTSCStandard ? TVStandard.NTSC : TVStandard.PAL;
			DSMenu root = project.AddMenu();
			root.Tag = MenuMain;
			root.AspectRatio = (AspectRatio)aspectRatio;
			string themes = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "Content", "DVD", "16x9", "Themes");
			string theme = Directory.Exists(themes) ? Directory.GetFiles(themes, "*.dmsd").OrderBy(f => f, StringComparer.OrdinalIgnoreCase).FirstOrDefault() : null;
			if (theme != null)
				ApplyTheme(project, theme);
			PostJobDone(MyDVDUtilityEvents.evtNewProjectFromDataObjIUnknown, project);
			return project;
		}

		public object OpenProject(string path, int async)
		{
			CDSProjectDataClass project = new CDSProjectDataClass();
			ProjectFile.Load(project, path);
			if (async != 0)
				PostJobDone(MyDVDUtilityEvents.evtNewProjectCompletedFromFileIUnknown, project);
			return project;
		}

		public void SaveProject(object projectData, string path)
		{
			ProjectFile.Save(Project(projectData), path);
			PostJobDone(MyDVDUtilityEvents.evtSaveProjectCompleted);
		}

		public void SaveProjectSync(object projectData, string path)
		{
			ProjectFile.Save(Project(projectData), path);
		}

		public void GetProjectConfig(out bool maintainButtonAspectRatio, out bool defaultForNewProject, out bool isNTSCStandard)
		{
			maintainButtonAspectRatio = _maintainButtonAspectRatio;
			defaultForNewProject = _defaultForNewProject;
			isNTSCStandard = _isNTSCStandard;
		}

		public void PutProjectConfig(bool maintainButtonAspectRatio, bool defaultForNewProject, bool isNTSCStandard)
		{
			_maintainButtonAspectRatio = maintainButtonAspectRatio;
			_defaultForNewProject = defaultForNewProject;
			_isNTSCStandard = isNTSCStandard;
		}

		public object FindByID(object projectData, int id)
		{
			return Project(projectData).FindByID(id);
		}

		/// <summary>A file that is no video, audio or picture is refused, as the engine refuses what it can't decode.</summary>
		public object AddTitle(object projectData, string fileName, int flags)
		{
			if (IsMediaFileValid(fileName) == 0)
				throw new COMException("Not a media file: " + fileName);
			DSTitle title = Project(projectData).AddTitle(fileName);
			title.Label = Path.GetFileNameWithoutExtension(fileName);
			return title;
		}

		public void RemoveTitle(object projectData, int titleId)
		{
			CDSProjectDataClass project = Project(projectData);
			project.RemoveTitle(titleId);
			foreach (DSMenu menu in project.Menus)
				menu.Elements.RemoveAll(e => e is DSMenuButton && ((DSMenuButton)e).LinkedObject is DSTitle && ((DSTitle)((DSMenuButton)e).LinkedObject).ID == titleId);
			project.Menus.RemoveAll(m => m.ChapterTitle != null && m.ChapterTitle.ID == titleId);
		}

		public void AddIntro(object projectData, string path)
		{
			RemoveIntro(projectData);
			DSTitle intro = (DSTitle)AddTitle(projectData, path, 0);
			intro.Tag = TitleIntro;
		}

		public void RemoveIntro(object projectData)
		{
			foreach (DSTitle intro in Project(projectData).Titles.Where(t => t.Tag == TitleIntro).ToList())
				RemoveTitle(projectData, intro.ID);
		}

		public void SetDisplayName(object dsObject, string name)
		{
			if (dsObject is DSTitle)
				((DSTitle)dsObject).Label = name;
			if (dsObject is DSMenu)
				((DSMenu)dsObject).Label = name;
			DSMenuText text = GetTextElementOnMenuOrButton(dsObject) as DSMenuText;
			if (text != null)
				text.String = name;
		}

		/// <summary>A button's bound text, or a menu's first text of its own.</summary>
		public object GetTextElementOnMenuOrButton(object dsObject)
		{
			if (dsObject is DSMenuButton)
				return ((DSMenuButton)dsObject).BindText;
			if (dsObject is DSMenu)
				return ((DSMenu)dsObject).Elements.OfType<DSMenuText>().FirstOrDefault(t => t.TextType == TextType.TEXT_TYPE_STAND_ALONE);
			return null;
		}

		public object AddMenu(object projectData, uint menuType, uint templateId)
		{
			DSMenu menu = Project(projectData).AddMenu();
			menu.Tag = menuType;
			return menu;
		}

		public object CreateRootMenu(object projectData, int discFormat)
		{
			CDSProjectDataClass project = Project(projectData);
			DSMenu root = project.AddMenu();
			root.Tag = MenuMain;
			project.Menus.Remove(root);
			project.Menus.Insert(0, root);
			foreach (DSTitle title in project.Titles.Where(t => t.Tag != TitleIntro))
			{
				object unused;
				AddLinkButton(root, title, 1, out unused);
			}
			return root;
		}

		public void DeleteRootMenu(object rootMenu)
		{
			DSMenu root = (DSMenu)rootMenu;
			root.Elements.Clear();
			root.Groups.Clear();
		}

		private static DSMenuButton NewButton(DSMenu menu, uint tag, object target)
		{
			DSMenuButton button = new DSMenuButton(menu.Project.NewID());
			button.Tag = tag;
			button.LinkedObject = target;
			string label = target is DSTitle ? ((DSTitle)target).Label : target is DSMenu ? ((DSMenu)target).Label : null;
			button.BindText = new DSMenuText(menu.Project.NewID(), label ?? string.Empty);
			button.BindText.TextType = TextType.TEXT_TYPE_BUTTON;
			menu.Elements.Add(button);
			return button;
		}

		/// <summary>
		/// A full menu gets, when asked, a next button to a new submenu, and the new button goes there.
		/// </summary>
		public object AddLinkButton(object menu, object target, int autoCreateSubMenu, out object subMenuButton)
		{
			DSMenu dsMenu = (DSMenu)menu;
			subMenuButton = null;
			if (autoCreateSubMenu != 0 && CountLinkButtons(dsMenu) >= GetMaxButtonsCount(dsMenu))
			{
				DSMenuButton nextButton = dsMenu.Buttons.FirstOrDefault(b => (b.Tag & ButtonNext) != 0 && b.LinkedObject is DSMenu);
				if (nextButton == null)
				{
					DSMenu next = (DSMenu)AddMenu(dsMenu.Project, MenuMain, 0xffffffff);
					next.Label = dsMenu.Label;
					nextButton = NewButton(dsMenu, ButtonNext, next);
				}
				object deeper;
				object button = AddLinkButton(nextButton.LinkedObject, target, autoCreateSubMenu, out deeper);
				subMenuButton = deeper ?? nextButton;
				return button;
			}
			return NewButton(dsMenu, ButtonCommand, target);
		}

		public object LinkSubMenu(object subMenu, object parentMenu, int autoCreateSubMenu, out object subMenuButton)
		{
			return AddLinkButton(parentMenu, subMenu, autoCreateSubMenu, out subMenuButton);
		}

		private static int CountLinkButtons(DSMenu menu)
		{
			return menu.Buttons.Count(b => b.Tag == ButtonCommand || b.Tag == ButtonChapterIndex);
		}

		public object RemoveButton(object projectData, object menu, object button)
		{
			((DSMenu)menu).Elements.Remove((DSMenuElement)button);
			return button;
		}

		public void DeleteButton(object projectData, object button)
		{
			foreach (DSMenu menu in Project(projectData).Menus)
				menu.Elements.Remove((DSMenuElement)button);
		}

		public object GetAllButtons(object menu)
		{
			return ((DSMenu)menu).Buttons.ToList();
		}

		public object GetCommandButtons(object menu)
		{
			return ((DSMenu)menu).Buttons.Where(b => (b.Tag & ButtonNav) == 0).ToList();
		}

		public object GetLinkedTitle(object button)
		{
			DSMenuButton menuButton = button as DSMenuButton;
			return menuButton == null ? null : menuButton.LinkedObject as DSTitle;
		}

		/// <summary>The title of the chapter menu a button links to, or the title a chapter button plays.</summary>
		public object GetLinkedChapterTitle(object projectData, object button)
		{
			DSMenu menu = GetLinkedMenu(button) as DSMenu;
			if (menu != null)
				return menu.ChapterTitle;
			DSMenuButton menuButton = button as DSMenuButton;
			return menuButton != null && menuButton.Tag == ButtonChapterIndex ? menuButton.LinkedObject : null;
		}

		public int GetMaxButtonsCount(object menu)
		{
			DSMenu dsMenu = (DSMenu)menu;
			int slots = dsMenu.LayoutRows * dsMenu.LayoutColumns;
			return slots > 0 ? slots : DefaultMaxButtons;
		}

		/// <summary>Puts the menu's link buttons on a grid of its rows and columns, in order, in model units.</summary>
		public void LayoutArrangeButtons(object menu, bool keepPositions)
		{
			DSMenu dsMenu = menu as DSMenu;
			if (dsMenu == null)
				return;
			List<DSMenuButton> buttons = dsMenu.Buttons.Where(b => b.Tag == ButtonCommand || b.Tag == ButtonChapterIndex).ToList();
			int columns = dsMenu.LayoutColumns > 0 ? dsMenu.LayoutColumns : 3;
			int rows = Math.Max(1, (buttons.Count + columns - 1) / columns);
			for (int i = 0; i < buttons.Count; i++)
			{
				float width = 1.0f / columns, height = 1.0f / rows;
				buttons[i].SetPosition((i % columns) * width, (i / columns) * height);
				buttons[i].SetWidthHeight(width * 0.8f, height * 0.8f);
			}
		}

		public void AllowTextOnButton(object button, out bool allowed)
		{
			allowed = button is DSMenuButton && ((DSMenuButton)button).BindText != null;
		}

		public object MakeChapterMenuBtn(object projectData, int titleButtonId)
		{
			object button = MakeChapterMenu(projectData, titleButtonId);
			PostJobDone(MyDVDUtilityEvents.evtMakeAChapterMenuDone);
			return button;
		}

		/// <summary>Makes the chapter menu of the title a button plays: one chapter button a marker, and a button to it beside the title's.</summary>
		private object MakeChapterMenu(object projectData, int titleButtonId)
		{
			CDSProjectDataClass project = Project(projectData);
			DSMenuButton titleButton = project.FindByID(titleButtonId) as DSMenuButton;
			DSTitle title = titleButton == null ? null : titleButton.LinkedObject as DSTitle;
			if (title == null)
				return null;
			RemoveChapterMenus(projectData, null, title.ID);
			DSMenu chapterMenu = (DSMenu)AddMenu(projectData, MenuChapter, 0xffffffff);
			chapterMenu.ChapterTitle = title;
			chapterMenu.Label = title.Label;
			foreach (SbdDataLib.tagMarker marker in title.Production.Markers)
				NewButton(chapterMenu, ButtonChapterIndex, title).BindText.String = TimeSpan.FromSeconds(marker.fTime).ToString(@"hh\:mm\:ss");
			LayoutArrangeButtons(chapterMenu, false);
			DSMenu owner = project.Menus.First(m => m.Elements.Contains(titleButton));
			return NewButton(owner, ButtonCommand, chapterMenu);
		}

		public void RemoveChapterMenus(object projectData, object menu, int titleId)
		{
			CDSProjectDataClass project = Project(projectData);
			List<DSMenu> chapterMenus = project.Menus.Where(m => m.ChapterTitle != null && m.ChapterTitle.ID == titleId).ToList();
			foreach (DSMenu owner in project.Menus)
				owner.Elements.RemoveAll(e => e is DSMenuButton && chapterMenus.Contains(((DSMenuButton)e).LinkedObject as DSMenu));
			project.Menus.RemoveAll(chapterMenus.Contains);
		}

		/// <summary>No renderer here: chapter buttons have no thumbnail file.</summary>
		public string GetChapterButtonThumbnail(object projectData, object button)
		{
			return string.Empty;
		}

		/// <summary>No decoder here: a picture is its own thumbnail, a video has none.</summary>
		public string GetThumbnail(double position, string path)
		{
			return IsStillImage(path) != 0 ? path : string.Empty;
		}

		/// <summary>The shape of a picture; videos are taken as 16:9 (no decoder here).</summary>
		public double GetVideoAspectRatio(string path)
		{
			DSMenuOverlay probe = new DSMenuOverlay(0, path, OverlayHighlight.OVERLAY_STATE_NONE, SourceTypes.SOURCE_TYPE_DEFAULT);
			int width, height;
			probe.TryGetSourceMediaSize(out width, out height);
			return width > 0 && height > 0 ? (double)width / height : 16.0 / 9.0;
		}

		public string GetMenuBackgroundAudio(object projectData, int menuId)
		{
			return Menu(projectData, menuId).BackgroundAudio;
		}

		public void ApplyThemeToProject(object projectData, string themePath)
		{
			ApplyTheme(Project(projectData), themePath);
			PostJobDone(MyDVDUtilityEvents.evtApplyThemeCompleted);
		}

		private void ApplyTheme(CDSProjectDataClass project, string themePath)
		{
			project.ThemeSource = themePath;
			foreach (DSMenu menu in project.Menus)
				ApplyThemeToMenu(menu, themePath);
		}

		public void ApplyThemeToMenu(object projectData, object menu, string themePath)
		{
			ApplyThemeToMenu((DSMenu)menu, themePath);
			PostJobDone(MyDVDUtilityEvents.evtApplyThemeOnMenuCompleted);
		}

		/// <summary>The theme's menu of the same kind gives the menu its background and button slots.</summary>
		private void ApplyThemeToMenu(DSMenu dsMenu, string themePath)
		{
			CDSProjectDataClass theme = new CDSProjectDataClass();
			ProjectFile.Load(theme, themePath);
			DSMenu source = (dsMenu.Tag & MenuChapter) != 0 ? (DSMenu)GetChapterTemplateMenu(theme) : (DSMenu)GetMainTemplateMenu(theme);
			if (source == null)
				return;
			dsMenu.Background = source.Background;
			dsMenu.BackgroundAudio = source.BackgroundAudio;
			dsMenu.ButtonPosition = source.ButtonPosition;
			dsMenu.LayoutRows = source.LayoutRows;
			dsMenu.LayoutColumns = source.LayoutColumns;
		}

		public void ApplyStyleToAllButtons(object projectData, string stylePath)
		{
			DSMenuButton style = (DSMenuButton)GetButtonFromXml(stylePath);
			foreach (DSMenuButton button in Project(projectData).Menus.SelectMany(m => m.Buttons))
			{
				button.Overlays.Clear();
				foreach (DSMenuOverlay overlay in style.Overlays)
					button.Overlays.Add(new DSMenuOverlay(Project(projectData).NewID(), overlay.Source, overlay.Highlight, overlay.SourceType));
			}
		}

		/// <summary>No renderer: motion menus are not made here.</summary>
		public void MakeAllMotion(object projectData, bool enable)
		{
		}

		/// <summary>No renderer: menu productions are not made here.</summary>
		public void ResolveMenuProduction(object menu, bool force)
		{
		}

		/// <summary>No renderer: menu productions are not made here; the menu tree may be read again.</summary>
		public void ResolveMenusProduction(object projectData, int[] menuIds, bool force)
		{
			PostJobDone(MyDVDUtilityEvents.evtSyncTreeReloadNowPlz);
		}

		/// <summary>No audio output here.</summary>
		public void SetAudioLevel(object projectData, double volume)
		{
		}

		public void SaveTheme(object projectData, string themePathWithoutExtension)
		{
			ProjectFile.Save(Project(projectData), themePathWithoutExtension + ".dmsd");
		}

		/// <summary>A production of one file, holding its markers; no decoder here.</summary>
		public object CreateVideoProduction(string path)
		{
			return IsMediaFileValid(path) != 0 ? new SbdDataLib.SbdProduction() : null;
		}

		public object CreateAudioProduction(string path, string backgroundPicture)
		{
			return CreateVideoProduction(path);
		}

		/// <summary>No decoder here: a production's length is not known.</summary>
		public double GetProductionDuration(object production)
		{
			return 0;
		}
	}
}
