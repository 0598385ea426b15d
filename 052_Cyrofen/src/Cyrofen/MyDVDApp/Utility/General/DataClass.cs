using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.IO;
using System.Xml;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;

namespace Cyrofen.MyDVDApp.Utility.General
{
    /// <summary>
    /// Represent a theme item 
    /// </summary>
    public sealed class UEDVDThemeItem : BindableBase
    {
        //backing fields of property defined below
        private string _ThemeTitle;
        private string _ThemeThumbnailPath;
        private ImageSource _ThemeThumbnail;
        private string _MainMenuTitle;
        private ImageSource _MainMenuThumbnail;
        private string _MainMenuThumbnailPath;
        private string _ChapterTitle;
        private ImageSource _ChapterThumbnail;
        private string _ChapterThumbnailPath;
        private string _ThemeMotionPath;
        private string _ChapterMotionPath;
        private string _ThemeStyleName;
        private bool _bIsSelected;
        private bool _bIsExpaned;
        private const string _strNoMneu = "NoMenu";
        private const string _strDefaultTemplate = "New Template";

        private Visibility _ApplyAndPreviewVisibility;

        private UEDVDThemeItemKind _SelectedChapterOrMenu = UEDVDThemeItemKind.Unknown;

        public UEDVDThemeItem()
        {
            MainMenuTitle = "Main";
            ChapterTitle = "Chapter";
            _bIsExpaned = false;
            ThemeStyle = UEThemeStyle.SDTheme;
            Is16x9Theme = false;
        }

        /// <summary>
        /// Theme title, return a string, current not used
        /// </summary>
        public string ThemeTitle
        {
            get
            {
                return _ThemeTitle;
            }
            set
            {
                SetProperty(ref _ThemeTitle, value, "ThemeTitle");
            }
        }

        /// <summary>
        /// Path for theme main menu thumbnail (not used so far)
        /// </summary>
        public string ThemeThumbnailPath
        {
            get
            {
                return _ThemeThumbnailPath;
            }
            set
            {
                SetProperty(ref _ThemeThumbnailPath, value, "ThemeThumbnailPath");
            }
        }

        /// <summary>
        /// Return a ImageSource representing a theme thumbnail
        /// </summary>
        public ImageSource ThemeThumbnail
        {
            get
            {
                return _ThemeThumbnail;
            }
            // Setting the theme thumbnail also replaces MainMenuThumbnail, so the main menu
            // preview always follows the last theme thumbnail that was assigned.
            set
            {
                SetProperty(ref _ThemeThumbnail, value, "ThemeThumbnail");
                //show main menu thumbnail on Theme
                MainMenuThumbnail = value;
            }
        }

        /// <summary>
        /// Theme main menu title, will be representing menu "Main" title in themed button
        /// </summary>
        public string MainMenuTitle
        {
            get
            {
                return _MainMenuTitle;
            }
            set
            {
                SetProperty(ref _MainMenuTitle, value, "MainMenuTitle");
            }
        }

        /// <summary>
        /// theme main menu thumbnail, will be representing menu button's "Main" thumbnail in themed button
        /// </summary>
        public ImageSource MainMenuThumbnail
        {
            get
            {
                return _MainMenuThumbnail;
            }
            set
            {
                SetProperty(ref _MainMenuThumbnail, value, "MainMenuThumbnail");

            }
        }

        /// <summary>
        /// path of main menu thumbnail, will not used anymore
        /// </summary>
        public string MainMenuThumbnailPath
        {
            get
            {
                return _MainMenuThumbnailPath;
            }
            set
            {
                SetProperty(ref _MainMenuThumbnailPath, value, "MainMenuThumbnailPath");
            }
        }

        /// <summary>
        /// theme chapter title, will be return "Chapter" in theme controler's "Chapter" tab
        /// </summary>
        public string ChapterTitle
        {
            get
            {
                return _ChapterTitle;
            }
            set
            {
                SetProperty(ref _ChapterTitle, value, "ChapterTitle");
            }
        }

        /// <summary>
        /// theme chapter thumbnail
        /// </summary>
        public ImageSource ChapterThumbnail
        {
            get
            {
                return _ChapterThumbnail;
            }
            set
            {
                SetProperty(ref _ChapterThumbnail, value, "ChapterThumbnail");
            }
        }

        /// <summary>
        /// theme chapter thumbnail path, will be not used anymore
        /// </summary>
        public string ChapterThumbnailPath
        {
            get
            {
                return _ChapterThumbnailPath;
            }
            set
            {
                SetProperty(ref _ChapterThumbnailPath, value, "ChapterThumbnailPath");
            }
        }

        /// <summary>
        /// Theme main menu motion backgournd file path
        /// </summary>
        public string MenuMotionPath
        {
            get
            {
                return _ThemeMotionPath;
            }
            // This raises change notification under the name "ThemeMotionPath", not
            // "MenuMotionPath", so a binding to MenuMotionPath is not told when the value changes.
            set
            {
                SetProperty(ref _ThemeMotionPath, value, "ThemeMotionPath");
            }
        }

