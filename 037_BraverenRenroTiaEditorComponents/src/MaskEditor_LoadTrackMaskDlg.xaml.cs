/*
 * A converter and a dialog let the user choose a LoadTrackMaskMode through checkable controls,
 * with one mode per control passed as the converter parameter. The dialog binds to itself, starts
 * with Override selected, and reports OK or Cancel through DialogResult, after which the caller
 * reads LoadMode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class IsLoadMaskCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Non-enum values and parameters fall back to None before the comparison.
            LoadTrackMaskMode loadType = (value is LoadTrackMaskMode) ? (LoadTrackMaskMode)value : LoadTrackMaskMode.None;
            LoadTrackMaskMode parameterLoadType = (parameter is LoadTrackMaskMode) ? (LoadTrackMaskMode)parameter : LoadTrackMaskMode.None;
            // True only when value and parameter are the same mode and that mode isn't None; value
            // Override with parameter Override gives true, and None with None gives false, so a
            // None control never shows as checked.
            if ((loadType == parameterLoadType) && (loadType != LoadTrackMaskMode.None))
            {
                return true;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A checked control yields its parameter's mode and an unchecked or null one yields
            // None; a non-null value that is not a bool throws InvalidCastException at this cast.
            bool? isChecked = (bool?)value;
            if (isChecked == true)
            {
                return (parameter is LoadTrackMaskMode) ? (LoadTrackMaskMode)parameter : LoadTrackMaskMode.None;
            }
            return LoadTrackMaskMode.None;
        }
    }

    /// <summary>
    /// MaskEditor_LoadTrackMaskDlg.xaml 的交互逻辑
    /// </summary>
    public partial class MaskEditor_LoadTrackMaskDlg : BraverenWindow
    {
        /// <summary>
        /// Registered with a default of None; the constructor then sets Override.
        /// </summary>
        public static readonly DependencyProperty LoadModeProperty = DependencyProperty.Register("LoadMode", typeof(LoadTrackMaskMode), typeof(MaskEditor_LoadTrackMaskDlg), new UIPropertyMetadata(LoadTrackMaskMode.None));

        #region 构造函数
        public MaskEditor_LoadTrackMaskDlg()
        {
            InitializeComponent();
            // The window is its own DataContext, so XAML bindings reach LoadMode directly.
            this.DataContext = this;
            LoadMode = LoadTrackMaskMode.Override;
        }
        #endregion

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // In WPF, setting DialogResult closes a window shown with ShowDialog and becomes that
            // call's return value.
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void BraverenWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        #region 属性定义
        public LoadTrackMaskMode LoadMode
        {
            get { return (LoadTrackMaskMode)GetValue(LoadModeProperty); }
            set { SetValue(LoadModeProperty, value); }
        }
        #endregion
    }
}
