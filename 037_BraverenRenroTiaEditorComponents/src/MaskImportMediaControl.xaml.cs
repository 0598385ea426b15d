/*
 * The mask editor's media import panel. Its DataContext is expected to be a MaskEditorModel, and
 * its buttons, project-bin popup and source-select command pass the user's choices to that model:
 * switching the source filter, applying the selected object to the mask, or hiding the panel.
 * MaskImportMedia_AndConvertor combines several boolean bindings into one logical AND.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using System.Windows.Data;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.Util.FloatWindow;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class MaskImportMedia_AndConvertor : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or empty value array gives false rather than the true that an empty AND would
            // give.
            if (values == null || values.Length == 0)
            {
                return false;
            }
            // True only if no value is false; [true, true] gives true and [true, false] gives
            // false. A non-bool element, such as an unset binding value, throws
            // InvalidCastException when the scan reaches it.
            return !values.Cast<bool>().Contains(false);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; binding back to the sources is rejected.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Interaction logic for MaskImportMediaControl.xaml
    /// </summary>
    public partial class MaskImportMediaControl : UserControl, INotifyPropertyChanged
    {
        #region Private Data Members

        private StateModelCommand m_panelSourceSelectCommand;

        #endregion

        public MaskImportMediaControl()
        {
            // Created before InitializeComponent so that the XAML binding to
            // PanelSourceSelectCommand finds a command while the control is being built.
            m_panelSourceSelectCommand = new StateModelCommand(this.PanelSourceSelectCommandExecute, null, false);
            this.InitializeComponent();
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        #endregion

        private void OnApplyBtnClick(object sender, RoutedEventArgs e)
        {
            // Does nothing when the DataContext is not a MaskEditorModel.
            MaskEditorModel maskEditorModel = this.DataContext as MaskEditorModel;
            if (maskEditorModel == null)
            {
                return;
            }
            maskEditorModel.ApplySelectedDbObjectIntoMaskObject();
        }

        private void OnCancelBtnClick(object sender, RoutedEventArgs e)
        {
            MaskEditorModel maskEditorModel = this.DataContext as MaskEditorModel;
            if (maskEditorModel == null)
            {
                return;
            }
            // The panel is hidden through the model's flag rather than through this control's own
            // Visibility.
            maskEditorModel.IsMaskImportMediaControlVisible = false;
        }

        /// <summary>
        /// 点击Project Bins按钮弹出 ProjectBin列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnProjectBinsClick(object sender, RoutedEventArgs e)
        {
            this.PART_LevelPopup.IsOpen = true;
        }

        /// <summary>
        /// Project Bins的下拉列表点选子项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ct_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The popup closes first, even when the clicked item is then ignored.
            this.PART_LevelPopup.IsOpen = false;

            FrameworkElement ct = sender as FrameworkElement;
            if (ct == null)
            {
                return;
            }
            MaskEffectStruct struct1 = ct.DataContext as MaskEffectStruct;
            if (struct1 == null)
            {
                return;
            }

            // Assumes the DataContext is a MaskEditorModel; any other DataContext throws
            // NullReferenceException on the next line.
            MaskEditorModel maskEditorModel = this.DataContext as MaskEditorModel;
            // The source type and bin name are stored before SetPanelSourceLibraryFilter is called
            // for ProjectBins.
            maskEditorModel.CurPanelSourceType = PanelSourceLibraryState.ProjectBins;
            maskEditorModel.CurProjectBin = struct1.Name;
            maskEditorModel.SetPanelSourceLibraryFilter(PanelSourceLibraryState.ProjectBins);
        }

        #region "PanelSourceSelectCommand command"

        public ICommand PanelSourceSelectCommand
        {
            get { return m_panelSourceSelectCommand; }
        }

        /// <summary>
        /// The parameter comes from the command binding. "Video" and "Photo" each set the source
        /// type and apply the matching filter, "FirstBin" passes the whole parameter on to the
        /// model, and any other value or non-string is ignored.
        /// </summary>
        private void PanelSourceSelectCommandExecute(Object Parameter)
        {
            MaskEditorModel maskEditorModel = this.DataContext as MaskEditorModel;
            if (maskEditorModel == null)
            {
                return;
            }

            string parameter = Parameter as string;
            if (parameter == "Video")
            {
                maskEditorModel.CurPanelSourceType = PanelSourceLibraryState.Video;
                maskEditorModel.SetPanelSourceLibraryFilter(PanelSourceLibraryState.Video);
            }
            else if (parameter == "Photo")
            {
                maskEditorModel.CurPanelSourceType = PanelSourceLibraryState.Photo;
                maskEditorModel.SetPanelSourceLibraryFilter(PanelSourceLibraryState.Photo);
            }
            else if (parameter == "FirstBin")
            {
                maskEditorModel.PanelSourceCommandExecute(Parameter);
            }
        }

        #endregion
    }
}
