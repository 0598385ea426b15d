/*
 * Forwards clicks from the noise-profile buttons to the AudioNoiseProfileModel held in
 * DataContext. Each handler first checks that the DataContext is that model and otherwise does
 * nothing. The create handler reads the button's CommandParameter twice. The first read sets
 * NeedResetParameter before the model call. The second read, for Cancel, adds a reset of the start
 * and end time after that call.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// AudioNoiseProfileGenerateControl.xaml 的交互逻辑
    /// </summary>
    public partial class AudioNoiseProfileGenerateControl : System.Windows.Controls.UserControl
    {
        public AudioNoiseProfileGenerateControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns true only when DataContext is an AudioNoiseProfileModel. Every handler calls it
        /// first, so clicks do nothing while another type is bound.
        /// </summary>
        private bool IsAudioNoiseProfileModelDataContext()
        {
            // Data Context is null at creation time until the viewmodel is created.
            if (this.DataContext == null)
            {
                return false;
            }
            return (this.DataContext as AudioNoiseProfileModel != null);
        }

        /// <summary>
        /// 开始获取噪音配置按钮事件响应函数
        /// </summary>
        private void CreateNosieProfileButton_Click(object sender, RoutedEventArgs e)
        {
            Button selectedButton = sender as Button;
            // Both the model and a Button sender are needed, because the mode comes from the
            // button's CommandParameter.
            if (!IsAudioNoiseProfileModelDataContext() || selectedButton == null)
            {
                return;
            }
            AudioNoiseProfileModel noiseModel = this.DataContext as AudioNoiseProfileModel;

            // Recreate sets NeedResetParameter to true and any other value sets it to false. It is
            // assigned before OnCreateNoiseProfileButtonClick, so the call runs with the flag
            // already set.
            if ((AudioNoiseProfileGenerateButtonParameter)selectedButton.CommandParameter == AudioNoiseProfileGenerateButtonParameter.Recreate)
            {
                noiseModel.NeedResetParameter = true;
            }
            else
            {
                noiseModel.NeedResetParameter = false;
            }
            noiseModel.OnCreateNoiseProfileButtonClick();

            // Cancel runs the same create call with the flag false, then also resets the start and
            // end time, in that order.
            if ((AudioNoiseProfileGenerateButtonParameter)selectedButton.CommandParameter == AudioNoiseProfileGenerateButtonParameter.Cancel)
            {
                noiseModel.OnResetStartEndTime();
            }
        }

        /// <summary>
        /// 获取噪音配置按钮事件响应函数
        /// </summary>
        private void GenerateNoiseProfileButton_Click(object sender, RoutedEventArgs e)
        {
            if (!IsAudioNoiseProfileModelDataContext())
            {
                return;
            }
            AudioNoiseProfileModel noiseModel = this.DataContext as AudioNoiseProfileModel;
            noiseModel.OnGenerateNoiseProfileButtonClick();
        }

        /// <summary>
        /// 获取噪音配置取消按钮事件响应函数
        /// </summary>
        private void CancelNosieProfileButton_Click(object sender, RoutedEventArgs e)
        {
            if (!IsAudioNoiseProfileModelDataContext())
            {
                return;
            }
            AudioNoiseProfileModel noiseModel = this.DataContext as AudioNoiseProfileModel;
            noiseModel.OnCancelGenerateNoiseProfileButtonClick();
        }
    }
}
