/*
 * Base class for the source and timeline transport views. It holds the WPF control that each
 * subclass creates and exposes it as the view's UI element. Whenever a model is assigned, it makes
 * the view itself the control's binding context. Feature switches default to off and there are no
 * fit-zoom choices, so a subclass overrides only what its panel shows. The nested transport view
 * it exposes raises a change notification when replaced.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public abstract class CommonTransportView : View
    {
        /// <summary>
        /// Each subclass constructor must assign this before any model is assigned, because the
        /// Model setter writes its DataContext.
        /// </summary>
        protected FrameworkElement _userControl;

        public abstract string TransportType { get; }

        #region IView Members

        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        public override IModel Model
        {
            set
            {
                base.Model = value;
                _userControl.DataContext = this;
            }
            get
            {
                return base.Model;
            }
        }

        protected IGenericPreviewModel GenericPreviewModel
        {
            get
            {
                return Model as IGenericPreviewModel;
            }
        }

        #endregion

        public virtual bool IsAVSwitchAllowed
        {
            get { return false; }
        }

        public virtual bool IsFitZoomAllowed
        {
            get { return false; }
        }

        /// <summary>
        /// -1 is the WPF ComboBox index for no selection, and writes are ignored here.
        /// </summary>
        public virtual int FitZoomSelectedIndex
        {
            get
            {
                return -1;
            }
            set
            {
            }
        }

        public virtual ObservableCollection<ComboBoxItem> FitZoomComboList
        {
            get
            {
                return new ObservableCollection<ComboBoxItem>();
            }
        }

        public virtual bool IsPipSwitchAllowed
        {
            get { return false; }
        }

        private IView _transportView;
        public virtual IView TransportView
        {
            get { return _transportView; }
            set
            {
                _transportView = value;
                OnPropertyChanged("TransportView");
            }
        }
    }
}
