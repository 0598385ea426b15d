/*
 * Wraps one value property together with a titler parameter's keyframe list so an editor can show
 * and edit keyframes for that property. The constructor copies the wrapped property's state, stays
 * subscribed to its PropertyChanged to mirror later changes, and adds the wrapped property and an
 * activate toggle as children. Selection by position, next and previous navigation and drag ranges
 * compare keyframe times after adding GetLockTimeShift, while GetKeyframeIndex compares raw times.
 * Copy, paste, grouping, toggle, delete and drag steps raise named changes through OnChange. A
 * drag must begin with StartDragKeyframe before the delta and end calls have any effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents;


namespace Braveren.RenroTia.EditorComponents.Util
{
    [Serializable]
    public class ExtendedTitleParameterValueProperty : ExtendedParameterValuePropertyBase
    {
        /// <summary>
        /// _Parameter may be null; then DefalutValue and the keyframe list stay unset and
        /// KeyframesEnabled keeps its default false.
        /// </summary>
        public ExtendedTitleParameterValueProperty(ValuePropertyBase _ValueProperty, TitlerKeyframeParamter _Parameter, Boolean _EnableKeyframing)
        {
            Name = _ValueProperty.Name;
            Visible = _ValueProperty.Visible;
            Changing = _ValueProperty.Changing;
            Enabled = _ValueProperty.Enabled;
            Selected = _ValueProperty.Selected;
            Hint = _ValueProperty.Hint;
            LockID = _ValueProperty.LockID;
            Tooltip = _ValueProperty.Tooltip;
            DefalutLock = _ValueProperty.DefalutLock;
            if(_Parameter != null)
            {
                DefalutValue = _Parameter.DefaultValue;
            }
            // The copies above are only the starting state; this subscription keeps Visible,
            // Changing, Name, Enabled and Selected in step afterwards.
            _ValueProperty.PropertyChanged += _ValueProperty_PropertyChanged;

            CustomizedControlType = "KeyframedProperty";

            // The field is assigned directly, so the Keyframes setter's paste-stage refresh,
            // selected-keyframe refresh and notification do not run here.
            if (_Parameter != null)
                _keyframes = _Parameter.KeyframeCollection;

            Add(_ValueProperty);
            // Each index is read right after its Add, so it is the position of the child just
            // added; reordering the two Adds changes both indices.
            iValuePropertyIdx = Count - 1;

            // The two flags are always opposite: a property at its default gets enablable true and
            // enabled false, and any other property gets enabled true and enablable false.
            Boolean enablable;
            if (_ValueProperty.IsDefault)
                enablable = true;
            else
                enablable = false;

            Boolean enabled = !_ValueProperty.IsDefault;

            Add(new ActivateParameterProperty("Activate", this.Hint, enabled,	enablable, true, false, null, null));
            iActivatePropIdx = Count - 1;

            // The commands are created before KeyframesEnabled is set, so anything reacting to
            // that change already finds them.
            _NextKeyframeCommand = new ModelCommand(NextKeyframeCommandExecute);
            _PrevKeyframeCommand = new ModelCommand(PrevKeyframeCommandExecute);
            _ToggleKeyframeCommand = new ModelCommand(ToggleKeyframeCommandExecute);
            _DeleteKeyframeCommand = new ModelCommand(DeleteKeyframeCommandExecute);

            // The setter raises its change only when the value differs from the field's default
            // false.
            if (_Parameter != null)
                KeyframesEnabled = _Parameter.IsKeyframeEnabled;
        }

        /// <summary>
        /// Only these five property names are mirrored, and any other change of the wrapped
        /// property is ignored.
        /// </summary>
        private void _ValueProperty_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Visible")
                Visible = (sender as ValuePropertyBase).Visible;
            else if (e.PropertyName == "Changing")
                Changing = (sender as ValuePropertyBase).Changing;
            else if (e.PropertyName == "Name")
                Name = (sender as ValuePropertyBase).Name;
            else if (e.PropertyName == "Enabled")
            {
                Enabled = (sender as ValuePropertyBase).Enabled;
                // Enabled is also pushed to the two child toggles when they exist, so disabling
                // the wrapped property disables them too.
                if (EnableKeyframesProperty != null)
                    EnableKeyframesProperty.Enabled = Enabled;
                if (ActivateParameterProperty != null)
                    ActivateParameterProperty.Enabled = Enabled;
            }
            else if (e.PropertyName == "Selected")
                Selected = (sender as ValuePropertyBase).Selected;
        }
        /// <summary>
        /// Indices into Keyframes of the keyframes picked in the view; as a set, selecting the same
        /// index twice keeps one entry.
        /// </summary>
        private ISet<int> _selectedSubItem = new HashSet<int>();
        public ISet<int> SelectedSubItem
        {
            get
            {
                return _selectedSubItem;
            }
        }
        public void UnSelectAll()
        {
            _selectedSubItem.Clear();
        }
        public void SelectSubItem(int index)
        {
            // Negative indices, such as the -1 returned by GetKeyframeIndex, are ignored.
            if (index >= 0)
                _selectedSubItem.Add(index);
        }
        public Boolean IsHasKeyframeSelected()
        {
            return _selectedSubItem.Count > 0;
        }
        /// <summary>
        /// Compares raw keyframe times, without the lock shift, against time with a tolerance of
        /// 0.00001. It returns the first match, or -1 when no keyframe is that close.
        /// </summary>
        public int GetKeyframeIndex(MTime time)
        {
            int count = Keyframes.Count;
            for (int i = 0; i < count; i++)
            {
                TitlerKeyframe keyFrame = Keyframes[i];
                if (Math.Abs(((MTime)keyFrame.Time) - time) < 0.00001)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Gives the offset from a stored keyframe time to its displayed time, or 0 when either
        /// time is NaN. For example, LockTime 5 and CurTime 2 give 3, so a keyframe stored at 1 is
        /// treated as at 4.
        /// </summary>
        public Double GetLockTimeShift()
        {
            Double ret = 0;
            if (!Double.IsNaN(LockTime) && !Double.IsNaN(CurTime))
                ret = LockTime - CurTime;
            return ret;
        }
        /// <summary>
        /// Equal times do nothing. Setting Position already refreshes the selection and notifies,
        /// and the extra OnChange also reports the move as a model change.
        /// </summary>
        void Seek(double time)
        {
            if (Position != time)
            {
                Position = time;
                OnChange("Position");
            }
        }
        #region View refresh

        /// <summary>
        /// Finds the keyframe at the current position in shifted time, scanning from the end so the
        /// last match wins. When FrameLength is known, both times are first aligned with
        /// MTime.Align; if that pass finds nothing, a second pass compares unaligned times within
        /// 0.00001. A null list leaves no selection.
        /// </summary>
        void RefreshSelectedKeyframe()
        {
            int count = Keyframes != null ? Keyframes.Count : 0;
            var lockTime =GetLockTimeShift();
            MTime posAlign = (MTime)_position;
            if (!Double.IsNaN(_frameLength))
                posAlign = posAlign.Align(_frameLength);
            for (int i = count - 1; i >= 0; i--)
            {
                MTime keyAlign = (MTime)(Keyframes[i].Time+lockTime);
                if (!Double.IsNaN(_frameLength))
                    keyAlign = keyAlign.Align(_frameLength);
                if (Math.Abs(keyAlign - posAlign) < 0.00001)
                {
                    SelectedKeyframe = Keyframes[i];
                    return;
                }
            }
            SelectedKeyframe = null;
            for (int i = count - 1; i >= 0; i--)
            {
                if (Math.Abs(_keyframes[i].Time + lockTime - _position) < 0.00001)
                {
                    SelectedKeyframe = _keyframes[i];
                    return;
                }
            }
            SelectedKeyframe = null;
        }
        /// <summary>
        /// This only ever turns IsPasteStage on: once it is true the method returns at once, and
        /// otherwise it becomes true if any keyframe is in paste stage.
        /// </summary>
        private void RefreshIsPasteStage()
        {
            if (IsPasteStage)
                return;
            int count = Keyframes.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                if (Keyframes[i].IsPasteStage)
                {
                    IsPasteStage = true;
                    return;
                }
            }
        }
        #endregion
        /// <summary>
        /// Compares the keyframe's value with DefalutValue, which is assigned only when the
        /// constructor received a parameter.
        /// </summary>
        public bool GetKeyframeIsDefaultValue(int index)
        {
            var keyFrame = Keyframes[index];
            return keyFrame.Value.EqualValues(DefalutValue);
        }
        /// <summary>
        /// The change is raised before the read, so a handler that sets CanPasteKeyframe
        /// synchronously is reflected in the returned value.
        /// </summary>
        public bool GetCanPasteKeyframe()
        {
           
            OnChange("CanPasteKeyframe");
            return CanPasteKeyframe;
        }
        /// <summary>
        /// IsCut is set before the change is raised, so whatever handles CopyKeyframe can tell a
        /// cut from a copy.
        /// </summary>
        public void CopyKeyframe(Boolean isCut = false)
        {
            IsCut = isCut;
            OnChange("CopyKeyframe");
        }
        public void PasteKeyframe()
        {
            OnChange("PasteKeyframe");
        }
        public void PasteBlankKeyframe()
        {
            OnChange("PasteBlankKeyframe");
        }
        /// <summary>
        /// Group and UnGroup only announce the request; SelectedSubItem is not read here.
        /// </summary>
        public void Group()
        {
            OnChange("GroupSelectedKeyframes");
        }
        public void UnGroup()
        {
            OnChange("UnGroupSelectedKeyframes");
        }
        public void SetDragFrameLength(Double dragFrameLength)
        {
            DragFrameLength = dragFrameLength;
        }
        /// <summary>
        /// These values are only stored. StartDragKeyframe adds DragRecIn to keyframe times when it
        /// picks keyframes by range.
        /// </summary>
        public void SetDragRecIn(Double dragRecIn)
        {
            DragRecIn = dragRecIn;
        }
        private Boolean _isDragingKeyframe = false;
        /// <summary>
        /// For each property in p.SelectProperty, decides which keyframe indices move. It takes
        /// that property's selected sub-items if there are any; otherwise it takes every keyframe
        /// whose time plus that property's lock shift plus this instance's DragRecIn lies within
        /// SelectFromTime..SelectToTime inclusive. With range 2 to 4, shift 0 and DragRecIn 1, a
        /// keyframe at 1.5 (giving 2.5) is taken and one at 3.5 (giving 4.5) is not.
        /// </summary>
        public void StartDragKeyframe(DragTitleKeyframeParameter p)
        {
            if (p.SelectProperty.Count > 0)
            {
                foreach (var item in p.SelectProperty)
                {
                    if (item.SelectedSubItem.Count > 0)
                    {
                        item.DragKeyIndexs = item.SelectedSubItem.ToList();
                    }
                    else
                    {
                        item.DragKeyIndexs = new List<int>();
                        foreach (var key in item.Keyframes)
                        {
                            if ((MTime)(key.Time + item.GetLockTimeShift()+ DragRecIn) >= new MTime(p.SelectFromTime)
                                && (MTime)(key.Time + item.GetLockTimeShift() + DragRecIn)  <= new MTime(p.SelectToTime))
                            {
                                item.DragKeyIndexs.Add(item.Keyframes.IndexOf(key));
                            }
                        }
                    }
                }
            }

            DragParameter = p;
            IsDragingKeyframe = true;
            // Setting Changing to true opens the gate that DragKeyframeDelta and EndDragKeyframe
            // check.
            Changing = true;
        }
        /// <summary>
        /// Stores time as the shift on the shared DragParameter; keyframe times are not changed
        /// here.
        /// </summary>
        public void DragKeyframeDelta(Double time)
        {
            // Changing is also mirrored from the wrapped property, so a Changing change reported
            // by it opens or closes this gate as well.
            if (!Changing)
                return;
            DragParameter.ShiftTime = time;

            OnChange("DragKeyframeDelta");
        }
        /// <summary>
        /// Clears the drag flags before raising EndDragKeyframe, so a repeated end call or a later
        /// delta call is ignored until the next StartDragKeyframe.
        /// </summary>
        public void EndDragKeyframe(Double time)
        {
            if (!Changing)
                return;
            Changing = false;
            IsDragingKeyframe = false;

            DragParameter.ShiftTime = time;

            OnChange("EndDragKeyframe");
        }

        #region properties
        private Boolean _isPasteStage = false;
        #region Get Current Mtime
        public Double LockTime
        {
            get
            {
                return _lockTime;
            }
            set
            {
                if (_lockTime != value)
                {
                    _lockTime = value;
                    OnPropertyChanged("LockTime");
                }
            }
        }
        public Double CurTime
        {
            get
            {
                return _curTime;
            }
            set
            {
                if (_curTime != value)
                {
                    _curTime = value;
                    OnPropertyChanged("CurTime");
                }
            }
        }
        #endregion
        /// <summary>
        /// The setter recomputes SelectedKeyframe before notifying, so listeners of Position
        /// already see the matching selection; CanToggleKeyframe is announced as well.
        /// </summary>
        public Double Position
        {
            get
            {
                return _position;
            }
            set
            {
                if (_position != value)
                {
                    _position = value;
                    RefreshSelectedKeyframe();
                    OnPropertyChanged("Position");
                    OnPropertyChanged("CanToggleKeyframe");
                }
            }
        }
        public object SelectedKeyframe
        {
            get
            {
                return _selectedKeyframe;
            }
            set
            {
                if (_selectedKeyframe != value)
                {
                    _selectedKeyframe = value;
                    OnPropertyChanged("SelectedKeyframe");
                }
            }
        }
        public Boolean KeyframesEnabled
        {
            get
            {
                return _keyframesEnabled;
            }
            set
            {
                if (_keyframesEnabled != value)
                {
                    _keyframesEnabled = value;
                    OnChange("KeyframesEnabled");
                }
            }
        }
        public Double Duration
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

        private Boolean _isKeyframesEnabled = true;
        /// <summary>
        /// The getter resolves IPixieHandler on every read and returns true only when its keyframe
        /// feature is enabled and the local flag is set. The setter changes only the local flag.
        /// </summary>
        public Boolean IsKeyframesEnabled
        {
            get
            {
                IPixieHandler _PixieHandler = PublicInterface.Get<IPixieHandler>();
                return _PixieHandler.IsFeatureEnabled(PixieFeatureenum.KeyFramesFeature) && _isKeyframesEnabled;
            }
            set
            {
                if (_isKeyframesEnabled != value)
                {
                    _isKeyframesEnabled = value;
                    OnPropertyChanged("IsKeyframesEnabled");
                }
            }
        }

        private List<TitlerKeyframe> _keyframes;
        /// <summary>
        /// Replacing the list refreshes the paste-stage flag and the selected keyframe for the new
        /// list before notifying.
        /// </summary>
        public List<TitlerKeyframe> Keyframes
        {
            get
            {
                return _keyframes;
            }
            set
            {
                if (_keyframes != value)
                {
                    _keyframes = value;
                    RefreshIsPasteStage();
                    RefreshSelectedKeyframe();
                    OnPropertyChanged("Keyframes");
                }
            }
        }

        public Boolean IsPasteStage
        {
            get
            {
                return _isPasteStage;
            }
            set
            {
                if (_isPasteStage != value)
                {
                    _isPasteStage = value;
                    OnChange("IsPasteStage");
                }
            }
        }
        public TitlerValue DefalutValue
        {
            get;
            set;
        }
        public List<int> DragKeyIndexs
        {
            get;
            set;
        }
        public Boolean CanPasteKeyframe
        {
            get;
            set;
        }
        public Boolean IsCut
        {
            get;
            set;
        }
        public Double DragFrameLength
        {
            get;
            set;
        }
        public Double DragRecIn
        {
            get;
            set;
        }
        /// <summary>
        /// The setter stores the value without raising any notification.
        /// </summary>
        public Boolean IsDragingKeyframe
        {
            get
            {
                return _isDragingKeyframe;
            }
            set
            {
                if (_isDragingKeyframe != value)
                {
                    _isDragingKeyframe = value;
                }
            }
        }
        private Double _frameLength = Double.NaN;
        /// <summary>
        /// Stays NaN until set, and while it is NaN RefreshSelectedKeyframe skips alignment.
        /// Setting it neither re-runs the selection nor notifies.
        /// </summary>
        public Double FrameLength
        {
            get
            {
                return _frameLength;
            }
            set
            {
                _frameLength = value;
            }
        }
        public DragTitleKeyframeParameter DragParameter
        {
            get;
            private set;
        }
        private Double _uiElementHeight;
        public double UIElementHeight
        {
            get
            {
                return _uiElementHeight;
            }
            set
            {
                if (_uiElementHeight != value)
                {
                    _uiElementHeight = value;
                    OnPropertyChanged("UIElementHeight");
                }
            }
        }
        #endregion
        #region key frame commands
        private ModelCommand _NextKeyframeCommand;
        private ModelCommand _PrevKeyframeCommand;
        private ModelCommand _ToggleKeyframeCommand;
        private ModelCommand _DeleteKeyframeCommand;

        /// <summary>
        /// Seeks to the first keyframe in list order whose shifted time is after Position, which is
        /// the next keyframe only when the list is ordered by time. With keyframes at 1, 3 and 5,
        /// shift 0 and Position 3, it seeks to 5; if no keyframe is later, Position is unchanged.
        /// </summary>
        private void NextKeyframeCommandExecute(object Parameter)
        {
            int count = _keyframes.Count;
            for (int i = 0; i < count; i++)
            {
                if (_keyframes[i].Time + GetLockTimeShift()  > _position)
                {
                    Seek(_keyframes[i].Time + GetLockTimeShift() );
                    return;
                }
            }
        }
        /// <summary>
        /// Scans backwards for a shifted time before Position; with the same keyframes and Position
        /// 3, it seeks to 1.
        /// </summary>
        private void PrevKeyframeCommandExecute(object Parameter)
        {
            int count = _keyframes.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                if (_keyframes[i].Time + GetLockTimeShift() < _position)
                {
                    Seek(_keyframes[i].Time + GetLockTimeShift());
                    return;
                }
            }
        }
        /// <summary>
        /// Toggle and delete only raise the named change, and the keyframe list is not modified in
        /// this class.
        /// </summary>
        private void ToggleKeyframeCommandExecute(object parameter)
        {
            OnChange("ToggleKeyframe");
        }
        private void DeleteKeyframeCommandExecute(object parameter)
        {
            OnChange("DeleteKeyframe");

        }
        public System.Windows.Input.ICommand NextKeyframeCommand { get { return _NextKeyframeCommand; } }
        public System.Windows.Input.ICommand ToggleKeyframeCommand { get { return _ToggleKeyframeCommand; } }
        public System.Windows.Input.ICommand DeleteKeyframeCommand { get { return _DeleteKeyframeCommand; } }
        public System.Windows.Input.ICommand PrevKeyframeCommand { get { return _PrevKeyframeCommand; } }
        #endregion
        #region fields
        private double _position;
        private double _lockTime;
        private double _curTime;
        private double _duration;
        private Boolean _keyframesEnabled;
        private object _selectedKeyframe;
        private Boolean _Display = true;
        #endregion
        public Boolean Display
        {
            get
            {
                return _Display;
            }
            set
            {
                if (_Display != value)
                {
                    _Display = value;
                    OnPropertyChanged("Display");
                }
            }
        }
    }
}
