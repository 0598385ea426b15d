/*
 * A state button bound to an ILibraryBarTool that accepts dragged database objects and opens its
 * tool when they are dropped. Each instance owns a DropManager whose CanDrop handler sets the drag
 * effect. Its Dropped handler checks the tool again and then opens it through the enclosing
 * BarToolButtonBox. A static list of loaded buttons lets RadioActivate and ResetButtons set State
 * and IsEnabled on all of them together. Setting IsFocusRequired to true moves keyboard focus onto
 * the button, and pressing Tab clears it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Braveren.AppFramework.WPF;

using Braveren.TaltaNia.AssetDb;

using Braveren.AppFramework;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	public class DropStateButton : StateButton
	{
		/// <summary>
		/// OnDropFeedBackStyleChanged forwards every new value to this button's DropManager.
		/// </summary>
		public static readonly DependencyProperty DropFeedBackStyleProperty =
			DependencyProperty.Register("DropFeedBackStyle",
			typeof(Style),
			typeof(DropStateButton),
			new FrameworkPropertyMetadata(
				null,
				FrameworkPropertyMetadataOptions.None,
				OnDropFeedBackStyleChanged));
		public Style DropFeedBackStyle
		{
			get { return (Style)GetValue(DropFeedBackStyleProperty); }
			set { SetValue(DropFeedBackStyleProperty, value); }
		}

		public static readonly DependencyProperty IsFocusRequiredProperty =
			DependencyProperty.Register("IsFocusRequired",
									typeof(bool),
									typeof(DropStateButton),
			new FrameworkPropertyMetadata(
									false,
									FrameworkPropertyMetadataOptions.None,
									OnIsFocusRequiredChanged));
		public bool IsFocusRequired
		{
			get { return (bool)GetValue(IsFocusRequiredProperty); }
			set { SetValue(IsFocusRequiredProperty, value); }
		}

		public DropStateButton()
		{
			_dropManager = new DropManager(this);
			_dropManager.CanDrop += OnCanDrop;
			_dropManager.Dropped += OnDropped;

			Loaded += OnLoaded;
			Unloaded += OnUnloaded;
		}

		/// <summary>
		/// Loaded and Unloaded keep the static list limited to buttons currently in the tree, which
		/// are the only ones the static methods touch.
		/// </summary>
		public void OnLoaded(object sender, RoutedEventArgs e)
		{
			_allButtons.Add(this);
		}

		public void OnUnloaded(object sender, RoutedEventArgs e)
		{
			_allButtons.Remove(this);
		}

		/// <summary>
		/// DataContext is compared by reference. For example, with three loaded buttons and the
		/// tool bound to the second, the second gets State 1 and stays enabled, while the first and
		/// third get State 0 and are disabled.
		/// </summary>
		public static void RadioActivate(ILibraryBarTool tool)
		{
			foreach (DropStateButton b in _allButtons)
			{
				if (b.DataContext == tool)
				{
					b.State = 1;
					b.IsEnabled = true;
				}
				else
				{
					b.State = 0;
					b.IsEnabled = false;
				}
			}
		}

		/// <summary>
		/// Undoes RadioActivate: every listed button returns to State 0 and is enabled.
		/// </summary>
		public static void ResetButtons()
		{
			foreach (DropStateButton b in _allButtons)
			{
				b.State = 0;
				b.IsEnabled = true;
			}
		}

		/// <summary>
		/// Without the DbObjectList format the effect is None. A null or empty list returns without
		/// touching the effect. If any object is offline, relinking may be offered and the effect
		/// is None. Otherwise the effect is Copy when the tool accepts the objects and Scroll when
		/// it does not.
		/// </summary>
		private void OnCanDrop(object sender, DropEventArgs e)
		{
			if (e.DragEventArgs.Data.GetDataPresent(DragDropFormats.DbObjectList))
			{
				IList<IDbObject> dbObjects =
					DataObjectHelper.GetData(e.DragEventArgs.Data, DragDropFormats.DbObjectList)
					as IList<IDbObject>;
				if (dbObjects == null || dbObjects.Count == 0)
				{
					return;
				}
				// If the object or any object in the dbObjects list is offline 
				// unable to open in tools like metadata editor and 
				// inform the user about relinking
				var offlineDbObj = dbObjects.FirstOrDefault(obj => obj.Record.StatusFlags.HasFlag(DbRecordStatusFlags.IsOffline));
				// A single offline object blocks the whole drop. Relinking runs only if the
				// missing-media model is available and ShowRelinkNotification returns true.
				if (offlineDbObj != null)
				{
					IMissingMediaModel missingMediaModel = PublicInterface.Get<IMissingMediaModel>();
					if (missingMediaModel != null && missingMediaModel.ShowRelinkNotification() == true)
					{
						missingMediaModel.RelinkMedia(dbObjects);
					}
					e.DragEventArgs.Effects = DragDropEffects.None;
					return;
				}
				ILibraryBarTool barTool = DataContext as ILibraryBarTool;
				// Here the tool is asked with false. OnDropped asks again with true before
				// anything opens.
				if (barTool.OnCanOpen(dbObjects, false))
				{
					e.DragEventArgs.Effects = DragDropEffects.Copy;
				}
				else
				{
					e.DragEventArgs.Effects = DragDropEffects.Scroll;
				}
			}
			else
			{
				e.DragEventArgs.Effects = DragDropEffects.None;
			}
		}

		/// <summary>
		/// Re-reads the dropped list and asks the tool with true. Only if the tool agrees does the
		/// handler walk up the visual tree to the BarToolButtonBox and open the tool with these
		/// objects, so the button must sit inside such a box.
		/// </summary>
		private void OnDropped(object sender, DropEventArgs e)
		{
			IList<IDbObject> dbObjects =
							DataObjectHelper.GetData(e.DragEventArgs.Data, DragDropFormats.DbObjectList)
							as IList<IDbObject>;
			ILibraryBarTool barTool = DataContext as ILibraryBarTool;
			if (false == barTool.OnCanOpen(dbObjects, true))
			{
				return;
			}

			BarToolButtonBox bar = VisualTree.FindParent<BarToolButtonBox>(this);
			bar.OpenTool(DataContext as ILibraryBarTool, dbObjects);
		}

		private static void OnDropFeedBackStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DropStateButton button = (DropStateButton)d;
			button._dropManager.DropFeedBackStyle = e.NewValue as Style;
		}

		/// <summary>
		/// A change to false does nothing. A change to true clears the focused element of the
		/// button's focus scope, then gives the button keyboard focus.
		/// </summary>
		private static void OnIsFocusRequiredChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			bool isFocusRequired = (bool)e.NewValue;
			if (!isFocusRequired)
			{
				return;
			}
			DropStateButton button = (DropStateButton)d;
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(button), null);
			Keyboard.Focus(button);
		}

		/// <summary>
		/// Tab resets IsFocusRequired, so a later true value can trigger refocusing again, and
		/// marks the key as handled. Other keys fall through without the base method being called.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.Key == Key.Tab)
			{
				IsFocusRequired = false;
				e.Handled = true;
			}
		}

		private DropManager _dropManager;
		/// <summary>
		/// Static, so it is shared by every instance and holds the buttons added on Loaded.
		/// </summary>
		private static List<DropStateButton> _allButtons = new List<DropStateButton>();
	}
}