        /// <summary>
        /// Theme chapter moion background file path
        /// </summary>
        public string ChapterMotionPath
        {
            get
            {
                return _ChapterMotionPath;
            }
            set
            {
                SetProperty(ref _ChapterMotionPath, value, "ChapterMotionPath");
            }
        }

        /// <summary>
        /// Theme style name, i.e: themes\dvd\16x9\Argyle Lime.dmsd
        /// </summary>
        public string ThemeStyleName
        {
            get
            {
                return _ThemeStyleName;
            }
            // The setter does not raise a property change. Every set re-derives title, style,
            // aspect, thumbnails and motion paths from disk, so the value must be a non-null path
            // to an existing theme file.
            set
            {
                _ThemeStyleName = value;
                SetThemeItemValue(value);
            }
        }
        /// <summary>
        /// Theme key name, extracted from ThemeStyleName, i.e: Argyle lime
        /// </summary>
        public string ThemeKeyName
        {
            get
            {
                if (!String.IsNullOrEmpty(ThemeStyleName))
                {
                    return Path.GetFileNameWithoutExtension(ThemeStyleName);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// is theme selected
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _bIsSelected;
            }

            // The Apply and Preview buttons are hidden only while the NoMenu theme is selected.
            // Any other assignment, including deselecting, shows them again.
            set
            {
                SetProperty(ref _bIsSelected, value, "IsSelected");
                if (value && IsNoMenuThem())
                {
                    ApplyAndPreviewVisibility = Visibility.Hidden;
                }
                else
                {
                    ApplyAndPreviewVisibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// is theme expaned in the child widindow
        /// </summary>
        public bool IsExpaned
        {
            get
            {
                return _bIsExpaned;
            }

            set
            {
                SetProperty(ref _bIsExpaned, value, "IsExpaned");
            }
        }

        /// <summary>
        /// which kind of theme item selected (chapter element or menu element)
        /// </summary>
        public UEDVDThemeItemKind SelectedChapterOrMenu
        {
            get
            {
                return _SelectedChapterOrMenu;
            }
            set
            {
                _SelectedChapterOrMenu = value;
            }
        }

        /// <summary>
        /// SD or HD theme
        /// </summary>
        public UEThemeStyle ThemeStyle
        {
            get;
            private set;
        }

        /// <summary>
        /// 16x9 or 4x3 theme
        /// </summary>
        public bool Is16x9Theme
        {
            get;
            private set;
        }

        /// <summary>
        /// is this theme customized by User
        /// </summary>
        public bool IsCustomize
        {
            get;
            private set;
        }

        /// <summary>
        /// Check if it is a special "No Menu" theme
        /// </summary>
        /// <returns></returns>
        public bool IsNoMenuThem()
        {
            return this.ThemeKeyName.ToLower().Equals(_strNoMneu.ToLower());
        }

        /// <summary>
        /// True when the key name equals "New Template", ignoring case. The loader pulls this item
        /// out of the sorted list and places it first among the built-in themes.
        /// </summary>
        public bool IsDefaultTemplate()
        {
            return this.ThemeKeyName.ToLower().Equals(_strDefaultTemplate.ToLower());
        }
        /// <summary>
        /// Main theme menu thumbnail width
        /// </summary>
        public int MainMenuThumbnailWidth
        {
            // The NoMenu theme has no chapter thumbnail, which is collapsed for it, so its main
            // preview is drawn wider: 320 instead of 144.
            get
            {
                if (IsNoMenuThem())
                    return 320;
                return 144;
            }
        }

        /// <summary>
        /// Main theme menu thumbnail visibility
        /// </summary>
        public Visibility ChapterThumbnailVisibility
        {
            get
            {
                if (IsNoMenuThem())
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }

            }
        }

        /// <summary>
        /// Preview abd Apply button visibility, Nomenu dosen't have Preview and Apply button
        /// </summary>
        public Visibility ApplyAndPreviewVisibility
        {
            get
            {
                return _ApplyAndPreviewVisibility;
            }
            set
            {
                SetProperty(ref _ApplyAndPreviewVisibility, value, "ApplyAndPreviewVisibility");
            }
        }


        /// <summary>
        /// update theme item according to the new theme file name
        /// </summary>
        /// <param name="themePath"></param>
        private void ComposeMotionFileNames(string themePath)
        {
            //find new motion names
            string strMotionBase = themePath.Replace("DVD\\16x9\\Themes", "Video");
            if (Path.HasExtension(strMotionBase))
            {
                strMotionBase = Path.ChangeExtension(strMotionBase, "");
                //remove "." in the end, as no file extension
                //remove "hd_" in the end
                //2010-12-30: no hd_ prefix ever since IMT 16949
                strMotionBase = Path.Combine(Path.GetDirectoryName(strMotionBase),
                    Path.GetFileNameWithoutExtension(strMotionBase).Replace(".", "").Replace("hd_", ""));
            }

            if (File.Exists(strMotionBase + "_chapter.wmv"))
            {
                ChapterMotionPath = strMotionBase + "_chapter.wmv";
            }

            if (File.Exists(strMotionBase + "_main.wmv"))
            {
                MenuMotionPath = strMotionBase + "_main.wmv";
            }

            // The .mpg check runs last, so a single .mpg overrides both WMV files and is used for
            // the menu and the chapter alike.
            if (File.Exists(strMotionBase + ".mpg"))
            {
                ChapterMotionPath = strMotionBase + ".mpg";
                MenuMotionPath = strMotionBase + ".mpg";
            }
        }

        /// <summary>
        /// update current object's property according to it's ThemeStyleName property
        /// </summary>
        /// <param name="themePath"></param>
        private void SetThemeItemValue(string themePath)
        {
            // The flag is cleared first, so a re-assigned ThemeStyleName never keeps an earlier
            // customized state.
            IsCustomize = false;

            // A user theme is recognized only because its path contains the Documents folder. Any
            // built-in theme installed under that folder would also be taken as a user theme.
            if (themePath.Contains(CUSTOM_THEMES_ROOT_FOLDER))
            {
                Is16x9Theme = true; //user theme must be 16x9
                IsCustomize = true;
                ThemeTitle = Path.GetFileNameWithoutExtension(themePath);               

                ThemeStyle = UEThemeStyle.HDTheme; //user theme must be HD theme

                //update theme main menu thumbnail path
                string strThumb = Path.Combine(Path.GetDirectoryName(themePath),
                    ThemeTitle + "_mainm.png");
                if (File.Exists(strThumb))
                {
                    MainMenuThumbnailPath = strThumb;
                    //copy the main menu path as the theme thumbnail path so far
                    ThemeThumbnailPath = strThumb;
                }

                //update chapter thumbnail path
                strThumb = Path.Combine(Path.GetDirectoryName(themePath),
                    ThemeTitle + "_chapm.png");
                if (File.Exists(strThumb))
                    ChapterThumbnailPath = strThumb;

                ComposeMotionFileNames(themePath);
                // The return skips the localized name lookup and the "hd_" check. A user theme's
                // title is always its file name.
                return;
            }

            const string strCheckSignForFileHdLongOnly = "hd_";

            
            //step1: use file name and directory to generate Theme properties below
            string strThemeFileExt = Path.GetFileNameWithoutExtension(themePath);
            //remove path " .._Action\1206_Argyle Lime.dmsd", only 1206_Argyle Lime are left as a key value to load thumbnails from langaguge dependent files
            string strThemeDir = Path.GetDirectoryName(themePath);
            //judging if it's a 16x9 theme by upper path
            bool bIs16x9 = !(themePath.IndexOf("4x3") >= 0);
            Is16x9Theme = bIs16x9;
            // new theme design after MyDVD 2011.
            // used langauge dependent file to store the theme name instead of file name as prefix. (UX, 2011.7.29)
            string strThemeName = ThemeContainer.GetThemeNameFromThemeFile(themePath);
            // When the theme file is missing, GetThemeNameFromThemeFile returns empty and the code
            // falls back to the file name. A file that exists but does not parse throws out of
            // this setter.
            if (!string.IsNullOrEmpty(strThemeName))
            {
                string themeLabel = strThemeName; // theme name tag format as "Shared::ThemeName_TT_xxxx"

                XmlElement elmt = ThemeContainer.GetThemeLocalizedNodeByKey(themeLabel);
                if (elmt != null)
                {
                    for (var node = elmt.FirstChild; node != null; node = node.NextSibling)
                    {
                        // This assumes every element child carries a "name" attribute. A child
                        // without one throws a NullReferenceException.
                        if (node.NodeType == XmlNodeType.Element && node.Attributes["name"].Value == "ThemeName")
                        {
                            ThemeTitle = node.InnerText;
                            break;
                        }
                    }
                }

            }

            // ThemeTitle is not reset before this point. If the item already had a title and the
            // localized lookup fails, the old title is kept. For example, "hd_c10_Argyle_Lime"
            // becomes "Argyle Lime".
            if (String.IsNullOrEmpty(ThemeTitle))
            {
                ThemeTitle = strThemeFileExt.Replace(strCheckSignForFileHdLongOnly,
                    "").Replace("c10_", "").Replace("c11_", "").Replace("c12_", "").Replace("c13_", "").Replace("A1_", "").Replace("_", " ");
            }

            // HD is only possible for 16:9 files whose names contain "hd_". Everything else keeps
            // the constructor default of SD.
            if (bIs16x9) //for 16x9, check if hd_ exists
            {
                int nFind = strThemeFileExt.IndexOf(strCheckSignForFileHdLongOnly);
                if (nFind >= 0)
                {
                    ThemeStyle = UEThemeStyle.HDTheme;
                }
            }

            // Only PNG files whose names start with the theme file name and an underscore are
            // considered. Which file wins when several match depends on the order in which they
            // are enumerated.
            string strFindThumbnailPatten = String.Format("{0}_*.png", strThemeFileExt);
            string[] lstThumbnails = Directory.GetFiles(strThemeDir,
                strFindThumbnailPatten);
            foreach (string strFileName in lstThumbnails)
            {
                if (strFileName.IndexOf("_mainm.")>0)
                {
                    MainMenuThumbnailPath = strFileName;
                    ThemeThumbnailPath = strFileName;
                }
                else if (strFileName.IndexOf("_chapm.") > 0)
                {
                    ChapterThumbnailPath = strFileName;
                }

                // Stops scanning as soon as both the main and the chapter thumbnails have been
                // found.
                if (!String.IsNullOrEmpty(MainMenuThumbnailPath) &&
                    !String.IsNullOrEmpty(ThemeThumbnailPath) && !String.IsNullOrEmpty(ChapterThumbnailPath))
                {
                    break;
                }
            }

            // find motion file
            ComposeMotionFileNames(themePath);

        }

        static string CUSTOM_THEMES_ROOT_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
    }

    /// <summary>
    /// themes list held by app global theme container
    /// </summary>
    public sealed class ThemeContainer
    {
        private static ObservableCollection<UEDVDThemeItem> _themes4x3;
        private static ObservableCollection<UEDVDThemeItem> _themes16x9;
        private static XmlDocument __localStringTable;

        /// <summary>
        /// Load(or refresh) all built-in and imported themes 
        /// </summary>
        /// <param name="appRootPath"></param>
        /// <param name="is16x9"></param>
        private static async Task<ObservableCollection<UEDVDThemeItem>> LoadTheme(string appRootPath, string customThemesFolderName, bool is16x9 = true)
        {
            ObservableCollection<UEDVDThemeItem> themes = _themes16x9;
            if (!is16x9)
            {
                themes = _themes4x3;
            }

            SortedSet<UEDVDThemeItem> rst;
            SortedSet<UEDVDThemeItem> userImportedRst;

            if (themes ==null)
            {
                // Items are ordered by ByAlpha, so SortedSet drops any item whose title equals one
                // already present. Two themes with the same title keep only the first one that was
                // added.
                rst = new SortedSet<UEDVDThemeItem>(new ByAlpha());
                userImportedRst = new SortedSet<UEDVDThemeItem>(new ByAlpha());
            }
            else
            {
                return themes;
            }
            //load built-in 4x3 or 16x9 themes
            // find roo foler

            var instdir = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Valletra\MYDVD\MyDVD\Paths");
            string rootPath = appRootPath;

            //---for debugging: read the read path from it
            if ((instdir != null) && (instdir.GetValue("AlternateContent") != null))
            {
                rootPath = instdir.GetValue("AlternateContent") as string;
                rootPath = rootPath.Substring(0, rootPath.LastIndexOf("Content", StringComparison.CurrentCultureIgnoreCase));
            }
            else
            {
                if (!string.IsNullOrEmpty(customThemesFolderName))
                {
                    //先加载 用户自定义theme
                    if (Directory.Exists(Path.Combine(CUSTOM_THEMES_ROOT_FOLDER, customThemesFolderName)))
                    {
                        var dirIt = Directory.EnumerateDirectories(Path.Combine(CUSTOM_THEMES_ROOT_FOLDER, customThemesFolderName)).GetEnumerator();
                        while (dirIt.MoveNext())
                        {
                            // An imported theme must live in a folder named after itself, as in
                            // Folder\Name\Name.dmsd.
                            string newTheme = Path.Combine(dirIt.Current, Path.GetFileName(dirIt.Current)) + ".dmsd";
                            if (File.Exists(newTheme))
                            {
                                if (ValidateThemeDirectory(dirIt.Current)) userImportedRst.Add(new UEDVDThemeItem() { ThemeStyleName = newTheme });
                            }
                        }
                    }
                }
            }

            string strPath = UtilityFunction.CominbeDVDThemePathFromAppRoot(rootPath, is16x9, null);
            // The string table has to be loaded before any built-in item is created, because
            // setting ThemeStyleName looks up localized names through it.
            LoadLocalizedStringTable(appRootPath);

            //load all dmsd in theme folder
            const string strThemeExt = @"*.dmsd";

            // string set which will skip when load theme
            // 4AE theme now have no any pre-render png, may have issue when loading, so skip this theme.
            string[] SKIPPED_THEME_NAMES = new string[] { @"4AE.dmsd" };

            var it = Directory.EnumerateFiles(strPath, strThemeExt).GetEnumerator();

            UEDVDThemeItem tiNoMenu = null; // No Menu theme
            UEDVDThemeItem tiDefaultTemplate = null; // Default Template Theme for SD templates
            while (it.MoveNext())
            {
                bool isSkippedTheme = false;
                foreach (string skippedTheme in SKIPPED_THEME_NAMES)
                {
                    if (it.Current.Contains(skippedTheme)) // found skipped theme name in current path, skip
                    {
                        isSkippedTheme = true;
                        break;
                    }
                }

                if (!isSkippedTheme)
                {
                    // Setting ThemeStyleName performs the disk probing. IsNoMenuThem and
                    // IsDefaultTemplate are valid only after that assignment.
                    UEDVDThemeItem ti = new UEDVDThemeItem() { ThemeStyleName = it.Current };
                    if (ti.IsNoMenuThem())
                    {
                        tiNoMenu = ti;
                    }
                    else if (ti.IsDefaultTemplate())
                    {
                        tiDefaultTemplate = ti;
                    }
                    else
                    {
                        rst.Add(ti);
                    }
                }
            }

            //order by themename ascending
            ObservableCollection<UEDVDThemeItem> rtc = new ObservableCollection<UEDVDThemeItem>(rst);
            // assuming no more than 2 non-customized items
            // add Default Template Theme into the 1st position
            if (tiDefaultTemplate != null)
            {
                rtc.Insert(0, tiDefaultTemplate);
            }

            ObservableCollection<UEDVDThemeItem> dstrtc = new ObservableCollection<UEDVDThemeItem>(userImportedRst);
            //合并是为了显示也排序, 但是AddNewTheme 没有排序
            foreach (UEDVDThemeItem item in rtc)
            {
                dstrtc.Add(item);
            }

            if (tiNoMenu != null)
            {
                // NoMenu is inserted last at index 0, so it always ends up ahead of user imports
                // and built-in themes.
                dstrtc.Insert(0, tiNoMenu);
            }

            // load thumbnails for thenes
            foreach (UEDVDThemeItem ti in dstrtc)
            {
                // File.Exists returns false for a null path, so items without a thumbnail are
                // skipped without error.
                if (File.Exists(ti.ThemeThumbnailPath))
                {
                    ti.ThemeThumbnail = await LoadImageSourceFromFile(ti.ThemeThumbnailPath);
                }

                if (File.Exists(ti.ChapterThumbnailPath))
                {
                    ti.ChapterThumbnail = await LoadImageSourceFromFile(ti.ChapterThumbnailPath);
                }
            }


            //replace global themes storage
            if (!is16x9)
            {
                _themes4x3 = new ObservableCollection<UEDVDThemeItem>(dstrtc);
            }
            else
            {
                _themes16x9 = new ObservableCollection<UEDVDThemeItem>(dstrtc);
            }

            return is16x9? _themes16x9 : _themes4x3;

        }

        /// <summary>
        ///验证 theme文件夹是否有效
        /// _chap.dmsm 章节 为线性动画
        /// _chapm.png 章节预览
        /// .dmsd 定义theme菜单
        /// _main.dmsm 目录线性动画
        /// _mainm.png 目录预览
        /// _thmbn.png 缩略图
        /// </summary>
        /// <param name="themeFolder"></param>
        private static bool ValidateThemeDirectory(string themeFolder)
        {
            string themeName = Path.GetFileNameWithoutExtension(themeFolder);

            if (!File.Exists(Path.Combine(themeFolder, themeName + ".dmsd")))
                return false;
            if (!File.Exists(Path.Combine(themeFolder, string.Format("{0}_chapm.png", themeName))))
                return false;
            if (!File.Exists(Path.Combine(themeFolder, string.Format("{0}_mainm.png", themeName))))
                return false;
            if (!File.Exists(Path.Combine(themeFolder, string.Format("{0}_thmbn.png", themeName))))
                return false;
            if (!File.Exists(Path.Combine(themeFolder, string.Format("{0}_main.dmsm", themeName))))
                return false;
            if (!File.Exists(Path.Combine(themeFolder, string.Format("{0}_chap.dmsm", themeName))))
                return false;

            return true;
        }

        /// <summary>
        /// Get all themes, asynchronously
        /// </summary>
        /// <param name="appRootPath"></param>
        /// <param name="customThemesFolderName"></param>
        /// <param name="is16x9"></param>
        /// <returns></returns>
        public static async Task<ICollectionView> GetHDThemesAsync(string appRootPath, string customThemesFolderName, bool is16x9 = true)
        {
            ObservableCollection<UEDVDThemeItem> lst = await LoadTheme(appRootPath, customThemesFolderName, is16x9);

            // GetDefaultView returns the shared default view of the cached list. This filter
            // therefore applies to every other user of that same collection, such as
            // RefreshAllThemesAsync.
            ICollectionView view = CollectionViewSource.GetDefaultView(lst);
            view.Filter = null; //first index
            view.Filter = (o) => ((o as UEDVDThemeItem).ThemeStyle == UEThemeStyle.HDTheme);
            return view;
        }

        /// <summary>
        /// 新增theme(import theme时加入) (未排序)
        /// </summary>
        /// <param name="themePath"></param>
        /// <param name="is16x9"></param>
        public static void AddNewTheme(string themePath, bool is16x9=true)
        {
            if (String.IsNullOrEmpty(themePath)) return;

            UEDVDThemeItem ti = new UEDVDThemeItem { ThemeStyleName = themePath };

            if (File.Exists(ti.ThemeThumbnailPath))
            {
                ti.ThemeThumbnail = LoadImageSourceFromFile(ti.ThemeThumbnailPath).Result; // use Result to wait untill get async method complete. refer to http://msdn.microsoft.com/en-us/library/system.threading.tasks.task.result.aspx
            }

            if (File.Exists(ti.ChapterThumbnailPath))
            {
                ti.ChapterThumbnail = LoadImageSourceFromFile(ti.ChapterThumbnailPath).Result;
            }

            ObservableCollection<UEDVDThemeItem> themes = is16x9? _themes16x9 : _themes4x3;

            //覆盖相同的条目
            int i = 0;
            for (; i < themes.Count; i++)
            {
                if (themes[i].ThemeTitle == ti.ThemeTitle)
                {
                    break;
                }
            }
            // A theme with the same title takes the place of the old one. A new theme goes first,
            // or second when NoMenu holds the first slot. The list is not re-sorted.
            if (i < themes.Count)
            {
                themes.RemoveAt(i);
            }
            else
            {
                i = 0;
                if (themes[0].IsNoMenuThem()) i++;
            }
            themes.Insert(i, ti);
        }

        /// <summary>
        /// 移除theme  
        /// </summary>
        /// <param name="themePath"></param>
        /// <param name="is16x9"></param>
        public static void RemoveTheme(string themePath, bool is16x9 = true)
        {
            if (String.IsNullOrEmpty(themePath)) return;

            ObservableCollection<UEDVDThemeItem> themes = is16x9 ? _themes16x9 : _themes4x3;
            for (int i=0; i < themes.Count; i++)
            {
                if (themes[i].ThemeStyleName.ToLower().Equals(themePath.ToLower()))
                {
                    themes.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// refresh 4x3 or 16x9 theme's in the container(if load, don't do anything)
        /// </summary>
        /// <param name="is16x9"></param>
        /// <returns></returns>
        public static ICollectionView RefreshAllThemesAsync(bool is16x9 = true)
        {
            ObservableCollection<UEDVDThemeItem> myThemes = is16x9 ? _themes16x9 : _themes4x3;

            ICollectionView view = CollectionViewSource.GetDefaultView(myThemes);
            view.Filter = null; //first index

            return view;
        }

        /// <summary>
        /// replacement for RefreshAllTheme4x3/16x9
        /// Get all themes, asynchronously
        /// </summary>
        /// <param name="appRootPath"></param>
        /// <param name="is16x9"></param>
        /// <returns></returns>
        public static async Task<ICollectionView> GetAllThemesAsync(string appRootPath, string customThemesFolderName, bool is16x9 = true)
        {
            ObservableCollection<UEDVDThemeItem> lst = await LoadTheme(appRootPath, customThemesFolderName, is16x9);

            // The list is copied, so this view and its filter do not affect the shared default
            // view of the cache.
            ObservableCollection<UEDVDThemeItem> newList = new ObservableCollection<UEDVDThemeItem>(lst);

            ICollectionView view = CollectionViewSource.GetDefaultView(newList);

            view.Filter = (item) =>
            {
                UEDVDThemeItem obj = item as UEDVDThemeItem;
                if (obj != null)
                {
                    // The built-in "New Template" item is hidden. A customized theme with the same
                    // key name is still shown.
                    return !obj.IsDefaultTemplate() || obj.IsCustomize; //filter "Default Template", but don't filter out imported themes which also have displayName of "Default Template"
                }
                return false;
            };

            return view;
        }

        /// <summary>
        /// replacement for RefreshAllTheme4x3/16x9
        /// Get all themes, asynchronously
        /// </summary>
        /// <param name="appRootPath"></param>
        /// <param name="is16x9"></param>
        /// <returns></returns>
        public static async Task<ICollectionView> GetAllThemesForTemplateDesignerAsync(string appRootPath, string customThemesFolderName, bool is16x9 = true)
        {
            ObservableCollection<UEDVDThemeItem> lst = await LoadTheme(appRootPath, customThemesFolderName, is16x9);

            ObservableCollection<UEDVDThemeItem> newList = new ObservableCollection<UEDVDThemeItem>(lst);

            ICollectionView view = CollectionViewSource.GetDefaultView(newList);

            view.Filter = (item) =>
            {
                UEDVDThemeItem obj = item as UEDVDThemeItem;
                if (obj != null)
                {
                    // The template designer is offered only built-in themes and never NoMenu. The
                    // built-in default template is kept in this list.
                    return (!obj.IsNoMenuThem() && !obj.IsCustomize);
                }
                return false;
            };

            return view;
        }

        /// <summary>
        /// replacement for RefreshAllTheme4x3/16x9
        /// </summary>
        /// <param name="appRootPath"></param>
        /// <param name="is16x9"></param>
        /// <returns></returns>
        public static async Task<ICollectionView> GetSDThemesAsync(string appRootPath, string customThemesFolderName, bool is16x9 = true)
        {
            ObservableCollection<UEDVDThemeItem> lst = await LoadTheme(appRootPath, customThemesFolderName, is16x9);

            ICollectionView view = CollectionViewSource.GetDefaultView(lst);

            view.Filter = null; //first index
            view.Filter = (o) => ((o as UEDVDThemeItem).ThemeStyle == UEThemeStyle.SDTheme);

            return view;
        }

        /// <summary>
        /// 根据themeFilePath返回themeItem
        /// </summary>
        /// <param name="themeFilePath"></param>
        /// <param name="is16x9"></param>
        /// <param name="bIgnorePath">仅仅看主名字</param>
        public static  UEDVDThemeItem LoadThemeItemByThemeFileNameAsync(string themeFilePath, bool is16x9 = true, bool bIgnorePath=true)
        {
            UEDVDThemeItem rst = null;
            ObservableCollection<UEDVDThemeItem> themes = _themes16x9;
            if (!is16x9)
            {
                themes = _themes4x3;
            }
            if (themes != null)
            {
                var strFileBaseName = System.IO.Path.GetFileNameWithoutExtension(themeFilePath);
                foreach (UEDVDThemeItem item in themes)
                {
                    UEDVDThemeItem r = item as UEDVDThemeItem;

                    if (r != null)
                    {
                        if (!bIgnorePath)
                            if (r.ThemeStyleName == themeFilePath)
                            {
                                rst = r;
                                break;
                            }
                        if (bIgnorePath)
                            if (string.Compare(r.ThemeKeyName, strFileBaseName, true) == 0)
                            {
                                rst = r;
                                break;
                            }

                    }

                }
            }
            return rst;
        }


        /// <summary>
        /// 在全部theme中查找包含thename的theme
        /// </summary>
        /// <param name="themeName"></param>
        /// <returns></returns>
        public static UEDVDThemeItem FindThemeByThemeKeyName(string themeName, bool bIs16x9 = true)
        {
            UEDVDThemeItem rst = null;
            ObservableCollection<UEDVDThemeItem> themes = _themes16x9;
            if (!bIs16x9)
            {
                themes = _themes4x3;
            }

            if (themes != null)
            {
                foreach (UEDVDThemeItem item in themes)
                {
                    UEDVDThemeItem r = item as UEDVDThemeItem;

                    if ((r != null) && (r.ThemeKeyName.IndexOf(themeName) >= 0))
                    {
                        rst = r;
                        break;
                    }

                }
            }
            return rst;
        }

        /// <summary>
        /// 在全部theme中查找遗传用之
        /// </summary>
        /// <param name="backgroundName"></param>
        /// <param name="bIs16x9"></param>
        /// <returns></returns>
        public static UEDVDThemeItem FindThemeByThemeBackgroundName(string backgroundName, bool bIs16x9 = true)
        {
            UEDVDThemeItem rst = null;
            ObservableCollection<UEDVDThemeItem> themes = _themes16x9;

            if (!bIs16x9)
            {
                themes = _themes4x3;
            }

            if (themes != null)
            {
                foreach (UEDVDThemeItem item in themes)
                {
                    UEDVDThemeItem r = item as UEDVDThemeItem;

                    if (r != null)
                    {
                        // Every theme file is parsed on each call. GetBackgroundsInTheme returns
                        // null for a missing file, and the IndexOf on the next line then throws.
                        List<string> backgroundsInTheme = GetBackgroundsInTheme(r.ThemeStyleName);

                        if ((backgroundsInTheme.IndexOf(backgroundName) >= 0))
                        {
                            rst = r;
                            break;
                        }
                    }
                }
            }
            return rst;
        }

        /// <summary>
        /// Returns the "background" attribute of every Menu element as a name with no folder and no
        /// extension. It returns null only when the file is missing. Other load errors are thrown
        /// to the caller.
        /// </summary>
        public static List<string> GetBackgroundsInTheme(string themePath)
        {
            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = true;

            try
            {
                doc.Load(themePath);
            }
            catch (System.IO.FileNotFoundException)
            {
                return null;
            }

            List<string> lstMenuBackgroundName = new List<string>();

            //查找目录菜单标签
            System.Collections.IEnumerator menus = doc.GetElementsByTagName("Menu").GetEnumerator();
            while (menus.MoveNext())
            {
                XmlElement xe = menus.Current as XmlElement;
                string menuBackgroundName = Path.GetFileNameWithoutExtension(xe.GetAttribute("background"));
                lstMenuBackgroundName.Add(menuBackgroundName);
            }


            return lstMenuBackgroundName;
        }

        /// <summary>
        /// 修改使用非线程独立类型
        /// </summary>
        /// <param name="strFilePath">文件路径</param>
        /// <returns></returns>
        private static async Task<ImageSource> LoadImageSourceFromFile(string strFilePath)
        {
            BitmapImage result = new BitmapImage();

            bool bIsLoadInDecodePixelWidth = false;

            WriteableBitmap wb = new WriteableBitmap(new FormatConvertedBitmap(new BitmapImage(new Uri(strFilePath, UriKind.Absolute)), System.Windows.Media.PixelFormats.Bgra32, null, 0));

            int stride = wb.PixelWidth * 4;

            var data = new byte[stride * wb.PixelHeight];

            wb.CopyPixels(data, stride, 0);

            System.Windows.Media.ImageSource img = BitmapSource.Create(wb.PixelWidth, wb.PixelHeight, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null, data, stride);

            return img;

        }

        /// <summary>
        /// Load all localized theme information from string tables
        /// </summary>
        /// <param name="appStartPath"></param>
        public static void LoadLocalizedStringTable(string appStartPath)
        {
            // The table is loaded only once per process. If the locale file is missing, it stays
            // null and a later call tries again.
            if (__localStringTable == null)
            {
                string strPath = System.IO.Path.Combine(appStartPath, @"Resources\Shared\Locale\");
                int localeID = UtilityFunction.GetFirstInstalledAvaiAppLocalID();
                strPath = System.IO.Path.Combine(strPath, localeID.ToString());
                strPath = System.IO.Path.Combine(strPath, @"Strings");

                string strFullName = System.IO.Path.Combine(strPath, @"VCPlugInStrings.xml");

                if (System.IO.File.Exists(strFullName))
                {
                    XmlDocument xmlTable = new XmlDocument();
                    xmlTable.Load(strFullName);
                    __localStringTable = xmlTable;
                }
            }
        }

        public static System.Xml.XmlElement GetThemeLocalizedNodeByKey(string themeSectionName)
        {
            System.Xml.XmlElement rst = null;
            // The table must already be loaded. When it is null in a release build, the loop below
            // throws.
            System.Diagnostics.Debug.Assert(__localStringTable != null);

            for (var node = __localStringTable.DocumentElement.FirstChild; node != null; node = node.NextSibling)
            {
                if (node.NodeType == System.Xml.XmlNodeType.Element && node.Attributes["name"].Value == themeSectionName)
                {
                    rst = node as System.Xml.XmlElement;
                    break;
                }
            }
            return rst;
        }

        /// <summary>
        /// Retrieving theme name from VCPlugIn.xml language dependent string file
        /// refer to dbWorkThemeElements_MultiLang.cpp: TMGetCountryThemeTitle()
        /// 
        /// for 4x3 theme, return string before "_"
        /// for 16x9 theme, return string after "hd_" and before ".", i.e.
        /// 4x3: "AAA.dmsd" will return "AAA"
        /// 16x9: "hd_AAA.dmsd" will return "AAA"
        /// </summary>
        /// <param name="themeFile"></param>
        /// <returns></returns>
        public static string GetThemeNameFromThemeFile(string themeFile)
        {
            string themeName = string.Empty;
            if (System.IO.File.Exists(themeFile))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(themeFile);
                // If the first child node has no "label" attribute, the next line throws.
                var cur = doc.DocumentElement.FirstChild; // DesignTemplate > TemplateData > ResourceInfo > ResourceVersion(first child) label="4x3::Theme.AAA"
                if (cur != null)
                {
                    string attri = cur.Attributes["label"].Value;
                    int x = attri.IndexOf(":");
                    int y = attri.IndexOf(".");
                    System.Diagnostics.Debug.Assert(x >= 0);
                    System.Diagnostics.Debug.Assert(y >= 0);
                    System.Diagnostics.Debug.Assert(x < y);
                    try
                    {
                        themeName = attri.Substring(x + 1, y - x - 1);
                    }
                    catch (System.Exception)
                    {
                        x = attri.LastIndexOf("\\");
                        if (x >= 0)
                            attri = attri.Substring(x + 1, attri.Length - (x + 1));

                        y = attri.LastIndexOf(".");
                        if (y >= 0)
                            attri = attri.Substring(0, y);

                        themeName = attri; //only Theme Name (or in Theme Key format)
                    }
                }
            }
            return themeName;
        }

        static string CUSTOM_THEMES_ROOT_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>
        /// sort themes by title
        /// </summary>
        private sealed class ByAlpha : IComparer<UEDVDThemeItem>
        {
            /// <summary>
            /// This is a culture-sensitive title comparison. Items with equal titles compare as 0
            /// and are treated as duplicates by SortedSet.
            /// </summary>
            public int Compare(UEDVDThemeItem x, UEDVDThemeItem y)
            {
                return string.Compare(x.ThemeTitle, y.ThemeTitle);
            }
        }
    }

    public sealed class UEDVDThemeItemSelectionChangedArge : System.EventArgs
    {
        public UEDVDThemeItemSelectionChangedArge()
        { }

        /// <summary>
        /// 主题选中项
        /// </summary>
        public UEDVDThemeItem ThemeItem
        {
            get;
            set;
        }

        /// <summary>
        /// 主题ele类型 (章节菜单 / 目录菜单)
        /// </summary>
        public UEDVDThemeItemKind SelectedThemeItemKind
        {
            get;
            set;
        }
    }

    public sealed class UEDVDThemeApplyThemeArge : System.EventArgs
    {
        public UEDVDThemeApplyThemeArge()
        { }

        public UEDVDThemeItem ThemeItem
        {
            get;
            set;
        }

        public UEDVDThemeApplyThemeKind ApplyKind
        {
            get;
            set;
        }
    }
}
