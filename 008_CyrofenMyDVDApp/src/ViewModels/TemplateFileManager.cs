/*
 * Builds, opens and saves menu templates by working in a per-template scratch folder under the
 * system temp path, which is unpacked from or packed into a single template file. NewTemplate
 * seeds the folder from the default theme and background files, and OpenTemplate extracts an
 * existing template into it. SaveTemplate has a COM utility write the theme there, then rewrites
 * the theme and background XML so each referenced image is copied into the folder and referred to
 * by a %TEMP%-based path. It then adds thumbnails and zips the folder to the chosen file. The
 * template name and file path fields are shared state: SetFilePath updates both, and the folder
 * helpers fall back to the name when given none.
 */
using Microsoft.WindowsAPICodePack.Shell;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;

namespace Cyrofen.MyDVDApp.ViewModels
{
    public class TemplateFileManager
    {
        public const string DEFAULT_THEME_PATH = "Content\\DVD\\16x9\\Themes\\New Template.dmsd";
        public const string DEFAULT_MAIN_BGD_PATH = "Content\\DVD\\16x9\\Backgrounds\\New Template_main.dmsm";
        public const string DEFAULT_CHAP_BGD_PATH = "Content\\DVD\\16x9\\Backgrounds\\New Template_chap.dmsm";
        public const string DEFAULT_TEMPLATE_NAME = "New Template";
        public const string DEFAULT_TEMPLATE_PROJECT_EXTENSION = ".dmsd";
        public const string DEFAULT_TEMPLATE_FILE_EXT = "menu";
        public const string DEFAULT_BGD_EXTENSION = ".dmsm";

        public const string CUSTOM_BUTTONS_STYLE_FOLDER = "Overlays";
        public const string BACKGROUND_FOLDER = "Background";
        public const string MASK_FOLDER = "Mask";
        // add for Keep Custom Buttons When Copy Template 
        private const string APPDATACONTENT = "%APPDATACONTENT%";
        /// <summary>
        /// Paths holding either placeholder refer to shipped content and are never copied or
        /// repointed when a template is saved.
        /// </summary>
        private const string DATACONTENT = "%CONTENT%";
        public const string CONTENT_NONE_BORDER = "Content\\Buttons\\New Template chapter.png";
        public const string CONTENT_NONE_BORDER_HL = "Content\\Buttons\\New Template chapter highlight.png";
        /// <summary>
        /// Overlay sources containing this prefix are never copied or repointed.
        /// </summary>
        public const string MONIKER = "moniker::";
        public const string CONTENT_Button_PRESET_LIST = "ButtonPresetList.xml";
        public const string SYSTEM_BTN_STYLE_INSTALL_PATH = "Content\\DVD\\16x9\\Button";
        // add for Show Up Slideshow In Template
        public const string NEXT_XML_PART_NAME = "Next.xml";

        /// <summary>
        /// Names the scratch subfolder used when a helper gets no name; SetFilePath replaces it
        /// with the file name minus its extension.
        /// </summary>
        private string m_strTemplateName = DEFAULT_TEMPLATE_NAME;
        /// <summary>
        /// Path of the template file last opened or saved; null after construction and after
        /// NewTemplate.
        /// </summary>
        private string m_strTemplateFilePath = null;
        /// <summary>
        /// Turns a template name into its background file names, e.g. "Demo" gives Demo_main.dmsm
        /// and Demo_chap.dmsm; the same formats name the scratch files and the rewritten paths.
        /// </summary>
        private const string DEFAULT_TEMPLATE_MAIN_BGD_FILE_FORMAT = "{0}_main.dmsm";
        private const string DEFAULT_TEMPLATE_CHAP_BGD_FILE_FORMAT = "{0}_chap.dmsm";
        public const string CONTENT_PLACEHOLDER_BORDER = "Content\\DVD\\Mandatory\\PlaceHolder.jpg";
        /// <summary>
        /// Starts from an empty scratch folder for the default name, with its Background subfolder
        /// recreated.
        /// </summary>
        public TemplateFileManager()
        {
            this.CleanUpTempProjectFolder(m_strTemplateName);
        }

