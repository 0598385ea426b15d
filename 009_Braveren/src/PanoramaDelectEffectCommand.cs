/*
 * Declares the panorama delete-effect command, answering only the fixed flags and name strings and
 * reporting IPanoramaDelectEffectCommand as its public type; the track, clip and operator id
 * setters come from PanoramaBaseEffect.
 */
using System;
using Braveren.TaltaNia;

[Serializable]
internal class PanoramaDelectEffectCommand : PanoramaBaseEffect, IPanoramaDelectEffectCommand
{
    public override string Name { get { return "\"\""; } }

    public override string Description { get { return "\"\""; } }

    public override bool ProvidesProgress { get { return false; } }

    public override bool SubCommand { get { return false; } }

    public override bool ProtectDocumentVesion { get { return false; } }

    public override Type GetPublicType() { return typeof(IPanoramaDelectEffectCommand); }

}
