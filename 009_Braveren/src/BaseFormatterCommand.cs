/*
 * Formatter commands address clips in a sequence by track index and clip index. The abstract base
 * needs both single indices, and it answers an edit check by running the edit.
 * SetFormatterModesCommand also accepts parallel index lists. During its readiness test it turns
 * single indices into one-element lists where no list was given. It then needs at least one mode
 * and two non-empty lists of equal length. BaseFormatterEffectCommand adds an effect duration that
 * must be assigned on top of the base rule.
 */
using System;
using System.Runtime.InteropServices.CustomMarshalers;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using vfcore;
using Braveren.TaltaNia;


   [Serializable]
   internal abstract class BaseFormatterCommand : BaseSequenceCommand
   {
      /// <summary>
      /// Nullable, so that 'not set' can be told apart from index zero.
      /// </summary>
      protected uint?           _trackIndex;
      protected uint?           _clipIndex;

      public override bool OnIsInitialized()
      {
         return _trackIndex != null && _clipIndex != null;
      }
      /// <summary>
      /// The edit check is answered by performing OnDoEditSequence.
      /// </summary>
      unsafe public override bool OnCanDoEditSequence(SequenceHandle* iSequence)
      {
         return OnDoEditSequence(iSequence);
      }
   }
   
   [Serializable]
   internal class SetFormatterModesCommand : BaseFormatterCommand, ISetFormatterModesCommand
   {
      protected FormatterScalerModes?  _scalemode;
      protected FormatterAlphaModes?   _alphamode;

      /// <summary>
      /// Parallel lists in which entry i of each list together name one clip. A null list can be
      /// filled from the matching single index.
      /// </summary>
      protected IList<uint> _trackIndices;
      protected IList<uint> _clipIndices;

      protected bool _resetParam;
      
      public override bool ProvidesProgress { get { return false; } }
      public override bool SubCommand { get { return false; } }
      public override bool ProtectDocumentVesion { get { return false; } }
      public override string Name {
         get { return "\"Set formatter modes\""; }
      }

      public override string Description {
         get { return "\"Set formatter modes\""; }
      }

      public override Type GetPublicType()
      {
        return typeof(ISetFormatterModesCommand);
      }

      public virtual IList<uint> TrackIndices  { set { _trackIndices = value; } }
      public virtual IList<uint> ClipIndices   { set { _clipIndices = value; } }
      public virtual FormatterScalerModes ScalerMode        { set { _scalemode = value; } }
      public virtual FormatterAlphaModes AlphaMode          { set { _alphamode = value; } }
      public virtual bool ResetParam           { set { _resetParam = value; } }

      /// <summary>
      /// This does not call the base rule, so the single indices are optional when both lists are
      /// supplied. It has a side effect: it may create the lists, and they stay in place after the
      /// first call.
      /// </summary>
      public override bool OnIsInitialized()
      {
         // A list that was set explicitly wins, and the single index is only a fallback. Example:
         // TrackIndex 2 and ClipIndex 5 with no lists give the lists [2] and [5], each with count
         // 1, which passes.
         if (_trackIndices == null && _trackIndex != null)
         {
            _trackIndices = new List<uint>();
            _trackIndices.Add(_trackIndex.Value);
         }
         
         if (_clipIndices == null && _clipIndex != null)
         {
            _clipIndices = new List<uint>();
            _clipIndices.Add(_clipIndex.Value);
         }

         // Either mode alone is enough. The counts must match, so lists of 2 and 3 entries fail,
         // and two empty lists fail on Count > 0.
         return (_alphamode != null || _scalemode != null) && 
                _clipIndices != null && _trackIndices != null && 
                _clipIndices.Count >  0 &&
                _clipIndices.Count == _trackIndices.Count;
      }

       public virtual UInt32 ClipIndex
       {
           set { _clipIndex = value; }
       }

       public virtual UInt32 TrackIndex
       {
           set { _trackIndex = value; }
       }
   }

   [Serializable]
   internal abstract class BaseFormatterEffectCommand : BaseFormatterCommand
   {
      /// <summary>
      /// The constructor sets this to Unassigned, so readiness fails until EffectDuration is given.
      /// </summary>
      protected MTime   _duration;
      
      public BaseFormatterEffectCommand()
      {
         _duration = MTime.Unassigned;
      }
      
      public virtual MTime EffectDuration  { set { _duration = value; } }

      /// <summary>
      /// Needs both single indices from the base rule plus an assigned duration.
      /// </summary>
      public override bool OnIsInitialized()
      {
         return base.OnIsInitialized() && _duration.IsAssigned;
      }
   }
