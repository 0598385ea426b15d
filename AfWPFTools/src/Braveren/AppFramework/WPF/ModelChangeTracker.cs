using System;
using System.ComponentModel;
using System.Windows;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Follows the model of an element: when the element's DataContext changes, the handler is
    /// taken off the old model (ModelHandlerReleased) and put on the new one
    /// (ModelHandlerInstalled).
    /// </summary>
    public class ModelChangeTracker<T> where T : IModelChangeTrackerTarget<T>
    {
        private readonly PropertyChangedEventHandler _handler;
        private object _model;

        public ModelChangeTracker(T target, PropertyChangedEventHandler handler)
        {
            _handler = handler;
        }

        public event EventHandler<EventArgs> ModelHandlerInstalled;

        public event EventHandler<ReleaseModelEventArgs> ModelHandlerReleased;

        /// <summary>
        /// Raised after every change of the model.
        /// </summary>
        public event EventHandler DataContextChanged;

        /// <summary>
        /// The model the handler is installed on.
        /// </summary>
        public object Model
        {
            get { return _model; }
        }

        /// <summary>
        /// Has the DataContext changes of every element of type T reported to its tracker; called
        /// once per type.
        /// </summary>
        public static void Init()
        {
            FrameworkElement.DataContextProperty.OverrideMetadata(typeof(T),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnDataContextChanged)));
        }

        private static void OnDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is T)
            {
                ModelChangeTracker<T> tracker = ((T)(object)d).ChangeTracker;
                if (tracker != null)
                {
                    tracker.ChangeModel(e.NewValue);
                }
            }
        }

        /// <summary>
        /// Moves the handler from the current model to the new one.
        /// </summary>
        public void ChangeModel(object newModel)
        {
            if (ReferenceEquals(_model, newModel))
            {
                return;
            }
            object oldModel = _model;
            if (oldModel != null)
            {
                INotifyPropertyChanged notifier = oldModel as INotifyPropertyChanged;
                if (notifier != null && _handler != null)
                {
                    notifier.PropertyChanged -= _handler;
                }
                _model = null;
                EventHandler<ReleaseModelEventArgs> released = ModelHandlerReleased;
                if (released != null)
                {
                    released(this, new ReleaseModelEventArgs(oldModel));
                }
            }
            if (newModel != null)
            {
                _model = newModel;
                INotifyPropertyChanged notifier = newModel as INotifyPropertyChanged;
                if (notifier != null && _handler != null)
                {
                    notifier.PropertyChanged += _handler;
                }
                EventHandler<EventArgs> installed = ModelHandlerInstalled;
                if (installed != null)
                {
                    installed(this, EventArgs.Empty);
                }
            }
            EventHandler changed = DataContextChanged;
            if (changed != null)
            {
                changed(this, EventArgs.Empty);
            }
        }
    }
}
