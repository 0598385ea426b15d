using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents.EnhanceEffects;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// The TransitionsHandler class can be used to easily get information about existing 
    /// transitions and change them.
    /// </summary>
    class TransitionsHandler
    {
        #region Public Methods

        /// <summary>
        /// Get the in transition of a clip.
        /// </summary>
        static public ITransition GetInTransition(uint clipIndex, ISequence sequence)
        {
            // sanity checks
            if ( sequence != null )
            {
                ITrack mainTrack = sequence.GetTrack(sequence.GetMainTrackIndex());

                // Out-of-range clip indexes or a missing main track yield null instead of
                // throwing.
                if ( mainTrack != null && clipIndex < mainTrack.GetClipCount() )
                {
                    // Transitions are looked up on the main track only.
                    return mainTrack.GetFadeIn(clipIndex);
                }
            }
            return null;
        }   

        /// <summary>
        /// Get the out transition of a clip.
        /// </summary>
        static public ITransition GetOutTransition(uint clipIndex, ISequence sequence)
        {
            // sanity checks
            if ( sequence != null )
            {
                ITrack mainTrack = sequence.GetTrack(sequence.GetMainTrackIndex());

                // Same range check as for in transitions; unsigned indexes cannot be negative.
                if ( mainTrack != null && clipIndex < mainTrack.GetClipCount() )
                {
                    return mainTrack.GetFadeOut(clipIndex);
                }
            }
            return null;
        }

        /// <summary>
        /// Add a transition to a clip at a position. 
        /// </summary>
        /// <remarks>
        /// This method will review the description of the transition and 
        /// properly decide the position and effect usage of the transition 
        /// before applying it to the clip. 
        /// 
        /// In the event of a failure, this method will return false
        /// and the clip will remain unchanged.
        /// </remarks>
        /// <param name="source">source to be inserted</param>
        /// <param name="transitionId">transform id</param>
        /// <param name="presetId">preset id of the transition to be added</param>
        /// <param name="pos">position to insert the transition</param>
        /// <param name="use">usage of the added transition</param>
        /// <param name="CommandSequence">command sequence</param>
        /// <param name="bSimulate">true to simulate command, false to execute command</param>
        /// <returns>true if successful, false if failed</returns>
        static public bool AddTransition(
            ISource source,
            Braveren.TaltaNia.OperatorId transitionId,
            int presetId,
            int pos,
            EffectUsage use,
            ICommandSequence CommandSequence,
            bool bSimulate)
        {
            // sanity checks
            if (source == null || CommandSequence == null)
                return false;
            // Create command
            ICommandRegistry commandRegistry = PublicInterface.Get<ICommandRegistry>();
            // Any missing service or command returns false before anything is changed.
            if (commandRegistry == null)
                return false;
            IAddDefaultClipEffectCommand command =
                commandRegistry.CreateCommand<IAddDefaultClipEffectCommand>();
            if (command == null)
                return false;

            // Set command parameters
            command.SourceId = source.ObjectId;
            command.OperatorId = transitionId;
            command.Position = pos;
            command.PresetId = presetId;
            command.ListType = use;
            command.Simulate = bSimulate;

            // The command must pass CanDo and obtain the context lock; otherwise nothing runs and
            // false is returned.
            if ((command.CanDo()) &&
                CommandSequence.TryLockContext(command))
            {
                if (bSimulate)
                {
                    // A simulated add runs asynchronously and reports success at once without
                    // waiting for the result.
                    CommandSequence.ExecuteAsync(command, null, null);
                    return true;
                }
                else
                {
                    // A real add returns the sequence's own execution result.
                    return CommandSequence.Execute(command);
                }
            }
            return false;
        }

        /// <summary>
        /// Delete a transition from a clip.
        /// </summary>
        /// <param name="source">source of the transition</param>
        /// <param name="iPos">position of the transition</param>
        /// <param name="cat">effect category</param>
        /// <param name="CommandSequence">command sequence</param>
        /// <returns>true if successful, false if failed</returns>
        static public bool RemoveTransition(
            ISource source,
            int iPos,
            EffectUsage cat,
            ICommandSequence CommandSequence)
        {
            // sanity checks
            if (source == null || CommandSequence == null)
                return false;

            // Delete transition
            if (iPos >= 0)
            {
                // Create command
                ICommandRegistry commandRegistry = PublicInterface.Get<ICommandRegistry>();
                // A negative position skips all of this and returns false.
                if (commandRegistry == null)
                    return false;
                IDeleteClipEffectCommand command =
                    commandRegistry.CreateCommand<IDeleteClipEffectCommand>();
                if (command == null)
                    return false;

                // Set command parameters
                command.SourceId = source.ObjectId;
                command.Position = iPos;
                command.ListType = cat;

                // Removal is always executed synchronously; there is no simulate mode.
                if ((command.CanDo()) &&
                    CommandSequence.TryLockContext(command))
                {
                    return CommandSequence.Execute(command);
                }
            }
            return false;
        }
        #endregion

    }
}
