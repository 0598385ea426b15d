/*
 * Plays a clip whose default duration and in/out points come from the non-default range its object
 * reports through rtiGetResolution, meaning the underlying source's range rather than the clip's
 * limited times. Without such a range it falls back to the base duration and an unbounded in/out.
 */
using Braveren.TaltaNia;

internal class CNGNativeRangePlayee : CNGObjIDPlayee
{

    /// <summary> CNGNativeRangePlayee </summary>
    public CNGNativeRangePlayee(NGID clipId)
    {
        var completed = false; try
        {

            // An invalid id skips SetId, so the playee keeps no id.
            if (clipId.IsInvalid())
            {
                completed = true;
            }
            else
            {
                SetId(clipId);
                completed = true;
            }
        }
        finally
        {
            if (!completed)
            {
                base.Dispose(true);
            }
        }
    }


    /// <summary> OnGetDefaultDuration </summary>
    protected override unsafe MTime OnGetDefaultDuration()
    {

        // Wir wollen nicht die gelimiteten Clip Zeiten als Default Wert
        // sondern die der zugrungeliegenden Essence/Quelle.
        // Deshalb IGetResolution::GetNonDefaultRange verwenden!
        rtiGetResolution spInterface = new ngObject(_viewObjectFrozen.W(), _id).As<rtiGetResolution>();
        if (spInterface != null)
        {
            MTime start = default(MTime);
            MTime end = default(MTime);
            // GetNonDefaultRange muss die ClipMarker kriegen erst dann false
            if ((spInterface.GetNonDefaultRange(ref start, ref end)) && start.IsAssigned && end.IsAssigned
                && !start.IsInfinity && !end.IsInfinity)
            {
                // For example, a start of 2 s and an end of 7 s give 5 s. Unassigned or infinite
                // bounds go to the base, which asks rtiSuggestDuration or else gives 10 s.
                return end - start;
            }
            else
            {
                return base.OnGetDefaultDuration();
            }
        }
        else
        {
            return base.OnGetDefaultDuration();
        }
    }

    /// <summary> OnUpdateClipInOut </summary>
    protected override unsafe bool OnUpdateClipInOut()
    {
        rtiGetResolution spInterface =
        new ngObject(_viewObjectFrozen.W(), _id).As<rtiGetResolution>();

        // GetNonDefaultRange writes straight into _start and _end. When there is no interface or
        // no range, both are reset to -∞ and +∞, which DefaultViewStart and DefaultViewEnd turn
        // into 0 and 0 plus the default duration.
        if ((spInterface == null) || !(spInterface.GetNonDefaultRange(ref _start, ref _end)))
        {
            _start = MTime.MInfinity;
            _end = MTime.PInfinity;
        }
        return true;
    }
};
