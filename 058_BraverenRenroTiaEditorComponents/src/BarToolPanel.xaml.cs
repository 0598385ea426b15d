using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Braveren.RenroTia.Api;
using Braveren.RenroTia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	/// <summary>
	/// The maintool panel containing a library tool.
	/// </summary>
	public partial class BarToolPanel : UserControl
	{
		public event EventHandler ToolOpened;
		public event EventHandler ToolClosed;

		// The Border container that the library tool
		// is placed in.
		private Border _barToolBorder;
		private ILibraryBarTool _currentTool;

		public ILibraryBarTool CurrentTool
		{
			get { return _currentTool; }
		}

		/// <summary>
		/// An open tool is marked only by the border existing; it is created in Open and removed
		/// once the close animation reaches height 0.
		/// </summary>
		public bool IsToolOpen
		{
			get { return null != _barToolBorder; }
		}

		public BarToolPanel()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Opens the library tool animating its position until it is fully opened.
		/// </summary>
		/// <param name="tool">The tool to accomodate in the panel</param>
		/// <param name="dbObjects">The current context dbobjects</param>
		public void Open(ILibraryBarTool tool, IList<IDbObject> dbObjects)
		{
			if (null != _barToolBorder)
			{
				return;
			}
			// Create the border to contain and display the library
			// tool.  It's Height is initially 0 and will be
			// animated to the tool's assigned height.
			_barToolBorder = new Border();
			double toolHeight;
			if (0 != tool.Height)
			{
				toolHeight = tool.Height;
			}
			else
			{
				toolHeight =
					(double)FindResource("Skin02_Browser_BarToolPanelDefaultHeight");
			}
			_barToolBorder.Height = toolHeight;
			barToolPanelGrid.Children.Add(_barToolBorder);

			tool.OnOpening(_barToolBorder, dbObjects);

			// Get the Animation resources
			Storyboard openSboard =
				FindResource("Skin02_Browser_BarToolPanelOpenStoryboard")
				as Storyboard;
			DoubleAnimation toolAnim =
				FindResource("Skin02_Browser_BarToolPanelOpenAnimation")
				as DoubleAnimation;
			// Set them for this tool
			toolAnim.To = toolHeight;
			// Open the panel
			openSboard.Begin(this);
			_currentTool = tool;
			_currentTool.NeedClose += OnCurrentTool_NeedClose;
		}

		private void OnCurrentTool_NeedClose(object sender, EventArgs e)
		{
			AnimatedClose();
		}

		private void OnBarToolPanelCloseClick(object sender, RoutedEventArgs e)
		{
			AnimatedClose();
		}

		/// <summary>
		/// Only starts the storyboard; the actual close happens in OnBarToolPanelSizeChanged once
		/// the height reaches 0.
		/// </summary>
		private void AnimatedClose()
		{
			_currentTool.NeedClose -= OnCurrentTool_NeedClose;
			Storyboard closeSboard =
			FindResource("Skin02_Browser_BarToolPanelCloseAnimation")
			as Storyboard;
			closeSboard.Begin(this);
		}

		/// <summary>
		/// Called when the size of the BarToolPanel changes.
		/// Basically determines if the panel is opened or closed
		/// and takes the appropriate action (notifying active tool's of open and close).
		/// </summary>
		private void OnBarToolPanelSizeChanged(object sender, SizeChangedEventArgs e)
		{
			// If we have no open tool, exit
			if (null == _barToolBorder)
			{
				return;
			}
			// This indicates the tool is closed
			if (e.NewSize.Height == 0)
			{
				// Test if f1help is visible since toggling the visibility of
				// the floating help window because the bartools are not
				// dynamically changing or refreshing the f1 help.
				if (Braveren.AppFramework.WPF.Help.HelpWindowVisible)
				{
					Braveren.AppFramework.WPF.Help.ShowF1Help(this);
				}

				// The tool is notified before ToolClosed is raised and before the border is
				// removed and cleared, which allows a new Open.
				_currentTool.OnClose();

				// Signal that we've closed
				if (null != ToolClosed)
				{
					ToolClosed(this, new EventArgs());
				}
				// Remove the tool from the control tree
				barToolPanelGrid.Children.Remove(_barToolBorder);
				// zero out the variable so we can open again
				_barToolBorder = null;
			}
			// This indicates the tool is opened
			else if (e.NewSize.Height == _barToolBorder.Height && null != ToolOpened)
			{
				ToolOpened(this, new EventArgs());
			}
		}
	}
}
