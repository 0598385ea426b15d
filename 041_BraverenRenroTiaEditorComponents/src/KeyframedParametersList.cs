/*
 * Holds one KeyframeList per effect parameter and turns editor gestures (moving, adding, deleting,
 * slipping and levelling keyframes) into arrays of OperatorInterpolationAction.
 * ExecuteModifyKeyframesCommand wraps each array in an IEffectInterpolationCommand and runs it
 * through CommandSequence, either committed or as a simulated asynchronous run. FrameLength goes
 * to every command as the snap tolerance. It is also the alignment grid for moved keys, the
 * minimum spacing kept between neighbours and the window for position-based selection. PlayerPos
 * drives which items are selected, and the navigation methods select a key in
 * Properties.SelectedKeyframeList and seek the player through SeekCommand to the key time plus
 * SeekOffset.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using System.Windows.Media;
using System.Collections;
using System.Collections.Generic;
using ICommand = System.Windows.Input.ICommand;


namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// The collection itself is the model the editor binds to; because InsertItem is overridden,
    /// every list inserted or added, including through Add in LoadNewList, gets this collection as
    /// its Parent.
    /// </summary>
    public class KeyframedParametersList : ObservableCollection<KeyframeList>, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised only by ModifyKeyframesPos, before any command is built; a subscriber that sets
        /// Handled on the args takes over the move, and the built-in command is skipped.
        /// </summary>
        public event KeyframedParametersListChangeRequestHandler ChangeRequest;

        /// <summary>
        /// EffectID and EffectDuration are copied into each command created by
        /// ExecuteModifyKeyframesCommand, so they must describe the effect being edited before any
        /// edit call.
        /// </summary>
        public ID EffectID;
        public MTime EffectDuration;
        /// <summary>
        /// Receives every command that passes CanDo; it must be assigned before the first such
        /// edit, since it is used without a null check.
        /// </summary>
        public ICommandSequence CommandSequence;

        /// <summary>
        /// Added to a keyframe time before each seek, mapping keyframe time to player time; starts
        /// at zero.
        /// </summary>
        private MTime _SeekOffset = new MTime( 0 );

        private Visibility _isDeleteVisible;

        /// <summary>
        /// Passed as SyncKeyframes by ModifyKeyframesPos and MoveKeyframeAtPosForAll; Slip, Level
        /// and TransparencyKeyframeMove pass false regardless of this setting.
        /// </summary>
        private bool _isSyncKeyframes = true;
        private MTime _FrameLength;
        private MTime _PlayerPos;
        public MTime snap_tolerance = (MTime)0.001;


        /// <summary>
        /// Holds SelectedKeyframeList, the list that navigation and DeleteSelectedKeyframes act on;
        /// created once and exposed read-only.
        /// </summary>
        private KeyframedParametersListProperties _Properties = new KeyframedParametersListProperties();

        public KeyframedParametersList()
        {
            // Turns on position-based selection, so each PlayerPos change and each LoadNewList
            // reselects items by time.
            SelectionFollowsPos = true;
        }

        /// <summary>
        /// Private and only set in the constructor, it gates SetSelectionToPos.
        /// </summary>
        private bool SelectionFollowsPos { get; set; }

        #region Properties

        public MTime SeekOffset
        {
            get { return _SeekOffset; }
            set { _SeekOffset = value; }
        }

        /// <summary>
        /// Receives the seek time as a string of seconds. Only ModifyKeyframesPos_Internal checks
        /// it for null; the four navigation methods call it directly.
        /// </summary>
        public ICommand SeekCommand { get; set; }

        public ICommand CreateKeyCommand { get; set; }

        public ICommand DeleteKeyCommand { get; set; }

        public ICommand CopyKeyCommand { get; set; }

        public ICommand PasteKeyCommand { get; set; }

        public Visibility IsDeleteVisible
        {
            get { return _isDeleteVisible; }
            set { _isDeleteVisible = value; }
        }

        public bool IsSyncKeyframes
        {
            get { return _isSyncKeyframes; }
            set { _isSyncKeyframes = value; }
        }

        /// <summary>
        /// When true, ModifyKeyframesPos_Internal builds its actions from the keyframes of
        /// Property's parameters instead of the dragged items, so Property must then be set.
        /// </summary>
        public bool QueryParameterIdFromProperty { get; set; }

        public IOperatorProperty Property { get; set; }

        public bool IsDraging { get; set; }

        #endregion

        /// <summary>
        /// Replaces the contents with the lists of tmp_kvpList while carrying selection over: lists
        /// are matched by ParameterID, the list-level IsSelected flag is copied, and item flags are
        /// copied index by index only when both lists hold the same number of items. For example, 4
        /// and 4 items copy the flags, while 4 and 5 items copy only the list flag.
        /// </summary>
        public void LoadNewList(KeyframedParametersList tmp_kvpList)
        {
            KeyframeList selected = null;
            foreach (KeyframeList l in tmp_kvpList)
            {
                KeyframeList ll = null;
                foreach (KeyframeList l2 in this)
                {
                    if (l2.ParameterID == l.ParameterID)
                    {
                        ll = l2;
                        break;
                    }
                }
                if (ll != null)
                {
                    l.Properties.IsSelected = ll.Properties.IsSelected;
                    // If several matched lists were selected, the last one found wins.
                    if (l.Properties.IsSelected)
                        selected = l;
                    if (ll.Count == l.Count)
                    {
                        for (int i = 0; i < ll.Count; i++)
                        {
                            l[i].IsSelected = ll[i].IsSelected;
                        }
                    }
                }
            }
            // Clearing has to come after the matching loop above, since that loop reads the old
            // lists from this collection.
            Clear();

            foreach (KeyframeList l in tmp_kvpList)
            {
                Add(l);
            }

            // With no carried-over selection the first list is marked selected; otherwise the
            // matched list becomes Properties.SelectedKeyframeList. An empty incoming list lands
            // in the else branch and sets SelectedKeyframeList to null.
            if (selected == null && Count > 0)
                this[0].Properties.IsSelected = true;
            else
                this.Properties.SelectedKeyframeList = selected;

            CalculeteUnifiedList();
            // Recomputes item selection from PlayerPos, which overwrites the item flags copied
            // above while SelectionFollowsPos is true.
            SetSelectionToPos();
        }

        /// <summary>
        /// Collection.Add routes through InsertItem, so every list entering the collection this way
        /// gets its Parent set here, after the base insert.
        /// </summary>
        protected override void InsertItem(int index, KeyframeList item)
        {
            base.InsertItem(index, item);
            item.Parent = this;
        }

        /// <summary>
        /// Shared back end of all edits: looks up the command registry, creates an
        /// IEffectInterpolationCommand and fills it from this list's effect fields. It returns
        /// false only when the registry or the command is unavailable; once the command exists it
        /// returns true even if CanDo rejects it and nothing runs.
        /// </summary>
        private bool ExecuteModifyKeyframesCommand(OperatorInterpolationAction[] actions, bool bCommit, bool SyncKeyframes = true)
        {            
            ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
            if (registry == null)
                return false;

            IEffectInterpolationCommand cmd =
                registry.CreateCommand<IEffectInterpolationCommand>();
            if (cmd == null)
                return false;

            // The array is handed over as is, including any None entries used as index
            // placeholders.
            cmd.SetActions(actions);
            cmd.SyncKeyframes = SyncKeyframes;
            cmd.EffectId = EffectID;
            cmd.EffectDuration = EffectDuration;
            // FrameLength, not snap_tolerance, is what the command receives as its snap tolerance.
            cmd.KeySnapTolerance = FrameLength;
            // An uncommitted call marks the command as a simulation and runs it with ExecuteAsync;
            // a committed one runs synchronously with Execute.
            cmd.Simulate = !bCommit;
            if (cmd.CanDo())
            {
                if (bCommit)
                    CommandSequence.Execute(cmd);
                else
                    CommandSequence.ExecuteAsync(cmd);
            }

            return true;
        }

        /// <summary>
        /// Public entry for dragging keys: ChangeRequest listeners get the first chance. The args
        /// carry the type Move, the items, the offset and the commit flag, but not ParameterID.
        /// </summary>
        public bool ModifyKeyframesPos(int ParameterID, Collection<KeyframeListItem> kframes, MTime time_diff, bool bCommit)
        {
            if( ChangeRequest != null )
            {
                KeyframedParametersListChangeRequestArgs args = new KeyframedParametersListChangeRequestArgs(KeyframedParametersListChangeRequestType.Move, kframes, time_diff, bCommit);
                ChangeRequest(this, args);
                if( args.Handled )
                    return true;
            }

            // Uses the IsSyncKeyframes setting as the sync flag.
            return ModifyKeyframesPos_Internal(ParameterID, kframes, time_diff, bCommit, IsSyncKeyframes);
        }

        /// <summary>
        /// Builds one ModifyKeyframe action per item that is a key, moving it by time_diff while
        /// keeping its value, anchor points and interpolation. A ParameterID of -1 makes each
        /// action take the ID of the item's own list, which lets one call move items from several
        /// parameters. On success it seeks to the latest new position plus SeekOffset.
        /// </summary>
        private bool ModifyKeyframesPos_Internal(int ParameterID, Collection<KeyframeListItem> kframes, MTime time_diff, bool bCommit, bool SyncKeyframes = true)
        {
            ArrayList al = new ArrayList();
            MTime max_time = new MTime(0);
            foreach (KeyframeListItem kf in kframes)
            {
                // Items that are not keys are skipped and contribute nothing, including to
                // max_time.
                if (kf.IsKey)
                {
                    OperatorInterpolationAction ai = new OperatorInterpolationAction();
                    ai.type = OperatorInterpolationActionType.ModifyKeyframe;
                    if (ParameterID == -1)
                    {
                        ai.ParameterID = kf.Parent.ParameterID;
                    }
                    else
                    {
                        ai.ParameterID = ParameterID;
                    }
                    ai.key = kf.Key;
                    // The target is aligned to the FrameLength grid via Align, so sub-frame
                    // offsets produced by a drag end up on a frame.
                    MTime new_pos = (kf.Time + time_diff).Align(FrameLength);
                    ai.ModifiedKey = new Keyframe(
                        new ParameterPoint(kf.Key.key.Value, new_pos),
                        kf.Key.AnchorPoints,
                        kf.Key.Interpolation,
                        kf.Key.TimeInterpolation);

                    // In this mode the action built above is dropped. Instead, for every parameter
                    // of Property, its first keyframe at exactly the item's old time is moved to
                    // new_pos with that keyframe's own value, so one item can yield one action per
                    // parameter, or none.
                    if (QueryParameterIdFromProperty)
                    {
                        foreach (IParameter p in Property.Parameters)
                        {
                            foreach (Keyframe keyframe in p.Keyframes)
                            {
                                if (keyframe.key.Time == kf.Time)
                                {
                                    //we have found a new_parametrid
                                    OperatorInterpolationAction op_action = new OperatorInterpolationAction();
                                    op_action.type = OperatorInterpolationActionType.ModifyKeyframe;
                                    op_action.ParameterID = p.ID;
                                    op_action.key = keyframe;
                                    op_action.ModifiedKey = new Keyframe(
                                        new ParameterPoint(keyframe.key.Value, new_pos),
                                        keyframe.AnchorPoints,
                                        keyframe.Interpolation,
                                        keyframe.TimeInterpolation);
                                    al.Add(op_action);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        al.Add(ai);
                    }

                    // max_time starts at zero, so keys moved only to negative times leave the seek
                    // at SeekOffset. Example: new positions 2.0 and 3.0 with SeekOffset 0.5 seek
                    // to 3.5.
                    if (max_time < new_pos)
                    {
                        max_time = new_pos;
                    }
                }
            }
            if (al.Count > 0)
            {
                // ArrayList.ToArray with the element type yields the typed array that SetActions
                // takes.
                OperatorInterpolationAction[] actions = (OperatorInterpolationAction[])al.ToArray(typeof(OperatorInterpolationAction));
                // The seek follows only when a command was created; false here means no actions
                // were built or no command was available.
                if (ExecuteModifyKeyframesCommand(actions, bCommit, SyncKeyframes))
                {
                    if (SeekCommand != null)
                    {
                        MTime seekTime = max_time + SeekOffset;
                        SeekCommand.Execute(seekTime.Seconds.ToString());
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves a single key to pos without raising ChangeRequest, without aligning pos to
        /// FrameLength and without seeking. Unlike the other move paths, it replaces the key's time
        /// interpolation with Linear; the sync flag stays at its default of true.
        /// </summary>
        public bool ModifyKeyframePos(int ParameterID, Keyframe key, MTime pos, bool bCommit)
        {
            OperatorInterpolationAction[] ia = new OperatorInterpolationAction[1];
            ia[0].type = OperatorInterpolationActionType.ModifyKeyframe;
            ia[0].ParameterID = ParameterID;
            ia[0].key = key;
            ia[0].ModifiedKey = new Keyframe(
                new ParameterPoint(key.key.Value, pos),
                key.AnchorPoints,
                key.Interpolation,
                TimeInterpolation.Linear
                );

            if (ExecuteModifyKeyframesCommand(ia, bCommit))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds a key to the first selected list only, then returns; nothing happens when no list
        /// is selected. It does not check for an existing key at pos.
        /// </summary>
        public void AddKeyframeAtPos(MTime pos, IOperatorProperty prop)
        {
            foreach (KeyframeList KL in this)
            {
                if (KL.Properties.IsSelected)
                {
                    OperatorInterpolationAction[] ia = new OperatorInterpolationAction[1];
                    ia[0].type = OperatorInterpolationActionType.AddKeyframe;
                    ia[0].ParameterID = KL.ParameterID;

                    // The new key takes the value the curve already has at pos, so inserting it
                    // leaves the animation unchanged; prop must provide the list's parameter.
                    ParameterValue para = prop.GetParameter(KL.ParameterID).InterpolatedValue(pos);

                    // New keys get no anchor points, spline value interpolation and linear time
                    // interpolation, as in AddKeyframeAtPosForAll.
                    ia[0].key = new Keyframe(
                        new ParameterPoint(para, pos),
                        null,
                        InterpolationTypes.spline,
                        TimeInterpolation.Linear
                        );
                    ExecuteModifyKeyframesCommand(ia, true);
                    return;
                }
            }
        }

        /// <summary>
        /// Overload that synchronises keyframes.
        /// </summary>
        public void AddKeyframeAtPosForAll(MTime pos, IOperatorProperty prop)
        {
            AddKeyframeAtPosForAll(pos, prop, true);
        }
        public void AddKeyframeAtPosForAll(MTime pos, IOperatorProperty prop, bool SyncKeyframes)
        {
            // One slot per list keeps the array index-aligned with the lists; a list that already
            // has a key at pos gets a None action. Example: with three lists where only the second
            // has a key at pos, the actions are Add, None, Add.
            OperatorInterpolationAction[] ia = new OperatorInterpolationAction[this.Count];
            bool anykeyadded = false;
            for (int i = 0; i < Count; i++)
            {
                //create a new keyframe, if no one exists at this position
                if (this.Items[i].KeyAtPos(pos) == null)
                {
                    ia[i].type = OperatorInterpolationActionType.AddKeyframe;
                    ia[i].ParameterID = this.Items[i].ParameterID;

                    ParameterValue para = prop.GetParameter(this.Items[i].ParameterID).InterpolatedValue(pos);

                    ia[i].key = new Keyframe(
                        new ParameterPoint(para, pos),
                        null,
                        InterpolationTypes.spline,
                        TimeInterpolation.Linear
                        );
                    anykeyadded = true;
                }
                else
                    ia[i].type = OperatorInterpolationActionType.None;
            }
            // No command is created when every list already has a key at pos.
            if (anykeyadded)
            {
                ExecuteModifyKeyframesCommand(ia, true, SyncKeyframes);
            }
        }

        /// <summary>
        /// Mirror of AddKeyframeAtPosForAll: deletes the key that each list holds at pos, as found
        /// by KeyAtPos, and fills None for the other lists. It runs a committed command only if at
        /// least one key was found.
        /// </summary>
        public void DeleteKeyframeAtPosForAll(MTime pos, bool SyncKeyframes)
        {

            OperatorInterpolationAction[] ia = new OperatorInterpolationAction[this.Count];
            bool anykeydeleted = false;
            for (int i = 0; i < Count; i++)
            {
                //delete a keyframe, only if exists at this position
                KeyframeListItem key = this.Items[i].KeyAtPos(pos);
                if (key != null)
                {
                    ia[i].type = OperatorInterpolationActionType.DeleteKeyframe;
                    ia[i].ParameterID = this.Items[i].ParameterID;
                    ia[i].key = key.Key;
                    anykeydeleted = true;
                }
                else
                    ia[i].type = OperatorInterpolationActionType.None;
            }
            if (anykeydeleted)
            {
                ExecuteModifyKeyframesCommand(ia, true, SyncKeyframes);
            }
        }

        /// <summary>
        /// Overload that synchronises keyframes.
        /// </summary>
        public void DeleteKeyframeAtPosForAll(MTime pos)
        {
            DeleteKeyframeAtPosForAll(pos, true);
        }


        /// <summary>
        /// Moves, by the same offset, the keys that every list holds at each of the given times.
        /// Items are gathered list by list, and -1 is passed so each action uses its item's own
        /// parameter. Listing a time twice gathers its items twice. An empty poslist or the absence
        /// of any matching key does nothing.
        /// </summary>
        public void MoveKeyframeAtPosForAll(IList<MTime> poslist, MTime MoveOffset, bool Commit)
        {
            Collection<KeyframeListItem> column = new Collection<KeyframeListItem>();
            if (poslist.Count == 0)
            {
                return;
            }
            for (int i = 0; i < Count; i++)
            {
                for(int j = 0; j < poslist.Count; j++)
                {
                    KeyframeListItem key = this.Items[i].KeyAtPos(poslist[j]);
                    if (key != null)
                    {
                        column.Add(key);
                    }
                }
            }
            System.Console.WriteLine("MoveKeyframeAtPosForAll " + column.Count + " " + Commit);
            if (column.Count > 0)
            {
                ModifyKeyframesPos_Internal(-1, column, MoveOffset, Commit, IsSyncKeyframes);
            }
        }

        /// <summary>
        /// do keyframe move and transparency value of the keyframe
        /// </summary>
        /// <param name="position">the old pos of the transparency keyframe</param>
        /// <param name="moveOffset">the movement offset based on the old pos</param>
        /// <param name="value">the new value of the transparency keyframe</param>
        /// <param name="Commit">commit or not</param>
        public void TransparencyKeyframeMove(MTime position, MTime moveOffset, double value, bool Commit)
        {
            // Works only on the first list. The offset is clamped so the key stays at least one
            // FrameLength after the item before it and one FrameLength before the item after it,
            // taken by index. Example: neighbours at 1.0 and 3.0, a key at 2.0 and FrameLength
            // 0.04 clamp the offset to -0.96 through 0.96. Keyframes are not synchronised.
            Collection<KeyframeListItem> column = new Collection<KeyframeListItem>();
            if (Items.Count == 0)
            {
                return;
            }

            KeyframeList keyframeList = Items[0];

            // Without a key at position the column stays empty and nothing is sent.
            KeyframeListItem keyframeListItem = keyframeList.KeyAtPos(position);
            if (keyframeListItem != null)
            {
                //get the range of move offset
                //if the current selected keyframe isn't the first or last keyframe in the keyframe list, we must limited the moveoffset
                //otherwise the keyframe will conflict with the previous or the next one.
                int keyIndex = keyframeList.IndexOf(keyframeListItem);
                int preIndex = keyIndex - 1;
                int nextIndex = keyIndex + 1;
                if (preIndex >= 0 && preIndex < keyframeList.Count)
                {
                    moveOffset = (MTime)Math.Max(moveOffset, keyframeList[preIndex].Key.key.Time - keyframeListItem.Key.key.Time + FrameLength);
                }

                if (nextIndex >= 0 && nextIndex < keyframeList.Count)
                {
                    moveOffset = (MTime)Math.Min(moveOffset, keyframeList[nextIndex].Key.key.Time - keyframeListItem.Key.key.Time - FrameLength);
                }

                column.Add(keyframeListItem);
            }

            if (column.Count > 0)
            {
                ModifyKeyframesPosAndValue_Internal(-1, column, moveOffset, value, Commit, false);
            }
        }

        /// <summary>  
        /// Modify Keyframes Position and Value, by invoking the ExecuteModifyKeyframesCommand method,  
        /// for EffectInterpolationCommandImpl class to handle  
        /// </summary>  
        /// <param name="ParameterID">modified parameter ID</param>  
        ///<param name="kframes">the keyframes(of the same parameter) that need to be modified</param>  
        /// <param name="time_diff">time difference, (the delta that the keyframe's position changed)</param>  
        ///<param name="value">the new value of the modified keyframes</param>  
        ///<param name="bCommit">flag indicate whether to commit the operation</param>  
        ///<param name="SyncKeyframes">Default value is true, flag indicate synchronization of all keyframes</param>  
        /// <returns><tt>true</tt> if sucessfully modify keyframes with given values; otherwise <tt>false</tt>,  
        /// occurs '<tt>false</tt> if the keyframe list is empty or the command could not be created in <tt> ExecuteModifyKeyframesCommand </tt> method'.  
        /// </returns>  
        private bool ModifyKeyframesPosAndValue_Internal(int ParameterID, Collection<KeyframeListItem> kframes, MTime time_diff, double value, bool bCommit, bool SyncKeyframes = true)
        {
            // Like ModifyKeyframesPos_Internal, each key item is moved by time_diff and aligned to
            // FrameLength, but the value is also replaced. Only keys whose value type is Double
            // receive the new value; other keys are moved but keep their value. No seek follows.
            ArrayList action = new ArrayList();
            MTime max_time = new MTime(0);
            foreach (KeyframeListItem kfItem in kframes)
            {
                if (kfItem.IsKey)
                {
                    OperatorInterpolationAction keyframeAction = new OperatorInterpolationAction();
                    keyframeAction.type = OperatorInterpolationActionType.ModifyKeyframe;
                    keyframeAction.ParameterID = kfItem.Parent.ParameterID;
                    keyframeAction.key = kfItem.Key;
                    //Aligning the new position (according to FrameLength, for example 0.04f)
                    MTime new_pos = (kfItem.Time + time_diff).Align(FrameLength);
                    //get the new ParameterValue
                    ParameterValue parameterValue = kfItem.Key.key.Value;
                    if (kfItem.Key.key.Value.ValueType == ParameterType.Double)
                    {
                        parameterValue = new TypedParameterValue<double>(ParameterType.Double, value);
                    }
                    keyframeAction.ModifiedKey = new Keyframe(
                        new ParameterPoint(parameterValue, new_pos),
                        kfItem.Key.AnchorPoints,
                        kfItem.Key.Interpolation,
                        kfItem.Key.TimeInterpolation);
                    action.Add(keyframeAction);

                    if (max_time < new_pos)
                    {
                        max_time = new_pos;
                    }
                }
            }
            if (action.Count > 0)
            {
                OperatorInterpolationAction[] actions = (OperatorInterpolationAction[])action.ToArray(typeof(OperatorInterpolationAction));
                if (ExecuteModifyKeyframesCommand(actions, bCommit, SyncKeyframes))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds in list the index of the latest key strictly before pos (preIndex) and of the
        /// earliest key strictly after it (nextIndex), or -1 when absent; minDiff and minDiff1 hold
        /// those key times, not differences. Because every item is scanned, the order of the list
        /// does not matter.
        /// </summary>
        private void GetPreAndNextKeyframe(out int preIndex, out int nextIndex, KeyframeList list, MTime pos)
        {
            preIndex = nextIndex = -1;

            MTime minDiff = MTime.PInfinity;
            MTime minDiff1 = MTime.PInfinity;
            int numKeyframes = list.Count;

            int selectedIndex = -1;
            for (int i = 0; i < numKeyframes; i++)
            {
                KeyframeListItem current = list[i];
                if (current.Key.key.Time < pos)
                {
                    if (minDiff == MTime.PInfinity || current.Key.key.Time > minDiff)
                    {
                        minDiff = current.Key.key.Time;
                        preIndex = i;
                    }
                }

                if (current.Key.key.Time > pos)
                {
                    if (minDiff1 == MTime.PInfinity || current.Key.key.Time < minDiff1)
                    {
                        minDiff1 = current.Key.key.Time;
                        nextIndex = i;
                    }
                }

                if (current.Key.key.Time == pos)
                {
                    selectedIndex = i;
                }
            }

            // When a key sits exactly at pos and a neighbour is exactly one frame away, that key
            // replaces the far side of the pair. Example: keys at 1.00, 1.04 and 2.00, FrameLength
            // 0.04 and pos 1.04 first give pre 0 and next 2. Since 1.04 - 1.00 equals one frame,
            // next becomes 1, the key at pos. The before-side test wins when both hold.
            if (selectedIndex != -1)
            {
                //if offset from pre-keyframe to current position is equal frame length then select next one;
                if (pos - minDiff == FrameLength)
                {
                    nextIndex = selectedIndex;
                    return;
                }

                //if offset from current position to the next-keyframe is equal frame length then select pre one
                if (minDiff1 - pos == FrameLength)
                {
                    preIndex = selectedIndex;
                    return;
                }
            }
        }

        /// <summary>
        /// Slides the two keys that bracket position on the first list together by shift, leaving
        /// their spacing intact. The shift is clamped so the earlier key stays one frame after its
        /// own predecessor and the later one stays one frame before its successor. Example: keys at
        /// 0, 1, 2 and 3, position 1.5 and FrameLength 0.04 limit shift to -0.96 through 0.96.
        /// </summary>
        public void Slip(MTime position, MTime shift, bool bCommit)
        {
            if (Items.Count == 0)
            {
                return;
            }

            KeyframeList keyframeList = Items[0];
            int preIndex, nextIndex;
            GetPreAndNextKeyframe(out preIndex, out nextIndex, keyframeList, position);

            Collection<KeyframeListItem> column = new Collection<KeyframeListItem>();
            if (preIndex != -1 && keyframeList[preIndex] != null)
            {
                column.Add(keyframeList[preIndex]);
                if (preIndex - 1 >= 0 && preIndex - 1 < keyframeList.Count)
                {
                    shift = (MTime)Math.Max(shift, keyframeList[preIndex - 1].Key.key.Time - keyframeList[preIndex].Key.key.Time + FrameLength);
                }
            }

            if (nextIndex != -1 && keyframeList[nextIndex] != null)
            {
                column.Add(keyframeList[nextIndex]);
                if (nextIndex + 1 >= 0 && nextIndex + 1 < keyframeList.Count)
                {
                    shift = (MTime)Math.Min(shift, keyframeList[nextIndex + 1].Key.key.Time - keyframeList[nextIndex].Key.key.Time - FrameLength);
                }
            }

            if (column.Count > 0)
            {
                // Goes through the internal path, so ChangeRequest is not raised, keys are not
                // synchronised, QueryParameterIdFromProperty still applies, and on success the
                // player seeks to the later moved key.
                ModifyKeyframesPos_Internal(-1, column, shift, bCommit, false);
            }
        }

        /// <summary>
        /// Builds a ModifyKeyframe action that replaces k with a double value at time, keeping k's
        /// anchor points and interpolation.
        /// </summary>
        private OperatorInterpolationAction GetTransparencyMotifyAction(Keyframe k, int paraId, double value, MTime time)
        {
            return new OperatorInterpolationAction()
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                key = k,
                ParameterID = paraId,
                ModifiedKey = new Keyframe(
                    new ParameterPoint(
                        new TypedParameterValue<double>(ParameterType.Double, value),
                        time),
                    k.AnchorPoints,
                    k.Interpolation,
                    k.TimeInterpolation)
            };
        }

        /// <summary>
        /// Builds a SetValueForKeyframeAndAdjustNeighbour action carrying a fresh linear double key
        /// at time with no anchor points; how neighbours are adjusted is left to the command.
        /// </summary>
        private OperatorInterpolationAction GetTransparencySetAction(Keyframe k, int paraId, double value, MTime time)
        {
            return new OperatorInterpolationAction()
            {
                type = OperatorInterpolationActionType.SetValueForKeyframeAndAdjustNeighbour,
                ParameterID = paraId,
                key = new Keyframe(
                new ParameterPoint(
                new TypedParameterValue<double>(ParameterType.Double, value), time),
                null,
                InterpolationTypes.Linear,
                TimeInterpolation.Linear)

            };
        }

        /// <summary>
        /// Sets the keys that bracket position on the first list to value. Each side's key is
        /// compared with its outer neighbour: a value gap above 1 means a ramp, so the key itself
        /// is changed in place. A gap of 1 or less means a flat stretch, so a new key is set one
        /// frame inward with neighbour adjustment. Keyframes are not synchronised.
        /// </summary>
        public void Level(MTime position, double value, bool bCommit)
        {
            if (Items.Count == 0)
            {
                return;
            }

            ArrayList action = new ArrayList();
            KeyframeList keyframeList = Items[0];

            int preIndex, nextIndex;
            GetPreAndNextKeyframe(out preIndex, out nextIndex, keyframeList, position);

            if (preIndex > 0)
            {
                Keyframe k = keyframeList[preIndex].Key;
                Keyframe k1 = keyframeList[preIndex - 1].Key;
                // Both values must be TypedParameterValue<double>; the as-casts give null for any
                // other type. Example: a key at 0 after a key at 100 differ by 100, so the key is
                // modified in place; two keys at 100 lead to a set action at the key's time plus
                // FrameLength.
                if (Math.Abs(((k.key.Value as TypedParameterValue<double>).Value - (k1.key.Value as TypedParameterValue<double>).Value)) > 1)
                {
                    action.Add(GetTransparencyMotifyAction(k, keyframeList.ParameterID, value, k.key.Time));
                }
                else
                {
                    action.Add(GetTransparencySetAction(k, keyframeList.ParameterID, value, k.key.Time + FrameLength));
                }
            }
            else if (preIndex == 0)
            {
                // The first key has no predecessor to compare with, so it is modified in place.
                Keyframe k = keyframeList[preIndex].Key;
                action.Add(GetTransparencyMotifyAction(k, keyframeList.ParameterID, value, k.key.Time));
            }

            // The next side mirrors the previous one: it compares with the key after it and sets
            // one frame earlier when flat, while a last key is modified in place.
            if (nextIndex > -1 && nextIndex < keyframeList.Count - 1)
            {
                Keyframe k = keyframeList[nextIndex].Key;
                Keyframe k1 = keyframeList[nextIndex + 1].Key;
                if (Math.Abs(((k.key.Value as TypedParameterValue<double>).Value - (k1.key.Value as TypedParameterValue<double>).Value)) > 1)
                {
                    action.Add(GetTransparencyMotifyAction(k, keyframeList.ParameterID, value, k.key.Time));
                }
                else
                {
                    action.Add(GetTransparencySetAction(k, keyframeList.ParameterID, value, k.key.Time - FrameLength));
                }
            }
            else if (nextIndex > -1 && nextIndex == keyframeList.Count - 1)
            {
                Keyframe k = keyframeList[nextIndex].Key;
                action.Add(GetTransparencyMotifyAction(k, keyframeList.ParameterID, value, k.key.Time));
            }

            if (action.Count > 0)
            {
                OperatorInterpolationAction[] actions = (OperatorInterpolationAction[])action.ToArray(typeof(OperatorInterpolationAction));
                ExecuteModifyKeyframesCommand(actions, bCommit, false);
            }
        }

        /// <summary>
        /// Scans Properties.SelectedKeyframeList backwards and takes the first item earlier than
        /// PlayerPos, which is the nearest one when the list is in ascending time order. That item
        /// becomes the only selected one, and the player seeks to its time plus SeekOffset. If no
        /// item is earlier, neither the selection nor the player changes.
        /// </summary>
        public void PrevKeyframe()
        {
            if (Properties.SelectedKeyframeList != null)
            {
                MTime cur = PlayerPos;
                MTime best = MTime.Unassigned;
                int best_i = -1;
                for (int i = Properties.SelectedKeyframeList.Count - 1; i >= 0; i--)
                {
                    MTime diff = cur - Properties.SelectedKeyframeList[i].Time;
                    // find the first keyframe that has a time less than the current position.
                    // which is usually the one just before it in time
                    if (diff > 0)
                    {
                        best = Properties.SelectedKeyframeList[i].Time;
                        best_i = i;
                        // Breaking at the first hit is what makes the backward scan stop at the
                        // latest earlier item.
                        break;
                    }
                }
                if (!best.IsUnassigned)
                {
                    // found one so set it as the one now selected
                    for (int i = 0; i < Properties.SelectedKeyframeList.Count; i++)
                    {
                        Properties.SelectedKeyframeList[i].IsSelected = (i == best_i);
                    }
                    if (FrameLength.IsAssigned)
                    {
                        if (!FrameLength.IsInfinity)
                        {
                            best.Trunc(FrameLength);
                        }
                    }

                    MTime seekTime = best + SeekOffset;
                    SeekCommand.Execute(seekTime.Seconds.ToString());

                }
            }
        }

        /// <summary>
        /// Searches forward from one frame past PlayerPos when FrameLength is assigned and finite,
        /// so the key under the playhead is skipped; otherwise it searches from PlayerPos itself.
        /// </summary>
        public void NextKeyframe()
        {
            if (Properties.SelectedKeyframeList != null)
            {
                MTime cur = PlayerPos;
                MTime seekOffset;
                if (!FrameLength.IsAssigned || FrameLength.IsInfinity)
                {
                    seekOffset = cur;
                }
                else
                {
                    seekOffset = cur + FrameLength;
                }
                MTime best = MTime.Unassigned;
                int best_i = -1;
                for (int i = 0; i < Properties.SelectedKeyframeList.Count; i++)
                {
                    // A key exactly at the search start counts only when the start was moved by a
                    // frame. Example: PlayerPos 1.00, FrameLength 0.04 and keys at 1.00 and 1.04
                    // give a start of 1.04. The key at 1.00 has diff 0.04 and is passed over, and
                    // the key at 1.04 has diff 0 and is taken. Like PrevKeyframe, this relies on
                    // ascending order.
                    MTime diff = seekOffset - Properties.SelectedKeyframeList[i].Time;
                    // find the first keyframe that has a time greater than the current position.
                    // which is usually the one just after it in time
                    if (diff < 0 || (diff == MTime.Zero && seekOffset != cur))
                    {
                        best = Properties.SelectedKeyframeList[i].Time;
                        best_i = i;
                        break;
                    }
                }
                if (!best.IsUnassigned)
                {
                    // found one so set it as the one now selected
                    for (int i = 0; i < Properties.SelectedKeyframeList.Count; i++)
                    {
                        Properties.SelectedKeyframeList[i].IsSelected = (i == best_i);
                    }
                    if (FrameLength.IsAssigned)
                    {
                        if (!FrameLength.IsInfinity)
                        {
                            best.Trunc(FrameLength);
                        }
                    }

                    MTime seekTime = best + SeekOffset;
                    SeekCommand.Execute(seekTime.Seconds.ToString());

                }
            }
        }

        /// <summary>
        /// Unlike PrevKeyframe, this checks every item and keeps the smallest positive distance
        /// before PlayerPos, so the result does not depend on list order. Zero in minDiff marks
        /// that nothing has been found yet, which works because only positive differences are
        /// stored.
        /// </summary>
        public void PrevNearestKeyframe()
        {
            if (Properties.SelectedKeyframeList != null)
            {
                MTime cur = PlayerPos;
                MTime best = MTime.Unassigned;
                int best_i = -1;
                MTime minDiff = MTime.Zero;
                for (int i = Properties.SelectedKeyframeList.Count - 1; i >= 0; i--)
                {
                    MTime diff = cur - Properties.SelectedKeyframeList[i].Time;
                    // find the first keyframe that has a time less than the current position.
                    // which is usually the one just before it in time
                    if (diff > 0)
                    {
                        if (minDiff == MTime.Zero)
                        {
                            best = Properties.SelectedKeyframeList[i].Time;
                            best_i = i;
                            minDiff = diff;
                        }
                        else if (diff < minDiff)
                        {
                            best = Properties.SelectedKeyframeList[i].Time;
                            best_i = i;
                            minDiff = diff;
                        }

                    }
                }
                if (!best.IsUnassigned)
                {
                    // found one so set it as the one now selected
                    for (int i = 0; i < Properties.SelectedKeyframeList.Count; i++)
                    {
                        Properties.SelectedKeyframeList[i].IsSelected = (i == best_i);
                    }
                    if (FrameLength.IsAssigned)
                    {
                        if (!FrameLength.IsInfinity)
                        {
                            best.Trunc(FrameLength);
                        }
                    }

                    MTime seekTime = best + SeekOffset;
                    SeekCommand.Execute(seekTime.Seconds.ToString());
                }
            }
        }

        /// <summary>
        /// Keeps the negative difference closest to zero, which is the earliest key strictly after
        /// the search start, scanning all items. Unlike NextKeyframe, a key exactly at PlayerPos
        /// plus one frame is not accepted. Example: PlayerPos 1.00, FrameLength 0.04 and keys at
        /// 1.04 and 1.50 pick 1.50.
        /// </summary>
        public void NextNearestKeyframe()
        {
            if (Properties.SelectedKeyframeList != null)
            {
                MTime cur = PlayerPos;
                MTime seekOffset;
                if (!FrameLength.IsAssigned || FrameLength.IsInfinity)
                {
                    seekOffset = cur;
                }
                else
                {
                    seekOffset = cur + FrameLength;
                }
                MTime best = MTime.Unassigned;
                int best_i = -1;
                MTime minDiff = MTime.Zero;
                for (int i = 0; i < Properties.SelectedKeyframeList.Count; i++)
                {
                    MTime diff = seekOffset - Properties.SelectedKeyframeList[i].Time;
                    // find the keyframe that has a time greater than the current position.
                    // which is usually the one just after it in time
                    if (diff < 0)
                    {
                        if (minDiff == MTime.Zero)
                        {
                            best = Properties.SelectedKeyframeList[i].Time;
                            best_i = i;
                            minDiff = diff;
                        }
                        else if (diff > minDiff)
                        {
                            best = Properties.SelectedKeyframeList[i].Time;
                            best_i = i;
                            minDiff = diff;
                        }
                    }
                }
                if (!best.IsUnassigned)
                {
                    // found one so set it as the one now selected
                    for (int i = 0; i < Properties.SelectedKeyframeList.Count; i++)
                    {
                        Properties.SelectedKeyframeList[i].IsSelected = (i == best_i);
                    }
                    if (FrameLength.IsAssigned)
                    {
                        if (!FrameLength.IsInfinity)
                        {
                            best.Trunc(FrameLength);
                        }
                    }

                    MTime seekTime = best + SeekOffset;
                    SeekCommand.Execute(seekTime.Seconds.ToString());
                }
            }
        }

        /// <summary>
        /// Deletes, in one committed and synchronised command, every item of
        /// Properties.SelectedKeyframeList that is both selected and a key; other lists are left
        /// untouched.
        /// </summary>
        public void DeleteSelectedKeyframes()
        {
            if (Properties.SelectedKeyframeList != null)
            {
                int para_id = Properties.SelectedKeyframeList.ParameterID;

                ArrayList al = new ArrayList();
                for (int i = 0; i < Properties.SelectedKeyframeList.Count; i++)
                {
                    if (Properties.SelectedKeyframeList[i].IsSelected && Properties.SelectedKeyframeList[i].IsKey)
                    {
                        OperatorInterpolationAction ia = new OperatorInterpolationAction();
                        ia.type = OperatorInterpolationActionType.DeleteKeyframe;
                        ia.ParameterID = para_id;
                        ia.key = Properties.SelectedKeyframeList[i].Key;
                        al.Add(ia);
                    }
                }
                if (al.Count > 0)
                {
                    OperatorInterpolationAction[] ia = (OperatorInterpolationAction[])al.ToArray(typeof(OperatorInterpolationAction));
                    ExecuteModifyKeyframesCommand(ia, true);
                }
            }
        }

        /// <summary>
        /// Changing the frame length only stores it; item selection is not recomputed until
        /// PlayerPos changes or LoadNewList runs.
        /// </summary>
        public MTime FrameLength
        {
            get { return _FrameLength; }
            set
            {
                if (_FrameLength != value)
                {
                    _FrameLength = value;
                }
            }
        }

        /// <summary>
        /// Setting the same position again does nothing; a new one reselects items through
        /// SetSelectionToPos.
        /// </summary>
        public MTime PlayerPos
        {
            get { return _PlayerPos; }
            set
            {
                if (_PlayerPos != value)
                {
                    _PlayerPos = value;
                    SetSelectionToPos();
                }
            }
        }


        /// <summary>
        /// Selects each item of every list whose time lies strictly within one FrameLength of
        /// PlayerPos and deselects the rest; without an assigned, finite FrameLength only an exact
        /// match is selected. Example: PlayerPos 1.00 and FrameLength 0.04 select an item at 0.97
        /// (distance 0.03) but not one at 1.04 (distance 0.04).
        /// </summary>
        private void SetSelectionToPos()
        {
            if (SelectionFollowsPos)
            {
                for (int i = 0; i < Count; i++)
                {
                    KeyframeList k_list = Items[i];
                    for (int j = 0; j < k_list.Count; j++)
                    {
                        KeyframeListItem item = k_list[j];

                        MTime diff = item.Time - _PlayerPos;
                        if (FrameLength.IsAssigned)
                        {
                            if (!FrameLength.IsInfinity)
                            {

                                item.IsSelected = (MTime)Math.Abs((double)diff) < FrameLength;
                                continue;
                            }
                        }
                        item.IsSelected = (diff == MTime.Zero);

                    }
                }
            }
        }

        public KeyframedParametersListProperties Properties
        {
            get { return _Properties; }
        }

        /// <summary>
        /// Builds a new collection with a single KeyframeList holding copies of every item from all
        /// lists. Each copy is made from the item's Key and ToolTip and inserted with InsertAtPos,
        /// and this collection is not changed. When no list has items, the result is empty.
        /// </summary>
        public KeyframedParametersList CalculeteUnifiedList()
        {
            KeyframedParametersList l = new KeyframedParametersList();
            KeyframeList kfl = new KeyframeList();
            
            kfl.Properties.ParameterColor = Colors.White;
            // The colour comes from the application resource brush when present and stays white
            // otherwise; Application.Current must exist.
            SolidColorBrush cb = Application.Current.Resources["Skin02_PZKeyCurvenormal_Brush"] as SolidColorBrush;
            if (cb != null)
            {
                kfl.Properties.ParameterColor = cb.Color;
            }

            foreach (KeyframeList local_l in Items)
            {
                for (int i = 0; i < local_l.Count; i++)
                {
                    KeyframeListItem kfi = new KeyframeListItem(local_l[i].Key, local_l[i].ToolTip);
                    kfl.InsertAtPos(kfi);
                }
            }
            if (kfl.Count > 0)
            {
                l.Add(kfl);
            }
            return l;
        }
    }
}
