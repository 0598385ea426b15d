/*
 * Applies a named preset to an effect's parameters. The name is supplied through SetPresetName,
 * and edit checks are answered by running the edit itself. Its own readiness test always passes,
 * so IsInitialized depends only on the base conditions and the assigned duration.
 */
using System;
using System.Runtime.InteropServices.CustomMarshalers;
using System.Windows.Forms;
using vfcore;
using Braveren.TaltaNia;


   [Serializable]
   internal partial class EffectPropertyPresetCommand : BaseEffectCommand, IEffectPropertyPresetCommand
   {
      /// <summary>
      /// Set only through SetPresetName.
      /// </summary>
      string _Presetname;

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
        return typeof(IEffectPropertyPresetCommand);
      }
      
      unsafe public override bool OnCanDoEditFilter(CPRTObject* filter)
      {
         return OnDoEditFilter(filter);
      }

      public override bool OnIsInitialized()
      {
			// The preset name is not checked here, so a command with no name set still counts as
			// initialized.
			return true;
      }

      /// <summary>
      /// Stores the name as given and returns true for any input.
      /// </summary>
      public virtual bool SetPresetName(string PresetName) { _Presetname = PresetName; return true; }
   }
