/*
 * Holds the state of one input and exposes it to editor bindings. InputDesc stores the index,
 * document object, position, mute flag, number display settings and operators, and raises
 * PropertyChanged only when a value actually changes. InputValueproperty keeps an InputDesc as its
 * Value and passes its fields through. Reads return defaults (null, 0, false, -1) when Value is
 * null, and most writes are then dropped. ResetValue creates the InputDesc on first use and
 * afterwards updates that same instance in place, then announces the changed fields itself.
 */
using System.Windows;
using System.Collections.ObjectModel;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using System.ComponentModel;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.Util
{
        public class InputDesc : System.ComponentModel.INotifyPropertyChanged
	{
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string propname)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propname));
			}
		}

		private uint _InputIndex = 0xFFFFFFFF;
		private DbRecord _DBRecord = null;
		private IObjectsInDocument _ObjectsInDocument = null;
		private MTime _Position = 0;
		private bool _mute = false;
		private bool _numberDisplayEnable = false;
		private int _displayNumber = -1;
		private ObservableCollection<IOperatorProperty> _operators = null;

		/// <summary>
		/// Leaves DBRecord null, number display off and DisplayNumber at -1; pos arrives as a
		/// double and is stored through the implicit conversion to MTime.
		/// </summary>
		public InputDesc(uint index, IObjectsInDocument obInDoc, double pos, bool mute,
			ObservableCollection<IOperatorProperty> operators)
		{
			_InputIndex = index;
			_ObjectsInDocument = obInDoc;
			_Position = pos;
			_mute = mute;
			_operators = operators;
		}
		/// <summary>
		/// Overwrites the same fields as the constructor without raising PropertyChanged. DBRecord,
		/// NumberDisplayEnable and DisplayNumber keep their current values.
		/// </summary>
		public void Reset(uint index, IObjectsInDocument obInDoc, double pos, bool mute,
			ObservableCollection<IOperatorProperty> operators)
		{
			_InputIndex = index;
			_ObjectsInDocument = obInDoc;
			_Position = pos;
			_mute = mute;
			_operators = operators;
		}

		public uint InputIndex
		{
			get { return this._InputIndex; }
			set { this._InputIndex = value; }
		}
		/// <summary>
		/// Unlike the other settable properties, setting this raises no notification.
		/// </summary>
		public DbRecord DBRecord
		{
			get { return this._DBRecord; }
			set { this._DBRecord = value; }
		}
		public IObjectsInDocument ObjectInDocument
		{
			get { return this._ObjectsInDocument; }
			set
			{
				if (_ObjectsInDocument != value)
				{
					this._ObjectsInDocument = value;
					OnPropertyChanged("ObjectInDocument");
				}
			}
		}
		public MTime Position
		{
			get { return this._Position; }
			set
			{
				if (this._Position != value)
				{
					this._Position = value;
					OnPropertyChanged("Position");
				}
			}
		}
		public bool Mute
		{
			get { return this._mute; }
			set
			{
				if (this._mute != value)
				{
					this._mute = value;
					OnPropertyChanged("Mute");
				}
			}
		}
		public bool NumberDisplayEnable
		{
			get { return this._numberDisplayEnable; }
			set
			{
				if (this._numberDisplayEnable != value)
				{
					this._numberDisplayEnable = value;
					OnPropertyChanged("NumberDisplayEnable");
				}
			}
		}
		public int DisplayNumber
		{
			get { return this._displayNumber; }
			set
			{
				if (this._displayNumber != value)
				{
					// Negative values are stored as 0: setting -5 stores 0. The change check
					// compares the raw value, so setting -5 while 0 is stored still raises
					// DisplayNumber.
					this._displayNumber = (value > 0) ? value : 0;
					OnPropertyChanged("DisplayNumber");
				}
			}
		}
		public ObservableCollection<IOperatorProperty> Operators
		{
			get { return this._operators; }
			set
			{
				if (_operators != value)
				{
					this._operators = value;
					OnPropertyChanged("Operators");
				}
			}
		}
	}

	/// <summary>
	/// Wraps one InputDesc as its Value. Besides the pass-through fields it carries its own display
	/// name, allowed media, hint visibility, refresh flag and object ids.
	/// </summary>
	public class InputValueproperty : ValueProperty<InputDesc>
	{
		private bool _bEntireTrackToPlay = false;
		private bool _isModifyPosition = false;

		/// <summary>
		/// Two InputDesc count as equal only when both are null or both are the same instance;
		/// equal contents in separate objects still differ.
		/// </summary>
		protected override bool Equal(InputDesc value1, InputDesc value2)
		{
			if (value1 == null && value2 == null)
				return true;
			if (value1 == null || value2 == null)
				return false;
			return object.ReferenceEquals(value1, value2);
		}

		private Visibility _followObjectHintVisibility = Visibility.Hidden;
		private string _displayName = string.Empty;
		/// <summary>
		/// Accepts video, still and audio media unless a caller narrows the set.
		/// </summary>
		private DropZoneControlMedia _allowedMedia = DropZoneControlMedia.Video | DropZoneControlMedia.Still | DropZoneControlMedia.Audio;
		private bool _refreshEnable = true;

        public InputValueproperty(string id, string name, string hint, InputDesc defaultValue, bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change = null, string displayName=null, bool bEntireTrackToPlay = false)
		{
			this.ID = id;
            this.Init(name, hint, defaultValue, visible, enabled, selected, false, customizedControlType, change);
			_displayName = displayName;
			_bEntireTrackToPlay = bEntireTrackToPlay;
		}

		public Visibility FollowObjectHintVisibility
		{
			get { return _followObjectHintVisibility; }
			set
			{
				if (_followObjectHintVisibility != value)
				{
					_followObjectHintVisibility = value;
					OnChange("FollowObjectHintVisibility");
				}
			}
		}

		public string DisplayName
		{
			get { return _displayName; }
			set
			{
				if (_displayName != value)
				{
					_displayName = value;
					OnChange("DisplayName");
				}
			}
		}

		public IObjectsInDocument ObjectInDocument
		{
			get
			{
				if (this.Value == null)
					return null;
				return this.Value.ObjectInDocument;
			}
			set
			{
				// With no Value the write is dropped, but ObjectInDocument is still announced.
				if (this.Value != null)
				{
					this.Value.ObjectInDocument = value;
				}
				OnChange("ObjectInDocument");
			}
		}
		public DbRecord DBRecord
		{
			get
			{
				if (this.Value == null)
					return null;
				return this.Value.DBRecord;
			}
			set
			{
				if (this.Value != null)
				{
					this.Value.DBRecord = value;
				}
			}
		}
		public MTime Position
		{
			get
			{
				if (this.Value == null)
					return 0;
				return this.Value.Position;
			}
			set
			{
				if (this.Value != null && this.Value.Position != value)
				{
					// Marks that the position was changed through this property. The flag stays
					// true until IsModifyPosition is set back to false.
					_isModifyPosition = true;
					this.Value.Position = value;
					OnChange("Position");
				}
			}
		}

		public bool Mute
		{
			get
			{
				if (this.Value == null)
					return false;
				return this.Value.Mute;
			}
			set
			{
				if (this.Value != null && this.Value.Mute != value)
				{
					this.Value.Mute = value;
					OnChange("Mute");
				}
			}
		}
		public bool NumberDisplayEnable
		{
			get
			{
				if (this.Value == null)
					return false;
				return this.Value.NumberDisplayEnable;
			}
			set
			{
				if (this.Value != null && this.Value.NumberDisplayEnable != value)
				{
					this.Value.NumberDisplayEnable = value;
					OnPropertyChanged("NumberDisplayEnable");
				}
			}
		}
		public int DisplayNumber
		{
			get
			{
				// Returns -1 without a Value, matching InputDesc's initial DisplayNumber.
				if (this.Value == null)
					return -1;
				return this.Value.DisplayNumber;
			}
			set
			{
				if (this.Value != null && this.Value.DisplayNumber != value)
				{
					this.Value.DisplayNumber = value;
					OnPropertyChanged("DisplayNumber");
				}
			}
		}
		public DropZoneControlMedia AllowedMedia
		{
			get { return _allowedMedia; }
			set
			{
				if (_allowedMedia != value)
				{
					_allowedMedia = value;
					OnChange("AllowedMedia");
				}
			}
		}
		public ObservableCollection<IOperatorProperty> Operators
		{
			get 
			{
				if (this.Value == null)
					return null;
				return this.Value.Operators;
			}
			set
			{
				if (this.Value != null)
				{
					this.Value.Operators = value;
					OnPropertyChanged("Operators");
				}
			}
		}
		public ID ObjectId { get; set; }
		public ID TrackObjectId { get; set; }
		/// <summary>
		/// Raises a change on every set, even when the value is the same.
		/// </summary>
		public bool bEntireTrackToPlay
		{
			get { return _bEntireTrackToPlay; }
			set
			{
				_bEntireTrackToPlay = value;
				OnChange("bEntireTrackToPlay");
			}
		}
		public bool RefreshEnable
		{
			get
			{
				return _refreshEnable;
			}
			set
			{
				if (_refreshEnable != value)
				{
					_refreshEnable = value;
					OnPropertyChanged("RefreshEnable");
				}
			}
		}
		public bool IsModifyPosition
		{
			get
			{
				return _isModifyPosition;
			}
			set
			{
				_isModifyPosition = value;
			}
		}
		/// <summary>
		/// Points the input at another place and position; its mute state and operators stay.
		/// </summary>
		public void ResetValue(uint index, IObjectsInDocument obInDoc, MTime pos)
		{
			// Keeps the current mute state and operators, or false and null when no Value exists
			// yet.
			ResetValue(index, obInDoc, pos, this.Value != null && this.Value.Mute, this.Value != null ? this.Value.Operators : null);
		}

		public void ResetValue(uint index, IObjectsInDocument obInDoc, double pos, bool mute,
			ObservableCollection<IOperatorProperty> operators)
		{
			if (this.Value == null)
			{
				// After the first call, the same InputDesc is updated in place, so listeners learn
				// of the new values only through the three notifications below.
				this.Value = new InputDesc(index, obInDoc, pos, mute, operators);
			}
			else
			{
				this.Value.Reset(index, obInDoc, pos, mute, operators);
			}

			OnPropertyChanged("Mute");
			OnPropertyChanged("Position");
			OnPropertyChanged("ObjectInDocument");
		}
	}
}
