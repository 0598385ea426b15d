/*
 * Adds an effect to a scene, chosen by scene index, on top of the default clip-effect add command.
 * Readiness needs an effect id and a scene index. The source edit step returns false for every
 * source.
 */
using System;
using System.Runtime.InteropServices.CustomMarshalers;
using System.Windows.Forms;
using vfcore;
using Braveren.TaltaNia;


   [Serializable]
   internal class CAddEffectSceneCommand : AddDefaultClipEffectCommand, IAddEffectSceneCommand
   {
      /// <summary>
      /// Null until SceneIdx is set, so index zero still counts as given.
      /// </summary>
      protected uint? _sceneIdx;
      
      public override bool ProvidesProgress { get { return false; } }
      public override bool SubCommand { get { return false; } }
      public override bool ProtectDocumentVesion { get { return false; } }
      public override string Name {
         get { return "\"Add Scene Effect\""; }
      }

      public override string Description {
         get { return "\"Add Scene Effect\""; }
      }

      public override Type GetPublicType()
      {
        return typeof(IAddEffectSceneCommand);
      }

      public CAddEffectSceneCommand()
      {
      }

      public virtual uint  SceneIdx 
      { 
         set { _sceneIdx = value; }
      }       

      unsafe public override bool OnDoEditSource(TileRef* iSource)
      {
         return false;
      }

      /// <summary>
      /// Replaces the inherited check rather than extending it: only _effectId and _sceneIdx are
      /// tested, and the base method is not consulted.
      /// </summary>
      public override bool OnIsInitialized()
      {
         return _effectId != null && _sceneIdx != null;
      }
   
   }
