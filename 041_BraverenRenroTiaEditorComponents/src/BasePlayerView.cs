/*
 * Provides the WPF view that shows a base player model in a BasePlayerControl. Assigning Model
 * sets the control's DataContext and adds one-way bindings, so the model's full-screen, playing,
 * asset-loaded and job values flow into the control. A model change named "ForceUpdateOneFrame"
 * makes the control redraw once. An optional overlay view can be nested inside the control.
 * Shutdown tears everything down, and after it the control reference is null, so no member that
 * touches the control should be used.
 */
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public class BasePlayerView : View, IBasePlayerView
    {
        #region Public members.

        public string Description
        {
            get { return "Base Clip Editor View"; }
        }

        public override string ViewName
        {
            get { return "BasePlayer"; }
        }

        public override IModel Model
        {
            set
            {
                // The DataContext is set before the bindings are created: a Binding with no Source
                // resolves its path against the DataContext, so all four bindings read from this
                // model.
                base.Model = value;
                _userControl.DataContext = Model;

                // setup binding
                Binding binding = new Binding();
                binding.Path = new PropertyPath("IsFullScreen");
                binding.Mode = BindingMode.OneWay;
                _userControl.SetBinding(BasePlayerControl.IsFullScreenProperty, binding);

                binding = new Binding();
                binding.Path = new PropertyPath("IsPlaying");
                binding.Mode = BindingMode.OneWay;
                _userControl.SetBinding(BasePlayerControl.IsPlayingProperty, binding);

                binding = new Binding();
                binding.Path = new PropertyPath("IsAssetLoaded");
                binding.Mode = BindingMode.OneWay;
                _userControl.SetBinding(BasePlayerControl.IsAssetLoadedProperty, binding);

                binding = new Binding();
                binding.Path = new PropertyPath("JobID");
                binding.Mode = BindingMode.OneWay;
                _userControl.SetBinding(BasePlayerControl.JobIDProperty, binding);
            }
        }

        public override void Shutdown()
        {
            // Bindings are cleared before the DataContext is reset, so detaching the model pushes
            // no values into the control during teardown.
            BindingOperations.ClearAllBindings(_userControl);
            _userControl.Inlay.JobID = 0;
            _userControl.DataContext = null;
            _userControl = null;
            base.Shutdown();
        }

        /// <summary>
        /// Return the user control managed by this view
        /// </summary>
        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        /// <summary>
        /// Names are matched exactly, including case; any other name gives null.
        /// </summary>
        public override FrameworkElement GetElementByName(string name)
        {
            switch (name)
            {
                case "Preview":
                    return this._userControl.Inlay;

                case "FullScreenButton":
                    return this._userControl.FullScreenButton;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public BasePlayerView()
            : base()
        {
            _userControl = new BasePlayerControl();
            // Gives the control a back-reference to this view.
            _userControl.View = this;
        }

        #endregion

        #region Private members

        // Fields

        private IView _overlayControlView;

        // UI Control
        private BasePlayerControl _userControl;

        /// <summary>
        /// Write-only. The previous overlay is detached and shut down before the new one is
        /// attached. Assigning null only removes the current overlay.
        /// </summary>
        public IView OverlayControlView
        {
            set
            {
                if(_overlayControlView != null)
                {
                    _userControl.OverlayControlHolder.Child = null;
                    _overlayControlView.Shutdown();
                    _overlayControlView = null;
                }
				
                if (value != null)
                {
                    _overlayControlView = value;
                    // Registers the overlay as a nested view of this one before its element is
                    // placed in the holder.
                    AddNestedView(_overlayControlView);
                    _userControl.OverlayControlHolder.Child = value.UIElement;
                }
            }
        }

        // Event handler
        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The base handler runs first. After that, the "ForceUpdateOneFrame" notification
            // triggers a redraw and does not change a bound value.
            base.OnModelPropertyChanged(sender, e);
            if (e.PropertyName == "ForceUpdateOneFrame")
            {
                _userControl.ForceUpdateOneFrame();
            }
        }

        public void ResetInlay(UIElement element)
        {
            _userControl.Inlay.ResetInlay(element);
        }

        #endregion

    }
}
