/*
 * Hosts an IView in its own top-level window, owned by the main window or by the view's
 * FloatWindowOwner. OpenUndockWindow restores the saved geometry, sets the view as DataContext,
 * shows the view's UIElement or the given content, and subscribes to the model's ShuttingDown
 * event. If the owner is hidden, the window is parked in floatViewMap until FloatWindowOwnerShow
 * is called for that owner. Ctrl+Z and Ctrl+Y go to the main window's IDesktop commands. On close
 * the geometry is written back to settings, and a close the user started marks the view as no
 * longer floating.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.FloatWindow;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace Braveren.RenroTia.EditorComponents.Util.FloatWindow
{ 
    public partial class FloatWindow : CustomWindowBase, IComponentConnector
    {
        /// <summary>
        /// Registered without metadata, so the default is null; OpenUndockWindow always assigns it,
        /// to the given content or to the view's UIElement.
        /// </summary>
        public static readonly DependencyProperty WindowContentProperty = DependencyProperty.Register("WindowContent", typeof(object), typeof(Braveren.RenroTia.EditorComponents.Util.FloatWindow.FloatWindow));
        public object WindowContent
        {
            get { return GetValue(WindowContentProperty); }
            set { SetValue(WindowContentProperty, value); }
        }

        /// <summary>
        /// Set in OnClosing; FloatWindowOwnerShow reads it through IsClosing so that a parked
        /// window closed before its owner reappears is not shown.
        /// </summary>
        bool _isClosing;
        /// <summary>
        /// True only when the close comes from Model_ShuttingDown, so OnClosing leaves the view's
        /// IsFloat flag alone in that case.
        /// </summary>
        bool _passiveShutdown;
        /// <summary>
        /// Shared by every FloatWindow: maps an owner that was not visible when the window opened
        /// to the windows waiting to be shown with it. FloatWindowOwnerShow consumes an entry.
        /// </summary>
        public static Dictionary<Window, List<Window>> floatViewMap = new Dictionary<Window, List<Window>>();

        public FloatWindow()
        {
            // Routes ApplicationCommands.Close to Close(), so the normal OnClosing/OnClosed path
            // runs.
            CommandBinding commandBinding = new CommandBinding(ApplicationCommands.Close, CloseCommandExecuted);
            this.CommandBindings.Add(commandBinding);

            // The key bindings let undo and redo reach the main window while keyboard focus is
            // inside this separate window.
            ModelCommand undoCommand = new ModelCommand(UndoCommandExecute, UndoCommandCanExecute);
            this.InputBindings.Add(new KeyBinding(undoCommand, new KeyGesture(Key.Z, ModifierKeys.Control)));

            ModelCommand redoCommand = new ModelCommand(RedoCommandExecute, RedoCommandCanExecute);
            this.InputBindings.Add(new KeyBinding(redoCommand, new KeyGesture(Key.Y, ModifierKeys.Control)));

            InitializeComponent();

            // Must follow InitializeComponent, which creates PART_ButtonMaximize. The button binds
            // to the window itself instead of to the view that later becomes the window's
            // DataContext.
            PART_ButtonMaximize.DataContext = this;

            this.IsKeyboardFocusWithinChanged += OnIsKeyboardFocusWithinChanged;
        }

        private void UndoCommandExecute(object Parameter)
        {
            // If the main window is not an IDesktop, the key press does nothing.
            IDesktop desktop = Application.Current.MainWindow as IDesktop;
            if (desktop == null)
                return;

            desktop.UndoCommand.Execute(Parameter);
        }

        private bool UndoCommandCanExecute(object Parameter)
        {
            // Always enabled; whether undo can run is left to the desktop command.
            return true;
        }

        private void RedoCommandExecute(object Parameter)
        {
            IDesktop desktop = Application.Current.MainWindow as IDesktop;
            if (desktop == null)
                return;

            desktop.RedoCommand.Execute(Parameter);
        }

        private bool RedoCommandCanExecute(object Parameter)
        {
            return true;
        }

        /// <summary>
        /// The order matters: the geometry is read before the window is shown, and DataContext is
        /// set before ProcessingClosure, which reads the model from it. The view is cast to
        /// IFloatView and its FloatWindowOwner is read without a null check.
        /// </summary>
        public static FloatWindow OpenUndockWindow(IView view, object windowContent = null)
        {
            FloatWindow newWindow = new FloatWindow();
            
            // The view is passed in because DataContext is not set yet at this point.
            newWindow.Read_Changes(view);

            newWindow.DataContext = view;
            newWindow.WindowContent = windowContent == null ? view.UIElement : windowContent;
            
            IGenericPreviewModel gpModel = view.Model as IGenericPreviewModel;
            if (gpModel != null)
            {
                gpModel.Resume();
            }

            newWindow.ProcessingClosure();

            IFloatView floatViewObj = view as IFloatView;
            // Three cases: with no owner, the main window owns the window and it is shown now.
            // With a visible owner, that owner is used. With a hidden owner, the window is created
            // but only queued in floatViewMap.
            if(floatViewObj.FloatWindowOwner == null)
            {
                newWindow.Owner = Application.Current.MainWindow;
                newWindow.Show();
            }
            else if (floatViewObj.FloatWindowOwner.IsVisible)
            {
                newWindow.Owner = floatViewObj.FloatWindowOwner;
                newWindow.Show();
            }
            else
            {
                if (floatViewMap.ContainsKey(floatViewObj.FloatWindowOwner))
                {
                    var list = floatViewMap[floatViewObj.FloatWindowOwner];
                    list.Add(newWindow);
                    floatViewMap[floatViewObj.FloatWindowOwner] = list;
                }
                else
                {
                    var list = new List<Window>();
                    list.Add(newWindow);
                    floatViewMap[floatViewObj.FloatWindowOwner] = list;
                }
            }

            return newWindow;
        }

        /// <summary>
        /// Call when a hidden owner becomes visible. Windows already closing are skipped, the rest
        /// get the owner and are shown, and the entry is removed so each queued window is shown at
        /// most once.
        /// </summary>
        public static void FloatWindowOwnerShow(Window owner)
        {
            if (floatViewMap.ContainsKey(owner))
            {
                var winlist = floatViewMap[owner];
                foreach (var win in winlist)
                {
                    var floatWin = win as FloatWindow;
                    if (floatWin != null && floatWin.IsClosing)
                        continue;
                    win.Owner = owner;
                    win.Show();
                }
                floatViewMap.Remove(owner);
            }
        }

        /// <summary>
        /// Each value is stored in a section named after the view, under the view name plus a
        /// suffix. For a ViewName of "Preview" the keys are "PreviewTop", "PreviewLeft",
        /// "PreviewHeight" and "PreviewWidth".
        /// </summary>
        private void Write_SizeChange()
        {
            var view = this.DataContext as IView;

            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                settings.WriteSettingDouble(view.ViewName, view.ViewName + "Top", this.Top);
                settings.WriteSettingDouble(view.ViewName, view.ViewName + "Left", this.Left);
                settings.WriteSettingDouble(view.ViewName, view.ViewName + "Height", this.Height);
                settings.WriteSettingDouble(view.ViewName, view.ViewName + "Width", this.Width);
            }
        }

        /// <summary>
        /// NaN is the default when nothing is stored. In WPF a NaN Width or Height means size to
        /// content, and a NaN Top or Left leaves the position to the normal startup placement.
        /// </summary>
        private void Read_Changes(IView view)
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                this.Top = settings.ReadSettingDouble(view.ViewName, view.ViewName + "Top", double.NaN);
                this.Left = settings.ReadSettingDouble(view.ViewName, view.ViewName + "Left", double.NaN);
                this.Height = settings.ReadSettingDouble(view.ViewName, view.ViewName + "Height", double.NaN);
                this.Width = settings.ReadSettingDouble(view.ViewName, view.ViewName + "Width", double.NaN);
            }
        }

        void CloseCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Set before the base call so IsClosing is already true for the rest of the close.
            _isClosing = true;
            // A close by the user or the Close command returns the view to non-floating. A close
            // caused by the model shutting down skips this.
            if (!_passiveShutdown)
            {
                var view = this.DataContext as IFloatView;
                if (view != null)
                    view.IsFloat = false;
            }
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Saves the final geometry while DataContext still holds the view, so the next
            // OpenUndockWindow for the same ViewName restores it.
            Write_SizeChange();
            var closedView = this.DataContext as IView;
            if (closedView != null && closedView.Model != null)
                closedView.Model.ShuttingDown -= Model_ShuttingDown;
            base.OnClosed(e);
        }

        public bool IsClosing
        {
            get { return _isClosing; }
        }

        private void OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reacts only when focus enters the window, not when it leaves.
            if((bool)e.NewValue)
            {
                var floatContent = this.DataContext as IFloatContent;
                if (floatContent == null)
                    return;

                floatContent.OnFloatWindowFocusHandel();
            }
        }

        /// <summary>
        /// Relies on DataContext already being an IView with a non-null Model, as OpenUndockWindow
        /// arranges.
        /// </summary>
        public void ProcessingClosure()
        {
            IView view = this.DataContext as IView;
            
            view.Model.ShuttingDown += Model_ShuttingDown;
        }

        /// <summary>
        /// Unsubscribes from the sending model first, then closes with _passiveShutdown set so
        /// OnClosing does not change the view's float state.
        /// </summary>
        private void Model_ShuttingDown(object sender, ModelShuttingDownEventArgs e)
        {
            (sender as IModel).ShuttingDown -= Model_ShuttingDown;

            _passiveShutdown = true;
            Close();
        }
    }
}
