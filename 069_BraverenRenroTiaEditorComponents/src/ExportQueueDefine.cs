/*
 * Holds the widths of the export queue's six columns (select, file name, format, preset,
 * destination, status) in one shared, change-notifying object, so bindings can read and resize
 * them. The Instance property and the constructor together keep a single stored instance. A static
 * ExportControl reference sits beside it in showLoading.
 */
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.Export
{
    class showLoading
    {
        /// <summary>
        /// Static and initially null; nothing in this class assigns it.
        /// </summary>
        public static ExportControl exportControl;
    }
	class ExportQueueDefine : INotifyPropertyChanged
	{
		private static ExportQueueDefine _instance;

		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string property)
		{
			if (this.PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(property));
			}
		}

		/// <summary>
		/// When no instance is stored yet, a new one is built, and its constructor stores itself in
		/// _instance, so later calls return that same object.
		/// </summary>
		public static ExportQueueDefine Instance
		{
			get
			{
				if (_instance == null)
				{
					return new ExportQueueDefine();
				}
				else
					return _instance;
			}
		}

		/// <summary>
		/// GridLength(double) creates a pixel-unit width, so the select column starts at 30
		/// device-independent pixels and the status column at 90.
		/// </summary>
		private GridLength _selectColumnLen = new GridLength(30);
		private GridLength _fileNameColumnLen = new GridLength(140);
		private GridLength _formatColumnLen = new GridLength(140);
		private GridLength _presetColumnLen = new GridLength(140);
		private GridLength _destinationColumnLen = new GridLength(140);
		private GridLength _statusColumnLen = new GridLength(90);

		public ExportQueueDefine()
		{
			// Every construction, including one made outside Instance, replaces the shared
			// instance returned by Instance.
			_instance = this;
		}

		public GridLength SelectColumnLen
		{
			get
			{
				return _selectColumnLen;
			}
			set
			{
				// GridLength equality compares both value and unit, so setting the same width
				// again raises no PropertyChanged.
				if (_selectColumnLen != value)
				{
					_selectColumnLen = value;
					OnPropertyChanged("SelectColumnLen");
				}
			}
		}
		public GridLength FileNameColumnLen
		{
			get
			{
				return _fileNameColumnLen;
			}
			set
			{
				if (_fileNameColumnLen != value)
				{
					_fileNameColumnLen = value;
					OnPropertyChanged("FileNameColumnLen");
				}
			}
		}
		public GridLength FormatColumnLen
		{
			get
			{
				return _formatColumnLen;
			}
			set
			{
				if (_formatColumnLen != value)
				{
					_formatColumnLen = value;
					OnPropertyChanged("FormatColumnLen");
				}
			}
		}
		public GridLength PresetColumnLen
		{
			get
			{
				return _presetColumnLen;
			}
			set
			{
				if (_presetColumnLen != value)
				{
					_presetColumnLen = value;
					OnPropertyChanged("PresetColumnLen");
				}
			}
		}
		public GridLength DestinationColumnLen
		{
			get
			{
				return _destinationColumnLen;
			}
			set
			{
				if (_destinationColumnLen != value)
				{
					_destinationColumnLen = value;
					OnPropertyChanged("DestinationColumnLen");
				}
			}
		}
		public GridLength StatusColumnLen
		{
			get
			{
				return _statusColumnLen;
			}
			set
			{
				if (_statusColumnLen != value)
				{
					_statusColumnLen = value;
					OnPropertyChanged("StatusColumnLen");
				}
			}
		}

	}
}
