/*
 * Builds and maintains a control-panel model for storage folder paths, keeping each path as a
 * string property in a ValuePropertyBag. The constructor builds the bag once with GetDefaultBag.
 * That method reads stored values or computes defaults and wires every folder property to
 * FolderChanging, which refreshes tooltips, checks write access on the projects folder and raises
 * the unsaved-changes flag. OnActivate and CancelChanges add and remove a delete-render-files
 * trigger. OnClose pushes a changed render folder into the runtime and reports folder changes
 * once. LoadPrevVersionSettings fills still-default properties from the settings stored for the
 * previous major version. State shared across these calls lives in the fields _rt, _isActivated,
 * _isCreated, _isFoldersChanged and _documentsBraverenDefaultPath.
 */
#region usings
using System;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Xml;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.ControlPanelComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Desktop;
#endregion

namespace DesktopNS
{
    internal class FolderSettingsInspectorControlPanelModel : InspectorControlPanelModel, IFolderSettingsInspectorControlPanelModel
    {
        #region Constructors
        /// <summary>
        /// The order of steps matters here. _rt must be set before GetDefaultBag, because
        /// GetRenderPath returns an empty string without a runtime, and then no render folder
        /// property is added. GetDefaultBag(true) runs FolderChanging for each folder, which sets
        /// _isFoldersChanged, so the flag is reset afterwards. _isCreated stays false during that
        /// build and becomes true only at the end, so tooltips set while building see false.
        /// </summary>
        public FolderSettingsInspectorControlPanelModel()
        {
            _rt = (PublicInterface.Get(typeof(IRuntime)) as IRuntime);
            ValuePropertyBag bag = GetDefaultBag(true);
            PropertyBag = bag;


            // Publishes this instance under its interface type so other code can reach it through
            // PublicInterface.Get.
            PublicInterface.Publish<IFolderSettingsInspectorControlPanelModel>(this);


            _isFoldersChanged = false;
            _isCreated = true;
        }


        #endregion

        #region Private static members
        /// <summary>
        /// Fixed identity of this panel. GetDefaultBag also uses it to build the settings section
        /// name "InspectorModel_" plus this value, and GetRenderPath and LoadPrevVersionSettings
        /// use the same name through Id.
        /// </summary>
        private static readonly Guid _guid = new Guid("{8E6FB372-C1D6-49c0-9515-50FC742F7D4E}");
        private static String ValuePropertyHeaderId = "ValuePropertyHeader";
        private static String ValuePropertyTextId = "ValuePropertyText";
        private static String ValuePropertyHeader2Id = "ValuePropertyHeader2";
        private static String ValuePropertyHeader3Id = "ValuePropertyHeader3";
        private static String ValuePropertyHeader4Id = "ValuePropertyHeader4";

        /// <summary>
        /// Property IDs in the bag. They also serve as keys in the settings store and as attribute
        /// names in the stored XML tree.
        /// </summary>
        private static String _MCEDocumentsFolderId = "MCEDocumentsFolder";
        private static String _movieDocumentsFolderId = "MovieDocumentsFolder";
        private static String _dvdDocumentsFolderFolderId = "DvdDocumentsFolderFolder";
        private static String _titleFilesFolderId = "TitleFilesFolder";
        private static String _renderFilesFolderId = "RenderFilesFolder";
        private static String _deleteRenderFilesId = "DeleteRenderFiles";
        /// <summary>
        /// A single space, used as the display name of the delete trigger created in OnActivate.
        /// </summary>
        private static String _deleteRenderFilesName = " ";
        private static String _menuFilesFolderId = "MenuFilesFolder";
        private static String _templateFilesFolderId = "TemplateFilesFolder";
        private static String _restoreTargetFolderId = "RestoreTargetFolder";
        private static String _maskFilesFolderId = "MaskFilesFolder";

        /// <summary>
        /// Symbolic path that ISettings.ExpandSymbolicPath resolves. It is the fallback render
        /// location whenever no other path is found or expansion returns null.
        /// </summary>
        private static string _defaultRenderPath = "?{UserCompanyScratch}";


        public override Guid Id
        {
            get
            {
                return _guid;
            }
        }

        #endregion

        #region Public members

        /// <summary>
        /// The delete trigger is created lazily and only when it is missing from the bag.
        /// CancelChanges removes it, so the next activation after a cancel adds a fresh one.
        /// Tooltips are refreshed only on the first activation. Setting _isActivated also turns on
        /// the write-permission check for the projects folder in FolderChanging.
        /// </summary>
        public override void OnActivate()
        {
            ValuePropertyBag bag = PropertyBag;
            ValuePropertyTrigger deleteRenderFilesTrigger = bag.GetProperty(_deleteRenderFilesId) as ValuePropertyTrigger;
            if (deleteRenderFilesTrigger == null)
            {
                string tooltip = StringTranslator.GetString("Desktop.DeleteAux.ToolTip");
                deleteRenderFilesTrigger = new ValuePropertyTrigger(_deleteRenderFilesId, _deleteRenderFilesName, tooltip,
                    StringTranslator.GetString("Desktop.DeleteAux"), true, true, false, null,
                    new ValuePropertyBase.ChangeEventHandler(OnDeleteRenderFiles));
                bag.Add(deleteRenderFilesTrigger);
            }
            if (_isActivated == false)
            {
                UpdateToolTips();
                _isActivated = true;
            }

        }

