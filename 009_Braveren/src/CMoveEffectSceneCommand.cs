/*
 * Moves an effect within a scene, building on the clip-effect move command and adding a scene
 * index. Readiness needs the scene index, the current position and the target position. The source
 * edit step returns false for every source.
 */
using System;
using System.Runtime.InteropServices.CustomMarshalers;
using System.Windows.Forms;
using vfcore;
using Braveren.TaltaNia;


   [Serializable]
   internal class CMoveEffectSceneCommand : MoveClipEffectCommand, IMoveEffectSceneCommand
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
         get { return "\"Move Scene Effect\""; }
      }

      public override string Description
      {
         get { return "\"Move Scene Effect\""; }
      }

      public override Type GetPublicType()
      {
        return typeof(IMoveEffectSceneCommand);
      }

      public CMoveEffectSceneCommand()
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
         // Needs the scene index together with both the destination (_targetPosition) and the
         // source (_position) inherited from the move command.
         return _sceneIdx != null && _targetPosition != null && _position != null;
      }
   
   }
