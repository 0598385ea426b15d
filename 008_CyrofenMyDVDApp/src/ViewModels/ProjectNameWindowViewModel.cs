/*
 * Suggests a folder and a file name that does not clash for a new project, and lets the user pick
 * another folder. The constructor takes the folder from the DefaultSavedProjectFolder4NewProject
 * setting or else the Personal folder. It then builds a name from the current short date and a
 * numeric suffix that no .MyDVD file there already contains. NewProjectFileFullName joins the
 * folder and the name with the MyDVD extension, and IsNewProjectFileExisted checks that full path
 * on disk.
 */
using Cyrofen.MyDVDApp.Interfaces;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;

namespace Cyrofen.MyDVDApp.ViewModels
{
    public class ProjectNameWindowViewModel : ViewModelBase
    {
        public ProjectNameWindowViewModel(IApplicationController appController) : base(appController)
        {
            //set default project save to folder path
            NewProjectFileOfPath = string.IsNullOrEmpty(_AppController.GetSetting("DefaultSavedProjectFolder4NewProject") as string) ?
                Environment.GetFolderPath(Environment.SpecialFolder.Personal) :
                _AppController.GetSetting("DefaultSavedProjectFolder4NewProject") as string;
            // Replaces the culture's date separator with underscores so the date can sit in a file
            // name; with separator "/" each "/" becomes "_".
            var strProjectName = System.DateTime.Now.ToShortDateString().Replace(System.Globalization.DateTimeFormatInfo.CurrentInfo.DateSeparator, "_");
            //set default new project file name
            if (!Directory.Exists(NewProjectFileOfPath))
                NewProjectFileOfPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // This runs after the fallback above, so the listing never targets a configured folder
            // that has gone missing, which would make GetFiles throw.
            var folderFiles = Directory.GetFiles(NewProjectFileOfPath, strProjectName + "*.MyDVD");
            var unduplicateName = string.Empty;
            // The search starts one past the number of matching files, so with two matching files
            // the first candidate is suffix 3. A candidate is rejected if any existing path
            // contains it as a substring, so a file ending in _30 also rules out _3, and the loop
            // moves on to the next suffix.
            var suffixIndex = folderFiles.Length;
            while (true)
            {
                suffixIndex++;
                var fileName = strProjectName + "_" + suffixIndex.ToString();
                if (string.IsNullOrEmpty(folderFiles.FirstOrDefault<string>((str) => { return str.IndexOf(fileName) >= 0; })))
                {
                    unduplicateName = fileName;
                    break;
                }
            }
            NewProjectFileOfName = unduplicateName;
        }
        private string _NewProjectFileOfPath;
        private string _NewProjectFileOfName;
        public string NewProjectFileOfPath
        {
            get { return _NewProjectFileOfPath; }
            set
            {
                SetProperty(ref _NewProjectFileOfPath, value, nameof(NewProjectFileOfPath));
            }
        }

        public string NewProjectFileOfName
        {
            get { return _NewProjectFileOfName; }
            set
            {
                SetProperty(ref _NewProjectFileOfName, value, nameof(NewProjectFileOfName));
            }
        }

        /// <summary>
        /// Path.ChangeExtension replaces any extension already in the name: "Trip.v2" becomes
        /// "Trip.MyDVD".
        /// </summary>
        public string NewProjectFileFullName
        {
            get
            {
                string strNewFileName = Path.ChangeExtension(NewProjectFileOfName, "MyDVD");
                return Path.Combine(NewProjectFileOfPath, strNewFileName);
            }

        }
        /// <summary>
        /// Stores the chosen folder in NewProjectFileOfPath and returns it only when the dialog
        /// ends with Ok; on cancel it returns the current folder unchanged.
        /// </summary>
        public string SelectProjectSaveToFolder(Window ownerWnd)
        {
            string NewPath = NewProjectFileOfPath;
            CommonOpenFileDialog openFolderDlg = new CommonOpenFileDialog();
            openFolderDlg.IsFolderPicker = true;
            openFolderDlg.Multiselect = false;
            openFolderDlg.InitialDirectory = NewProjectFileOfPath as string;
            openFolderDlg.Title = _AppController.GetStringResource("AppTitle") as string;
            if (CommonFileDialogResult.Ok == openFolderDlg.ShowDialog(ownerWnd))
            {
                NewProjectFileOfPath = openFolderDlg.FileName;
                NewPath = NewProjectFileOfPath;
            }

            return NewPath;
        }
        public bool IsNewProjectFileExisted()
        {
            return (File.Exists(NewProjectFileFullName));
        }
    }
}
