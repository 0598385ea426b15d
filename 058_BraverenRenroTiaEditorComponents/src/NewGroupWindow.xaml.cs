/*
 * A dialog window for entering a new name. When it loads, it moves focus to the first focusable
 * element and selects all of the newTagName text. A double-click in a text box selects all of its
 * text. The OK button closes the dialog with a true result. FileName raises PropertyChanged only
 * when its value actually changes.
 */
using System.Windows;
using System.Linq;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	public partial class NewGroupWindow : BraverenWindow, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

        #region Private fields
		private string _fileName = string.Empty; // Property backer
        #endregion Private fields

		#region Construction and finalization
		/// <summary>
		/// new instance
		/// </summary>
		public NewGroupWindow()
		{
			InitializeComponent();
            // Focus work waits for Loaded because MoveFocus needs a built visual tree to traverse.
            this.Loaded += OnLoaded;
		}

		#endregion Construction and finalization
        
        #region Handling events

        /// <summary>
        /// On Loaded
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event args</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            newTagName.SelectAll();
        }

		/// <summary>
		/// OK button click accepts the dialog.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event args.</param>
		private void okButtonAcceptClick(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult on a window opened with ShowDialog closes it, and ShowDialog
			// then returns true.
			DialogResult = true;
		}

		private void newTagName_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			(sender as TextBox).SelectAll();
			// Marking the event handled stops the text box's own double-click word selection from
			// replacing the full selection made above.
			e.Handled = true;
		}
        #endregion Handling events

        public string FileName
		{
			get { return _fileName; }
			
			set
			{
				// The comparison means that assigning an equal string leaves the field untouched
				// and raises no notification.
				if (_fileName != value)
				{
					_fileName = value;
					if (null != PropertyChanged)
					{
						PropertyChanged(this, new PropertyChangedEventArgs("FileName"));
					}
				}
			}
		}
	}	
}
