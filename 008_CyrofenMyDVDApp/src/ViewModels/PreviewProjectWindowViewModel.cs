/*
 * Runs a project preview inside a WPF window by hosting an ActiveX preview control in a
 * WindowsFormsHost. SetPreviewAxControl creates and initializes the control on its first call with
 * the main window handle and the current project data, then starts the preview. A DispatcherTimer
 * polls until the start finishes, then shows the host and hides the spinner. The navigation
 * commands forward button presses to the control, so they rely on SetPreviewAxControl having run;
 * setting IsWindowClosed stops the polling, and Escape closes the "PreviewProject" dialog.
 */
using System;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using Cyrofen.MyDVDApp.Interfaces;
using Cyrofen.MyDVDApp.Models.DVDProject;
using Cyrofen.MyDVDApp.Commands;

using AxDVDPreview;

namespace Cyrofen.MyDVDApp.ViewModels
{
    /// <summary>
    /// ViewModel class of preview project window
    /// </summary>
    public class PreviewProjectWindowViewModel: ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Created once by SetPreviewAxControl and reused on later calls; every navigation command
        /// dereferences it.
        /// </summary>
        private AxCDSPrevCtrl _PrevCtrl;
        /// <summary>
        /// Replaced by a new timer on each SetPreviewAxControl call.
        /// </summary>
        private DispatcherTimer _Timer;

        private DelegateCommand _NavUpCommand;
        private DelegateCommand _NavDownCommand;
        private DelegateCommand _NavLeftCommand;
        private DelegateCommand _NavRightCommand;
        private DelegateCommand _NavActivateCommand;
        private DelegateCommand _NavStopCommand;
        private DelegateCommand _NavPlayCommand;
        private DelegateCommand _NavRewindCommand;
        private DelegateCommand _NavFastForwardCommand;
        private DelegateCommand _NavPreviousCommand;
        private DelegateCommand _NavNextCommand;
        private DelegateCommand _NavGoMainMenuCommand;
        private DelegateCommand _NavIntroCommand;
        #endregion

        #region Properties

        /// <summary>
        /// Recomputed on each read: dark gray (RGB 67,67,67) when the intro button is enabled,
        /// DarkGray otherwise. It has no setter, so bindings update only when SetPreviewAxControl
        /// raises its change notification.
        /// </summary>
        public Brush IntroBtnForeground 
        { get {
                return EnableIntroBtn ? new SolidColorBrush(Color.FromRgb(67, 67, 67)) : Brushes.DarkGray;
            } 
        }

        /// <summary>
        /// Only DVD projects can enable the intro button, and only when the control reports an
        /// intro. AVCHD, Blu-ray and any other type return false, as does a DVD before the control
        /// exists.
        /// </summary>
        public bool EnableIntroBtn
        {
            get
            {
                if (DVDProjectManager.Inst.ProjectType == MyDVDProjectType.AVCHDProject ||
                    DVDProjectManager.Inst.ProjectType == MyDVDProjectType.BlurayProject)
                    return false;
                else if (DVDProjectManager.Inst.ProjectType == MyDVDProjectType.DVDProject)
                {
                    bool isIntro = false;
                    if (_PrevCtrl != null)
                        _PrevCtrl.IsIntro(out isIntro);
                    return isIntro;
                }

                return false;
            }
        }

        /// <summary>
        /// Starts true, so the spinner shows until the polling timer sees that the preview start
        /// has finished.
        /// </summary>
        private bool _IsSpinnerVisible = true;

        /// <summary>
        /// Indicate whether the spinner is visible.
        /// </summary>
        public bool IsSpinnerVisible
        {
            get
            {
                return _IsSpinnerVisible;
            }
            set
            {
                _IsSpinnerVisible = value;
                OnPropertyChanged("IsSpinnerVisible");
            }
        }

        /// <summary>
        /// Checked on each timer tick; once it is true, the next tick stops the timer.
        /// </summary>
        private bool _IsWindowClosed = false;

        /// <summary>
        /// Indicate whether the window is closed.
        /// </summary>
        public bool IsWindowClosed
        {
            get
            {
                return _IsWindowClosed;
            }
            set
            {
                _IsWindowClosed = value;
                OnPropertyChanged("IsWindowClosed");
            }
        }

        #endregion

        #region Constructor

        public PreviewProjectWindowViewModel(IApplicationController appController)
            : base(appController)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates, hosts and initializes the control only on the first call. The control is added
        /// to the host and its window created before Initialize receives the main window handle and
        /// the project data. Each call restarts the preview, shows the spinner and starts a new
        /// polling timer.
        /// </summary>
        public void SetPreviewAxControl(WindowsFormsHost previewAxHost)
        {
            if (_PrevCtrl == null)
            {
                _PrevCtrl = new AxCDSPrevCtrl();
                previewAxHost.Child = _PrevCtrl;
                _PrevCtrl.CreateControl();
                System.Windows.Interop.WindowInteropHelper windowInteropHelper = new System.Windows.Interop.WindowInteropHelper(_AppController.GetAppWnd());
                _PrevCtrl.Initialize((int)windowInteropHelper.Handle, DVDProjectManager.Inst.ProjectDataObj, null, null, null);
            }
            IsSpinnerVisible = true;
            _PrevCtrl.StartPreview();

            _Timer = new DispatcherTimer();
            // TimeSpan(long) counts 100-nanosecond ticks, so this interval is 100 ticks (10
            // microseconds) and the check runs about as often as the dispatcher allows.
            _Timer.Interval = new TimeSpan(100);
            _Timer.Tick += (sender, e) =>
            {
                if (IsWindowClosed)
                    _Timer.Stop();
                else
                {
                    bool isStartPreview = true;
                    // Once the control no longer reports starting, the host is made visible, the
                    // spinner hidden and the timer stopped; the host's visibility is set only
                    // here.
                    _PrevCtrl.IsStartingPreview(out isStartPreview);
                    if (!isStartPreview)
                    {
                        previewAxHost.Visibility = Visibility.Visible;
                        IsSpinnerVisible = false;
                        _Timer.Stop();
                    }
                }
            };
            _Timer.Start();

            // Raised after the control exists, so the intro button state and colour are reread
            // with the control's answer.
            OnPropertyChanged("EnableIntroBtn");
            OnPropertyChanged("IntroBtnForeground");
        }

