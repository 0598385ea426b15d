/*
 * Drives the startup window, where the user picks a project type, opens a project or reopens the
 * last one. The constructor reads which project types the configuration file allows into four
 * enable flags. Several properties pass straight through to the application controller: the last
 * project type, the last opened project and whether to show the selection page.
 * GetProjectFileNameFromOpenfileDialog only configures an open-file dialog, and showing it is left
 * to the caller.
 */
using Cyrofen.MyDVDApp.Interfaces;
using Cyrofen.MyDVDApp.Models.DVDProject;
using Cyrofen.MyDVDApp.Utility;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq.Expressions;

namespace Cyrofen.MyDVDApp.ViewModels
{
    public sealed class StartUpWindowViewModel : ViewModelBase
    {
        private bool _HideCloseButton;
        private bool _IsMagicProject;
        private bool _ShowStartupWindow;       
        private bool _ShowOpenProjectEntries;
        private bool _DVDProjectEnabled;
        private bool _AVCHDProjectEnabled;
        private bool _BDProjectEnabled;
        private bool _UHD_BDrojectEnabled;

        public StartUpWindowViewModel(IApplicationController appController) : base(appController)
        {
            // The backing field holds the inverse of ShowProjectSelectionPage, which matches the
            // DontShowStartupWindow property that exposes it.
            _ShowStartupWindow = !appController.ShowProjectSelectionPage;
            OpenProjectFromProjectFileName = string.Empty;
            _ShowOpenProjectEntries = true;
            _HideCloseButton = false;
            IDictionary<string, bool> allowedPrjTypes = UtilityFunction.CheckAllowedProjectTypesFromConfiguraionFile();

            // The assert only runs in debug builds; in a release build a null dictionary makes the
            // foreach throw.
            Debug.Assert(allowedPrjTypes != null);

            // Keys other than the four known ones are ignored, and a type missing from the
            // dictionary keeps its flag false.
            foreach (var prjType in allowedPrjTypes)
            {
                if (prjType.Key == "dvd-project")
                {
                    DVDProjectEnabled = prjType.Value;
                }
                else if (prjType.Key == "avchd-project")
                {
                    AVCHDProjectEnabled = prjType.Value;
                }
                else if (prjType.Key == "bd-project")
                {
                    BDProjectEnabled = prjType.Value;
                }
                else if (prjType.Key == "uhdbd-project")
                {
                    UHD_BDrojectEnabled = prjType.Value;
                }
            }
        }

        public ProjectNameWindowViewModel SubWndVM { get; set; }

        public bool HideCloseButton
        {
            get { return _HideCloseButton; }
            set { SetProperty(ref _HideCloseButton, value, () => HideCloseButton); }
        }

        public bool IsMagicProject
        {
            get { return _IsMagicProject; }
            set { SetProperty(ref _IsMagicProject, value, () => IsMagicProject); }
        }

        /// <summary>
        /// Stores the value and writes its inverse to ShowProjectSelectionPage, so checking "don't
        /// show" turns the selection page off in the controller.
        /// </summary>
        public bool DontShowStartupWindow
        {
            get { return _ShowStartupWindow; }
            set
            {
                SetProperty(ref _ShowStartupWindow, value, () => DontShowStartupWindow);
                _AppController.ShowProjectSelectionPage = !value;
            }
        }

        /// <summary>
        /// There is no backing field: reads and writes go to the controller's LastProjectType, and
        /// no change notification is raised.
        /// </summary>
        public MyDVDProjectType MyDVDProjectType
        {
            set { _AppController.LastProjectType = value; }
            get { return _AppController.LastProjectType; }
        }

        /// <summary>
        /// Returns false when no last project is recorded or when its file no longer exists on
        /// disk.
        /// </summary>
        public bool HasRecentOpenedProject
        {
            get
            {
                if (string.IsNullOrEmpty(_AppController.LastOpenedOrSavedProject))
                {
                    return false;
                }
                else if (!File.Exists(_AppController.LastOpenedOrSavedProject))
                {
                    return false;
                }
                else
                    return true;
            }
        }

        public string OpenProjectFromProjectFileName
        {
            get; set;
        }

        public bool IsNewProjectMode
        {
            get; set;
        }


        /// <summary>
        /// Returns a configured dialog without showing it. The filter limits choices to *.mydvd
        /// files, with the localized description in front, and CheckFileExists rejects names that
        /// don't exist.
        /// </summary>
        public OpenFileDialog GetProjectFileNameFromOpenfileDialog()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Multiselect = false;
            ofd.Filter = _AppController.GetStringResource("Project_File_Filter_Desp") + "(*.mydvd)|*.mydvd";
            ofd.Title = _AppController.GetStringResource("Project_Open");
            ofd.CheckFileExists = true;

            return ofd;
        }

        /// <summary>
        /// Copies the recorded path as it is, with no existence check, unlike
        /// GetLastOpenedProjectFileName.
        /// </summary>
        public void OpenLastProject()
        {
            OpenProjectFromProjectFileName = _AppController.LastOpenedOrSavedProject;
        }

        public string GetLastOpenedProjectFileName()
        {
            if (HasRecentOpenedProject )
            {
                return _AppController.LastOpenedOrSavedProject;
            }
            else
                return string.Empty;
        }

        public bool ShowOpenProjectEntries
        {
            set
            {
                SetProperty(ref _ShowOpenProjectEntries, value, () => ShowOpenProjectEntries);
            }
            get
            {
                return _ShowOpenProjectEntries;
            }
        }

        public bool DVDProjectEnabled
        {
            set
            {
                SetProperty(ref _DVDProjectEnabled, value, () => DVDProjectEnabled);
            }
            get { return _DVDProjectEnabled; }

        }

        public bool AVCHDProjectEnabled
        {
            set
            {
                SetProperty(ref _AVCHDProjectEnabled, value, () => AVCHDProjectEnabled);
            }
            get { return _AVCHDProjectEnabled; }
        }

        public bool BDProjectEnabled
        {
            set
            {
                SetProperty(ref _BDProjectEnabled, value, () => BDProjectEnabled);
            }
            get
            {
                return _BDProjectEnabled; 
            }

        }

        public bool UHD_BDrojectEnabled
        {
            set
            {
                SetProperty(ref _UHD_BDrojectEnabled, value, () => UHD_BDrojectEnabled);
            }
            get { return _UHD_BDrojectEnabled; }

        }

        /// <summary>
        /// Converts each of the BD, AVCHD and DVD flags to 0 or 1 and adds them up. BD alone
        /// enabled gives 1 and returns true; BD and DVD together give 2 and return false. The Ultra
        /// HD flag is not part of the sum.
        /// </summary>
        public bool IsOnlyOneProjectType()
        {
            if ((Convert.ToInt32(BDProjectEnabled) + Convert.ToInt32(AVCHDProjectEnabled) + Convert.ToInt32(DVDProjectEnabled)) == 1)
                return true;
            else
                return false;
        }


    }

}