        public String StrTemplateFilePath
        {
            get { return m_strTemplateFilePath; }
        }

        /// <summary>
        /// Resolves to &lt;temp&gt;\MyDVD_Temp\Template_Designer\&lt;name&gt;; e.g. "Demo" with a
        /// temp path of C:\Tmp\ gives C:\Tmp\MyDVD_Temp\Template_Designer\Demo. Returns null only
        /// when both the argument and the current name are empty. A rooted argument replaces the
        /// whole prefix, because Path.Combine drops the earlier parts when a later part is rooted.
        /// </summary>
        public String GetTempProjectFolderPath(String strTemplateName = null)
        {
            if (String.IsNullOrEmpty(strTemplateName))
            {
                strTemplateName = m_strTemplateName;
            }
            if (String.IsNullOrEmpty(strTemplateName)) { return null; }
            String strfolderPath = Path.Combine(Path.GetTempPath(), "MyDVD_Temp" + "\\" + "Template_Designer");
            String strtemplateprojectFolder = Path.Combine(strfolderPath, strTemplateName);
            return strtemplateprojectFolder;
        }

        /// <summary>
        /// Gives &lt;scratch folder&gt;\&lt;name&gt;.dmsd, the theme file inside the scratch
        /// folder, with the same fallback to the current name.
        /// </summary>
        public String GetTempProjectFilePath(String strTemplateName = null)
        {
            if (String.IsNullOrEmpty(strTemplateName))
            {
                strTemplateName = m_strTemplateName;
            }
            if (String.IsNullOrEmpty(strTemplateName)) { return null; }
            String strtemplateprojectFolder = GetTempProjectFolderPath(strTemplateName);
            if (String.IsNullOrEmpty(strtemplateprojectFolder)) return null;

            String strTemplateFilePath = Path.Combine(strtemplateprojectFolder, strTemplateName + DEFAULT_TEMPLATE_PROJECT_EXTENSION);
            return strTemplateFilePath;
        }

        private String GetTempMainBGDFilePath(String strTemplateName)
        {
            String strfolder = GetTempProjectFolderPath(strTemplateName);
            if (String.IsNullOrEmpty(strfolder)) return null;
            String strfile = String.Format(DEFAULT_TEMPLATE_MAIN_BGD_FILE_FORMAT, strTemplateName);
            String strTemplateFilePath = Path.Combine(strfolder, strfile);
            return strTemplateFilePath;
        }

        private String GetTempChapBGDFilePath(String strTemplateName)
        {
            String strfolder = GetTempProjectFolderPath(strTemplateName);
            if (String.IsNullOrEmpty(strfolder)) return null;
            String strfile = String.Format(DEFAULT_TEMPLATE_CHAP_BGD_FILE_FORMAT, strTemplateName);
            String strTemplateFilePath = Path.Combine(strfolder, strfile);
            return strTemplateFilePath;
        }

