/*
 * Holds the state of an error display for data binding: message text, detail text, which buttons
 * appear, a retry label, an explain code and a UI element to aim commands at. Every property
 * setter raises PropertyChanged, so bound views refresh on each assignment, and Reset returns most
 * fields to their defaults. Four static routed commands let a view send cancel, retry, explain and
 * ok actions.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;

namespace Cyrofen.MyDVDApp.ViewModels
{
	public class ErrorInfo : INotifyPropertyChanged
	{
		private string _Text;
		private string _AdvancedText;
		private ErrorButtons _ErrorButtons;
		private bool _ShowAdvanced;
		private bool _ShowExplain;
		private int _ExplainCode;
		private string _RetryText;
		private UIElement _CommandTarget;

		// Constructor
		public ErrorInfo()
		{
			// Runs through the property setters, but no handler can be attached yet, so no events
			// reach anyone here.
			Reset();
		}

		/// <summary>
		/// All four commands are registered with ProgressInfo as their owner type, not ErrorInfo.
		/// </summary>
		public static RoutedCommand CancelCommand = new RoutedCommand("CancelCommand", typeof(ProgressInfo));
		public static RoutedCommand RetryCommand = new RoutedCommand("RetryCommand", typeof(ProgressInfo));
		public static RoutedCommand ExplainCommand = new RoutedCommand("ExplainCommand", typeof(ProgressInfo));
		public static RoutedCommand OkCommand = new RoutedCommand("OkCommand", typeof(ProgressInfo));

		/// <summary>
		/// Leaves CommandTarget unchanged, so a target set earlier survives a reset.
		/// </summary>
		public void Reset()
		{
			Text = "";
			AdvancedText = "";
			// CancelOnly is the default button set after construction or reset.
			ErrorButtons = ErrorButtons.CancelOnly;
			ShowAdvanced = false;
			ShowExplain = false;
			ExplainCode = 0;
			RetryText = "";
		}

		// Implement INotifyPropertyChanged interface
		// Declare PropertyChanged event
		public event PropertyChangedEventHandler PropertyChanged;

		// NotifyPropertyChanged will raise the PropertyChanged event passing the
		// source property that is being updated.
		private void NotifyPropertyChanged(String strName)
		{
			// Without this check, raising the event with no subscribers would throw a
			// NullReferenceException.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(strName));
			}
		}

		// Public Methods and Properties

		// Text to be displayed for the error info
		public string Text
		{
			get { return _Text; }
			// Notifies even when the new value equals the old one, so bindings refresh on every
			// assignment.
			set
			{
				_Text = value;
				NotifyPropertyChanged("Text");

			}
		}

		public string AdvancedText
		{
			get { return _AdvancedText; }
			set
			{
				_AdvancedText = value;
				NotifyPropertyChanged("AdvancedText");

			}
		}

		public ErrorButtons ErrorButtons
		{
			get { return _ErrorButtons; }
			set
			{
				_ErrorButtons = value;
				NotifyPropertyChanged("ErrorButtons");

			}
		}

		public bool ShowAdvanced
		{
			get { return _ShowAdvanced; }
			set
			{
				_ShowAdvanced = value;
				NotifyPropertyChanged("ShowAdvanced");

			}
		}

		public bool ShowExplain
		{
			get { return _ShowExplain; }
			set
			{
				_ShowExplain = value;
				NotifyPropertyChanged("ShowExplain");

			}
		}

		// Text to be displayed for the retry button
		public string RetryText
		{
			get { return _RetryText; }
			set
			{
				_RetryText = value;
				NotifyPropertyChanged("RetryText");

			}
		}

		// Explain Code
		public int ExplainCode
		{
			get { return _ExplainCode; }
			set
			{
				_ExplainCode = value;
				NotifyPropertyChanged("ExplainCode");

			}
		}

		public UIElement CommandTarget
		{
			get { return _CommandTarget; }
			set
			{
				_CommandTarget = value;
				NotifyPropertyChanged("CommandTarget");
			}
		}

	}
}
