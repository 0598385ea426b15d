/*
 * Keeps a grid of movie slots that mirrors the project's titles in order and grows one row of
 * MovieContainerCountInLine slots at a time. _CandidateMovieContainerIdx marks the next free slot.
 * Title-changed events from the project manager fill slots there, remove slots and move it back,
 * or update a slot in place. Add, delete and replace calls go to the project manager first and
 * then set IsTitleListChanged. PrepareProjectForBurnOrPreviewOr2AdvancedMode reads that flag to
 * rebuild the project from the used slots, then clears it.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Cyrofen.MyDVDApp.Interfaces;
using Cyrofen.MyDVDApp.Models;
using System.Windows;
using System.Windows.Input;
using Cyrofen.MyDVDApp.ViewModels;
using Cyrofen.MyDVDApp.Models.DVDProject;
using System.IO;
using System.Threading.Tasks;
namespace Cyrofen.MyDVDApp.ViewModels
{
    public class DraggableMovieListControlViewModel : ViewModelBase
    {
        private const uint MIN_MOVIE_NUMBER = 5;

        private ObservableCollection<MovieContainerViewModel> _MovieContainerList;
        /// <summary>
        /// Read at each growth, so a change affects only rows added afterwards.
        /// </summary>
        public uint MovieContainerCountInLine
        {
            get { return _MovieContainerCountInLine; }
            set { _MovieContainerCountInLine = value; }
        }

        private uint _MovieContainerCountInLine = 5;

        // Used to highlight the next available item slot.
        private int _CandidateMovieContainerIdx = 0;

        /// <summary>
        /// Starts with one row of empty slots and the candidate at the first slot.
        /// </summary>
        public DraggableMovieListControlViewModel(IApplicationController appcontroller)
            : base(appcontroller)
        {
            _MovieContainerList = new ObservableCollection<MovieContainerViewModel>();
            PrepareNewMovieContainers();
            SetupNotifications();
            IsTitleListChanged = false;
        }

        /// <summary>
        /// Passing false detaches the handler; attaching twice without detaching would make each
        /// title event run the handler twice.
        /// </summary>
        public void SetupNotifications(bool bAttach = true)
        {
            if (bAttach)
            {
                DVDProjectManager.Inst.UEDVDTitleChangedEvent += Inst_UEDVDTitleChangedEvent;
            }
            else
            {
                DVDProjectManager.Inst.UEDVDTitleChangedEvent -= Inst_UEDVDTitleChangedEvent;
            }

        }

        private void Inst_UEDVDTitleChangedEvent(object sender, TitleChangedEventArgs e)
        {
            // Example with five slots and the candidate at 4: an added title fills slot 4, which
            // is the last, so a new row of five is appended and the candidate moves to 5.
            if (e.ChangedAction == "add")
            {
                string strUETitleID = e.NewValue;
                if (_CandidateMovieContainerIdx < _MovieContainerList.Count)
                {
                    // A batch places each title in its own slot, growing the grid whenever the
                    // last slot fills. It returns so the increment below is not applied again.
                    if (e.Titles != null)
                    {
                        for (int i = 0; i < e.Titles.Count; i++)
                        {
                            _MovieContainerList[_CandidateMovieContainerIdx].TitleObject = e.Titles[i];
                            _MovieContainerList[_CandidateMovieContainerIdx].NotUsed = false;
                            if (_CandidateMovieContainerIdx == (_MovieContainerList.Count - 1))
                            {
                                PrepareNewMovieContainers();
                            }
                            _CandidateMovieContainerIdx++;
                        }

                        return;
                    }

                    _MovieContainerList[_CandidateMovieContainerIdx].TitleObject = e.TitleObject;

                    if (_CandidateMovieContainerIdx == (_MovieContainerList.Count - 1))
                    {
                        PrepareNewMovieContainers();
                    }

                    _MovieContainerList[_CandidateMovieContainerIdx].NotUsed = false;
                }
                else
                    _MovieContainerList.Add(new MovieContainerViewModel(null));
                _CandidateMovieContainerIdx++;
            }
            else if (e.ChangedAction == "delete")
            {
                // Matches by title ID, so a delete event needs TitleObject set. The slot is
                // removed rather than cleared, so later slots shift up and the grid gets one
                // shorter.
                MovieContainerViewModel oldValue = _MovieContainerList.FirstOrDefault(mi =>
               {
                   if (mi != null)
                   {
                       if (mi.TitleID == e.TitleObject.ID)
                       {
                           return true;
                       }
                   }
                   return false;
               });
                if (oldValue != null)
                {
                    _MovieContainerList.Remove(oldValue);
                    _CandidateMovieContainerIdx--;
                    if (_CandidateMovieContainerIdx < 0)
                    {
                        _CandidateMovieContainerIdx = 0;
                    }
                }
            }
            else if (e.ChangedAction == "refresh")
            {
                // A refresh updates the matching slot's name, ID and thumbnail and leaves the
                // candidate where it is.
                MovieContainerViewModel oldValue = _MovieContainerList.FirstOrDefault(mi =>
                {
                    if (mi != null)
                    {
                        if (mi.TitleID == e.TitleObject.ID)
                        {
                            return true;
                        }
                    }
                    return false;
                });
                if (oldValue != null)
                {
                    oldValue.TitleObject = e.TitleObject;
                }
            }
        }
        /// <summary>
        /// The arrow cursor is restored in finally, even when an exception other than the
        /// title-limit one propagates. On the limit exception, a message box titled with AppTitle
        /// is shown and IsTitleListChanged is left unchanged.
        /// </summary>
        public async Task AddTitles(List<string> titleFiles)
        {
            try
            {
                _AppController.GetAppWnd().Cursor = Cursors.Wait;
                await DVDProjectManager.Inst.AddTitlesToProjectFromMagicAsync(titleFiles);
                IsTitleListChanged = true;
                DVDProjectManager.Inst.SetProjectChanged();
            }
            catch (UETitlesReachLimitedException ex)
            {
                String strTitle = GetStringResourceFromApplicationController("AppTitle");
                MessageBox.Show(ex.Message, strTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                _AppController.GetAppWnd().Cursor = Cursors.Arrow;
            }

        }

        /// <summary>
        /// Compares against the localized default title for the current project type; DVD and any
        /// type not listed use Default_DVD_Title.
        /// </summary>
        private bool IsDefaultDiscVolume(String strDiscVolume)
        {
            bool bRet = true;
            String strDefaultDiscVolume = string.Empty;
            switch (DVDProjectManager.Inst.ProjectType)
            {
                case MyDVDProjectType.AVCHDProject:
                    strDefaultDiscVolume = _AppController.GetStringResource("Default_AVCHD_Title");
                    break;
                case MyDVDProjectType.BlurayProject:
                    strDefaultDiscVolume = _AppController.GetStringResource("Default_BD_Title");
                    break;
                case MyDVDProjectType.UltraHDBlurayProject:
                    strDefaultDiscVolume = _AppController.GetStringResource("Default_UHDBD_Title");
                    break;
                default:
                    strDefaultDiscVolume = _AppController.GetStringResource("Default_DVD_Title");
                    break;
            }
            bRet = (strDefaultDiscVolume == strDiscVolume);
            return bRet;
        }

        public void PrepareProjectForBurnOrPreviewOr2AdvancedMode(int nMode = 1)
        {
            DSProjectData.IDSProjectData pProjectData = DVDProjectManager.Inst.ProjectDataObj as DSProjectData.IDSProjectData;
            String strVolName = " ";
            if (pProjectData != null)
            {
                // The default volume name should not be kept.
                if (!IsDefaultDiscVolume(pProjectData.VolumeName))
                {
                    strVolName = pProjectData.VolumeName;
                }
            }

            if (string.IsNullOrEmpty(strVolName))
            {
                strVolName = " ";
            }

            // The root menu node title is cleared on every call, whether or not the list changed.
            DVDProjectManager.Inst.RenameRootMenuNodeTitle(string.Empty);
            if (IsTitleListChanged)
            {
                List<KeyValuePair<int, string>> titles = new List<KeyValuePair<int, string>>();
                // Only used slots count, in grid order, so the project is rebuilt in the order
                // shown. The second argument to PrepareProjectFromMagic is false only for mode 3.
                var FilterdTitles = _MovieContainerList.Where(p => !p.NotUsed).Select(p => new { TitleID = p.TitleID, TitleDisplayName = p.TitleDisplayName });
                if (FilterdTitles != null)
                {
                    foreach (var title in FilterdTitles)
                    {
                        titles.Add(new KeyValuePair<int, string>(title.TitleID, title.TitleDisplayName));
                    }
                    DVDProjectManager.Inst.PrepareProjectFromMagic(titles, (3 != nMode));
                }
                IsTitleListChanged = false; //! only burn once
            }
        }
        /// <summary>
        /// True only for the slot at the candidate index while it is still unused; an object not in
        /// the list gets index -1 and never matches.
        /// </summary>
        public bool ShouldMovieContainerHighlighted(Object vm)
        {
            if (vm is MovieContainerViewModel)
            {
                MovieContainerViewModel mcvm = vm as MovieContainerViewModel;
                int nIdx = _MovieContainerList.IndexOf(mcvm);
                if (nIdx == _CandidateMovieContainerIdx &&
                    true == mcvm.NotUsed)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Empty slots and objects not in the list are ignored. The title leaves the project before
        /// its slot leaves the grid, so a failed removal leaves the grid as it was. A new empty
        /// slot is then appended to keep the slot count.
        /// </summary>
        public async Task DeleteTitleFromTitleList(MovieContainerViewModel title)
        {
            if (title != null && _MovieContainerList.Contains(title))
            {
                if (title.NotUsed == false)
                {
                    await DVDProjectManager.Inst.RemoveTitleFromProjectAsync(title.TitleID, true);
                    _MovieContainerList.Remove(title);
                    if (_CandidateMovieContainerIdx > 0)
                    {
                        _CandidateMovieContainerIdx--;
                    }
                    _MovieContainerList.Add(new MovieContainerViewModel(null));

                    IsTitleListChanged = true;
                    DVDProjectManager.Inst.SetProjectChanged();
                }
            }
        }

        public async Task ReplaceTitleForItem(MovieContainerViewModel oldTitle, String titleFile)
        {
            if ((oldTitle != null) && File.Exists(titleFile))
            {
                try
                {
                    int oldTitleID = oldTitle.TitleID;
                    // The new title is added before the old one is removed. The same slot object
                    // is reused, so its place in the grid stays put, and a null result changes
                    // nothing.
                    IUEDVDTitle oTitle = await DVDProjectManager.Inst.AddTitleToProjectOnlyAsync(titleFile, true);

                    if (oTitle != null)
                    {
                        oldTitle.TitleObject = oTitle;
                    }
                    else
                    {
                        return;
                    }
                    IsTitleListChanged = true;

                    // Uses the ID saved beforehand, because assigning TitleObject has already
                    // replaced TitleID.
                    await DVDProjectManager.Inst.RemoveTitleFromProjectAsync(oldTitleID, true);
                    DVDProjectManager.Inst.SetProjectChanged();
                }
                catch (UEInstallQuickTimePlayerException)
                {
                }
            }
        }

        /// <summary>
        /// Appends one row of MovieContainerCountInLine empty slots that carry the application
        /// controller.
        /// </summary>
        private void PrepareNewMovieContainers()
        {
            for (int i = 0; i < MovieContainerCountInLine; i++)
                _MovieContainerList.Add(new MovieContainerViewModel(_AppController));
        }

        /// <summary>
        /// Clears the slots before the candidate in place, appends one more row and moves the
        /// candidate back to the first slot; slots are never removed here, so the grid only grows.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < _CandidateMovieContainerIdx; ++i)
                MovieContainerList[i].Reset();

            PrepareNewMovieContainers();
            _CandidateMovieContainerIdx = 0;
        }

        public ObservableCollection<MovieContainerViewModel> MovieContainerList
        {
            get { return _MovieContainerList; }
            set
            {
                _MovieContainerList = value;
                OnPropertyChanged("MovieList");
            }
        }

        /// <summary>
        /// Set by add, delete and replace, and cleared once the project has been rebuilt from the
        /// slots.
        /// </summary>
        public bool IsTitleListChanged
        {
            get;
            set;
        }
    }
}
