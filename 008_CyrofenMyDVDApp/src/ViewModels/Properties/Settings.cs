/*
 * Typed, per-user settings, each read and written through the class's indexer under a key equal to
 * its property name. Each default string is converted to the property's type when no stored value
 * exists, so an enum default must spell a member of that enum. Every getter casts the stored
 * object straight to the property's type.
 */
using System.Configuration;
using Cyrofen.MyDVDApp.Interfaces;
using Cyrofen.MyDVDApp.Models.DVDProject;

namespace Cyrofen.MyDVDApp.ViewModels.Properties {
    
    /// <summary>
    /// The user's settings that the application controller keeps between runs. A new user sees the
    /// start-up page and starts a 16:9 DVD project in the MagicDVD page.
    /// </summary>
    internal sealed partial class Settings {
        
        /// <summary>
        /// True by default, so a first run shows the start-up page.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        public bool ShowProjectSelectionPage {
            get { return (bool)this["ShowProjectSelectionPage"]; }
            set { this["ShowProjectSelectionPage"] = value; }
        }
        
        /// <summary>
        /// The default "DVDProject" must name a MyDVDProjectType member.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("DVDProject")]
        public MyDVDProjectType LastProjectType {
            get { return (MyDVDProjectType)this["LastProjectType"]; }
            set { this["LastProjectType"] = value; }
        }
        
        /// <summary>
        /// "MagicDVD" names the same ViewMode member that ViewManager keys its first page by.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("MagicDVD")]
        public ViewMode LastWorkPageView {
            get { return (ViewMode)this["LastWorkPageView"]; }
            set { this["LastWorkPageView"] = value; }
        }
        
        /// <summary>
        /// Empty until a project has been opened or saved.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("")]
        public string LastOpenedOrSavedProject {
            get { return (string)this["LastOpenedOrSavedProject"]; }
            set { this["LastOpenedOrSavedProject"] = value; }
        }
        
        /// <summary>
        /// True by default: new projects start as 16:9.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        public bool DefaultProjectAspectIs16x9 {
            get { return (bool)this["DefaultProjectAspectIs16x9"]; }
            set { this["DefaultProjectAspectIs16x9"] = value; }
        }
        
        /// <summary>
        /// Empty means no default theme has been chosen.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("")]
        public string DefaultProjectTheme {
            get { return (string)this["DefaultProjectTheme"]; }
            set { this["DefaultProjectTheme"] = value; }
        }
        
        /// <summary>
        /// Empty means no folder has been chosen yet for saving new projects.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("")]
        public string DefaultSavedProjectFolder4NewProject {
            get { return (string)this["DefaultSavedProjectFolder4NewProject"]; }
            set { this["DefaultSavedProjectFolder4NewProject"] = value; }
        }
    }
}
