/*
 * Holds the code-behind for the keyboard panel's XAML control and a view factory. The factory
 * ranks itself best for any KeyboardControlPanelModel, including subclasses, and incompatible for
 * every other model.
 */
using Braveren.AppFramework.WPF;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Desktop.Control_Panel
{
    /// <summary>
    /// Interaction logic for KeyboardControlPanelView.xaml
    /// </summary>
    internal partial class KeyboardControlPanelViewControl : UserControl
    {
        public KeyboardControlPanelViewControl()
        {
            InitializeComponent();
        }
    }

    internal class KeyboardControlPanelViewFactory : IViewFactory
    {
        public IView Create(Braveren.AppFramework.WPF.IModel model, MvViewHint hint)
        {
            // The model and hint are ignored; every call returns a new KeyboardControlPanelView.
            return new KeyboardControlPanelView();
        }

        public MvRanking GetRanking(Braveren.AppFramework.WPF.IModel model, MvViewHint hint)
        {
            if (typeof(KeyboardControlPanelModel).IsAssignableFrom(model.GetType()))
                return MvRanking.ApplicationBest;

            return MvRanking.Incompatible;
        }
    }
}
