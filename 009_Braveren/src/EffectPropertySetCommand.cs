/*
 * Replaces an effect's parameters with a new property object. SetNewProp stores the object and
 * reports whether it was non-null. OnIsInitialized applies the same null test, so a command given
 * null is not ready to run. Edit checks are answered by running the edit itself.
 */
using System;
using System.Runtime.InteropServices.CustomMarshalers;
using System.Windows.Forms;
using vfcore;
using Braveren.TaltaNia;


   [Serializable]
   internal partial class EffectPropertySetCommand : BaseEffectCommand, IEffectPropertySetCommand
   {
      /// <summary>
      /// Null until SetNewProp is given a value, and that keeps OnIsInitialized false.
      /// </summary>
      IOperatorProperty _NewProp;

      public override bool ProvidesProgress { get { return false; } }
      public override bool SubCommand { get { return false; } }
      public override bool ProtectDocumentVesion {get { return false; }}
      public override string Name {
         get { return "\"Set Effect Parameters\""; }
      }

      public override string Description {
         get { return "\"Set Effect Parameters\""; }
      }

      public override Type GetPublicType()
      {
        return typeof(IEffectPropertySetCommand);
      }

      unsafe public override bool OnCanDoEditFilter(CPRTObject* filter)
      {
         return OnDoEditFilter(filter);
      }

      public override bool OnIsInitialized()
      {
			return _NewProp != null;
      }

      /// <summary>
      /// Stores even a null value, replacing any earlier property, and then returns false.
      /// </summary>
      public virtual bool SetNewProp(IOperatorProperty NewProp) { _NewProp = NewProp; return NewProp != null; }
   }
