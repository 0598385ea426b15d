/*
 * Declares the panorama add-effect command, answering only the fixed flags and name strings and
 * reporting IPanoramaAddEffect as its public type; the track, clip and operator id setters come
 * from PanoramaBaseEffect.
 */
using System;
using Braveren.TaltaNia;

[Serializable]
internal class PanoramaAddEffect : PanoramaBaseEffect, IPanoramaAddEffect
{
    public override string Name { get { return "\"\""; } }

    public override string Description { get { return "\"\""; } }

    public override bool ProvidesProgress { get { return false; } }

    public override bool SubCommand { get { return false; } }

    public override bool ProtectDocumentVesion { get { return false; } }

    public override Type GetPublicType() { return typeof(IPanoramaAddEffect); }

}
