using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Base of the framework's views: follows its model's property changes and holds the nested
    /// views created for the model's nested models.
    /// </summary>
    public abstract class View : IView, IFloatView, INotifyPropertyChanged
    {
        private IModel _model;
        private IView _parentView;
        /// <summary>
        /// The IsFloat state; a view that overrides IsFloat sets it itself.
        /// </summary>
        protected bool _isFloatMode;
        private string _floatTitle;
        protected Window _floatWindowOwner;
        private MVCInfo _mvcInfo;
        private MvViewHint _mvViewHint;
        private readonly List<IView> _nestedViews = new List<IView>();

        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        public virtual IModel Model
        {
            get { return _model; }
            set
            {
                if (_model == value)
                {
                    return;
                }
                if (_model != null)
                {
                    CommandRegistry.RemoveViewModel(ViewName, _model);
                    _model.PropertyChanged -= OnModelPropertyChanged;
                    Model old = _model as Model;
                    if (old != null)
                    {
                        old.NestedModelAdded -= OnModelNestedModelAdded;
                        old.NestedModelRemoved -= OnModelNestedModelRemoved;
                    }
                }
                _model = value;
                if (_model != null)
                {
                    CommandRegistry.AddViewModel(ViewName, _model);
                    _model.PropertyChanged += OnModelPropertyChanged;
                    Model model = _model as Model;
                    if (model != null)
                    {
                        model.NestedModelAdded += OnModelNestedModelAdded;
                        model.NestedModelRemoved += OnModelNestedModelRemoved;
                    }
                }
            }
        }

        public abstract FrameworkElement UIElement { get; }

        public virtual string ViewName
        {
            get { return GetType().Name; }
        }

        public MVCInfo MVCInfo
        {
            get { return _mvcInfo; }
        }

        public MvViewHint MvViewHint
        {
            get { return _mvViewHint; }
            internal set { _mvViewHint = value; }
        }

        public IList<IView> NestedViews
        {
            get { return _nestedViews; }
        }

        public IView ParentView
        {
            get { return _parentView; }
        }

        /// <summary>
        /// Whether the view is shown in a window of its own.
        /// </summary>
        public virtual string FloatTitle
        {
            get { return _floatTitle ?? ViewName; }
            set { _floatTitle = value; }
        }

        /// <summary>
        /// The window that owns the view's float window; null for the main window.
        /// </summary>
        public virtual Window FloatWindowOwner
        {
            get { return _floatWindowOwner; }
            set { _floatWindowOwner = value; }
        }

        public virtual bool IsFloat
        {
            get { return _isFloatMode; }
            set
            {
                if (_isFloatMode != value)
                {
                    OnPropertyChanging("IsFloat");
                    _isFloatMode = value;
                    OnPropertyChanged("IsFloat");
                }
            }
        }

        /// <summary>Initializes the view without MVC information.</summary>
        public void Initialize()
        {
            Initialize(null);
        }

        /// <summary>
        /// Keeps the info, creates the child views and initializes them with the same info.
        /// </summary>
        public virtual void Initialize(MVCInfo info)
        {
            _mvcInfo = info;
            CreateChildViews();
            foreach (IView view in _nestedViews.ToArray())
            {
                view.Initialize(info);
            }
        }

        public virtual bool Configure(MvViewHint hint)
        {
            _mvViewHint = hint;
            return true;
        }

        /// <summary>
        /// Creates a view for each nested model of the model.
        /// </summary>
        public virtual void CreateChildViews()
        {
            if (_model == null)
            {
                return;
            }
            foreach (IModel nested in _model.NestedModels)
            {
                IView view = ModelViewManager.GetView(nested, _mvViewHint);
                if (view != null)
                {
                    AddNestedView(view);
                }
            }
        }

        public virtual void AddNestedView(IView view)
        {
            if (view != null && !_nestedViews.Contains(view))
            {
                _nestedViews.Add(view);
                View nested = view as View;
                if (nested != null)
                {
                    nested._parentView = this;
                }
            }
        }

        public virtual void RemoveNestedView(IView view)
        {
            if (_nestedViews.Remove(view))
            {
                View nested = view as View;
                if (nested != null && nested._parentView == this)
                {
                    nested._parentView = null;
                }
            }
        }

        /// <summary>
        /// Shuts the nested views down and forgets them.
        /// </summary>
        public virtual void DeleteChildViews()
        {
            foreach (IView view in _nestedViews.ToArray())
            {
                view.Shutdown();
            }
            _nestedViews.Clear();
        }

        /// <summary>
        /// The nested view with the given name, searching the nested views' own nested views too
        /// when recursive.
        /// </summary>
        public IView FindView(string viewName, bool recursive)
        {
            foreach (IView view in _nestedViews)
            {
                if (view.ViewName == viewName)
                {
                    return view;
                }
            }
            if (recursive)
            {
                foreach (IView view in _nestedViews)
                {
                    View nested = view as View;
                    IView found = nested != null ? nested.FindView(viewName, true) : null;
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The nested view with the given name (FindView(viewName, recursive)); when there is none and
        /// createIfMissing, a view is made for a nested model that has none yet, and kept and
        /// initialized when it bears that name.
        /// </summary>
        public IView FindView(string viewName, bool recursive = true, bool createIfMissing = true)
        {
            IView found = FindView(viewName, recursive);
            if (found != null || !createIfMissing || _model == null)
            {
                return found;
            }
            foreach (IModel nested in _model.NestedModels)
            {
                if (_nestedViews.Exists(v => v.Model == nested))
                {
                    continue;
                }
                IView view = ModelViewManager.GetView(nested, _mvViewHint);
                if (view == null)
                {
                    continue;
                }
                if (view.ViewName == viewName)
                {
                    AddNestedView(view);
                    view.Initialize(_mvcInfo);
                    return view;
                }
                view.Shutdown();
            }
            return null;
        }

        /// <summary>
        /// The index-th of the nested views with the given name whose model is the given one, in
        /// the order FindView searches (this view's nested views first, then theirs when
        /// recursive); null when there are fewer.
        /// </summary>
        public IView FindView(string viewName, bool recursive, IModel model, int index)
        {
            System.Collections.Generic.List<IView> found = new System.Collections.Generic.List<IView>();
            CollectViews(viewName, recursive, model, found);
            return index >= 0 && index < found.Count ? found[index] : null;
        }

        private void CollectViews(string viewName, bool recursive, IModel model, System.Collections.Generic.List<IView> found)
        {
            foreach (IView view in _nestedViews)
            {
                if (view.ViewName == viewName && view.Model == model)
                {
                    found.Add(view);
                }
            }
            if (recursive)
            {
                foreach (IView view in _nestedViews)
                {
                    View nested = view as View;
                    if (nested != null)
                    {
                        nested.CollectViews(viewName, true, model, found);
                    }
                }
            }
        }

        public IView FindParentView()
        {
            return _parentView;
        }

        /// <summary>
        /// The nearest ancestor view of the given type, or null.
        /// </summary>
        public View FindParentView(System.Type type)
        {
            View view = _parentView as View;
            while (view != null)
            {
                if (type.IsInstanceOfType(view))
                {
                    return view;
                }
                view = view._parentView as View;
            }
            return null;
        }

        public View FindRootView()
        {
            View root = this;
            while (root._parentView is View)
            {
                root = (View)root._parentView;
            }
            return root;
        }

        public virtual FrameworkElement GetElementByName(string name)
        {
            FrameworkElement element = UIElement;
            return element != null ? element.FindName(name) as FrameworkElement : null;
        }

        /// <summary>
        /// The named element of this view, else, when recursive, of its nested views.
        /// </summary>
        public FrameworkElement FindElementByName(string name, bool recursive)
        {
            FrameworkElement element = GetElementByName(name);
            if (element == null && recursive)
            {
                foreach (IView view in _nestedViews)
                {
                    element = view.FindElementByName(name, true);
                    if (element != null)
                    {
                        break;
                    }
                }
            }
            return element;
        }

        public virtual bool Inject(FrameworkElement element, string target)
        {
            return false;
        }

        /// <summary>
        /// Detaches from the model and shuts the nested views down.
        /// </summary>
        public virtual void Shutdown()
        {
            DeleteChildViews();
            Model = null;
        }

        public virtual void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        public virtual void OnModelNestedModelAdded(IModel model)
        {
        }

        public virtual void OnModelNestedModelRemoved(IModel model)
        {
        }

        protected virtual void OnPropertyChanging(string propertyName)
        {
            PropertyChangingEventHandler handler = PropertyChanging;
            if (handler != null)
            {
                handler(this, new PropertyChangingEventArgs(propertyName));
            }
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
