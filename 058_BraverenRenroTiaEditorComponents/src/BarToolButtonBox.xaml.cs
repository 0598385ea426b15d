/*
 * Hosts the bar tool buttons and opens their tools in the shared BarToolPanel, which must be
 * assigned through ToolPanel before any tool opens or any action runs. Opening a tool hands it to
 * the panel. If the tool has actions, they are copied into ToolActions; if not, the tool's
 * DropStateButton is radio-activated. The box then subscribes to the panel's ToolOpened and
 * ToolClosed events. On open, IsShowingActions turns on when actions exist. On close, the box
 * detaches those handlers, empties the actions and re-enables every DropStateButton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Braveren.RenroTia.Api;
using Braveren.RenroTia;
using Braveren.TaltaNia.AssetDb;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	/// <summary>
	/// The box containing the bar tool buttons in the MediaBrowser
	/// </summary>
	public partial class BarToolButtonBox : ListBox
	{
		/// <summary>
		/// Registered under the name "IsShowingActions" with a default of false, and read and
		/// written only through the IsShowingActions property.
		/// </summary>
		public static readonly DependencyProperty IsToolActiveProperty =
			DependencyProperty.Register("IsShowingActions",
			typeof(bool),
			typeof(BarToolButtonBox),
			new UIPropertyMetadata(false));
		/// <summary>
		/// Write-only. OpenTool and OnAction dereference the panel, so it has to be set first.
		/// </summary>
		public BarToolPanel ToolPanel
		{
			set { _toolPanel = value; }
		}

		public bool IsShowingActions
		{
			get { return (bool)GetValue(IsToolActiveProperty); }
			set { SetValue(IsToolActiveProperty, value); }
		}

		public ObservableCollection<LibraryToolAction> ToolActions
		{
			get { return _actions; }
		}

		private BarToolPanel _toolPanel;
		/// <summary>
		/// OpenTool fills this from the opened tool's actions and OnToolClosed empties it. The box
		/// decides whether to show actions by testing whether it is empty.
		/// </summary>
		private ObservableCollection<LibraryToolAction> _actions =
			new ObservableCollection<LibraryToolAction>();

		// Prevents the user from opening tools while a drag is in progress
		private bool _canOpenTools = true;

		public BarToolButtonBox()
		{
			InitializeComponent();
		}

		/// <summary>
		/// A plain click opens the bound tool with no database objects. Drops go through
		/// DropStateButton, which passes the dropped objects instead.
		/// </summary>
		private void OnBarToolButtonClick(object sender, RoutedEventArgs e)
		{
			Button b = sender as Button;
			ILibraryBarTool tool = b.DataContext as ILibraryBarTool;
			OpenTool(tool, null);
		}

		/// <summary>
		/// Returns at once while the panel already holds a tool. The handlers attached at the end
		/// are detached again in OnToolClosed, so each open and close pair leaves no subscription
		/// behind.
		/// </summary>
		public void OpenTool(ILibraryBarTool tool, IList<IDbObject> dbObjects)
		{
			if (_toolPanel.IsToolOpen)
			{
				return;
			}

			_toolPanel.Open(tool, dbObjects);

			if(false == CanOpenTools)
			{
				return;
			}

			// A tool with actions has them listed in the box. A tool without actions has its
			// button set to state 1, and every other DropStateButton is disabled until the tool
			// closes.
			if (null != tool.ToolActions)
			{
				foreach (LibraryToolAction action in tool.ToolActions)
				{
					_actions.Add(action);
				}
			}
			else
			{
				SetActiveTool(tool);
			}
			_toolPanel.ToolOpened += OnToolOpened;
			_toolPanel.ToolClosed += OnToolClosed;
		}

		private void SetActiveTool(ILibraryBarTool tool)
		{
			DropStateButton.RadioActivate(tool);
		}

		// On click of Tool Action Buttons(Eg: Effects)
		private void OnBarToolActionClick(object sender, RoutedEventArgs e)
		{
			Button b = sender as Button;
			OnAction(b);
		}

		private void OnBarToolActionKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				Button b = sender as Button;
				OnAction(b);
			}
		}

		/// <summary>
		/// Sends the Id of the button's LibraryToolAction to the tool currently open in the panel.
		/// A DataContext of any other type makes the cast throw.
		/// </summary>
		private void OnAction(Button b)
		{
			LibraryToolAction a = (LibraryToolAction)b.DataContext;
			_toolPanel.CurrentTool.OnAction(a.Id);
		}

		private void OnToolOpened(object sender, EventArgs e)
		{
			if (_actions.Count > 0)
			{
				IsShowingActions = true;
			}
		}

		/// <summary>
		/// The panel raises this once it has shrunk to zero height. The box hides the actions only
		/// if it had shown them, then detaches, clears, and resets all buttons so a new tool can be
		/// opened.
		/// </summary>
		private void OnToolClosed(object sender, EventArgs e)
		{
			if (_actions.Count > 0)
			{
				IsShowingActions = false;
			}
			_toolPanel.ToolOpened -= OnToolOpened;
			_toolPanel.ToolClosed -= OnToolClosed;

			_actions.Clear();
			DropStateButton.ResetButtons();
		}

		/// <summary>
		/// When this is false, OpenTool still passes the tool to the panel but returns before
		/// listing actions, activating buttons or subscribing to panel events.
		/// </summary>
		public bool CanOpenTools
		{
			get { return _canOpenTools; }
			set { _canOpenTools = value; }
		}
	}
}
