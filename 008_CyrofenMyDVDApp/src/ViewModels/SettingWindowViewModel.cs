/*
 * Backs the rendering-mode settings dialog as a pair of hardware and software flags, kept in the
 * RenderMode value under a current-user registry key. The constructor reads that value and the two
 * setters keep the flags opposite. Done writes the choice back before closing the "Setting"
 * dialog, and Cancel closes it without writing.
 */
using Cyrofen.MyDVDApp.Commands;
using Cyrofen.MyDVDApp.Interfaces;
using Microsoft.Win32;
using System.Windows.Input;

namespace Cyrofen.MyDVDApp.ViewModels
{
    public class SettingWindowViewModel : ViewModelBase
    {
        private DelegateCommand _DoneCommand = null;
        private DelegateCommand _CancelCommand = null;

        public SettingWindowViewModel(IApplicationController appController) : base(appController)
        {
            //
            // get 3D rendering mode setting
            //
            object obj = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Valletra\MYDVD\VideoUI\VideoOptions", "RenderMode", null);
            // Registry.GetValue gives null when the key or the value is absent, which leaves both
            // flags false. A value of 1 selects hardware and 2 selects software; any other number
            // also leaves both flags false. The (int) cast expects a DWORD value.
            if(obj != null)
            {
                if ((int)obj == 1)
                    _HWModeChecked = true;
                else if ((int)obj == 2)
                    _SWModeChecked = true;
            }
        }

        private bool _HWModeChecked = false;
        /// <summary>
        /// Setting either flag sets the other to its inverse and raises change events for both, so
        /// two radio-style bindings stay in step.
        /// </summary>
        public bool HWModeChecked
        {
            get { return _HWModeChecked; }
            set
            {
                _HWModeChecked = value;
                _SWModeChecked = !value;

                OnPropertyChanged("HWModeChecked");
                OnPropertyChanged("SWModeChecked");
            }
        }

        private bool _SWModeChecked = false;
        public bool SWModeChecked
        {
            get { return _SWModeChecked; }
            set
            {
                _SWModeChecked = value;
                _HWModeChecked = !value;

                OnPropertyChanged("SWModeChecked");
                OnPropertyChanged("HWModeChecked");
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
                        object obj = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Valletra\MYDVD\VideoUI\VideoOptions", "RenderMode", null);
                        
                        // Writes only when the value already exists, so this never creates it.
                        // HWModeChecked true stores 1 and anything else stores 2, including the
                        // case where neither flag was ever set.
                        if(obj != null)
                            Registry.SetValue(@"HKEY_CURRENT_USER\Software\Valletra\MYDVD\VideoUI\VideoOptions", "RenderMode", HWModeChecked ? 1 : 2);

                        _AppController.WindowService.CloseDialog("Setting");
                    });
                }

                return _DoneCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (_CancelCommand == null)
                {
                    _CancelCommand = new DelegateCommand(() =>
                    {
                        _AppController.WindowService.CloseDialog("Setting");
                    });
                }

                return _CancelCommand;
            }
        }
    }
}
