/*
 * Prepares a title object from a video format, a duration, or both. It derives from the generic
 * object command rather than the effect base, so it carries its own duration field. Edit checks on
 * the hooked object are answered by running the edit itself. Unlike the effect commands, it asks
 * for document version protection.
 */
using System;
using System.Runtime.InteropServices.CustomMarshalers;
using System.Windows.Forms;
using vfcore;
using Braveren.TaltaNia;


   [Serializable]
   internal partial class PrepareTitleCommand : BaseObjectCommand, IPrepareTitleCommand
   {
      /// <summary>
      /// Nullable, so OnIsInitialized can tell whether VideoFormat was set.
      /// </summary>
      private VideoFormat? _videoFormat;
      /// <summary>
      /// Readiness reads its IsAssigned state rather than comparing values.
      /// </summary>
      private Braveren.TaltaNia.MTime _duration;
      
      public override bool ProvidesProgress { get { return false; } }
      public override bool SubCommand { get { return false; } }
      public override bool ProtectDocumentVesion {get { return true; }}
      public override string Name {
         get { return "\"Prepare Title\""; }
      }

      public override string Description {
         get { return "\"Prepare Title\""; }
      }

      public override Type GetPublicType()
      {
        return typeof(IPrepareTitleCommand);
      }

      public PrepareTitleCommand()
      {
      }

      public virtual Braveren.TaltaNia.MTime  Duration 
      { 
         set	{ _duration = value; }
      }       

      unsafe public override bool OnCanDoEditObject(HookHandle* cObject)
      {
         return OnDoEditObject(cObject);
      }

      public override bool OnIsInitialized()
      {
         // Either input alone is enough. A format with no duration passes, and a command with
         // neither fails.
         return _videoFormat != null || _duration.IsAssigned;
      }

       public virtual VideoFormat VideoFormat
       {
           set { _videoFormat = value; }
       }
   }
