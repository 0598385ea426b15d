namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework;
    using Braveren.TaltaNia;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Tree node of the track view: it is itself a list of child nodes, so the whole tree is built
    /// from this one type.
    /// </summary>
    public interface ITrackViewStructure : IList<ITrackViewStructure>
    {
        /// <summary>
        /// Raised after a node property changes, so owners can update the matching pucks or tracks.
        /// </summary>
        event TrackViewStructureChangeEventHandler ChangeEvent;

        /// <summary>
        /// This handles the priority value if any given element within the structure changes its
        /// value.
        /// 
        /// Upon execution, the index of the given track is determined and the Puck List or Track properties
        /// of it are updated accordingly.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        void OnChange(ITrackViewStructure sender, String propertyName);

        /// <summary>
        /// Contains a PropertyBag that has all properties of a Puck or Track.
        /// </summary>
        ValuePropertyBag PropertyBag { get; set; }

        /// <summary>
        /// Puck Or Track Index, used only for pucklist and track elements.
        /// </summary>
        UInt32 TrackIndex { get; }

        /// <summary>
        /// Indicates that the node is active and should be selected - this replaces IsSelected since that 
        /// is a readonly property, i.e. all activations must be done by the model.
        /// </summary>
        bool IsActive
        {
            // Set through the model only; views should not activate nodes on their own.
            get;
            set;
        }

        /// <summary>
        /// Parent in the tree; null is expected at the root.
        /// </summary>
        ITrackViewStructure ParentTrack { get;set;}

        /// <summary>
        /// Indicates whether a node is a repository node or carries real data.
        /// </summary>
        bool IsNode { get; }

        /// <summary>
        /// Provides start and end of new created mask
        /// Timing relates to entire timeline (i.e. not clip or mask relative in time).
        /// The values are represented as normalized float values 0.0 - 1.0 always in order to prevent
        /// future problems with the built in double types that have some problems with rounding.
        /// </summary>
        MTime MaskCreateStartTime { get; set; }
        /// <summary>
        /// End of the new mask on the same whole timeline scale as MaskCreateStartTime, and
        /// expected to be no earlier than it.
        /// </summary>
        MTime MaskCreateEndTime { get; set; }
    }
}
