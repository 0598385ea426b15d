/*
 * Backs a progress dialog with a description text, enable flags for the Cancel and Done buttons,
 * and a command for each. Cancel runs the action supplied by the creator, and Done closes the
 * dialog keyed "Progress" through the window service.
 */
using Cyrofen.MyDVDApp.Commands;
using Cyrofen.MyDVDApp.Interfaces;
using System;
using System.Windows.Input;

namespace Cyrofen.MyDVDApp.ViewModels
{
    public class ProgressWindowViewModel : ViewModelBase
    {

        private Action _CancelWork;


        /// <summary>
        /// Both buttons start enabled. Each setter raises change notification even when the value
        /// is unchanged.
        /// </summary>
        private bool _EnableCancel = true;
        /// <summary>
        /// Flag is cancel button enabled 
        /// </summary>
        public bool EnableCancel
        {
            get
            {
                return _EnableCancel;
            }
            set
            {
                _EnableCancel = value;
                OnPropertyChanged("EnableCancel");
            }
        }


        private bool _EnableDone = true;
        /// <summary>
        /// flag for is Done button enabled
        /// </summary>
        public bool EnableDone
        {
            get
            {
                return _EnableDone;
            }
            set
            {
                _EnableDone = value;
                OnPropertyChanged("EnableDone");
            }
        }

        private string _Description;

        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
                OnPropertyChanged("Description");
            }
        }


        private DelegateCommand _CancelCommand;

        /// <summary>
        /// Built on first read from the action passed to the constructor, and that action is kept
        /// for the command's lifetime.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (_CancelCommand == null)
                {
                    _CancelCommand = new DelegateCommand(_CancelWork);
                }
                return _CancelCommand;
            }
        }

        private DelegateCommand _DoneCommand;
        public ICommand DoneCommand
        {
            get
            {
                if (_DoneCommand == null)
                {
                    _DoneCommand = new DelegateCommand(DoneWork);
                }
                return _DoneCommand;
            }
        }

        public ProgressWindowViewModel(IApplicationController appController, Action cancelWork)
            : base(appController)
        {  
            _CancelWork = cancelWork;
        }

        /// <summary>
        /// Only closes the dialog; it does not call the cancel action.
        /// </summary>
        private void DoneWork()
        {
            _AppController.WindowService.CloseDialog("Progress");
        }
    }
}