        /// <summary>
        /// Read-only flags are removed first so the recursive delete can remove the files. If the
        /// delete throws, whatever is left stays, and only a missing folder is recreated. Either
        /// way the folder and its Background subfolder exist afterwards, and false is returned only
        /// when no folder path could be resolved.
        /// </summary>
        public bool CleanUpTempProjectFolder(String strTemplateName)
        {
            String strfolder = GetTempProjectFolderPath(strTemplateName);
            if (String.IsNullOrEmpty(strfolder)) return false;
            if (Directory.Exists(strfolder))
            {
                UtilityFunctionClass.RemoveDirectoryReadonly(strfolder);

                try
                {
                    Directory.Delete(strfolder, true);
                }
                catch (Exception)
                {
                    if (!Directory.Exists(strfolder))
                        Directory.CreateDirectory(strfolder);
                }
            }
            Directory.CreateDirectory(strfolder);
            Directory.CreateDirectory(Path.Combine(strfolder, BACKGROUND_FOLDER));
            return true;
        }
        /// <summary>
        /// Copies the default theme, and the default main and chapter backgrounds where they exist,
        /// from the application data content into the scratch folder under the current name. It
        /// then clears the file path so the template counts as unsaved.
        /// </summary>
        public bool NewTemplate()
        {
            if (String.IsNullOrEmpty(m_strTemplateName)) return false;

            String strTemplateFilePath = GetTempProjectFilePath(m_strTemplateName);
            UtilityFunctionClass.FileCopy(Path.Combine(UtilityFunctionClass.GetAppDataContentPath(true), DEFAULT_THEME_PATH), strTemplateFilePath);

            String strDefaultMainBGD = Path.Combine(UtilityFunctionClass.GetAppDataContentPath(true), DEFAULT_MAIN_BGD_PATH);
            String strTempMainPGD = GetTempMainBGDFilePath(m_strTemplateName);
            if (File.Exists(strDefaultMainBGD))
                UtilityFunctionClass.FileCopy(strDefaultMainBGD, strTempMainPGD);

            String strDefaultChapBGD = Path.Combine(UtilityFunctionClass.GetAppDataContentPath(true), DEFAULT_CHAP_BGD_PATH);
            String strTempChapBGD = GetTempChapBGDFilePath(m_strTemplateName);
            if (File.Exists(strDefaultChapBGD))
                UtilityFunctionClass.FileCopy(strDefaultChapBGD, strTempChapBGD);

            m_strTemplateFilePath = null;
            return true;
        }

