/*
 * Holds progress state for a bound progress view: a percentage with its text, seconds left,
 * message and drive text, current and target speeds with formatted text and their ratio, and a
 * cancel command with an enable flag. Each setter stores its value and raises PropertyChanged for
 * itself and for each derived property built from it, so derived text and the ratio refresh
 * together.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Cyrofen.MyDVDApp.Interfaces;

namespace Cyrofen.MyDVDApp.ViewModels
{
    public class ProgressInfo : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Static and shared by all instances, with ProgressInfo as its owner type.
        /// </summary>
        public static RoutedCommand CancelCommand = new RoutedCommand("CancelCommand", typeof(ProgressInfo), null);

        private string _AdditionalText;

        private int _Percent;
        private int _SecondsLeft;

        private double _CurrentSpeed;
        private double _TargetSpeed;

        private string _Text;

        /// <summary>
        /// Speeds are shown by default; callers hide them by setting this.
        /// </summary>
        private Visibility _SpeedValuesVisibility = Visibility.Visible;

        private UIElement _CommandTarget = null;
        private String _DriveText;

        private bool _IsCancelEnabled = true;
        public ProgressInfo()
        {
        }

        public string Text
        {
            get { return _Text; }
            set
            {
                _Text = value;
                NotifyPropertyChanged("Text");
            }
        }

        public int SecondsLeft
        {
            get { return _SecondsLeft; }
            set
            {
                _SecondsLeft = value;
                NotifyPropertyChanged("SecondsLeft");
            }
        }

        /// <summary>
        /// PercentText is also announced because it is formatted from this value.
        /// </summary>
        public int Percent
        {
            get { return _Percent; }
            set
            {
                _Percent = value;
                NotifyPropertyChanged("Percent");
                NotifyPropertyChanged("PercentText");
            }
        }

        public String PercentText
        {
            get
            {
                return string.Format("{0}%", _Percent); 
            }
        }

        public string AdditionalText
        {
            get { return _AdditionalText; }
            set
            {
                _AdditionalText = value;
                NotifyPropertyChanged("AdditionalText");
            }
        }

        public Visibility SpeedValuesVisibility
        {
            get { return _SpeedValuesVisibility; }
            set
            {
                _SpeedValuesVisibility = value;
                NotifyPropertyChanged("SpeedValuesVisibility");
            }
        }

        public double CurrentSpeed
        {
            get { return _CurrentSpeed; }
            set
            {
                _CurrentSpeed = value;
                // SpeedRatio and CurrentSpeedText are announced too, since both are computed from
                // this value.
                NotifyPropertyChanged("SpeedRatio");
                NotifyPropertyChanged("CurrentSpeed");
                NotifyPropertyChanged("CurrentSpeedText");
            }
        }

        public double TargetSpeed
        {
            get { return _TargetSpeed; }
            set
            {
                _TargetSpeed = value;
                NotifyPropertyChanged("SpeedRatio");
                NotifyPropertyChanged("TargetSpeed");
                NotifyPropertyChanged("TargetSpeedText");
            }
        }

        public string CurrentSpeedText 
        {
            get
            {
                // Zero prints nothing. Otherwise the value is split by 100 into the parts before
                // and after the dot, each cut to an integer: 250 gives "2.50x" and 412 gives
                // "4.12x".
                if (_CurrentSpeed == 0)
                    return string.Empty;        // do not print the value any more
                else
                    return string.Format("{0:D}.{1:D}x", (int)(_CurrentSpeed/100), (int)(_CurrentSpeed%100)); 
            }
        }

        public string TargetSpeedText 
        {
            get
            {
                // Formatted like CurrentSpeedText, with 0 again shown as empty text.
                if (_TargetSpeed == 0 )
                    return string.Empty;        // do not print the value any more
                else
                    return string.Format("{0:D}.{1:D}x", (int)(_TargetSpeed/100), (int)(_TargetSpeed%100)); 
            }

        }

        public string DriveText
        {
            get { return _DriveText; }
            set
            {
                _DriveText = value;
                NotifyPropertyChanged("DriveText");
            }
        }

        public double SpeedRatio
        {
            get
            {
                // A target of zero or less returns 0 instead of dividing; otherwise, for example,
                // 200 over 400 gives 0.5.
                if (TargetSpeed <= 0)
                {
                    //! errror -->0
                    return 0;
                }
                else
                {
                    return CurrentSpeed / TargetSpeed;
                }
            }
        }

        public System.Windows.UIElement CommandTarget
        {
            get { return _CommandTarget; }
            set
            {
                _CommandTarget = value;
                NotifyPropertyChanged("CommandTarget");
            }
        }

        public bool IsCancelEnabled
        {
            get { return _IsCancelEnabled; }
            set
            {
                _IsCancelEnabled = value;
                NotifyPropertyChanged("IsCancelEnabled");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event on this instance only when a handler is attached.
        /// </summary>
        private void NotifyPropertyChanged(string strName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(strName));
            }
        }
    }
}
