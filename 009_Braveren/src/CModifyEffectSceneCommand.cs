/*
 * Changes an effect within a scene, building on the clip-effect activation command and adding a
 * scene index. Readiness needs the scene index, the inherited position and the inherited active
 * state. The source edit step returns false for every source.
 */
using System;
using System.Runtime.InteropServices.CustomMarshalers;
using System.Windows.Forms;
using vfcore;
using Braveren.TaltaNia;


   [Serializable]
   internal class CModifyEffectSceneCommand : ActiavteClipEffectCommand, IModifyEffectSceneCommand
   {
      /// <summary>
      /// Null until SceneIdx is set, so index zero still counts as given.
      /// </summary>
      protected uint? _sceneIdx;
      
      public override bool ProvidesProgress { get { return false; } }
      public override bool SubCommand { get { return false; } }
      public override bool ProtectDocumentVesion { get { return false; } }
      public override string Name
      {
         get { return "\"Modify Scene Effect\""; }
      }

      public override string Description
      {
         get { return "\"Modify Scene Effecte\""; }
      }

      public override Type GetPublicType()
      {
        return typeof(IModifyEffectSceneCommand);
      }

      public CModifyEffectSceneCommand()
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

      public override bool OnIsInitialized()
      {
         // All three values must be non-null: the scene index, plus _position and _active from the
         // base command.
         return _sceneIdx != null && _position != null && _active != null;
      }
   
   }
