/*
 * Shows a modal confirmation window whose message and two button captions are dependency
 * properties, and reports which button closed it. The static ShowDialog fills those properties and
 * the title, blocks on the window's own modal ShowDialog, then reads the private Result that the
 * two click handlers set just before they close the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Cyrofen.MyDVDApp.ViewModels
{
    /// <summary>
    /// MessageboxEx.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBoxEx : Window
    {
        /// <summary>
        /// Set to Cancel in the constructor, so closing the window any way other than the OK button
        /// reports Cancel.
        /// </summary>
        private MessageBoxResult Result { get; set; }

        /// <summary>
        /// Each of the three string properties defaults to an empty string when it is not set.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(String), typeof(MessageBoxEx), new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty OKBtnContentProperty = DependencyProperty.Register(
            "OKBtnContent", typeof(String), typeof(MessageBoxEx), new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty CancelBtnContentProperty = DependencyProperty.Register(
            "CancelBtnContent", typeof(String), typeof(MessageBoxEx), new FrameworkPropertyMetadata(""));

        public MessageBoxEx()
        {
            InitializeComponent();
            this.Result = MessageBoxResult.Cancel;
        }
        public String Text
        {
            set { this.SetValue(TextProperty, value); }
            get { return (String)this.GetValue(TextProperty); }
        }
        public String OKBtnContent
        {
            set { this.SetValue(OKBtnContentProperty, value); }
            get { return (String)this.GetValue(OKBtnContentProperty); }
        }
        public String CancelBtnContent
        {
            set { this.SetValue(CancelBtnContentProperty, value); }
            get { return (String)this.GetValue(CancelBtnContentProperty); }
        }
        /// <summary>
        /// Returns OK only when the OK handler ran, and does not return until the window has
        /// closed.
        /// </summary>
        public static MessageBoxResult ShowDialog(string title, string text, string okbtn, string cancelbtn)
        {
            MessageBoxEx messageBox = new MessageBoxEx();
            messageBox.OKBtnContent = okbtn;
            messageBox.CancelBtnContent = cancelbtn;
            messageBox.Text = text;
            messageBox.Title = title;
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        private void OK_Btn_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.OK;
            this.Close();
        }

        private void Cancel_Btn_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Cancel;
            this.Close();
        }
    }
}
