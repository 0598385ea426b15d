/*
 * Code-behind for the mask shape toolbar. The constructor hooks the accordion header panel so that
 * a left click there moves keyboard focus away and ends the event, and so that StateButton clicks
 * bubbling out of the panel are marked handled and stop there. A button named "createShape" asks
 * the MaskEditorModel in the DataContext to add a new area.
 */
using System.Windows.Controls;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class MaskShapeControl : UserControl
    {

        public MaskShapeControl()
        {
            InitializeComponent();

            accordionItemHeadStackPanel.MouseLeftButtonDown += OnMouseLeftButtonDown;
            // AddHandler receives the routed StateButton click as it bubbles up from the child
            // buttons inside the header panel.
            accordionItemHeadStackPanel.AddHandler(Braveren.AppFramework.WPF.StateButton.ClickEvent, new RoutedEventHandler(OnButtonClick));
        }

        /// <summary>
        /// createshapebutton会添加一个新的shape
        /// </summary>
        private void OnCreateButtonClick(object sender, RoutedEventArgs e)
        {
            MaskEditorModel model = this.DataContext as MaskEditorModel;
            //sender 包含了当前Button的信息
            Button b = sender as Button;
            if (b == null)
            {
                return;
            }
            // Only the button whose Name is "createShape" adds an area; clicks from any other
            // Button are ignored.
            if (b.Name == "createShape")
            {
                model.AddArea();
            }
        }

        /// <summary>
        /// 捕获焦点
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Focus moves to the previous element in tab order, and setting Handled keeps the
            // press from reaching parent controls.
            this.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Previous));
            e.Handled = true;
        }

        /// <summary>
        /// 捕获focus，事件触发后不向父控件传递（该事件捕获的是path冒泡）
        /// </summary>
        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            // 停止向父控件传递
            e.Handled = true;
        }
    }
}
