using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Base of the framework's models: property change notification and the tree of nested
    /// models that views show as child views.
    /// </summary>
    public class Model : IModel
    {
        private readonly List<IModel> _nestedModels = new List<IModel>();
        private IModel _parentModel;
        private MVCInfo _mvcInfo;

        public event PropertyChangedEventHandler PropertyChanged;

        public event ModelShuttingDownEventHandler ShuttingDown;

        // Tell the views of this model about changes of the nested models.
        internal event Action<IModel> NestedModelAdded;
        internal event Action<IModel> NestedModelRemoved;

        public IModel ParentModel
        {
            get { return _parentModel; }
            set
            {
                if (_parentModel != value)
                {
                    _parentModel = value;
                    OnPropertyChanged("ParentModel");
                }
            }
        }

        public IList<IModel> NestedModels
        {
            get { return _nestedModels; }
        }

        public bool HasNestedModels
        {
            get { return _nestedModels.Count > 0; }
        }

        public MVCInfo MVCInfo
        {
            get { return _mvcInfo; }
        }

        /// <summary>Initializes the model without MVC information.</summary>
        public void Initialize()
        {
            Initialize(null);
        }

        public virtual void Initialize(MVCInfo info)
        {
            _mvcInfo = info;
        }

        /// <summary>
        /// Tells the listeners, shuts the nested models down, then leaves the parent model, as an
        /// editor does; false when one of the nested models refused, and the model leaves all the
        /// same, so a parent that shuts its nested models down until none is left comes to an end.
        /// </summary>
        public virtual bool Shutdown()
        {
            RaiseShuttingDownEvent(new ModelShuttingDownEventArgs());
            bool result = true;
            foreach (IModel model in _nestedModels.ToArray())
            {
                if (!model.Shutdown())
                {
                    result = false;
                }
            }
            if (_parentModel != null)
            {
                _parentModel.RemoveNestedModel(this);
            }
            return result;
        }

        /// <summary>
        /// Tells the ShuttingDown listeners, with arguments a derived model may read back after
        /// they ran.
        /// </summary>
        protected void RaiseShuttingDownEvent(ModelShuttingDownEventArgs args)
        {
            ModelShuttingDownEventHandler handler = ShuttingDown;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        public virtual void AddNestedModel(IModel model)
        {
            if (model != null && !_nestedModels.Contains(model))
            {
                _nestedModels.Add(model);
                model.ParentModel = this;
                NotifyNestedModelAdded(model);
                if (NestedModelAdded != null)
                {
                    NestedModelAdded(model);
                }
            }
        }

        public virtual void RemoveNestedModel(IModel model)
        {
            if (_nestedModels.Remove(model))
            {
                if (model.ParentModel == this)
                {
                    model.ParentModel = null;
                }
                if (NestedModelRemoved != null)
                {
                    NestedModelRemoved(model);
                }
            }
        }

        public virtual void NotifyNestedModelAdded(IModel model)
        {
        }

        /// <summary>
        /// The first nested model of the given type, searching the nested models' own nested
        /// models too when recursive.
        /// </summary>
        public IModel FindModel(Type type, bool? recursive)
        {
            foreach (IModel model in _nestedModels)
            {
                if (type.IsInstanceOfType(model))
                {
                    return model;
                }
            }
            if (recursive == true)
            {
                foreach (IModel model in _nestedModels)
                {
                    IModel found = model.FindModel(type, true);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The model itself when it is of the type, else the first of its nested models that is.
        /// </summary>
        public static IModel FindModelFrom(IModel start, Type type, bool recursive)
        {
            if (start == null)
            {
                return null;
            }
            if (type.IsInstanceOfType(start))
            {
                return start;
            }
            return start.FindModel(type, recursive);
        }

        /// <summary>
        /// The nearest ancestor model of the given type (only the parent when not recursive), or
        /// null.
        /// </summary>
        public IModel FindParentModel(Type type, bool recursive = true)
        {
            return ModelExtensions.FindParentModel(this, type, recursive);
        }

        public IModel FindRootModel()
        {
            IModel root = this;
            while (root.ParentModel != null)
            {
                root = root.ParentModel;
            }
            return root;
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