        /// <summary>
        /// Sets the name and path from the file first, so the scratch folder comes from the new
        /// name. That full folder path is passed to the cleanup, which resolves it to itself
        /// because it is rooted. Returns false if the cleanup or the extraction fails, with the
        /// name and path already changed.
        /// </summary>
        public bool OpenTemplate(String strTemplateFile)
        {
            //update templatename and templateFilepath
            SetFilePath(strTemplateFile);
            String strTempPath = GetTempProjectFolderPath();
            if (!String.IsNullOrEmpty(strTempPath) && !String.IsNullOrEmpty(strTemplateFile))
            {
                if (!CleanUpTempProjectFolder(strTempPath))
                    return false;
                bool bret = UtilityFunctionClass.ExtractToDirectory(strTemplateFile, strTempPath);
                if (!bret) return false;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Strips every '.' character, e.g. "my.menu.v2" becomes "mymenuv2".
        /// </summary>
        private String RemoveDotInFileName(String fileName)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (char c in fileName)
            {
                if (c != '.')
                    stringBuilder.Append(c);
            }
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Picks the first of "New Template", "New Template(1)", "New Template(2)" and so on for
        /// which no file with the same extension exists in the target folder.
        /// </summary>
        private String GetDefaultProjectName(String path)
        {
            String strFolderPath = Path.GetDirectoryName(path);
            String strExtension = Path.GetExtension(path);
            String defaultName = DEFAULT_TEMPLATE_NAME;
            String formatProjectName = "New Template({0})";
            String defaultPath = Path.Combine(strFolderPath, defaultName + strExtension);
            int suffix = 0;
            while (File.Exists(defaultPath))
            {
                ++suffix;
                defaultName = String.Format(formatProjectName, suffix);
                defaultPath = Path.Combine(strFolderPath, defaultName + strExtension);
            }
            return defaultName;
        }
        /// <summary>
        /// Keeps the directory and extension of the requested path but removes dots from the file
        /// name, falling back to a free default name if nothing is left. The name is shortened when
        /// either the scratch path &lt;folder&gt;\&lt;name&gt;\&lt;name&gt;.dmsd or the requested
        /// path would pass 250 characters.
        /// </summary>
        private String GetAvaliableSavePath(String path)
        {
            String strProjectExt = DEFAULT_TEMPLATE_PROJECT_EXTENSION;
            if (String.IsNullOrEmpty(path)) return path;
            String strFileName = Path.GetFileNameWithoutExtension(path);
            if (String.IsNullOrEmpty(strFileName)) return path;
            // it will crash .dms8 file when sets the duration of video and it have '.' in its file name
            // So delete all '.' in file name temporarily
            strFileName = RemoveDotInFileName(strFileName);
            if (String.IsNullOrEmpty(strFileName))
                strFileName = GetDefaultProjectName(path);

            String strTempFolderName = GetTempProjectFolderPath(strFileName);
            String defaultPath = Path.Combine(strTempFolderName, strFileName);
            Int32 nSavePathLength = Math.Max(defaultPath.Length + strProjectExt.Length, path.Length);
            // Example: with a scratch path of 260 characters plus 5 for .dmsd and a requested path
            // of 200, the scratch path is longer, so the excess of 265 - 250 = 15 is halved to 7
            // because the name occurs twice in it. With a requested path of 270 that is the longer
            // one, all 20 excess characters are cut from the name.
            Int32 nDelta = ((defaultPath.Length + strProjectExt.Length > path.Length) ? (nSavePathLength - 250) / 2 : nSavePathLength - 250);
            if (nDelta > 0)
            {
                String strSubName = strFileName.Substring(0, strFileName.Length - nDelta);
                String strNewPath = Path.Combine(Path.GetDirectoryName(path), strSubName + Path.GetExtension(path));
                return strNewPath;
            }
            return Path.Combine(Path.GetDirectoryName(path), strFileName + Path.GetExtension(path));
        }
        /// <summary>
        /// Works in a fixed order: normalise the target path, let the COM utility save the theme
        /// into the scratch folder under the theme name, rewrite the theme and background files,
        /// write thumbnails, zip the folder, and only then record the new name and path. The ref
        /// argument receives the normalised path, or the current file path when that is empty. The
        /// first step that returns false ends the save with nothing recorded.
        /// </summary>
        public bool SaveTemplate(Object projectDataObj,
                                        RenderTargetBitmap mainMenuThumbnail,
                                        RenderTargetBitmap chapterMenuThumbnail,
                                        ref String strTemplateFilePath)
        {
            if (projectDataObj == null) return false;
            strTemplateFilePath = GetAvaliableSavePath(strTemplateFilePath);
            DSProjectUtilitiesCOMLib.CDSProjectUtilitiesProxyClass pUtilities = new DSProjectUtilitiesCOMLib.CDSProjectUtilitiesProxyClass();
            strTemplateFilePath = String.IsNullOrEmpty(strTemplateFilePath) ? m_strTemplateFilePath : strTemplateFilePath;
            if (String.IsNullOrEmpty(strTemplateFilePath)) return false;

            String strThemeName = Path.GetFileNameWithoutExtension(strTemplateFilePath);
            if (String.IsNullOrEmpty(strThemeName)) return false;

            // Saving under a new name starts from a fresh, empty scratch folder for that name;
            // saving under the current name reuses the folder as it is.
            if (this.m_strTemplateName != strThemeName)
            {
                CleanUpTempProjectFolder(strThemeName);
            }
            String strTempFolder = GetTempProjectFolderPath(strThemeName);
            String strTemplateName = Path.Combine(strTempFolder, strThemeName);
            pUtilities.SaveTheme(projectDataObj, strTemplateName);

            // The prefix is written with a literal %TEMP%, so stored paths do not hold this
            // machine's temp path; the conversion methods put the real temp path back when they
            // read such a path.
            if (!ConvertDMSDAndDMSMFiles(strThemeName, @"%TEMP%" + "\\" + "MyDVD_Temp" + "\\" + "Template_Designer"))
                return false;
            SaveThumbnail(strThemeName, mainMenuThumbnail, chapterMenuThumbnail);

            // Packs the whole scratch folder, including the copied background, overlay and mask
            // images and the thumbnails, into the target file.
            bool bRet = UtilityFunctionClass.CreateFromDirectory(strTempFolder, strTemplateFilePath);
            if (!bRet) return false;
            SetFilePath(strTemplateFilePath);
            return true;
        }
        public void SetFilePath(String strTemplateFilePath)
        {
            this.m_strTemplateName = Path.GetFileNameWithoutExtension(strTemplateFilePath);
            this.m_strTemplateFilePath = strTemplateFilePath;
        }


        /// <summary>
        /// Rewrites the scratch .dmsd theme in place. Each Menu element whose tag contains "main"
        /// or "chapter" (case-insensitive) gets its background pointed at the matching file under
        /// newFolder\&lt;theme&gt;, and a tagged menu matching neither gets an empty background.
        /// Overlay images outside %CONTENT% are copied into the scratch folder and their attributes
        /// are repointed. Returns false if the theme file is missing or cannot be saved.
        /// </summary>
        private bool ConvertDMSDFile(String themeName, String newFolder)
        {
            String strThemePath = GetTempProjectFolderPath(themeName);
            if (String.IsNullOrEmpty(strThemePath)) return false;

            String strThemeName = Path.Combine(strThemePath, themeName + DEFAULT_TEMPLATE_PROJECT_EXTENSION);
            if (String.IsNullOrEmpty(strThemeName)) return false;

            XmlDocument m_menuDoc = new XmlDocument();
            m_menuDoc.PreserveWhitespace = true;
            try
            {
                m_menuDoc.Load(strThemeName);
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            // get elements info
            IEnumerator iter = m_menuDoc.GetElementsByTagName("Menu").GetEnumerator();
            while (iter.MoveNext())
            {
                XmlElement el = (XmlElement)iter.Current as XmlElement;
                string strMenuTag = el.GetAttribute("tag");
                if (String.IsNullOrEmpty(strMenuTag)) continue;
                strMenuTag = strMenuTag.ToLower();
                String strBgPath = el.GetAttribute("background");
                String newBgPath = String.Empty;

                //update background 
                if (strMenuTag.ToLower().Contains("main"))
                    newBgPath = Path.Combine(newFolder, themeName, String.Format(DEFAULT_TEMPLATE_MAIN_BGD_FILE_FORMAT, themeName));
                else if (strMenuTag.ToLower().Contains("chapter"))
                    newBgPath = Path.Combine(newFolder, themeName, String.Format(DEFAULT_TEMPLATE_CHAP_BGD_FILE_FORMAT, themeName));
                el.SetAttribute("background", newBgPath);
            }
            // add for Keep Custom Buttons When Copy Template
            iter = m_menuDoc.GetElementsByTagName("Overlay").GetEnumerator();
            while (iter.MoveNext())
            {
                XmlElement el = (XmlElement)iter.Current as XmlElement;

                String strMaskPath = el.GetAttribute("alphaMask");
                // Copies the mask into the Mask subfolder and points alphaMask at the copy.
                if (!String.IsNullOrEmpty(strMaskPath) && !strMaskPath.Contains(DATACONTENT))
                {
                    strMaskPath = strMaskPath.Replace("%TEMP%", Path.GetTempPath());
                    String strMaskFile = Path.GetFileName(strMaskPath);
                    String strMaskFolder = Path.Combine(strThemePath, MASK_FOLDER, strMaskFile);
                    UtilityFunctionClass.FileCopy(strMaskPath, strMaskFolder);

                    String newMaskPath = Path.Combine(newFolder, themeName, MASK_FOLDER, strMaskFile);
                    el.SetAttribute("alphaMask", newMaskPath);
                }

                String strPath = el.GetAttribute("source");
                // Other button images are copied into the Overlays subfolder and the source
                // attribute is repointed.
                if (!String.IsNullOrEmpty(strPath) && !strPath.Contains(DATACONTENT) && !strPath.Contains(MONIKER))
                {
                    strPath = strPath.Replace("%TEMP%", Path.GetTempPath());
                    String strFile = Path.GetFileName(strPath);
                    String strButtonPath = Path.Combine(strThemePath, CUSTOM_BUTTONS_STYLE_FOLDER, strFile);
                    UtilityFunctionClass.FileCopy(strPath, strButtonPath);

                    String newButtonPath = Path.Combine(newFolder, themeName, CUSTOM_BUTTONS_STYLE_FOLDER, strFile);
                    el.SetAttribute("source", newButtonPath);
                }

                // Reads alphaMask as just rewritten above, so a mask copied into Mask is copied
                // again into Overlays, and the attribute ends up pointing into Overlays.
                String strAlphaMask = el.GetAttribute("alphaMask");
                if (!String.IsNullOrEmpty(strAlphaMask) && !strAlphaMask.Contains(DATACONTENT))
                {
                    strAlphaMask = strAlphaMask.Replace("%TEMP%", Path.GetTempPath());
                    String strFile = Path.GetFileName(strAlphaMask);
                    String strAlphaMaskPath = Path.Combine(strThemePath, CUSTOM_BUTTONS_STYLE_FOLDER, strFile);
                    UtilityFunctionClass.FileCopy(strAlphaMask, strAlphaMaskPath);

                    String newmMaskPath = Path.Combine(newFolder, themeName, CUSTOM_BUTTONS_STYLE_FOLDER, strFile);
                    el.SetAttribute("alphaMask", newmMaskPath);
                }
            }
            XmlWriterSettings ws = new XmlWriterSettings();
            ws.Indent = true;
            // Overwrites the file that was loaded, with indentation; because PreserveWhitespace is
            // set, existing whitespace nodes are written out as well.
            XmlWriter writer = XmlWriter.Create(strThemeName, ws);
            try
            {
                m_menuDoc.Save(writer);
            }
            catch (System.Exception)
            {
                writer.Close();// we need to release the lock on file.
                return false;
            }
            writer.Close(); // we need to release the lock on file.
            return true;
        }


        private bool ConvertDMSMFile(String themeName, String bgdFileFormat, String newFolder)
        {
            //Load dmsm xml file
            String strThemePath = GetTempProjectFolderPath(themeName);
            if (String.IsNullOrEmpty(strThemePath)) return false;

            String bgdFile = String.Format(bgdFileFormat, themeName);
            if (String.IsNullOrEmpty(bgdFile)) return false;

            String mainBgdPath = Path.Combine(strThemePath, bgdFile);
            if (String.IsNullOrEmpty(mainBgdPath)) return false;

            XmlDocument m_menuDoc = new XmlDocument();
            m_menuDoc.PreserveWhitespace = true;
            try
            {
                m_menuDoc.Load(mainBgdPath);
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            // get elements info
            IEnumerator iter = m_menuDoc.GetElementsByTagName("fileName").GetEnumerator();

            while (iter.MoveNext())
            {
                XmlElement el = (XmlElement)iter.Current as XmlElement;
                if (el.InnerText.Length > 0 && !el.InnerText.Contains(APPDATACONTENT) && !el.InnerText.Contains(DATACONTENT))
                {
                    String strGDIFile = Path.GetFileName(el.InnerText);
                    // Before everything, copy gdi file to temp project folder/Background
                    String strPath = el.InnerText.Replace(@"$%TEMP%\", Path.GetTempPath());
                    String strGIFPath = Path.Combine(strThemePath, BACKGROUND_FOLDER, strGDIFile);
                    UtilityFunctionClass.FileCopy(strPath, strGIFPath);

                    //update path
                    String newPath = Path.Combine(newFolder, themeName, BACKGROUND_FOLDER, strGDIFile);
                    el.InnerText = newPath;
                }
            }

            XmlWriterSettings ws = new XmlWriterSettings();
            ws.Indent = true;
            XmlWriter writer = XmlWriter.Create(mainBgdPath, ws);
            try
            {
                m_menuDoc.Save(writer);
            }
            catch (System.Exception)
            {
                writer.Close();// we need to release the lock on file.
                return false;
            }
            writer.Close(); // we need to release the lock on file.

            return true;
        }

        /// <summary>
        /// Creates the three subfolders the copies need, then converts the theme and both
        /// backgrounds in that order; background paths get a leading '$' and theme paths do not.
        /// The first failure stops the rest.
        /// </summary>
        private bool ConvertDMSDAndDMSMFiles(String themeName, String pathPrefix)
        {
            String strTempFolderName = GetTempProjectFolderPath(themeName);
            Directory.CreateDirectory(Path.Combine(strTempFolderName, TemplateFileManager.BACKGROUND_FOLDER));
            Directory.CreateDirectory(Path.Combine(strTempFolderName, TemplateFileManager.CUSTOM_BUTTONS_STYLE_FOLDER)); //add for Keep Custom Buttons When Copy Template
            Directory.CreateDirectory(Path.Combine(strTempFolderName, TemplateFileManager.MASK_FOLDER)); //add for Keep Custom Buttons When Copy Template

            if (!ConvertDMSDFile(themeName, pathPrefix))
                return false;

            if (!ConvertDMSMFile(themeName, DEFAULT_TEMPLATE_MAIN_BGD_FILE_FORMAT, "$" + pathPrefix))
                return false;

            if (!ConvertDMSMFile(themeName, DEFAULT_TEMPLATE_CHAP_BGD_FILE_FORMAT, "$" + pathPrefix))
                return false;
            return true;
        }

        /// <summary>
        /// Scales both captures to 320x240 and writes them as &lt;theme&gt;_mainm.png and
        /// &lt;theme&gt;_chapm.png. The main image is also copied as &lt;theme&gt;_thmbn.png.
        /// SaveTemplate ignores the return value.
        /// </summary>
        private bool SaveThumbnail(String themeName, RenderTargetBitmap mainMenuThumbnail, RenderTargetBitmap chapterMenuThumbnail)
        {
            String strTempFolderName = GetTempProjectFolderPath(themeName);
            if (String.IsNullOrEmpty(strTempFolderName)) return false;

            String mainThumbnailPath = Path.Combine(strTempFolderName, themeName + "_mainm.png");
            if (String.IsNullOrEmpty(mainThumbnailPath)) return false;

            String chapThumbnailPath = Path.Combine(strTempFolderName, themeName + "_chapm.png");
            if (String.IsNullOrEmpty(chapThumbnailPath)) return false;

            String templThumbnailPath = Path.Combine(strTempFolderName, themeName + "_thmbn.png");
            if (String.IsNullOrEmpty(templThumbnailPath)) return false;

            mainMenuThumbnail = CreateResizedImage(mainMenuThumbnail, 320, 240);
            chapterMenuThumbnail = CreateResizedImage(chapterMenuThumbnail, 320, 240);

            SaveBitmap(mainThumbnailPath, mainMenuThumbnail);
            SaveBitmap(chapThumbnailPath, chapterMenuThumbnail);

            UtilityFunctionClass.FileCopy(mainThumbnailPath, templThumbnailPath);

            return true;
        }

        /// <summary>
        /// Encodes the bitmap as a single-frame PNG, creating the file or overwriting an existing
        /// one.
        /// </summary>
        private bool SaveBitmap(String strFilePth, RenderTargetBitmap bitmap)
        {
            FileStream mFS = new FileStream(strFilePth, FileMode.Create);

            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));

            encoder.Save(mFS);
            mFS.Close();
            return true;
        }

        /// <summary>
        /// Stretches the source to fill exactly width by height, so the aspect ratio is not kept.
        /// High-quality scaling is set on the drawing, and the result is rendered at 96 DPI so its
        /// pixel size equals the requested size.
        /// </summary>
        private RenderTargetBitmap CreateResizedImage(ImageSource source, int width, int height)
        {
            Rect rect = new Rect(0, 0, width, height);

            DrawingGroup drawingGroup = new DrawingGroup();
            RenderOptions.SetBitmapScalingMode(
                drawingGroup, BitmapScalingMode.HighQuality);
            drawingGroup.Children.Add(new ImageDrawing(source, rect));

            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                drawingContext.DrawDrawing(drawingGroup);
            }
            RenderTargetBitmap resizedImage = new RenderTargetBitmap(
                width, height, 96, 96, PixelFormats.Default);
            resizedImage.Render(drawingVisual);

            return resizedImage;
        }
    }
}
