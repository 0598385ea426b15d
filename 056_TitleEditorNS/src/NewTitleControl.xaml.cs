/*
 * A user control that picks a 2D or 3D new-title command from its own resources by index and runs
 * it when TitleState is set to true. The first true after construction, or after the index
 * changes, is skipped. TitleSelectIndex and TitleMode raise PropertyChanged so bindings can follow
 * them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;

using System.ComponentModel;

namespace TitleEditorNS
{
    /// <summary>
    /// Interaction logic for NewTitleControl.xaml
    /// </summary>
    public partial class NewTitleControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
 
        /// <summary>
        /// Raises the event only when at least one handler is attached, so setting a property with
        /// no bindings does nothing extra.
        /// </summary>
        private void OnPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private int _selectIndex = 0;

        private string _titleMode = "Title2D";
        /// <summary>
        /// Starts true so that the first true written to TitleState is ignored; TitleSelectIndex
        /// sets it back to true on every change.
        /// </summary>
        private bool _firstSet = true;
       public NewTitleControl()
        {
            InitializeComponent();
        }
       public RemoteModelCommand SelectCommand
       {
           get {
               // Any nonzero index picks the 3D command, for example 1 or 2, and only 0 picks the
               // 2D one. If the resource has another type, the as cast gives null.
               if(0 != _selectIndex)
                return this.FindResource("New3DTitleCommand") as RemoteModelCommand;
               else
                return this.FindResource("New2DTitleCommand") as RemoteModelCommand;
               }
       }
 
       public int TitleSelectIndex
        {
            get 
            { 
                return _selectIndex; 
            }

            set
            {
                if (_selectIndex != value)
                {
                    _selectIndex = value;
                    // Re-arms the skip, so the first true that reaches TitleState after a switch
                    // of index does not run a command.
                    _firstSet = true;
                    OnPropertyChanged("TitleSelectIndex");
                }
            }
        }

        public string TitleMode
        {
            get
            {
                    return _titleMode;
            }

            set
            {
                if (_titleMode != value)
                {
                    _titleMode = value;
                    OnPropertyChanged("TitleMode");
                }
            }
        }


       public bool TitleState
       {
            // The getter always returns false, so each true written to the setter acts as a
            // trigger. Writing false does nothing.
            get { return false; } 
            set 
            {
                if (_firstSet && value)
                {
                    // first load: do not execute command
                    _firstSet = false;
                }
                else if ((value) && ( null != SelectCommand))
                {
                    // SelectCommand is looked up again here, after the null check, so each trigger
                    // performs two resource lookups.
                    SelectCommand.Execute(null);
                }
            }
        }
    }
}
