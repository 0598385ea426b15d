/*
 * Tracks how much of the chosen disc a project fills and turns that into bound text, a progress
 * fraction and an overflow flag. A size estimator is created when the first project is created or
 * opened. It reports sizes to OnProjectSizeChanged and is deinitialised when the project is about
 * to close. Used space is kept as the estimator value divided by 1,000,000 and rounded to two
 * decimals, while capacities come from DiscMgr in GB scaled by 1000. The disc type is chosen by
 * its localized label, and setting it also writes the type to the project manager and to any
 * existing estimator.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Cyrofen.MyDVDApp.Interfaces;
using Cyrofen.MyDVDApp.Models;
using Cyrofen.MyDVDApp.ViewModels;
using Cyrofen.MyDVDApp.Models.DVDProject;
using DSSizeEstimator;
using DSProjectData;
namespace Cyrofen.MyDVDApp.ViewModels
{
    public partial class DiscSpaceIndicatorControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Handlers receive true when the used size has reached or passed DiscCapacity.
        /// </summary>
        public delegate void ProjectSizeChangedEventHandler(bool overflowSize);
        private CDSSizeEstimator _Estimator = null;
        public event ProjectSizeChangedEventHandler ProjectSizeChanged;

        /// <summary>
        /// Example: a reported size of 4,512,345,678 becomes 4512.35. The size properties are
        /// re-announced only when this rounded value changes, but ProjectSizeChanged fires on every
        /// report.
        /// </summary>
        private void OnProjectSizeChanged(double size)
        {
            double fTms = (Math.Round(size / 1000 / 1000, 2));
            if (fTms != this._UsedDiscSpace)
            {
                this._UsedDiscSpace = fTms;
                OnProjectChanged(null, null);
            }
            if (ProjectSizeChanged != null)
                ProjectSizeChanged((this._UsedDiscSpace >= DiscCapacity));
        }
        /// <summary>
        /// Filled once, on the first read, with a localized label for each disc type, using
        /// _AppController. The labels also serve as the values that SelectedDiscType looks up in
        /// reverse.
        /// </summary>
        public Dictionary<DiscType, string> DiscCapacities
        {
            get
            {
                if (_DiscCapacities.Count == 0)
                {
                    _DiscCapacities.Add(DiscType.UNKNOWN, _AppController.GetStringResource("DiscType_Unknown_Label"));
                    _DiscCapacities.Add(DiscType.DVD14, _AppController.GetStringResource("DiscType_DVD14_Label"));
                    _DiscCapacities.Add(DiscType.DVD47, _AppController.GetStringResource("DiscType_DVD47_Label"));
                    _DiscCapacities.Add(DiscType.DVD85, _AppController.GetStringResource("DiscType_DVD85_Label"));
                    _DiscCapacities.Add(DiscType.BD25, _AppController.GetStringResource("DiscType_BD25_Label"));
                    _DiscCapacities.Add(DiscType.BD50, _AppController.GetStringResource("DiscType_BD50_Label"));
                    _DiscCapacities.Add(DiscType.UHDBD25, _AppController.GetStringResource("DiscType_UHDBD25_Label"));
                    _DiscCapacities.Add(DiscType.UHDBD50, _AppController.GetStringResource("DiscType_UHDBD50_Label"));
                    _DiscCapacities.Add(DiscType.UHDBD100, _AppController.GetStringResource("DiscType_UHDBD100_Label"));
                    _DiscCapacities.Add(DiscType.UHDBD128, _AppController.GetStringResource("DiscType_UHDBD128_Label"));
                }
                return _DiscCapacities;
            }
        }

        private Dictionary<DiscType, string> _DiscCapacities = new Dictionary<DiscType, string>();
        private DiscType _SelectedDiscType;
        private ObservableCollection<string> _DiscTypes = new ObservableCollection<string>();
        private double _UsedDiscSpace = 0;
        private bool _UsedDiscSizeOverflow = false;

        public DiscSpaceIndicatorControlViewModel(IApplicationController appController)
            : base(appController)
        {
            // The starting selection follows the project's disc format: DF_BD25 or DF_BD50_DL
            // start at DVD47, the two BD pairs at BD25, the UHD pair at UHDBD25, and anything else
            // at UNKNOWN. Going through the setter also stores the type on the project manager; no
            // estimator exists yet, so no disc size is passed.
            if (DVDProjectManager.Inst.DiscFormatType == DiscFormat.DF_BD25 || DVDProjectManager.Inst.DiscFormatType == DiscFormat.DF_BD50_DL)
                SelectedDiscType = DiscCapacities[DiscType.DVD47];
            else if (DVDProjectManager.Inst.DiscFormatType == DiscFormat.DF_BD25_BD50 || DVDProjectManager.Inst.DiscFormatType == DiscFormat.DF_BD50_BD100)
                SelectedDiscType = DiscCapacities[DiscType.BD25];
            else if (DVDProjectManager.Inst.DiscFormatType == DiscFormat.DF_UHDBD25_UHDBD50)
                SelectedDiscType = DiscCapacities[DiscType.UHDBD25];
            else
                SelectedDiscType = DiscCapacities[DiscType.UNKNOWN];
            // Each new project re-initialises the estimator against the selected disc's capacity
            // in GB times 1,000,000.
            DVDProjectManager.Inst.NewProjectCompletedEvent += (wParam, lParam) =>
            {
                this.InitProjectSizeEstimator(DiscMgr.CapacityInGB(_SelectedDiscType) * 1000 * 1000);
            };
            // GetProjectSize already divides by 1,000,000, so multiplying back and dividing again
            // only applies the same two-decimal rounding that OnProjectSizeChanged uses.
            DVDProjectManager.Inst.OpenProjectCompletedEvent += (wParam, lParam) =>
            {
                this.InitProjectSizeEstimator(DiscMgr.CapacityInGB(_SelectedDiscType) * 1000 * 1000);
                var fTemp = GetProjectSize(0) * 1000 * 1000;
                double fTms = (Math.Round((double)fTemp / 1000 / 1000, 2));
                if (fTms != this._UsedDiscSpace)
                {
                    this._UsedDiscSpace = fTms;
                    OnProjectChanged(null, null);
                }
            };
            _AppController.OnDVDProjectChanged += OnProjectChanged;
            // The estimator is deinitialised but kept, and InitProjectSizeEstimator reuses it for
            // the next project.
            DVDProjectManager.Inst.ProjectWillBeClosedEvent += (sender, e) =>
            {
                if (_Estimator != null)
                {
                    _Estimator.Deinit();
                }
            };
        }
        /// <summary>
        /// Re-announces each size-derived property and ignores its arguments. That lets it also
        /// serve as the handler for the application controller's project-changed event.
        /// </summary>
        private void OnProjectChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("UsedDiscSpace");
            OnPropertyChanged("FreeDiscSpace");
            OnPropertyChanged("UsedDiscSize");
            OnPropertyChanged("UsedDiscSizeForProgress");
        }

        /// <summary>
        /// Sets the estimator on the project now open, with the disc size it is measured against;
        /// the estimator tells OnProjectSizeChanged each new size.
        /// </summary>
        private void InitProjectSizeEstimator(double discSize)
        {
            // The estimator and its ProjectSizeChanged subscription are created once; later calls
            // only re-run Init, so the handler is never attached twice.
            if (_Estimator == null)
            {
                _Estimator = new CDSSizeEstimator();
                _Estimator.ProjectSizeChanged += OnProjectSizeChanged;
            }
            _Estimator.Init(DVDProjectManager.Inst.ProjectDataObj, discSize);
        }

        /// <summary>
        /// Returns the estimator's size divided by 1,000,000, or 0 when no project data is loaded.
        /// The targetDiscSize argument does not change the result. It reads _Estimator, which
        /// InitProjectSizeEstimator creates.
        /// </summary>
        public double GetProjectSize(double targetDiscSize)
        {
            if (Cyrofen.MyDVDApp.Models.DVDProject.DVDProjectManager.Inst.ProjectDataObj != null)
            {
                double fSize = 0;
                _Estimator.GetProjectSize(out fSize);
                double fLeftSpace = (targetDiscSize - (fSize / 1000)) / 1000;
                double fUsedSpace = (fSize / 1000) / 1000;
                return fUsedSpace;
            }
            return 0;
        }

        public string SelectedDiscType
        {
            get
            {
                string disctype;
                DiscCapacities.TryGetValue(_SelectedDiscType, out disctype);
                return disctype;
            }
            set
            {
                // Reverse lookup by label: the first entry whose label equals the value wins, and
                // a label that matches none leaves the default DiscType value.
                _SelectedDiscType = DiscCapacities.FirstOrDefault(x => x.Value == value).Key;
                DVDProjectManager.Inst.ProjectDiscType = _SelectedDiscType;
                // Only an estimator that already exists is given the new capacity, here in bytes
                // from DiscMgr.
                if (_Estimator != null)
                    _Estimator.SetDiskSize(DiscMgr.CapacityInBytes(_SelectedDiscType));
                // UsedDiscSize is not re-announced because it does not depend on the disc type.
                OnPropertyChanged("SelectedDiscType");
                OnPropertyChanged("UsedDiscSpace");
                OnPropertyChanged("FreeDiscSpace");
                OnPropertyChanged("UsedDiscSizeForProgress");
            }
        }

        public ObservableCollection<string> DiscTypes
        {
            get
            {
                // Rebuilt on every read from the current disc format, so RefreshDiscTypes is what
                // makes the view pick up a format change. Any other format gives an empty list.
                _DiscTypes.Clear();
                if (DVDProjectManager.Inst.DiscFormatType == DiscFormat.DF_BD25 || DVDProjectManager.Inst.DiscFormatType == DiscFormat.DF_BD50_DL)
                {
                    _DiscTypes.Add(DiscCapacities[DiscType.DVD14]);
                    _DiscTypes.Add(DiscCapacities[DiscType.DVD47]);
                    _DiscTypes.Add(DiscCapacities[DiscType.DVD85]);
                }
                else if (DVDProjectManager.Inst.DiscFormatType == DiscFormat.DF_BD25_BD50 || DVDProjectManager.Inst.DiscFormatType == DiscFormat.DF_BD50_BD100)
                {
                    _DiscTypes.Add(DiscCapacities[DiscType.BD25]);
                    _DiscTypes.Add(DiscCapacities[DiscType.BD50]);
                }
                else if (DVDProjectManager.Inst.DiscFormatType == DiscFormat.DF_UHDBD25_UHDBD50)
                {
                    _DiscTypes.Add(DiscCapacities[DiscType.UHDBD25]);
                    _DiscTypes.Add(DiscCapacities[DiscType.UHDBD50]);
                    _DiscTypes.Add(DiscCapacities[DiscType.UHDBD100]);
                    _DiscTypes.Add(DiscCapacities[DiscType.UHDBD128]);
                }
                return _DiscTypes;
            }
        }

        public void RefreshDiscTypes()
        {
            OnPropertyChanged("DiscTypes");
        }

        /// <summary>
        /// Capacity in GB times 1000, truncated by the uint cast; for a type DiscMgr rates at 4.7
        /// GB this is 4700.
        /// </summary>
        public uint DiscCapacity
        {
            get
            {
                return (uint)(DiscMgr.CapacityInGB(_SelectedDiscType) * 1000);
            }
        }

        public string UsedDiscSpace
        {
            get
            {
                var pattern = _AppController.GetStringResource("Used_Disc_Space");
                return string.Format(pattern, _UsedDiscSpace);
            }
        }

        public double UsedDiscSize
        {
            get { return _UsedDiscSpace; }
        }

        public string FreeDiscSpace
        {
            get
            {
                var pattern = _AppController.GetStringResource("Free_Disc_Space");
                // Shown in GB: used space is divided by 1000 before subtracting, so a 4.7 GB type
                // with 2350.5 used gives 4.7 − 2.3505, rounded to 2.35.
                return string.Format(pattern, Math.Round(DiscMgr.CapacityInGB(_SelectedDiscType) - _UsedDiscSpace / 1000, 2));
            }
        }

        public double UsedDiscSizeForProgress
        {
            get
            {
                // Setting the overflow flag here is a side effect of every read; it turns true
                // only above capacity, not at it.
                UsedDiscSizeOverflow = (UsedDiscSize > DiscCapacity);
                // Example: 2350 of 4700 gives 0.5. The division is in double, so a capacity of 0
                // yields infinity or NaN instead of throwing.
                return UsedDiscSize / (DiscCapacity * 1.0);
            }
        }

        public bool UsedDiscSizeOverflow
        {
            get { return _UsedDiscSizeOverflow; }
            set { _UsedDiscSizeOverflow = value; OnPropertyChanged("UsedDiscSizeOverflow"); }
        }
    }
}