        /// <summary>
        /// Removes the delete trigger before handing over to the base cancel logic, which leaves
        /// the bag without it until OnActivate runs again.
        /// </summary>
        public override bool CancelChanges()
        {
            ValuePropertyBag bag = PropertyBag;
            ValuePropertyTrigger deleteRenderFilesTrigger = bag.GetProperty(_deleteRenderFilesId) as ValuePropertyTrigger;
            if (deleteRenderFilesTrigger != null)
            {
                bag.RemoveProperty(deleteRenderFilesTrigger);
            }

            return base.CancelChanges();
        }

        /// <summary>
        /// Change handler shared by every folder property, and also called directly by
        /// GetDefaultBag. Only notifications for "Value" count. For the projects folder it runs
        /// only after activation: without write access it creates the default documents folder,
        /// switches the value to it and shows a warning. Each other folder refreshes its own
        /// tooltip. Unless the projects folder was left at its default, the panel is marked as
        /// having unsaved changes.
        /// </summary>
        private void  FolderChanging(ValuePropertyBase sender, string propertyName)
        {
            if (propertyName.Equals("Value") == false)
            {
                return;
            }

            bool changed = true;
           

            // _isActivated is false while the constructor builds the bag. So the write-access
            // check, the directory creation and the read of MCEDocumentsFolder all happen only for
            // changes made after OnActivate.
            if (sender.ID.Equals(_MCEDocumentsFolderId) && this._isActivated)
            {
              
                if (JalreVia.HasWriteRight(MCEDocumentsFolder) == false)
                {

                        // Creates the fallback folder first so the value switched to below points
                        // at an existing directory.
                        if (System.IO.Directory.Exists(_documentsBraverenDefaultPath) == false)
                        {
                            System.IO.Directory.CreateDirectory(_documentsBraverenDefaultPath);
                        }

                        MCEDocumentsFolder = _documentsBraverenDefaultPath;


                        String caption = StringTranslator.GetString("Desktop.StorageSettings.StorageLocationsMessageHeader");
                        String message = StringTranslator.GetString("Desktop.StorageSettings.NoPermissionWarningString1") + "\r\n" +
                            StringTranslator.GetString("Desktop.StorageSettings.NoPermissionWarningString2");
                        BraverenMessageBox.Show(System.Windows.Application.Current.MainWindow, message, caption, MessageBoxButton.OK);
                    
                }

                // Example: the projects folder is reset to its default path and the property
                // reports IsDefault, so changed stays false and no unsaved-changes notification is
                // raised.
                if (sender.IsDefault && MCEDocumentsFolder == _documentsBraverenDefaultPath)
                {
                    changed = false; // not changed if current value equals default
                }
            }
            if (sender.ID.Equals(_movieDocumentsFolderId))
            {
                // These calls pass true as the third argument to SetToolTip. UpdateToolTips passes
                // false for the same properties.
                InspectorFrameHelper.SetToolTip(sender, "Desktop.MovieDocuments.ToolTip", true, _isCreated);
            }
            if (sender.ID.Equals(_dvdDocumentsFolderFolderId))
            {
                InspectorFrameHelper.SetToolTip(sender, "Desktop.DVDDocuments.ToolTip", true, _isCreated);
            }
            if (sender.ID.Equals(_titleFilesFolderId))
            {
                InspectorFrameHelper.SetToolTip(sender, "Desktop.TitleFiles.ToolTip", true, _isCreated);
            }
            if (sender.ID.Equals(_renderFilesFolderId))
            {
                InspectorFrameHelper.SetToolTip(sender, "Desktop.AuxFiles.ToolTip", true, _isCreated);
            }
            if (sender.ID.Equals(_menuFilesFolderId))
            {
                InspectorFrameHelper.SetToolTip(sender, "Desktop.MenuFiles.ToolTip", true, _isCreated);
            }
            if (sender.ID.Equals(_templateFilesFolderId))
            {
                InspectorFrameHelper.SetToolTip(sender, "Desktop.TemplateFiles.ToolTip", true, _isCreated);
            }
            if (sender.ID.Equals(_restoreTargetFolderId))
            {
                InspectorFrameHelper.SetToolTip(sender, "Desktop.RestoreProject.ToolTip", true, _isCreated);
            }
            if (sender.ID.Equals(_maskFilesFolderId))
            {
                InspectorFrameHelper.SetToolTip(sender, "Desktop.MaskFiles.ToolTip", true, _isCreated);
            }
            
            // HasPanelUnsavedChanges is raised by name only. Its value comes from elsewhere, and
            // listeners re-query it.
            if (changed)
                {
                    _isFoldersChanged = true;
                    OnPropertyChanged("HasPanelUnsavedChanges");
                }            
        }

