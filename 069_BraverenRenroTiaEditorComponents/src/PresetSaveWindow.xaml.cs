/*
 * A modal dialog that asks for a preset name. PresetName notifies bindings when it changes. Save
 * and Cancel end the dialog through DialogResult, so the caller opens it with ShowDialog and reads
 * PresetName afterwards when the result is true. The text box gets focus on load, and all of its
 * text is selected when it gains focus.
 */
using Braveren.RenroTia.EditorComponents.Util;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Braveren.RenroTia.EditorComponents.Export
{
    /// <summary>
	/// PresetSaveWindow.xaml 的交互逻辑
	/// </summary>
	public partial class PresetSaveWindow : CustomWindowBase, INotifyPropertyChanged
    {

        /// <summary>
        /// 属性改变事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public PresetSaveWindow()
        {
            InitializeComponent();
        }
       

        /// <summary>
        /// 处理关闭按钮，关闭窗口
        /// </summary>
        private void WindowClose_Click(object sender, RoutedEventArgs e)
        {
            // Close without setting DialogResult leaves it null, so ShowDialog returns null
            // instead of true or false.
            this.Close();
        }

        /// <summary>
        /// 点击保存时，结束Preset窗口
        /// </summary>
        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            // In WPF, assigning DialogResult on a window opened with ShowDialog also closes it.
            // The assignment throws InvalidOperationException if the window was opened with Show.
            this.DialogResult = true;
        }
        /// <summary>
        /// 点击取消按钮，结束preset窗口
        /// </summary>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 界面输入的Preset名称，该属性用来执行后续操作
        /// </summary>
        private string _presetName = string.Empty;
        public string PresetName
        {
            get { return _presetName; }
            set
            {
                // Assigning an equal string raises no PropertyChanged.
                if (_presetName != value)
                {
                    _presetName = value;
                    OnPropertyChanged("PresetName");
                }
            }
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.textBox.Focus();
        }

        public void OnTextBoxGetFocus(object sender,RoutedEventArgs e)
        {
            // Selecting the whole text means typing replaces the existing name instead of
            // appending to it.
            this.textBox.Select(0,this.textBox.Text.Length);
        }
    }
}
