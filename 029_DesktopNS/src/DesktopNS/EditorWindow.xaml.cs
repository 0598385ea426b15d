/*
 * Hosts an editor model's view inside a custom window, sizes the window from the view's own size
 * limits, and turns the window's buttons, keys and close requests into Apply and Cancel events for
 * the owner. Undo, redo and close are command objects created in the constructor but bound to keys
 * only once the window has loaded. Model "Dirty" changes refresh undo/redo availability. A window
 * close is refused and turned into an Apply request until the model raises ShuttingDown, which
 * unhooks everything, sets the shutdown flag and then really closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util.FloatWindow;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel;

namespace DesktopNS
{
	public partial class EditorWindow : CustomWindowBase, IEditorWindow, System.ComponentModel.INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises PropertyChanged for the named property; nothing is raised when no handler is
		/// attached.
		/// </summary>
		protected virtual void OnPropertyChanged(String propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		bool _isEditorRunning;
		public bool IsEditorRunning
		{
			get
			{
				return _isEditorRunning;
			}
			set
			{
				// Notifies only on a real change, so setting the same value again raises no event.
				if (this._isEditorRunning != value)
				{
					this._isEditorRunning = value;
					OnPropertyChanged("IsEditorRunning");
				}
			}
		}
		string _messageText;
		public string MessageText
		{
			get
			{
				return _messageText;
			}
			set
			{
				// Same change-only notification as IsEditorRunning.
				if (this._messageText != value)
				{
					this._messageText = value;
					OnPropertyChanged("MessageText");
				}
			}
		}
		#region IEditorWindow Members

		private IEditorModel _model;
		public IEditorModel Model
		{
			get { return _model; }
		}

		private IEditorView _view;
		public IEditorView View
		{
			get { return _view; }
		}

		/// <summary>
		/// Adapts a ModelCommand to routed command handlers so it can back ApplicationCommands.Undo
		/// and Redo; the routed parameter is ignored and null is passed instead, and the event is
		/// marked handled so it does not route further.
		/// </summary>
		private class ModelCommand2 : ModelCommand
		{
			public ModelCommand2(ModelCommandExecute Execute, ModelCommandCanExecute CanExecute) :
				base(Execute, CanExecute) { }

			public void ExecutedRoutedEventHandler(object sender, ExecutedRoutedEventArgs e)
			{
				Execute(null);
				e.Handled = true;
			}
			public void CanExecuteRoutedEventHandler(object sender, CanExecuteRoutedEventArgs e)
			{
				e.CanExecute = CanExecute(null);
				e.Handled = true;
			}
		}

		void UndoCommandExecute(object Parameter)
		{
			// The model must also implement ICommandSequenceHolder, or this cast throws; a null
			// sequence makes undo a no-op.
			var seq = ((ICommandSequenceHolder)this._model).CommandSequence;
			if (seq != null)
			{
				// Winding by -1 steps one entry back in the command sequence; RedoCommandExecute
				// winds by +1.
				seq.Wind(-1);
			}
		}
		bool UndoCommandCanExecute(object Parameter)
		{
			var seq = ((ICommandSequenceHolder)this._model).CommandSequence;
			// Undo additionally needs the model's own IsUndoEnable permission, which redo does not
			// check.
			return seq != null && seq.UndoCount > 0 && this._model.IsUndoEnable();
		}

		void RedoCommandExecute(object Parameter)
		{
			var seq = ((ICommandSequenceHolder)this._model).CommandSequence;
			if (seq != null)
			{
				seq.Wind(1);
			}
		}
		bool RedoCommandCanExecute(object Parameter)
		{
			var seq = ((ICommandSequenceHolder)this._model).CommandSequence;
			return seq != null && seq.RedoCount > 0;
		}

		private ModelCommand2 _undoCmd;
		public System.Windows.Input.ICommand UndoCommand
		{
			get { return _undoCmd; }
		}

		private ModelCommand2 _redoCmd;
		public System.Windows.Input.ICommand RedoCommand
		{
			get { return _redoCmd; }
		}

		private ModelCommand _closeCmd;

		#region Ok Tooltip Text Property

        /// <summary>
        /// The name of the OkBtnToolTipText dependency property
        /// </summary>
        public static readonly DependencyProperty OkBtnToolTipTextProperty =
            DependencyProperty.Register(
                "OkBtnToolTipText", typeof(String), typeof(EditorWindow), new UIPropertyMetadata(String.Empty));

        /// <summary>
        /// Gets or sets the OkBtnToolTipText property.  This dependency property 
        /// indicates the ok button tooltip text.
        /// </summary>
        public string OkBtnToolTipText
        {
            get { return (String)GetValue(OkBtnToolTipTextProperty); }
            set { SetValue(OkBtnToolTipTextProperty, value); }
        }

        #endregion // Ok Tooltip Text Property

		#region Cancel Tooltip Text Property

        /// <summary>
        /// The name of the CancelBtnToolTipText dependency property
        /// </summary>
        public static readonly DependencyProperty CancelBtnToolTipTextProperty =
            DependencyProperty.Register(
                "CancelBtnToolTipText", typeof(String), typeof(EditorWindow), new UIPropertyMetadata(String.Empty));

        /// <summary>
        /// Gets or sets the CancelBtnToolTipText property.  This dependency property 
        /// indicates the cancel button tooltip text.
        /// </summary>
        public string CancelBtnToolTipText
        {
            get { return (String)GetValue(CancelBtnToolTipTextProperty); }
            set { SetValue(CancelBtnToolTipTextProperty, value); }
        }

        #endregion // Cancel Tooltip Text Property

        /// <summary>
        /// Replaces whatever line control the navigation holder showed with a new control bound to
        /// the given line; shutdown clears this holder again.
        /// </summary>
        public void SetEditingLine(EditorLine eline)
        {
            EditorLineControl elineControl = new EditorLineControl();
            elineControl.DataContext = eline;
            editor_nav.EditingLineHolder.Child = elineControl;
        }

		#endregion
		public EditorWindow(IEditorModel model, IEditorView view, System.Windows.Size initialSize)
		{
			// All construction runs inside a GBMess scope labelled for opening an editor.
			using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "new EditorWindow"))
			{
				InitializeComponent();

				_undoCmd = new ModelCommand2(UndoCommandExecute, UndoCommandCanExecute);
				_redoCmd = new ModelCommand2(RedoCommandExecute, RedoCommandCanExecute);
				_closeCmd = new ModelCommand(CloseCommandExecute, CloseCommandCanExecute);
				// The window is its own DataContext, so XAML bindings resolve against properties
				// such as the tooltip texts, IsEditorRunning and MessageText.
				this.DataContext = this;

				string buf;
				// The tooltip key is built from the model's full type name; when no translation
				// exists the property keeps its empty default.
				if (StringTranslator.TryGetString(model.GetType().FullName + ".CancelToolTipText", out buf))
					CancelBtnToolTipText = buf;

				_model = model;
				_view = view;
				ContentBorder.Child = view.UIElement;

                if (view.UIElement != null)
                {
                    // Zero or infinite limits mean the view sets no limit. Example: view MaxWidth
                    // 800 and requested width 1000 give width 800 and window MaxWidth 800.
                    if (view.UIElement.MaxWidth > 0 && !double.IsInfinity(view.UIElement.MaxWidth))
                    {
                        if (view.UIElement.MaxWidth < initialSize.Width)
                            initialSize.Width = view.UIElement.MaxWidth;
                        this.MaxWidth = view.UIElement.MaxWidth;
                    }

                    if (view.UIElement.MaxHeight > 0 && !double.IsInfinity(view.UIElement.MaxHeight))
                    {
                        // Heights include the window header row. Example: header 30, view
                        // MaxHeight 600, requested 900: 600 < 870, so height becomes 630 and
                        // window MaxHeight 630.
                        if (view.UIElement.MaxHeight < initialSize.Height - wndHeaderRow.Height.Value)
                            initialSize.Height = view.UIElement.MaxHeight + wndHeaderRow.Height.Value;
                        this.MaxHeight = view.UIElement.MaxHeight + wndHeaderRow.Height.Value;
                    }

                    if (view.UIElement.MinWidth > 0 && !double.IsInfinity(view.UIElement.MinWidth))
                    {
                        this.MinWidth = view.UIElement.MinWidth;
                    }
                    else
                    {
                        // Without a view minimum, the minimum is the requested width capped at
                        // 1200, using the width already clamped above.
                        MinWidth = Math.Min(1200, initialSize.Width);
                    }

                    if (view.UIElement.MinHeight > 0 && !double.IsInfinity(view.UIElement.MinHeight))
                    {
                        this.MinHeight = view.UIElement.MinHeight + wndHeaderRow.Height.Value;
                    }
                    else
                    {
                        MinHeight = Math.Min(750, initialSize.Height);
                    }

                    // When both maxima are finite the window cannot be maximized but may still be
                    // resized.
                    if (this.MaxWidth > 0 && this.MaxHeight > 0 && !double.IsInfinity(MaxWidth) && !double.IsInfinity(MaxHeight))
                    {
                        this.CanMaximize = false;
                        ResizeMode = System.Windows.ResizeMode.CanResize;
                    }

                    // These two view kinds start at the view's minimum size; no header row height
                    // is added to the height here.
                    if (view.UIElement is IMultiCamEditorControl || view.UIElement.Name == "soundstageEditorControl")
                    {
                        initialSize.Width = view.UIElement.MinWidth;
                        initialSize.Height = view.UIElement.MinHeight;
                    }
                }

				this.Width = initialSize.Width;
				this.Height = initialSize.Height;

				// These subscriptions are removed again in _model_ShuttingDown.
				_model.PropertyChanged += _model_PropertyChanged;
				_model.ShuttingDown += _model_ShuttingDown;

				this.Loaded += new RoutedEventHandler(EditorWindow_Loaded);

                this.PreviewMouseDown += new MouseButtonEventHandler(Editor_PreviewMouseDown);
			}
		}

		void _model_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only "Dirty" changes re-query undo/redo availability; other model properties are
			// ignored.
			if (e.PropertyName == "Dirty")
			{
				if (!CheckAccess())
				{
					// Off the UI thread the refresh is queued to this window's dispatcher; by the
					// time it runs, shutdown may have nulled the commands, hence the null check
					// inside.
					Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
					{
						if ((_undoCmd == null) || (_redoCmd == null))
						{
							return;
						}
						_undoCmd.OnCanExecuteChanged();
						_redoCmd.OnCanExecuteChanged();
					}));
				}
				else
				{
					_undoCmd.OnCanExecuteChanged();
					_redoCmd.OnCanExecuteChanged();
				}
			}
		}

		/// <summary>
		/// Always raises Apply with true; only a parameter of boolean true, as sent by
		/// CloseAppExecuted, also runs the desktop's close-app command, and only when the desktop
		/// is the concrete Desktop type.
		/// </summary>
		private void CloseCommandExecute(object parameter)
		{
			Apply(this, true);
			if (parameter != null && parameter is bool && (bool)parameter)
			{
				IDesktop desktop = PublicInterface.Get<IDesktop>();
				if (desktop is Desktop)
				{
					Desktop d = desktop as Desktop;
					d.CloseAppCommand.Execute(null);
				}
			}
		}

		bool CloseCommandCanExecute(object parameter)
		{
			return true;
		}

		private void CloseAppExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// Passes true, so closing through ApplicationCommands.Close also asks the desktop to
			// close the application.
			_closeCmd.Execute(true);
			e.Handled = true;
		}

		private void CloseAppCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
			e.Handled = true;
		}

		/// <summary>
		/// Bindings are added on Loaded rather than in the constructor; keyboard focus then goes to
		/// the hosted view so keys reach it first.
		/// </summary>
		private void EditorWindow_Loaded(object sender, RoutedEventArgs e)
		{
			this.CommandBindings.Add(
				new CommandBinding(ApplicationCommands.Undo, _undoCmd.ExecutedRoutedEventHandler, _undoCmd.CanExecuteRoutedEventHandler));
			this.InputBindings.Add(
				new KeyBinding(_undoCmd, new KeyGesture(Key.Z, ModifierKeys.Control)));
			this.CommandBindings.Add(
				new CommandBinding(ApplicationCommands.Redo, _redoCmd.ExecutedRoutedEventHandler, _redoCmd.CanExecuteRoutedEventHandler));
			this.InputBindings.Add(
				new KeyBinding(_redoCmd, new KeyGesture(Key.Y, ModifierKeys.Control)));
			if (ContentBorder.Child != null)
			{
				Keyboard.Focus(ContentBorder.Child);
			}

			// Ctrl+F4 invokes the close command with no parameter, so it only raises Apply; Alt+F4
			// goes through ApplicationCommands.Close and CloseAppExecuted, which also closes the
			// application.
			this.InputBindings.Add(
				new KeyBinding(_closeCmd, Key.F4, ModifierKeys.Control));
			this.InputBindings.Add(
				new KeyBinding(ApplicationCommands.Close, Key.F4, ModifierKeys.Alt));

			this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, CloseAppExecuted, this.CloseAppCanExecute));

			FloatWindowOwnerShow();
		}

		/// <summary>
		/// Tears the window down in order: bindings and model handlers first, then references and
		/// hosted content, and _Shutdown is set before Close so OnClosing lets the close through.
		/// </summary>
		private void _model_ShuttingDown(object sender, ModelShuttingDownEventArgs e)
		{
			this.CommandBindings.Clear();
			this.InputBindings.Clear();
			_model.PropertyChanged -= _model_PropertyChanged;
			_model.ShuttingDown -= _model_ShuttingDown;
			_model = null;
			_view = null;
			_undoCmd = null;
			_redoCmd = null;
			ContentBorder.Child = null;
            editor_nav.EditingLineHolder.Child = null;
			_Shutdown = true;
			Close();
		}

		/// <summary>
		/// The bool is true from the close paths and false from the OK button.
		/// </summary>
		public event Action<EditorWindow, bool> Apply;
		public event Action<EditorWindow> Cancel;

		public delegate void CancelHandler(object sender, RoutedEventArgs e);

		private void WindowClose_Click(object sender, RoutedEventArgs e)
		{
            if (Apply != null)
                Apply(this, true);
		}

		private void WindowCancel_Click(object sender, RoutedEventArgs e)
		{
            if (Cancel != null)
                Cancel(this);
		}

		/// <summary>
		/// Until the model has shut down, every close attempt is cancelled and turned into a queued
		/// WindowClose_Click, which raises Apply; the window only closes once ShuttingDown sets
		/// _Shutdown.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (!_Shutdown)
			{
				Dispatcher.CurrentDispatcher.BeginInvoke(
					System.Windows.Threading.DispatcherPriority.Normal, new CancelHandler(WindowClose_Click), this);
				e.Cancel = true;
			}
		}

		private void UndoRedoPopupSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			UndoRedoPopup.IsOpen = false;
		}

		private void OnUndoRedoMouseLeave(object sender, MouseEventArgs e)
		{
			e.Handled = true;
			UndoRedoPopup.IsOpen = false;
		}

		/// <summary>
		/// Fills and opens a popup listing the steps that undo or redo would pass through,
		/// depending on which button was right-clicked; other senders are ignored.
		/// </summary>
		public void UndoRedoButtonMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			e.Handled = true;
			var seq = ((ICommandSequenceHolder)Model).CommandSequence;
			if (seq != null)
			{
				bool bRedo;
				if (sender == RedoButton)
				{
					bRedo = true;
				}
				else if (sender == UndoButton)
				{
					bRedo = false;
				}
				else
				{
					return;
				}
				UndoRedoPopupListBox.Items.Clear();
				int iter;
				IWindInfo windInfo;
				if (bRedo)
				{
					iter = +1;
				}
				else
				{
					iter = -1;
				}
				uint windInfosCount = 0;
				// Queries outward from one step away until QueryWindInfo returns null. Example:
				// two undo steps available: -1 and -2 give names, -3 returns null, so two items
				// are listed and the popup opens.
				for (; null != (windInfo = seq.QueryWindInfo(iter)); ++windInfosCount)
				{
					ListBoxItem NewItem = new ListBoxItem();
					NewItem.Content = windInfo.Name;
					UndoRedoPopupListBox.Items.Add(NewItem);
					if (bRedo)
						iter++;
					else
						iter--;

				}
				// With no steps found the popup stays closed, so an empty list is never shown.
				if (windInfosCount > 0)
				{
					UndoRedoPopup.PlacementTarget = sender as UIElement;
					UndoRedoPopup.IsOpen = true;
				}
			}
		}

		private void WindowOK_Click(object sender, RoutedEventArgs e)
		{
            if (Apply != null)
                Apply(this, false);
		}

		IStatistics _Statistics;
		/// <summary>
		/// Reports mouse activity for uptime statistics; the service is looked up lazily and, if
		/// unavailable, looked up again on the next click.
		/// </summary>
		private void Editor_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (_Statistics == null)
			{
				_Statistics = PublicInterface.Get<IStatistics>();
				if (_Statistics == null)
				{
					return;
				}

			}
			_Statistics.ReportUptimeActivity(Braveren.AppFramework.ActivityType.Mouse);
		}

		private void OnPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// While the help window is visible, help follows keyboard focus to the newly focused
			// element.
			if (Braveren.AppFramework.WPF.Help.HelpWindowVisible)
				Braveren.AppFramework.WPF.Help.ShowF1Help(e.NewFocus as System.Windows.FrameworkElement);
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
		}

		protected override void OnDeactivated(EventArgs e)
		{
			base.OnDeactivated(e);
		}

		/// <summary>
		/// Peer whose child list is null, so automation clients see no child elements of the
		/// window.
		/// </summary>
		private class _FakeWindowsPeer : WindowAutomationPeer
		{
			public _FakeWindowsPeer(Window window) : base(window) { }
			protected override List<AutomationPeer> GetChildrenCore()
			{
				return null; //用于解决自动化问题导致窗体不显示
			}
		}
		/// <summary>
		/// Returns null when no desktop service exists or when UI Automation is enabled, and the
		/// childless peer when it is disabled; the base window peer is never returned.
		/// </summary>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			IDesktop desktop = PublicInterface.Get<IDesktop>();
			if (null == desktop)
			{
				return null;
			}
			if (!desktop.bUIAutomation)
			{
				return new _FakeWindowsPeer(this); //用于解决自动化问题导致窗体不显示
			}
			return null;
		}

		/// <summary>
		/// Delegates to FloatWindow with this window as owner; EditorWindow_Loaded calls it after
		/// the key bindings are set.
		/// </summary>
		public void FloatWindowOwnerShow()
		{
			FloatWindow.FloatWindowOwnerShow(this);
		}

		/// <summary>
		/// Set only in _model_ShuttingDown; while false, OnClosing cancels every close.
		/// </summary>
		bool _Shutdown;
	}
}
