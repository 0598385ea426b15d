/*
 * Wraps each effect applied to a timeline source or clip as a bindable row item, and keeps a
 * collection of these rows for the effect list. Each TimelineFxItem keeps the source, sequence,
 * track, clip and command sequence it was given. It turns UI actions into calls on
 * EffectCollectionHandler, on its effect model, or on services fetched from PublicInterface; the
 * actions are toggling active, deleting, resetting, saving a preset, expanding, unlocking and
 * opening help. To find its operator, an item asks its parent TimelineFxCollection for its
 * operator id and its occurrence number among items with the same id. It then searches the
 * source's operator list first and the track/clip list second. The collection relays edit,
 * pip-mode and active-changed notifications from items to whoever subscribes.
 */
using Braveren.TaltaNia;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.ElromexTools;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>
	/// View-model for one effect row; its position inside the parent collection matters, because
	/// operator lookup, delete and the edit request all depend on IndexOf(this).
	/// </summary>
	public class TimelineFxItem : System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// The position is passed by ref, so a subscriber can change which position is removed
		/// before the removal call runs.
		/// </summary>
		public delegate void DeleteEffectPreviewEventHandle(object sender, ref int pos);

		/// <summary>
		/// CanSave is fixed here from the developer-tools service's developer mode, and the help
		/// parameter comes from the operator's ExternalHelp; Update changes neither of them.
		/// </summary>
		public TimelineFxItem(TimelineFxCollection parent, ISource src, ISequence sequence, ITrack track, IBaseClip clip, Braveren.TaltaNia.ID objectID, ICommandSequence seq, OperatorId id, EffectUsage use, SourceCategories cat, string name, bool bactive, bool bCanExpand, bool bCanDelete, bool bCanReorder, IEffectModel editor, bool bCanReset = false)
        {
			EffectId = id;
			EffectName = name;
			Usage = use;
			_bActive = bactive;
			_src = src;
			_sequence = sequence;
			_track = track;
			_clip = clip;
			_seq = seq;
			_parent = parent;
			_objectID = objectID;
			Category = cat;
			_effectEditor = editor;
			_canExpand = bCanExpand;
			_canDelete = bCanDelete;
			_canReorder = bCanReorder;
			_canReset = bCanReset;

			_HelpCommand = new ModelCommand(HelpCommandExecute);

			// If the effect manager or the operator description is missing, the help parameter
			// stays null and HasHelp reads false.
			var mgr = PublicInterface.Get<IEffectManager>();
			_HelpCommandParameter = null;
			if (mgr != null)
			{
				var operatorTypeDescription = mgr.GetOperatorTypeDescription(id);
				if (operatorTypeDescription != null)
				{
					_HelpCommandParameter = operatorTypeDescription.ExternalHelp;
				}
			}

			_DeleteEffectItemCommand = new ModelCommand(DeleteEffectItemCommandExec);
			_resetCommand = new ModelCommand(resetCommandExecute);

			_unlockEffectItemCommand = new ModelCommand(UnlockEffectItemCommandExec);

			var devtool = PublicInterface.Get<IDeveloperTools>();
			_canSave = devtool != null && devtool.Developermode;
			_SaveEffectItemCommand = new ModelCommand(SaveEffectItemCommandExec);
			_ExpandAllCommand = new ModelCommand(ExpandAllCommandExec);
		}

		/// <summary>
		/// Refills the same state as the constructor for a reused item. It writes _effectEditor
		/// directly, so none of the EffectEditor setter's work runs: no ChangeEvent rewiring, no
		/// notifications, no expand recompute. Commands and the help parameter are kept as they
		/// were.
		/// </summary>
		public void Update(TimelineFxCollection parent, ISource src, ISequence sequence, ITrack track, IBaseClip clip, Braveren.TaltaNia.ID objectID, ICommandSequence seq, OperatorId id, EffectUsage use, SourceCategories cat, string name, bool bactive, bool bCanExpand, bool bCanDelete, bool bCanReorder, IEffectModel editor, bool bCanReset = false)
		{
			EffectId = id;
			EffectName = name;
			Usage = use;
			_bActive = bactive;
			_src = src;
			_sequence = sequence;
			_track = track;
			_clip = clip;
			_seq = seq;
			_parent = parent;
			_objectID = objectID;
			Category = cat;
			_effectEditor = editor;
			_canExpand = bCanExpand;
			_canDelete = bCanDelete;
			_canReorder = bCanReorder;
			_canReset = bCanReset;
		}
		/// <summary>
		/// Public twin of OnPropertyChanged, for code outside the class that needs to refresh a
		/// binding.
		/// </summary>
		public void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		/// <summary>
		/// Within this file, the flag only makes the IsActive setter raise the parent's
		/// IsActiveChangedEvent.
		/// </summary>
		public bool IsVirtual
		{
			get { return _isVirtual; }
			set { _isVirtual = value; }
		}

		public bool HasHelp
		{
			get { return !string.IsNullOrEmpty(_HelpCommandParameter); }
		}

		public string HelpCommandParameter
		{
			get { return _HelpCommandParameter; }
		}

		public ICommand HelpCommand
		{
			get { return _HelpCommand; }
		}

		/// <summary>
		/// The parameter has the form "file;arguments". Nothing is launched unless the first part
		/// names an existing file. For example, "fx.chm;42" starts hh.exe with "-mapid 42 fx.chm".
		/// Any other file, or a chm whose second part is not an integer, is started directly, with
		/// the second part as its arguments.
		/// </summary>
		private void HelpCommandExecute(object parameter)
		{
			var arg = parameter as string;
			var split = arg.Split(';');

			if (split.Length > 0
				&& !String.IsNullOrEmpty(split[0])
				&& System.IO.File.Exists(split[0]))
			{
			    // The extension is lowercased so that ".CHM" also takes the page-mapping route.
			    if (split.Length > 1 && System.IO.Path.GetExtension(split[0]).ToLowerInvariant() == ".chm")
			    {
                    int nPage;
			        if (Int32.TryParse(split[1], out nPage))
			        {
                        split[1] = String.Format("-mapid {0} {1}", nPage, split[0]);
                        split[0] = "hh.exe";
			        }
			    }
				// With no ';' in the parameter, the arguments are null and the file is simply
				// opened.
				var process = new ProcessStartInfo(split[0],
					split.Length > 1 ? split[1] : null);
				Process.Start(process);
			}
		}

		/// <summary>
		/// Only acts on the property item that has an editor: each listed auto parameter that is
		/// still collapsed in the top-level bag is expanded along with its nested bags.
		/// </summary>
		private void CheckExpand()
		{
			// for property item only, if a new parameter widgets on libary panel has been drop to timeline, we need to
			// ensure the parameter is being expanded.
			if (EffectId != propertyID)
				return;
			if (EffectEditor == null)
				return;

			// The keys are translated first because bag items are matched by their displayed Name,
			// not by key.
			var acceptShowParams = new List<string>{ "__AUTO__Position", "__AUTO__Size", "__AUTO__Rotation", "__AUTO__Transparency", "__AUTO__Cropping" };
			var accptShowPropertyNames = new List<string>();
			foreach (var asp in acceptShowParams)
			{
				var aspstr = StringTranslator.GetString(asp);
				accptShowPropertyNames.Add(aspstr);
			}

			foreach (ValuePropertyBag item in EffectEditor.TheBag)
			{
				if(!item.IsExpanded)
				if (accptShowPropertyNames.Contains(item.Name))
				{
					SetExpandedState(item, true);
				}
			}
		}


		public bool CanExpand
		{
			get { return _canExpand; }
		}

		/// <summary>
		/// The property item (EffectId equal to propertyID) can never be deleted or dragged, yet
		/// can always be reset whatever _canReset says.
		/// </summary>
		public bool CanDelete
		{
			get { return EffectId == propertyID ? false : _canDelete; }
		}

		public bool CanDrag
		{
			get { return EffectId == propertyID ? false : true; }
		}

		public bool CanReset
		{
			get { return EffectId == propertyID ? true : _canReset; }
		}

		/// <summary>
		/// Asks the effect manager on every read and gives false when the service is absent; the
		/// unlock command raises IsLocked so bindings read it again.
		/// </summary>
		public bool IsLocked
		{
			get 
			{
				var mgr = PublicInterface.Get<IEffectManager>();
				bool isLocked = false;
				if(mgr != null)
				{
					isLocked = mgr.IsLocked(EffectId);
				}
				return isLocked;
			}
		}

		/// <summary>
		/// False only when the attached editor's effect is an extern effect; with no editor, or no
		/// effect, it is true.
		/// </summary>
		public bool IsEffectEnable
		{
			get
			{
				return !(EffectEditor != null
				&& EffectEditor.TheEffect != null
				&& EffectEditor.TheEffect.IsExternEffect);
			}
		}


		public bool CanReorder
		{
			get
			{
				return _canReorder;
			}
		}


		/// <summary>
		/// The getter only reflects whether an editor is attached. The setter stores nothing: it
		/// asks the parent to raise EditEffect with this item's index, or with -1 when false.
		/// </summary>
		public bool IsEditingEffect
		{
			get
			{
				return _effectEditor != null;
			}
			set
			{
				_parent.OnEditEffect(value ? _parent.IndexOf(this) : -1);
			}
		}

		public IEffectModel EffectEditor
		{
			get { return _effectEditor; }
			// Moves the ChangeEvent handler from the old bag to the new one, so only the current
			// bag drives this item. It then raises every property derived from the editor and
			// re-derives IsExpanded.
			set
			{
				if (_effectEditor != value)
				{
					if (_effectEditor != null && _effectEditor.TheBag != null)
					{
						_effectEditor.TheBag.ChangeEvent -= OnValuePropertyBagChanged;
					}
					_effectEditor = value;
					if (_effectEditor != null && _effectEditor.TheBag != null)
					{
						_effectEditor.TheBag.ChangeEvent += OnValuePropertyBagChanged;
					}
					OnPropertyChanged("TheBag");
					OnPropertyChanged("EffectEditor");
					OnPropertyChanged("IsEditingEffect");
                    OnPropertyChanged("CanExpandAll");
					OnPropertyChanged("IsEffectEnable");
					if (EffectEditor != null)
					{
						// With onlyChildren true, the item counts as expanded when every nested
						// child bag is expanded; a bag with no child bags yields true.
						IsExpanded = GetExpandedState(EffectEditor.TheBag, true);
					}
				}
			}
		}

		/// <summary>
		/// An "IsExpanded" change anywhere in the bag re-syncs IsExpanded. When a property starts
		/// changing (Changing true), the handler records whether the editor was non-virtual at that
		/// moment, for HasChannelMixer_BeforeChange.
		/// </summary>
		private void OnValuePropertyBagChanged(ValuePropertyBase sender, string propertyName)
		{
			if (propertyName == "IsExpanded" && EffectEditor != null)
			{
				IsExpanded = GetExpandedState(EffectEditor.TheBag, true);
			}
			else if (propertyName == "Changing" && EffectEditor != null)
			{
				var p = sender as ValuePropertyBase;
				if (p != null && p.Changing)
				{
					_hasChannelMixer_BeforeChange = !EffectEditor.IsVirtual;
				}
			}
		}
		/// <summary>
		/// The current pip edit mode of the item.
		/// </summary>
		public PipEditMode CurPipEditMode
		{
			get { return _curPipEditMode; }
			// Besides this item's own notification, the parent raises PipEditModeChanged with the
			// new mode.
			set
			{
				if (_curPipEditMode != value)
				{
					_curPipEditMode = value;
					OnPropertyChanged("CurPipEditMode");
					_parent.NotifyPipEditModeChanged(_curPipEditMode);
				}
			}
		}

		public virtual ValuePropertyBag TheBag
		{
			get
			{
				return EffectEditor == null ? null : EffectEditor.TheBag;
			}
		}

		///<summary>
		/// Category
		/// </summary>
		public SourceCategories Category { get; protected set; }

		/// <summary>
		/// ObjectID
		/// </summary>
		public Braveren.TaltaNia.ID ObjectID
		{
			get
			{
				return _objectID;
			}
		}

		public virtual bool IsActive
		{
			get
			{
				return _bActive;
			}
			set
			{
				// Does nothing when the value is unchanged or there is no command sequence. The
				// IsActive notification below is still raised, so a bound toggle snaps back to the
				// stored state.
				if (value != _bActive && _seq != null)
				{
					// Virtual items announce the change through the parent before any operator
					// lookup.
					if (IsVirtual && _parent.IsActiveChangedEvent != null)
					{
						_parent.IsActiveChangedEvent(this, new EventArgs());
					}


					OperatorId id;
					int iIdx;
					EffectUsage use;
					var cat = Category;
					// Gets this item's occurrence number among items sharing its operator id,
					// which picks the right operator when one effect is applied more than once.
					if (_parent.GetEffectIDIdx(this, out id, out iIdx, out use, out cat))
					{
						// The source's operator list is tried first; a negative position means the
						// operator is not on the source.
						int nPos = EffectCollectionHandler.FindOperatorPos(_src, EffectId, iIdx, use, cat);
						if (nPos >= 0)
						{
							if (EffectCollectionHandler.SetEffectActive(_src, nPos, value, use, _seq))
							{
								// The stored state changes only when the handler reports success,
								// so a failed toggle leaves the item unchanged.
								_bActive = value;
							}
						}
						else
						{
							// Fallback to the clip. The found position is shifted past the clip's
							// extern effects: found at 5 with 2 extern effects gives 3. A negative
							// result does nothing.
							nPos = EffectCollectionHandler.FindOperatorPos(_track, _clip, EffectId, iIdx, cat);
							nPos -= EffectCollectionHandler.GetExternEffectCount(_track, _clip);
							if (nPos >= 0)
							{
								if (EffectCollectionHandler.SetEffectActive(_sequence, _track, _clip, nPos, value, _seq))
								{
									_bActive = value;
								}
							}
						}
					}
				}
				// Raised on every set, changed or not.
				OnPropertyChanged("IsActive");
			}
		}

        public bool IsMotionTrackEffect { get; set; }

        /// <summary>
        /// Removes this item's operator using the same occurrence-number lookup as IsActive.
        /// DeleteEffectPreviewEvent sees the resolved index or position, and may change it, before
        /// each removal.
        /// </summary>
        public void DeleteEffect()
		{
			OperatorId id;
			int iIdx, iPos;
			EffectUsage use;
			var cat = Category;
			if (!_parent.GetEffectIDIdx(this, out id, out iIdx, out use, out cat))
			{
				return;
			}
			if (IsMotionTrackEffect)
			{
				// Motion-track items pass the occurrence number itself, not a searched position,
				// and never touch the source list.
				int effectIndex = iIdx;
				if (DeleteEffectPreviewEvent != null)
				{
					DeleteEffectPreviewEvent(this, ref effectIndex);
				}
                EffectCollectionHandler.RemoveMotionTrack(_sequence, _track, _clip, effectIndex, _seq);
				return;
			}
			iPos = EffectCollectionHandler.FindOperatorPos(_src, EffectId, iIdx, use, cat);
			if (iPos >= 0)
			{
				if (DeleteEffectPreviewEvent != null)
				{
					DeleteEffectPreviewEvent(this, ref iPos);
				}
                EffectCollectionHandler.RemoveEffect(_src, iPos, use, _seq);
			}
			else
			{
				// Clip fallback, using the same extern-effect shift as in IsActive; a negative
				// result removes nothing.
				iPos = EffectCollectionHandler.FindOperatorPos(_track, _clip, EffectId, iIdx, cat);
				iPos -= EffectCollectionHandler.GetExternEffectCount(_track, _clip);
				if (iPos >= 0)
				{
					if (DeleteEffectPreviewEvent != null)
					{
						DeleteEffectPreviewEvent(this, ref iPos);
					}
                    EffectCollectionHandler.RemoveEffect(_sequence, _track, _clip, iPos, _seq);
				}
			}
		}

		/// <summary>
		/// The property item always shows the translated fixed name; the stored name is kept but
		/// not returned for it.
		/// </summary>
		public string EffectName
		{
			get
			{
				if (EffectId == propertyID)
				{
					return Braveren.AppFramework.WPF.StringTranslator.GetString("MediaEditor.PropertyName");
				}
				else
				{
					return _effectName;
				}
			}
			set
			{
				if (_effectName != value)
				{
					_effectName = value;
					OnPropertyChanged("EffectName");
				}
			}
		}

		public OperatorId EffectId { get; set; }

		public EffectUsage Usage { get; set; }

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public ICommand UnlockEffectItemCommand
		{
			get { return _unlockEffectItemCommand; }
		}

		/// <summary>
		/// IsLocked is re-raised only when the unlock call reports success.
		/// </summary>
		void UnlockEffectItemCommandExec(object Parameter)
		{
			IPixieHandler pixieUtil = PublicInterface.Get<IPixieHandler>();
			if (pixieUtil != null)
			{
				if (pixieUtil.UnlockCreativeElement(EffectId.Engine, EffectId.Operator, EffectId.UI))
					OnPropertyChanged("IsLocked");
			}
		}

		public ICommand DeleteEffectItemCommand
		{
			get { return _DeleteEffectItemCommand; }
		}

		void DeleteEffectItemCommandExec(object Parameter)
		{
			DeleteEffect();
		}

		public ICommand ResetCommand
		{
			get { return _resetCommand; }
		}
		/// <summary>
		/// Only EffectModel editors can reset; any other IEffectModel, or no editor, makes this a
		/// no-op.
		/// </summary>
		public virtual void resetCommandExecute(Object Parameter)
		{
			EffectModel effectModel = EffectEditor as EffectModel;
			if (effectModel != null)
			{
				effectModel.ResetPreset();
			}
		}


		public bool CanSave
		{
			get { return _canSave; }
		}

		public ICommand SaveEffectItemCommand
		{
			get { return _SaveEffectItemCommand; }
		}
		/// <summary>
		/// Cancelling the dialog saves nothing; CanSave is what lets the view offer this command.
		/// </summary>
		void SaveEffectItemCommandExec(object Parameter)
		{
			System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog();
			saveDialog.Title = "Save preset";
			saveDialog.Filter = "Preset files (*.preset)|*.preset";
			if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				SavePreset(saveDialog.FileName);
			}
		}
		void SavePreset(string fileName)
		{
			EffectModel effectModel = EffectEditor as EffectModel;
			if (effectModel != null)
			{
				// When the model returns no preset document, nothing is written.
				var propDoc = effectModel.GetCurrentPropAsPreset(false, true);
				if (propDoc != null)
				{
					propDoc.Save(fileName);
				}
			}
		}

		public bool IsExpanded
		{
			get { return _isExpanded; }
			set
			{
				if (_isExpanded != value)
				{
					_isExpanded = value;
					OnPropertyChanged("IsExpanded");
				}
			}
		}

		public bool HasChannelMixer_BeforeChange
		{
			get { return _hasChannelMixer_BeforeChange; }
		}


		public bool CanExpandAll
		{
			get
			{
                return EffectEditor != null;
			}
		}
		public ICommand ExpandAllCommand
		{
			get { return _ExpandAllCommand; }
		}
		
		/// <summary>
		/// Setting IsEditingEffect first asks the parent's EditEffect listeners to act for this
		/// index before the editor is checked. The whole bag tree is then set to the opposite of
		/// the current IsExpanded, so repeated calls toggle.
		/// </summary>
		public void ExpandAllCommandExec(object Parameter)
		{
			IsEditingEffect = true;
			if(EffectEditor != null)
		    SetExpandedState(EffectEditor.TheBag, !IsExpanded);	
		}

		/// <summary>
		/// Recursive AND over nested bags; bags that are ExtendedParameterValuePropertyBase are
		/// left out. Nested calls pass onlyChildren false, so each nested bag's own flag counts.
		/// For example, children A expanded and B collapsed give false.
		/// </summary>
		bool GetExpandedState(ValuePropertyBag bag, bool onlyChildren = false)
		{
			if (bag == null)
			{
				return false;
			}
			else
			{
				// Just interested in the children states, then start with true; otherwise with the
				// current bag state.
				bool result = onlyChildren || bag.IsExpanded;
				foreach (ValuePropertyBase item in bag.ValuePropertyList)
				{
					if (item is ValuePropertyBag && !(item is ExtendedParameterValuePropertyBase))
					{
						result &= GetExpandedState(item as ValuePropertyBag);
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Sets the root bag and every nested non-extended bag to the same state.
		/// </summary>
		void SetExpandedState(ValuePropertyBag bag, bool state)
		{
			if (bag == null)
			{
				return;
			}
			bag.IsExpanded = state;
			foreach (ValuePropertyBase item in bag.ValuePropertyList)
			{
				if (item is ValuePropertyBag && !(item is ExtendedParameterValuePropertyBase))
				{
					SetExpandedState(item as ValuePropertyBag, state);
				}
			}
		}

        /// <summary>
        /// Always false for the property item; otherwise it follows the feature flag, and is true
        /// when the pixie handler is absent.
        /// </summary>
        public virtual bool FeatureMatrixEffectActivate
        {
            get
            {
                var ph = PublicInterface.Get<IPixieHandler>();
                if (ph != null)
                    return ph.IsFeatureEnabled(PixieFeatureenum.PIXIE_FEAT_66_FEATURE_MATRIX_EFFECT)&&EffectId!=propertyID;
                else
                    return EffectId != propertyID;
            }
           
        }

        // Keyframe expanded
        public bool IsKeyframeExpand
        {
            get { return _isKeyframeExpand; }
            set
            {
                if (_isKeyframeExpand != value)
                {
                    _isKeyframeExpand = value;
                    OnPropertyChanged("IsKeyframeExpand");
                }
            }
        }

        public bool IsExpandEnable
        {
            get { return _isExpandEnable; }
            set
            {
                if (_isExpandEnable != value)
                {
                    _isExpandEnable = value;
                    OnPropertyChanged("IsExpandEnable");
                }
            }
        }

        // Can show keyframe time lock or not
        public bool CanKeyframeTimeLock
        {
            get { return _canKeyframeTimeLock; }
            set
            {
                if (_canKeyframeTimeLock != value)
                {
                    _canKeyframeTimeLock = value;
                    OnPropertyChanged("CanKeyframeTimeLock");
                }
            }
        }

        // true - lock time; false - unlock time
        public bool IsKeyframeTimeLocked
        {
            get { return _isKeyframeTimeLocked; }
            // Once the value changes, and only when both track and clip are known, the clip's
            // record time is looked up by index. The EffectModel is then told to set or reset its
            // lock time at that time.
            set
            {
                if (_isKeyframeTimeLocked != value)
                {
                    _isKeyframeTimeLocked = value;
                    OnPropertyChanged("IsKeyframeTimeLocked");

                    if (_track != null
                        && _clip != null)
                    {
                        // Notes for code track: if lock the clip properties at code track,
                        // must get the $MCO clip's record time.
                        var ciId = _track.GetClipIndex(_clip.ObjectId);
                        var recordTime = _track.GetClipTime(ciId, 0);

                        var effectModel = this.EffectEditor as EffectModel;
                        if (effectModel != null)
                        {
                            effectModel.SetEffectLockTime(value?OperatorParameterAction.SetLockTime:OperatorParameterAction.ResetLockTime,(MTime)recordTime);
                        }
                    }
                }
            }
        }

        // Enable/Disable keyframe time lock or not
        public bool CanKeyframeTimeLocked
        {
            // Reads the feature flag on every access.
            get
            {
                var ph = PublicInterface.Get<IPixieHandler>();

                return ph.IsFeatureEnabled(PixieFeatureenum.PIXIE_FEAT_178_CLIP_KEYFRAME_TIME);
            }
        }

        // For GUID
        private OperatorId propertyID =
            new OperatorId(new Guid("DE43A45F-212E-41fe-8FFB-0F0203D79579"),
                           new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D"),
                           new Guid("EF33C5A0-EA2E-4D29-8243-63B1EFB4DA8C"));

        /// <summary>
        /// Owner collection, used for the operator lookup, edit requests and pip and active-changed
        /// relays.
        /// </summary>
        private TimelineFxCollection _parent;
        private IBaseClip _clip;
        protected bool _bActive;
        /// <summary>
        /// Command sequence handed to every add, remove and activation call; IsActive does nothing
        /// while it is null.
        /// </summary>
        private ICommandSequence _seq;
        private ITrack _track;
        private ISequence _sequence;
        private ISource _src;
        private Braveren.TaltaNia.ID _objectID;
        private string _effectName = String.Empty;
		private IEffectModel _effectEditor;
        private bool _isVirtual;

		private string _HelpCommandParameter;
		private ICommand _HelpCommand;
        /// <summary>
        /// Public delegate field invoked before every removal in DeleteEffect.
        /// </summary>
        public DeleteEffectPreviewEventHandle DeleteEffectPreviewEvent;

		private bool _canExpand;
		private bool _canDelete;
		private bool _canReset;
		private bool _canReorder;
        private ModelCommand _unlockEffectItemCommand;
        private ModelCommand _DeleteEffectItemCommand;
        private ModelCommand _resetCommand;
        private bool _canSave;
        private ModelCommand _SaveEffectItemCommand;
        private PipEditMode _curPipEditMode;
		private bool _isExpanded;
		/// <summary>
		/// Written only from the bag "Changing" handler.
		/// </summary>
		private bool _hasChannelMixer_BeforeChange;
		private ModelCommand _ExpandAllCommand;

		bool _isKeyframeExpand;
        bool _isExpandEnable;

        private bool _canKeyframeTimeLock;
        private bool _isKeyframeTimeLocked;
    }

	/// <summary>
	/// Ordered list of effect rows; the order defines each item's occurrence number for its
	/// operator id.
	/// </summary>
	public class TimelineFxCollection : ObservableCollection<TimelineFxItem>
	{
		public delegate void PipEditModeChangedEventHandler(PipEditMode mode);
		public PipEditModeChangedEventHandler PipEditModeChanged;
		/// <summary>
		/// Raised by virtual items before their active state is applied.
		/// </summary>
		public EventHandler IsActiveChangedEvent;

		public TimelineFxCollection()
		{

		}

		public event Action<int> EditEffect;
		/// <summary>
		/// Forwards an item index, or -1, to EditEffect subscribers.
		/// </summary>
		public void OnEditEffect(int iEffectItemIdx)
		{
			if (EditEffect != null)
			{
				EditEffect(iEffectItemIdx);
			}
		}

        private bool _isMotionTrack;
		/// <summary>
		/// Maps a list index to the operator id and its occurrence number. An index out of range
		/// returns false with Empty, -1, Normal and None, and so does an item missing from the
		/// list, since IndexOf gives -1.
		/// </summary>
		public bool GetEffectIDIdx(int iIndex, out OperatorId id, out int idx, out EffectUsage usage, out SourceCategories cat)
		{
			id = OperatorId.Empty;
			idx = -1;
			usage = EffectUsage.Normal;
			cat = SourceCategories.None;

			if (iIndex < 0 || iIndex >= Count)
			{
				return false;
			}
			id = this[iIndex].EffectId;
			usage = this[iIndex].Usage;
			cat = this[iIndex].Category;

            if (!_isMotionTrack)
            {
                idx = 0;
                // Counts matching items after iIndex, so the last item of an id gets 0. In
                // [A,B,A,A], the A at 0 gets 2. Usage and category end up taken from the nearest
                // later match.
                for (int i = Count - 1; i > iIndex; --i)
                {
                    if (id == this[i].EffectId)
                    {
                        usage = this[i].Usage;
                        cat = this[i].Category;
                        ++idx;
                    }
                }
            }
            else
            {
                // Counts matches from the start up to and including iIndex, with idx starting at
                // -1, so the first item of an id gets 0. In [A,B,A,A], the A at 3 gets 2.
                for (int i = 0; i <= iIndex; ++i)
                {
                    if (id == this[i].EffectId)
                    {
                        usage = this[i].Usage;
                        cat = this[i].Category;
                        ++idx;
                    }
                }
            }

			return true;
		}

		public bool IsMotionTrack
		{
			get { return _isMotionTrack; }
			set { _isMotionTrack = value; }
		}

		public bool GetEffectIDIdx(TimelineFxItem item, out OperatorId id, out int idx, out EffectUsage usage, out SourceCategories cat)
		{
			return GetEffectIDIdx(IndexOf(item), out id, out idx, out usage, out cat);
		}

		/// <summary>
		/// Returns the first item with the given object id, or -1.
		/// </summary>
		public int GetEffectIndex(Braveren.TaltaNia.ID objectID)
		{
			int index = -1;
			for (int i = 0; i < this.Count; i++)
			{
				if (this[i].ObjectID == objectID)
				{
					index = i;
					break;
				}
			}
			return index;
		}

		public void NotifyPipEditModeChanged(PipEditMode mode)
		{
			if (PipEditModeChanged != null)
				PipEditModeChanged(mode);
		}

		/// <summary>
		/// Out-of-range or null entries are ignored. Because the command toggles, checking
		/// IsExpanded first makes this call only expand, never collapse.
		/// </summary>
		public void ExpandAllForCurEffect(int nIndex)
		{
			if (nIndex < 0 || nIndex >= Count)
			{
				return;
			}
			var item = this[nIndex];
			if (item == null)
			{
				return;
			}
			if (!item.IsExpanded)
			{
				item.ExpandAllCommandExec(null);
			}
		}

		/// <summary>
		/// Returns the first item with an editor attached, or null when none has one or that editor
		/// is not an EffectModel.
		/// </summary>
		public EffectModel FindEffectModel()
		{
			foreach (var item in this)
			{
				if (item.IsEditingEffect)
				{
					return item.EffectEditor as EffectModel;
				}
			}
			return null;
		}
	}
}
