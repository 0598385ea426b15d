/*
 * Makes a UserControl act as an IView. The model is kept in DataContext, so assigning Model and
 * WPF data binding share the same slot, and Shutdown clears it. Initialize and Configure only
 * store their argument for later reading. The methods for nested views are empty virtual methods
 * for subclasses to fill in.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A view that is itself a UserControl: its model is its DataContext.
    /// </summary>
    public class UserControlView : UserControl, IView
    {
        private MVCInfo _mvcInfo;
        private MvViewHint _mvViewHint;

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual IModel Model
        {
            // DataContext is inherited from parent elements, so before Model is set this can
            // return a parent's model; a DataContext that is not an IModel reads as null.
            get { return DataContext as IModel; }
            set { DataContext = value; }
        }

        public virtual FrameworkElement UIElement
        {
            get { return this; }
        }

        public virtual string ViewName
        {
            // This uses the runtime type, so every subclass reports its own class name without
            // overriding.
            get { return GetType().Name; }
        }

        public virtual string Description
        {
            get { return ViewName; }
        }

        public MVCInfo MVCInfo
        {
            get { return _mvcInfo; }
        }

        public MvViewHint MvViewHint
        {
            get { return _mvViewHint; }
        }

        /// <summary>Initializes the view without MVC information.</summary>
        public void Initialize()
        {
            // The MVCInfo property is null after this call.
            Initialize(null);
        }

        public virtual void Initialize(MVCInfo info)
        {
            _mvcInfo = info;
        }

        public virtual bool Configure(MvViewHint hint)
        {
            _mvViewHint = hint;
            // The hint is always accepted.
            return true;
        }

        public virtual void AddNestedView(IView view)
        {
        }

        public virtual void DeleteChildViews()
        {
        }

        public FrameworkElement FindElementByName(string name, bool recursive)
        {
            return FindName(name) as FrameworkElement;
        }

        public virtual void Shutdown()
        {
            // Setting a local null also stops DataContext being inherited from a parent, so Model
            // reads as null afterwards.
            DataContext = null;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
