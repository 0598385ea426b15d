/*
 * Abstract base for the media editor's sub-editor views. Once the view's UI element is loaded,
 * either immediately in Initialize or through a one-shot Loaded handler, it finds the info panel
 * and heads-up display in the logical tree, focuses the element and shows F1 help if the help
 * window is open. The info panel's ShowCaption puts a caption editor into the heads-up display
 * that writes to the model's DBCaption. ShowInfo opens or hides the shared info player window.
 * Model property changes reset the caption or pass solo mode to the parent's preview combo.
 */
using System;
using System.Windows.Ink;
using System.ComponentModel;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.Util;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


namespace MediaEditor
{
	/// <summary>
	/// Base view of the MediaEditor's sub-editors
	/// </summary>
	/// 
	public abstract class MediaEditorSubEditorView : View, IMediaEditorSubEditorView
	{
		private MediaEditorInfoPanel _InfoPanel = null;
		private MediaEditorHeadsUp _HeadsUp = null;
		private InfoPlayerWindow _info = null;
		/// <summary>
		/// Set when the info window closes by itself, so the ShowInfo=false that follows does not
		/// call HideWindow a second time.
		/// </summary>
		private bool _bInfoIsClosing = false;

		#region IMediaEditorSubEditorView Members
		public virtual MediaEditorInfoPanel InfoPanel { get { return _InfoPanel; } }
		public virtual MediaEditorHeadsUp HeadsUp { get { return _HeadsUp; } }
		#endregion

		#region IKeyHelp Members
		public virtual string HelpTopic
		{
			get
			{
				if (null != UIElement)
					return Help.GetTopic(UIElement);
				else
					return "not set";
			}
		}

		public virtual string HelpCaption 
		{ 
			get 
			{
				if (null != UIElement)
					return Help.GetHelpCaption(UIElement);
				return "Help";
			}
		}
		#endregion IKeyHelp Members

		#region IView Members
		public virtual void KeyActivity(object sender, KeyEventArgs e)
		{ }
		#endregion IView Members

		#region IView Overrides
		public override void Initialize(MVCInfo info)
		{
			base.Initialize(info);

			FrameworkElement UIElem = UIElement;
			if (null != UIElem)
			{
				// Before Loaded the logical tree may be incomplete, so the child lookup, focus and
				// help wait for the Loaded event.
				if (UIElem.IsLoaded == false)
					UIElem.Loaded += new RoutedEventHandler(UIElementLoaded);
				else
				{
					InitSpecialChilds(UIElem);
					Keyboard.Focus(UIElem);

					if (Help.HelpWindowVisible == true)
						Help.ShowF1Help(UIElem);
				}
			}
		}

		public override void Shutdown()
		{
			if (null != _InfoPanel)
			{
				_InfoPanel.ShowInfo = false;
				_InfoPanel.PropertyChanged -= new PropertyChangedEventHandler(InfoPanelPropChanged);
			}
			// HideWindow is called whether or not this view opened the info window.
			InfoPlayerWindow.HideWindow();
			base.Shutdown();
		}
		#endregion IView Overrides

		#region private
		void UIElementLoaded(object sender, RoutedEventArgs e)
		{
			FrameworkElement UIElem = UIElement;
			if (null != UIElem)
			{
				// The handler removes itself so a later Loaded, e.g. after re-parenting, does not
				// repeat the setup.
				UIElem.Loaded -= new RoutedEventHandler(UIElementLoaded);
				InitSpecialChilds(UIElem);
				Keyboard.Focus(UIElem);

				if (Help.HelpWindowVisible == true)
					Help.ShowF1Help(UIElem);
			}
		}

		/// <summary>
		/// Initialize pointers to special UI Elements, e.g. wave, scene_marker_path etc...
		/// </summary>
		/// <param name="fe">subeditor fe</param>
		protected virtual void InitSpecialChilds(FrameworkElement fe)
		{
			_InfoPanel = GetTypedChild<MediaEditorInfoPanel>(fe) as MediaEditorInfoPanel;
			if (null != _InfoPanel)
				_InfoPanel.PropertyChanged += new PropertyChangedEventHandler(InfoPanelPropChanged);
			_HeadsUp = GetTypedChild<MediaEditorHeadsUp>(fe) as MediaEditorHeadsUp;
		}

