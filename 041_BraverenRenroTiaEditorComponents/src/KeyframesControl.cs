/*
 * Turns mouse presses on keyframes into drags or selection changes across the keyframe lists of a
 * KeyframedParametersList. KeyframesControl gives each generated container a reference back to
 * itself, so nested line controls can find it and call StartDragKeyframe with a parameter id and
 * key index. StartDragKeyframe records which keys move and the time under the pointer, then
 * captures the mouse. OnMouseMove shifts those keys by the time offset from that start, and
 * OnMouseUp either commits the move or, if nothing moved, applies click, Ctrl or Shift selection.
 * The drag fields are shared by these three calls and only mean something between a successful
 * capture and the mouse-up.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
public class KeyframesControlItem : ListBoxItem
{
    /// <summary>
    /// Set by KeyframesControl when it creates the container; KeyframesLineControlBase walks up the
    /// visual tree to this item and uses this field to reach the KeyframesControl.
    /// </summary>
    public ListBox ParentListbox;
    public KeyframesControlItem()
    {
        DataContextChanged += new DependencyPropertyChangedEventHandler(KeyframesControlItem_DataContextChanged); 
    }

    private void KeyframesControlItem_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        
    }

    /// <summary>
    /// Empty override that does not call the base implementation.
    /// </summary>
    protected override void OnContentChanged(object oldContent, object newContent)
    {
    }

}

/// <summary>
/// Interaction logic for KeyframesControl.xaml
/// </summary>
public partial class KeyframesControl : KeyframesControlBase
{
    public KeyframesControl()
    {
        this.InitializeComponent();
    }   

    /// <summary>
    /// Each generated container gets a back-reference to this control, so code nested below it can
    /// reach StartDragKeyframe.
    /// </summary>
    protected override DependencyObject GetContainerForItemOverride()
    {
        KeyframesControlItem item = new KeyframesControlItem();
        item.ParentListbox = this;
        return item;
    }

}

/// <summary>
/// base class used in order to make newer half-baked properties, INotifyPropertyChanged etc. availible in inheriting class
/// </summary>
public class KeyframesControlBase : ListBox, INotifyPropertyChanged
{
    /// <summary>
    /// Together with VisibleTimespan this maps pixel x to time as start + x * span / ActualWidth;
    /// for example start 2, span 10, width 500 and x 100 give 2 + 100 * 10 / 500 = 4 seconds.
    /// </summary>
    public static readonly DependencyProperty VisibleStartTimeProperty =
        DependencyProperty.Register("VisibleStartTime", typeof(double), typeof(KeyframesControlBase),
            new FrameworkPropertyMetadata((double)0));

    public static readonly DependencyProperty VisibleTimespanProperty =
        DependencyProperty.Register("VisibleTimespan", typeof(double), typeof(KeyframesControlBase),
            new FrameworkPropertyMetadata((double)10));

    public static readonly DependencyProperty PlayerPosProperty =
        DependencyProperty.Register("PlayerPos", typeof(double), typeof(KeyframesControlBase),
            new FrameworkPropertyMetadata((double)0));

    /// <summary>
    /// Set true when a drag captures the mouse and false again on mouse-up.
    /// </summary>
    public static readonly DependencyProperty IsScrubbingProperty =
        DependencyProperty.Register("IsScrubbing", typeof(bool), typeof(KeyframesControlBase),
            new FrameworkPropertyMetadata(false));

    /// <summary>
    /// True only after CaptureMouse succeeded in StartDragKeyframe; while false, mouse moves and
    /// mouse-ups go to the base ListBox.
    /// </summary>
    private bool _dragging = false;
    /// <summary>
    /// Lists are found again on every later step by matching their ParameterID to this value.
    /// </summary>
    private int _drag_param_id = 0;
    private double _dragpos = 0;
    /// <summary>
    /// Time under the pointer at the press; each move measures its offset from this fixed origin,
    /// not from the previous move.
    /// </summary>
    private MTime _drag_time;
    /// <summary>
    /// Keys being moved, with their list indices at press time in _drag_kframes_idx, which are used
    /// to restore selection.
    /// </summary>
    private Collection<KeyframeListItem> _drag_kframes = new Collection<KeyframeListItem>();
    private Collection<int> _drag_kframes_idx = new Collection<int>();
    /// <summary>
    /// True while the latest move left a nonzero time offset; on mouse-up, false means the press is
    /// handled as a click.
    /// </summary>
    private bool _commit = false;
    /// <summary>
    /// Index of the pressed key, or -1 when the press landed on the line rather than on a key.
    /// </summary>
    private int _drag_key_idx;

    /// <summary>
    /// ItemsSource is expected to be a KeyframedParametersList; the loop over it would throw on
    /// null. The first pass counts the selected keys of the pressed parameter, and resets the count
    /// to zero when the pressed key is not among them.
    /// </summary>
    public void StartDragKeyframe(int param_id, int key_idx, MouseButtonEventArgs e)
    {
        KeyframedParametersList kfParams = ItemsSource as KeyframedParametersList;
        int selcount = 0;
        foreach (KeyframeList lst in kfParams)
        {
            if (lst.ParameterID == param_id)
            {
                // A press on the line (index -1) counts as being inside the selection, so the
                // selected count is kept.
                bool bInSel = (key_idx < 0);
                // loop thru to see how many are selected                    
                for (int i = 0; i < lst.Count; i++)
                {
                    if (lst[i].IsSelected)
                    {
                        selcount++;
                        if (key_idx == i)
                            bInSel = true;
                    }
                }
                // something is selected, but this control is not in the selection => dragging will deselect
                if (!bInSel)                    
                    selcount = 0;
                break;
            }                
        }
        // saving settings
        _drag_param_id = param_id;
        _commit = false;
        _drag_key_idx = key_idx;
        _drag_kframes.Clear();
        _drag_kframes_idx.Clear();

        // save drag keyframe time for combined multiple drag
        double pos = e.GetPosition(this).X;
        // Origin for the time offsets in ChangeKeyframesPosImpl; unlike the move positions, this
        // value is not clamped to the control width.
        _drag_time = new MTime(VisibleStartTime + pos * VisibleTimespan / ActualWidth);

        // With two or more selected keys, all of them are dragged, even for a line press with
        // index -1. Otherwise a valid index drags just that key, and a line press with no
        // multi-selection only changes selection and returns without capturing.
        if (selcount > 1)
        {
            // get all selected
            foreach (KeyframeList lst in kfParams)
            {
                if (lst.ParameterID == _drag_param_id)
                {
                    for (int i = 0; i < lst.Count; i++)
                    {
                        // The pressed key is added as well, though after the in-selection check it
                        // is normally already selected.
                        if (lst[i].IsSelected || _drag_key_idx == i)
                        {
                            _drag_kframes.Add(lst[i]);
                            _drag_kframes_idx.Add(i);
                        }
                    }
                    break;                        
                }
            }
        }
        else if (key_idx >= 0)
        {
            // could be UNSELECTED => only dragging one particular keyframe
            foreach (KeyframeList lst in kfParams)
            {
                if (lst.ParameterID == _drag_param_id)
                {
                    // An out-of-range index leaves the drag set empty, so no capture happens
                    // below.
                    if (key_idx >= lst.Count)
                        break;
                    _drag_kframes.Add(lst[key_idx]);
                    _drag_kframes_idx.Add(key_idx);
                    break;
                }
            }
        }
        else
        {
            // no particular keyframe, this happens in case scrub mode is used
            foreach (KeyframeList lst in kfParams)
            {
                // Scrub case: only this parameter's list stays marked selected, and keys in every
                // other list are deselected.
                lst.Properties.IsSelected = (lst.ParameterID == _drag_param_id); // these properties read/write are overkill, need to go through some of these hurdles twice
                if (!lst.Properties.IsSelected)
                    foreach (KeyframeListItem item in lst)
                        item.IsSelected = false;
            }
            return;
        }

        // can't drag SEPARATE and CONSTANT
        if (_drag_kframes.Count > 0)
        {
            // A failed capture leaves _dragging false, so the rest of the gesture falls through to
            // the base ListBox.
            _dragging = CaptureMouse();
            if (_dragging)
            {
                _dragpos = e.GetPosition(this).X;
                IsScrubbing = true;            
                kfParams.IsDraging = true;
            }
        }
    }

    /// <summary>
    /// Clamps pointer x to 0 through ActualWidth - 1, converts it to time and subtracts _drag_time.
    /// For example, start 0, span 10, width 500 and a press at x 100 give 2 s; a move to x 150
    /// gives 3 s and a delta of +1 s. Dragging left past the edge clamps to x 0 and gives -2 s.
    /// Returns true only when ModifyKeyframesPos was called.
    /// </summary>
    private bool ChangeKeyframesPosImpl(MouseEventArgs e, Collection<KeyframeListItem> kframes, bool bCommit)
    {
        // Flags stay set for the whole drag and are cleared in OnMouseUp.
        foreach (KeyframeListItem key in kframes) key.IsDragging = true;
        
        KeyframedParametersList kfParams = ItemsSource as KeyframedParametersList;
        double pos = e.GetPosition(this).X;
        if (pos < 0) pos = 0;
        if (pos >= ActualWidth) pos = ActualWidth - 1;
        MTime reltime = new MTime(VisibleStartTime + pos * VisibleTimespan / ActualWidth);
        MTime delta = reltime - this._drag_time;

        // A zero offset is skipped during moves but still passed on when committing.
        if (Math.Abs(delta.Seconds) > 0 || bCommit)
        {
            kfParams.ModifyKeyframesPos(_drag_param_id, kframes, delta, bCommit);
            return true;
        }
        return false;
    }

    private bool ChangeKeyframePosImpl(MouseEventArgs e, KeyframeListItem key, bool bCommit)
    {
        Collection<KeyframeListItem> kframes = new Collection<KeyframeListItem>();
        kframes.Add(key);
        return ChangeKeyframesPosImpl(e, kframes, bCommit);
    }

    /// <summary>
    /// Here bCommit means that the latest move produced a nonzero offset.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
        if (_dragging)
        {
            bool bCommit = _commit;

            if (_drag_kframes.Count == 1)
                bCommit = ChangeKeyframePosImpl(e, _drag_kframes[0], false);
            else
                bCommit = ChangeKeyframesPosImpl(e, _drag_kframes, false);

            // need to update selected state because MTime resolution might lead to a dragged keyframe to "overtake"
            // a selected one, in which case the TIMEBASED ordering would lead to a selection changed; need to prevent that
            if (bCommit != _commit)
            {
                // Runs whenever the moved state flips, including back to false when the pointer
                // returns to the press time, which makes the mouse-up a click again.
                KeyframedParametersList kfParams = ItemsSource as KeyframedParametersList;
                foreach (KeyframeList lst in kfParams)
                {
                    if (lst.ParameterID == _drag_param_id)
                    {
                        // restore selection state
                        for (int i = 0; i < lst.Count; i++)
                        {
                            // Selection is rebuilt from the press-time indices, so a dragged
                            // unselected key becomes selected and keys the drag passed over are
                            // not.
                            lst[i].IsSelected = (_drag_kframes_idx.Contains(i));
                        }
                        lst.Properties.IsSelected = true;
                        break;
                    }
                }
                _commit = bCommit;
            }
            // Marked handled so the base ListBox does not process the move during a drag.
            e.Handled = true;
        }
        else
            base.OnMouseMove(e);
    }

 
    protected override void OnMouseUp(MouseButtonEventArgs e)
    {
        if (_dragging)
        {
            // Committing calls the position update with bCommit true, so ModifyKeyframesPos
            // receives the final offset even when it is zero.
            if (_drag_kframes.Count > 1 && _commit)
                ChangeKeyframesPosImpl(e, _drag_kframes, true);
            else if (_commit)
                ChangeKeyframePosImpl(e, _drag_kframes[0], true);
            else
            {
                // not dragged, so it's a selection change
                bool ctrlsel = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
                bool shftsel = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
                // Only the pressed parameter's list gets the click selection, and keys in every
                // other list are cleared.
                KeyframedParametersList kfParams = ItemsSource as KeyframedParametersList;
                foreach (KeyframeList lst in kfParams)
                {
                    if (lst.ParameterID == _drag_param_id)
                    {
                        if (ctrlsel || shftsel)
                        {
                            // multiple select
                            for (int i = 0; i < lst.Count; i++)
                            {
                                // With index -1 no key matches, so Ctrl or Shift clicks on the
                                // line change nothing in this list.
                                if (i == _drag_key_idx)
                                {
                                    if (ctrlsel)
                                    {
                                        // toggle this one only
                                        lst[i].IsSelected = !lst[i].IsSelected;
                                    }
                                    else
                                    {                                        
                                        // go thru all but this key, and see which is right above
                                        int bestsel = -1;
                                        MTime besttime = new MTime(0);
                                        for (int j = 0; j < lst.Count; j++)
                                        {
                                            if (j != i && lst[j].IsSelected)
                                            {
                                                // Picks the selected key, other than the pressed
                                                // one, that has the earliest time.
                                                if (bestsel < 0 || lst[j].Time < besttime)
                                                {
                                                    bestsel = j;
                                                    besttime = lst[j].Time;
                                                }
                                            }
                                        }

                                        // shift idx is selected, as well as all keys between existing selection and this one
                                        for (int j = 0; j < lst.Count; j++)
                                        {
                                            // Selects the pressed key plus keys from the earliest
                                            // selected time up to, but not including, the pressed
                                            // time. For example, with keys at 1, 2, 3 and 4 s, key
                                            // 2 selected and Shift-click on key 4, keys 2, 3 and 4
                                            // end up selected. If the earliest selected key is
                                            // later than the pressed one, only the pressed key
                                            // remains.
                                            lst[j].IsSelected = (j == _drag_key_idx) ||
                                                (bestsel >= 0 && lst[j].Time >= besttime && lst[j].Time < lst[_drag_key_idx].Time);
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // single select
                            for (int i = 0; i < lst.Count; i++)
                            {
                                // With index -1 every key is deselected and no seek is issued.
                                lst[i].IsSelected = (i == _drag_key_idx);
                                if (lst[i].IsSelected && kfParams != null && kfParams.SeekCommand != null)
                                {
                                    // Seeks to the key time plus SeekOffset, passed as a double.
                                    kfParams.SeekCommand.Execute((double)lst[i].Time + (double)kfParams.SeekOffset);
                                }
                            }
                        }
                        lst.Properties.IsSelected = true;
                    }
                    else
                    {
                        foreach (KeyframeListItem item in lst)
                            item.IsSelected = false;
                    }
                }
            }

            // Cleanup runs on every branch, and the base handler below is called even after a
            // drag.
            ReleaseMouseCapture();
            _dragging = false;
            foreach (KeyframeListItem key in _drag_kframes) key.IsDragging = false;
            IsScrubbing = false;
            KeyframedParametersList kfParams2 = ItemsSource as KeyframedParametersList;
            kfParams2.IsDraging = false;
        }
        base.OnMouseUp(e);
    }

    public double VisibleStartTime
    {
        get { return (double)this.GetValue(VisibleStartTimeProperty); }
        set { this.SetValue(VisibleStartTimeProperty, value); }
    }

    public double VisibleTimespan
    {
        get { return (double)this.GetValue(VisibleTimespanProperty); }
        set { this.SetValue(VisibleTimespanProperty, value); }
    }

    public double PlayerPos
    {
        get { return (double)this.GetValue(PlayerPosProperty); }
        set { this.SetValue(PlayerPosProperty, value); }
    }

    public bool IsScrubbing
    {
        get { return (bool)this.GetValue(IsScrubbingProperty); }
        set { this.SetValue(IsScrubbingProperty, value); }
    }

    #region INotifyPropertyChangedMembers
    public event PropertyChangedEventHandler PropertyChanged;
  
    protected virtual void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    #endregion // INotifyPropertyChangedMembers



    /// <summary>
    /// Does not call the base implementation, so ListBox keyboard handling does not run for keys
    /// handled here.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
    }
}


}
