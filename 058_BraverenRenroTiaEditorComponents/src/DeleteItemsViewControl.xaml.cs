/*
 * Sets up the delete dialog's content from the DeleteItemsModel in its DataContext and sends the
 * user's radio button choice back to that model. On load, the radio buttons are set from
 * DeleteFiles. The list box and prompt texts are then chosen by whether the model holds Folders,
 * or otherwise records. Clicking a radio button sets DeleteFiles, which the view's ApplyChanges
 * reads later.
 */
namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    using System.Windows;
    using System.Windows.Controls;
    using Braveren.AppFramework;

    /// <summary>
    /// Interaction logic for DeleteItemsViewControl.xaml
    /// </summary>
    public partial class DeleteItemsViewControl : UserControl
    {
        public DeleteItemsViewControl()
        {
            InitializeComponent();
        }
       
        /// <summary>
        /// Does nothing if the DataContext is not a DeleteItemsModel, so the controls keep their
        /// XAML defaults.
        /// </summary>
        public void OnLoaded(object sender, RoutedEventArgs e)
        {
            DeleteItemsModel _deleteModel = this.DataContext as DeleteItemsModel;
            if (_deleteModel == null) return;

            if (_deleteModel.DeleteFiles)
            {
                deleteFileRadio.IsChecked = true;
            }
            else
            {
                removeFromAppRadio.IsChecked = true;
            }

            // A non-null Folders collection means folder mode, even if records are present as
            // well.
            if (_deleteModel.Folders != null)
            {
                ConfigureForGroups();
            }
            else
            {
                ConfigureForItems();
            }
        }

        /// <summary>
        /// Lists RecordNames. The disk/library choice appears only when the model reports HasFiles.
        /// Without files, both radio buttons are collapsed and the prompt asks only about removing
        /// the items.
        /// </summary>
        private void ConfigureForItems()
        {
            DeleteItemsModel _deleteModel = this.DataContext as DeleteItemsModel;

            this.itemListBox.ItemTemplate = FindResource("recordTemplate") as DataTemplate;
            this.itemListBox.ItemsSource = _deleteModel.RecordNames;

            if (_deleteModel.HasFiles)
            {
                reallyDeleteQuestion.Text = FindResource("ReallyDeleteFilesString") as string;
                removeFromAppRadioText.Text = FindResource("RemoveFilesFromAppRadioString") as string;
                deleteFileRadioText.Text = FindResource("DeleteFileRadioString") as string;
                removeFromAppRadio.Visibility = Visibility.Visible;
                deleteFileRadio.Visibility = Visibility.Visible;
            }
            else
            {
                reallyDeleteQuestion.Text = FindResource("ReallyRemoveItemsString") as string;
                removeFromAppRadio.Visibility = Visibility.Collapsed;
                deleteFileRadio.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Folders always get both choices. Radio visibility is left as set in XAML, and only the
        /// texts and the list change.
        /// </summary>
        private void ConfigureForGroups()
        {
            DeleteItemsModel _deleteModel = this.DataContext as DeleteItemsModel;

            this.itemListBox.ItemTemplate = FindResource("folderTemplate") as DataTemplate;
            this.itemListBox.ItemsSource = _deleteModel.Folders;

            reallyDeleteQuestion.Text = FindResource("ReallyDeleteFoldersString") as string;
            removeFromAppRadioText.Text = FindResource("RemoveFoldersFromAppRadioString") as string;
            deleteFileRadioText.Text = FindResource("DeleteFoldersRadioString") as string;
        }

        /// <summary>
        /// The radio buttons are the only place in this control that changes DeleteFiles after
        /// load.
        /// </summary>
        public void OnRemoveFromAppRadioButtonClicked(object sender, RoutedEventArgs e)
        {
            DeleteItemsModel _deleteModel = this.DataContext as DeleteItemsModel;
            _deleteModel.DeleteFiles = false;
        }

        public void OnDeleteRadioButtonClicked(object sender, RoutedEventArgs e)
        {
            DeleteItemsModel _deleteModel = this.DataContext as DeleteItemsModel;
            _deleteModel.DeleteFiles = true;
        }
    }
}