		/// <summary>
		/// Checks start, then all its direct logical children, then recurses into each child in
		/// order. A match deep in the first child's subtree therefore beats a grandchild under the
		/// second child. Children that are not DependencyObjects are tested against T but not
		/// descended into.
		/// </summary>
		private object GetTypedChild<T>(DependencyObject start)
		{
			if (start is T) return (start);
			foreach (object o in LogicalTreeHelper.GetChildren(start))
				if (o is T) return (o);
			foreach (object o in LogicalTreeHelper.GetChildren(start))
			{
				if (o is DependencyObject)
				{
					object obj = GetTypedChild<T>(o as DependencyObject);
					if (obj != null) return (obj);
				}
			}
			return (null);
		}

		private void InfoPanelPropChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "ShowCaption")
			{
				if ((null != _HeadsUp) && (null != _InfoPanel))
				{
					MediaEditorHeadsUpCaption captUI = null;
					// When ShowCaption is false, captUI stays null, and assigning it removes the
					// caption editor from the heads-up display.
					if (_InfoPanel.ShowCaption == true)
					{
						captUI = new MediaEditorHeadsUpCaption();
						captUI.Caption = (Model as MediaEditorSubEditorModel).DBCaption;
						captUI.CaptionEntered += new EventHandler(OnCaptionEntered);
					}
					_HeadsUp.ParameterUI = captUI;
				}
			}
			if (e.PropertyName == "ShowInfo")
			{
				if (null != _InfoPanel)
				{
					if (_InfoPanel.ShowInfo == true)
					{
						IEditorModel ieditorModel = Model.ParentModel as IEditorModel;
						// Without an IEditorModel parent nothing opens and _bInfoIsClosing keeps
						// its previous value.
						if (null == ieditorModel)
							return;
						IModel irootModel = ieditorModel.ContextNavigationModel;
						_info = InfoPlayerWindow.EnsureVisible(irootModel, InfoPlayerMode.Info);
						if (null != _info)
							_info.Closing += new System.ComponentModel.CancelEventHandler(OnInfoWindowClosing);
						_bInfoIsClosing = false;
					}
					else
					{
						// While the window is closing on its own, HideWindow is skipped; the
						// Closing handler is removed either way.
						if (false == _bInfoIsClosing)
							InfoPlayerWindow.HideWindow();
						if (null != _info)
							_info.Closing -= new System.ComponentModel.CancelEventHandler(OnInfoWindowClosing);
						_info = null;
					}
				}
			}
		}

		private void OnInfoWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Setting ShowInfo to false re-enters InfoPanelPropChanged, which sees the flag and
			// only unsubscribes.
			_bInfoIsClosing = true;
			if (null != _InfoPanel)
				_InfoPanel.ShowInfo = false;
		}

		private void OnCaptionEntered(object sender, EventArgs e)
		{
			MediaEditorHeadsUpCaption theUI = sender as MediaEditorHeadsUpCaption;
			if (null != theUI)
				(Model as MediaEditorSubEditorModel).DBCaption = theUI.Caption;
		}

		/// <summary>
		/// Notify specific editor about changes in editor model properties
		/// </summary>
		/// <param name="sender">editor model, or rather a ModelPropertyIterator object</param>
		/// <param name="e">PropertyChangedEventArgs</param>
		protected virtual void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Enhancing")
			{
				// user has changed the model, and has thereby admitted that (s)he is no longer ineterested in
				// the scene/the selection is different.
				if (null != _InfoPanel)
					_InfoPanel.ShowCaption = false;
				return;
			}
			else if (e.PropertyName == "SoloMode")
			{
				// model changed in solo mode: set all preview windows to same display mode.
				if (null != ParentView && null != ParentView.UIElement && sender is ClipEditorAVModel)
				{
					// Only ClipEditorAVModel senders reach here; the first EditorPreviewModeCombo
					// in the parent's visual tree gets that model's SoloMode.
					EditorPreviewModeCombo recordPreviewControl = VisualTree.FindChild<EditorPreviewModeCombo>(ParentView.UIElement);
					if (null != recordPreviewControl)
						recordPreviewControl.PreviewCompositingMode = (sender as ClipEditorAVModel).SoloMode;
				}
			}
		}
		#endregion private
	}
}
