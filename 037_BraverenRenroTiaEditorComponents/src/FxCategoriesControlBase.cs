/*
 * Base class for the category controls, holding the Command and Orientation dependency properties
 * each level shares. Any change of Command runs the static callback, which hands off to the
 * virtual OnCommandChanged so a derived control can pass the new command to the levels it created.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class FxCategoriesControlBase : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command",
            typeof(StateModelCommand),
            typeof(FxCategoriesControlBase),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnCommandPropertyChanged)));

        /// <summary>
        /// Defaults to Horizontal; nested popup levels set Vertical.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation",
            typeof(Orientation),
            typeof(FxCategoriesControlBase),
            new FrameworkPropertyMetadata(Orientation.Horizontal));

        public FxCategoriesControlBase()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public StateModelCommand Command
        {
            get { return (StateModelCommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        static void OnCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FxCategoriesControlBase).OnCommandChanged();
        }

        /// <summary>
        /// Empty here; called after every change of Command.
        /// </summary>
        public virtual void OnCommandChanged()
        {
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
    }
}