        /// <summary>
        /// Handler attached to the delete trigger. After deleting, it raises the unsaved-changes
        /// notification the same way FolderChanging does.
        /// </summary>
        private void OnDeleteRenderFiles(ValuePropertyBase sender, string propertyname)
        {
            DeleteRenderFiles();
            OnPropertyChanged("HasPanelUnsavedChanges");
        }

        /// <summary>
        /// Asks the runtime to delete its render files and refreshes tooltips only when the runtime
        /// reports success. Without a runtime it does nothing. The listed exception types are
        /// logged and swallowed, and any other exception propagates. The more specific types are
        /// caught first because C# requires a derived exception to be caught before its base type:
        /// ArgumentNullException before ArgumentException, and PathTooLongException and
        /// DirectoryNotFoundException before IOException.
        /// </summary>
        public void DeleteRenderFiles()
        {
            try
            {
                if ((_rt != null) && (_rt.DeleteRenderFiles()))
                {
                    UpdateToolTips();
                }
            }
            catch (ArgumentNullException ex)
            {
                LogException(ex);
            }
            catch (ArgumentException ex)
            {
                LogException(ex);
            }
            catch (System.Security.SecurityException ex)
            {
                LogException(ex);
            }
            catch (System.IO.PathTooLongException ex)
            {
                LogException(ex);
            }
            catch (System.IO.DirectoryNotFoundException ex)
            {
                LogException(ex);
            }
            catch (System.IO.IOException ex)
            {
                LogException(ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                LogException(ex);
            }

        }
        /// <summary>
        /// Resets the tooltip of each folder property present in the bag. Properties for disabled
        /// features were never added and are skipped by the null checks. The projects folder is
        /// looked up but gets no tooltip here.
        /// </summary>
        private void UpdateToolTips()
        {
            ValuePropertyBag bag = PropertyBag;


            ValuePropertyBase renderFilesFolder = bag.GetProperty(_renderFilesFolderId);
            if (renderFilesFolder != null)
            {
                InspectorFrameHelper.SetToolTip(renderFilesFolder, "Desktop.AuxFiles.ToolTip", false, _isCreated);
            }

            ValuePropertyBase mceDocumentsFolder = bag.GetProperty(_MCEDocumentsFolderId);
            ValuePropertyBase movieDocumentsFolder = bag.GetProperty(_movieDocumentsFolderId);
            if (movieDocumentsFolder != null)
            {
                InspectorFrameHelper.SetToolTip(movieDocumentsFolder, "Desktop.MovieDocuments.ToolTip", false, _isCreated);
            }
            ValuePropertyBase dvdDocumentsFolderFolder = bag.GetProperty(_dvdDocumentsFolderFolderId);
            if (dvdDocumentsFolderFolder != null)
            {
                InspectorFrameHelper.SetToolTip(dvdDocumentsFolderFolder, "Desktop.DVDDocuments.ToolTip", false, _isCreated);
            }
            ValuePropertyBase titleFilesFolder = bag.GetProperty(_titleFilesFolderId);
            if (titleFilesFolder != null)
            {
                InspectorFrameHelper.SetToolTip(titleFilesFolder, "Desktop.TitleFiles.ToolTip", false, _isCreated);
            }
            ValuePropertyBase menuFilesFolder = bag.GetProperty(_menuFilesFolderId);
            if (menuFilesFolder != null)
            {
                InspectorFrameHelper.SetToolTip(menuFilesFolder, "Desktop.MenuFiles.ToolTip", false, _isCreated);
            }
            ValuePropertyBase templateFilesFolder = bag.GetProperty(_templateFilesFolderId);
            if (templateFilesFolder != null)
            {
                InspectorFrameHelper.SetToolTip(templateFilesFolder, "Desktop.TemplateFiles.ToolTip", false, _isCreated);
            }
            ValuePropertyBase restoreTargetFolder = bag.GetProperty(_restoreTargetFolderId);
            if (restoreTargetFolder != null)
            {
                InspectorFrameHelper.SetToolTip(restoreTargetFolder, "Desktop.RestoreProject.ToolTip", false, _isCreated);
            }
            ValuePropertyBase maskFilesFolderId = bag.GetProperty(_maskFilesFolderId);
            if (maskFilesFolderId != null)
            {
                InspectorFrameHelper.SetToolTip(maskFilesFolderId, "Desktop.MaskFiles.ToolTip", false, _isCreated);
            }

        }
       
        /// <summary>
        /// Writes one multi-line block through DebugLog.Trace, with a separator line, the
        /// exception's full type name, its message and its stack trace, each starting on a new
        /// line.
        /// </summary>
        private void LogException(Exception ex)
        {

            String _LogString = String.Format("====================={0}Exception occured{0}Type: {1}{0}Message: {2}{0}StackTrace:{0}{3}{0}====================={0}",
                                              Environment.NewLine, ex.GetType().FullName, ex.Message, ex.StackTrace);
            DebugLog.Trace(912u, 0u, _LogString);
        }
        /// <summary>
        /// Expands the user temp symbolic path and turns forward slashes into backslashes. If the
        /// expansion returns null, null is returned.
        /// </summary>
        public string TempDocumentsFolder
        {
            get
            {
                string sTempDir = "";
                ISettings settings = PublicInterface.Get<ISettings>();
                sTempDir = settings.ExpandSymbolicPath("?{UserTemp}");
                if(sTempDir != null)
                {
                    sTempDir = sTempDir.Replace('/', '\\');
                }
                return sTempDir;
            }
           
        }

        /// <summary>
        /// Only set by GetDefaultBag. It is the documents folder under the user's Personal folder,
        /// and it is null before the bag is first built.
        /// </summary>
        public string DefaultDocumentsFolder
        {
            get
            {
                return _documentsBraverenDefaultPath;
            }
        }

        /// <summary>
        /// Reads and writes the bag property directly, so the property must exist in PropertyBag.
        /// The setter compares first, so assigning the current value raises no MCEDocumentsFolder
        /// notification.
        /// </summary>
        public string MCEDocumentsFolder
        {
            get
            {
                return (PropertyBag.GetProperty(_MCEDocumentsFolderId) as ValuePropertyString).Value;
            }
            set
            {
                if (MCEDocumentsFolder != value)
                {
                    (PropertyBag.GetProperty(_MCEDocumentsFolderId) as ValuePropertyString).Value = value;
                    OnPropertyChanged("MCEDocumentsFolder");
                }
            }
        }

        /// <summary>
        /// Same read/compare/write pattern as MCEDocumentsFolder, backed by the movie documents
        /// property.
        /// </summary>
        public string MovieDocumentsFolder
        {
            get
            {
                return (PropertyBag.GetProperty(_movieDocumentsFolderId) as ValuePropertyString).Value;
            }
            set
            {
                if (MovieDocumentsFolder != value)
                {
                    (PropertyBag.GetProperty(_movieDocumentsFolderId) as ValuePropertyString).Value = value;
                    OnPropertyChanged("MovieDocumentsFolder");
                }
            }
        }
        /// <summary>
        /// Localized default name offered for a new movie.
        /// </summary>
        public string MovieDocumentDefaultName
        {
            get
            {

                string name = StringTranslator.GetString("Desktop.NewMovieName");

                return name;

            }
        }
        /// <summary>
        /// GetDefaultBag adds the DVD property only when this feature is enabled. With the feature
        /// off, the getter returns an empty string instead of reading the bag. The setter compares
        /// against that getter result.
        /// </summary>
        public string DvdDocumentsFolder
        {
            get
            {
                IPixieHandler handler = PublicInterface.Get<IPixieHandler>();
                if (handler.IsFeatureEnabled(PixieFeatureenum.FeaturePixTTDVD))
                {
                    return (PropertyBag.GetProperty(_dvdDocumentsFolderFolderId) as ValuePropertyString).Value;
                }
                else
                {
                    return String.Empty;

                }
            }
            set
            {
                if (DvdDocumentsFolder != value)
                {
                    (PropertyBag.GetProperty(_dvdDocumentsFolderFolderId) as ValuePropertyString).Value = value;
                    OnPropertyChanged("DvdDocumentsFolder");
                }
            }
        }

        /// <summary>
        /// Backed by the title files property. GetDefaultBag fills its initial value from the
        /// Personal folder, not from the settings store.
        /// </summary>
        public string TitleFilesFolder
        {
            get
            {
                return (PropertyBag.GetProperty(_titleFilesFolderId) as ValuePropertyString).Value;
            }
            set
            {
                if (TitleFilesFolder != value)
                {
                    (PropertyBag.GetProperty(_titleFilesFolderId) as ValuePropertyString).Value = value;
                    OnPropertyChanged("TitleFilesFolder");
                }
            }
        }

        /// <summary>
        /// Localized default name for a new title file.
        /// </summary>
        public string TitleFileDefaultName
        {
            get
            {

                string name = StringTranslator.GetString("Desktop.NewTitleName");

                return name;

            }
        }
        /// <summary>
        /// GetDefaultBag creates the menu property only when the menus feature is enabled.
        /// Otherwise the getter returns an empty string.
        /// </summary>
        public string MenuFilesFolder
        {
            get
            {
                IPixieHandler handler = PublicInterface.Get<IPixieHandler>();
                if (handler.IsFeatureEnabled(PixieFeatureenum.FeaturePixTTMenus))
                {
                    return (PropertyBag.GetProperty(_menuFilesFolderId) as ValuePropertyString).Value;
                }
                else
                {
                    return String.Empty;
                }
            }
            set
            {
                if (MenuFilesFolder != value)
                {
                    (PropertyBag.GetProperty(_menuFilesFolderId) as ValuePropertyString).Value = value;
                    OnPropertyChanged("MenuFilesFolder");
                }
            }
        }

        /// <summary>
        /// Localized default name for a new menu file.
        /// </summary>
        public string MenuFileDefaultName
        {
            get
            {

                string name = StringTranslator.GetString("Desktop.NewMenuName");

                return name;

            }
        }
        /// <summary>
        /// Backed by the template files property, which is always present in the bag.
        /// </summary>
        public string TemplateFilesFolder
        {
            get
            {
                return (PropertyBag.GetProperty(_templateFilesFolderId) as ValuePropertyString).Value;
            }
            set
            {
                if (TemplateFilesFolder != value)
                {
                    (PropertyBag.GetProperty(_templateFilesFolderId) as ValuePropertyString).Value = value;
                    OnPropertyChanged("TemplateFilesFolder");
                }
            }
        }

        /// <summary>
        /// Localized default name for a new template.
        /// </summary>
        public string TemplateFileDefaultName
        {
            get
            {
                return StringTranslator.GetString("Desktop.NewTemplateName");
            }
        }

      

        /// <summary>
        /// Backed by the property with ID RestoreTargetFolder. Its notification name is
        /// RestoreProjectFolder.
        /// </summary>
        public string RestoreProjectFolder
        {
            get
            {
                return (PropertyBag.GetProperty(_restoreTargetFolderId) as ValuePropertyString).Value;
            }
            set
            {
                if (RestoreProjectFolder != value)
                {
                    (PropertyBag.GetProperty(_restoreTargetFolderId) as ValuePropertyString).Value = value;
                    OnPropertyChanged("RestoreProjectFolder");
                }
            }
        }

        /// <summary>
        /// Raw, unexpanded value of the render folder property. The property exists only when a
        /// runtime was available while the bag was built.
        /// </summary>
        public string RenderFilesFolder
        {
            get
            {
                return (PropertyBag.GetProperty(_renderFilesFolderId) as ValuePropertyString).Value;
            }
            set
            {
                if (RenderFilesFolder != value)
                {
                    (PropertyBag.GetProperty(_renderFilesFolderId) as ValuePropertyString).Value = value;
                    OnPropertyChanged("RenderFilesFolder");
                }
            }
        }
        /// <summary>
        /// Tied to the feature flag that controls whether GetDefaultBag adds the mask property.
        /// Otherwise it returns an empty string.
        /// </summary>
        public string MaskFilesFolder
        {
            get
            {
                IPixieHandler handler = PublicInterface.Get<IPixieHandler>();
                if (handler.IsFeatureEnabled(PixieFeatureenum.FeaturePixHalo))
                {
                    return (PropertyBag.GetProperty(_maskFilesFolderId) as ValuePropertyString).Value;
                }

                return string.Empty;
            }
            set
            {
                if (MaskFilesFolder != value)
                {
                    (PropertyBag.GetProperty(_maskFilesFolderId) as ValuePropertyString).Value = value;
                    OnPropertyChanged("MaskFilesFolder");
                }
            }
        }
        /// <summary>
        /// Localized default name for a new mask file.
        /// </summary>
        public string MaskFileDefaultName
        {
            get
            {
                return StringTranslator.GetString("Desktop.NewMaskName");
            }
        }
        public string Description
        {
            get
            {
                return "Folder Settings of ControlPanel";
            }
        }

        /// <summary>
        /// Runs only when changes are applied. A non-empty render folder is compared with the
        /// runtime's current path, expanded by GetRenderPath(). If they differ, the old render
        /// files are deleted through the runtime first and then the runtime's RenderPath is set to
        /// the new value. The stored value is passed on without expansion.
        /// </summary>
        public override void OnClose(bool apply)
        {
            if (apply)
            {
                if (_rt != null)
                {
                    ValuePropertyBag bag = PropertyBag;
                    ValuePropertyString valueProperty = bag.GetProperty(_renderFilesFolderId) as ValuePropertyString;
                    if ((valueProperty != null) && (string.IsNullOrEmpty(valueProperty.Value) == false))
                    {
                        if (valueProperty.Value != GetRenderPath())
                        {
                            _rt.DeleteRenderFiles();
                            _rt.RenderPath = valueProperty.Value;
                        }
                    }
                }
                String caption = StringTranslator.GetString("Desktop.StorageSettings.StorageLocationsMessageHeader");
                String message = StringTranslator.GetString("Desktop.StorageSettings.StorageLocationsChanges");
                // The notice is shown once per batch of folder changes. Clearing the flag keeps a
                // later apply without new changes from showing it again.
                if (_isFoldersChanged)
                {
                    BraverenMessageBox.Show(System.Windows.Application.Current.MainWindow, message, caption, MessageBoxButton.OK);
                    _isFoldersChanged = false;
                }
            }
        }


        /// <summary>
        /// The flag is cleared before ApplyChanges, so a following OnClose(true) shows no change
        /// notice unless folders change again.
        /// </summary>
        public void SaveChanges()
        {
            _isFoldersChanged = false;
            ApplyChanges();
        }
        #endregion

        #region Private members

        /// <summary>
        /// With version -1 this returns the expanded default render location. For any other version
        /// it expands the company app-data path, cuts off its last two segments and appends the
        /// RalveTia_&lt;version&gt; scratch Render subpath. Example: an expansion of X:\a\b\c gives
        /// X:\a, then X:\a\RalveTia_5\Studio\Scratch\Render for version 5. A null final expansion
        /// falls back to the unexpanded default symbol.
        /// </summary>
        private string GetDefaultRenderPath(int version)
        {

            ISettings settings = PublicInterface.Get<ISettings>();

            string customPath = String.Empty;
            if (version == -1)
            {
                customPath = _defaultRenderPath + "Render";
            }
            else
            {
                customPath = settings.ExpandSymbolicPath("?{UserCompanyAppData}");
                customPath = customPath.Replace('/', System.IO.Path.DirectorySeparatorChar);
                // Each LastIndexOf and Substring pair removes the text from the last separator
                // onward. So a trailing separator would use up one of the two cuts.
                int backslash = customPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                customPath = customPath.Substring(0, backslash);
                backslash = customPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                customPath = customPath.Substring(0, backslash);
                customPath = customPath + "\\RalveTia_" + version.ToString() + "\\Studio\\Scratch\\Render";
            }
            // Forward slashes are normalized here as well, so both branches return the platform
            // separator.
            string renderPath = (settings.ExpandSymbolicPath(customPath) ?? _defaultRenderPath).Replace('/', System.IO.Path.DirectorySeparatorChar);
            return renderPath;
        }
        /// <summary>
        /// Resolves the render folder and returns an empty string when there is no runtime. Version
        /// -1 takes the runtime's current RenderPath and -2 takes the default symbol. Any other
        /// value reads the XML tree stored for that settings version and takes the
        /// RenderFilesFolder attribute of its FolderSettings root. An empty or missing result falls
        /// back to the default, and the chosen path is then expanded with slashes normalized.
        /// </summary>
        private string GetRenderPath(int version = -1)
        {
            string path = String.Empty;

            if (_rt != null)
            {
                ISettings settings = PublicInterface.Get<ISettings>();

                string customPath = String.Empty;
                if (version == -1) // get from runtime
                {
                    customPath = _rt.RenderPath;

                }
                else if (version == -2) // get default
                {
                    customPath = _defaultRenderPath;
                }
                else // get from regedit
                {
                    // Reads from the "ControlPanel" section under this model's ID-based key,
                    // passing the version as the last argument of ReadSettingString. The empty
                    // default makes LoadXml throw XmlException when nothing is stored.
                    string settingsValueTree = settings.ReadSettingString("ControlPanel", "InspectorModel_" + Id.ToString(), String.Empty, Convert.ToUInt32(version));
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(settingsValueTree);
                        // "FolderSettings" is the name given to the bag in GetDefaultBag.
                        XmlElement el = doc.SelectSingleNode("FolderSettings") as XmlElement;

                        if (el.HasAttribute(_renderFilesFolderId))
                        {
                            customPath = el.GetAttribute(_renderFilesFolderId);
                        }
                    }
                    catch (XmlException)
                    { }
                }
                if (String.IsNullOrEmpty(customPath))
                {
                    customPath = _defaultRenderPath;
                }

                path = (settings.ExpandSymbolicPath(customPath) ?? _defaultRenderPath).Replace('/', System.IO.Path.DirectorySeparatorChar);
            }
            return path;
        }
        /// <summary>
        /// Builds a fresh bag in display order: an empty header, the description text, a section
        /// header, the folder properties, a second section header, then the render folder. Each
        /// folder property is wired to FolderChanging. When callFolderChanging is true, each one is
        /// also passed through FolderChanging right after it is added. The version argument only
        /// affects the render folder, through GetDefaultRenderPath and GetRenderPath.
        /// </summary>
        private ValuePropertyBag GetDefaultBag(bool callFolderChanging, int version = -1)
        {

            ValuePropertyBag bag = new ValuePropertyBag("FolderSettings");

            IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();

            string labelHeader = String.Empty;
            ValuePropertyNonSerializableLabel headerProperty = new ValuePropertyNonSerializableLabel(
                ValuePropertyHeaderId, labelHeader, labelHeader, "",
                true, true, true, typeof(InspectorItemLabel).AssemblyQualifiedName);
            bag.Add(headerProperty);

            string labelText = StringTranslator.GetString("Desktop.StorageSettings.StorageLocationsDescription");
            ValuePropertyNonSerializableString textProperty = new ValuePropertyNonSerializableString(
                ValuePropertyTextId, String.Empty, String.Empty, labelText, true, true, true, false, typeof(InspectorItemTextBlock).AssemblyQualifiedName);
            bag.Add(textProperty);

            // Header 2
            string labelHeader2 = StringTranslator.GetString("Desktop.StorageSettings.StorageLocationsPT");
            ValuePropertyNonSerializableLabel headerProperty2 = new ValuePropertyNonSerializableLabel(
                ValuePropertyHeader2Id, labelHeader2, labelHeader2, "",
                true, true, true, typeof(InspectorItemLabel).AssemblyQualifiedName)
            {
                IsHeaderSection = true
            };
            bag.Add(headerProperty2);

            labelText = StringTranslator.GetString("Desktop.DocumentsBraverenPath");

            string documentsPath = "";
            ISettings settings = PublicInterface.Get<ISettings>();

            // Sets the shared default documents path as a side effect. The projects, movie and DVD
            // reads below use it as their fallback, and FolderChanging compares against it.
            _documentsBraverenDefaultPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), labelText);


