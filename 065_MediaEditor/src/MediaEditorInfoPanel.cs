#if DEBUG
#define TRACE
#endif

using System.ComponentModel;
using System.Windows;

namespace MediaEditor
{
    /// <summary>
    /// Interaction logic for MediaEditorInfoPanel.xaml
    /// </summary>
    public partial class MediaEditorInfoPanel : System.Windows.Controls.UserControl, INotifyPropertyChanged
	{
		#region INotifyPropertyChanged Members
		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string PropName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(PropName));
		}
		#endregion
		public MediaEditorInfoPanel()
        {
            InitializeComponent();
        }

        public bool ShowInfo
        {
            get { return InfoButton.State != 0; }
            set
            {
                if (value != ShowInfo)
                {
                    InfoButton.State = (value ? 1 : 0);
                    OnPropertyChanged("ShowInfo");
                }
            }
        }
        private void InfoButtonClick(object sender, RoutedEventArgs e)
		{
            this.ShowInfo = !this.ShowInfo;
        }

        public bool ShowCaption
        {
            get { return CaptionButton.State != 0; }
            set
            {
                if (value != ShowCaption)
                {
                    CaptionButton.State = (value ? 1 : 0);
                    OnPropertyChanged("ShowCaption");
                }
            }
        }
        private void CaptionButtonClick(object sender, RoutedEventArgs e)
        {
            this.ShowCaption = !this.ShowCaption;
        }
    }
}
