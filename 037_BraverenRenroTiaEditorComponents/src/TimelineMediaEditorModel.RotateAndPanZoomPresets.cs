/*
 * Turns editor actions on the current clip into effect edits: red-eye rectangles and rotation
 * become keyframe actions, and pan-and-zoom modes, presets and formatter properties become
 * commands run through CommandSequence. Rotation is stored as one angle that
 * GetRotateAndStraightenValue splits into a quarter-turn part and a small straighten part; Rotate
 * recombines them before applying. Presets from _formatOpBag are split into a static group (the
 * first three) and an animation group (the rest). Each group's selected index is saved in
 * parameters 111 and 112. The shared IgnorePAZPresetUpdate flag lets the Load methods select a
 * preset without reapplying or resaving it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>
	/// This is the TimelineMediaEditor control model.
	/// </summary>
	public partial class TimelineMediaEditorModel : EditorModel, IMediaEditorKeyframeContentModel,
		IMediaEditorKeyframeMunipulatorContorl, IMediaEditorKeyframeGroupContentModel, ISubEditorModel, ICommandSequenceHolder
	{
		/// <summary>
		/// Does nothing when the clip has no red-eye correction; otherwise it sends one batch of
		/// keyframes covering every rectangle up to MaxRect.
		/// </summary>
		private void SetRedEyeEffect()
		{
			IEffect redEff = GetCurrentCorrectionsEffect(redEyeID,_effects.Corrections);
			if (null == redEff)
			{
				return;
			}

            // IDs are assigned in sequence, four per rectangle, so rectangle i uses X, Y, Width
            // and Height at IDs 2+4i through 5+4i; rectangle 1, for example, gets 6, 7, 8 and 9.
            var interpStartID = 2;
    
		    List<OperatorInterpolationAction> actions=new List<OperatorInterpolationAction>();
            for (int i = 0; i < MaxRect; i++)
            {
                OperatorInterpolationAction action = new OperatorInterpolationAction();
                // Each keyframe sits at time zero and is marked eTime_NotStarting.
                action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _rects[i].X), MTime.Zero) { ParameterPointTimeType = ParameterPointTimeTypes.eTime_NotStarting });
                action.ParameterID = interpStartID++; // it is really point parameter id
                action.type = OperatorInterpolationActionType.AddKeyframe;
                actions.Add(action);

                action = new OperatorInterpolationAction();
                action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _rects[i].Y), MTime.Zero) { ParameterPointTimeType = ParameterPointTimeTypes.eTime_NotStarting });
                action.ParameterID = interpStartID++; // it is really point parameter id
                action.type = OperatorInterpolationActionType.AddKeyframe;
                actions.Add(action);

                action=new OperatorInterpolationAction();
                action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _rects[i].Width), MTime.Zero) { ParameterPointTimeType = ParameterPointTimeTypes.eTime_NotStarting });
                action.ParameterID =interpStartID++; // it is really point parameter id
                action.type = OperatorInterpolationActionType.AddKeyframe;
                actions.Add(action);

                action=new OperatorInterpolationAction();
                action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _rects[i].Height), MTime.Zero) { ParameterPointTimeType = ParameterPointTimeTypes.eTime_NotStarting });
                action.ParameterID =interpStartID++; // it is really point parameter id
                action.type = OperatorInterpolationActionType.AddKeyframe;
                actions.Add(action);
            }
			// All the rectangle actions go to the effect in one call rather than one call per
			// value.
			OnParameterChanged(redEff, actions);
		}
		/// <summary>
		/// Gate checked by Rotate unless forceRotate is passed; the setter raises no change
		/// notification.
		/// </summary>
		public bool IsCanRotate
		{
			get
			{
				return _isCanRotate;
			}
			set
			{
				if (_isCanRotate!=value)
				{
					_isCanRotate=value;
				}
			}
		}
		/// <summary>
		/// With no image 2D correction yet, r is taken as the absolute angle of a new correction.
		/// Otherwise r is added to the current rotate and straighten parts, and the sum goes
		/// through ApplyStraightenEffect.
		/// </summary>
		public void Rotate(double r,bool forceRotate=false)
		{
			if (!_isCanRotate &&(!forceRotate))
			{
				return;
			}
			IEffect redEff=GetCurrentCorrectionsEffect(image2DID, _effects.Corrections);
			if (null==redEff)
			{
				List<OperatorInterpolationAction> actions=new List<OperatorInterpolationAction>();
				OperatorInterpolationAction action=new OperatorInterpolationAction();
				action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, r), MTime.Zero) { ParameterPointTimeType = ParameterPointTimeTypes.eTime_NotStarting });
				action.ParameterID =OperatorIDs.Image2D_RotationZ;
				action.type=OperatorInterpolationActionType.AddKeyframe;
				actions.Add(action);
				// The new correction is created already carrying the rotation keyframe, so no
				// second edit is needed.
				_effects.Add_Correction(image2DID, 0, 1, true, actions.ToArray());
			}
			else
			{
				double r1, r2;
				GetRotateAndStraightenValue(out r1, out r2);
				// Example: stored 90 rotate plus 5 straighten, with r = 90, gives 185, which
				// CalcRotateValue leaves unchanged.
				r=CalcRotateValue(r1+r2+r);
				
				ApplyStraightenEffect(null,r,false);
			}
		}
		//limite the rotate value to [-360.0,360.0]
		public double CalcRotateValue(double r)
		{
			// Each loop shifts by a full turn until the value is strictly inside (-360, 360), so
			// exact multiples such as 360 or 720 become 0, and 725 becomes 365 and then 5.
			while (r<=-360)
			{
				r+=360;
			}
			while (r>=360)
			{
				r-=360;
			}
			return r;
		}
		/// <summary>
		/// Both outputs stay 0 when there is no image 2D correction or no property. Otherwise the
		/// stored RotationZ angle is split so that rotate plus straighten equals it.
		/// </summary>
		public void GetRotateAndStraightenValue(out double rotate,out double straighten)
		{
			rotate=0;
			straighten=0;
			IEffect redEff=GetCurrentCorrectionsEffect(image2DID, _effects.Corrections);
			if (null==redEff)
			{
				return;
			}
		    IOperatorProperty prop = redEff.GetProperty(redEff.Categories);
		    if (null == prop)
			{
				return;
			}
			IParameter param=prop.GetParameter(OperatorIDs.Image2D_RotationZ);
			double r=GetParameterValue(param);
			// The cast truncates toward zero, so 95 gives 90 and -100 gives -90 as the first guess
			// for the quarter-turn part.
			rotate=(int)(r/90)*90;
			// A remainder beyond ±20 moves rotate one more quarter turn. For 95 the remainder is
			// 5, so the result is rotate 90 and straighten 5.
			if ((r-rotate)>20)
			{
                rotate = rotate + 90;
		    }
			else if ((r-rotate)<-20)
			{
				rotate=rotate-90;
			}
			r=r-rotate;
			straighten=r % 90;
		}

		/// <summary>
		/// Callers pass 1 or -1; GetActionsForRotateValue adds rightOrLeft × 90 to the current
		/// Rotate value and writes the result as a keyframe.
		/// </summary>
		public void RotateRightOrLeft(int rightOrLeft)
		{
			IEffect redEff=GetCurrentCorrectionsEffect(rotateID, _effects.Effects);
			if (null==redEff)
			{
				return;
			}
		    IOperatorProperty prop = redEff.GetProperty(redEff.Categories);
			IParameter param=prop.GetParameter(OperatorIDs.PropertyID_Rotate);
			double r=GetParameterValue(param);
			
			// Wrapping by 720 before the ±90 step keeps the stored angle near ±720: 720 turned
			// right becomes 0, then 90.
			if (r>630 && rightOrLeft==1)
			{
				r-=720;
			}
			else if(r<-630 && rightOrLeft==-1)
			{
				r+=720;
			}

			object actions;
			GetActionsForRotateValue(r, out actions,rightOrLeft);
			// The command snaps keys within one frame and runs for real, not as a simulation. It
			// uses the property's duration and executes as a top-level command in CommandSequence.
			IEffectInterpolationCommand interpCmd = _cmdRegistry.CreateCommand<IEffectInterpolationCommand>();
			interpCmd.EffectId = redEff.ObjectId;
			interpCmd.SetActions(actions as OperatorInterpolationAction[]);
			interpCmd.KeySnapTolerance = FrameLength;
			interpCmd.Simulate = false;
			interpCmd.EffectDuration = prop.Duration;
			interpCmd.SubCommand = false;
			CommandSequence.Execute(interpCmd);
		}
		/// <summary>
		/// Builds one AddKeyframe at time zero on PropertyID_Rotate with Value + index × 90. It is
		/// returned through an object out parameter that the caller casts back to an
		/// OperatorInterpolationAction array.
		/// </summary>
		private void GetActionsForRotateValue( double Value,out object actions,int index)
		{
			Value+=index*90;
		    IList<ParameterValue> pvList = new List<ParameterValue>();
			ParameterValue pv = null;
			pv = new TypedParameterValue<double>(ParameterType.Double, Value);
			pvList.Add(pv);

		    List<OperatorInterpolationAction> intActions = new List<OperatorInterpolationAction>(); //Create List For Conversion
		    MTime time = MTime.Zero;

		    OperatorInterpolationAction prot = new OperatorInterpolationAction();
		    prot.key = new Keyframe(new ParameterPoint(pvList[0], time));
		    prot.ParameterID = OperatorIDs.PropertyID_Rotate;
		    prot.type = OperatorInterpolationActionType.AddKeyframe;
		    intActions.Add(prot);
		    actions = intActions.ToArray();
		}
		/// <summary>
		/// Toggles the crop correction of the image 2D operator in the effect category.
		/// </summary>
		protected void ToggleCrop()
		{
			ToggleCorrection(ImageOperator.Image2dID, SourceCategories.Effect, CorrectionsType.Crop);
		}

		public ValuePropertyBag ValuePropertyBagParameter
		{
			get { return _ValuePropertyBagParameter; }
			set
			{
				_ValuePropertyBagParameter = value;
				OnPropertyChanged("ValuePropertyBagParameter");
			}
		}

		/// <summary>
		/// Read-only list of motion choices; MotionSelectIndex is a position in this list.
		/// </summary>
		public string[] MotionSource
		{
			get { return _motionSource; }
		}
		public int MotionSelectIndex
		{
			get {
				return _motionSelectIndex;
			}
			// Only a real change notifies and calls UpdateTimeInterpolation;
			// RefreshMotionSelectedIndex writes the field directly to avoid that call.
			set
			{
				if (_motionSelectIndex!=value)
				{
					_motionSelectIndex=value;
					OnPropertyChanged("MotionSelectIndex");
					UpdateTimeInterpolation();
				}
			}
		}


		/// <summary>
		/// Returns a new list on each read, holding at most the first three presets, or null when
		/// the bag has no preset list.
		/// </summary>
		public IList<IOperatorPreset> StaticPresets
		{
			get
			{
				IList<IOperatorPreset> presets = null;
				if (HasPresets)
				{
					presets = new List<IOperatorPreset>();
					for (int i = 0; i < 3 && i < _formatOpBag.Presets.Count; i++)
					{
						presets.Add(_formatOpBag.Presets[i]);
					}
				}
				return presets;
			}
		}
		/// <summary>
		/// Both preset groups rely on this: without a bag or preset list they return null rather
		/// than an empty list.
		/// </summary>
		bool HasPresets { get { return _formatOpBag != null && _formatOpBag.Presets != null; } }

		/// <summary>
		/// Holds the presets from index 3 onward, so it is empty, not null, when the bag has three
		/// or fewer.
		/// </summary>
		public IList<IOperatorPreset> AnimationPresets
		{
			get
			{
				IList<IOperatorPreset> presets = null;
				if (HasPresets)
				{
					presets = new List<IOperatorPreset>();
					for (int i = 3; i < _formatOpBag.Presets.Count; i++)
					{
						presets.Add(_formatOpBag.Presets[i]);
					}
				}
				return presets;
			}
		}
		/// <summary>
		/// A new non-null preset is applied by name unless a load is in progress. Its index is then
		/// saved and the change reported.
		/// </summary>
		public IOperatorPreset CurrentStaticPreset
		{
			get { return _currentStaticPreset; }
			set
			{
				if (_currentStaticPreset != value)
				{
					_currentStaticPreset = value;
					if (_currentStaticPreset != null && !IgnorePAZPresetUpdate)
					{
						SetPresetGALROZA(_currentStaticPreset);
					}
					SaveCurrentStaticPresetIndex();
					OnPropertyChanged("CurrentStaticPreset");
				}
				// Cleared on every assignment, even an unchanged one, so a flag set by a Load
				// method only covers the one assignment that follows it.
				IgnorePAZPresetUpdate = false;
			}
		}

		public IOperatorPreset CurrentAnimationPreset
		{
			get { return _currentAnimationPreset; }
			set
			{
				if (_currentAnimationPreset != value)
				{
					_currentAnimationPreset = value;
					if (_currentAnimationPreset != null && !IgnorePAZPresetUpdate)
					{
						SetPresetGALROZA(_currentAnimationPreset);
					}
					SaveCurrentAnimationPresetIndex();
					OnPropertyChanged("CurrentAnimationPreset");
				}
				IgnorePAZPresetUpdate = false;
			}
		}

		/// <summary>
		///     Saves the index of the current static preset.
		/// </summary>
		void SaveCurrentStaticPresetIndex()
		{
			// Skipped while loading so an index read from the clip is not written straight back.
			if (IgnorePAZPresetUpdate)
				return;

			List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
			// IndexOf yields -1 when no current preset is in the static group, and -1 is saved as
			// is.
			OperatorInterpolationAction action = GetSavePresetIndexAction(111, StaticPresets.IndexOf(CurrentStaticPreset));
			actions.Add(action);

			ModifyFormatterInterpolationGALROZA(actions.ToArray(), true);
		}

		/// <summary>
		///     Saves the index of the current animation preset.
		/// </summary>
		void SaveCurrentAnimationPresetIndex()
		{
			if (IgnorePAZPresetUpdate)
				return;
			
			List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
			// Animation preset indexes go to parameter 112, kept apart from the static index in
			// 111.
			OperatorInterpolationAction action = GetSavePresetIndexAction(112,AnimationPresets.IndexOf(CurrentAnimationPreset));
			actions.Add(action);
			
			ModifyFormatterInterpolationGALROZA(actions.ToArray(), true);
		}

		OperatorInterpolationAction GetSavePresetIndexAction(int Id, int index)
		{
			// The index is written with SetValue at time 0, as one unanimated value rather than a
			// keyframe.
			const int NOT_ANIMATED_PARAMETER_TIME = 0;
			OperatorInterpolationAction action = new OperatorInterpolationAction();
			ParameterValue newPV = new TypedParameterValue<int>(ParameterType.Int32, index);
			ParameterPoint newPP = new ParameterPoint(newPV, new MTime(NOT_ANIMATED_PARAMETER_TIME));
			action.key = new Keyframe(newPP);
			action.ParameterID = Id;
			action.type = OperatorInterpolationActionType.SetValue;
			return action;
		}
		/// <summary>
		/// Returns a copy of the given actions with both current preset indexes appended, so a
		/// batch also records the preset state.
		/// </summary>
		OperatorInterpolationAction[] AddSavePresetIndexActionToActions(OperatorInterpolationAction[] actions)
		{
			List<OperatorInterpolationAction> allActions = new List<OperatorInterpolationAction>(actions);
			allActions.Add(GetSavePresetIndexAction(111, StaticPresets.IndexOf(CurrentStaticPreset)));
			allActions.Add(GetSavePresetIndexAction(112, AnimationPresets.IndexOf(CurrentAnimationPreset)));
			return allActions.ToArray();
		}
		/// <summary>
		/// Reads the saved index from parameter 111 at time zero, defaulting to -1 when it is
		/// absent. An index outside the static group keeps the current preset.
		/// </summary>
		void LoadCurrentStaticPresetIndex(IOperatorProperty iop)
		{
			if (iop == null)
				return;

			IParameter argb = iop.GetParameter(111);
			int index=-1;
			if(argb!=null)
			{
				ParameterValue valueII = argb.InterpolatedValue(MTime.Zero);
				if(valueII != null)
				{
					index = (valueII as TypedParameterValue<int>).Value;
				}
			}
			// The flag stops the setter from reapplying the preset and resaving its index.
			IgnorePAZPresetUpdate = true;
			CurrentStaticPreset = IsIndexValidForList(index, StaticPresets) ? StaticPresets[index] : CurrentStaticPreset;
			// Raised here as well because the setter only notifies when the preset actually
			// changes.
			OnPropertyChanged("CurrentStaticPreset");
		}
		void LoadCurrentAnimationPresetIndex(IOperatorProperty iop)
		{
			if (iop == null)
				return;
			
			// Same as the static load, but for the animation group and parameter 112.
			IParameter argb = iop.GetParameter(112);
			int index = -1;
			if (argb != null)
			{
				ParameterValue valueII = argb.InterpolatedValue(MTime.Zero);
				if (valueII != null)
				{
					index = (valueII as TypedParameterValue<int>).Value;
				}
			}
			IgnorePAZPresetUpdate = true;
			CurrentAnimationPreset = IsIndexValidForList(index, AnimationPresets) ? AnimationPresets[index] : CurrentAnimationPreset;
			OnPropertyChanged("CurrentAnimationPreset");
		}

		/// <summary>
		/// Null lists and out-of-range indexes are rejected, so -1 or 3 against a three-item list
		/// gives false.
		/// </summary>
		bool IsIndexValidForList(int index, IList<IOperatorPreset> presets)
		{
			if (presets == null)
				return false;

			return (0 <= index && index < presets.Count);
		}

		public PanAndZoomEditMode EditMode
		{
			get
			{
				return _editMode;
			}
			// A real change applies the format stored for the new mode, because RefreshPAZEditMode
			// is called with isSetProperty true.
			set
			{
				if (_editMode != value)
				{
					_editMode = value;
					RefreshPAZEditMode(true);
				}
			}
		}
		public Visibility PresetVis
		{
			get { return _presetVis; }
			set
			{
				if (_presetVis != value)
				{
					_presetVis = value;
					OnPropertyChanged("PresetVis");
				}
			}
		}
		/// <summary>
		/// Derived from the edit mode; RefreshPAZEditMode raises its change notice.
		/// </summary>
		public Visibility StaticPresetsVisible
		{
			get
			{
				if (_editMode == PanAndZoomEditMode.Static)
				{
					return Visibility.Visible;
				}
				else
				{
					return Visibility.Collapsed;
				}
			}
		}
		public Visibility AnimationPresetsVisible
		{
			get
			{
				if (_editMode == PanAndZoomEditMode.Animated)
				{
					return Visibility.Visible;
				}
				else
				{
					return Visibility.Collapsed;
				}
			}
		}
		public Visibility PresetSizeVis
		{
			get { return _presetSizeVis; }
			set
			{
				if (_presetSizeVis != value)
				{
					_presetSizeVis = value;
					OnPropertyChanged("PresetSizeVis");
				}
			}
		}


		public ObservableCollection<String> PresetSizeList
		{
			get { return _presetSizeList; }
			set
			{
				if (_presetSizeList != value)
				{
					_presetSizeList = value;
					OnPropertyChanged("PresetSizeList");
				}
			}
		}

		public String CurrentPresetSize
		{
			get { return _currentPresetSize; }
			// Recognised sizes are applied at once through a formatter action. Any other string is
			// still stored and reported but applies nothing.
			set
			{
				if (_currentPresetSize != value)
				{
					_currentPresetSize = value;
					OnPropertyChanged("CurrentPresetSize");
					switch (_currentPresetSize)
					{
						case "Default":
							SetPropertyGALROZAByAction(GetAction(PresetSize.Default));
							break;
						case "480P":
							SetPropertyGALROZAByAction(GetAction(PresetSize._480P));
							break;
						case "720P":
							SetPropertyGALROZAByAction(GetAction(PresetSize._720P));
							break;
						case "1080P":
							SetPropertyGALROZAByAction(GetAction(PresetSize._1080P));
							break;
						case "2K":
							SetPropertyGALROZAByAction(GetAction(PresetSize._2K));
							break;
						case "4K":
							SetPropertyGALROZAByAction(GetAction(PresetSize._4K));
							break;
					}
				}
			}
		}

		/// <summary>
		/// Shown in Animated and Fly modes, hidden in Static.
		/// </summary>
		public Visibility IsShowPAZCountDownRadioButton
		{
			get
			{
				if (_editMode==PanAndZoomEditMode.Static)
				{
					return Visibility.Collapsed;
				}
				else
				{
					return Visibility.Visible;
				}
			}
		}
		public bool IsPAZCountDownOn
		{
			get
			{
				return _isPAZCountDownOn;
			}
			set
			{
				if (_isPAZCountDownOn!=value)
				{
					_isPAZCountDownOn=value;
					OnPropertyChanged("IsPAZCountDownOn");
				}
			}
		}
		public bool IsStayIn
		{
			get
			{
				return _isStayIn;
			}
			set
			{
				if (_isStayIn!=value)
				{
					_isStayIn=value;
					OnPropertyChanged("IsStayInTheArea");
				}
			}
		}

		/// <summary>
		/// True only in Animated mode; RefreshMotionSelectedIndex reads keyframes only when this
		/// holds.
		/// </summary>
		public bool CanSmoothInterpolation { get { return _editMode == PanAndZoomEditMode.Animated; } }

		/// <summary>
		/// Notifications are raised first, then per-mode state is set. With isSetProperty false,
		/// the stored format is not applied and only the visibilities and countdown flag change.
		/// </summary>
		private void RefreshPAZEditMode(bool isSetProperty)
		{
			OnPropertyChanged("EditMode");
			OnPropertyChanged("CanSmoothInterpolation");
			OnPropertyChanged("IsShowPAZCountDownRadioButton");
			OnPropertyChanged("TheFormatBag");
			IsOnTheFlyEditMode(_editMode == PanAndZoomEditMode.Fly);
			switch (_editMode)
			{
				case PanAndZoomEditMode.Static:
					if (isSetProperty)
					{
						SetPropertyGALROZA(_staticFormat);
					}
					PresetVis = Visibility.Visible;
					PresetSizeVis = Visibility.Collapsed;
					IsPAZCountDownOn = false;
					break;
				case PanAndZoomEditMode.Animated:
					if (isSetProperty)
					{
						SetPropertyGALROZA(_animatedFormat);
					}
					PresetVis = Visibility.Visible;
					PresetSizeVis = Visibility.Collapsed;
					// Countdown is on for Animated and Fly and off for Static, matching when
					// IsShowPAZCountDownRadioButton shows it.
					IsPAZCountDownOn = true;
					break;
				case PanAndZoomEditMode.Fly:
					if (isSetProperty)
					{
						SetPropertyGALROZA(_onTheFlyFormat);
					}
					PresetVis = Visibility.Collapsed;
					PresetSizeVis = Visibility.Visible;
					IsPAZCountDownOn = true;
					break;
			}
			OnPropertyChanged("StaticPresetsVisible");
			OnPropertyChanged("AnimationPresetsVisible");
		}

		/// <summary>
		/// Each read sets the first bag item's visibility: hidden in Fly mode, shown otherwise.
		/// </summary>
		public ValuePropertyBag TheFormatBag
		{
			get
			{
				if (_formatOpBag.TheBag != null && _formatOpBag.TheBag.Count > 0)
				{
					if (_editMode == PanAndZoomEditMode.Fly)
						_formatOpBag.TheBag[0].Visible = false;
					else
						_formatOpBag.TheBag[0].Visible = true;
				}

				return _formatOpBag.TheBag;
			}
		}

		///<summary>
		///Given a PPSource or EffectsSourceData ValueProperty, what ParameterID does it go with? 
		///returns zero if the property is not part of the current bag
        ///</summary>
		public int GetParameterIDForValueProperty(ValuePropertyBase BagItem)
		{
			return _formatOpBag.GetParameterIDForValueProperty(BagItem);
		}

		public IOperatorProperty FormatterProperty
		{
			get
			{
				return _FormatterProperty;
			}
			set
			{
				if (_FormatterProperty != value)
				{
					_FormatterProperty = value;
				}
			}
		}
        private void UpdateFormatterParameter()
        {
            if (null == _FormatterProperty)
			{
				return;
			}
			// Samples the formatter at the playhead relative to the clip's RecIn.
			_FormatterParameter=PZParameterFromIOperatorProperty(new MTime((double)(Position-RecIn)));
		}
		/// <summary>
		/// Parameters 0 to 3 are read as zoom, x, y and r, each a double at the given time. A
		/// default PZParameter is returned when there is no formatter property.
		/// </summary>
		PZParameter PZParameterFromIOperatorProperty(MTime pos)
		{

            PZParameter freshOne = new PZParameter();
			if (null==_FormatterProperty)
			{
				return freshOne;
			}
			freshOne.zoom = (((TypedParameterValue<double>)_FormatterProperty.Parameters[0].InterpolatedValue(pos)).Value);
			freshOne.x = (((TypedParameterValue<double>)_FormatterProperty.Parameters[1].InterpolatedValue(pos)).Value);
			freshOne.y = (((TypedParameterValue<double>)_FormatterProperty.Parameters[2].InterpolatedValue(pos)).Value);
			freshOne.r = (((TypedParameterValue<double>)_FormatterProperty.Parameters[3].InterpolatedValue(pos)).Value);
			return freshOne;
		}

		private void InitFormatterMaths()
		{
			iCFS = PublicInterface.Get<ICustomFormatterSupport>();

            var videoformat = VideoFormat;
			if (iCFS != null)
			{
				// Display width is PixelX × PixelAspect, so 1440 pixels at aspect 4/3 gives 1920,
				// scaled with FitAspectCrop.
				iCFS.Init(
					videoformat.PixelX.Value,
					videoformat.PixelY.Value,
					videoformat.PixelAspect.Value,
					(videoformat.PixelX.Value * videoformat.PixelAspect.Value),
					videoformat.PixelY.Value,
					FormatterScalerModes.FitAspectCrop);
			}
		}
		/// <summary>
		/// Returns false when inactive, when the sequence, track, registry or property is missing,
		/// when no command is made, or when the context cannot be locked. A simulation runs
		/// asynchronously and returns true at once.
		/// </summary>
		private bool SetPropertyGALROZA(IOperatorProperty NewProp, bool bSimulate = false)
		{			
			if (!IsActive)
			return false;

            // Runs before the null checks, so it runs even when the call later returns false.
            CheckPanAndZoomEffect();

			if (_cmdRegistry == null || _seq == null || _track == null || NewProp == null)
				return false;

			IFormatterPropertySetCommand cmd = _cmdRegistry.CreateCommand<IFormatterPropertySetCommand>();
			if (cmd == null)
				return false;

			cmd.SetEditMode(SequenceEditMode.SEQ_EDIT_MODE_EFFECTS);
			cmd.SetSequence(_seq.ObjectId);
			cmd.TrackIndex = _trackIndex;
			cmd.ClipIndex = _clipIndex;
			cmd.Simulate = bSimulate;
			cmd.EffectDuration = Duration;
			cmd.SetNewProp(NewProp);

			if (!CommandSequence.TryLockContext(cmd, 0))
				return false;
			
			if (bSimulate == true)
			{
				CommandSequence.ExecuteAsync(cmd);
				return true;
			}
			else
				return CommandSequence.Execute(cmd);
		}
		/// <summary>
		/// Works like SetPropertyGALROZA but sends the preset by name and never simulates, so the
		/// result is always that of the synchronous Execute.
		/// </summary>
		private bool SetPresetGALROZA(IOperatorPreset preset)
		{
			CheckPanAndZoomEffect();

			if (_cmdRegistry == null || _seq == null || _track == null || preset == null)
				return false;

			IFormatterPropertyPresetCommand cmd = _cmdRegistry.CreateCommand<IFormatterPropertyPresetCommand>();
			if (cmd == null)
				return false;

			cmd.SetEditMode(SequenceEditMode.SEQ_EDIT_MODE_EFFECTS);
			cmd.SetSequence(_seq.ObjectId);
			cmd.TrackIndex = _trackIndex;
			cmd.ClipIndex = _clipIndex;
			cmd.Simulate = false;
			cmd.EffectDuration = Duration;
			cmd.SetPresetName(preset.PresetName);
			
			if (!CommandSequence.TryLockContext(cmd, 0))
				return false;

			return CommandSequence.Execute(cmd);

		}

		/// <summary>
		/// Clears all three stored formats and picks Fly when the preset size list is visible,
		/// Static otherwise. It refreshes without applying a property, since none is stored yet.
		/// </summary>
		private void InitPanAndZoom()
		{
			_staticFormat = null;
			_animatedFormat = null;
			_onTheFlyFormat = null;
			FormatterProperty = null;
			if (_presetSizeVis == Visibility.Visible)
			{
				_editMode = PanAndZoomEditMode.Fly;
			}
			else
			{
				_editMode = PanAndZoomEditMode.Static;
			}
			RefreshPAZEditMode(false);
			SetPresetSizeCombobox();
		}

		/// <summary>
		/// The first animated parameter with enabled keyframes sets the index from its first
		/// keyframe's interpolation. Otherwise the index falls back to 0.
		/// </summary>
		public void RefreshMotionSelectedIndex()
		{
			if (CanSmoothInterpolation && (null != _animatedFormat) && (null!=_animatedFormat.Parameters))
			{
				foreach (IParameter parm in _animatedFormat.Parameters)
				{
					if (parm.KeyframesEnabled &&
						parm.Keyframes != null && parm.Keyframes.Count > 0)
					{
						_motionSelectIndex = InterpolationToIntConvert(parm.Keyframes[0].TimeInterpolation);
						OnPropertyChanged("MotionSelectIndex");
						return;
					}
				}
			}
			_motionSelectIndex = 0;
			OnPropertyChanged("MotionSelectIndex");
		}

		/// <summary>
		/// Linear and Hermite both map to 2, so the index cannot tell them apart; unlisted values
		/// fall back to 0 like Hold.
		/// </summary>
		private int InterpolationToIntConvert(TimeInterpolation type)
		{
			switch (type)
			{
				case TimeInterpolation.Hold:
					return 0;
				case TimeInterpolation.VariableSpeed:
					return 1;
				case TimeInterpolation.Linear:
				case TimeInterpolation.Hermite:
					return 2;
				case TimeInterpolation.None:
					return 3;
				default:
					return 0;
			}
		}


	}
}
