/*
 * Backs a title editor's look panel: it finds the look applied to the current titler selection and
 * mirrors each of that look's details, with a property bag of its parameters, into the observable
 * Details collection. User actions become title commands run through CommandSequence. These
 * actions include adding, deleting, reordering, renaming and hiding details, saving the look,
 * editing fills and numeric values, and editing keyframes (toggle, delete, drag, group, and copy
 * and paste through clipboard XML). Titler notifications in OnTitleChangedUIThread either patch
 * rows in place or trigger a full rebuild in UpdateCurrentLook. Most edits first call
 * BeforeChange, which may duplicate a shared look and remap every detail ID, so commands must use
 * the ID it returns. Each property stores its detail's ID as a string in Hint or DetailID, and the
 * handlers parse that string back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands.Sequence;
using ICommand = System.Windows.Input.ICommand;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
	/// <summary>
	/// Suppresses the class-coupling maintainability warning, since the class touches many
	/// framework, titler, asset-database and WPF types.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public class LookAttributesModel : BaseTitleEditorModel, ILookAttributesModel
	{
		/// <summary>
		/// One row of the Details list, holding a look detail's ID, name, display name, type,
		/// visibility, expansion, deletability and parameter bag, and raising PropertyChanged for
		/// bindings. Its delete and visibility commands forward to the owning model, so they do
		/// nothing when the row was built without a model.
		/// </summary>
		public class Detail : INotifyPropertyChanged
		{
			private LookAttributesModel _myModel;
			private ModelCommand _DeleteDetailCommand;
			private ICommand _ToggleDetailVisibilityCommand;

			private string _name;
			/// <summary>
			/// A public field next to the DetailType property; writing this field directly skips
			/// the DetailType change notification.
			/// </summary>
			public DetailTypes _detailType;
			private string _displayName;
			private ValuePropertyBag _bag;

			private bool _isExpanded = true;
			private bool _isVisible = true;

			/// <summary>
			/// -1 until the model assigns the titler's detail ID; FindDetail and all handlers match
			/// rows by this value, and BeforeChange rewrites it when the look is duplicated.
			/// </summary>
			private int _id = -1;
			/// <summary>
			/// The model sets this false while the row is the only one left, so the view can
			/// disable deleting the last detail.
			/// </summary>
			private bool _canDelete = true;

			public Detail(LookAttributesModel model)
			{
				_myModel = model;
				// Neither command is given a can-execute callback.
				_ToggleDetailVisibilityCommand = new ModelCommand(ToggleDetailVisibilityCommandExec, null);
				_DeleteDetailCommand = new ModelCommand(DeleteDetailCommandCommandExec, null);
			}

			public ICommand DeleteDetailCommand
			{
				get { return _DeleteDetailCommand; }
			}

			/// <summary>
			/// The model acts only when the parameter is a boxed int detail ID; any other parameter
			/// type does nothing.
			/// </summary>
			void DeleteDetailCommandCommandExec(Object Parameter)
			{
				if (_myModel != null)
					_myModel.DeleteDetailCommandCommandExec(Parameter);
			}

			public ICommand ToggleDetailVisibilityCommand
			{
				get { return _ToggleDetailVisibilityCommand; }
			}

			/// <summary>
			/// The model sends this row's current IsVisible as the new visibility, so the binding
			/// has to update IsVisible before the command is invoked.
			/// </summary>
			void ToggleDetailVisibilityCommandExec(Object parameter)
			{
				if (_myModel != null)
					_myModel.ToggleDetailVisibilityCommandExec(parameter);
			}

			public string Name
			{
				get { return _name; }
				set
				{
					if (_name == value)
						return;
					_name = value;
					OnPropertyChanged("Name");
				}
			}

			public DetailTypes DetailType
			{
				get { return _detailType; }
				internal set
				{
					if (_detailType == value)
						return;
					_detailType = value;
					OnPropertyChanged("DetailType");
				}
			}

			public string DisplayName
			{
				get { return _displayName; }
				set
				{
					if (_displayName == value)
						return;
					_displayName = value;
					OnPropertyChanged("DisplayName");
				}
			}
			/// <summary>
			/// Raises DisplayName changed without altering the value, so bindings re-read it.
			/// </summary>
			public void RefreshDisplayName()
			{
				OnPropertyChanged("DisplayName");
			}

			public bool IsExpanded
			{
				get { return _isExpanded; }
				set
				{
					if (_isExpanded == value)
						return;
					_isExpanded = value;
					OnPropertyChanged("IsExpanded");
				}
			}

			public bool IsVisible
			{
				get { return _isVisible; }
				set
				{
					if (_isVisible == value)
						return;
					_isVisible = value;
					OnPropertyChanged("IsVisible");
				}
			}

			public int ID
			{
				get { return _id; }
				set
				{
					if (_id == value)
						return;
					_id = value;
					OnPropertyChanged("ID");
				}
			}

			public bool CanDelete
			{
				get { return _canDelete; }
				set
				{
					if (_canDelete == value)
						return;
					_canDelete = value;
					OnPropertyChanged("CanDelete");
				}
			}

			/// <summary>
			/// On the first call the incoming bag is adopted as is. After that, the existing bag is
			/// patched in place by index, so bound editors keep their objects. Extra incoming
			/// properties are appended, and a slot whose runtime type differs is replaced. Matching
			/// fill and titler wrapper properties copy their values and keyframe state across,
			/// while slots beyond the incoming count stay. IsUpdate is set on the model during the
			/// patch so the change handlers ignore the value notifications it causes.
			/// </summary>
			public void SetOrUpdateBag(ValuePropertyBag bag)
			{
				if (_bag == null)
				{
					PropertyBag = bag;
					return;
				}
				_myModel.IsUpdate = true;
				for (int i = 0; i < bag.ValuePropertyList.Count; i++)
				{
					if (_bag.ValuePropertyList.Count <= i)
						_bag.AddProperty(bag.ValuePropertyList[i]);
					else
					{
						// Example: if slot 2 holds a fill property and the incoming slot 2 is a
						// numeric wrapper, the old object is removed and the new one inserted at
						// index 2.
						if (bag.ValuePropertyList[i].GetType() != _bag.ValuePropertyList[i].GetType())
						{
							_bag.RemoveAtProperty(i);
							_bag.InsertProperty(bag.ValuePropertyList[i], i, -1);
						}
						else
						{
							if (_bag.ValuePropertyList[i] is ValuePropertyFill)
							{
								((ValuePropertyFill)_bag.ValuePropertyList[i]).Value = ((ValuePropertyFill)bag.ValuePropertyList[i]).Value;
							}
							else if (_bag.ValuePropertyList[i] is ExtendedTitleParameterValueProperty)
							{
								// The wrapper's keyframes, timing and frame length are copied
								// first, so the inner value below is set against the new keyframe
								// state.
								ExtendedTitleParameterValueProperty p = (ExtendedTitleParameterValueProperty)_bag.ValuePropertyList[i];
								ExtendedTitleParameterValueProperty other = (ExtendedTitleParameterValueProperty)bag.ValuePropertyList[i];
								p.KeyframesEnabled = other.KeyframesEnabled;
								p.Keyframes = other.Keyframes;
								p.Duration = other.Duration;
								p.Position = other.Position;
								p.FrameLength = other.FrameLength;
								// The inner value is copied rather than replacing ValueProperty,
								// so the editor bound to it stays connected; only double and fill
								// inner values are handled.
								ValuePropertyDouble ValueDouble = p.ValueProperty as ValuePropertyDouble;
								if (ValueDouble != null)
								{
									ValuePropertyDouble otherValueDouble = other.ValueProperty as ValuePropertyDouble;
									ValueDouble.Value = otherValueDouble.Value;
								}
								else
								{
									ValuePropertyFill ValueFill = p.ValueProperty as ValuePropertyFill;
									if (ValueFill != null)
									{
										ValuePropertyFill otherValueFill = other.ValueProperty as ValuePropertyFill;
										ValueFill.Value = otherValueFill.Value;
									}
								}
								// The activate/reset control is shown only while the value differs
								// from its default.
								p.ActivateParameterProperty.Visible = !p.ValueProperty.IsDefault;
							}
						}
					}
				}
				_myModel.IsUpdate = false;
			}

			/// <summary>
			/// The setter raises PropertyBag changed even when the same reference is assigned.
			/// </summary>
			public ValuePropertyBag PropertyBag
			{
				get { return _bag; }
				internal set
				{
					_bag = value;
					OnPropertyChanged("PropertyBag");
				}
			}

			/// <summary>
			/// False when the row has no bag yet.
			/// </summary>
			public bool HasActiveChildren
			{
				get { return PropertyBag != null && PropertyBag.HasActiveChildren; }
			}

			private void OnPropertyChanged(string PropertyName)
			{
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
			}
			public event PropertyChangedEventHandler PropertyChanged;
		}

		#region Commands

		/// <summary>
		/// Executed with a DetailTypes value as its parameter; the cast in the handler throws on
		/// anything else.
		/// </summary>
		public ICommand AddDetailCommand { get; private set; }

		/// <summary>
		/// BeforeChange(-1) only prepares the look (duplicating or applying it), since there is no
		/// detail ID to remap. Details is not changed here; UpdateDetailAdded inserts the row when
		/// the titler reports ObjectAdded.
		/// </summary>
		void AddDetailCommandCommandExec(Object parameter)
		{
			DetailTypes detailType = (DetailTypes)parameter;
			BeforeChange(-1);
			IAddDetailTitleCommand command = CreateTitleCommand<IAddDetailTitleCommand>();
			if (command == null)
				return;
			command.DetailType = detailType;
			CommandSequence.Execute(command);
			// Refreshes the add buttons, so a type-restricted button reflects the new state.
			UpdateAddButtonsCanExecute();
		}

		/// <summary>
		/// Adding is restricted only when a handler exists and reports the DontAllowAddDetailInLook
		/// flag as off; then a type already present in Details cannot be added again. Example: with
		/// the flag off and a Face detail listed, Face is disabled while Edge and Shadow stay
		/// enabled. Without a handler, or with the flag on, the command is enabled.
		/// </summary>
		bool AddDetailCommandCanExec(Object parameter)
		{
			bool canExec = true;
			if (_pixieHandler != null && !_pixieHandler.IsFeatureEnabled(PixieFeatureenum.DontAllowAddDetailInLook))
			{
				DetailTypes detailType = (DetailTypes)parameter;
				if (Details != null && Details.FirstOrDefault(p => p.DetailType == detailType) != null)
					canExec = false;
			}
			return canExec;
		}

		/// <summary>
		/// The row is removed from Details before the delete command runs, using the ID returned by
		/// BeforeChange, so the list reflects the deletion immediately.
		/// </summary>
		void DeleteDetailCommandCommandExec(Object Parameter)
		{
			if (Parameter is Int32)
			{
				int DetailID = (int)Parameter;
				HideColorPicker();

				// Remapping happens first because BeforeChange can rewrite every row's ID;
				// removing by the old ID afterwards would find nothing.
				DetailID = BeforeChange((int)DetailID);

				// start of non-undoable detail removal code
				UpdateDeleteDetail(DetailID);
				// end of non-undoable detail removal code

				IDeleteDetailTitleCommand command = CreateTitleCommand<IDeleteDetailTitleCommand>();
				if (command == null)
					return;
				command.DetailId = DetailID;
				CommandSequence.Execute(command);
			}
		}

		/// <summary>
		/// The ID is remapped before FindDetail for the same reason as in delete: after a
		/// duplication, rows carry only the new IDs.
		/// </summary>
		void ToggleDetailVisibilityCommandExec(Object parameter)
		{
			if (parameter.GetType() == typeof(Int32))
			{
				int ObjectId = (int)parameter;
				ObjectId = BeforeChange((int)ObjectId);
				Detail detail = FindDetail(ObjectId);
				if (detail != null)
				{
					ISetObjectVisibilityTitleCommand command = CreateTitleCommand<ISetObjectVisibilityTitleCommand>();
					if (command == null)
						return;
					command.ObjectId = ObjectId;
					command.IsVisible = detail.IsVisible;
					CommandSequence.Execute(command);
				}
			}
		}

		/// <summary>
		/// Rejects any name containing a character that Path.GetInvalidFileNameChars reports, such
		/// as a path separator; empty names are rejected by the caller before this check.
		/// </summary>
		private bool IsFileNameValid(string fileName)
		{
			char[] invalidFilenameChars = Path.GetInvalidFileNameChars();
			return fileName.IndexOfAny(invalidFilenameChars) == -1;
		}

		public ICommand SaveLookCommand { get; private set; }

		/// <summary>
		/// Saves the current look under the trimmed NewLookName, with the .ixLook extension, in the
		/// "MotionTitles/-Looks/My Looks" folder below the operator manager's content path. Each
		/// validation failure shows a localized warning and stops. An existing file needs the
		/// user's confirmation, and No is the default answer. The write itself is left to the
		/// save-look title command.
		/// </summary>
		private void SaveLookCommandExec(Object Parameter)
		{

			// Without a current look there is nothing to save; the command is also disabled in
			// that state.
			if (CurrentLookID == -1)
				return;
			string LookName = NewLookName.Trim();

			if (String.IsNullOrEmpty(LookName))
			{
				string warning = StringTranslator.GetString("Braveren.RenroTia.EditorsComponents.TitleEditorComponents.SaveLook.Warning");
				string msg = StringTranslator.GetString("Braveren.RenroTia.EditorsComponents.TitleEditorComponents.SaveLook.FileNameEmpty");
				BraverenMessageBox.Show(Application.Current.MainWindow, msg, warning, MessageBoxButton.OK, MessageBoxImage.Warning);

				return;
			}

			// Check for invalid filenames
			if (!IsFileNameValid(LookName))
			{
				string warning = StringTranslator.GetString("Braveren.RenroTia.EditorsComponents.TitleEditorComponents.SaveLook.Warning");
				string msg = StringTranslator.GetString("Braveren.RenroTia.EditorsComponents.TitleEditorComponents.SaveLook.FileNameInvalid");
				msg = string.Format(msg, LookName);
				BraverenMessageBox.Show(Application.Current.MainWindow, msg, warning, MessageBoxButton.OK, MessageBoxImage.Warning);

				return;
			}

			String FileExtention = ".ixLook";
			// GetFullPath normalises the combined path before it is checked and created.
			String BaseFilePath = Path.GetFullPath(Path.Combine(PublicInterface.Get<IOperatorManager>().ContentPath, "MotionTitles/-Looks/My Looks"));

			//create directory if it does not exist
			if (!Directory.Exists(BaseFilePath))
			{
				try
				{
					// Any failure to create the folder is reported with a warning and aborts the
					// save.
					Directory.CreateDirectory(BaseFilePath);
				}
				catch (Exception)
				{
					string warning = StringTranslator.GetString("Braveren.RenroTia.EditorsComponents.TitleEditorComponents.SaveLook.Warning");
					string msg = StringTranslator.GetString("Braveren.RenroTia.EditorsComponents.TitleEditorComponents.SaveLook.CreateDirectoryFaild");
					BraverenMessageBox.Show(Application.Current.MainWindow, msg, warning, MessageBoxButton.OK, MessageBoxImage.Warning);

					return;
				}
			}

			// ChangeExtension replaces an extension the user typed: "Gold.v2" is saved as
			// "Gold.ixLook", and "Gold" also becomes "Gold.ixLook".
			String File = Path.ChangeExtension(Path.Combine(BaseFilePath, LookName), FileExtention);
			if (System.IO.File.Exists(File))
			{
				string warning = StringTranslator.GetString("Braveren.RenroTia.EditorsComponents.TitleEditorComponents.SaveLook.Warning");
				// Only an explicit Yes overwrites; closing or answering No cancels.
				if (BraverenMessageBox.Show(string.Format(StringTranslator.GetString("Braveren.RenroTia.EditorsComponents.TitleEditorComponents.SaveLook.FileExists"), Path.GetFileName(File)), warning, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No)
					return;
			}

			ISaveLookTitleCommand saveLook = CreateTitleCommand<ISaveLookTitleCommand>();
			if (saveLook == null)
				return;
			saveLook.LookId = CurrentLookID;
			saveLook.FileName = File;
			CommandSequence.Execute(saveLook);
		}

		/// <summary>
		/// Enabled only while a look is current; the CurrentLookID setter raises CanExecuteChanged
		/// when a valid ID arrives.
		/// </summary>
		private bool SaveLookCommandCanExec(object Parameter)
		{
			if (CurrentLookID != -1)
				return true;
			return false;
		}
		#endregion // End commands

		#region Properties
		/// <summary>
		/// Turned on after UpdateCurrentLook loads a look and off by SetNoLook.
		/// </summary>
		public bool IsViewEnabled
		{
			get { return _isViewEnabled; }
			private set
			{
				_isViewEnabled = value;
				OnPropertyChanged("IsViewEnabled");
			}
		}

		/// <summary>
		/// Copied into each new wrapper's Visible flag in CreatePropertyBag; the setter raises no
		/// notification, so a change affects only bags built afterwards.
		/// </summary>
		public bool IsLookExpanded
		{
			get { return _isLookExpanded; }
			set
			{
				_isLookExpanded = value;
			}
		}

		/// <summary>
		/// Display name of the current look, or the localized "no current look" text;
		/// UpdateObjectName updates it when the titler renames the look.
		/// </summary>
		public string LookName
		{
			get { return _lookName; }
			set
			{
				_lookName = value;
				OnPropertyChanged("LookName");
			}
		}

		/// <summary>
		/// The name typed for saving; refilled with the look's current name each time CurrentLookID
		/// is set to a valid ID.
		/// </summary>
		public string NewLookName
		{
			get
			{
				return _newLookName;
			}
			set
			{
				_newLookName = value;
				OnPropertyChanged("NewLookName");
			}
		}

		#endregion //end properties

		#region ILookAttributesModel implementations
		/// <summary>
		/// Returns the live selected-property list itself, not a copy.
		/// </summary>
		public object GetSelectProperties()
		{
			return SelectedPropertys;
		}

		/// <summary>
		/// Keyframe selection state used by copy, delete, toggle, group and drag. It records the
		/// wrappers whose keyframes are selected, the selected times per keyframe control, the
		/// controls themselves and the selected group IDs.
		/// </summary>
		public List<ExtendedTitleParameterValueProperty> SelectedPropertys = new List<ExtendedTitleParameterValueProperty> { };
		public List<LookSelectKeyframeItem> SelectKeyframes = new List<LookSelectKeyframeItem> { };
		/// <summary>
		/// Starts null; every reader here checks for null before iterating.
		/// </summary>
		public List<TitlerKeyframeControl> SelectKeyframeControls;
		public List<int> SelectKeyframeGroups = new List<int> { };

		/// <summary>
		/// Returns the keyframe button at a child index of a timeline panel. Returns null if the
		/// panel is missing, the index is out of range, or the child is not a TimelineItem holding
		/// a TitlerKeyframeButton. Callers use the same index into the wrapper's Keyframes, so
		/// panel children and keyframes are in the same order.
		/// </summary>
		private TitlerKeyframeButton GetBtnFromTimelinePanel(TimelinePanel tp, int index)
		{
			if (tp == null || tp.Children.Count <= index)
				return null;
			TimelineItem ti = tp.Children[index] as TimelineItem;
			if (ti != null)
			{
				return ti.Content as TitlerKeyframeButton;
			}
			return null;
		}

		/// <summary>
		/// Computes how far the selected keyframes may be dragged, as offsets from their current
		/// times. Over all selected keyframes the tightest bounds win: an unselected neighbour must
		/// stay at least one FrameLength away, and the last keyframe must end one FrameLength
		/// before Duration. With no tracked controls both bounds are NaN. Bounds are applied only
		/// when the keyframe under the pointer on the given panel is itself selected.
		/// </summary>
		public object GetDragParameter(double start, double time, double visibleStartTime, object panel)
		{
			DragTitleKeyframeParameter Parameter = new DragTitleKeyframeParameter { DragTime = start, SelectFromTime = time, SelectToTime = time, DragVisibleStartTime = visibleStartTime };
			if (SelectKeyframeControls == null || SelectKeyframeControls.Count == 0)
			{
				Parameter.DragMin = Double.NaN;
				Parameter.DragMax = Double.NaN;
				return Parameter;
			}
			double DragMin = Double.MinValue;
			double DragMax = Double.MaxValue;
			bool bCanContinue = false;
			foreach (TitlerKeyframeControl control in SelectKeyframeControls)
			{
				var ValueProperty = control.DataContext as ExtendedTitleParameterValueProperty;
				if (ValueProperty != null)
				{
					for (int i = 0; i < control.TimelinePanel.Children.Count; i++)
					{
						TitlerKeyframeButton button = GetBtnFromTimelinePanel(control.TimelinePanel, i);
						if (button != null && button.IsSelected)
						{
							// The grabbed keyframe is recognised when its absolute time (keyframe
							// time plus RecIn) equals DragTime plus the visible start, within
							// 1e-6.
							if (panel == control.TimelinePanel && Math.Abs((ValueProperty.Keyframes[i].Time + RecIn) - Parameter.DragTime - Parameter.DragVisibleStartTime) <= 0.000001)
								bCanContinue = true;

							//clamp start, don't allow it to drag to before time = 0.0d
							if (ValueProperty.Keyframes[i].Time == 0.0d)
								DragMax = 0.0d;

							// For the first keyframe DragMin is raised to at least 0, so it cannot
							// move earlier; together with the zero DragMax for a key at time 0,
							// such a key is pinned.
							if (i > 0)
							{
								TitlerKeyframeButton previousButton = GetBtnFromTimelinePanel(control.TimelinePanel, i - 1);
								// Example: FrameLength 0.04, unselected previous key at 1.00 and
								// this key at 1.50 give DragMin = (1.00 + 0.04) - 1.50 = -0.46, so
								// the key may move back at most 0.46.
								if (previousButton != null && !previousButton.IsSelected)
									DragMin = Math.Max((ValueProperty.Keyframes[i - 1].Time + FrameLength) - ValueProperty.Keyframes[i].Time, DragMin);
							}
							else
								DragMin = Math.Max(0.0d, DragMin); //clamp drag start, don't allow it to drag before time = 0.0d
							// Example: unselected next key at 2.00, this key at 1.50, FrameLength
							// 0.04 give DragMax = 1.96 - 1.50 = 0.46. For a last key at 4.00 with
							// Duration 5, DragMax = 5 - 4.00 - 0.04 = 0.96.
							if (i + 1 < control.TimelinePanel.Children.Count)
							{
								TitlerKeyframeButton nextButton = GetBtnFromTimelinePanel(control.TimelinePanel, i + 1);
								if (nextButton != null && !nextButton.IsSelected)
									DragMax = Math.Min((ValueProperty.Keyframes[i + 1].Time - FrameLength) - ValueProperty.Keyframes[i].Time, DragMax);
							}
							else
								DragMax = Math.Min(Duration - ValueProperty.Keyframes[i].Time - FrameLength, DragMax);
						}
					}
				}
			}
			// If the grabbed key was not found among the selected ones, DragMin and DragMax stay
			// as the parameter object left them.
			if (bCanContinue)
			{
				Parameter.DragMin = DragMin;
				Parameter.DragMax = DragMax;
			}
			return Parameter;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Replacing the collection notifies bindings and refreshes the add buttons. Only
		/// UpdateCurrentLook hooks the collection's change handler.
		/// </summary>
		public ObservableCollection<Detail> Details
		{
			get { return _details; }
			internal set
			{
				_details = value;
				OnPropertyChanged("Details");
				UpdateAddButtonsCanExecute();
			}
		}

		/// <summary>
		/// Skipped while the DontAllowAddDetailInLook flag is on, because AddDetailCommandCanExec
		/// then returns true whatever Details holds.
		/// </summary>
		void UpdateAddButtonsCanExecute()
		{
			if (_pixieHandler != null && _pixieHandler.IsFeatureEnabled(PixieFeatureenum.DontAllowAddDetailInLook))
				return;
			((ModelCommand)AddDetailCommand).OnCanExecuteChanged();
		}

		/// <summary>
		/// -1 means no look. A negative value is stored without refreshing NewLookName or the save
		/// command. A valid ID copies the look's name into NewLookName and re-evaluates whether
		/// saving is possible.
		/// </summary>
		int CurrentLookID
		{
			get
			{
				return _currentLookID;
			}
			set
			{
				_currentLookID = value;
				if (_currentLookID < 0)
				{
					return;
				}
				NewLookName = GetObjectName(CurrentLookID);
				((ModelCommand)SaveLookCommand).OnCanExecuteChanged();
			}
		}

		private String _lookName = "";
		private String _newLookName = string.Empty;
		private int _currentLookID = -1;

		#endregion KeyFrame Properties

		#region KeyFrame Properties
		public bool IsKeyframeFeatureEnable
		{
			get
			{
				return _isKeyframeFeatureEnable;
			}
			set
			{
				_isKeyframeFeatureEnable = value;
			}
		}

		private bool _canGroup = true;
		/// <summary>
		/// Raises a change notification only when the value actually changes.
		/// </summary>
		public bool CanGroup
		{
			get
			{
				return _canGroup;
			}
			set
			{
				if (_canGroup != value)
				{
					_canGroup = value;
					OnPropertyChanged("CanGroup");
				}
			}
		}
		private bool _canUngroup = true;
		public bool CanUnGroup
		{
			get
			{
				return _canUngroup;
			}
			set
			{
				if (_canUngroup != value)
				{
					_canUngroup = value;
					OnPropertyChanged("CanUngroup");
				}
			}
		}
		/// <summary>
		/// Current time in the title. Assigned values are snapped to FrameLength with MTime.Align
		/// before comparison. A real change notifies bindings and reloads every row's values at the
		/// new time through RefreshProperty, which skips the reload while a keyframe drag is in
		/// progress.
		/// </summary>
		public double Position
		{
			get
			{
				return _position;
			}
			set
			{
				MTime newPosition = new MTime(value).Align(FrameLength);
				if ((MTime)_position != newPosition)
				{
					_position = (double)newPosition;
					OnPropertyChanged("Position");
					RefreshProperty();
				}
			}
		}

		/// <summary>
		/// Offset added to keyframe times when GetDragParameter matches the grabbed keyframe
		/// against the drag start.
		/// </summary>
		public double RecIn
		{
			get
			{
				return _recIn;
			}
			set
			{
				_recIn = value;
			}
		}
		/// <summary>
		/// Title length. Keyframe times are divided by it to form the normalised times sent in
		/// commands; for example, a key at 2.0 in a 4.0 title is sent as 0.5.
		/// </summary>
		public double Duration
		{
			get
			{
				return _duration;
			}
			set
			{
				if (_duration != value)
				{
					_duration = value;
					OnPropertyChanged("Duration");
				}
			}
		}

		/// <summary>
		/// The default of 0.04 is one frame at 25 frames per second.
		/// </summary>
		private double _frameLength = 0.04;
		public double FrameLength
		{
			get
			{
				return _frameLength;
			}
			set
			{
				if (_frameLength != value)
				{
					_frameLength = value;
					// Re-assigning Position re-snaps the current time to the new frame length, and
					// refreshes the properties if that moves it.
					Position = Position;
				}
			}
		}

		/// <summary>
		/// Raised by SyncDisplayKeyframe with a shift, a source object, a lock time and RecIn;
		/// nothing is raised when no handler is attached.
		/// </summary>
		public delegate void LookSyncDisplayKeyframeEventHandler(double shift, Object p, double lockTime, double recIn);
		public LookSyncDisplayKeyframeEventHandler SyncDisplayKeyframeEvent;

		/// <summary>
		/// Set by Detail.SetOrUpdateBag while it patches values. The fill and titler change
		/// handlers return early while it is true, so refreshed values are not sent back to the
		/// titler as commands.
		/// </summary>
		public bool IsUpdate
		{
			get
			{
				return _isUpdate;
			}
			set
			{
				_isUpdate = value;
			}
		}
		/// <summary>
		/// Together with LastChangedPosition and NeedSelectChangedKeyframe, this records the most
		/// recent value edit; SetNeedSelectChangedKeyframe fills all three.
		/// </summary>
		public ValuePropertyBase LastChangedValueProperty
		{
			get
			{
				return _lastChangedValueProperty;
			}
			set
			{
				if (value != _lastChangedValueProperty)
				{
					_lastChangedValueProperty = value;
				}
			}
		}

		/// <summary>
		/// -1 until the first edit is recorded.
		/// </summary>
		private double _lastChangedPosition = -1.0d;
		public double LastChangedPosition
		{
			get
			{
				return _lastChangedPosition;
			}
			set
			{
				if (value != _lastChangedPosition)
				{
					_lastChangedPosition = value;
				}
			}
		}

		public bool NeedSelectChangedKeyframe
		{
			get
			{
				return _needSelectChangedKeyframe;
			}
			set
			{
				if (value != _needSelectChangedKeyframe)
				{
					_needSelectChangedKeyframe = value;
				}
			}
		}

		#endregion KeyFrame Properties

		#region KeyFrame Private fields
		private bool _isKeyframeFeatureEnable;
		private bool _isDragKeyframe;

		private bool _isViewEnabled;
		private bool _isLookExpanded;

		private ObservableCollection<Detail> _details;

		/// <summary>
		/// True when the selection contains no non-text-layer object; CreateFillSpreadProperty
		/// builds a spread drop-down only in that case.
		/// </summary>
		private bool _lookAppliedToOnlyTextLayer;

		private IPixieHandler _pixieHandler;
		/// <summary>
		/// Label given to fill properties; GetSelectedSpreadValue matches the spread list by
		/// _fillSpreadString instead.
		/// </summary>
		private string _fillString;
		private string _fillSpreadString;
		/// <summary>
		/// Numeric detail parameters are shown multiplied by 100 and divided back when sent, so a
		/// stored 0.35 is edited as 35.
		/// </summary>
		private const double _multiFactor = 100;

		private double _position;
		private double _recIn;
		private double _duration;

		private bool _isUpdate;
		private ValuePropertyBase _lastChangedValueProperty;
		private bool _needSelectChangedKeyframe;

		/// <summary>
		/// The detail waiting for a media pick. It is set from the fill property's Hint when that
		/// property raises MediaRequire, then used and reset to -1 by FillMediaClip.
		/// </summary>
		private int _selectMediaDetailID = -1;

		#endregion KeyFrame Private fields

		#region Constructor
		/// <summary>
		/// Starts with no look and a disabled view. A look is loaded once InitializeModel or a
		/// titler notification reaches UpdateCurrentLook.
		/// </summary>
		public LookAttributesModel()
		{
			_pixieHandler = PublicInterface.Get<IPixieHandler>();

			AddDetailCommand = new ModelCommand(AddDetailCommandCommandExec, AddDetailCommandCanExec);
			SaveLookCommand = new ModelCommand(SaveLookCommandExec, SaveLookCommandCanExec);
			CurrentLookID = -1;
			// SetNoLook also sets Details to null, which runs UpdateAddButtonsCanExecute; both
			// commands must already exist at this point.
			SetNoLook();
			_fillString = StringTranslator.GetString("Titler.Fill");
			_fillSpreadString = StringTranslator.GetString("Titler.FillSpread");
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Clears the panel: there is no current look, the name shows the localized "no current
		/// look" text, and Details becomes null. Code that iterates Details either checks for null
		/// or first checks that CurrentLookID is valid.
		/// </summary>
		void SetNoLook()
		{
			CurrentLookID = -1;
			LookName = StringTranslator.GetString("Braveren.RenroTia.EditorsComponents.TitleEditorComponents.NoCurrentLook");

			Details = null;
			IsViewEnabled = false;
		}

		public override string Description { get { return "Look Attributes Model"; } }

		public override bool Shutdown()
		{
			base.Shutdown();
			MemDebug.ShouldCollect(this, "TitleEditorModel", typeof(LookAttributesModel).Name + " Model");

			return true;
		}

		/// <summary>
		/// Renames the current look through its Name parameter; null or empty names are ignored.
		/// LookName follows when the titler's Name change reaches UpdateObjectName.
		/// </summary>
		public void RenameLookCommand(string NewName)
		{
			if (NewName == null || NewName == "")
				return;
			BeforeChange(-1);
			ISetParameterTitleCommand command = CreateTitleCommand<ISetParameterTitleCommand>();
			if (command == null)
				return;
			command.ObjectId = CurrentLookID;
			command.ParameterName = "Name";
			command.ParameterValue = NewName;
			CommandSequence.Execute(command);
		}

		/// <summary>
		/// Same as renaming the look, but for one detail; a negative ID is ignored, and the ID is
		/// remapped through BeforeChange first.
		/// </summary>
		public void RenameDetailCommand(string NewName, int DetailID)
		{
			if (NewName == null || NewName == "" || DetailID < 0)
				return;
			DetailID = BeforeChange(DetailID);

			ISetParameterTitleCommand command = CreateTitleCommand<ISetParameterTitleCommand>();
			if (command == null)
				return;
			command.ObjectId = DetailID;
			command.ParameterName = "Name";
			command.ParameterValue = NewName;
			CommandSequence.Execute(command);
		}

		/// <summary>
		/// Turns a list drag-drop into "insert after detail X". Example with rows [A,B,C]: dropping
		/// before index 2 gives B, dropping after index 2 gives C, and dropping before index 0
		/// gives -1 (first). The source is remapped first and target IDs are read afterwards, so
		/// all IDs belong to the same, possibly duplicated, look. UpdateDetailOrder reorders the
		/// list when ConnectionMoved arrives.
		/// </summary>
		public void MoveDetailsCommand(int sourceTargetIndex, int dropTargetIndex, bool droppedAfterTargetIndex)
		{
			int sourceDetailId = BeforeChange(Details[(int)sourceTargetIndex].ID);
			int insertAfter;
			if (droppedAfterTargetIndex)
				insertAfter = Details[(int)dropTargetIndex].ID;
			else if (dropTargetIndex == 0)
				insertAfter = -1;
			else
				insertAfter = Details[(int)dropTargetIndex - 1].ID;

			IReorderDetailTitleCommand command = CreateTitleCommand<IReorderDetailTitleCommand>();
			if (command == null)
				return;
			command.LookId = CurrentLookID;
			command.DetailId = sourceDetailId;
			command.InsertAfterDetailId = insertAfter;
			CommandSequence.Execute(command);
		}

		/// <summary>
		/// Sets the video fill's mark-in for a detail. A simulated change runs asynchronously for
		/// live feedback, and a real one runs synchronously.
		/// </summary>
		private void SetFillVideoMarkInCommand(int detailId, double markIn, bool simulate)
		{
			ISetFillVideoMarkInTitleCommand command = CreateTitleCommand<ISetFillVideoMarkInTitleCommand>();
			if (command == null)
				return;
			command.DetailId = detailId;
			command.MarkIn = markIn;
			command.Simulate = simulate;

			if (simulate)
			{
				CommandSequence.ExecuteAsync(command, null, null);
			}
			else
				CommandSequence.Execute(command);
		}

		/// <summary>
		/// Calls the titler directly rather than through a command, so expanding is not sent as an
		/// undoable edit.
		/// </summary>
		public void ExpandDetail(int DetailId, bool IsExpanded)
		{
			if (Adapter == null)
				return;
			Adapter.Titler.ExpandDetail(DetailId, IsExpanded);
		}

		/// <summary>
		/// Handles a batch of titler notifications. Added, moved, visibility, name and fill changes
		/// patch rows in place. Selection, scene, connection and media changes set a flag, so the
		/// look is recomputed once after the whole batch.
		/// </summary>
		public override void OnTitleChangedUIThread(TitleChangedEventArgs changedArgs)
		{
			base.OnTitleChangedUIThread(changedArgs);
			bool updateCurrentLook = false;
			foreach (TitleChangedInfo titleChanged in changedArgs.ChangedObjectIds)
			{
				switch (titleChanged.type)
				{
					case TitlerNotificationTypes.SelectSet:
						updateCurrentLook = true;
						break;

					case TitlerNotificationTypes.SceneChange:
						// Forcing -1 makes UpdateCurrentLook rebuild even if the new scene reports
						// the same look ID.
						CurrentLookID = -1;
						updateCurrentLook = true;
						break;

					case TitlerNotificationTypes.ConnectionChanged:
					case TitlerNotificationTypes.INPUT_MEDIA_CHANGED:
						// Connection and media changes whose parameter is "input" do not trigger a
						// recompute.
						if (titleChanged.Parameter != "input")
							updateCurrentLook = true;
						break;

					case TitlerNotificationTypes.ObjectAdded:
						UpdateDetailAdded(titleChanged.ObjectId1, titleChanged.ObjectId2, titleChanged.ObjectId3);
						break;

					case TitlerNotificationTypes.ConnectionMoved:
						UpdateDetailOrder(titleChanged.ObjectId1, titleChanged.ObjectId2, titleChanged.ObjectId3);
						break;

					case TitlerNotificationTypes.ObjectsVisibleChange:
						UpdateDetailVisibility(titleChanged.ObjectId1);
						break;

					case TitlerNotificationTypes.ParameterChange:
						//needed to rename the preset on the fly
						if (titleChanged.Parameter == "Name")
							UpdateObjectName(titleChanged.ObjectId1);
						else if (titleChanged.Parameter == "Fill")
							UpdateDetail(titleChanged.ObjectId1);
						break;

					case TitlerNotificationTypes.ObjectsCreated: break;
					case TitlerNotificationTypes.TITLE_REMOVED: break;
					case TitlerNotificationTypes.ObjectDeleted: break;
				}
			}
			if (updateCurrentLook)
				UpdateCurrentLook();
		}

		public override void OnDocumentSet()
		{
		}
		
		protected override void ForceDocumentUpdate()
		{
			UpdateDocument();
		}
		
		/// <summary>
		/// Selection, undoable-action and modified notifications are ignored. Any other document
		/// change refreshes the current look's values and raises RefreshKeyframeStatus for the
		/// view.
		/// </summary>
		public override void OnDocumentChangedUIThread(IDocument document, DocumentChangedEventArgs changedArgs)
		{
			base.OnDocumentChangedUIThread(Document, changedArgs);

			if (changedArgs.ChangeType == DocumentChangeType.SelectionChanged
				|| changedArgs.ChangeType == DocumentChangeType.kDocUndoableAction
				|| changedArgs.ChangeType == DocumentChangeType.Modified)
				return;
			UpdateDocument();
			OnPropertyChanged("RefreshKeyframeStatus");
		}

		/// <summary>
		/// Refreshes the values of existing rows, but only while the titler still reports the same
		/// current look; a different look is left for UpdateCurrentLook to rebuild. Only changes
		/// reported for this adapter's source object trigger the refresh. The detail list fetched
		/// once is reused for each matching change.
		/// </summary>
		private void UpdateDocument()
		{
			if (Adapter == null || Details == null || Document == null)
				return;
			bool updateView = false;
			int newLookID = Adapter.Titler.CalculateCurrentLook();
			if (CurrentLookID != newLookID)
				return;
			// Document.Refresh supplies the list of objects that changed since the last refresh.
			List<ObjectChangedInfo> changedObjects = Document.Refresh();
			IList<ILookDetail> allCurrentLookDetails = Adapter.Titler.GetLookDetails(CurrentLookID, Duration);
			foreach (ObjectChangedInfo changedInfo in changedObjects)
			{
				if (changedInfo.ObjectId != Adapter.SourceID)
					continue;
				foreach (Detail detail in Details)
				{
					ILookDetail lookDetail = allCurrentLookDetails.FirstOrDefault(i => i.ID == detail.ID);
					if (lookDetail != null)
					{
						bool ignoreFill = IgnoreFillDetail();
						detail.SetOrUpdateBag(CreatePropertyBag(lookDetail.ParameterValues, detail.ID, ignoreFill));
					}
				}
				if (updateView)
					return;
			}
		}

		/// <summary>
		/// Reloads every row's values at the current Position, for example after the playhead
		/// moves. Values are patched through SetOrUpdateBag, so existing editors stay bound. It is
		/// skipped while a keyframe drag is in progress.
		/// </summary>
		private void RefreshProperty()
		{
			if (Adapter == null || Adapter.Titler == null || CurrentLookID == -1)
				return;

			if (_isDragKeyframe)
				return;
			IList<ILookDetail> allCurrentLookDetails = Adapter.Titler.GetLookDetails(CurrentLookID, Duration);
			foreach (Detail detail in Details)
			{
				ILookDetail lookDetail = allCurrentLookDetails.FirstOrDefault(i => i.ID == detail.ID);
				if (lookDetail != null)
				{
					bool ignoreFill = IgnoreFillDetail();
					detail.SetOrUpdateBag(CreatePropertyBag(lookDetail.ParameterValues, detail.ID, ignoreFill));
				}
			}
		}

		/// <summary>
		/// Closes the color picker and clears the panel back to the no-look state.
		/// </summary>
		public override void ResetModel()
		{
			HideColorPicker();
			SetNoLook();
		}

		public override void InitializeModel()
		{
			// Forcing -1 first makes UpdateCurrentLook rebuild Details even if the selection's
			// look is unchanged.
			CurrentLookID = -1;
			UpdateCurrentLook();
		}

		/// <summary>
		/// Prepares the current look for an edit and returns the detail ID the edit must target. If
		/// unselected objects also use the look, it is duplicated, the copy is applied to the
		/// selection, and old and new detail IDs are paired by index. Each row's ID and the Hint of
		/// every top-level property in its bag are then rewritten. If the selection mixes in other
		/// looks, the current look is applied to it instead. Example: details 11 and 12 duplicated
		/// as 21 and 22 turn BeforeChange(12) into 22.
		/// </summary>
		int BeforeChange(int DetailID)
		{
			if (Adapter == null)
				return DetailID;
			var retVal = DetailID;
			if (Adapter.Titler.IsLookUsedByNonSelectedObjects())
			{
				ResDebug.wPrintf(RD.User, RD.Info, "LookAttributesModel::BeforeChange: duplicating look\n");
				int newLookID = Adapter.Titler.DuplicateLook(CurrentLookID);
				if (newLookID != -1)
				{
					Adapter.Titler.ApplyLookToSelected(newLookID, true);
					//Create a map of [old detail id, new detail id]
					Dictionary<int, int> idMap = new Dictionary<int, int>();
					// Old and new details are paired by position, which relies on the duplicate
					// listing its details in the same order.
					long detailCount = Adapter.Titler.GetLookDetailCount(CurrentLookID);
					for (int i = 0; i < detailCount; i++)
					{
						int oldDetailId = Adapter.Titler.GetLookDetail(CurrentLookID, i);
						int newDetailId = Adapter.Titler.GetLookDetail(newLookID, i);
						idMap.Add(oldDetailId, newDetailId);
					}
					// -1, or an ID not in the look, is returned unchanged.
					if (DetailID != -1 && idMap.ContainsKey(DetailID))
						retVal = idMap[DetailID];
					//The look now supports making more than one look per look refernce.  We need to go through and update
					//all the detail IDs in all the properties in our model, so the command sent down works with the newly created
					//look
					foreach (Detail detail in Details)
					{
						int newDetailId = idMap[detail.ID];
						foreach (ValuePropertyBase prop in detail.PropertyBag)
						{
							prop.Hint = newDetailId.ToString();
						}
						detail.ID = newDetailId;
					}
				}
			}
			else if (Adapter.Titler.DoesSelectionIncludeOtherLooks())
			{
				ResDebug.wPrintf(RD.User, RD.Info, "LookAttributesModel::BeforeChange: apply look to selected\n");
				Adapter.Titler.ApplyLookToSelected(CurrentLookID, false);
			}
			return retVal;
		}

		#endregion

		#region Private helpers

		/// <summary>
		/// Routes a Name change. The current look's name goes to LookName, and a detail's name goes
		/// to its row's Name and DisplayName. Here DisplayName receives the raw name, without the
		/// Face/Edge/Shadow translation applied when rows are built.
		/// </summary>
		private void UpdateObjectName(int ObjectID)
		{
			if (ObjectID == CurrentLookID)
			{
				LookName = GetObjectName(ObjectID);
				return;
			}
			if (Adapter != null && Adapter.Titler.GetObjectType(ObjectID) == TitlerObjectTypes.Detail)
			{
				Detail detail = FindDetail(ObjectID);
				if (detail != null)
				{
					detail.Name = GetObjectName(ObjectID);
					detail.DisplayName = detail.Name;
				}
			}
		}

		/// <remarks>
		/// found that when drag keyframes updating the whole Detail causes the ui element that is being dragged to be destroyed
		/// this toke away the ability to drop over tracks this method solves those issues
		/// </remarks>
		private void UpdateDetail(int detailId)
		{
			// A detail that is not listed leads to a full rebuild of the look instead.
			Detail detail = FindDetail(detailId);
			if (detail == null)
			{
				UpdateCurrentLook();
				return;
			}
			if (Adapter == null)
				return;
			ILookDetail lookDetail = Adapter.Titler.GetLookDetail(detailId, Duration);
			// Nothing changes unless the titler returns the detail and its ID matches the row.
			if (lookDetail == null || lookDetail.ID != detail.ID)
				return;
			bool ignoreFill = IgnoreFillDetail();
			detail.ID = lookDetail.ID;
			detail.IsVisible = lookDetail.IsVisible;
			detail.IsExpanded = lookDetail.IsExpanded;
			detail.Name = lookDetail.Name;
			detail.DisplayName = TranslateDetailname(lookDetail.Name);
			// Values are patched through SetOrUpdateBag rather than replacing the row, which keeps
			// a dragged keyframe's editor alive, as the remarks above describe.
			detail.SetOrUpdateBag(CreatePropertyBag(lookDetail.ParameterValues, detail.ID, ignoreFill));
		}

		private string GetObjectName(int ObjectID)
		{
			if (Adapter == null)
				return string.Empty;
			return Adapter.Titler.GetObjectName(ObjectID);
		}

		/// <summary>
		/// Removing the row fires Details_CollectionChanged, which recomputes CanDelete for the
		/// rows that remain.
		/// </summary>
		private void UpdateDeleteDetail(int DetailID)
		{
			Detail detail = FindDetail(DetailID);
			if (detail != null)
				Details.Remove(detail);
		}

		/// <summary>
		/// Linear search returning the first row with the ID, or null when there is no list or no
		/// match.
		/// </summary>
		private Detail FindDetail(int DetailID)
		{
			if (Details == null)
				return null;
			foreach (Detail detail in Details)
			{
				if (detail.ID == DetailID)
					return detail;
			}
			return null;
		}

		/// <summary>
		/// Only detail objects are handled; the new visibility is read back from the titler rather
		/// than taken from the notification.
		/// </summary>
		private void UpdateDetailVisibility(int ID)
		{
			if (Adapter != null && Adapter.Titler.GetObjectType(ID) == TitlerObjectTypes.Detail)
			{
				Detail detail = FindDetail(ID);
				if (detail != null)
				{
					detail.IsVisible = Adapter.Titler.IsObjectVisible(ID);
				}
			}
		}

		/// <summary>
		/// Inserts a row for a detail the titler just added to the current look. Other looks, -1
		/// IDs and IDs already listed are ignored. InsertAfterID -1 puts the row first; otherwise
		/// it goes right after that detail. The type checks run in the order Face, Edge, Shadow,
		/// case-insensitively, so a name with several keywords keeps the last match; "Face Shadow"
		/// becomes Shadow.
		/// </summary>
		private void UpdateDetailAdded(int LookID, int NewDetailID, int InsertAfterID)
		{
			if (LookID != CurrentLookID)
				return;
			if (NewDetailID == -1)
				return;
			if (Adapter == null)
				return;

			foreach (Detail testDetail in Details)
			{
				if (testDetail.ID == NewDetailID)
				{
					return; // don't add a detail that is already there
				}
			}

			ILookDetail lookDetail = Adapter.Titler.GetLookDetail(NewDetailID, Duration);
			if (lookDetail == null)
				return;
			bool ignoreFill = IgnoreFillDetail();
			Detail detail = new Detail(this);
			detail.ID = lookDetail.ID;
			detail.IsVisible = lookDetail.IsVisible;
			detail.IsExpanded = lookDetail.IsExpanded;
			detail.Name = lookDetail.Name;
			detail.DisplayName = TranslateDetailname(lookDetail.Name);
			detail.SetOrUpdateBag(CreatePropertyBag(lookDetail.ParameterValues, detail.ID, ignoreFill));
            if (lookDetail.Name.IndexOf("Face", StringComparison.InvariantCultureIgnoreCase) >= 0)
                detail.DetailType = DetailTypes.Face;
            if (lookDetail.Name.IndexOf("Edge", StringComparison.InvariantCultureIgnoreCase) >= 0)
                detail.DetailType = DetailTypes.Edge;
            if (lookDetail.Name.IndexOf("Shadow", StringComparison.InvariantCultureIgnoreCase) >= 0)
                detail.DetailType = DetailTypes.Shadow;

			if (InsertAfterID == -1)
				Details.Insert(0, detail);
			else
			{
				Detail afterDetail = FindDetail(InsertAfterID);
				// If the after-detail is not listed, IndexOf gives -1, and the row is inserted at
				// position 0, or appended when the list is empty.
				int index = Details.IndexOf(afterDetail);
				if (index + 1 >= Details.Count)
					Details.Add(detail);
				else
					Details.Insert(index + 1, detail);
			}
		}

		/// <summary>
		/// Mirrors a reorder made in the titler. Example with rows [A,B,C,D]: moving A after C
		/// gives currentIndex 0 and insertIndex 3, and Move(0, 2) yields [B,C,A,D]. Moving D after
		/// A gives Move(3, 1), which yields [A,D,B,C]. When the target is the last row, the row is
		/// appended and its old slot removed.
		/// </summary>
		private void UpdateDetailOrder(int DetailID, int LookID, int InsertAfterID)
		{
			if (LookID != CurrentLookID)
				return;
			Detail detail = FindDetail(DetailID);
			if (detail == null)
				return;
			int currentIndex = Details.IndexOf(detail);

			if (InsertAfterID != -1)
			{
				Detail insertAfterDetail = FindDetail(InsertAfterID);
				int insertIndex = Details.IndexOf(insertAfterDetail) + 1;
				if (insertIndex >= Details.Count)
				{
					Details.Add(Details[currentIndex]);
					Details.RemoveAt(currentIndex);
				}
				else
					Details.Move(currentIndex, currentIndex < insertIndex ? insertIndex - 1 : insertIndex);
			}
			else
				Details.Move(currentIndex, 0);
		}

		/// <summary>
		/// True as soon as any selected object is a group; false without an adapter.
		/// </summary>
		private bool DoesSelectionContainGroup()
		{
			if (Adapter == null)
				return false;
			uint count = Adapter.Titler.GetSelectedObjectCount();
			for (uint i = 0; i < count; i++)
			{
				int ObjectID = Adapter.Titler.GetSelectedObject(i);
				if (Adapter.Titler.GetObjectType(ObjectID) == TitlerObjectTypes.Group)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Works out which look the selection shows and rebuilds Details from it. With no look, a
		/// default look is created and applied if the selection accepts looks and holds no group;
		/// otherwise the panel is cleared. The rebuild is skipped for an unchanged look except in
		/// menu mode. Each row gets a translated display name, a type from name keywords, and a bag
		/// sampled at Position. The collection handler is removed and re-added, so it is attached
		/// exactly once.
		/// </summary>
		private void UpdateCurrentLook()
		{
			if (Adapter == null)
				return;

			int LookId = Adapter.Titler.CalculateCurrentLook();
			// The color picker is closed whenever the look changes or disappears.
			if (LookId == -1 || CurrentLookID != LookId)
				HideColorPicker();
			if (LookId == -1)
			{
				if (Adapter.Titler.DoesSelectionAcceptLooks() && !DoesSelectionContainGroup())
				{
					ResDebug.wPrintf(RD.User, RD.Info, "LookAttributesModel::UpdateCurrentLook: creating default look - start\n");
					LookId = Adapter.Titler.CreateDefaultLook();
					Adapter.Titler.ApplyLookToSelected(LookId, false);
					ResDebug.wPrintf(RD.User, RD.Info, "LookAttributesModel::UpdateCurrentLook: creating default look - done\n");
				}
				else
				{
					SetNoLook();
					return;
				}
			}
			if (LookId == CurrentLookID && !IsMenuMode)
				return;
			CurrentLookID = LookId;
			// Computed before any bag is built, because fill spread options depend on it.
			_lookAppliedToOnlyTextLayer = !Adapter.Titler.DoesSelectionIncludeNonTextLayerObject();
			bool ignoreFill = IgnoreFillDetail();
			LookName = GetObjectName(CurrentLookID);

			ObservableCollection<Detail> allDetails = new ObservableCollection<Detail>();
			IList<ILookDetail> lookDetails = Adapter.Titler.GetLookDetails(CurrentLookID, Duration);
			foreach (ILookDetail lookDetail in lookDetails)
			{
				Detail detail = new Detail(this);
				detail.ID = lookDetail.ID;
				detail.IsVisible = lookDetail.IsVisible;
				detail.Name = lookDetail.Name;
				detail.DisplayName = TranslateDetailname(lookDetail.Name);
                if (detail.Name.IndexOf("Face", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    detail.DetailType = DetailTypes.Face;
                if (detail.Name.IndexOf("Edge", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    detail.DetailType = DetailTypes.Edge;
                if (detail.Name.IndexOf("Shadow", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    detail.DetailType = DetailTypes.Shadow;
				detail.IsExpanded = lookDetail.IsExpanded;
				detail.CanDelete = true;
				detail.SetOrUpdateBag(CreatePropertyBag(lookDetail.ParameterValues, detail.ID, ignoreFill));
				allDetails.Add(detail);
			}
			Details = allDetails;
			// A look with one detail marks that detail undeletable from the start, since the
			// collection handler only reacts to later changes.
			if (Details.Count == 1)
				Details[0].CanDelete = false;
			Details.CollectionChanged -= Details_CollectionChanged;
			Details.CollectionChanged += Details_CollectionChanged;
			IsViewEnabled = true;
		}

		/// <summary>
		/// Keeps the delete buttons consistent: a single remaining row cannot be deleted, and with
		/// more rows every row can. Move and Replace actions leave CanDelete alone but still
		/// refresh the add buttons.
		/// </summary>
		private void Details_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Reset:
					{
						if (Details.Count == 0)
							return; // well if we are resetting ourselves lets just bail
						if (Details.Count == 1)
							Details[0].CanDelete = false;
						else
						{
							foreach (Detail detail in Details)
							{
								detail.CanDelete = true;
							}
						}
						break;
					}
			}
			UpdateAddButtonsCanExecute(); // update the add buttons can execut status
		}

		/// <summary>
		/// In menu mode with a DVD media layer selected, fill parameters are left out of the bags.
		/// Adapter must be set whenever menu mode is on, since it is dereferenced only in that
		/// case.
		/// </summary>
		bool IgnoreFillDetail()
		{
			return IsMenuMode && Adapter.Titler.DoesSelectionIncludeDVDMediaLayer();
		}

		/// <summary>
		/// Builds a detail's property bag from its titler parameters, sampled at Position. Color,
		/// image-source and gradient parameters become fill properties, which ignoreFill skips.
		/// Double parameters become numeric properties scaled by _multiFactor. Each property is
		/// wrapped with its keyframes, Position, Duration and FrameLength, and wired to
		/// OnExtendedTitlerChangeEvent. The detail ID is stored as a string in Hint for fills and
		/// in DetailID for numbers.
		/// </summary>
		ValuePropertyBag CreatePropertyBag(IList<TitlerKeyframeParamter> DetailParametersValues, int DetailID, bool ignoreFill)
		{
			ValuePropertyBag bag = new ValuePropertyBag();
			bag.IsExpanded = true;

			EnableMediaDrop(DetailID);
			foreach (TitlerKeyframeParamter detailParamValue in DetailParametersValues)
			{
				//the DetailID is stored as the user Hint up against the value property so that when we
				//want to send a property change up in OnExtendedTitlerChangeEvent, we know which detail ID
				//the oroperty is supposed to be applied to
				ValuePropertyBase property = null;
				string CustomizedControlType = "PropertyFill";
				if (detailParamValue.ValueType == TitlerValueType.Color)
				{
					if (ignoreFill)
						continue;
					TitlerColor color = TitlerHelper.InterpolatePositions<TitlerColor>(detailParamValue, Position);
					// A color that cannot be interpolated ends the loop, so later parameters of
					// this detail are not added.
					if (color == null)
						break;
					FillColor color1 = new FillColor();
					color1.Color = color;
					Fill fillColor1 = new Fill();
					fillColor1.FillColor = color1;
					property = new ValuePropertyFill(detailParamValue.Name, _fillString, DetailID.ToString(),
													  fillColor1, true, true, false,
													  "InspectorItemFill", OnFillChangeEvent);
				}
				if (detailParamValue.ValueType == TitlerValueType.IMGSource)
				{
					if (ignoreFill)
						continue;
					TitlerKeyframeParamter detailParamValue1 = detailParamValue;
					if (detailParamValue1 == null)
						break;

					FillClip clip = new FillClip();
					IImageParameterValue source = detailParamValue1.ConstValue.Value as IImageParameterValue;
					clip.Document = Document;
					clip.SourceRefId = source.SourceRefID;
					clip.ClipId = null;
					// Links the clip to the matching source input, filling its clip ID and mark-in
					// when found.
					CheckInputs(clip);

					Fill fillMedia = new Fill();
					fillMedia.FillClip = clip;
					property = new ValuePropertyFill(detailParamValue.Name, _fillString, DetailID.ToString(),
												 fillMedia, true, true, false, "InspectorItemFill", OnFillChangeEvent);

					((ValuePropertyFill)property).Value.FillSpreadTypes = source.FillSpreadType;
				}
				if (detailParamValue.ValueType == TitlerValueType.GradientBrush)
				{
					if (ignoreFill)
						continue;
					TitlerGradientBrush gradient = detailParamValue.ConstValue.Value as TitlerGradientBrush;
					if (gradient == null)
						break;

					FillColor color2 = new FillColor();
					color2.Gradient = gradient;
					Fill fillColor2 = new Fill();
					fillColor2.FillColor = color2;

					property = new ValuePropertyFill(detailParamValue.Name, _fillString, DetailID.ToString(),
												 fillColor2, true, true, false,
												 "InspectorItemFill", OnFillChangeEvent);
					((ValuePropertyFill)property).Value.FillSpreadTypes = gradient.FillSpreadType;
				}

				// The custom control type is cleared so the wrapper uses its default numeric
				// editor. Min, max, default and step are all scaled: a range 0..1 with step 0.01
				// becomes 0..100 with step 1, and a value of 0.25 at Position shows as 25.
				if (detailParamValue.ValueType == TitlerValueType.Double)
				{
					CustomizedControlType = string.Empty;
					var displayName = TranslateDetailParameterName(detailParamValue.Name);
					var toolTip = StringTranslator.GetString("Titler.DetailName.ToolTip") + " " + displayName;

					double InitialValue = TitlerHelper.InterpolatePositions<double>(detailParamValue, Position);
					property = new ValuePropertyDetailDouble(detailParamValue.Name, displayName, toolTip,
																(double)detailParamValue.MinValue.Value * _multiFactor,
																(double)detailParamValue.MaxValue.Value * _multiFactor,
																(double)detailParamValue.DefaultValue.Value * _multiFactor,
																(double)detailParamValue.StepValue.Value * _multiFactor, true,
																true, false, null, null);

					(property as ValuePropertyDetailDouble).Value = InitialValue * _multiFactor;
					(property as ValuePropertyDetailDouble).DetailID = DetailID.ToString();
					property.HasUpDownButton = true;
				}

				// Each parameter gets a wrapper, and the wrapper is what enters the bag and raises
				// change events.
				ExtendedTitleParameterValueProperty activateProperty = new ExtendedTitleParameterValueProperty(property, detailParamValue, true);
				if (!String.IsNullOrEmpty(CustomizedControlType))
					activateProperty.CustomizedControlType = CustomizedControlType;

				Boolean hasSelect = true;
				activateProperty.Position = Position;
				activateProperty.Duration = Duration;
				activateProperty.FrameLength = FrameLength;

				activateProperty.Visible = IsLookExpanded;
				activateProperty.ChangeEvent += OnExtendedTitlerChangeEvent;
				activateProperty.ActivateParameterProperty.Visible = !activateProperty.ValueProperty.IsDefault;
				activateProperty.ActivateParameterProperty.ResetButtonVis = hasSelect;
				bag.Add(activateProperty);
			}
			return bag;
		}

		/// <summary>
		/// Enumerates the source's operator inputs from its effect property XML and looks for the
		/// input named after the clip's SourceRefId. When that input holds a valid clip, MarkIn is
		/// copied; if the clip differs from the one already set, InputId and ClipId are filled and
		/// the method returns true. False covers any missing piece, no match, an empty input or an
		/// unchanged clip.
		/// </summary>
		bool CheckInputs(FillClip fillClip)
		{
			if (Document != null && Adapter != null)
			{
				IObjectSnapshot snap = Document.GetObject(Adapter.SourceID);
				if (snap == null)
					return false;
				IInputList inputList = snap.As<IInputList>();
				if (inputList == null)
					return false;
				IAccessProperty accessProp = snap.As<IAccessProperty>();
				if (accessProp == null)
					return false;
				XmlDocument xmlDoc = accessProp.GetFullPropertyXML(SourceCategories.Effect);
				if (xmlDoc == null)
					return false;
				IOperatorManager opManager = PublicInterface.Get<IOperatorManager>();
				if (opManager == null)
					return false;
				IOperatorInputs opInputs = opManager.GetOperatorInputs(xmlDoc);
				if (opInputs == null)
					return false;
				for (uint i = 0; i < opInputs.InputCount; i++)
				{
					if (opInputs.Name(i) == fillClip.SourceRefId.ToString())
					{
						int inputID = opInputs.Id(i);
						ID clipId = inputList.GetInput((uint)inputID);
						if (!clipId.IsInvalid())
						{
							MTime markIn, markOut;
							inputList.GetInputRange(i, out markIn, out markOut);
							fillClip.MarkIn = markIn;
							if (clipId == fillClip.ClipId)
								return false;
							fillClip.InputId = i;
							fillClip.ClipId = clipId;
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Builds a drop-down listing every FillSpreadTypes name and selects the given one, but
		/// only when the look is on text layers alone; otherwise it returns null. Its Hint holds
		/// the detail ID, and OnFillSpreadChangeEvent handles its selection changes.
		/// </summary>
		ValuePropertyItemList CreateFillSpreadProperty(int DetailID, FillSpreadTypes FillSpreadType)
		{
			if (_lookAppliedToOnlyTextLayer)
			{
				ValuePropertyItemList Property = new ValuePropertyItemList(DetailID.ToString(), _fillSpreadString, DetailID.ToString(), true, true, false);
				int selectedItem = -1;
				int index = 0;
				foreach (FillSpreadTypes value in Enum.GetValues(typeof(FillSpreadTypes)))
				{
					// ConvertToString yields the enum name, which Enum.Parse later turns back into
					// the value.
					Property.AddItem(TypeDescriptor.GetConverter(value).ConvertToString(value));
					if (value == FillSpreadType)
						selectedItem = index;
					index++;
				}
				Property.SelectedItem = selectedItem;
				Property.ChangeEvent += OnFillSpreadChangeEvent;
				return Property;
			}
			return null;
		}

		/// <summary>
		/// Reacts only to a new spread selection. It remaps the detail and sends a gradient update
		/// for the first gradient fill found in that detail's bag. Solid colors and media are not
		/// resent here.
		/// </summary>
		void OnFillSpreadChangeEvent(ValuePropertyBase sender, String propertyName)
		{
			if (propertyName != "SelectedItem")
				return;

			int DetailID;
			if (!Int32.TryParse(sender.Hint, out DetailID))
				return;
			DetailID = BeforeChange(DetailID);

			if (sender is ValuePropertyItemList)
			{
				ValuePropertyItemList itemList = sender as ValuePropertyItemList;
				Object FillSpread = Enum.Parse(typeof(FillSpreadTypes), itemList.ValueToText());
				if (FillSpread is FillSpreadTypes)
				{
					FillSpreadTypes SpreadType = (FillSpreadTypes)FillSpread;
					foreach (Detail item in Details)
					{
						if (item.ID == DetailID)
						{
							foreach (ValuePropertyBase propBase in item.PropertyBag)
							{
								if (propBase is ValuePropertyFill)
								{
									ValuePropertyFill FillMedia = propBase as ValuePropertyFill;
									if (FillMedia.Value.HasColor && FillMedia.Value.FillColor.HasGradient)
									{
										((IFillParameterValue)FillMedia.Value.FillColor.Gradient.TitlerGradientBrushToILGBPV()).FillSpreadType = SpreadType;
										GradientColorCommand((ILinearGradientBrushParameterValue)FillMedia.Value.FillColor.Gradient.TitlerGradientBrushToILGBPV(), DetailID);
										return;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Dispatches edits from a fill editor. MediaRequire stores the detail awaiting a media
		/// pick and raises MediaRequire for listeners; FillMediaClip completes the request. Color
		/// fills go to OnFillColorChangeEvent. For clip fills, a committed Value resolves the
		/// chosen clip to its asset record and sends a fill-image update. A Changing notice with
		/// Changing now false commits the clip's mark-in.
		/// </summary>
		void OnFillChangeEvent(ValuePropertyBase sender, String propertyName)
		{
			if (_isUpdate)
				return;
			if (propertyName == "MediaRequire")
			{
				if (!Int32.TryParse(sender.Hint, out _selectMediaDetailID))
					return;
				OnPropertyChanged("MediaRequire");
				return;
			}

			ValuePropertyFill valueProperty = sender as ValuePropertyFill;
			if (valueProperty == null)
				return;
			if (valueProperty.Value.HasColor)
			{
				OnFillColorChangeEvent(sender, propertyName);
			}
			else if (valueProperty.Value.HasClip)
			{
				int DetailID = -1;
				if (!Int32.TryParse(sender.Hint, out DetailID))
					return;
				if (DetailID < 0)
					return;
				if (propertyName == "Value")
				{
					FillClip fillClip = valueProperty.Value.FillClip;
					if (fillClip != null && fillClip.Document != null && fillClip.ClipId != null)
					{
						IObjectSnapshot objectSnapshot = fillClip.Document.GetObject(fillClip.ClipId);
						if (objectSnapshot == null)
							return;
						IBaseClip clip = objectSnapshot.As<IBaseClip>();
						if (clip == null)
							return;
						// The clip's asset-database object supplies the record that
						// UpdateFillMedia turns into insert info.
						IDbObject dbObject = SequenceHelper.GetClipDbObject(clip);
						if (dbObject == null)
							return;

						// BeforeChange runs only after every lookup succeeded, so a failed lookup
						// leaves the look untouched.
						DetailID = BeforeChange(DetailID);

						FillSpreadTypes spreadType = valueProperty.Value.FillSpreadTypes;
						UpdateFillMedia(dbObject, DetailID, spreadType);
					}
				}
				if (propertyName == "Changing")
				{
					var fillClip = valueProperty.Value.FillClip;
					if (fillClip == null)
						return;
					if (valueProperty.Changing == true)
						return;
					DetailID = BeforeChange(DetailID);
					SetFillVideoMarkInCommand(DetailID, (double)fillClip.MarkIn, false);
				}
			}
		}

		/// <summary>
		/// Handles only Value and DroppedObject. A solid color takes its spread type from the
		/// detail's spread drop-down, and a gradient takes it from the fill value itself.
		/// </summary>
		void OnFillColorChangeEvent(ValuePropertyBase sender, String propertyName)
		{
			if (propertyName != "DroppedObject" && propertyName != "Value")
				return;

			int DetailID;
			if (!Int32.TryParse(sender.Hint, out DetailID))
				return;

			DetailID = BeforeChange(DetailID);

			ValuePropertyFill valueProperty = sender as ValuePropertyFill;
			if (valueProperty.Value.HasColor && valueProperty.Value.FillColor.HasColor)
			{
				ISolidColorBrushParameterValue Color = valueProperty.Value.FillColor.Color.TitlerColorToISCBPV();
				if (Color != null)
				{
					((IFillParameterValue)Color).FillSpreadType = GetSelectedSpreadValue(DetailID);
					SolidColorCommand(Color, DetailID);
				}
			}
			else if (valueProperty.Value.HasColor && valueProperty.Value.FillColor.HasGradient)
			{
				ILinearGradientBrushParameterValue Gradient = valueProperty.Value.FillColor.Gradient.TitlerGradientBrushToILGBPV();
				if (Gradient != null)
				{
					((IFillParameterValue)Gradient).FillSpreadType = valueProperty.Value.FillSpreadTypes;
					GradientColorCommand(Gradient, DetailID);
				}
			}
		}

		/// <summary>
		/// Returns the spread selected in the detail's spread list, parsed from its display text;
		/// it returns Unknown when the detail has no such list.
		/// </summary>
		private FillSpreadTypes GetSelectedSpreadValue(int DetailId)
		{
			foreach (Detail item in Details)
			{
				if (item != null && item.ID == DetailId)
				{
					foreach (ValuePropertyBase propBase in item.PropertyBag)
					{
						if (propBase != null && propBase.Name == _fillSpreadString && propBase is ValuePropertyItemList)
						{
							ValuePropertyItemList itemList = propBase as ValuePropertyItemList;
							Object FillSpread = Enum.Parse(typeof(FillSpreadTypes), itemList.ValueToText());
							if (FillSpread != null && FillSpread is FillSpreadTypes)
								return (FillSpreadTypes)FillSpread;
						}
					}
				}
			}

			return FillSpreadTypes.Unknown;
		}

		/// <summary>
		/// Completes a MediaRequire request with the picked asset and does nothing if no request is
		/// pending. The pending ID is reset afterwards, so a later pick does not hit the same
		/// detail.
		/// </summary>
		public void FillMediaClip(IDbObject db)
		{
			if (_selectMediaDetailID < 0)
				return;

			_selectMediaDetailID = BeforeChange(_selectMediaDetailID);

			FillSpreadTypes spreadType = GetSelectedSpreadValue(_selectMediaDetailID);
			UpdateFillMedia(db, _selectMediaDetailID, spreadType);
			_selectMediaDetailID = -1;
		}

		void SolidColorCommand(ISolidColorBrushParameterValue Color, int DetailID)
		{
			IUpdateFillColorDetailTitleCommand command = CreateTitleCommand<IUpdateFillColorDetailTitleCommand>();
			if (command == null)
				return;
			((IFillParameterValue)Color).FillSpreadType = GetSelectedSpreadValue(DetailID);
			// The time is the normalised playhead: Position 1.5 in a 6.0 title gives 0.25.
			command.Time = Position / Duration;
			command.DetailId = DetailID;
			command.Color = Color;
			CommandSequence.Execute(command);
		}

		/// <summary>
		/// Unlike the solid-color command, the gradient update carries no time.
		/// </summary>
		void GradientColorCommand(ILinearGradientBrushParameterValue Gradient, int DetailID)
		{
			IUpdateFillGradientDetailTitleCommand command = CreateTitleCommand<IUpdateFillGradientDetailTitleCommand>();
			if (command == null)
				return;

			((IFillParameterValue)Gradient).FillSpreadType = ((IFillParameterValue)Gradient).FillSpreadType;
			command.DetailId = DetailID;
			command.Gradient = Gradient;
			CommandSequence.Execute(command);
		}

		/// <summary>
		/// Builds insert info for the picked asset. A sub-record flagged as a media clip is
		/// referenced by its super-record and sub-ID path. Any other record is referenced by its
		/// GUID. Both use unassigned in and out times.
		/// </summary>
		void UpdateFillMedia(IDbObject dbObject, int detailID, FillSpreadTypes spreadType)
		{
			if (dbObject != null)
			{
				// Get the record and super-record MOBIDs for the asset
				DbRecord record = dbObject.Record;
				if (record == null)
					return;

				RecordInsertInfo recordInfo = null;
				SceneInsertInfo sceneInfo = null;
				// Is it a sub-record?
				if (record is DbSubRecord && ((record.StatusFlags & DbRecordStatusFlags.MediaClip) == DbRecordStatusFlags.MediaClip)) //this fill requires a track input not a scene input
				{
					DbSubRecord subRecord = (DbSubRecord)record;

					uint[] subIdPath = new uint[subRecord.SubIdPath.Length];
					// Each sub-ID is copied into a uint array, the form SceneInsertInfo takes.
					for (uint i = 0; i < (uint)subRecord.SubIdPath.Length; i++)
						subIdPath[i] = (uint)subRecord.SubIdPath[i];

					sceneInfo = new SceneInsertInfo(subRecord.SuperRecordId, subIdPath, MTime.Unassigned, MTime.Unassigned);
				}
				else
				{
					recordInfo = new RecordInsertInfo(record.Guid, MTime.Unassigned, MTime.Unassigned);
				}

				IUpdateFillImageDetailTitleCommand command = CreateTitleCommand<IUpdateFillImageDetailTitleCommand>();
				if (command == null)
					return;

				command.DetailId = detailID;
				IImageParameterValue imageInfo = Braveren.AppFramework.ClassTypeImplementingInterface.CreateInstance<IImageParameterValue>();
				imageInfo.ImageName = "Obsolete - Not Used";
				((IFillParameterValue)imageInfo).FillSpreadType = spreadType;
				command.Image = imageInfo;
				if (recordInfo != null)
					command.AddInsertInfo(recordInfo);
				else if (sceneInfo != null)
					command.AddInsertInfo(sceneInfo);
				else
					return;

				CommandSequence.Execute(command);
			}
		}

		/// <summary>
		/// Sends a numeric detail value at the current normalised time, dividing out _multiFactor
		/// (35 becomes 0.35). While the value is still changing, the command is a simulation run
		/// asynchronously; the final value is committed synchronously. If a keyframe sits at
		/// Position within 1e-4, its group ID is sent; otherwise -1 is sent.
		/// </summary>
		private void OnDoubleChanged(ValuePropertyBase sender, String propertyName)
		{
			if (propertyName != "Changing" && propertyName != "Value")
				return;

			int DetailID;
			if (!Int32.TryParse((sender as ValuePropertyDetailDouble).DetailID, out DetailID))
				return;

			// The remapped ID is written back to the sender, so later edits from the same editor
			// target the duplicated look.
			DetailID = BeforeChange(DetailID);
			(sender as ValuePropertyDetailDouble).DetailID = DetailID.ToString();

			ValuePropertyDouble valueInteger = sender as ValuePropertyDouble;
			IUpdateDetailTitleCommand command = CreateTitleCommand<IUpdateDetailTitleCommand>();
			if (command == null)
				return;
			command.ParameterName = valueInteger.ID;
			command.ParameterValue = new TitlerValue(valueInteger.Value / _multiFactor);
			if (sender.Changing)
			{
				command.Simulate = true;
			}
			else
			{
				command.Simulate = false;
			}
			command.DetailId = DetailID;
			command.Time = Position / Duration;
			command.GroupID = -1;

			ExtendedTitleParameterValueProperty property = sender.Parent as ExtendedTitleParameterValueProperty;
			if (property != null)
			{
				foreach (TitlerKeyframe k in property.Keyframes)
				{
					if (Math.Abs(k.Time - Position) < 0.0001)
					{
						command.GroupID = k.GroupID;
						break;
					}
				}
			}

			if (sender.Changing)
				CommandSequence.ExecuteAsync(command, null, null);
			else
				CommandSequence.Execute(command);
		}

		/// <summary>
		/// Returns the largest keyframe group ID anywhere in the bag, searching nested bags too, or
		/// -1 when none. GroupOrUngroup adds one to this for a fresh ID; for example, groups 0 and
		/// 3 in use give 4.
		/// </summary>
		private int GetMaxGroupIDFromBag(ValuePropertyBag bag)
		{
			int maxGroupID = -1;
			foreach (ValuePropertyBase b in bag.ValuePropertyList)
			{
				if (b is ExtendedParameterValueProperty)
				{
					ExtendedParameterValueProperty p = (ExtendedParameterValueProperty)b;
					if (p.Keyframes != null)
						foreach (Keyframe k in p.Keyframes)
						{
							maxGroupID = Math.Max(maxGroupID, k.key.GroupID);
						}
				}
				else if (b is ExtendedTitleParameterValueProperty)
				{
					ExtendedTitleParameterValueProperty p = (ExtendedTitleParameterValueProperty)b;
					if (p.Keyframes != null)
						foreach (TitlerKeyframe k in p.Keyframes)
						{
							maxGroupID = Math.Max(maxGroupID, k.GroupID);
						}
				}
				else if (b is ValuePropertyBag)
				{
					maxGroupID = Math.Max(GetMaxGroupIDFromBag(b as ValuePropertyBag), maxGroupID);
				}
			}
			return maxGroupID;
		}

		/// <summary>
		/// Resends every selected keyframe of each selected property with a new group ID: a fresh
		/// one when grouping and -1 when ungrouping. Times and values are unchanged, and all
		/// actions go out as one committed operator command. If a selected property is neither
		/// numeric nor fill, or its ID cannot be parsed, the method returns and nothing is sent.
		/// </summary>
		void GroupOrUngroup(bool isGroup, ValuePropertyBase sender)
		{
			ValuePropertyBag bag = ValuePropertyHelper.GetRootPropertyBag(sender);
			int MaxGroupID = isGroup ? GetMaxGroupIDFromBag(bag) + 1 : -1;
			List<TitlerOperatorAction> list = new List<TitlerOperatorAction>();

			foreach (ExtendedTitleParameterValueProperty p in SelectedPropertys)
			{
				TitlerKeyframeControl control = GetSelectKeyframeControl(p);
				LookSelectKeyframeItem item = SelectKeyframes.FirstOrDefault(it => it.KeyframeControl == control);

				int targetObjectId = 0;
				string paramName = string.Empty;
				ValuePropertyDetailDouble detailDouble = p.ValueProperty as ValuePropertyDetailDouble;
				if (detailDouble != null)
				{
					if (!Int32.TryParse(detailDouble.DetailID, out targetObjectId))
						return;
					paramName = detailDouble.ID;
				}
				else
				{
					ValuePropertyFill valueFill = p.ValueProperty as ValuePropertyFill;
					if (valueFill != null)
					{
						if (!Int32.TryParse(valueFill.Hint, out targetObjectId))
							return;
						paramName = OperatorIDs.TitleLookFillParamName_Color;
					}
					else
						return;
				}

				foreach (TitlerKeyframe k in p.Keyframes)
				{
					if (item.SelectTimes.Contains(k.Time))
					{
						TitlerOperatorAction action;
						action = new TitlerOperatorAction();
						action.ParameterName = paramName;
						action.TargetObjectID = targetObjectId;
						action.Type = TitlerOperatorActionType.SetValue;
						// Keyframe times are normalised by Duration, like every operator action in
						// this class.
						action.Time = k.Time / Duration;
						action.Value = k.Value;
						action.GroupID = MaxGroupID;
						list.Add(action);
					}
				}
			}
			OnTitlerEffectParametersChanged(list.ToArray(), true);

			// The group selection becomes just the new group, or empty after ungrouping.
			if (isGroup)
				SelectKeyframeGroups = new List<int> { MaxGroupID };
			else
				SelectKeyframeGroups = new List<int> { };
		}

		/// <summary>
		/// Resends this property's keyframes that are still flagged IsPasteStage with the flag set
		/// to the given value, keeping their time, value and group ID.
		/// </summary>
		void ModifyKeyframeIsPasteStage(ValuePropertyBase sender, bool isPasteStage)
		{
			ExtendedTitleParameterValueProperty property = sender as ExtendedTitleParameterValueProperty;
			if (property == null)
				return;
			List<TitlerOperatorAction> list = new List<TitlerOperatorAction>();
			TitlerKeyframeControl control = GetSelectKeyframeControl(property);

			int targetObjectId = 0;
			string paramName = string.Empty;
			ValuePropertyDetailDouble detailDouble = property.ValueProperty as ValuePropertyDetailDouble;
			if (detailDouble != null)
			{
				if (!Int32.TryParse(detailDouble.DetailID, out targetObjectId))
					return;
				paramName = detailDouble.ID;
			}
			else
			{
				ValuePropertyFill valueFill = property.ValueProperty as ValuePropertyFill;
				if (valueFill != null)
				{
					if (!Int32.TryParse(valueFill.Hint, out targetObjectId))
						return;
					paramName = OperatorIDs.TitleLookFillParamName_Color;
				}
				else
					return;
			}

			foreach (TitlerKeyframe k in property.Keyframes)
			{
				if (k.IsPasteStage)
				{
					TitlerOperatorAction action;
					action = new TitlerOperatorAction();
					action.ParameterName = paramName;
					action.TargetObjectID = targetObjectId;
					action.Type = TitlerOperatorActionType.SetValue;
					action.Time = k.Time / Duration;
					action.Value = k.Value;
					action.GroupID = k.GroupID;
					action.IsPasteStage = isPasteStage;
					list.Add(action);
				}
			}
			OnTitlerEffectParametersChanged(list.ToArray(), true);
		}

		/// <summary>
		/// Support drag keyframes on timeline
		/// </summary>
		void OnExtendedTitlerChangeEvent(ValuePropertyBase sender, String propertyName)
		{
			// Everything is ignored while IsUpdate is set, so values pushed in by SetOrUpdateBag
			// are not echoed back.
			if (_isUpdate)
				return;
			// Live "Changing" notices are simulated only for inner numeric editors; wrapper
			// notices and anything during a keyframe drag are ignored.
			if (propertyName == "Changing")
			{
				if (sender is ExtendedTitleParameterValueProperty)
					return;
				if (_isDragKeyframe)
					return;
				if (sender is ValuePropertyDetailDouble)
					OnDoubleChanged(sender, propertyName);
			}
			else if (propertyName == "Value")
			{
				// A committed value clears the keyframe selection and records the edit before
				// sending; during a drag nothing is sent.
				ClearKeyframeSelect();
				SetNeedSelectChangedKeyframe(sender);
				if (_isDragKeyframe)
					return;

				if (sender is ValuePropertyDetailDouble)
					OnDoubleChanged(sender, propertyName);
				else if (sender is ExtendedTitleParameterValueProperty)
				{
					ExtendedTitleParameterValueProperty p = sender as ExtendedTitleParameterValueProperty;
					if (p.IsDragingKeyframe)
						return;
					if (p.ValueProperty is ValuePropertyDetailDouble)
						OnDoubleChanged(p.ValueProperty, propertyName);
				}
			}
			else if (propertyName == "KeyframesEnabled")
			{
				// Turns keyframing on or off for one parameter of the detail, at the current
				// normalised time.
				if (sender is ExtendedTitleParameterValueProperty)
				{
					int detailID = 0;
					string paramName = string.Empty;
					ExtendedTitleParameterValueProperty property = sender as ExtendedTitleParameterValueProperty;
					ValuePropertyDetailDouble detailDouble = property.ValueProperty as ValuePropertyDetailDouble;
					if (detailDouble != null)
					{
						if (!Int32.TryParse(detailDouble.DetailID, out detailID))
							return;
						paramName = detailDouble.ID;
					}
					else
					{
						ValuePropertyFill valueFill = property.ValueProperty as ValuePropertyFill;
						if (valueFill != null)
						{
							if (!Int32.TryParse(valueFill.Hint, out detailID))
								return;
							paramName = OperatorIDs.TitleLookFillParamName_Color;
						}
					}
					detailID = BeforeChange(detailID);

					var command = CreateTitleCommand<IDetailSetKeyframeEnabledCommand>();
					if (command == null)
						return;
					command.ParameterName = paramName;
					command.IsKeyframeEnable = property.KeyframesEnabled;
					command.DetailId = detailID;
					command.Time = Position / Duration;
					CommandSequence.Execute(command);
				}
			}
			else if (propertyName == "Position")
			{
				// A playhead move inside a wrapper moves the model's Position, which refreshes
				// every row.
				if (sender is ExtendedTitleParameterValueProperty)
				{
					ExtendedTitleParameterValueProperty p = sender as ExtendedTitleParameterValueProperty;
					Position = p.Position;
				}
			}
			else if (propertyName == "ToggleKeyframe")
			{
				if (sender is ExtendedTitleParameterValueProperty)
				{
					ClearKeyframeSelect();
					DealToggleKeyframe(sender);
					SetNeedSelectChangedKeyframe(sender);
				}
			}
			else if (propertyName == "DeleteKeyframe")
			{
				if (sender is ExtendedTitleParameterValueProperty)
				{
					DeleteKeyframe(sender);
				}
			}
			else if (propertyName == "CopyKeyframe")
			{
				if (sender is ExtendedTitleParameterValueProperty)
				{
					CopyKeyframe((ExtendedTitleParameterValueProperty)sender);
				}
			}
			else if (propertyName == "PasteKeyframe" || propertyName == "PasteBlankKeyframe")
			{
				if (sender is ExtendedTitleParameterValueProperty)
				{
					ClearKeyframeSelect();
					PasteKeyframe((ExtendedTitleParameterValueProperty)sender, propertyName == "PasteBlankKeyframe");
				}
			}
			else if (propertyName == "CanPasteKeyframe")
			{
				if (sender is ExtendedTitleParameterValueProperty)
				{
					(sender as ExtendedTitleParameterValueProperty).CanPasteKeyframe = CanPasteKeyframe(sender as ExtendedTitleParameterValueProperty);
				}
			}
			else if (propertyName == "GroupSelectedKeyframes" || propertyName == "UnGroupSelectedKeyframes")
			{
				GroupOrUngroup(propertyName == "GroupSelectedKeyframes", sender);
			}
			else if (propertyName == "DragKeyframeDelta" || propertyName == "EndDragKeyframe")
			{
				// A drag reports DragKeyframeDelta repeatedly and then EndDragKeyframe. Deltas
				// only set the drag flag, which holds off RefreshProperty and value sends. The end
				// clears the flag and sends move actions for all dragged keyframes, committed
				// unless the property is still changing.
				if (sender is ExtendedTitleParameterValueProperty)
				{
					if (propertyName == "EndDragKeyframe")
						_isDragKeyframe = false;
					else
						_isDragKeyframe = true;
					if (propertyName == "DragKeyframeDelta")
						return;
					ExtendedTitleParameterValueProperty property = (ExtendedTitleParameterValueProperty)sender;
					object parameter;
					DealDragKeyframe(propertyName, property, out parameter);
					if (parameter is TitlerOperatorAction[] && (parameter as TitlerOperatorAction[]).Length != 0)
						OnTitlerEffectParametersChanged((TitlerOperatorAction[])parameter, !property.Changing);
				}
			}
			else if (propertyName == "IsPasteStage")
			{
				// Only leaving paste stage is handled; entering it sends nothing.
				if (!(sender as ExtendedTitleParameterValueProperty).IsPasteStage)
				{
					ModifyKeyframeIsPasteStage(sender, false);
				}
			}

		}
		/// <summary>
		/// A committed change runs synchronously; an uncommitted one is marked as a simulation and
		/// runs asynchronously.
		/// </summary>
		void OnTitlerEffectParametersChanged(TitlerOperatorAction[] actions, bool bCommit)
		{
			ITitlerOperatorCommand command = CreateTitleCommand<ITitlerOperatorCommand>();
			if (command == null)
				return;
			command.Actions = actions;
			command.Simulate = !bCommit;
			if (bCommit)
				CommandSequence.Execute(command);
			else
				CommandSequence.ExecuteAsync(command, null, null);
		}

		public void SyncDisplayKeyframe(double shift, object p, double lockTime, double recIn)
		{
			if (SyncDisplayKeyframeEvent != null)
				SyncDisplayKeyframeEvent(shift, p, lockTime, recIn);
		}

		/// <summary>
		/// Deselects keyframes in every tracked control: it clears each wrapper's selection and
		/// paste stage, unselects its buttons, and repaints only controls that had a selected
		/// button. It then empties SelectKeyframes and raises RefreshKeyframeStatus.
		/// </summary>
		public void ClearKeyframeSelect()
		{
			if (SelectKeyframeControls == null)
				return;
			foreach (TitlerKeyframeControl control in SelectKeyframeControls)
			{
				var ValueProperty = control.DataContext as ExtendedTitleParameterValueProperty;
				if (ValueProperty != null)
				{
					ValueProperty.UnSelectAll();
					ValueProperty.IsPasteStage = false;
					bool bNeedRefresh = false;
					for (int i = 0; i < control.TimelinePanel.Children.Count; i++)
					{
						TitlerKeyframeButton button = GetBtnFromTimelinePanel(control.TimelinePanel, i);
						if (button != null && button.IsSelected)
						{
							bNeedRefresh = true;
							button.IsSelected = false;
						}
					}
					if (bNeedRefresh)
					{
						control.InvalidateVisual();
					}
				}
			}
			SelectKeyframes.Clear();
			OnPropertyChanged("RefreshKeyframeStatus");
		}

		/// <summary>
		/// Records the playhead and property of the edit just made, for the view to reselect the
		/// resulting keyframe.
		/// </summary>
		public void SetNeedSelectChangedKeyframe(ValuePropertyBase sender)
		{
			LastChangedPosition = Position;
			LastChangedValueProperty = sender;
			NeedSelectChangedKeyframe = true;
		}

		/// <summary>
		/// False when any selected keyframe is at time 0, so the start keyframe is not deleted;
		/// true for an empty selection.
		/// </summary>
		public bool CanDeleteSelectedKeyframe
		{
			get
			{
				foreach (LookSelectKeyframeItem selectKeyframeItem in SelectKeyframes)
				{
					foreach (double time in selectKeyframeItem.SelectTimes)
					{
						if (time == 0.0d)
							return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Collects move actions for the dragged property first, then for every other property in
		/// the drag's selection, all shifted by the same ShiftTime.
		/// </summary>
		private void DealDragKeyframe(string propertyName, ExtendedTitleParameterValueProperty property, out object actions)
		{
			actions = null;

			List<TitlerOperatorAction> actionList = new List<TitlerOperatorAction>();

			object parameter;
			DealDragKeyframe_Internel(property, property, out parameter);
			if (parameter is TitlerOperatorAction[])
				actionList.AddRange((TitlerOperatorAction[])parameter);

			if (property.DragParameter.SelectProperty == null)
			{
				actions = actionList.ToArray();
				return;
			}

			foreach (ExtendedTitleParameterValueProperty item in property.DragParameter.SelectProperty)
			{
				if (item != property)
				{
					parameter = null;
					DealDragKeyframe_Internel(property, item, out parameter);
					if (parameter is TitlerOperatorAction[])
						actionList.AddRange((TitlerOperatorAction[])parameter);
				}
			}

			actions = actionList.ToArray();
		}
		/// <summary>
		/// Returns null instead of an empty array when no keyframe is to be moved.
		/// </summary>
		public void DealDragKeyframe_Internel(ExtendedTitleParameterValueProperty item, ExtendedTitleParameterValueProperty curItem, out object actions)
		{
			actions = null;

			List<TitlerOperatorAction> actionList = new List<TitlerOperatorAction>();
			GetDealDragKeyframeActions(item, curItem, ref actionList);
			if (actionList.Count != 0)
				actions = actionList.ToArray();
		}
		/// <summary>
		/// Finds the tracked control bound to the wrapper, or null.
		/// </summary>
		TitlerKeyframeControl GetSelectKeyframeControl(ExtendedTitleParameterValueProperty epv)
		{
			if (SelectKeyframeControls == null)
				return null;
			foreach (TitlerKeyframeControl control in SelectKeyframeControls)
			{
				ExtendedTitleParameterValueProperty vp = control.DataContext as ExtendedTitleParameterValueProperty;
				if (vp == epv)
				{
					return control;
				}
			}
			return null;
		}
		/// <summary>
		/// Builds one MoveKeyframe action for curItem. Its indexes come from DragKeyIndexs plus any
		/// keyframe matching a selected time within 1e-4, without duplicates. The shift is
		/// normalised by Duration: ShiftTime 0.5 in a 10.0 title moves keys by 0.05. Matching
		/// selected times are advanced by ShiftTime, so the selection follows the moved keyframes.
		/// </summary>
		private void GetDealDragKeyframeActions(ExtendedTitleParameterValueProperty item, ExtendedTitleParameterValueProperty curItem, ref List<TitlerOperatorAction> actionList)
		{
			int targetObjectId = 0;
			string paramName = string.Empty;
			ValuePropertyDetailDouble detailDouble = curItem.ValueProperty as ValuePropertyDetailDouble;
			if (detailDouble != null)
			{
				if (!Int32.TryParse(detailDouble.DetailID, out targetObjectId))
					return;
				paramName = detailDouble.ID;
			}
			else
			{
				ValuePropertyFill valueFill = curItem.ValueProperty as ValuePropertyFill;
				if (valueFill != null)
				{
					if (!Int32.TryParse(valueFill.Hint, out targetObjectId))
						return;
					paramName = OperatorIDs.TitleLookFillParamName_Color;
				}
				else
					return;
			}
			targetObjectId = BeforeChange(targetObjectId);

			double deltaTime = item.DragParameter.ShiftTime / Duration;

			TitlerOperatorAction action;
			action = new TitlerOperatorAction();
			List<int> indexs = new List<int>();

			if (curItem.DragKeyIndexs != null && curItem.DragKeyIndexs.Count > 0)
			{
				foreach (var index in curItem.DragKeyIndexs)
				{
					if (!indexs.Contains(index))
					{
						indexs.Add(index);
					}
				}
			}

			TitlerKeyframeControl control = GetSelectKeyframeControl(curItem);
			LookSelectKeyframeItem selectItem = SelectKeyframes.FirstOrDefault(it => it.KeyframeControl == control);

			if (selectItem != null && selectItem.SelectTimes != null)
			{
				for (int i = 0; i < selectItem.SelectTimes.Count; i++)
				{
					double time = selectItem.SelectTimes[i];
					int keyframeIndex = curItem.Keyframes.FindIndex(it => Math.Abs(it.Time - time) < 0.0001);
					if (keyframeIndex >= 0)
					{
						if (!indexs.Contains(keyframeIndex))
						{
							indexs.Add(keyframeIndex);
						}
						selectItem.SelectTimes[i] = time + item.DragParameter.ShiftTime;
					}
				}
			}

			if (indexs.Count > 0)
			{
				action = new TitlerOperatorAction();
				action.Type = TitlerOperatorActionType.MoveKeyframe;
				action.TargetObjectID = targetObjectId;
				action.ParameterName = paramName;
				action.MoveKeyframeIndexs = indexs.ToArray();
				action.MoveShiftTime = deltaTime;
				actionList.Add(action);
			}
		}

		/// <summary>
		/// Parses clipboard text written by CopyKeyframe: a root element with CopyTime and IsCut
		/// attributes, holding Parameter elements with Keyframe children that carry Time, Value and
		/// GroupID. Returns false for empty or non-XML text, missing attributes or an unparsable
		/// value. Returns true only when at least one parameter was read. XmlResolver is null, so
		/// external resources are not resolved.
		/// </summary>
		private bool GetPropFromClipboard(out Dictionary<string, List<TitlerKeyframe>> dictionary, out double copytime, out bool isCut)
		{
			dictionary = null;
			copytime = double.NaN;
			isCut = false;

			string text = ClipboardWrapper.GetText();
			if (string.IsNullOrEmpty(text))
				return false;
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			try
			{
				// Invalid XML is swallowed here; the empty document then fails the DocumentElement
				// check.
				doc.LoadXml(text);
			}
			catch (System.Xml.XmlException)
			{
			}
			if (doc.DocumentElement == null)
				return false;
			if (!doc.DocumentElement.HasAttribute("CopyTime") || !doc.DocumentElement.HasAttribute("IsCut"))
				return false;
			copytime = Double.Parse(doc.DocumentElement.GetAttribute("CopyTime"));
			isCut = Boolean.Parse(doc.DocumentElement.GetAttribute("IsCut"));
			foreach (XmlElement param in doc.DocumentElement)
			{
				if (!param.HasAttribute("ParameterName"))
					return false;
				List<TitlerKeyframe> keyframesArray = new List<TitlerKeyframe>();
				foreach (XmlElement k in param)
				{
					if (!k.HasAttribute("Time") || !k.HasAttribute("Value"))
						return false;
					TitlerKeyframe key = new TitlerKeyframe();
					key.Time = Double.Parse(k.GetAttribute("Time"));
					key.GroupID = Int32.Parse(k.GetAttribute("GroupID"));
					if (!TitlerValue.TryParse(k.GetAttribute("Value"), ref key.Value))
						return false;
					keyframesArray.Add(key);
				}
				if (dictionary == null)
					dictionary = new Dictionary<string, List<TitlerKeyframe>>();
				dictionary.Add(param.GetAttribute("ParameterName"), keyframesArray);
			}
			return dictionary != null;
		}

		/// <summary>
		/// Allows pasting only if the clipboard holds keyframes for this property's parameter. In
		/// addition, for every sibling in the same bag that the clipboard also covers, each pasted
		/// key must land within 0..Duration where no keyframe exists; for a cut, the source key
		/// must still exist. Times are shifted so the earliest copied key lands at Position: keys
		/// at 2.0 and 2.5 with CopyTime 2.0, pasted at 4.0, land at 4.0 and 4.5.
		/// </summary>
		private bool CanPasteKeyframe(ExtendedTitleParameterValueProperty item)
		{
			int detailID = 0;
			string paramName = string.Empty;

			ValuePropertyDetailDouble detailDouble = item.ValueProperty as ValuePropertyDetailDouble;
			if (detailDouble != null)
			{
				if (!Int32.TryParse(detailDouble.DetailID, out detailID))
					return false;
				paramName = detailDouble.ID;
			}
			else
			{
				ValuePropertyFill valueFill = item.ValueProperty as ValuePropertyFill;
				if (valueFill != null)
				{
					if (!Int32.TryParse(valueFill.Hint, out detailID))
						return false;
					paramName = OperatorIDs.TitleLookFillParamName_Color;
				}
				else
					return false;
			}

			Dictionary<string, List<TitlerKeyframe>> dic;
			double copytime = 1; bool isCut;
			if (!GetPropFromClipboard(out dic, out copytime, out isCut))
				return false;

			if (!dic.ContainsKey(paramName))
				return false;
			ValuePropertyBag bag = item.Parent as ValuePropertyBag;
			if (bag == null)
				return false;

			for (int i = 0; i < bag.ValuePropertyList.Count; i++)
			{
				ExtendedTitleParameterValueProperty vp = bag.ValuePropertyList[i] as ExtendedTitleParameterValueProperty;
				if (vp != null)
				{
					detailDouble = vp.ValueProperty as ValuePropertyDetailDouble;
					if (detailDouble != null)
					{
						if (!Int32.TryParse(detailDouble.DetailID, out detailID))
							return false;
						paramName = detailDouble.ID;
					}
					else
					{
						ValuePropertyFill valueFill = vp.ValueProperty as ValuePropertyFill;
						if (valueFill != null)
						{
							if (!Int32.TryParse(valueFill.Hint, out detailID))
								return false;
							paramName = OperatorIDs.TitleLookFillParamName_Color;
						}
						else
							return false;
					}

					if (dic.ContainsKey(paramName))
					{
						foreach (TitlerKeyframe keyframe in dic[paramName])
						{
							double newTime = this.Position + keyframe.Time - copytime;
							//Find Same time with position
							if (vp.Keyframes.FindIndex(it => Math.Abs(it.Time - newTime) < 0.0001) >= 0
								|| newTime < 0.0 || newTime > Duration)
								return false;
							if (isCut && vp.Keyframes.FindIndex(it => Math.Abs(it.Time - keyframe.Time) < 0.0001) < 0)
								return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Puts the whole bag into paste stage, then sends one committed command covering every
		/// copied parameter. For a cut, a RemoveKeyframe at the original time precedes each
		/// SetValue at the shifted time. A blank paste uses the property's default value. A cut
		/// keeps the copied group IDs, while a copy sends -1. All actions target the clicked
		/// property's detail.
		/// </summary>
		private void PasteKeyframe(ExtendedTitleParameterValueProperty item, bool isPasteBlank)
		{
			int detailID = 0;
			string paramName = string.Empty;

			ValuePropertyHelper.ModifyPropertyIsPasteStage(ValuePropertyHelper.GetRootPropertyBag(item), true);

			ValuePropertyDetailDouble detailDouble = item.ValueProperty as ValuePropertyDetailDouble;
			if (detailDouble != null)
			{
				if (!Int32.TryParse(detailDouble.DetailID, out detailID))
					return;
				paramName = detailDouble.ID;
			}
			else
			{
				ValuePropertyFill valueFill = item.ValueProperty as ValuePropertyFill;
				if (valueFill != null)
				{
					if (!Int32.TryParse(valueFill.Hint, out detailID))
						return;
					paramName = OperatorIDs.TitleLookFillParamName_Color;
				}
				else
					return;
			}

			Dictionary<string, List<TitlerKeyframe>> dic;
			double copytime; bool isCut;
			if (!GetPropFromClipboard(out dic, out copytime, out isCut))
				return;

			if (!dic.ContainsKey(paramName))
				return;

			List<TitlerOperatorAction> actionList = new List<TitlerOperatorAction>();

			foreach (var kvp in dic)
			{
				foreach (TitlerKeyframe keyframe in kvp.Value)
				{
					//Cut command must be placed before set keyframe commmand
					//after "Set keyframe", the original keyframe will have New keyframe in the same time
					if (isCut)
					{
						TitlerOperatorAction cutOperate;
						cutOperate = new TitlerOperatorAction();
						cutOperate.ParameterName = kvp.Key;
						cutOperate.TargetObjectID = detailID;
						cutOperate.Type = TitlerOperatorActionType.RemoveKeyframe;
						cutOperate.Time = keyframe.Time / Duration;
						actionList.Add(cutOperate);
					}

					TitlerOperatorAction action;
					action = new TitlerOperatorAction();
					action.ParameterName = kvp.Key;
					action.TargetObjectID = detailID;
					action.Type = TitlerOperatorActionType.SetValue;
					action.Time = (Position + keyframe.Time - copytime)/ Duration;
					action.Value = isPasteBlank ? (TitlerValue)item.DefalutValue : keyframe.Value;
					action.GroupID = isCut ? keyframe.GroupID : -1;
					action.IsPasteStage = true;
					actionList.Add(action);

				}
			}
			OnTitlerEffectParametersChanged(actionList.ToArray(), true);
			// The pasted keyframes are not selected afterwards.
			SelectKeyframes.Clear();
		}

		/// <summary>
		/// Writes keyframes to the clipboard as the XML that GetPropFromClipboard reads. If this
		/// property's selected keyframe is among the selected buttons, every selected keyframe of
		/// every selected property is copied; otherwise only keys at this property's Position are
		/// copied. CopyTime is the earliest copied time, which serves as the paste anchor, and
		/// stays positive infinity when nothing was copied. IsCut comes from the property.
		/// </summary>
		private void CopyKeyframe(ExtendedTitleParameterValueProperty item)
		{
			XmlDocument doc = new XmlDocument();
			bool isKeyframeSelect = IsKeyframeSelect(item);
			XmlElement curPropElement = doc.CreateElement("Root");
			MTime minCopyTime = (MTime)Double.PositiveInfinity;

			if (isKeyframeSelect)
			{
				foreach (ExtendedTitleParameterValueProperty p in SelectedPropertys)
				{
					string paramName = string.Empty;
					ValuePropertyDetailDouble detailDouble = p.ValueProperty as ValuePropertyDetailDouble;
					if (detailDouble != null)
					{
						paramName = detailDouble.ID;
					}
					else
						if (p.ValueProperty is ValuePropertyFill)
						{
							paramName = OperatorIDs.TitleLookFillParamName_Color;
						}
						else
						{
							continue;
						}

					XmlElement parameter = doc.CreateElement("Parameter");
					parameter.SetAttribute("ParameterName", paramName);

					TitlerKeyframeControl control = GetSelectKeyframeControl(p);
					LookSelectKeyframeItem selectItem = SelectKeyframes.FirstOrDefault(it => it.KeyframeControl == control);

					foreach (TitlerKeyframe k in p.Keyframes)
					{
						if (selectItem != null && selectItem.SelectTimes.Contains(k.Time))
						{
							XmlElement keyframeElement = doc.CreateElement("Keyframe");
							keyframeElement.SetAttribute("Time", k.Time.ToString());
							keyframeElement.SetAttribute("Value", k.Value.Value.ToString());
							keyframeElement.SetAttribute("GroupID", k.GroupID.ToString());
							parameter.AppendChild(keyframeElement);

							minCopyTime = (MTime)Math.Min((double)minCopyTime, k.Time);
						}
					}

					curPropElement.AppendChild(parameter);
				}
			}
			else
			{
				string paramName = string.Empty;
				ValuePropertyDetailDouble detailDouble = item.ValueProperty as ValuePropertyDetailDouble;
				if (detailDouble != null)
				{
					paramName = detailDouble.ID;
				}
				else
					if (item.ValueProperty is ValuePropertyFill)
					{
						paramName = OperatorIDs.TitleLookFillParamName_Color;
					}
					else
					{
						return;
					}

				XmlElement parameter = doc.CreateElement("Parameter");
				parameter.SetAttribute("ParameterName", paramName);

				foreach (TitlerKeyframe k in item.Keyframes)
				{
					if (Math.Abs(item.Position - k.Time) < 0.0001)
					{
						XmlElement keyframeElement = doc.CreateElement("Keyframe");
						keyframeElement.SetAttribute("Value", k.Value.Value.ToString());
						keyframeElement.SetAttribute("Time", k.Time.ToString());
						keyframeElement.SetAttribute("GroupID", k.GroupID.ToString());
						parameter.AppendChild(keyframeElement);

						minCopyTime = (MTime)Math.Min((double)minCopyTime, k.Time);
					}
				}

				curPropElement.AppendChild(parameter);
			}
			doc.AppendChild(curPropElement);

			doc.DocumentElement.SetAttribute("CopyTime", minCopyTime.ToString());
			doc.DocumentElement.SetAttribute("IsCut", item.IsCut.ToString());

			ClipboardWrapper.SetText(doc.DocumentElement.OuterXml);
		}

		/// <summary>
		/// True when the property is among SelectedPropertys and the button at that keyframe index
		/// in its control is selected.
		/// </summary>
		private bool IsKeyframeSelect(ExtendedTitleParameterValueProperty item, int index)
		{

			bool ret = false;
			if (item != null
				&& SelectedPropertys != null
				&& SelectedPropertys.Contains(item)
				&& item.Keyframes != null
				&& item.Keyframes.Count > index
				)
			{
				TitlerKeyframeControl control = GetSelectKeyframeControl(item);

				if (control != null && control.TimelinePanel.Children.Count > index)
				{
					TimelineItem ti = control.TimelinePanel.Children[index] as TimelineItem;
					TitlerKeyframeButton button = ti == null ? null : ti.Content as TitlerKeyframeButton;

					ret = (button != null && button.IsSelected);
				}
			}
			return ret;
		}

		/// <summary>
		/// Resolves the property's own SelectedKeyframe to an index; false when it has none or the
		/// property is not selected.
		/// </summary>
		private bool IsKeyframeSelect(ExtendedTitleParameterValueProperty item)
		{
			bool ret = false;
			if (item != null
				&& SelectedPropertys != null
				&& SelectedPropertys.Contains(item)
				&& item.SelectedKeyframe is TitlerKeyframe)
			{
				int index = item.Keyframes.IndexOf((TitlerKeyframe)item.SelectedKeyframe);
				return IsKeyframeSelect(item, index);
			}
			return ret;
		}

		/// <summary>
		/// Returns the detail ID from a numeric property's DetailID or a fill's Hint, or -1 when
		/// neither parses.
		/// </summary>
		private int GetDetailIDFromProperty(ExtendedTitleParameterValueProperty property)
		{
			ValuePropertyDetailDouble detailDouble = property.ValueProperty as ValuePropertyDetailDouble;
			if (detailDouble != null)
			{
				int detailID;
				if (Int32.TryParse(detailDouble.DetailID, out detailID))
					return detailID;
			}
			else
			{
				ValuePropertyFill valueFill = property.ValueProperty as ValuePropertyFill;
				int detailID;
				if (valueFill != null && Int32.TryParse(valueFill.Hint, out detailID))

					return detailID;
			}
			return -1;
		}

		/// <summary>
		/// Numeric parameters use their own ID, and fills use the fixed color parameter name;
		/// otherwise the result is empty.
		/// </summary>
		private string GetParamNameFromProperty(ExtendedTitleParameterValueProperty property)
		{
			ValuePropertyDetailDouble detailDouble = property.ValueProperty as ValuePropertyDetailDouble;
			if (detailDouble != null)
				return detailDouble.ID;
			if (property.ValueProperty is ValuePropertyFill)
				return OperatorIDs.TitleLookFillParamName_Color;
			return string.Empty;
		}

		/// <summary>
		/// With no selected keyframe, removes the keyframe at the frame-aligned playhead on this
		/// property. Otherwise removes each selected sub-item of every selected property. The
		/// selection is cleared before the single committed command is sent.
		/// </summary>
		private void DeleteKeyframe(ValuePropertyBase sender)
		{
			List<TitlerOperatorAction> actionList = new List<TitlerOperatorAction>();
			ExtendedTitleParameterValueProperty item = sender as ExtendedTitleParameterValueProperty;
			if (!IsKeyframeSelect(item) && !item.IsHasKeyframeSelected())
			{
				TitlerOperatorAction action;
				action = new TitlerOperatorAction();
				action.ParameterName = GetParamNameFromProperty(item);
				action.TargetObjectID = GetDetailIDFromProperty(item);
				action.Type = TitlerOperatorActionType.RemoveKeyframe;
				// Position is re-aligned to the frame length before normalising, e.g. 2.0 in an
				// 8.0 title is sent as 0.25.
				double time = (double)new MTime(Position).Align(FrameLength);
				action.Time = time / Duration;
				actionList.Add(action);
			}
			else
			{
				foreach (ExtendedTitleParameterValueProperty p in SelectedPropertys)
				{
					foreach (int index in p.SelectedSubItem)
					{
						TitlerOperatorAction action;
						action = new TitlerOperatorAction();
						action.ParameterName = GetParamNameFromProperty(p);
						action.TargetObjectID = GetDetailIDFromProperty(p);
						action.Type = TitlerOperatorActionType.RemoveKeyframe;
						action.Time = p.Keyframes[index].Time / Duration;
						actionList.Add(action);
					}
				}
			}
			ClearKeyframeSelect();
			OnTitlerEffectParametersChanged(actionList.ToArray(), true);
		}

		/// <summary>
		/// Works at the frame-aligned playhead. If the property reports no SelectedKeyframe, the
		/// value interpolated from its keyframes at that time is set there. If its selected
		/// keyframe is among the selected buttons, every selected keyframe time is removed in one
		/// command. Otherwise only that keyframe is deleted.
		/// </summary>
		private void DealToggleKeyframe(ValuePropertyBase sender)
		{
			ExtendedTitleParameterValueProperty item = sender as ExtendedTitleParameterValueProperty;
			int detailID = 0;
			string paramName = string.Empty;

			TitlerValue value = null;
			MTime currentTime = new MTime(Position);
			double time = (double)currentTime.Align(FrameLength);

			ValuePropertyDetailDouble detailDouble = item.ValueProperty as ValuePropertyDetailDouble;
			if (detailDouble != null)
			{
				if (!Int32.TryParse(detailDouble.DetailID, out detailID))
					return;
				paramName = detailDouble.ID;
				value = new TitlerValue(TitlerHelper.InterpolatePositions_Keyframes<double>(item.Keyframes, time));
			}
			else
			{
				ValuePropertyFill valueFill = item.ValueProperty as ValuePropertyFill;
				if (valueFill != null)
				{
					if (!Int32.TryParse(valueFill.Hint, out detailID))
						return;
					paramName = OperatorIDs.TitleLookFillParamName_Color;
					value = new TitlerValue(TitlerHelper.InterpolatePositions_Keyframes<TitlerColor>(item.Keyframes, time));
				}
				else
					return;
			}

			if (item.SelectedKeyframe == null)
			{
				detailID = BeforeChange(detailID);
				var command = CreateTitleCommand<IUpdateDetailTitleCommand>();
				if (command == null)
					return;
				command.ParameterName = paramName;
				command.ParameterValue = value;
				command.DetailId = detailID;
				command.Time = time / Duration;
				command.GroupID = -1;
				CommandSequence.Execute(command);
			}
			else
			{
				if (IsKeyframeSelect(item))
				{
					List<TitlerOperatorAction> list = new List<TitlerOperatorAction>();
					TitlerOperatorAction action;
					action = new TitlerOperatorAction();
					action.Type = TitlerOperatorActionType.RemoveKeyframe;
					foreach (ExtendedTitleParameterValueProperty p in SelectedPropertys)
					{
						detailDouble = p.ValueProperty as ValuePropertyDetailDouble;
						if (detailDouble != null)
						{
							if (!Int32.TryParse(detailDouble.DetailID, out detailID))
								return;
							paramName = detailDouble.ID;
						}
						else
						{
							ValuePropertyFill valueFill = p.ValueProperty as ValuePropertyFill;
							if (valueFill != null)
							{
								if (!Int32.TryParse(valueFill.Hint, out detailID))
									return;
								paramName = OperatorIDs.TitleLookFillParamName_Color;
							}
							else
								return;
						}
						detailID = BeforeChange(detailID);

						TitlerKeyframeControl control = GetSelectKeyframeControl(p);
						LookSelectKeyframeItem selectItem = SelectKeyframes.FirstOrDefault(it => it.KeyframeControl == control);
						if (selectItem != null && selectItem.SelectTimes != null)
						{
							for (int i = 0; i < selectItem.SelectTimes.Count; i++)
							{
								time = selectItem.SelectTimes[i];
								action.ParameterName = paramName;
								action.TargetObjectID = detailID;
								action.Time = time / Duration;
								list.Add(action);
							}
						}
					}
					OnTitlerEffectParametersChanged(list.ToArray(), true);
					SelectKeyframes.Clear();
				}
				else
				{
					detailID = BeforeChange(detailID);

					var delCommand = CreateTitleCommand<IDetailDeleteKeyframeCommand>();
					if (delCommand == null)
						return;
					delCommand.ParameterName = paramName;
					delCommand.DetailId = detailID;
					delCommand.Time = ((TitlerKeyframe)item.SelectedKeyframe).Time / Duration;
					CommandSequence.Execute(delCommand);
				}
			}
		}

		/// <summary>
		/// False only when media clips in text-layer fills are not enabled as a feature and the
		/// selection contains a text object.
		/// </summary>
		bool EnableMediaDrop(int detailID)
		{
			if (!PublicInterface.Get<IPixieHandler>().IsFeatureEnabled(PixieFeatureenum.EnableMediaClipInFillDetailsOfTextLayers))
				if (DoesSelectionIncludeTextLayerObject())
					return false;
			return true;
		}

		/// <summary>
		/// Scans the whole selection and stops at the first text object; false without an adapter.
		/// </summary>
		private bool DoesSelectionIncludeTextLayerObject()
		{
			if (Adapter == null)
				return false;

			for (uint i = 0; i < Adapter.Titler.GetSelectedObjectCount(); i++)
			{
				int objectID = Adapter.Titler.GetSelectedObject(i);
				if (Adapter.Titler.GetObjectType(objectID) == TitlerObjectTypes.Text)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Replaces only the first keyword kind found, checked in the order Face, Edge, Shadow,
		/// with its localized string; "Edge 2" becomes the translated Edge followed by " 2". The
		/// match is case-sensitive, unlike the case-insensitive type detection used when rows are
		/// built.
		/// </summary>
		private string TranslateDetailname(string detailName)
		{
			string Face = StringTranslator.GetString("TitleEditor.DetailName.Face");
			string Edge = StringTranslator.GetString("TitleEditor.DetailName.Edge");
			string Shadow = StringTranslator.GetString("TitleEditor.DetailName.Shadow");
			string translatedDetailName;
			if (detailName.Contains("Face"))
				translatedDetailName = detailName.Replace("Face", Face);
			else if (detailName.Contains("Edge"))
				translatedDetailName = detailName.Replace("Edge", Edge);
			else if (detailName.Contains("Shadow"))
				translatedDetailName = detailName.Replace("Shadow", Shadow);
			else
				translatedDetailName = detailName;

			return translatedDetailName;
		}

		/// <summary>
		/// Looks up a localized label under the "__AUTO__" prefix plus the titler parameter name.
		/// </summary>
		string TranslateDetailParameterName(string paramName)
		{
			return StringTranslator.GetString("__AUTO__" + paramName);
		}


		/// <summary>
		/// Sends the named remote command "TitleEditor.HideColorPicker" with no parameter.
		/// </summary>
		void HideColorPicker()
		{
			var hideColorPicker = new RemoteModelCommand { RemoteCommandName = "TitleEditor.HideColorPicker" };
			hideColorPicker.Execute(null);
		}

		#endregion Private helpers
	}

}
