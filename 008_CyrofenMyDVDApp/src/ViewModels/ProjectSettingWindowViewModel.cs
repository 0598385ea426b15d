/*
 * Backs the project settings dialog. It copies the current project's aspect-ratio,
 * default-for-new-projects and video standard flags from DVDProjectManager.Inst into bindable
 * properties. Done writes them back before closing the "ProjectSetting" dialog with true. Cancel
 * and the Escape key close the dialog with false and write nothing, so edits live only in this
 * view model until Done. Read-only properties derive a type label and an enable flag from the
 * manager's current project type.
 */
using Cyrofen.MyDVDApp.Commands;
using Cyrofen.MyDVDApp.Interfaces;
using Cyrofen.MyDVDApp.Models.DVDProject;
using System.Windows.Input;

namespace Cyrofen.MyDVDApp.ViewModels
{
    public class ProjectSettingWindowViewModel : ViewModelBase
    {
        private DelegateCommand _CancelCommand = null;
        private DelegateCommand _DoneCommand = null;
        private bool _MaintainBtnAspectRatioChecked = false;
        private bool _SetAsDefaultForNewProd = false;
        private bool _NTSCChecked = false;
        private bool _PALChecked = false;

        public ProjectSettingWindowViewModel(IApplicationController appController) : base(appController)
        {
            bool bMaintainAspectratio;
            bool bNewProductCfg;
            bool bIsNTSC;

            // A single NTSC flag from the manager feeds two properties: PAL is set to its inverse
            // here.
            DVDProjectManager.Inst.GetProjectConfig(out bMaintainAspectratio, out bNewProductCfg, out bIsNTSC);

            NTSCChecked = bIsNTSC;
            PALChecked = !bIsNTSC;
            MaintainBtnAspectRatioChecked = bMaintainAspectratio;
            SetAsDefaultForNewProd = bNewProductCfg;
        }

        /// <summary>
        /// Only Escape is handled, and it acts like CancelCommand, closing without saving.
        /// </summary>
        public void OnWindowKeyUp(Key key)
        {
            if (key == Key.Escape)
                _AppController.WindowService.CloseDialog("ProjectSetting", false);
        }

        /// <summary>
        /// Created on first read and cached, so every binding gets the same command instance.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (_CancelCommand == null)
                {
                    _CancelCommand = new DelegateCommand(() =>
                    {
                        _AppController.WindowService.CloseDialog("ProjectSetting", false);
                    });
                }

                return _CancelCommand;
            }
        }

        public ICommand DoneCommand
        {
            get
            {
                if (_DoneCommand == null)
                {
                    _DoneCommand = new DelegateCommand(() =>
                    {
                        // Only NTSCChecked is written back and PALChecked is never read. The two
                        // setters don't update each other, so the NTSC value alone decides the
                        // stored standard.
                        DVDProjectManager.Inst.PutProjectConfig(MaintainBtnAspectRatioChecked, SetAsDefaultForNewProd, NTSCChecked);
                        _AppController.WindowService.CloseDialog("ProjectSetting", true);
                    });
                }

                return _DoneCommand;
            }
        }

        /// <summary>
        /// The DVD, AVCHD and Blu-ray labels are the type resource followed by the "Label_Of_Video"
        /// resource. Ultra HD Blu-ray uses its own single resource, and any other type gets
        /// "Label_Of_Unknown".
        /// </summary>
        public string ProjectType
        {
            get
            {
                if(DVDProjectManager.Inst.ProjectType == MyDVDProjectType.DVDProject)
                    return _AppController.GetStringResource("Label_Of_DVD") + _AppController.GetStringResource("Label_Of_Video");
                else if(DVDProjectManager.Inst.ProjectType == MyDVDProjectType.AVCHDProject)
                    return _AppController.GetStringResource("Label_Of_AVCHD") + _AppController.GetStringResource("Label_Of_Video");
                else if(DVDProjectManager.Inst.ProjectType == MyDVDProjectType.BlurayProject)
                    return _AppController.GetStringResource("Label_Of_Bluray") + _AppController.GetStringResource("Label_Of_Video");
                else if(DVDProjectManager.Inst.ProjectType == MyDVDProjectType.UltraHDBlurayProject)                   
                    return  _AppController.GetStringResource("Label_Of_UltraHDBluray");
                else
                    return _AppController.GetStringResource("Label_Of_Unknown");

            }
        }

        public bool IsUltraHDType
        {
            get
            {
                return DVDProjectManager.Inst.ProjectType == MyDVDProjectType.UltraHDBlurayProject;
            }
        }
         
        /// <summary>
        /// These setters always raise PropertyChanged, even when the value is unchanged.
        /// </summary>
        public bool NTSCChecked
        {
            get { return _NTSCChecked; }
            set { 
                _NTSCChecked = value;
                OnPropertyChanged(nameof(NTSCChecked));
            }
        }

        public bool PALChecked
        {
            get { return _PALChecked; }
            set
            {
                _PALChecked = value;
                OnPropertyChanged(nameof(PALChecked));
            }
        }

        public bool MaintainBtnAspectRatioChecked
        {
            get { return _MaintainBtnAspectRatioChecked; }
            set
            {
                _MaintainBtnAspectRatioChecked = value;
                OnPropertyChanged(nameof(MaintainBtnAspectRatioChecked));
            }
        }

        public bool SetAsDefaultForNewProd
        {
            get { return _SetAsDefaultForNewProd; }
            set
            {
                _SetAsDefaultForNewProd = value;
                OnPropertyChanged(nameof(SetAsDefaultForNewProd));
            }
        }

        /// <summary>
        /// The expression reduces to: the type is DVD or Blu-ray, or it is Ultra HD Blu-ray. It is
        /// true for those three types and false for AVCHD and any other type.
        /// </summary>
        public bool EnableStandardSetting
        {
            get
            {
                return !(DVDProjectManager.Inst.ProjectType != MyDVDProjectType.DVDProject && DVDProjectManager.Inst.ProjectType != MyDVDProjectType.BlurayProject) || DVDProjectManager.Inst.ProjectType == MyDVDProjectType.UltraHDBlurayProject;
            }
        }
    }
}
