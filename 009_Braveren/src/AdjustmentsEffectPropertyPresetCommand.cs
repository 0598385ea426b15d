/*
 * Extends the preset command with a source object identifier, so a preset edit can name a second
 * object besides the target effect. Its own metadata describes a top-level command that shows no
 * progress and asks for no document version protection.
 */
using System;
using System.Runtime.InteropServices.CustomMarshalers;
using System.Windows.Forms;
using vfcore;
using Braveren.TaltaNia;


   [Serializable]
   internal class AdjustmentsEffectPropertyPresetCommand : EffectPropertyPresetCommand, IAdjustmentsEffectPropertyPresetCommand
   {
      protected NGID _idSourceObject;

      public override bool ProvidesProgress { get { return false; } }
      public override bool SubCommand { get { return false; } }
      public override bool ProtectDocumentVesion { get { return false; } }
      public override string Name {
         get { return "\"Set Effect Parameter to Preset\""; }
      }

      public override string Description {
         get { return "\"Set Effect Parameter to Preset\""; }
      }

      public override Type GetPublicType()
      {
        return typeof(IAdjustmentsEffectPropertyPresetCommand);
      }

      /// <summary>
      /// Reads back the value stored by SourceId. Null means no source was given, or the value
      /// given was not an NGID.
      /// </summary>
      protected NGID SourceObjectId {get { return _idSourceObject; }}

      public virtual ID SourceId
      {
         // An ID of any other type, or null, stores null through the as cast and overwrites any
         // earlier source.
         set { _idSourceObject = value as NGID; }
      }
   }
