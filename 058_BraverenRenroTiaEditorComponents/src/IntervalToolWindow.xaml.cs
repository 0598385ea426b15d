/*
 * A modal dialog asks for a time value for a given frame rate. On accept it returns the chosen
 * MTime through Time with DialogResult true. Time and FrameRate raise PropertyChanged, so bindings
 * in the window's markup can follow them. The OK, accept and reject handlers each set DialogResult
 * and close the window, guarded by a flag that OnClosing sets so that none of them act once the
 * window is closing.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Interaction logic for IntervalToolWindow.xaml
    /// </summary>
    public partial class IntervalToolWindow : BraverenWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts at 1.0, so the dialog opens with that value.
        /// </summary>
        private MTime _time = 1.0;
        private double _frameRate;
        private bool _ignoreAcceptReject = false;

        public event PropertyChangedEventHandler PropertyChanged;

        public IntervalToolWindow(double frameRate)
        {
            InitializeComponent();
            FrameRate = frameRate;

            okButton.Click += OnOKClicked;
        }

        public MTime Time
        {
            get { return _time; }
            set 
            { 
                _time = value;
                OnPropertyChanged("Time");
            }
        }

        public double FrameRate
        {
            get { return _frameRate; }
            set
            {
                // An unchanged rate returns early and raises no PropertyChanged.
                if (_frameRate == value)
                    return;
                _frameRate = value;
                OnPropertyChanged("FrameRate");
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            _ignoreAcceptReject = true;        // Ignore closing beyhoundTime's accept/reject 
        }

        private void OnOKClicked(object sender, EventArgs e)
        {
            if (!_ignoreAcceptReject)
            {
                timeControl.IsInEditMode = false;
                DialogResult = true;
                Close();
            }
        }

        private void OnTimeAccepted(object sender, EventArgs e)
        {
            if (!_ignoreAcceptReject)
            {
                DialogResult = true;
                Close();
            }
        }

        private void OnTimeRejected(object sender, EventArgs e)
        {
            if (!_ignoreAcceptReject)
            {
                DialogResult = false;
                Close();
            }
        }

        protected void OnPropertyChanged(string propName)
        {
            // Copying the handler to a local means that a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propName));
            }
        }

    }
}
