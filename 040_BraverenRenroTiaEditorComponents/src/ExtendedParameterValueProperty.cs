/*
 * Wraps a plain value property in a bag that adds keyframe navigation, selection and drag state
 * for a timeline editor. The constructor copies the wrapped property's display state and keeps it
 * mirrored through a PropertyChanged handler. It also adds the value, an optional Enable Keyframes
 * child and an Activate child. Before they are compared with Position, keyframe times are shifted
 * by LockTime minus CurTime and, when FrameLength is set, passed through Align. Keyframes and
 * their anchor points share one flat index used by the selection and lookup methods. Edits such as
 * toggle, copy, paste, group and drag are not carried out here but reported by name through
 * OnChange.
 */
namespace Braveren.RenroTia.EditorComponents.Util
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;
    using Braveren.AppFramework;
    using Braveren.AppFramework.WPF;
    using Braveren.RenroTia.Api;
    using Braveren.RenroTia.ElromexTools;
    using Braveren.TaltaNia;
    using ICommand = System.Windows.Input.ICommand;

    /// <summary>
    /// Value property that also includes support for keyframing. Intended for use with WPF and VariantParameterValue values only.
    /// </summary>
    [Serializable]
    public class ExtendedParameterValueProperty : ExtendedParameterValuePropertyBase
    {
        /// <summary>
        /// NaN marks an unset frame length. The navigation and selection methods test it with
        /// double.NaN.Equals, which, unlike ==, returns true when both values are NaN, and they
        /// skip Align in that case.
        /// </summary>
        private double _frameLength = double.NaN;
        /// <summary>
        /// Default value reported by the engine parameter; GetKeyframeIsDefaultValue compares
        /// points against it.
        /// </summary>
        private ParameterValue _defaultValue;
        /// <summary>
        /// Taken from the parameter in the constructor and afterwards replaced only through the
        /// Keyframes setter.
        /// </summary>
        private IList<Keyframe> _Keyframes;
        private bool _isPasteStage;

        private bool _keyframesEnabled;
        private double _duration;
        private double _position;
        /// <summary>
        /// _lockTime and _curTime both start at 0, so GetLockTimeShift returns 0 until one of them
        /// is set.
        /// </summary>
        private double _lockTime;
        private double _curTime;
        private bool _isDragingKeyframe;
        /// <summary>
        /// Holds the keyframe found at the current position, or null, as chosen by
        /// RefreshSelectedKeyframe.
        /// </summary>
        private object _selectedKeyframe;

        // Commands
        private ModelCommand _NextKeyframeCommand;
        private ModelCommand _PrevKeyframeCommand;
        private ModelCommand _ToggleKeyframeCommand;

        /// <summary>
        /// A keyframeable wrapper, as the three-argument form with keyframing enabled.
        /// </summary>
        public ExtendedParameterValueProperty(ValuePropertyBase _ValueProperty, IParameter _Parameter)
            : this(_ValueProperty, _Parameter, true)
        {
        }

        /// <summary>
        /// The outermost bag this property sits in; null when it sits in none.
        /// </summary>
        public ValuePropertyBag GetRootPropertyBag()
        {
            // Walks up Parent links and stops at the first bag whose own Parent is null.
            ValuePropertyBag root = Parent;
            while (root != null && root.Parent != null)
            {
                root = root.Parent;
            }
            return root;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_ValueProperty"> Value property of the conventional value parameter that shall be keyframeable.</param>
        /// <param name="_Parameter"> The IParameter of the video engine.</param>
        /// <param name="_EnableKeyframing"> Whether to enable keyframing.</param>
        public ExtendedParameterValueProperty(ValuePropertyBase _ValueProperty, IParameter _Parameter, bool _EnableKeyframing)
        {
            // initialize any properties in our base class that we need
            Name = _ValueProperty.Name;
            // Display state is copied once here. Later changes to Visible, Changing, Name, Enabled
            // and Selected arrive through the handler subscribed below, while Hint, LockID,
            // Tooltip and DefalutLock keep the values copied here.
            Visible = _ValueProperty.Visible;
            Changing = _ValueProperty.Changing;
            Enabled = _ValueProperty.Enabled;
            Selected = _ValueProperty.Selected;
            Hint = _ValueProperty.Hint;
            LockID = _ValueProperty.LockID;
            Tooltip = _ValueProperty.Tooltip;
            DefalutLock = _ValueProperty.DefalutLock;

            _ValueProperty.PropertyChanged += new PropertyChangedEventHandler(_ValueProperty_PropertyChanged);

            // define the control type to use for this interface
            this.CustomizedControlType = "KeyframedProperty";

            // store keyframes
            _Keyframes = _Parameter.Keyframes;

            // store default value
            _defaultValue = _Parameter.GetDefaultParameterValue();

            // add the value parameter
            this.Add(_ValueProperty);
            // Each child index is taken as Count - 1 right after its Add, so the indices depend on
            // this order: value first, then the optional Enable Keyframes child, then Activate.
            iValuePropertyIdx = Count - 1;

            // add the enable keyframes parameter (if the parameter is keyframeable)
            if (_EnableKeyframing == true && _Parameter.SupportedInterpolationTypes != 0)
            {
                // Added only when keyframing is requested and the parameter reports a nonzero set
                // of interpolation types; otherwise iKeyframePropIdx is not assigned here.
                this.Add(new EnableKeyframesProperty("Enable Keyframes",
                                                 Hint,
                                                 _Parameter.KeyframesEnabled,
                                                 true,
                                                 true,
                                                 false,
                                                 null,
                                                 null));

                iKeyframePropIdx = Count - 1;
            }

            // add the activate parameter
            var active = !_ValueProperty.IsDefault;

            // Deactivation is offered only if the engine allows it and the parameter is either not
            // yet activated or still at its default. Example: CanDeactivate true, IsActivated true
            // and a non-default value give false.
            var canDeactivate = _Parameter.CanDeactivate &&
                                (!_Parameter.IsActivated || _ValueProperty.IsDefault);

            // The Activate child starts checked exactly when the wrapped value is not at its
            // default. It is added last, so iActivatePropIdx is the final index.
            this.Add(new ActivateParameterProperty("Activate", Hint, active, canDeactivate, true, false, null, null));
            iActivatePropIdx = Count - 1;

            // create our commands
            _NextKeyframeCommand = new ModelCommand(NextKeyframeCommandExecute, null);
            _PrevKeyframeCommand = new ModelCommand(PrevKeyframeCommandExecute, null);
            _ToggleKeyframeCommand = new ModelCommand(ToggleKeyframeCommandExecute, null);
        }

        /// <summary>
        /// Copies only Visible, Changing, Name, Enabled and Selected from the sender; any other
        /// property name is ignored. Because Changing is mirrored, the wrapped property can also
        /// open or close the guards in DragKeyframeDelta and EndDragKeyframe.
        /// </summary>
        private void _ValueProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Visible")
            {
                this.Visible = (sender as ValuePropertyBase).Visible;
            }
            else if (e.PropertyName == "Changing")
            {
                this.Changing = (sender as ValuePropertyBase).Changing;
            }
            else if (e.PropertyName == "Name")
            {
                this.Name = (sender as ValuePropertyBase).Name;
            }
            else if (e.PropertyName == "Enabled")
            {
                // Enabled is also pushed down to the Enable Keyframes and Activate children when
                // they exist, so both follow the value's Enabled state.
                this.Enabled = (sender as ValuePropertyBase).Enabled;

                if (this.EnableKeyframesProperty != null)
                    this.EnableKeyframesProperty.Enabled = this.Enabled;
                if (this.ActivateParameterProperty != null)
                    this.ActivateParameterProperty.Enabled = this.Enabled;
            }
            else if (e.PropertyName == "Selected")
            {
                this.Selected = (sender as ValuePropertyBase).Selected;
            }
        }

        #region Properties

        #region InterfaceProperty

        /// <summary>
        /// A list of keyframes.
        /// </summary>
        public IList<Keyframe> Keyframes
        {
            get { return _Keyframes; }
            set
            {
                // The comparison is by reference, so a list mutated in place does not get past it.
                // RefreshKeyframes raises the notification without this check.
                if (_Keyframes != value)
                {
                    _Keyframes = value;

                    // Selection and paste stage are recomputed from the new list before the change
                    // is announced, so listeners read state that already matches the new list.
                    RefreshSelectedKeyframe();
                    RefreshIsPasteStage();

                    OnPropertyChanged(nameof(Keyframes));
                }
            }
        }

        /// <summary>
        /// RefreshIsPasteStage sets this to true when any key is in paste stage; nothing in this
        /// class sets it back to false. Changes are reported through OnChange rather than
        /// OnPropertyChanged.
        /// </summary>
        public bool IsPasteStage
        {
            get
            {
                return this._isPasteStage;
            }

            set
            {
                if (this._isPasteStage != value)
                {
                    this._isPasteStage = value;
                    OnChange(nameof(this.IsPasteStage));
                }
            }
        }


        /// <summary>
        /// Setting this raises no notification and triggers no refresh, so a new frame length takes
        /// effect at the next navigation or selection refresh.
        /// </summary>
        public double FrameLength
        {
            get { return _frameLength; }
            set { _frameLength = value; }
        }

        /// <summary>
        /// Call this to refresh the keyframes.
        /// </summary>
        public void RefreshKeyframes()
        {
            // Announces Keyframes without changing the reference, for a list whose contents
            // changed in place. Unlike the setter, it does not recompute SelectedKeyframe or
            // IsPasteStage.
            OnPropertyChanged(nameof(Keyframes));
        }

        // Copy Parameter
        public bool CanPasteKeyframe { get; set; }

        /// <summary>
        /// Returns true for the same reference. Otherwise both lists must be non-null and have the
        /// same count, and each index must pass Keyframe's != test and match on key GroupID. Order
        /// matters: the same keys in a different order compare unequal.
        /// </summary>
        public bool CompareKeyframes(IList<Keyframe> first, IList<Keyframe> second)
        {
            if (first == second)
            {
                return true;
            }

            if ((first == null) || (second == null))
            {
                return false;
            }

            if (first.Count != second.Count)
            {
                return false;
            }

            for (var i = 0; i < first.Count; i++)
            {
                if (first[i] != second[i])
                {
                    return false;
                }
                if (first[i].key.GroupID != second[i].key.GroupID)
                {
                    return false;
                }
            }

            return true;
        }

        private bool _isKeyframesEnabled = true;

        /// <summary>
        /// If true, enable keyframes.
        /// </summary>
        public bool IsKeyframesEnabled
        {
            get
            {
                // The feature check runs on every read. The setter stores only the local flag and
                // notifies only when that flag changes.
                var pixieHandler = PublicInterface.Get<IPixieHandler>();
                return pixieHandler.IsFeatureEnabled(PixieFeatureenum.KeyFramesFeature) && this._isKeyframesEnabled;
            }
            set
            {
                if (this._isKeyframesEnabled != value)
                {
                    this._isKeyframesEnabled = value;
                    OnPropertyChanged(nameof(this.IsKeyframesEnabled));
                }
            }
        }

        /// <summary>
        /// If true, keyframes are currently enabled.  Users can disable or enable the keyframing to allow for a value to be constant without eliminating the keyframing.
        /// </summary>
        public bool KeyframesEnabled
        {
            get
            {
                return this._keyframesEnabled;
            }

            set
            {
                // This flag is separate from IsKeyframesEnabled and is reported through OnChange
                // instead of OnPropertyChanged.
                if (this._keyframesEnabled != value)
                {
                    this._keyframesEnabled = value;
                    OnChange(nameof(this.KeyframesEnabled));
                }
            }
        }

        public bool CanToggleKeyframe
        {
            get
            {
                // False only when the position is exactly 0. Any other value allows toggling, even
                // one within the DoubleEquals tolerance of 0.
                return !(this._position == 0);
            }
        }

        /// <summary>
        /// Duration of the timeline.
        /// </summary>
        public double Duration
        {
            get
            {
                return this._duration;
            }
            set
            {
                if (this._duration != value)
                {
                    this._duration = value;
                    OnPropertyChanged(nameof(this.Duration));
                }
            }
        }

        /// <summary>
        /// Current position in the timeline.
        /// </summary>
        public double Position
        {
            get
            {
                return this._position;
            }
            set
            {
                if (this._position != value)
                {
                    // The value is stored before RefreshSelectedKeyframe runs because that method
                    // reads _position. Afterwards both Position and CanToggleKeyframe, which is
                    // derived from it, are notified.
                    this._position = value;
                    RefreshSelectedKeyframe();
                    OnPropertyChanged(nameof(this.Position));
                    OnPropertyChanged(nameof(this.CanToggleKeyframe));
                }
            }
        }

        /// <summary>
        /// Time used for the lock value of all other parameters
        /// </summary>
        public double LockTime
        {
            get
            {
                return this._lockTime;
            }
            set
            {
                // Together with CurTime it gives the shift added to keyframe times. Changing it
                // does not refresh SelectedKeyframe by itself.
                if (this._lockTime != value)
                {
                    this._lockTime = value;
                    OnPropertyChanged(nameof(this.LockTime));
                }
            }
        }

        /// <summary>
        /// Time used for current open parameter
        /// </summary>
        public double CurTime
        {
            get
            {
                return this._curTime;
            }
            set
            {
                if (this._curTime != value)
                {
                    this._curTime = value;
                    OnPropertyChanged(nameof(this.CurTime));
                }
            }
        }

        public bool IsDragingKeyframe
        {
            get
            {
                return this._isDragingKeyframe;
            }
            set
            {
                // StartDragKeyframe sets this and EndDragKeyframe clears it; the setter raises no
                // notification.
                if (this._isDragingKeyframe != value)
                {
                    this._isDragingKeyframe = value;
                }
            }
        }

        /// <summary>
        /// CopyKeyframe sets this before it raises CopyKeyframe, so a handler of that change can
        /// tell a cut from a copy.
        /// </summary>
        public bool IsCut
        {
            get;
            set;
        }

        public object SelectedKeyframe
        {
            get
            {
                return this._selectedKeyframe;
            }
            set
            {
                // Comparison on object is by reference, so selecting the same keyframe again
                // raises nothing.
                if (this._selectedKeyframe != value)
                {
                    this._selectedKeyframe = value;
                    this.OnPropertyChanged(nameof(this.SelectedKeyframe));
                }
            }
        }

        /// <summary>
        /// SetDragFrameLength writes this and also copies it to locked properties.
        /// </summary>
        public double DragFrameLength
        {
            get;
            set;
        }

        #endregion InterfaceProperty

        #region ValueProperty

        /// <summary>
        /// Convert the VariantParameterValue to a string (WPF only).
        /// </summary>
        /// <returns> The string. </returns>
        public override string ValueToText()
        {
            // Joins each sub-property's text with ';' in list order. For example, three properties
            // holding 1, 2 and 3 become "1;2;3"; a missing value or list yields the literal text
            // "null".
            if (this.Value == null || this.Value.ValuePropertyList == null)
            {
                return "null";
            }

            // build the string from the value properties
            string Text = "";
            foreach (ValuePropertyBase VP in this.Value.ValuePropertyList)
            {
                if (Text != "")
                {
                    Text += ";";
                }

                Text += VP.ValueToText();
            }

            return Text;
        }

        /// <summary>
        /// Update the VariantParameterValue from a string (WPF only).
        /// </summary>
        /// <param name="text"> Text to extract value from.</param>
        public override void TextToValue(string text)
        {
            string delimiter = ";";
            // The reverse of ValueToText: splits on ';' and hands word i to sub-property i. Words
            // beyond the property count are ignored.
            string[] words = text.Split(delimiter.ToCharArray());

            if (this.Value != null && this.Value.ValuePropertyList != null)
            {
                for (int i = 0; i < this.Value.ValuePropertyList.Count; i++)
                {
                    this.Value.ValuePropertyList[i].TextToValue(words[i]);
                }
            }
        }

        /// <summary>
        /// Get the minimum range value for the value property.  Used only in cases where zero is not the absolute minimium (ValuePropertyDouble)
        /// </summary>
        /// <returns> The minimum range.</returns>
        public override double GetMinRange()
        {
            if (this.Value == null || this.Value.ValuePropertyList == null)
            {
                return 0;
            }

            // get min range from the first VariantParameterValue property that has one
            double MinRange = 0;
            // Only the first ValuePropertyDouble counts. For example, a non-double property
            // followed by two doubles yields the first double's MinRange, and a list with no
            // doubles gives 0.
            foreach (ValuePropertyBase VP in this.Value.ValuePropertyList)
            {
                if (VP is ValuePropertyDouble)
                {
                    MinRange = (VP as ValuePropertyDouble).MinRange;
                    break;
                }
            }

            return MinRange;
        }

        #endregion ValueProperty

        #endregion Properties

        private void Seek(double time)
        {
            // Does nothing when the time already matches. Otherwise it goes through the Position
            // setter, which refreshes the selection and notifies, and then also raises OnChange
            // for Position.
            if (this.Position != time)
            {
                this.Position = time;
                this.OnChange(nameof(this.Position));
            }
        }

        /// <summary>
        /// Obtain the time shift from the current open parameter to the locked parameter
        /// </summary>
        /// <returns> time shift</returns>
        public double GetLockTimeShift()
        {
            // Example: LockTime 5 and CurTime 2 give 3, so a keyframe stored at 1 appears at 4 on
            // this timeline. If either time is NaN, double.NaN.Equals detects it and the shift
            // stays 0.
            double shift = 0;
            if (!double.NaN.Equals(LockTime) &&
                !double.NaN.Equals(CurTime))
            {
                shift = LockTime - CurTime;
            }
            return shift;
        }

        public bool GetKeyframeIsDefaultValue(int index)
        {
            // index is the flat index used by GetParameterPoint; an index past the end yields
            // default(ParameterPoint).
            var point = this.GetParameterPoint(index);

            return point.Value.EqualValues(this._defaultValue);
        }

        #region NextKeyframeCommand

        public ICommand NextKeyframeCommand => this._NextKeyframeCommand;

        private void NextKeyframeCommandExecute(Object Parameter)
        {
            // Scans keyframes in list order, checking each key before its anchor points, and seeks
            // to the first time strictly later than the current position; if none is later, the
            // position stays. This gives the next point in time only when the list is in time
            // order. Example: position 2, no shift, keys at 1 (anchor 1.5) and 3; neither 1 nor
            // 1.5 is later, so it seeks to 3.
            var keyframeCount = Keyframes.Count;

            // The current position goes through the same Align as every candidate time, so both
            // sides of the comparison are aligned alike.
            MTime currentTime = (MTime)_position;
            if (!double.NaN.Equals(_frameLength))
            {
                currentTime = currentTime.Align(_frameLength);
            }

            for (var i = 0; i < keyframeCount; i++)
            {
                MTime time;

                var keyframe = Keyframes[i];
                // Stored times are moved into this timeline by the lock shift before the
                // comparison, and Seek receives the shifted time.
                time = keyframe.key.Time + (MTime)GetLockTimeShift();
                if (!double.NaN.Equals(_frameLength))
                {
                    time = time.Align(_frameLength);
                }

                if (time > currentTime)
                {
                    this.Seek((double)time);
                    return;
                }

                var anchorPoints = Keyframes[i].AnchorPoints;
                if (anchorPoints != null && anchorPoints.Length > 0)
                {
                    foreach (var point in anchorPoints)
                    {
                        time = point.Time + (MTime)GetLockTimeShift();
                        if (!double.NaN.Equals(_frameLength))
                        {
                            time = time.Align(_frameLength);
                        }

                        if (time > currentTime)
                        {
                            this.Seek((double)time);
                            return;
                        }
                    }
                }
            }
        }

        #endregion

        #region PrevKeyframeCommand

        public ICommand PrevKeyframeCommand => this._PrevKeyframeCommand;

        private void PrevKeyframeCommandExecute(Object Parameter)
        {
            // Mirror image of NextKeyframeCommandExecute. It walks keyframes from last to first,
            // checking each keyframe's anchor points from last to first before the key itself, and
            // seeks to the first time strictly earlier than the position. Example: position 2 with
            // keys 1 (anchor 1.5) and 3; key 3 is not earlier, and anchor 1.5 is checked before
            // key 1, so it seeks to 1.5.
            var keyframeCount = Keyframes.Count;

            MTime currentTime = (MTime)_position;

            if (!double.NaN.Equals(_frameLength))
            {
                currentTime = currentTime.Align(_frameLength);
            }

            for (int i = keyframeCount - 1; i >= 0; i--)
            {
                MTime time;

                var anchorPoints = Keyframes[i].AnchorPoints;
                if (anchorPoints != null && anchorPoints.Length > 0)
                {
                    for (int j = anchorPoints.Length - 1; j >= 0; j--)
                    {
                        time = anchorPoints[j].Time + (MTime)GetLockTimeShift();
                        if (!double.NaN.Equals(_frameLength))
                        {
                            time = time.Align(_frameLength);
                        }

                        if (time < currentTime)
                        {
                            this.Seek((double)time);
                            return;
                        }
                    }
                }

                time = Keyframes[i].key.Time + (MTime)GetLockTimeShift();
                if (!double.NaN.Equals(_frameLength))
                {
                    time = time.Align(_frameLength);
                }

                if (time < currentTime)
                {
                    this.Seek((double)time);
                    return;
                }
            }
        }

        #endregion

        #region ToggleKeyframeCommand

        public ICommand ToggleKeyframeCommand => this._ToggleKeyframeCommand;

        private void ToggleKeyframeCommandExecute(Object parameter)
        {
            // Only reports the request as ToggleKeyframe through OnChange; no keyframe is added or
            // removed in this class.
            this.OnChange("ToggleKeyframe");
        }

        #endregion

        #region EaseOperatorParameter

        /// <summary>
        /// Add the ease operator to the keyframe identified by the unique id.
        /// </summary>
        /// <param name="pathId"></param>
        public void AddEase(int pathId)
        {
            // Both ease methods send the same EaseOperator request with Ease interpolation and the
            // given path id; they differ only in OperatorType.
            this.DoOperator(this, "EaseOperator", new EaseOperatorParameter
                                                                      {
                                                                          OperatorType = EaseOperatorParameter.EaseOperatorType.AddEase,
                                                                          Type = TimeInterpolation.Ease,
                                                                          PathID = pathId
                                                                      });
        }

        /// <summary>
        /// Edits the ease operator on the keyframe identified by the unique id.
        /// </summary>
        /// <param name="pathId"></param>
        public void EditEase(int pathId)
        {
            this.DoOperator(this, "EaseOperator", new EaseOperatorParameter
                                                                      {
                                                                          OperatorType = EaseOperatorParameter.EaseOperatorType.EditEase,
                                                                          Type = TimeInterpolation.Ease,
                                                                          PathID = pathId
                                                                      });
        }

        #endregion EaseOperatorParameter

        #region KeyframeOperation

        public void CopyKeyframe(bool isCut = false)
        {
            // IsCut is set before the notification, so it is already current when CopyKeyframe is
            // raised. A plain copy resets it to false.
            this.IsCut = isCut;
            this.OnChange("CopyKeyframe");
        }

        public void DeleteKeyframe()
        {
            // Delete, the two paste methods and Group and UnGroup below likewise only raise a
            // named change through OnChange.
            this.OnChange("DeleteKeyframe");
        }

        public void PasteKeyframe()
        {
            this.OnChange("PasteKeyframe");
        }

        public void PasteBlankKeyframe()
        {
            this.OnChange("PasteBlankKeyframe");
        }

        public bool GetCanPasteKeyframe()
        {
            // The flag is read after OnChange returns, so a value written to CanPasteKeyframe
            // during that call is what the caller receives; otherwise the last stored value comes
            // back.
            this.OnChange("CanPasteKeyframe");

            return this.CanPasteKeyframe;
        }

        public bool GetCanCutKeyframe()
        {
            // Same pattern as GetCanPasteKeyframe, here and in the next two methods, each
            // returning one of the public fields below.
            this.OnChange("CanCutKeyframe");

            return this.CanCutKeyframe;
        }

        public bool GetCanCopyKeyframe()
        {
            this.OnChange("CanCopyKeyframe");

            return this.CanCopyKeyframe;
        }

        public bool GetCanDeleteKeyframe()
        {
            this.OnChange("CanDeleteKeyframe");

            return this.CanDeleteKeyframe;
        }

        public void Group()
        {
            this.OnChange("GroupSelectedKeyframes");
        }

        public void UnGroup()
        {
            this.OnChange("UnGroupSelectedKeyframes");
        }

        #endregion

        /// <summary>
        /// These three fields start true. CanPasteKeyframe, by contrast, is an auto-property and
        /// starts false.
        /// </summary>
        public bool CanCutKeyframe = true;
        public bool CanCopyKeyframe = true;
        public bool CanDeleteKeyframe = true;

        private void RefreshSelectedKeyframe()
        {
            // Looks for a keyframe whose key or any anchor point, after shifting and aligning,
            // lies within 0.00001 of the aligned position. A match on an anchor point selects the
            // keyframe that owns it. Keyframes are scanned from last to first, so the later one in
            // list order wins when two match. If none matches, null is selected.
            var keyframeCount = Keyframes.Count;

            MTime currentTime = (MTime)_position;
            if (!double.NaN.Equals(_frameLength))
            {
                currentTime = currentTime.Align(_frameLength);
            }

            for (int i = keyframeCount - 1; i >= 0; i--)
            {
                MTime time;

                var keyframe = Keyframes[i];
                time = keyframe.key.Time + (MTime)GetLockTimeShift();
                if (!double.NaN.Equals(_frameLength))
                {
                    time = time.Align(_frameLength);
                }

                if (Math.Abs((double)(time - currentTime)) < 0.00001)
                {
                    this.SelectedKeyframe = Keyframes[i];
                    return;
                }

                var anchorPoints = Keyframes[i].AnchorPoints;
                if (anchorPoints != null && anchorPoints.Length > 0)
                {
                    foreach (var point in anchorPoints)
                    {
                        time = point.Time + (MTime)GetLockTimeShift();
                        if (!double.NaN.Equals(_frameLength))
                        {
                            time = time.Align(_frameLength);
                        }

                        if (Math.Abs((double)(time - currentTime)) < 0.00001)
                        {
                            this.SelectedKeyframe = Keyframes[i];
                            return;
                        }
                    }
                }
            }

            this.SelectedKeyframe = null;
        }

        private void RefreshIsPasteStage()
        {
            // Can only switch IsPasteStage on. It returns at once when the flag is already set;
            // otherwise it sets the flag if any key reports IsPasteStage and leaves it false when
            // none does.
            if (this.IsPasteStage)
            {
                return;
            }

            var keyframeCount = Keyframes.Count;

            for (int i = keyframeCount - 1; i >= 0; i--)
            {
                if (Keyframes[i].key.IsPasteStage)
                {
                    this.IsPasteStage = true;
                    break;
                }
            }
        }

        #region DragKeyframeParameter

        public double StartDragKeyframeTime
        {
            get;
            set;
        }

        public double CurDragKeyframeTime
        {
            get;
            set;
        }

        public Keyframe DragKey
        {
            get;
            set;
        }

        public int DragAnchorPointIndex
        {
            get;
            set;
        }

        private void SetStartDragKey(Keyframe dragKey, int dragAnchorPointIndex)
        {
            // Setting Changing here also opens the guard checked by DragKeyframeDelta and
            // EndDragKeyframe.
            this.DragKey = dragKey;
            this.DragAnchorPointIndex = dragAnchorPointIndex;

            this.Changing = true;
        }

        public void SetDragFrameLength(double dragFrameLength)
        {
            // The length is always stored here. It is copied to each locked property only while
            // PropertyLocking exists, has a locked-property list and reports IsLocked, so locked
            // properties drag with the same frame length.
            this.DragFrameLength = dragFrameLength;
            if (this.PropertyLocking != null && this.PropertyLocking.LockedProperties != null && this.PropertyLocking.IsLocked)
            {
                foreach (ExtendedParameterValueProperty property in this.PropertyLocking.LockedProperties)
                {
                    property.DragFrameLength = dragFrameLength;
                }
            }
        }

        #endregion

        #region Multi Selection

        /// <summary>
        /// Holds flat indices, where each keyframe counts once followed by each of its anchor
        /// points. The set ignores duplicates. It is not pruned when the list shrinks, and several
        /// readers below skip indices at or past KeyframeCount.
        /// </summary>
        private readonly ISet<int> _selectedSubItem = new HashSet<int>();

        public ISet<int> SelectedSubItem => this._selectedSubItem;

        /// <summary>
        /// StartDragKeyframe sets this and EndDragKeyframe clears it, so it is null outside a drag;
        /// SetShiftTime checks for that.
        /// </summary>
        public DragKeyframeParameter DragParameter { get; private set; }

        /// <summary>
        /// check index keyframe whether is selected.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool IsKeyframeSelected(int index)
        {
            // A null keyframe list reports nothing selected, even if the set still holds indices.
            if (this.Keyframes == null)
            {
                return false;
            }

            return this.SelectedSubItem.Contains(index);
        }

        /// <summary>
        /// unselect all selected keyframes.
        /// </summary>
        public void UnSelectAll()
        {
            this._selectedSubItem.Clear();
        }

        /// <summary>
        /// selected keyframe with index.
        /// </summary>
        /// <param name="index"></param>
        public void SelectSubItem(int index)
        {
            // Negative indices, such as the -1 GetKeyframeIndex returns for no match, are dropped.
            // Adding an index twice has no effect.
            if (index < 0)
            {
                return;
            }
            this._selectedSubItem.Add(index);
        }

        /// <summary>
        /// check whether has keyframe selected.
        /// </summary>
        /// <returns></returns>
        public bool IsHasKeyframeSelected()
        {
            return this._selectedSubItem.Count > 0;
        }

        /// <summary>
        /// check whether current position has keyframe selected.
        /// </summary>
        /// <returns></returns>
        public bool IsCurpositionKeyframeSelected()
        {
            // Indices at or past KeyframeCount are skipped, which also keeps GetKeyframeTime from
            // throwing for them. The position is moved back by the lock shift and compared with
            // the stored time, without Align.
            foreach (var index in this._selectedSubItem)
            {
                if (index >= this.KeyframeCount)
                {
                    continue;
                }
                if (this.DoubleEquals(this.Position - this.GetLockTimeShift(), (double)this.GetKeyframeTime(index)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// check whether curpoisition exists keyframe.
        /// </summary>
        /// <returns></returns>
        public bool IsCurpositionHasKeyframe()
        {
            if (this.Keyframes == null)
            {
                return false;
            }
            // Unlike RefreshSelectedKeyframe, no Align is applied here, so a position that matches
            // only after alignment is not found.
            foreach (var key in this.Keyframes)
            {
                // Keyframe and anchor times are both compared with the lock shift subtracted from
                // the position.
                if (this.DoubleEquals((double)key.key.Time, this.Position - this.GetLockTimeShift()))
                {
                    return true;
                }

                if (key.AnchorPoints != null)
                {
                    foreach (var p in key.AnchorPoints)
                    {
                        if (this.DoubleEquals((double)p.Time, this.Position - this.GetLockTimeShift()))
                        {
                            return true;
                        }

                    }
                }
            }
            return false;
        }

        /// <summary>
        /// get keyframe time with keyframe index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public MTime GetKeyframeTime(int index)
        {
            // Walks the flat index: with keyframes A (anchors a1, a2) and B, index 0 is A, 1 is
            // a1, 2 is a2 and 3 is B. Times are returned unshifted. Any index with no match,
            // including a negative one, throws.
            int tempIndex = -1;
            foreach (var key in this.Keyframes)
            {
                tempIndex++;
                if (tempIndex == index)
                {
                    return key.key.Time;
                }

                if (key.AnchorPoints != null)
                {
                    foreach (var anchorPoint in key.AnchorPoints)
                    {
                        tempIndex++;
                        if (tempIndex == index)
                        {
                            return anchorPoint.Time;
                        }
                    }
                }
            }
            throw new Exception("Input index is out of range.");
        }

        /// <summary>
        /// get keyframe with keyframe index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public ParameterPoint GetParameterPoint(int index)
        {
            // Same flat walk as GetKeyframeTime, but a null list or an unmatched index returns
            // default(ParameterPoint) instead of throwing.
            int tempIndex = -1;
            if (this.Keyframes == null)
                return default(ParameterPoint);
            foreach (var key in this.Keyframes)
            {
                tempIndex++;
                if (tempIndex == index)
                {
                    return key.key;
                }

                if (key.AnchorPoints != null)
                {
                    foreach (var anchorPoint in key.AnchorPoints)
                    {
                        tempIndex++;
                        if (tempIndex == index)
                        {
                            return anchorPoint;
                        }
                    }
                }
            }
            return default(ParameterPoint);
        }

        /// <summary>
        /// Get keyframe index depend on input time.
        /// If time is not equal all keyframe's time, then return -1.
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public int GetKeyframeIndex(MTime time)
        {
            // Returns the flat index of the first key or anchor point whose stored time lies
            // within DoubleEquals tolerance of time, so time must be given unshifted. With no
            // match it returns -1.
            int tempIndex = -1;
            foreach (var key in this.Keyframes)
            {
                tempIndex++;
                if (this.DoubleEquals((double)key.key.Time, (double)time))
                {
                    return tempIndex;
                }
                if (key.AnchorPoints != null)
                {
                    foreach (var anchorPoint in key.AnchorPoints)
                    {
                        tempIndex++;
                        if (this.DoubleEquals((double)anchorPoint.Time, (double)time))
                        {
                            return tempIndex;
                        }
                    }
                }
            }
            return -1;
        }

        public bool IsAnchorPoint(int index)
        {
            // Returns true only when the index lands on an anchor point. A top-level key index, an
            // index past the end or a null list give false.
            int tempIndex = -1;
            if (this.Keyframes != null)
            {
                foreach (var key in this.Keyframes)
                {
                    tempIndex++;
                    if (tempIndex == index)
                    {
                        return false;
                    }

                    if (key.AnchorPoints != null)
                    {
                        foreach (var anchorPoint in key.AnchorPoints)
                        {
                            tempIndex++;
                            if (tempIndex == index)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        internal int GetFirsetSelectedIndex()
        {
            // Starts from KeyframeCount as a sentinel and keeps the smallest selected index below
            // it; a sentinel that was never replaced becomes -1. Example: count 4 with {5, 2}
            // gives 2, and with only {7} gives -1.
            if (SelectedSubItem.Count == 0)
            {
                return -1;
            }
            int index = KeyframeCount;
            foreach (var i in SelectedSubItem)
            {
                if (i < index)
                {
                    index = i;
                }
            }
            if (index == KeyframeCount)
            {
                index = -1;
            }
            return index;
        }

        internal int GetLastSelectedIndex()
        {
            if (SelectedSubItem.Count == 0)
            {
                return -1;
            }
            // Keeps the largest selected index below KeyframeCount, starting at -1 so that -1
            // comes back when none qualifies. Example: count 4 with {1, 3, 9} gives 3.
            int index = -1;
            int keyCount = KeyframeCount;
            foreach (var i in SelectedSubItem)
            {
                if (i > index && i < keyCount)
                {
                    index = i;
                }
            }
            return index;
        }

        #endregion

        public int KeyframeCount
        {
            get
            {
                // Recomputed by a full walk on every read, counting each keyframe plus its anchor
                // points: A with two anchors and B with none give 4.
                int count = 0;
                if (Keyframes == null)
                {
                    return count;
                }
                foreach (var keyframe in Keyframes)
                {
                    count++;
                    if (keyframe.AnchorPoints != null)
                    {
                        count += keyframe.AnchorPoints.Length;
                    }
                }
                return count;
            }
        }

        public bool IsLastKeyframe(int index)
        {
            // Compares against the flat count, so when the final keyframe has anchor points, its
            // last anchor point is the last index rather than the keyframe itself. For an empty
            // list only -1 counts as last.
            return index == KeyframeCount - 1;
        }

        private bool DoubleEquals(double value1, double value2)
        {
            // The == test comes first so that equal infinities match: their difference is NaN,
            // which fails the tolerance test. Otherwise values within 0.00001 match, e.g. 1.000004
            // and 1.0.
            var MINDELTA = 0.00001;
            return value1 == value2 || Math.Abs(value1 - value2) < MINDELTA;
        }

        public void SetShiftTime(double time)
        {
            // Does nothing outside a drag, when DragParameter is null.
            if (this.DragParameter != null)
                this.DragParameter.ShiftTime = time;
        }

        public void StartDragKeyframe(DragKeyframeParameter p)
        {
            // A drag runs StartDragKeyframe, then any number of DragKeyframeDelta calls, then
            // EndDragKeyframe. This call sets Changing, which the other two require, and stores
            // the parameter before StartDragKeyframe is raised.
            this.DragParameter = p;
            this.IsDragingKeyframe = true;
            this.Changing = true;

            this.OnChange("StartDragKeyframe");
        }

        public void DragKeyframeDelta(double time)
        {
            // Ignored unless Changing is true. Each call overwrites ShiftTime with the given time
            // instead of adding to it.
            if (!this.Changing)
            {
                return;
            }

            this.DragParameter.ShiftTime = time;
            this.OnChange("DragKeyframeDelta");
        }

        public void EndDragKeyframe(double time)
        {
            if (!this.Changing)
            {
                return;
            }

            // The flags are cleared first, so a second EndDragKeyframe returns early. The final
            // shift is stored and EndDragKeyframe is raised while DragParameter is still set; only
            // after that is it dropped.
            this.Changing = false;
            this.IsDragingKeyframe = false;
            this.DragParameter.ShiftTime = time;
            this.OnChange("EndDragKeyframe");
            this.DragParameter = null;
        }
    }
}
