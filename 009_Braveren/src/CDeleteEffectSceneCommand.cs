/*
 * Removes an effect from a scene, building on the clip-effect delete command and adding a scene
 * index. Readiness needs the scene index and the inherited position. The source edit step returns
 * false for every source.
 */
using System;
using System.Runtime.InteropServices.CustomMarshalers;
using System.Windows.Forms;
using vfcore;
using Braveren.TaltaNia;


   [Serializable]
   internal class CDeleteEffectSceneCommand : DeleteClipEffectCommand, IDeleteEffectSceneCommand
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
         get { return "\"Delete Scene Effect\""; }
      }

      public override string Description
      {
         get { return "\"Delete Scene Effect\""; }
      }

      public override Type GetPublicType()
      {
        return typeof(IDeleteEffectSceneCommand);
      }

      public CDeleteEffectSceneCommand()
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
         // Replaces the inherited check: only the scene index and the inherited _position must be
         // non-null.
         return _sceneIdx != null && _position != null;
      }
   
   }
