/*
 * Routed event arguments naming an edited transition by track index, clip index and type.
 */
using Braveren.TaltaNia.Commands.Sequence;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class MorphingTransitionEditArgs : RoutedEventArgs
    {
        /// <summary>
        /// Stores the values as given, with no range check against any track or clip.
        /// </summary>
        public MorphingTransitionEditArgs(uint trackIndex, uint clipIndex, TransitionType transitionType)
        {
            this.trackIndex = trackIndex;
            this.clipIndex = clipIndex;
            this.transitionType = transitionType;
        }
        public uint trackIndex { get; set; }
        public uint clipIndex { get; set; }
        public TransitionType transitionType { get; set; }
    }
}