            labelText = StringTranslator.GetString("Desktop.TitlesBraverenPath");
            string titlesPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), labelText);
            labelText = StringTranslator.GetString("Desktop.MenusBraverenPath");
            string menusPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), labelText);
            labelText = StringTranslator.GetString("Desktop.TemplatesBraverenPath");
            string templatesPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), labelText);
            labelText = StringTranslator.GetString("Desktop.RestoreBraverenPath");
            string restorePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), labelText);

            labelText = StringTranslator.GetString("Desktop.MaskBraverenPath");
            string maskPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), labelText);

            // Same section name that GetRenderPath and LoadPrevVersionSettings derive from Id.
            string settingsSection = "InspectorModel_" + _guid.ToString();

            labelText = StringTranslator.GetString("Desktop.MCEProjects");
            // Only the projects, movie and DVD folders are read from the settings store here. The
            // title, mask, menu, template and restore folders start from fixed paths under the
            // user's Personal folder.
            documentsPath = settings.ReadSettingString(settingsSection, _MCEDocumentsFolderId, _documentsBraverenDefaultPath);
            ValuePropertyString mceDocumentsFolder = new ValuePropertyString(_MCEDocumentsFolderId,
               labelText, null, documentsPath, true, true, false, false, "defaultfolderpath", new ValuePropertyBase.ChangeEventHandler(FolderChanging));
            bag.Add(mceDocumentsFolder);
            if (callFolderChanging)
            {
                FolderChanging(mceDocumentsFolder, "Value");
            }

            labelText = StringTranslator.GetString("Desktop.MovieDocuments");
            string movieDocumentsFolder = settings.ReadSettingString(settingsSection, _movieDocumentsFolderId, _documentsBraverenDefaultPath);
            ValuePropertyString movieDocumentsProperty = new ValuePropertyString(_movieDocumentsFolderId,
               labelText, null, movieDocumentsFolder, true, true, false, false, "defaultfolderpath", new ValuePropertyBase.ChangeEventHandler(FolderChanging));
            bag.Add(movieDocumentsProperty);
            if (callFolderChanging)
            {
                FolderChanging(movieDocumentsProperty, "Value");
            }
            // add DVD field only if it's enabled
            if (pixieHandler.IsFeatureEnabled(PixieFeatureenum.FeaturePixTTDVD))
            {
                labelText = StringTranslator.GetString("Desktop.DVDDocuments");

                string dvdDocumentsFolder = settings.ReadSettingString(settingsSection, _dvdDocumentsFolderFolderId, _documentsBraverenDefaultPath);
                ValuePropertyString dvdDocumentsFolderProperty = new ValuePropertyString(_dvdDocumentsFolderFolderId,
                   labelText, null, dvdDocumentsFolder, true, true, false, false, "defaultfolderpath", new ValuePropertyBase.ChangeEventHandler(FolderChanging));
                bag.Add(dvdDocumentsFolderProperty);
                if (callFolderChanging)
                {
                    FolderChanging(dvdDocumentsFolderProperty, "Value");
                }
            }
            labelText = StringTranslator.GetString("Desktop.TitleFiles");
            ValuePropertyString titleFilesFolderProperty = new ValuePropertyString(_titleFilesFolderId,
                labelText, labelText, titlesPath, true, true, false, false, "defaultfolderpath", new ValuePropertyBase.ChangeEventHandler(FolderChanging));
            bag.Add(titleFilesFolderProperty);
            if (callFolderChanging)
            {
                FolderChanging(titleFilesFolderProperty, "Value");
            }
            if (pixieHandler.IsFeatureEnabled(PixieFeatureenum.FeaturePixHalo))
            {
                labelText = StringTranslator.GetString("Desktop.MaskFiles");
                ValuePropertyString maskFilesFolderProperty = new ValuePropertyString(_maskFilesFolderId,
                    labelText, labelText, maskPath, true, true, false, false, "defaultfolderpath", new ValuePropertyBase.ChangeEventHandler(FolderChanging));
                bag.Add(maskFilesFolderProperty);
                if (callFolderChanging)
                {
                    FolderChanging(maskFilesFolderProperty, "Value");
                }

            }

            // add menu templates only whet TT
            if (pixieHandler.IsFeatureEnabled(PixieFeatureenum.FeaturePixTTMenus))
            {
                labelText = StringTranslator.GetString("Desktop.MenuFiles");
                ValuePropertyString menuFilesFolderProperty = new ValuePropertyString(_menuFilesFolderId,
                    labelText, labelText, menusPath, true, true, false, false, "defaultfolderpath", new ValuePropertyBase.ChangeEventHandler(FolderChanging));
                bag.Add(menuFilesFolderProperty);
                if (callFolderChanging)
                {
                    FolderChanging(menuFilesFolderProperty, "Value");
                }
            }

            labelText = StringTranslator.GetString("Desktop.TemplateFiles");
            ValuePropertyString templateFilesFolderProperty = new ValuePropertyString(_templateFilesFolderId,
                labelText, labelText, templatesPath, true, true, false, false, "defaultfolderpath", new ValuePropertyBase.ChangeEventHandler(FolderChanging));
            bag.Add(templateFilesFolderProperty);
            if (callFolderChanging)
            {
                FolderChanging(templateFilesFolderProperty, "Value");
            }

            labelText = StringTranslator.GetString("Desktop.RestoreProject");
            ValuePropertyString restoreProjectFolderProperty = new ValuePropertyString(_restoreTargetFolderId,
                labelText, labelText, restorePath, true, true, false, false, "defaultfolderpath", new ValuePropertyBase.ChangeEventHandler(FolderChanging));
            bag.Add(restoreProjectFolderProperty);
            if (callFolderChanging)
            {
                FolderChanging(restoreProjectFolderProperty, "Value");
            }

            // Header 4
            string labelHeader4 = StringTranslator.GetString("Desktop.StorageSettings.StorageLocationsR");
            headerProperty = new ValuePropertyNonSerializableLabel(
                ValuePropertyHeader4Id, labelHeader4, "", "",
                true, true, true, typeof(InspectorItemLabel).AssemblyQualifiedName)
            {
                IsHeaderSection = true
            };
            bag.Add(headerProperty);

            // The default path is passed to the constructor in the same position as the other
            // folders' initial values, and is then replaced with the current path. With version -1
            // the current path is the runtime's RenderPath.
            String defaultRenderPath = GetDefaultRenderPath(version);
            String renderPath = GetRenderPath(version);
            // An empty renderPath means no runtime was available, and then no render folder
            // property is added at all.
            if (renderPath.Length > 0)
            {
                labelText = StringTranslator.GetString("Desktop.AuxFiles");
                ValuePropertyString renderPathProperty = new ValuePropertyString(_renderFilesFolderId,
                    labelText, labelText, defaultRenderPath, true, true, false, false, "defaultfolderpath", new ValuePropertyBase.ChangeEventHandler(FolderChanging));

                renderPathProperty.Value = renderPath;

                bag.Add(renderPathProperty);

                if (callFolderChanging)
                {
                    FolderChanging(renderPathProperty, "Value");
                }
            }

            return bag;
        }

        /// <summary>
        /// Imports folder choices from the previous major version. The major version of
        /// RenroTia.exe is read and reduced by one, so file major 7 gives version 6. A bag for that
        /// version is built without FolderChanging, and its stored tree is merged in, using the
        /// bag's own tree as the default when nothing is stored. It returns early when the
        /// executable path cannot be resolved.
        /// </summary>
        public void LoadPrevVersionSettings()
        {
            ISettings settings = PublicInterface.Get<ISettings>();

            string ralveTiaPath = String.Empty;
            if (JalreVia.RestoreSymbolicPath(settings, "?{AppDir}RenroTia.exe", out ralveTiaPath) == false)
            {
                return;

            }

            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(ralveTiaPath);
            int version = fvi.FileMajorPart - 1;
            ValuePropertyBag bag = GetDefaultBag(false, version);

            string settingsValueTree = settings.ReadSettingString("ControlPanel", "InspectorModel_" + Id.ToString(),
                                                                  bag.XMLValueTree, Convert.ToUInt32(version));

            bag.XMLMerge(settingsValueTree);

            // Only properties still at their default take the old value, so folders the user has
            // already changed are kept. The copy goes through the text form, ValueToText and
            // TextToValue, and is skipped where the old property is absent or also at default.
            foreach (ValuePropertyBase vp in PropertyBag.ValuePropertyList)
            {
                if (vp.IsDefault == false)
                {
                    continue;
                }
                ValuePropertyBase vprev = bag.GetProperty(vp.ID);
                if ((vprev != null) && (vprev.IsDefault == false))
                {

                    vp.TextToValue(vprev.ValueToText());
                }
            }
            // Cleared after the copy, so values imported here do not produce the storage-location
            // notice in OnClose.
            _isFoldersChanged = false;
        }
        #endregion

        /// <summary>
        /// Set by FolderChanging. Cleared by the constructor, OnClose, SaveChanges and
        /// LoadPrevVersionSettings. It decides whether OnClose shows the change notice.
        /// </summary>
        bool _isFoldersChanged;
        /// <summary>
        /// False while the constructor builds the bag and true afterwards. It is passed to every
        /// SetToolTip call.
        /// </summary>
        bool _isCreated;

        /// <summary>
        /// Runtime service taken from PublicInterface. Every use is null-checked, and without it
        /// render paths resolve to empty and the render property is left out.
        /// </summary>
        IRuntime _rt = null;
        /// <summary>
        /// Set on the first OnActivate. It limits the tooltip refresh to the first activation and
        /// enables the write-access check in FolderChanging.
        /// </summary>
        bool _isActivated = false;
        string _documentsBraverenDefaultPath;
    }
}