        /// <summary>
        /// Only Escape is handled; it closes the "PreviewProject" dialog through the window
        /// service.
        /// </summary>
        public void OnKeyUp(Key k)
        {
            if (k == Key.Escape)
            {
                _AppController.WindowService.CloseDialog("PreviewProject");
            }
        }
        
        /// <summary>
        /// Like the other navigation commands, this is created on first read and calls the control
        /// directly. The arrow commands and NavNextCommand swallow any exception from the control,
        /// while the rest let exceptions propagate.
        /// </summary>
        public ICommand NavUpCommand
        {
            get
            {
                if (_NavUpCommand == null)
                {
                    _NavUpCommand = new DelegateCommand(() =>
                    {
                        try
                        {
                            _PrevCtrl.OnUpArrow();
                        }
                        catch (Exception)
                        {
                        }
                    });
                }
                return _NavUpCommand;
            }
        }

        public ICommand NavDownCommand
        {
            get
            {
                if (_NavDownCommand == null)
                {
                    _NavDownCommand = new DelegateCommand(() =>
                    {
                        try
                        {
                            _PrevCtrl.OnDownArrow();
                        }
                        catch (Exception)
                        {
                        }
                    });
                }
                return _NavDownCommand;
            }
        }

        public ICommand NavLeftCommand
        {
            get
            {
                if (_NavLeftCommand == null)
                {
                    _NavLeftCommand = new DelegateCommand(() =>
                    {
                        try
                        {
                            _PrevCtrl.OnLeftArrow();
                        }
                        catch (Exception)
                        {
                        }
                    });
                }
                return _NavLeftCommand;
            }
        }

        public ICommand NavRightCommand
        {
            get
            {
                if (_NavRightCommand == null)
                {
                    _NavRightCommand = new DelegateCommand(() =>
                    {
                        try
                        {
                            _PrevCtrl.OnRightArrow();
                        }
                        catch (Exception)
                        {
                        }
                    });
                }
                return _NavRightCommand;
            }
        }

        public ICommand NavActivateCommand
        {
            get
            {
                if (_NavActivateCommand == null)
                {
                    _NavActivateCommand = new DelegateCommand(() =>
                    {
                        _PrevCtrl.OnEnter();
                    });
                }
                return _NavActivateCommand;
            }
        }

        public ICommand NavStopCommand
        {
            get
            {
                if (_NavStopCommand == null)
                {
                    _NavStopCommand = new DelegateCommand(() =>
                    {
                        _PrevCtrl.OnStopButton();
                    });
                }
                return _NavStopCommand;
            }
        }

        public ICommand NavPlayCommand
        {
            get
            {
                if (_NavPlayCommand == null)
                {
                    _NavPlayCommand = new DelegateCommand(() =>
                    {
                        // Toggles playback: pauses if the control reports it is playing, otherwise
                        // plays.
                        bool isPlaying = false;
                        _PrevCtrl.IsPlaying(ref isPlaying);
                        if (isPlaying)
                            _PrevCtrl.OnPauseButton();
                        else
                            _PrevCtrl.OnPlayButton();
                    });
                }
                return _NavPlayCommand;
            }
        }

        public ICommand NavRewindCommand
        {
            get
            {
                if (_NavRewindCommand == null)
                {
                    _NavRewindCommand = new DelegateCommand(() =>
                    {
                        _PrevCtrl.OnRewindButton();
                    });
                }
                return _NavRewindCommand;
            }
        }

        public ICommand NavFastForwardCommand
        {
            get
            {
                if (_NavFastForwardCommand == null)
                {
                    _NavFastForwardCommand = new DelegateCommand(() =>
                    {
                        _PrevCtrl.OnFastForwardButton();
                    });
                }
                return _NavFastForwardCommand;
            }
        }

        public ICommand NavPreviousCommand
        {
            get
            {
                if (_NavPreviousCommand == null)
                {
                    _NavPreviousCommand = new DelegateCommand(() =>
                    {
                        _PrevCtrl.PreviousChapter();
                    });
                }
                return _NavPreviousCommand;
            }
        }

        public ICommand NavNextCommand
        {
            get
            {
                if (_NavNextCommand == null)
                {
                    _NavNextCommand = new DelegateCommand(() =>
                    {
                        try
                        {
                            _PrevCtrl.NextChapter();
                        }
                        catch
                        { }
                    });
                }
                return _NavNextCommand;
            }
        }

        public ICommand NavGoMainMenuCommand
        {
            get
            {
                if (_NavGoMainMenuCommand == null)
                {
                    _NavGoMainMenuCommand = new DelegateCommand(() =>
                    {
                        _PrevCtrl.OnMenuButton();
                    });
                }
                return _NavGoMainMenuCommand;
            }
        }

        /// <summary>
        /// Calls StartFirstPlay on the control; EnableIntroBtn governs whether the matching button
        /// is enabled.
        /// </summary>
        public ICommand NavIntroCommand
        {
            get
            {
                if (_NavIntroCommand == null)
                {
                    _NavIntroCommand = new DelegateCommand(() =>
                    {
                        _PrevCtrl.StartFirstPlay();
                    });
                }
                return _NavIntroCommand;
            }
        }
        #endregion
    }
}
