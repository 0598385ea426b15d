/*
 * Manages the effects attached to one clip in an editor: it reads, switches on or off, adds and
 * reorders them, and passes each change to EffectCollectionHandler along with _CommandSequence.
 * The caller sets the public fields, and every collection property looks its collection up again
 * on each read, so results always reflect the current fields. There are six collections.
 * Corrections, Colors, PropertyOverrides and SourceEffects are keyed on _Source by an EffectUsage
 * value, while Effects and MaskBackgroundEffects are keyed on _ParentTrack and _iClip. Index
 * lookups return -1 when a collection is null or the effect is missing, and the activate, add and
 * move methods check that value before changing anything.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Braveren.AppFramework;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	/// <summary>
	/// Holds no state of its own beyond the five public fields, which must be assigned before any
	/// property or method is used because they are handed straight to EffectCollectionHandler.
	/// </summary>
	public class EffectsOperationsHandler
	{
		/// <summary>
		/// Command sequence passed to every change made through EffectCollectionHandler, along with
		/// a flag some calls use to mark the change as a sub-command or uncommitted.
		/// </summary>
		public ICommandSequence _CommandSequence;
		/// <summary>
		/// Source of the clip; the correction, color, property-override and source-effect
		/// collections are all looked up from it.
		/// </summary>
		public ISource _Source;
		public ISequence _ParentSequence;
		public ITrack _ParentTrack;
		public IBaseClip _iClip;

		#region Effect Collections

		public IEffectCollection Corrections
		{
			get
			{
				return EffectCollectionHandler.GetCollection(_Source, EffectUsage.Correction);
			}
		}

		public IEffectCollection Colors
		{
			get
			{
				return EffectCollectionHandler.GetCollection(_Source, EffectUsage.Colors);
			}
		}

		public IEffectCollection PropertyOverrides
		{
			get
			{
				return EffectCollectionHandler.GetCollection(_Source, EffectUsage.PropertyOverride);
			}
		}

		public IEffectCollection SourceEffects
		{
			get
			{
				return EffectCollectionHandler.GetCollection(_Source, EffectUsage.Effects);
			}
		}

		/// <summary>
		/// Unlike the four collections above, this one comes from the parent track and the clip
		/// rather than from _Source.
		/// </summary>
		public IEffectCollection Effects
		{
			get
			{
				return EffectCollectionHandler.GetCollection(_ParentTrack, _iClip);
			}
		}

		public IEffectCollection MaskBackgroundEffects
		{
			get
			{
				return EffectCollectionHandler.GetCollection_MaskBackground(_ParentTrack, _iClip);
			}
		}
		#endregion Effect Collections

		#region Activate/deactivate effect collections

		/// <summary>
		/// A null collection reads as active, so callers see true when there is nothing to switch
		/// off.
		/// </summary>
		public bool CorrectionsActive
		{
			get
			{
				return Corrections == null || Corrections.IsActive();
			}
			set
			{
				// Calls ActivateAllEffects only when the collection exists and its state differs
				// from the requested value, which keeps redundant commands out of
				// _CommandSequence.
				if (Corrections != null && Corrections.IsActive() != value)
					EffectCollectionHandler.ActivateAllEffects(_Source, value, EffectUsage.Correction, _CommandSequence);
			}
		}

		public bool SourceEffectsActive
		{
			get
			{
				return SourceEffects == null || SourceEffects.IsActive();
			}
			set
			{
				if (SourceEffects != null && SourceEffects.IsActive() != value)
					EffectCollectionHandler.ActivateAllEffects(_Source, value, EffectUsage.Effects, _CommandSequence);
			}
		}

		/// <summary>
		/// The setter has no null or state check, so every assignment calls ActivateAllEffects,
		/// even when the value is unchanged.
		/// </summary>
		public bool EffectsActive
		{
			get
			{
				return Effects == null || Effects.IsActive();
			}
			set
			{
				EffectCollectionHandler.ActivateAllEffects(_ParentSequence, _ParentTrack, _Source.As<IBaseClip>(), value, _CommandSequence);
			}
		}
		#endregion Activate/deactivate effect collections

		#region Static correction

		/// <summary>
		/// The base returns null, so ApplyStaticCorrections inserts nothing and returns 0 unless a
		/// subclass overrides this list.
		/// </summary>
		protected virtual OperatorId[] StaticCorrections { get { return null; } }

		/// <summary>
		/// Makes sure the first StaticCorrections.Length corrections of the clip match the static
		/// list, position by position, and returns the length of that list. Example: static list
		/// {A, B} and one existing correction with ID A gives no insert at 0, an insert of B at 1
		/// because Count &lt;= 1, and a return value of 2.
		/// </summary>
		protected virtual int ApplyStaticCorrections(IBaseClip clip)
		{
			ISource Source = clip.As<ISource>();
			var clip_Corrections = EffectCollectionHandler.GetCollection(Source, EffectUsage.Correction);

			if (this.StaticCorrections != null)
			{
				for (int i = 0; i < this.StaticCorrections.Length; i++)
				{
					bool bNeedInsertEffect = false;

					// A missing collection or one shorter than i+1 means there is nothing at
					// position i yet, so the static operator is inserted there.
					if (clip_Corrections == null || clip_Corrections.Count <= i)
						bNeedInsertEffect = true;
					else
					{
						// The property is read under Video if the effect's categories include the
						// Video bit, and under Audio otherwise.
						SourceCategories EffectCategory = (clip_Corrections[i].Categories & SourceCategories.Video) != 0 ? SourceCategories.Video : SourceCategories.Audio;
						IOperatorProperty effectp = clip_Corrections[i].GetProperty(EffectCategory);
						// An insert happens only when a property exists and its ID differs; a null
						// property leaves position i unchanged.
						bNeedInsertEffect = effectp != null && effectp.ID != StaticCorrections[i];
					}

					if (bNeedInsertEffect)
					{
						// Inserts at position i with preset 1 and false in the slot where
						// Add_Correction passes !commit, which matches a committed add.
						EffectCollectionHandler.AddEffect(Source, this.StaticCorrections[i], 1, i, EffectUsage.Correction, _CommandSequence, false, null);
					}
				}

			}

			clip_Corrections = EffectCollectionHandler.GetCollection(Source, EffectUsage.Correction);
			var clip_SourceEffects = EffectCollectionHandler.GetCollection(Source, EffectUsage.Effects);

			return StaticCorrections != null ? StaticCorrections.Length : 0;
		}

		#endregion Static correction

		#region Get category and index of an effect
		/// <summary>
		/// Looks up an OperatorId in the property overrides of _Source and returns -1 when there is
		/// no such collection.
		/// </summary>
		public int GetIndex_PropertyOverrides(SourceCategories EffectCategories, OperatorId effid)
		{
			int idx = -1;
			if (PropertyOverrides != null)
			{
				idx = EffectCollectionHandler.FindPropertyOverridesPos(_Source, effid, EffectCategories);
			}
			return idx;
		}
		/// <summary>
		/// The IEffect overloads all share one pattern: GetEffectIndexes fills three out values and
		/// only idx is kept. Each starts at -1 so the result is -1 when the collection is null.
		/// </summary>
		public int GetIndex_PropertyOverrides(SourceCategories EffectCategories, IEffect effect)
		{
			int idx = -1;
			int CategoryIndex = -1;
			int Categories = 0;
			if (PropertyOverrides != null)
			{
				EffectCollectionHandler.GetEffectIndexes(PropertyOverrides, effect, EffectCategories, out idx, out CategoryIndex, out Categories);
			}
			return idx;
		}

		public int GetIndex_Colors(SourceCategories EffectCategories, IEffect effect)
		{
			int idx = -1;
			int CategoryIndex = -1;
			int Categories = 0;
			if (Colors != null)
			{
				EffectCollectionHandler.GetEffectIndexes(Colors, effect, EffectCategories, out idx, out CategoryIndex, out Categories);
			}
			return idx;
		}

		public int GetIndex_Correction(SourceCategories EffectCategories, IEffect effect)
		{
			int idx = -1;
			int CategoryIndex = -1;
			int Categories = 0;
			if (Corrections != null)
			{
				EffectCollectionHandler.GetEffectIndexes(Corrections, effect, EffectCategories, out idx, out CategoryIndex, out Categories);
			}
			return idx;
		}

		public int GetIndex_Correction(SourceCategories EffectCategories, OperatorId effid)
		{
			int idx = -1;
			if (Corrections != null)
			{
				idx = EffectCollectionHandler.FindCorrectionPos(_Source, effid, EffectCategories);
			}
			return idx;
		}

		public int GetIndex_Colors(SourceCategories EffectCategories, OperatorId effid)
		{
			int idx = -1;
			if (Colors != null)
			{
				idx = EffectCollectionHandler.FindColorPos(_Source, effid, EffectCategories);
			}
			return idx;
		}

		/// <summary>
		/// Passes 0 in the slot where the Move methods pass an effect index.
		/// </summary>
		public int GetIndex_Effect(SourceCategories EffectCategories, OperatorId effid)
		{
			int idx = -1;
			if (Effects != null)
			{
				idx = EffectCollectionHandler.FindOperatorPos(Effects, effid, 0, EffectCategories);
			}
			return idx;
		}

		public int GetIndex_SourceEffect(SourceCategories EffectCategories, IEffect effect)
		{
			int idx = -1;
			int CategoryIndex = -1;
			int Categories = 0;
			if (SourceEffects != null)
			{
				EffectCollectionHandler.GetEffectIndexes(SourceEffects, effect, EffectCategories, out idx, out CategoryIndex, out Categories);
			}
			return idx;
		}

		public int GetIndex_Effect(SourceCategories EffectCategories, IEffect effect)
		{
			int idx = -1;
			int CategoryIndex = -1;
			int Categories = 0;
			if (Effects != null)
			{
				EffectCollectionHandler.GetEffectIndexes(Effects, effect, EffectCategories, out idx, out CategoryIndex, out Categories);
			}
			return idx;
		}

		/// <summary>
		/// When the effect spans more than one category, the category index is mirrored. Example:
		/// Categories 3 and CategoryIndex 0 return 2. With one category or fewer it is returned as
		/// is, and a null collection leaves Categories at 0 and returns -1.
		/// </summary>
		public int GetCategoryIndex_PropertyOverrides(SourceCategories EffectCategories, IEffect effect)
		{
			int idx = -1;
			int CategoryIndex = -1;
			int Categories = 0;
			if (PropertyOverrides != null)
			{
				EffectCollectionHandler.GetEffectIndexes(PropertyOverrides, effect, EffectCategories, out idx, out CategoryIndex, out Categories);
			}
			if (Categories <= 1)
				return CategoryIndex;
			else
				return Categories - 1 - CategoryIndex;
		}

		public int GetCategoryIndex_Correction(SourceCategories EffectCategories, IEffect effect)
		{
			int idx = -1;
			int CategoryIndex = -1;
			int Categories = 0;
			if (Corrections != null)
			{
				EffectCollectionHandler.GetEffectIndexes(Corrections, effect, EffectCategories, out idx, out CategoryIndex, out Categories);
			}
			if (Categories <= 1)
				return CategoryIndex;
			else
				return Categories - 1 - CategoryIndex;
		}

		public int GetCategoryIndex_SourceEffect(SourceCategories EffectCategories, IEffect effect)
		{
			int idx = -1;
			int CategoryIndex = -1;
			int Categories = 0;
			if (SourceEffects != null)
			{
				EffectCollectionHandler.GetEffectIndexes(SourceEffects, effect, EffectCategories, out idx, out CategoryIndex, out Categories);
			}
			if (Categories <= 1)
				return CategoryIndex;
			else
				return Categories - 1 - CategoryIndex;
		}

		public int GetCategoryIndex_Effect(SourceCategories EffectCategories, IEffect effect)
		{
			int idx = -1;
			int CategoryIndex = -1;
			int Categories = 0;
			if (Effects != null)
			{
				EffectCollectionHandler.GetEffectIndexes(Effects, effect, EffectCategories, out idx, out CategoryIndex, out Categories);
			}
			if (Categories <= 1)
				return CategoryIndex;
			else
				return Categories - 1 - CategoryIndex;
		}
		#endregion Get category and index of an effect

		#region Activate, check under-mouse-pointer state etc
		// Corrections
		public void Activate_Correction(SourceCategories EffectCategories, IEffect effect, bool bActivate)
		{
			Activate_Correction(EffectCategories, effect, bActivate, false); //not part of a common command
		}

		/// <summary>
		/// Finds the effect's position first and does nothing for a null effect or an index below
		/// 0. The command is issued only when the active state actually changes.
		/// </summary>
		public void Activate_Correction(SourceCategories EffectCategories, IEffect effect, bool bActivate, bool bSubCommand)
		{
			if (effect != null)
			{
				int index = -1;
				index = this.GetIndex_Correction(EffectCategories, effect);
				// the effect must be in one of the categories
				if (index >= 0)
				{
					if(bActivate != Corrections.IsActive(index))
						EffectCollectionHandler.SetEffectActive(_Source, index, bActivate, EffectUsage.Correction, _CommandSequence, bSubCommand);
				}
			}
		}

		// Colors
		public void Activate_Colors(SourceCategories EffectCategories, IEffect effect, bool bActivate, bool bSubCommand)
		{
			if (effect != null)
			{
				int index = -1;
				index = this.GetIndex_Colors(EffectCategories, effect);
				// the effect must be in one of the categories
				if (index >= 0)
				{
					if (bActivate != Colors.IsActive(index))
						EffectCollectionHandler.SetEffectActive(_Source, index, bActivate, EffectUsage.Colors, _CommandSequence, bSubCommand);
				}
			}
		}

		/// <summary>
		/// Works by raw index with no lookup, no null check and no state comparison, and it uses
		/// the SetEffectActive overload that takes no sub-command flag.
		/// </summary>
		public void Activate_Correction(int iIndex, bool bActive)
		{
			EffectCollectionHandler.SetEffectActive(_Source, iIndex, bActive, EffectUsage.Correction, _CommandSequence);
		}

		// Property Overrides
		public void Activate_PropertyOverrides(SourceCategories EffectCategories, IEffect effect, bool bActivate)
		{
			Activate_PropertyOverrides(EffectCategories, effect, bActivate, false); // not part of a common command
		}
		public void Activate_PropertyOverrides(SourceCategories EffectCategories, IEffect effect, bool bActivate, bool bSubCommand)
		{
			if (effect != null)
			{
				int index = -1;
				index = this.GetIndex_PropertyOverrides(EffectCategories, effect);
				// the effect must be in one of the categories
				if (index >= 0)
				{
					if (bActivate != PropertyOverrides.IsActive(index))
						EffectCollectionHandler.SetEffectActive(_Source, index, bActivate, EffectUsage.PropertyOverride, _CommandSequence, bSubCommand);
				}
			}
		}

		/// <summary>
		/// The index argument is not passed on; the override is always added at position 0.
		/// </summary>
		public void Add_PropertyOverrides(OperatorId effid, int iIndex, int iPresetID)
		{
			EffectCollectionHandler.AddEffect(_Source, effid, iPresetID, 0, EffectUsage.PropertyOverride, _CommandSequence, false, null); // the clip commands(have 2) will be in different categories
		}

		/// <summary>
		/// Picks where the new correction goes. Red-eye and lens correction are placed at Count
		/// (the end), and every other correction at 0. If a red-eye effect already exists, the
		/// position moves one slot earlier.
		/// </summary>
		public void Add_Correction(OperatorId effid, int iIndex, int iPresetID, bool commit = true, OperatorInterpolationAction[] actions = null)
		{
			int correctionIndex = 0;
			IEffectCollection CorrectionsEffects = EffectCollectionHandler.GetCollection(_Source, EffectUsage.Correction);
			if (effid == ImageOperator.RedEyeID && CorrectionsEffects != null)
			{
				correctionIndex = CorrectionsEffects.Count; // add it at the end
			}
			else if (effid == ImageOperator.LensCorrectionID && CorrectionsEffects != null)
			{
				correctionIndex = CorrectionsEffects.Count; // add it at the end
			}
			// find RedEye
			if (CorrectionsEffects != null)
			{
				// Scans every existing correction for a red-eye operator; only the first match
				// counts because of the break.
				foreach (IEffect Effect in CorrectionsEffects)
				{
					IOperatorProperty iProp = Effect.GetProperty(Effect.Categories);
					if (iProp.ID == ImageOperator.RedEyeID)
					{
						correctionIndex--;
						break;
					}
				}
			}
			// Clamps the position to 0. Example: a non-red-eye, non-lens effect starts at 0 and
			// becomes -1 when red-eye is present, then is raised back to 0. Adding lens correction
			// to three corrections that include red-eye gives 3 - 1 = 2.
			correctionIndex = Math.Max(0, correctionIndex); // Could be less than zero
			EffectCollectionHandler.AddEffect(_Source, effid, iPresetID, correctionIndex, EffectUsage.Correction, _CommandSequence, !commit,actions); // This is not part of a common command!
		}

		/// <summary>
		/// Unlike Add_Correction, the caller's index is used unchanged as the insert position.
		/// </summary>
		public void Add_Color(OperatorId effid, int iIndex, int iPresetID, bool commit = true, OperatorInterpolationAction[] actions = null)
		{
			// This is not part of a common command!
			EffectCollectionHandler.AddEffect(_Source, effid, iPresetID, iIndex, EffectUsage.Colors, _CommandSequence, !commit,actions);
		}

		public void Remove_Correction(int iIndex)
		{
			EffectCollectionHandler.RemoveEffect(_Source, iIndex, EffectUsage.Correction, _CommandSequence);
		}

		//React to any effect
		public void Activate_AnyEffect(SourceCategories EffectCategories, IEffect effect, bool bActivate)
		{
			Activate_AnyEffect(EffectCategories, effect, bActivate, false); // not part of a common command
		}

		/// <summary>
		/// Checks collections in a fixed order (corrections, colors, property overrides, source
		/// effects, then clip effects) and acts only on the first one that contains the effect. If
		/// none contains it, nothing happens.
		/// </summary>
		public void Activate_AnyEffect(SourceCategories EffectCategories, IEffect effect, bool bActivate, bool SubCommand)
		{
			if (GetIndex_Correction(EffectCategories, effect) >= 0)
			{
				if (bActivate != IsActive_Correction(EffectCategories, effect))
					Activate_Correction(EffectCategories, effect, bActivate, SubCommand);
			}
			else if (GetIndex_Colors(EffectCategories, effect) >= 0)
			{
				if (bActivate != IsActive_Colors(EffectCategories, effect))
					Activate_Colors(EffectCategories, effect, bActivate, SubCommand);
			}
			else if (GetIndex_PropertyOverrides(EffectCategories, effect) >= 0)
			{
				if (bActivate != IsActive_PropertyOverrides(EffectCategories, effect))
					Activate_PropertyOverrides(EffectCategories, effect, bActivate, SubCommand);
			}
			else if (GetIndex_SourceEffect(EffectCategories, effect) >= 0)
			{
				if (bActivate != IsActive_SourceEffect(EffectCategories, effect))
					Activate_SourceEffect(EffectCategories, effect, bActivate, SubCommand);
			}
			else if (GetIndex_Effect(EffectCategories, effect) >= 0)
			{
				if (bActivate != IsActive_Effect(EffectCategories, effect))
					Activate_Effect(EffectCategories, effect, bActivate, SubCommand);
			}
		}

		// SourceEffects
		public void Activate_SourceEffect(SourceCategories EffectCategories, IEffect effect, bool bActivate)
		{
			Activate_SourceEffect(EffectCategories, effect, bActivate, false); // not part of a common command
		}

		public void Activate_SourceEffect(SourceCategories EffectCategories, IEffect effect, bool bActivate, bool SubCommand)
		{
			if (effect != null)
			{
				int index = -1;
				index = this.GetIndex_SourceEffect(EffectCategories, effect);
				// the effect must be in one of the categories
				if (index >= 0)
				{
					if (bActivate != SourceEffects.IsActive(index))
						EffectCollectionHandler.SetEffectActive(_Source, index, bActivate, EffectUsage.Effects, _CommandSequence, SubCommand);
				}
			}
		}

		// Effects
		public void Activate_Effect(SourceCategories EffectCategories, IEffect effect, bool bActivate)
		{
			Activate_Effect(EffectCategories, effect, bActivate, false); // not part of a common command
		}

		/// <summary>
		/// Unlike the source-based activators, this one addresses the effect through the parent
		/// sequence and track, not through _Source.
		/// </summary>
		public void Activate_Effect(SourceCategories EffectCategories, IEffect effect, bool bActivate, bool SubCommand)
		{
			if (effect != null)
			{
				int index = -1;
				index = this.GetIndex_Effect(EffectCategories, effect);
				// the effect must be in one of the categories
				if (index >= 0)
				{
					if (bActivate != Effects.IsActive(index))
						EffectCollectionHandler.SetEffectActive(_ParentSequence, _ParentTrack, index, bActivate, _CommandSequence, SubCommand);
				}
			}
		}

		// Property Overrides
		public bool IsActive_PropertyOverrides(SourceCategories EffectCategories, IEffect effect)
		{
			// Returns false both for a null collection and for an effect that is not found,
			// whereas the *Active properties treat a null collection as active.
			if (PropertyOverrides != null && effect != null)
			{
				int index = -1;
				if ((index = this.GetIndex_PropertyOverrides(EffectCategories, effect)) >= 0)
				{
					return PropertyOverrides.IsActive(index);
				}
			}
			return false;
		}
		// Correction
		public bool IsActive_Correction(SourceCategories EffectCategories, IEffect effect)
		{
			if (Corrections != null && effect != null)
			{
				int index = -1;
				if ((index = this.GetIndex_Correction(EffectCategories, effect)) >= 0)
				{
					return Corrections.IsActive(index);
				}
			}
			return false;
		}

		//Colors
		public bool IsActive_Colors(SourceCategories EffectCategories, IEffect effect)
		{
			if (Colors != null && effect != null)
			{
				int index = -1;
				if ((index = this.GetIndex_Colors(EffectCategories, effect)) >= 0)
				{
					return Colors.IsActive(index);
				}
			}
			return false;
		}

		// SourceEffect
		public bool IsActive_SourceEffect(SourceCategories EffectCategories, IEffect effect)
		{
			if (SourceEffects != null && effect != null)
			{
				int index = -1;
				if ((index = this.GetIndex_SourceEffect(EffectCategories, effect)) >= 0)
				{
					return SourceEffects.IsActive(index);
				}
			}
			return false;
		}

		// Effect
		public bool IsActive_Effect(SourceCategories EffectCategories, IEffect effect)
		{
			if (Effects != null && effect != null)
			{
				int index = -1;
				if ((index = this.GetIndex_Effect(EffectCategories, effect)) >= 0)
				{
					return Effects.IsActive(index);
				}
			}
			return false;
		}

		/// <summary>
		/// Short-circuit evaluation keeps Corrections.IsActive from running when the index is -1,
		/// which is also what GetIndex_Correction returns when Corrections is null.
		/// </summary>
		public bool IsActive_CorrectionByID(SourceCategories EffectCategories, OperatorId effid)
		{
			int index = this.GetIndex_Correction(EffectCategories, effid);
			return index >= 0 && Corrections.IsActive(index);
		}
		#endregion Activate, check under-mouse-pointer state etc

		#region Add effect

		///<summary>
		/// Add an effect - called from the ContextMenu control
		///</summary>
		public bool Add_Effect(OperatorId effectId, int presetid, bool bCommit)
		{
			int index = 0;
			if (Effects != null)
			{
				index = Effects.Count;
			}
			return EffectCollectionHandler.AddEffect(_ParentSequence, _ParentTrack, _iClip, effectId, presetid, index, _CommandSequence,
			                                         !bCommit, false);
		}

		///<summary>
		/// Add an effect as a Mask - called from the ContextMenu control
		///</summary>
		public bool Add_Mask(OperatorId effectId, int presetid, bool bCommit, bool toMask)
		{
			int index = 0;
			if (toMask && Effects != null)
			{
				index = Effects.Count;
			}
			if (!toMask && MaskBackgroundEffects != null)
			{
				index = MaskBackgroundEffects.Count;
			}
			return EffectCollectionHandler.AddEffect(_ParentSequence, _ParentTrack, _iClip, effectId, presetid, index, _CommandSequence,
				!bCommit, !toMask);
		}

		///<summary>
		/// Add an effect list (definec as a database add in) - called from the ContextMenu control
		///</summary>
		public bool Add_EffectList(System.Guid dbEffectListGuid, bool bCommit)
		{
			int index = 0;
			if (Effects != null)
			{
				index = Effects.Count;
			}
			return EffectCollectionHandler.AddEffectList(_ParentSequence, _ParentTrack, _iClip, dbEffectListGuid, index,
			                                             _CommandSequence, !bCommit);
		}

		///<summary>
		/// Add a SourceEffect - called from the ContextMenu control
		///</summary>
		public bool Add_SourceEffect(OperatorId effectId, int presetid, bool bCommit)
		{
			int index = 0;
			if (SourceEffects != null)
			{
				index = SourceEffects.Count;
			}
			return EffectCollectionHandler.AddEffect(_Source, effectId, presetid, index, EffectUsage.Effects, _CommandSequence,
			                                         !bCommit, null);
		}
		#endregion Add effect

		#region Reorder effect

		///<summary>
		/// Move an effect given the category and index of eff_id1 relative to eff_id2
		///</summary>
		public bool Move_Effect(OperatorId eff_id1, int eff_idx1, SourceCategories eff_cat1, OperatorId eff_id2, int eff_idx2,
		                        SourceCategories eff_cat2) 
		{
			int pos1 = EffectCollectionHandler.FindOperatorPos(_ParentTrack, _Source.As<IBaseClip>(), eff_id1, eff_idx1, eff_cat1);
			int pos2 = EffectCollectionHandler.FindOperatorPos(_ParentTrack, _Source.As<IBaseClip>(), eff_id2, eff_idx2, eff_cat2);
			IEffectCollection	iefcoll = Effects;
			return pos1 >= 0 && iefcoll.Count > pos1 && 
				   pos2 >= 0 && iefcoll.Count > pos2 &&
				   EffectCollectionHandler.MoveEffect(_ParentSequence, _ParentTrack, _Source.As<IBaseClip>(), pos1, pos2, _CommandSequence);
		}

		/// <summary>
		/// Same checks as Move_Effect, but positions come from the source-level Effects usage, and
		/// MoveEffect is called with true as its final argument.
		/// </summary>
		public bool Move_SourceEffect(OperatorId eff_id1, int eff_idx1, SourceCategories eff_cat1, OperatorId eff_id2, int eff_idx2,
									  SourceCategories eff_cat2)
		{
			int pos1 = EffectCollectionHandler.FindOperatorPos(_Source, eff_id1, eff_idx1, EffectUsage.Effects, eff_cat1);
			int pos2 = EffectCollectionHandler.FindOperatorPos(_Source, eff_id2, eff_idx2, EffectUsage.Effects, eff_cat2);
			IEffectCollection iefcoll = SourceEffects;
			return pos1 >= 0 && iefcoll.Count > pos1 &&
				   pos2 >= 0 && iefcoll.Count > pos2 &&
				   EffectCollectionHandler.MoveEffect(_Source, pos1, pos2, EffectUsage.Effects, _CommandSequence, true);
		}

		///<summary>
		/// Move a correction given the category and index of eff_id1 relative to eff_id2
		///</summary>
		public bool Move_Correction(OperatorId eff_id1, int eff_idx1, SourceCategories eff_cat1, OperatorId eff_id2, int eff_idx2, SourceCategories eff_cat2)
		{
			int pos1 = EffectCollectionHandler.FindOperatorPos(_Source, eff_id1, eff_idx1, EffectUsage.Correction, eff_cat1);
			int pos2 = EffectCollectionHandler.FindOperatorPos(_Source, eff_id2, eff_idx2, EffectUsage.Correction, eff_cat2);
			IEffectCollection	iefcoll = Corrections;
			return pos1 >= 0 && iefcoll.Count > pos1 &&
				   pos2 >= 0 && iefcoll.Count > pos2 &&
				   EffectCollectionHandler.MoveEffect(_Source, pos1, pos2, EffectUsage.Correction, _CommandSequence, true);
		}
		#endregion Reorder effect
	}
}
