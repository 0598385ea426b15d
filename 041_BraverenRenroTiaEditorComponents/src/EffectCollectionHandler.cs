using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;

using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.Api;

using Braveren.AppFramework;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Handles effect collection in an effect editing panel.
    /// </summary>
    public class EffectCollectionHandler
    {
        #region non multicamTracks

        #region Source

        /// <summary>
        /// Get the collection representing the effect list of type use
        /// from source passed in.
        /// </summary>
        /// <param name="source">the source to get the collection from</param>
        /// <param name="cat">the effect type to get</param>
        /// <returns></returns>
        public static IEffectCollection GetCollection(ISource source, EffectUsage cat)
        {
            if (source == null)
            {
                return null;
            }

            // Property overrides and corrections both come from ICorrections, and colors come from
            // IColors. If the source lacks the interface, or the usage is not listed, null is
            // returned.
            switch (cat)
            {
                case EffectUsage.PropertyOverrides:
                    ICorrections corr3 = source.As<ICorrections>();
                    if (corr3 != null)
                    {
                        return corr3.PropertyOverrides;
                    }
                    break;
                case EffectUsage.Effects:
                    return source.SourceEffects;
                case EffectUsage.Corrections:
                    ICorrections corr = source.As<ICorrections>();
                    if (corr != null)
                    {
                        return corr.Corrections;
                    }
                    break;
                case EffectUsage.Colors:
                    IColors colors = source.As<IColors>();
                    if (colors != null)
                    {
                        return colors.Colors;
                    }
                    break;
            };

            return null;
        }

        /// <summary>
        /// Given an EffectID, will find the position of that effect in the
        /// corrections collection by checking the given category type.
        /// </summary>
        /// <param name="source">the source to check for an ID</param>
        /// <param name="effectID">the effect ID to find</param>
        /// <param name="Idx">where in the list the effectID was found</param>
        /// <param name="use">the operator list to find in</param>
        /// <param name="cat">the category property list to look in</param>
        /// <returns>the effect index</returns>
        public static int FindOperatorPos(ISource source, OperatorId effectID, int Idx, EffectUsage use, SourceCategories cat)
        {
            IEffectCollection iEC = GetCollection(source, use);
            if (iEC == null)
            {
                // A -1 result covers both a missing collection and an effect that was not found.
                return -1;//not found
            }

            return FindOperatorPos(iEC, effectID, Idx, cat);
        }

        /// <summary>
        /// Given an EffectID, will find the position of that effect in the
        /// source operator collection by checking the correction effect list.
        /// </summary>
        /// <param name="source">the source to check for an ID</param>
        /// <param name="effectID">the effect ID to find</param>
        /// <param name="cat">the category property list to look in</param>
        /// <returns>the effect index from the correction list</returns>
        public static int FindCorrectionPos(ISource source, OperatorId effectID, SourceCategories cat)
        {
            // Searches for the first occurrence only, with Idx 0.
            return FindOperatorPos(source, effectID, 0, EffectUsage.Corrections, cat);
        }

        /// <summary>
        /// Given an ID, will find the position of that effect in the
        /// source operator collection by checking the correction effect list
        /// - specifically the color effects area.
        /// </summary>
        /// <param name="source">the source to check for an ID</param>
        /// <param name="effectID">the effect ID to find</param>
        /// <param name="cat">the category property list to look in</param>
        /// <returns>the effect index from the correction list</returns>
        public static int FindColorPos(ISource source, OperatorId effectID, SourceCategories cat)
        {
            return FindOperatorPos(source, effectID, 0, EffectUsage.Colors, cat);
        }

        /// <summary>
        /// Given an EffectID, will find the position of that effect in the
        /// source operator collection by checking the property override effect list.
        /// </summary>
        /// <param name="source">the source to check for an ID</param>
        /// <param name="effectID">the effect ID to find</param>
        /// <param name="cat">the category property list to look in</param>
        /// <returns>the effect index from the property override list</returns>
        public static int FindPropertyOverridesPos(ISource source, OperatorId effectID, SourceCategories cat)
        {
            return FindOperatorPos(source, effectID, 0, EffectUsage.PropertyOverrides, cat);
        }

        /// <summary>
        /// Given an EffectID, will find the position of that effect in the
        /// source operator collection by checking the source effect list.
        /// </summary>
        /// <param name="source">the source to check for an ID</param>
        /// <param name="effectID">the effect ID to find</param>
        /// <param name="cat">the category property list to look in</param>
        /// <returns>the effect index from the source effect list</returns>
        public static int FindSourceEffectPos(ISource source, OperatorId effectID, SourceCategories cat)
        {
            return FindOperatorPos(source, effectID, 0, EffectUsage.Effects, cat);
        }

        /// <summary>
        /// Attempts to add the effect based on parameters passed in. If
        /// the simul flag is set, the command will do a dynamic update
        /// instead of updating the entire source view.
        /// </summary>
        /// <param name="source">the source to update</param>
        /// <param name="effectId">the operator ID to try to find to insert</param>
        /// <param name="presetId">the operator preset to use if found</param>
        /// <param name="pos">the position in the operator collection to insert the effect</param>
        /// <param name="use">the operator list to insert the effect</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <param name="bSimulate">indictes whether the command should be simulated or executed</param>
        /// <param name="actions">simple action if this is a simple effect</param>
        /// <returns>true if the command succeeded</returns>
        public static bool AddEffect(ISource source, OperatorId effectId, int presetId, int pos, EffectUsage use, ICommandSequence CommandSequence, bool bSimulate,
            OperatorInterpolationAction[] actions = null)
        {
            ResDebug.wPrintf(822, 0, "AddEffect\r\n");
            if (source == null || CommandSequence == null)
            {
                ResDebug.wPrintf(822, 0, "AddEffect return by source = null or commandSequence = null\r\n");
                return false;
            }

            ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
            if (cmdRegistry == null)
            {
                ResDebug.wPrintf(822, 0, "AddEffect return by cmdRegistry = null\r\n");
                return false;
            }

            IAddDefaultClipEffectCommand cmd = cmdRegistry.CreateCommand<IAddDefaultClipEffectCommand>();
            if (cmd == null)
            {
                ResDebug.wPrintf(822, 0, "AddEffect return by cmd = null\r\n");
                return false;
            }

            cmd.SourceId = source.ObjectId;
            cmd.OperatorId = effectId;
            cmd.Position = pos;
            cmd.PresetId = presetId;
            cmd.ListType = use;
            cmd.Simulate = bSimulate;
            cmd.Actions = actions;

            // TryLockContext is evaluated only when CanDo succeeds, so a command that cannot run
            // never takes the lock. The same order is used by every command below.
            if (cmd.CanDo() && CommandSequence.TryLockContext(cmd, 0))
            {
                // Simulated adds run asynchronously and report true as soon as they are queued.
                // Committed adds return whatever Execute reports.
                if (bSimulate)//default transition drag and drop
                {
                    CommandSequence.ExecuteAsync(cmd, null, null);
                    return true;
                }
                else
                {
                    return CommandSequence.Execute(cmd);
                }
            }
            else
            {
                ResDebug.wPrintf(822, 0, "AddEffect return by cando = false\r\n");
                return false;
            }
        }

        /// <summary>
        /// Attempts to remove the effect based on parameters passed in.
        /// </summary>
        /// <param name="source">the source to update</param>
        /// <param name="iPos">the position in the operator collection to remove the effect</param>
        /// <param name="use">the operator list to remove the effect</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <returns>true if the command succeeded</returns>
        public static bool RemoveEffect(ISource source, int iPos, EffectUsage cat, ICommandSequence CommandSequence)
        {
            if (source == null || CommandSequence == null)
                return false;

            if (iPos >= 0)
            {
                ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
                if (cmdRegistry == null)
                {
                    return false;
                }

                IDeleteClipEffectCommand cmd = cmdRegistry.CreateCommand<IDeleteClipEffectCommand>();
                if (cmd == null)
                {
                    return false;
                }

                cmd.SourceId = source.ObjectId;
                cmd.Position = iPos;
                cmd.ListType = cat;

                if (cmd.CanDo() && CommandSequence.TryLockContext(cmd, 0))
                {
                    return CommandSequence.Execute(cmd);
                }
            }

            return false;
        }

        /// <summary>
        /// Attempts to remove the effect based on parameters passed in.
        /// </summary>
        /// <param name="source">the source to update</param>
        /// <param name="cat">the operator list to remove the effect</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <returns>true if the command succeeded</returns>
        public static bool RemoveAllEffect(ISource source, EffectUsage cat, ICommandSequence CommandSequence)
        {
            if (source == null || CommandSequence == null)
                return false;

            ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
            if (cmdRegistry == null)
            {
                return false;
            }

            IDeleteClipEffectCommand cmd = cmdRegistry.CreateCommand<IDeleteClipEffectCommand>();
            if (cmd == null)
            {
                return false;
            }

            cmd.SourceId = source.ObjectId;
            // -1 is sent here to address the whole list. The position-based RemoveEffect overload
            // rejects negative positions, so this is the only path that hands -1 to the delete
            // command.
            cmd.Position = -1;
            cmd.ListType = cat;

            if (cmd.CanDo() && CommandSequence.TryLockContext(cmd, 0))
            {
                return CommandSequence.Execute(cmd);
            }

            return false;
        }

        /// <summary>
        /// Attempts to remove the effect based on parameters passed in.
        /// </summary>
        /// <param name="source">the source to update</param>
        /// <param name="effectID">the effect to remove</param>
        /// <param name="use">the operator list to search and remove from</param>
        /// <param name="cat">the source effect collection list to remove from</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <returns>true if the command succeeded</returns>
        public static bool RemoveEffect(ISource source, OperatorId effectID, EffectUsage use, SourceCategories cat, ICommandSequence CommandSequence)
        {
            if (source == null || CommandSequence == null)
                return false;

            int iPos = -1;
            // Each usage is looked up in its own list, and the delete uses the same usage as
            // ListType. If the effect is not found, the position is -1 and the call returns false.
            if (use == EffectUsage.Effects)
            {
                iPos = FindSourceEffectPos(source, effectID, cat);
            }
            else
            {
                iPos = FindOperatorPos(source, effectID, 0, use, cat);
            }
            return RemoveEffect(source, iPos, use, CommandSequence);
        }

        /// <summary>
        /// Attempts to activate or deactivate the effect based on 
        /// parameters passed in.
        /// </summary>
        /// <param name="source">the source to update</param>
        /// <param name="iPos">the position in the operator collection to remove the effect</param>
        /// <param name="bActive">the state of the effecxt - true is activated</param>
        /// <param name="use">the operator list to remove the effect</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <returns>true if the command succeeded</returns>
        public static bool SetEffectActive(ISource source, int iPos, bool bActive, EffectUsage use, ICommandSequence CommandSequence)
        {
            // The plain overload always issues a top-level command, with SubCommand set to false.
            return SetEffectActive(source, iPos, bActive, use, CommandSequence, false);
        }
        public static bool SetEffectActive(ISource source, int iPos, bool bActive, EffectUsage use, ICommandSequence CommandSequence,
            bool SubCommand)
        {
            if (source == null || CommandSequence == null)
                return false;

            if (iPos >= 0)
            {
                ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
                if (cmdRegistry == null)
                {
                    return false;
                }

                IActivateClipEffectCommand cmd = cmdRegistry.CreateCommand<IActivateClipEffectCommand>();
                if (cmd == null)
                {
                    return false;
                }

                cmd.SourceId = source.ObjectId;
                cmd.Active = bActive;
                cmd.Position = iPos;
                cmd.ListType = use;
                cmd.SubCommand = SubCommand;

                if (cmd.CanDo() && CommandSequence.TryLockContext(cmd, 0))
                {
                    return CommandSequence.Execute(cmd);
                }
            }

            return false;
        }

        /// <summary>
        /// Attempts to reorder the effect based on parameters passed in.
        /// </summary>
        /// <param name="source">the source to update</param>
        /// <param name="iCurrentPos">the current position in the operaor collection to be moved</param>
        /// <param name="iTargetPos">the target position to insert the operator</param>
        /// <param name="use">the operator list to remove the effect</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <param name="bCommit">flag for simulation</param>
        /// <returns>true if the command succeeded</returns>
        public static bool MoveEffect(ISource source, int iCurrentPos, int iTargetPos, EffectUsage use, ICommandSequence CommandSequence, bool bCommit)
        {
            if (source == null || CommandSequence == null)
                return false;

            // Only the current position is range-checked here. The target position is passed to
            // the command as given.
            if (iCurrentPos >= 0)
            {
                ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
                if (cmdRegistry == null)
                {
                    return false;
                }

                IMoveClipEffectCommand cmd = cmdRegistry.CreateCommand<IMoveClipEffectCommand>();
                if (cmd == null)
                {
                    return false;
                }

                cmd.SourceId = source.ObjectId;
                cmd.Position = iCurrentPos;
                cmd.TargetPosition = iTargetPos;
                // bCommit is inverted, so false gives a simulated move and true a real one.
                cmd.Simulate = (!bCommit);
                cmd.ListType = use;

                if (cmd.CanDo() && CommandSequence.TryLockContext(cmd, 0))
                {
                    return CommandSequence.Execute(cmd);
                }
            }

            return false;
        }

        /// <summary>
        /// Attempts to activate or deactivate all the effects under the
        /// source.
        /// </summary>
        /// <param name="source">source to update</param>
        /// <param name="bActivate">flag indicating whether to activate - set true</param>
        /// <param name="cat">operator list to be updated</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <returns>true if the command succeeded</returns>
        public static bool ActivateAllEffects(ISource source, bool bActivate, EffectUsage cat, ICommandSequence CommandSequence)
        {
            if (source == null || CommandSequence == null)
                return false;

            ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
            if (cmdRegistry == null)
            {
                return false;
            }

            IActivateAllClipEffectCommand cmd = cmdRegistry.CreateCommand<IActivateAllClipEffectCommand>();
            if (cmd == null)
            {
                return false;
            }

            cmd.SourceId = source.ObjectId;
            cmd.Active = bActivate;
            cmd.ListType = cat;

            if (cmd.CanDo() && CommandSequence.TryLockContext(cmd, 0))
            {
                return CommandSequence.Execute(cmd);
            }

            return false;
        }

        /// <summary>
        /// Attempts to change the editing property values of the effect operator.
        /// </summary>
        /// <param name="source">source to update</param>
        /// <param name="iEP">the operator property to update</param>
        /// <param name="use">the operator list to find the operator</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <returns>true if the command succeeded</returns>
        public static bool SetEffectProperty(ISource source, IOperatorProperty iEP, EffectUsage use, SourceCategories cat, ICommandSequence CommandSequence)
        {
            if (source == null || CommandSequence == null || iEP == null)
                return false;

            IList<IParameter> parameterList = iEP.Parameters;
            if (parameterList == null)
                return false;

            ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
            if (cmdRegistry == null)
            {
                return false;
            }

            IEffectCollection iEC = GetCollection(source, use);

            IEffect foundEffect = null;
            int iPos = -1;

            if (iEC != null)
            {
                for (int i = 0; i < iEC.Count; i++)
                {
                    IOperatorProperty oper = iEC[i].GetProperty(cat);
                    if (oper != null && oper.ID == iEP.ID)
                    {
                        foundEffect = iEC[i];
                        iPos = i;
                        break;
                    }
                }
            }

            // An effect is matched by its category property ID, and the first match wins. With no
            // match, the whole property set is added as a new effect. With a match, its parameters
            // are overwritten in place.
            if (foundEffect == null)
            {
                IAddParameterClipEffectCommand cmd = cmdRegistry.CreateCommand<IAddParameterClipEffectCommand>();
                if (cmd == null)
                {
                    return false;
                }

                cmd.Properties = iEP;
                cmd.SourceId = source.ObjectId;
                cmd.ListType = use;

                if (cmd.CanDo() && CommandSequence.TryLockContext(cmd, 0))
                {
                    return CommandSequence.Execute(cmd);
                }
            }
            else
            {
                // An inactive effect is switched on first, marked as a sub-command, before the
                // value change is built. Its return value does not stop the interpolation command
                // from being issued.
                if (!iEC.IsActive(iPos))
                {
                    SetEffectActive(source, iPos, true, use, CommandSequence, true);
                }

                IEffectInterpolationCommand cmd = cmdRegistry.CreateCommand<IEffectInterpolationCommand>();

                if (cmd == null)
                {
                    return false;
                }
                // Elements of a new array start at their default values and are filled field by
                // field. Each parameter gets one SetValue action whose single keyframe sits at
                // time 0.0 and holds the parameter's value interpolated at 0.0.
                OperatorInterpolationAction[] actions = new OperatorInterpolationAction[parameterList.Count];
                for (int i = 0; i < parameterList.Count; i++)
                {
                    actions[i].type = OperatorInterpolationActionType.SetValue;
                    actions[i].ParameterID = parameterList[i].ID;
                    Keyframe key = new Keyframe(
                        new ParameterPoint(parameterList[i].InterpolatedValue(0.0), 0.0));
                    actions[i].key = key;
                }

                cmd.SetActions(actions);

                cmd.EffectId = foundEffect.ObjectId;
                // The duration comes from the incoming property set, not from the found effect.
                cmd.EffectDuration = iEP.Duration;

                if (cmd.CanDo() && CommandSequence.TryLockContext(cmd, 0))
                {
                    return CommandSequence.Execute(cmd);
                }
            }

            return false;
        }

        /// <summary>
        /// Attempts to set back all the source effects to default state
        /// </summary>
        /// <param name="source">source to update</param>
        /// <param name="cat">operator list to update</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <returns>true if the command succeeded</returns>
        public static bool ResetAllEffects(ISource source, EffectUsage cat, ICommandSequence CommandSequence)
        {
            if (source == null || CommandSequence == null)
                return false;

            ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
            if (cmdRegistry == null)
            {
                return false;
            }

            IResetAllClipEffectCommand cmd = cmdRegistry.CreateCommand<IResetAllClipEffectCommand>();
            if (cmd == null)
            {
                return false;
            }

            cmd.SourceId = source.ObjectId;
            cmd.ListType = cat;

            if (cmd.CanDo() && CommandSequence.TryLockContext(cmd, 0))
            {
                return CommandSequence.Execute(cmd);
            }

            return false;
        }

        #endregion

        #endregion

        #region multicamTracks

        #region Track

        /// <summary>
        /// Get the collection representing the effect list of type use
        /// from track passed in.
        /// </summary>
        /// <param name="track">the track to get the collection from</param>
        /// <returns>the effect collection</returns>
        public static IEffectCollection GetCollection(ITrack track)
        {
            if (track == null)
            {
                return null;
            }

            return track.Effects;
        }

        /// <summary>
        /// Given an EffectID, will find the position of that effect in the
        /// collection by checking the given category type.
        /// </summary>
        /// <param name="track">the track to check for an ID</param>
        /// <param name="effectID">the effect ID to find</param>
        /// <param name="Idx">where in the list the effectID was found</param>
        /// <param name="cat">the category property list to look in</param>
        /// <returns>the effect index</returns>
        public static int FindOperatorPos(ITrack track, OperatorId effectID, int Idx, SourceCategories cat)
        {
            IEffectCollection iEC = GetCollection(track);
            if (iEC == null)
            {
                return -1;
            }

            return FindOperatorPos(iEC, effectID, Idx, cat);
        }

        #endregion

        #region track and clip
        /// <summary>
        /// Attempts to add the effect based on parameters passed in.
        /// </summary>
        /// <param name="sequence">sequence to update</param>
        /// <param name="track">track to add the operator</param>
        /// <param name="effectId">the operator ID to try to find to insert</param>
        /// <param name="presetId">the operator preset to use if found</param>
        /// <param name="pos">the position in the operator collection to insert the effect</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <param name="bSimulate">indictes whether the command should be simulated or executed</param>
        /// <returns>true if the command succeeded</returns>
        public static bool AddEffect(ISequence sequence, ITrack track, OperatorId effectId, int presetId, int pos, ICommandSequence CommandSequence, bool bSimulate)
        {
            // Passing a null clip makes the full overload return false straight away, because it
            // requires a clip.
            return AddEffect(sequence, track, null, effectId, presetId, pos, CommandSequence, bSimulate);
        }

        /// <summary>
        /// Attempts to remove the effect based on parameters passed in.
        /// </summary>
        /// <param name="sequence">sequence to update</param>
        /// <param name="track">track to add the operator</param>
        /// <param name="iPos">the position in the operator collection to remove the effect</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <returns>true if the command succeeded</returns>
        public static bool RemoveEffect(ISequence sequence, ITrack track, int iPos, ICommandSequence CommandSequence)
        {
            // Passing a null clip makes the full overload return false straight away, because it
            // requires a clip.
            return RemoveEffect(sequence, track, null, iPos, CommandSequence);
        }

        /// <summary>
        /// Attempts to activate or deactivate the effect based on 
        /// parameters passed in.
        /// </summary>
        /// <param name="sequence">sequence to update</param>
        /// <param name="track">track to update</param>
        /// <param name="iPos">the position in the operator collection to remove the effect</param>
        /// <param name="bActive">the state of the effecxt - true is activated</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <returns>true if the command succeeded</returns>
        public static bool SetEffectActive(ISequence sequence, ITrack track, int iPos, bool bActive, ICommandSequence CommandSequence)
        {
            return SetEffectActive(sequence, track, iPos, bActive, CommandSequence, false);
        }
        public static bool SetEffectActive(ISequence sequence, ITrack track, int iPos, bool bActive, ICommandSequence CommandSequence, bool bSubCommand)
        {
            // Passing a null clip makes the full overload return false straight away, because it
            // requires a clip.
            return SetEffectActive(sequence, track, null, iPos, bActive, CommandSequence, bSubCommand);
        }

        /// <summary>
        /// Attempts to reorder the effect based on parameters passed in.
        /// </summary>
        /// <param name="sequence">sequence to update</param>
        /// <param name="track">track to move the operator</param>
        /// <param name="iCurrentPos">the current position in the operaor collection to be moved</param>
        /// <param name="iTargetPos">the target position to insert the operator</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <returns>true if the command succeeded</returns>
        public static bool MoveEffect(ISequence sequence, ITrack track, int iCurrentPos, int iTargetPos, ICommandSequence CommandSequence)
        {
            // A null clip is accepted by the full overload, which then leaves ClipIndex unset.
            return MoveEffect(sequence, track, null, iCurrentPos, iTargetPos, CommandSequence);
        }

        /// <summary>
        /// Attempts to activate or deactivate all the effects under the
        /// track.
        /// </summary>
        /// <param name="sequence">sequence to update</param>
        /// <param name="track">track to update</param>
        /// <param name="bActivate">flag indicating whether to activate - set true</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <returns>true if the command succeeded</returns>
        public static bool ActivateAllEffects(ISequence sequence, ITrack track, bool bActivate, ICommandSequence CommandSequence)
        {
            return ActivateAllEffects(sequence, track, null, bActivate, CommandSequence);
        }
        #endregion

        #region clip
        /// <summary>
        /// Get the collection representing the effect list of type use
        /// from track and clip passed in.
        /// </summary>
        /// <param name="track">the track to get the collection from</param>
        /// <param name="clip">the clip to get the collection from</param>
        /// <returns>the effect collection</returns>
        public static IEffectCollection GetCollection(ITrack track, IBaseClip clip)
        {
            // An invalid track or clip is treated the same as a null one and yields null.
            if (track == null || clip == null ||
                !track.Valid || !clip.Valid)
            {
                return null;
            }

            uint index = track.GetClipIndex(clip.ObjectId);
            IEffectCollection ec = track.GetClipEffects(index);
            IEffectCollection ec1 = track.GetClipExternEffects(index);

            // On a virtual track the clip's full list is returned, and its leading entries are
            // flagged as extern effects. The rule kept is that extern effects come first in the
            // combined list. The flagged count is clamped to the shorter list so indexing ec2
            // stays in range. Example: 3 extern effects and 5 in total flag entries 0, 1 and 2; 3
            // extern effects but only 2 in total flag entries 0 and 1.
            if (ec1 != null)//this is a virtual track, in this track, the image based effect are externeffect
            {
                IEffectCollection ec2 = track.GetClipAllEffects(index);
                int i = ec1.Count;
                if (ec2.Count < i)
                    i = ec2.Count;

                for (int j = 0; j < i; j++)
                {
                    ec2[j].IsExternEffect = true;
                }

                return ec2;
            }
            else //return effects
            {
                return ec;//this is not a virtual track, just return the normal effects of this clip
            }

        }

        /// <summary>
        /// Get the collection representing the mask background effect list
        /// from track and clip passed in.
        /// </summary>
        /// <param name="track">the track to get the collection from</param>
        /// <param name="clip">the clip to get the collection from</param>
        /// <returns>the effect collection</returns>
        public static IEffectCollection GetCollection_MaskBackground(ITrack track, IBaseClip clip)
        {
            if (track == null || clip == null ||
                !track.Valid || !clip.Valid)
            {
                return null;
            }

            // Mask-background effects are read directly, with no extern merging.
            uint index = track.GetClipIndex(clip.ObjectId);
            return track.GetClipBgMaskEffects(index);
        }

        /// <summary>
        /// Given an EffectID, will find the position of that effect in the
        /// collection by checking the given category type.
        /// </summary>
        /// <param name="track">the track to check for an ID</param>
        /// <param name="clip">the clip to check for an ID</param>
        /// <param name="effectID">the effect ID to find</param>
        /// <param name="Idx">where in the list the effectID was found</param>
        /// <param name="cat">the category property list to look in</param>
        /// <returns>the effect index</returns>
        public static int FindOperatorPos(ITrack track, IBaseClip clip, OperatorId effectID, int Idx, SourceCategories cat)
        {
            IEffectCollection iEC = GetCollection(track, clip);
            if (iEC == null)
            {
                return -1;
            }

            return FindOperatorPos(iEC, effectID, Idx, cat);
        }

        /// <summary>
        /// Function to mimic the gui logic which updates the effect list given
        /// the current track/clip.
        /// </summary>
        /// <param name="track">the track that contains the clip</param>
        /// <param name="clip">the track to update again</param>
        /// <returns>the number of image based effects</returns>
        public static int GetExternEffectCount(ITrack track, IBaseClip clip)
        {
            // No Valid checks are made here, unlike GetCollection. A non-virtual track has no
            // extern list and returns 0.
            if (track != null && clip != null)
            {
                uint index = track.GetClipIndex(clip.ObjectId);
                IEffectCollection ec1 = track.GetClipExternEffects(index);
                if (ec1 != null)
                {
                    return ec1.Count;
                }
            }

            return 0;
        }

        /// <summary>
        /// Given a track index in the sequence, find out if the track is
        /// a virtual track
        /// </summary>
        /// <param name="sequence">the sequence to look at</param>
        /// <param name="trackIndex">the track index in the sequence</param>
        /// <returns>true if the track is virtual</returns>
        public static bool IsTrackSourceCategoriesVirtual(ISequence sequence, uint trackIndex)
        {
            // This is an exact equality test against Virtual, not a flag test, so a track whose
            // categories include Virtual among other flags is not treated as virtual.
            return sequence != null && sequence.GetTrackSourceCategories(trackIndex) == SourceCategories.Virtual;
        }

        /// <summary>
        /// Given a track clip index pair, and the sequence, find all the 
        /// virtual tracks that have a clip linked to the clip in the pair.
        /// The lists are returned if either the track is not virtual or
        /// there is at least one virtual track.
        /// </summary>
        /// <param name="sequence">the sequence to look at</param>
        /// <param name="trackIndex">the track index in the sequence</param>
        /// <param name="clipIndex">the clip index in the track</param>
        /// <param name="tracks">the ref list of tracks generated</param>
        /// <param name="clips">the ref list of clips generated</param>
        /// <returns>true if the lists are not empty</returns>
        public static bool CreateVirtualTrackClipLists(ISequence sequence, uint trackIndex, uint clipIndex, out IList<uint> tracks, out IList<uint> clips)
        {
            bool modified = false;
            tracks = null;
            clips = null;

            if (sequence == null)
                return modified;

            // uint.MaxValue marks "no virtual track found". No valid index can reach it, so the "<
            // trackCount" test below doubles as the found test.
            uint virtualTrackIndex = uint.MaxValue;
            uint trackCount = sequence.GetTrackCount();

            if (trackIndex >= trackCount)
                return modified;

            ITrack track = sequence.GetTrack(trackIndex);
            if (track == null)
                return modified;

            IBaseClip clip = track.GetClip(clipIndex);

            // Scans only the tracks before trackIndex. A later match overwrites an earlier one, so
            // the nearest qualifying track wins and at most one virtual track index is ever used.
            // A qualifying track must not itself be Virtual, must be a sub-virtual track, and must
            // be expanded.
            for (uint i = 0; i < trackIndex; i++)
            {
                if (sequence.GetTrackSourceCategories(i) != SourceCategories.Virtual &&
                    sequence.IsSubVirtualTrack(i) &&
                    sequence.IsTrackExpanded(i))
                {
                    virtualTrackIndex = i;
                }
            }

            if (virtualTrackIndex < trackCount)
            {
                ITrack subTrack = sequence.GetTrack(virtualTrackIndex);
                if (subTrack == null)
                    return modified;

                uint subTrackClipCount = subTrack.GetClipCount();
                for (uint subTrackClipIndex = 0; subTrackClipIndex < subTrackClipCount; subTrackClipIndex++)
                {
                    IBaseClip subTrackClip = subTrack.GetClip(subTrackClipIndex);
                    // Every clip on the sub-track whose asset record matches the given clip is
                    // collected. tracks and clips are parallel lists with one pair per match, so
                    // the same track index repeats once for each matching clip.
                    if (CompareRecords(clip, subTrackClip))
                    {
                        // The lists are created on the first match only. When nothing matches, the
                        // method returns false and both out lists stay null, so callers must check
                        // the return value before iterating.
                        if (!modified)
                        {
                            modified = true;
                            tracks = new List<uint>();
                            clips = new List<uint>();
                        }

                        tracks.Add(virtualTrackIndex);
                        clips.Add(subTrackClipIndex);
                    }
                }
            }

            return modified;
        }

        /// <summary>
        /// Given two clips, compare the source records of the two clips to see
        /// if they match
        /// </summary>
        /// <param name="virtualClip">clip from a virtual track</param>
        /// <param name="clip">clip to look at</param>
        /// <returns>true if the records are the same</returns>
        public static bool CompareRecords(IBaseClip virtualClip, IBaseClip clip)
        {
            // The parameter order does not affect the result, because the comparison is symmetric.
            IAssetDbQuery query = PublicInterface.Get<IAssetDbQuery>();
            IDbObject clipDbObject = GetClipDbObject(virtualClip);
            IDbObject vclipDbObject = GetClipDbObject(clip);

            // Both clips must resolve to database objects with records. Clips match when the two
            // record IDs are equal.
            if (clipDbObject == null || vclipDbObject == null)
                return false;

            if (clipDbObject.Record != null &&
                vclipDbObject.Record != null &&
                clipDbObject.Record.Id == vclipDbObject.Record.Id)
                return true;

            return false;
        }
        public static IDbObject GetClipDbObject(IBaseClip clip)
        {
            IAssetDbQuery assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            if (assetDbQuery == null)
                return null;

            Guid guid = GetClipMediaGuid(clip);
            return assetDbQuery.GetDbObject(guid);
        }

        public static Guid GetClipMediaGuid(IBaseClip clip)
        {
            if (clip != null)
            {
                Guid guid;

                IMediaExtern e = clip.As<IMediaExtern>();
                // The media GUID is taken from the first source that applies, in this order: the
                // extern media GUID, the snapshot's category property, a sound stage variation by
                // name, then a sequence by name. Guid.Empty is returned when none applies.
                if (e != null)
                    return e.MediaGuid;

                else if (GetObjectSnapshotGuid(clip, out guid)) 
                    return guid;

                else
                {
                    ISoundstageVariation v = clip.As<ISoundstageVariation>();
                    if (v != null)
                        return GetDbRecordGuidByPattern(v.Name, AssetDbHelper.GetTypeId("SoundStage"));

                    else
                    {
                        ISequence s = clip.As<ISequence>();
                        if (s != null)
                        {
                            // The suffix test ignores case through ToLower. Names ending in
                            // ".mcam" are looked up as multicam assets, and every other sequence
                            // as a movie project.
                            if (s.Name.ToLower().EndsWith(".mcam"))
                                return GetDbRecordGuidByPattern(s.Name, AssetDbHelper.GetTypeId(ProjectFileTypes.ProjectMulticamAssetName));

                            else
                                return GetDbRecordGuidByPattern(s.Name, AssetDbHelper.GetTypeId("MovieProject"));
                        }
                    }
                }
            }
            return Guid.Empty;
        }

        private static bool GetObjectSnapshotGuid(IObjectSnapshot os, out Guid guid)
        {
            if (os != null)
            {
                IAccessProperty acP = os.As<IAccessProperty>();
                if (acP != null)
                {
                    ICategories cats = os.As<ICategories>();
                    if (cats != null)
                    {
                        IOperatorProperty prop = acP.GetProperty(cats.Categories);
                        if (prop != null)
                        {
                            // Returns true as soon as a property is found, whatever the lookup
                            // yields. A failed record search still gives true with Guid.Empty.
                            guid = GetDbRecordGuidByPattern(prop.ID);
                            return true;
                        }
                    }
                }
            }
            guid = Guid.Empty;
            return false;
        }

        private static Guid GetDbRecordGuidByPattern(OperatorId id)
        {
            IAssetDbQuery query = PublicInterface.Get<IAssetDbQuery>();
            // The record key is built from the operator ID's Engine, Operator and UI parts.
            // Guid.Empty means no record matched.
            DbRecordKeyPattern pattern = new DbFxRecordKeyPattern(id.Engine, id.Operator, id.UI);
            Guid foundGuid;
            if (!query.FindRecord(pattern, out foundGuid))
                return Guid.Empty;

            return foundGuid;
        }

        /// <summary>
        /// Compose an AssetDb query to find an asset with 
        /// the specified name and type.
        /// </summary>
        /// <param name="name">asset name to be found</param>
        /// <param name="typeId">asset type to be found</param>
        /// <returns>Guid of asset.</returns>
        private static Guid GetDbRecordGuidByPattern(string name, uint typeId)
        {
            // A null or empty name returns Guid.Empty without querying the database.
            if (String.IsNullOrEmpty(name))
                return Guid.Empty;

            IAssetDbQuery query = PublicInterface.Get<IAssetDbQuery>();

            List<UInt32> ids = query.Query(
                 "<AND>" +
                 @"<SELECT FIELD=""DataType"" CONDITION=""EQU"">" +
                     typeId.ToString() +
                 @"</SELECT>" +
                 @"<SELECT FIELD=""Name"" CONDITION=""EQU"">" +
                     SecurityElement.Escape(name) +
                 @"</SELECT>" +
                 "</AND>");

            // Only the first hit is used when several assets share the same type and name.
            if (ids.Count > 0)
            {
                IDbObject dbObj = query.GetDbObject(ids[0]);
                if (dbObj != null)
                {
                    return dbObj.Record.Guid;
                }
            }
            return Guid.Empty;
        }


        /// <summary>
        /// Attempts to add the effect based on parameters passed in.
        /// </summary>
        /// <param name="sequence">sequence to update</param>
        /// <param name="track">track to add the operator</param>
        /// <param name="clip">clip to update if needed</param>
        /// <param name="effectId">the operator ID to try to find to insert</param>
        /// <param name="presetId">the operator preset to use if found</param>
        /// <param name="pos">the position in the operator collection to insert the effect</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <param name="bSimulate">indictes whether the command should be simulated or executed</param>
        /// <returns>true if the command succeeded</returns>
        public static bool AddEffect(ISequence sequence, ITrack track, IBaseClip clip, OperatorId effectId, int presetId, int pos, ICommandSequence CommandSequence, bool bSimulate, bool toMaskBg = false)
        {
            if (sequence == null || track == null || CommandSequence == null || clip == null)
                return false;

            uint tIdx = sequence.GetTrackIndex(track);
            uint cIdx = track.GetClipIndex(clip.ObjectId);
            // A virtual track goes down the extern effect path instead. toMaskBg is not passed on
            // there, so mask-background inserts apply only to non-virtual tracks.
            if (IsTrackSourceCategoriesVirtual(sequence, tIdx))
                return AddExternEffect(sequence, track, clip, effectId, presetId, pos, CommandSequence, bSimulate);

            ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
            if (cmdRegistry == null)
            {
                return false;
            }

            IAddTrackEffectCommand cmd = cmdRegistry.CreateCommand<IAddTrackEffectCommand>();
            if (cmd == null)
            {
                return false;
            }

            cmd.SetSequence(sequence.ObjectId);
            cmd.SetEditMode(SequenceEditMode.Normal);
            cmd.AddTrackIndex(tIdx);
            cmd.AddClipIndex(cIdx);
            cmd.ToMaskBackground = toMaskBg;
            cmd.AddInsertInfo(effectId, presetId);
            cmd.Position = pos;
            cmd.Simulate = bSimulate;

            Guid guidMattes = new Guid("050D0C35-B9DB-40CD-97CA-7E14693A5109");
            Guid guidLightString = new Guid("DE117428-A3E9-4BC8-A446-1DD8DB62B986");
            // This operator ignores the caller's position and is always inserted at 0, the top of
            // the stack. EnablePosition makes the command honour that position.
            if (effectId.Operator == guidLightString)
            {
                //add a new light string effect overrides the old ones
                //Light String is special in this case, it should be only on top of the effect stack.
                cmd.Position = 0;
                cmd.EnablePosition = true;
            }
            else if (effectId.Operator == guidMattes)
            {
                // This operator keeps the caller's position, but EnablePosition is set so the
                // command honours it.
                cmd.EnablePosition = true;
            }

            if (cmd.CanDo() && CommandSequence.TryLockContext(cmd, 0))
            {
                // In simulate mode the command is started asynchronously and true is returned at
                // once. The result is not the command's outcome, only that it was accepted and the
                // context was locked.
                if (bSimulate)
                {
                    CommandSequence.ExecuteAsync(cmd, null, null);
                    return true;
                }
                else
                {
                    return CommandSequence.Execute(cmd);
                }
            }
            return false;
        }

        /// <summary>
        /// Attempts to add the image based effect based on parameters passed in.
        /// </summary>
        /// <param name="sequence">sequence to update</param>
        /// <param name="track">track to add the operator</param>
        /// <param name="clip">clip to update if needed</param>
        /// <param name="effectId">the operator ID to try to find to insert</param>
        /// <param name="presetId">the operator preset to use if found</param>
        /// <param name="pos">the position in the operator collection to insert the effect</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <param name="bSimulate">indictes whether the command should be simulated or executed</param>
        /// <returns>true if the command succeeded</returns>
        public static bool AddExternEffect(ISequence sequence, ITrack track, IBaseClip clip, OperatorId effectId, int presetId, int pos, ICommandSequence CommandSequence, bool bSimulate)
        {
            if (sequence == null || track == null || CommandSequence == null || clip == null)
                return false;

            // These indexes are positions within the sequence and the track, not positions in any
            // filtered view.
            uint tIdx = sequence.GetTrackIndex(track);//real index
            uint cIdx = track.GetClipIndex(clip.ObjectId);//real index

            ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
            if (cmdRegistry == null)
            {
                return false;
            }

            IAddTrackExternEffectCommand cmd = cmdRegistry.CreateCommand<IAddTrackExternEffectCommand>();
            if (cmd == null)
            {
                return false;
            }

            cmd.SetSequence(sequence.ObjectId);
            cmd.SetEditMode(SequenceEditMode.Normal);

            cmd.TrackIndex = tIdx;
            cmd.ClipIndex = cIdx;

            IList<uint> tracks, clips;
            // The command's own track and clip are set through TrackIndex and ClipIndex. Each
            // linked virtual-track clip is appended as a track/clip pair, in the same order, so
            // the two lists stay aligned.
            if (CreateVirtualTrackClipLists(sequence, tIdx, cIdx, out tracks, out clips))
            {
                for (int i = 0; i < tracks.Count; i++)
                {
                    cmd.AddTrackIndex(tracks[i]);
                    cmd.AddClipIndex(clips[i]);
                }
            }

            cmd.AddInsertInfo(effectId, presetId);
            cmd.Position = pos;
            cmd.Simulate = bSimulate;

            if (cmd.CanDo() && CommandSequence.TryLockContext(cmd, 0))
            {
                if (bSimulate)
                {
                    CommandSequence.ExecuteAsync(cmd, null, null);
                    return true;
                }
                else
                {
                    return CommandSequence.Execute(cmd);
                }
            }
            return false;
        }

        /// <summary>
        /// Attempts to add the effectList based on parameters passed in.
        /// </summary>
        /// <param name="sequence">sequence to update</param>
        /// <param name="track">track to add the operator</param>
        /// <param name="clip">clip to update if needed</param>
        /// <param name="dbEffectListGuid">the Effect asset to add</param>
        /// <param name="pos">the position in the operator collection to insert the effect</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <param name="bSimulate">indictes whether the command should be simulated or executed</param>
        /// <returns>true if the command succeeded</returns>
        public static bool AddEffectList(ISequence sequence, ITrack track, IBaseClip clip, Guid dbEffectListGuid, int pos, ICommandSequence CommandSequence, bool bSimulate)
        {
            if (sequence == null || track == null || CommandSequence == null || clip == null)
                return false;

            uint tIdx = sequence.GetTrackIndex(track);
            uint cIdx = track.GetClipIndex(clip.ObjectId);
            if (IsTrackSourceCategoriesVirtual(sequence, tIdx))
                return AddExternEffectList(sequence, track, clip, dbEffectListGuid, pos, CommandSequence, bSimulate);

            ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
            if (cmdRegistry == null)
            {
                return false;
            }

            IAddTrackEffectCommand cmd = cmdRegistry.CreateCommand<IAddTrackEffectCommand>();
            if (cmd == null)
            {
                return false;
            }

            cmd.SetSequence(sequence.ObjectId);
            cmd.SetEditMode(SequenceEditMode.Normal);
            // Indexes are read again here, and they match tIdx and cIdx above.
            cmd.AddTrackIndex(sequence.GetTrackIndex(track));
            cmd.AddClipIndex(track.GetClipIndex(clip.ObjectId));
            cmd.AddInsertInfo(dbEffectListGuid);
            cmd.Position = pos;
            cmd.Simulate = bSimulate;

            if (cmd.CanDo() && CommandSequence.TryLockContext(cmd, 0))
            {
                if (bSimulate)
                {
                    CommandSequence.ExecuteAsync(cmd, null, null);
                    return true;
                }
                else
                {
                    return CommandSequence.Execute(cmd);
                }
            }
            return false;
        }

        /// <summary>
        /// Attempts to add the extern effectList based on parameters passed in.
        /// </summary>
        /// <param name="sequence">sequence to update</param>
        /// <param name="track">track to add the operator</param>
        /// <param name="clip">clip to update if needed</param>
        /// <param name="dbEffectListGuid">the Effect asset to add</param>
        /// <param name="pos">the position in the operator collection to insert the effect</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <param name="bSimulate">indictes whether the command should be simulated or executed</param>
        /// <returns>true if the command succeeded</returns>
        public static bool AddExternEffectList(ISequence sequence, ITrack track, IBaseClip clip, Guid dbEffectListGuid, int pos, ICommandSequence CommandSequence, bool bSimulate)
        {
            if (sequence == null || track == null || CommandSequence == null || clip == null)
                return false;

            uint tIdx = sequence.GetTrackIndex(track);
            uint cIdx = track.GetClipIndex(clip.ObjectId);

            ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
            if (cmdRegistry == null)
            {
                return false;
            }

            IAddTrackExternEffectCommand cmd = cmdRegistry.CreateCommand<IAddTrackExternEffectCommand>();
            if (cmd == null)
            {
                return false;
            }

            cmd.SetSequence(sequence.ObjectId);
            cmd.SetEditMode(SequenceEditMode.Normal);
            cmd.ClipIndex = cIdx;
            cmd.TrackIndex = tIdx;

            cmd.AddInsertInfo(dbEffectListGuid);
            cmd.Position = pos;
            cmd.Simulate = bSimulate;

            IList<uint> tracks, clips;
            // The linked virtual-track clips are appended after the insert info. As in
            // AddExternEffect, they are added as aligned track/clip pairs.
            if (CreateVirtualTrackClipLists(sequence, tIdx, cIdx, out tracks, out clips))
            {
                for (int i = 0; i < tracks.Count; i++)
                {
                    cmd.AddTrackIndex(tracks[i]);
                    cmd.AddClipIndex(clips[i]);
                }
            }

            if (cmd.CanDo() && CommandSequence.TryLockContext(cmd, 0))
            {
                if (bSimulate)
                {
                    CommandSequence.ExecuteAsync(cmd, null, null);
                    return true;
                }
                else
                {
                    return CommandSequence.Execute(cmd);
                }
            }
            return false;
        }

        /// <summary>
        /// Attempts to remove the visual background motion track.
        /// </summary>
        /// <param name="sequence">sequence to update</param>
        /// <param name="track">track to remove the operator</param>
        /// <param name="clip">clip to update if needed</param>
        /// <param name="iPos">the position in the operator collection to remove the effect</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <returns>true if the command succeeded</returns>
        public static bool RemoveMotionTrack(ISequence sequence, ITrack track, IBaseClip clip, int iPos, ICommandSequence CommandSequence)
        {
            if (sequence == null || track == null || CommandSequence == null || clip == null)
                return false;

            uint tIdx = sequence.GetTrackIndex(track);
            uint cIdx = track.GetClipIndex(clip.ObjectId);

            ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
            if (cmdRegistry == null)
            {
                return false;
            }

            IMotionTrackEffectRemoveCommand cmd = cmdRegistry.CreateCommand<IMotionTrackEffectRemoveCommand>();
            if (cmd == null)
            {
                return false;
            }

            cmd.SetSequence(sequence.ObjectId);
            cmd.SetEditMode(SequenceEditMode.Normal);
            cmd.TrackIndex = tIdx;
            cmd.ClipIndex = cIdx;
            cmd.Position = iPos;

            // This call does not check CanDo or the position. It succeeds only when both the lock
            // and Execute succeed.
            return (CommandSequence.TryLockContext(cmd, 0) &&
                    CommandSequence.Execute(cmd));
        }

        /// <summary>
        /// Attempts to remove the effect based on parameters passed in.
        /// </summary>
        /// <param name="sequence">sequence to update</param>
        /// <param name="track">track to remove the operator</param>
        /// <param name="clip">clip to update if needed</param>
        /// <param name="iPos">the position in the operator collection to remove the effect</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <returns>true if the command succeeded</returns>
        public static bool RemoveEffect(ISequence sequence, ITrack track, IBaseClip clip, int iPos, ICommandSequence CommandSequence)
        {
            // This is a normal, non-mask-background removal.
            return RemoveEffect(sequence, track, clip, iPos, CommandSequence, false);
        }

        public static bool RemoveEffect(ISequence sequence, ITrack track, IBaseClip clip, int iPos, ICommandSequence CommandSequence, bool isMaskBg)
        {
            if (sequence == null || track == null || CommandSequence == null || clip == null)
                return false;

            uint tIdx = sequence.GetTrackIndex(track);
            uint cIdx = track.GetClipIndex(clip.ObjectId);
            // Virtual tracks remove through the extern command. isMaskBg is not carried over on
            // that path.
            if (IsTrackSourceCategoriesVirtual(sequence, tIdx))
                return RemoveExternEffect(sequence, track, clip, iPos, CommandSequence);

            // A negative position, such as a failed lookup, is rejected before any command is
            // created.
            if (iPos >= 0)
            {
                ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
                if (cmdRegistry == null)
                {
                    return false;
                }

                IDeleteTrackEffectCommand cmd = cmdRegistry.CreateCommand<IDeleteTrackEffectCommand>();
                if (cmd == null)
                {
                    return false;
                }

                cmd.SetSequence(sequence.ObjectId);
                cmd.SetEditMode(SequenceEditMode.Normal);
                cmd.TrackIndex = tIdx;
                cmd.ClipIndex = cIdx;
                cmd.Position = iPos;
                cmd.IsMaskBg = isMaskBg;

                if (cmd.CanDo() && CommandSequence.TryLockContext(cmd, 0))
                {
                    return CommandSequence.Execute(cmd);
                }
            }

            return false;
        }

        /// <summary>
        /// Attempts to remove the image based effect based on parameters passed in.
        /// </summary>
        /// <param name="sequence">sequence to update</param>
        /// <param name="track">track to remove the operator</param>
        /// <param name="clip">clip to update if needed</param>
        /// <param name="iPos">the position in the operator collection to remove the effect</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <returns>true if the command succeeded</returns>
        public static bool RemoveExternEffect(ISequence sequence, ITrack track, IBaseClip clip, int iPos, ICommandSequence CommandSequence)
        {
            if (sequence == null || track == null || CommandSequence == null || clip == null)
                return false;

            uint tIdx = sequence.GetTrackIndex(track);
            uint cIdx = track.GetClipIndex(clip.ObjectId);

            if (iPos >= 0)
            {
                ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
                if (cmdRegistry == null)
                {
                    return false;
                }

                IDeleteTrackExternEffectCommand cmd = cmdRegistry.CreateCommand<IDeleteTrackExternEffectCommand>();
                if (cmd == null)
                {
                    return false;
                }

                cmd.SetSequence(sequence.ObjectId);
                cmd.SetEditMode(SequenceEditMode.Normal);

                cmd.TrackIndex = tIdx;
                cmd.ClipIndex = cIdx;
                cmd.Position = iPos;

                IList<uint> tracks, clips;
                // The removal is applied to the matching clips of the linked virtual track as
                // well, added as aligned track/clip pairs.
                if (CreateVirtualTrackClipLists(sequence, tIdx, cIdx, out tracks, out clips))
                {
                    for (int i = 0; i < tracks.Count; i++)
                    {
                        cmd.AddTrackIndex(tracks[i]);
                        cmd.AddClipIndex(clips[i]);
                    }
                }

                if (cmd.CanDo() && CommandSequence.TryLockContext(cmd, 0))
                {
                    return CommandSequence.Execute(cmd);
                }
            }

            return false;
        }

        /// <summary>
        /// Attempts to activate or deactivate the effect based on 
        /// parameters passed in.
        /// </summary>
        /// <param name="sequence">sequence to update</param>
        /// <param name="track">track to update</param>
        /// <param name="clip">clip to update if needed</param>
        /// <param name="iPos">the position in the operator collection to remove the effect</param>
        /// <param name="bActive">the state of the effecxt - true is activated</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <returns>true if the command succeeded</returns>
        public static bool SetEffectActive(ISequence sequence, ITrack track, IBaseClip clip, int iPos, bool bActive, ICommandSequence CommandSequence)
        {
            // The plain overload issues a top-level command, with bSubCommand set to false.
            return SetEffectActive(sequence, track, clip, iPos, bActive, CommandSequence, false);
        }
        public static bool SetEffectActive(ISequence sequence, ITrack track, IBaseClip clip, int iPos, bool bActive, ICommandSequence CommandSequence, bool bSubCommand)
        {
            if (sequence == null || track == null || CommandSequence == null || clip == null)
                return false;

            uint tIdx = sequence.GetTrackIndex(track);
            uint cIdx = track.GetClipIndex(clip.ObjectId);
            // Virtual tracks switch through the extern command, and bSubCommand is carried over.
            if (IsTrackSourceCategoriesVirtual(sequence, tIdx))
                return SetExternEffectActive(sequence, track, clip, iPos, bActive, CommandSequence, bSubCommand);

            if (iPos >= 0)
            {
                ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
                if (cmdRegistry == null)
                {
                    return false;
                }

                IActivateTrackEffectCommand cmd = cmdRegistry.CreateCommand<IActivateTrackEffectCommand>();

                if (cmd == null)
                {
                    return false;
                }

                cmd.SetSequence(sequence.ObjectId);
                cmd.SetEditMode(SequenceEditMode.Normal);
                cmd.TrackIndex = tIdx;
                cmd.ClipIndex = cIdx;
                cmd.Active = bActive;
                cmd.Position = iPos;

                if (cmd.CanDo() && CommandSequence.TryLockContext(cmd, 0))
                {
                    return CommandSequence.Execute(cmd);
                }
            }

            return false;
        }

        /// <summary>
        /// Attempts to activate or deactivate the image based effect based on 
        /// parameters passed in.
        /// </summary>
        /// <param name="sequence">sequence to update</param>
        /// <param name="track">track to update</param>
        /// <param name="clip">clip to update if needed</param>
        /// <param name="iPos">the position in the operator collection to remove the effect</param>
        /// <param name="bActive">the state of the effecxt - true is activated</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <returns>true if the command succeeded</returns>
        public static bool SetExternEffectActive(ISequence sequence, ITrack track, IBaseClip clip, int iPos, bool bActive, ICommandSequence CommandSequence, bool bSubCommand)
        {
            if (sequence == null || track == null || CommandSequence == null || clip == null)
                return false;

            uint tIdx = sequence.GetTrackIndex(track);
            uint cIdx = track.GetClipIndex(clip.ObjectId);

            if (iPos >= 0)
            {
                ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
                if (cmdRegistry == null)
                {
                    return false;
                }

                IActivateTrackExternEffectCommand cmd = cmdRegistry.CreateCommand<IActivateTrackExternEffectCommand>();
                if (cmd == null)
                {
                    return false;
                }

                cmd.SetSequence(sequence.ObjectId);
                cmd.SetEditMode(SequenceEditMode.Normal);

                cmd.TrackIndex = tIdx;
                cmd.ClipIndex = cIdx;
                cmd.Active = bActive;
                cmd.Position = iPos;

                IList<uint> tracks, clips;
                // The same activation is applied to the matching clips of the linked virtual
                // track, added as aligned track/clip pairs.
                if (CreateVirtualTrackClipLists(sequence, tIdx, cIdx, out tracks, out clips))
                {
                    for (int i = 0; i < tracks.Count; i++)
                    {
                        cmd.AddTrackIndex(tracks[i]);
                        cmd.AddClipIndex(clips[i]);
                    }
                }

                if (cmd.CanDo() && CommandSequence.TryLockContext(cmd, 0))
                {
                    return CommandSequence.Execute(cmd);
                }
            }

            return false;
        }

        /// <summary>
        /// Function will return the offset to get the real index in the correct effect list
        /// if the captured effect index is for the externeffects.  This is a difference
        /// between the clip effects and track effects commands, the clip effect command always 
        /// returns the real index.
        /// </summary>
        /// <param name="track">the track that contains the clip</param>
        /// <param name="clip">the clip to get the updated list from</param>
        /// <param name="effectIndex">the index that is from the externeffect list - mimic GUI</param>
        /// <returns></returns>
        public static int GetRealEffectIndex(ITrack track, IBaseClip clip, int effectIndex)
        {
            // Without a track and clip, the index is returned unchanged.
            if (clip == null ||
                track == null)
                return effectIndex;

            uint index = track.GetClipIndex(clip.ObjectId);
            IEffectCollection ec1 = track.GetClipExternEffects(index);
            if (ec1 != null)
            {
                // Moves an index from the combined list the panel shows into the clip's own effect
                // list by subtracting the number of extern effects in front. Example: 2 extern
                // effects and panel index 4 give real index 2. An index that points into the
                // extern part comes out negative.
                return effectIndex - ec1.Count;
            }

            return effectIndex;
        }

        /// <summary>
        /// Attempts to reorder the effect based on parameters passed in.
        /// </summary>
        /// <param name="sequence">sequence to update</param>
        /// <param name="track">track to move the operator</param>
        /// <param name="clip">clip to update if needed</param>
        /// <param name="iCurrentPos">the current position in the operaor collection to be moved</param>
        /// <param name="iTargetPos">the target position to insert the operator</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <returns>true if the command succeeded</returns>
        public static bool MoveEffect(ISequence sequence, ITrack track, IBaseClip clip, int iCurrentPos, int iTargetPos, ICommandSequence CommandSequence)
        {
            if (sequence == null || track == null || CommandSequence == null)
                return false;

            // Both positions are converted the same way, so they address the same list. If either
            // lands in the extern part it goes negative, the check below fails and nothing is
            // moved. A null clip leaves both indexes as they came in.
            iCurrentPos = GetRealEffectIndex(track, clip, iCurrentPos);
            iTargetPos = GetRealEffectIndex(track, clip, iTargetPos);

            if (iCurrentPos >= 0 && iTargetPos >= 0)
            {
                ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
                if (cmdRegistry == null)
                {
                    return false;
                }

                IMoveTrackEffectCommand cmd = cmdRegistry.CreateCommand<IMoveTrackEffectCommand>();
                if (cmd == null)
                {
                    return false;
                }

                cmd.SetSequence(sequence.ObjectId);
                cmd.SetEditMode(SequenceEditMode.Normal);
                cmd.TrackIndex = sequence.GetTrackIndex(track);
                // clip may be null here, in which case ClipIndex is left at the command's default.
                if (clip != null)
                {
                    cmd.ClipIndex = track.GetClipIndex(clip.ObjectId);
                }
                cmd.Position = iCurrentPos;
                cmd.TargetPosition = iTargetPos;

                if (cmd.CanDo() && CommandSequence.TryLockContext(cmd, 0))
                {
                    return CommandSequence.Execute(cmd);
                }
            }

            return false;
        }

        /// <summary>
        /// Attempts to activate or deactivate all the effects under the
        /// track.
        /// </summary>
        /// <param name="sequence">sequence to update</param>
        /// <param name="track">track to update</param>
        /// <param name="clip">clip to update if needed</param>
        /// <param name="bActivate">flag indicating whether to activate - set true</param>
        /// <param name="CommandSequence">the command sequence to execute the command within</param>
        /// <returns>true if the command succeeded</returns>
        public static bool ActivateAllEffects(ISequence sequence, ITrack track, IBaseClip clip, bool bActivate, ICommandSequence CommandSequence)
        {
            // Unlike the single-effect calls, this one does not redirect virtual tracks to an
            // extern command.
            if (sequence == null || track == null || CommandSequence == null)
                return false;

            ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
            if (cmdRegistry == null)
            {
                return false;
            }

            IActivateAllTrackEffectCommand cmd = cmdRegistry.CreateCommand<IActivateAllTrackEffectCommand>();
            if (cmd == null)
            {
                return false;
            }

            cmd.SetSequence(sequence.ObjectId);
            cmd.SetEditMode(SequenceEditMode.Normal);
            cmd.TrackIndex = sequence.GetTrackIndex(track);
            // A null clip is accepted, and ClipIndex is then left at the command's default.
            if (clip != null)
            {
                cmd.ClipIndex = track.GetClipIndex(clip.ObjectId);
            }
            cmd.Active = bActivate;

            return cmd.CanDo() &&
                CommandSequence.TryLockContext(cmd, 0) &&
                CommandSequence.Execute(cmd);
        }

        #endregion

        #endregion
        /// <summary>
        /// The function finds the proper effect for the U and
        /// the index to look for.  Takes into account multiple
        /// functions could exist.
        /// </summary>
        /// <param name="iEC">the collection to search from</param> 
        /// <param name="effectID">the operator ID to search for</param>
        /// <param name="Idx">which function to look for (0 based)</param>
        /// <param name="cat">category property list to search in</param>
        /// <returns>the index of the found function</returns>
        public static int FindOperatorPos(IEffectCollection iEC, OperatorId effectID, int Idx, SourceCategories cat)
        {
            int iFound = 0;
            // iEC is read without a null check, so callers must pass a collection. The public
            // wrappers above return -1 before reaching here when they have none.
            for (int i = 0; i < iEC.Count; i++)
            {
                IOperatorProperty oper = iEC[i].GetProperty(cat);

                // Entries that have no property for this category are skipped and do not count
                // toward Idx.
                if (oper != null)
                {
                    if (oper.ID == effectID)
                    {
                        // Idx picks the n-th occurrence, counted from 0, among entries whose
                        // property in cat has the given ID. Example: matches at 1, 3 and 6 with
                        // Idx 1 give 3. A negative Idx, or one at or beyond the number of matches,
                        // gives -1.
                        if (iFound == Idx)
                        {
                            return i;
                        }
                        iFound++;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// The function finds the global index, the index for the current category
        /// and the total index for this category.
        /// </summary>
        /// <param name="collection">collection to search from</param>
        /// <param name="effect">the effect to search for</param>
        /// <param name="current_category">category property list to know the category
        /// u are in.</param>
        /// <param name="iGlobalIdx">return global index from collection</param>
        /// <param name="iCategoryIdx">return the index for this category</param>
        /// <param name="iTotalCategoryItems">return the total number of items
        /// with category u came in, if no effect passed in, will reutrn 0.</param>
        public static void GetEffectIndexes(IEffectCollection collection, IEffect effect, SourceCategories current_category, out int iGlobalIdx, out int iCategoryIdx, out int iTotalCategoryItems)
        {
            iGlobalIdx = -1;
            iCategoryIdx = -1;

            int iCatIdx = 0;

            if (effect != null)
            {
                for (int i = 0; i < collection.Count; i++)
                {
                    if (collection[i].ObjectId == effect.ObjectId)
                    {
                        iGlobalIdx = i;
                        // iCatIdx is read before the current entry is counted, so the category
                        // index is the number of category members before the effect. It is set
                        // whether or not the effect is itself in the category. Example: category
                        // members at 0, 2 and 4 with the effect at 4 give global 4, category 2,
                        // total 3.
                        iCategoryIdx = iCatIdx;
                    }

                    // Categories is tested as a bit set, so an entry counts when it shares any
                    // flag with current_category.
                    if ((collection[i].Categories & current_category) > 0)
                    {
                        iCatIdx++;
                    }
                }
            }
            // With a null effect nothing is scanned, so the total is 0 and both indexes stay -1.
            iTotalCategoryItems = iCatIdx;
        }
    }
}
