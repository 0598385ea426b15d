/*
 * Adds a duration and interpolation actions to the panorama base command, which already supplies
 * the track, clip and operator id setters. The rest of the class is fixed flags and name strings.
 */
using System;
using Braveren.TaltaNia;

[Serializable]
internal class PanoramaInterpolationCommand : PanoramaBaseEffect, IPanoramaInterpolationCommand
{

    public override string Name { get { return "\"\""; } }

    public override string Description { get { return "\"\""; } }

    public override bool ProvidesProgress { get { return false; } }

    public override bool SubCommand { get { return false; } }

    public override bool ProtectDocumentVesion { get { return false; } }

    public override Type GetPublicType() { return typeof(IPanoramaInterpolationCommand); }


    //
    // Summary:
    //     Sets the duration of the editing effect.
    public virtual MTime EffectDuration
    {
        set
        {
            _duration = value;
        }
    }
    public virtual bool SetActions(OperatorInterpolationAction[] actions)
    {
        // Stores the array reference as given, null included, and returns true in every case.
        _actions = actions;
        return true;
    }

    private OperatorInterpolationAction[] _actions;
    private MTime _duration;
}
