/*
 * Exposes a pan-and-zoom calculator to WPF bindings and drives it through three commands. The
 * constructor creates the calculator through ClassTypeImplementingInterface and subscribes to its
 * PropertyChanged; OriginalContentSize and FitMargin forward to it and fall back to Size.Empty and
 * a zero Thickness while it is null. Selecting a combo box item runs ApplySelectedPanZoom, which
 * executes the fit or 1:1 command named by the item's Tag and then sets both check flags. When the
 * calculator later reports a ZoomFactor change, IsCheckedAlways is cleared and the pan-zoom
 * command's State is recomputed. Shutdown detaches the handler and drops the calculator.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.Windows.Controls;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.Util
{    
    /// <summary>
    /// The model for the pan and zoom view.
    /// </summary>
    
    public class PanZoomModel : CommandEnabledModel, IPanZoomModel
    {
        public string Description { get { return "Pan and Zoom Model"; } }

        //----------------------------------------------------------------------------
        // public properties
        //----------------------------------------------------------------------------
        //states of the modes
        private PanZoomStates _panZoomState = PanZoomStates.AllVisible;
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public PanZoomStates PanZoomState
        {
            get { return _panZoomState; }
            set
            {
                _panZoomState = value;
                OnPropertyChanged("PanZoomState");
            }
        }

        //The Pan and Zoom Calaculator
        private IPanZoomCalculator _pnZCal;
        /// <summary>
        /// Set only in the constructor and cleared in Shutdown, so it is null only after Shutdown.
        /// </summary>
        public IPanZoomCalculator PnZCal
        {
            get
            {
                return _pnZCal;
            }
            private set
            {
                _pnZCal = value;
                OnPropertyChanged("PnZCal");
            }
        }
        /// <summary>
        /// Writes are silently dropped while there is no calculator.
        /// </summary>
        public Size OriginalContentSize
        {
            get
            {
                if (PnZCal != null)
                {
                    return PnZCal.OriginalContentSize;
                }
                else
                {
                    return Size.Empty;
                }
            }
            set
            {
                if (PnZCal != null)
                {
                    PnZCal.OriginalContentSize = value;
                }
            }
        }

        private ComboBoxItem _panZoomSelectedItem;
        /// <summary>
        /// Assigning an item applies its zoom at once through ApplySelectedPanZoom, so binding the
        /// combo box selection is enough to act on it. No PropertyChanged is raised for this
        /// property.
        /// </summary>
        public ComboBoxItem PanZoomSelectedItem
        {
            get
            {
                return _panZoomSelectedItem;
            }
            set
            {
                _panZoomSelectedItem = value;
                ApplySelectedPanZoom();
            }
        }        

        private bool _isCheckedAlways = false;
        /// <summary>
        /// True after a selection is applied, and false again after the next ZoomFactor change
        /// reported by the calculator.
        /// </summary>
        public bool IsCheckedAlways
        {
            get
            {
                return _isCheckedAlways;
            }
        }
        /// <summary>
        /// The getter mirrors the state command's State. The setter ignores the assigned value and
        /// executes PanZoomCommand, which reapplies the current selection.
        /// </summary>
        public bool IsCheckedState
        {
            get
            {
                if (_PanZoomCommand != null)
                {
                    return _PanZoomCommand.State;
                }
                return false;
            }
            set
            {
                if (_PanZoomCommand != null)
                {
                    _PanZoomCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Reads give a zero Thickness and writes are ignored while there is no calculator.
        /// </summary>
        public Thickness FitMargin
        {
            get 
            {
                if (PnZCal != null)
                {
                    return PnZCal.FitMargin;
                }
                return new Thickness(0);
            }
            set
            {
                if (PnZCal != null)
                {
                    PnZCal.FitMargin = value;
                }
            }
        }

        #region commands

        //-----------------------------
        // commands
        //-----------------------------

        //zoom to fit
        private ModelCommand _ZoomFitToScreenCommand;
        public ICommand ZoomFitToScreenCommand
        {
            get { return _ZoomFitToScreenCommand; }
        }

        /// <summary>
        /// Resets the pan to the origin before switching to Fit mode, so the fitted content is not
        /// left offset.
        /// </summary>
        private void ZoomFitToScreenCommandExecute(object Parameter)
        {
            PnZCal.Pan = new Vector(0, 0);
            PnZCal.ZoomMode = ZoomModes.Fit;
        }

        //zoom 1:1 command

        private ModelCommand _Zoom1Command;
        public ICommand Zoom1Command
        {
            get { return _Zoom1Command; }
        }

        /// <summary>
        /// Only the factor changes; the pan and ZoomMode stay as they were.
        /// </summary>
        private void Zoom1CommandExecute(object Parameter)
        {
            PnZCal.ZoomFactor = 1.00;
        }

        //pan zoom command
        private StateModelCommand _PanZoomCommand;
        public ICommand PanZoomCommand
        {
            get { return _PanZoomCommand; }
        }

        /// <summary>
        /// Reapplies whatever item is selected; does nothing when none is.
        /// </summary>
        private void PanZoomCommandExecute(object Parameter)
        {
            ApplySelectedPanZoom();
        }

        private bool PanZoomCommandCanExecute(object Parameter)
        {
            return true;
        }

        #endregion commands

        public bool AllowZooming { get { return true; } }

        #region tooltips
        public string IncreaseRepeatButtonToolTip
        {
            get { return StringTranslator.GetString("Braveren.RenroTia.EditorComponents.Util.PanZoomSlider.IncreaseToolTip"); }
        }
        public string DecreaseRepeatButtonToolTip
        {
            get { return StringTranslator.GetString("Braveren.RenroTia.EditorComponents.Util.PanZoomSlider.DecreaseToolTip"); }
        }
        #endregion

        //----------------------------------------------------------------------------
        // construction
        //----------------------------------------------------------------------------
        public PanZoomModel()
        {
			//simple state commands
	        _ZoomFitToScreenCommand = new ModelCommand(new ModelCommandExecute(ZoomFitToScreenCommandExecute), null) ;
            _Zoom1Command = new ModelCommand(new ModelCommandExecute(Zoom1CommandExecute), null);
			_PanZoomCommand = new StateModelCommand(new ModelCommandExecute(PanZoomCommandExecute), new ModelCommandCanExecute(PanZoomCommandCanExecute) , false) ;

            // The subscription is what keeps IsCheckedAlways and IsCheckedState in step with zoom
            // changes made outside this model.
            PnZCal = ClassTypeImplementingInterface.CreateInstance<IPanZoomCalculator>();
            PnZCal.PropertyChanged += new PropertyChangedEventHandler(OnPnZCalPropertyChanged);
        }

        void OnPnZCalPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ZoomFactor")
            {
                IPanZoomCalculator s = sender as IPanZoomCalculator;
                if (s == null)
                {
                    return;
                }

                _isCheckedAlways = false;
                OnPropertyChanged("IsCheckedAlways");

                // Compares the doubles exactly. Example: in Fit mode with ZoomFactor 0.5 and
                // FitZoomFactor 0.5 the State becomes true; a later change to 1.0 makes it false.
                if (s.ZoomMode == ZoomModes.Fit && s.ZoomFactor == s.FitZoomFactor)
                {
                    _PanZoomCommand.State = true;
                }
                else
                {
                    _PanZoomCommand.State = false;
                }
                OnPropertyChanged("IsCheckedState");
            }
        }

        public override bool Shutdown()
        {
            base.Shutdown();
            // Removing with a new delegate works because delegates for the same method and target
            // compare equal.
            PnZCal.PropertyChanged -= new PropertyChangedEventHandler(OnPnZCalPropertyChanged);
            PnZCal = null;
            return true;
        }

        //---------------------------------------------------------------------------
        // private methods
        //---------------------------------------------------------------------------
        private void ApplySelectedPanZoom()
        {
            // Does nothing if no item is selected yet; throws if its Tag is not a PanZoomCommands
            // value; tags other than Fit and Full change no zoom but still set the flags below.
            if (_panZoomSelectedItem == null)
            {
                return;
            }
            PanZoomCommands command = (PanZoomCommands)_panZoomSelectedItem.Tag;
            switch (command)
            {
                case PanZoomCommands.FitCommand:
                    if (ZoomFitToScreenCommand != null)
                    {
                        ZoomFitToScreenCommand.Execute(null);
                    }
                    break;
                case PanZoomCommands.FullCommand:
                    if (Zoom1Command != null)
                    {
                        Zoom1Command.Execute(null);
                    }
                    break;
                default:
                    break;
            }
            // Set after the command runs, so a ZoomFactor notification raised during it, which
            // clears these flags, does not leave them cleared.
            _isCheckedAlways = true;
            OnPropertyChanged("IsCheckedAlways");
            _PanZoomCommand.State = true;
            OnPropertyChanged("IsCheckedState");
        }
    }
}
