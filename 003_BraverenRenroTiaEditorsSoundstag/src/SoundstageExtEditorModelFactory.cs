/*
 * Decides whether the soundstage external editor can handle a piece of data, builds its model, and
 * offers a static command that opens a database asset for the preferred external provider. A
 * machine-wide registry setting picks one of two provider GUIDs. The constructor uses that choice
 * to register the editor's command lists only when the soundstage service has that provider, and
 * the new-song command uses the same choice to pick among matching assets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Microsoft.Win32;

namespace Braveren.RenroTia.Editors.SoundstageExtEditor
{
   public class SoundstageExtEditorModelFactory : IEditorModelFactory
   {

      public SoundstageExtEditorModelFactory()
      {
         // The static command is assigned in the instance constructor, so NewExtSongCommand is
         // null until a factory has been created, and each new factory replaces it.
         _NewSongCommand = new StateModelCommand(NewSongCommandExec, null, false);

         var ss = PublicInterface.Get<ISoundstageService>();

         // Command lists load from the assembly's XAML resource dictionary only when the preferred
         // provider is present; otherwise the editor's commands stay unregistered.
         if (ss.HasProvider(GetPreferredExtProvider()))
         {
            var ci = new System.Windows.ResourceDictionary();
            ci.Source = new Uri("pack://application:,,,/X_SoundstageExtEditor;component/SoundstageExtEditorCommands.xaml", UriKind.Absolute);
            CommandRegistry.RegisterCommandList((ViewCommandList)ci["SoundstageExtEditorViewCommands"]);
            CommandRegistry.AddCommands((ViewCommandList)ci["SoundstageExtEditorStaticCommands"], typeof(SoundstageExtEditorModelFactory));
         }
      }


      public string EditorName
      {
         get { return StringTranslator.GetString("SoundStage.ExtEditor"); }
      }

      public IEditorModel Create(object objData, string Hint, ICommandSequence ParentCommandSequence)
      {
         var editor = new SoundstageExtEditorModel();
         editor.CreateCommandSequence("Soundstage external editor command sequence", ParentCommandSequence);
         editor.objData = objData;
         return editor;
      }

      private static readonly Guid SmartSoundGuid = new Guid("FD65071A-F7D3-4c33-8BAD-AB1B95DDB7A8");
      private static readonly Guid SampleMGGuid = new Guid("4AE9A93D-C6E8-418a-A804-EB44301F339D");

      /// <summary>
      /// Registry.GetValue returns null when the key is missing and the default 0 when only the
      /// value is missing; only a nonzero int selects SampleMGGuid. Example: UseSample stored as
      /// DWORD 1 gives SampleMGGuid, while the string "1" is not an int and falls back to
      /// SmartSoundGuid.
      /// </summary>
      private static Guid GetPreferredExtProvider()
      {
         var smartuse = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Braveren\\Soundstage2.0", "UseSample", 0);
         if (smartuse != null && smartuse is int && (int)smartuse != 0)
         {
            return SampleMGGuid;
         }
         else
         {
            return SmartSoundGuid;
         }
      }

      /// <summary>
      /// Ranking rules in order: any Hint containing "Transition" refuses. A non-empty list ranks
      /// PerfectMatch only when its first element is an IDbObject of asset type SoundStageExtUi,
      /// and later elements are ignored. An IObjectsInDocument whose object is a soundstage
      /// variation from an external-UI provider ranks PerfectMatch, or GoodMatch when effects are
      /// involved. Everything else is CannotAct.
      /// </summary>
      public EditorModelRanking GetRanking(object objData, string Hint)
      {
         if (Hint != null && Hint.Contains("Transition"))
            return EditorModelRanking.CannotAct;

         Log.Trace(false, "SoundstageExtEditorModelFactory: trying to recognize object");
         if (objData is System.Collections.IList && ((System.Collections.IList)objData).Count > 0)
         {
            Log.Trace(false, "SoundstageExtEditorModelFactory: object is single IDbObject");
            var dbObject = ((System.Collections.IList)objData)[0] as IDbObject;
            if (dbObject != null)
            {
               if (dbObject.Record.AssetType == AssetDbHelper.GetTypeId("SoundStageExtUi"))
               {
                  Log.Trace(false, "SoundstageExtEditorModelFactory: object is recognized: PerfectMatch");
                  return EditorModelRanking.PerfectMatch;
               }
               else
                  Log.Trace(false, "SoundstageExtEditorModelFactory: object is not recognized. AssetType is " + dbObject.Record.AssetType);
            }
            else
            {
               var first = ((System.Collections.IList)objData)[0];
               Log.Trace(false, "SoundstageExtEditorModelFactory: object is not recognized. objData[0] is " + (first == null ? "null" : first.GetType().FullName));
            }
         }
         else if (objData is IObjectsInDocument)
         {
            Log.Trace(false, "SoundstageExtEditorModelFactory: object is IObjectsInDocument");
            IObjectsInDocument tdata = (IObjectsInDocument)objData;
            IObjectSnapshot obj = tdata.Document.GetObject(tdata.ObjectID);
            if (obj.Is<ISoundstageVariation>())
            {
               var sd = PublicInterface.Get<ISoundstageService>();
               var iss = obj.As<ISoundstageVariation>();
               if (sd.IsExternalUiProvider(iss.ProviderID))
               {
                  // Data that carries an effect, or a hint mentioning "Effects", lowers the match
                  // to GoodMatch; a plain variation with neither is PerfectMatch.
                  if (!(objData as IObjectsInDocument).ContainsEffect && (Hint == null || !Hint.Contains("Effects")))
                  {
                     Log.Trace(false, "SoundstageExtEditorModelFactory: object is ISoundstageVariation with external UI: PerfectMatch");
                     return EditorModelRanking.PerfectMatch;
                  }
                  else
                  {
                     Log.Trace(false, "SoundstageExtEditorModelFactory: object is ISoundstageVariation with external UI, effects to be edited: GoodMatch");
                     return EditorModelRanking.GoodMatch;
                  }
               }
            }
         }
         else
            Log.Trace(false, "SoundstageExtEditorModelFactory: object is not recognized. objData is IList or has no items");

         return EditorModelRanking.CannotAct;
      }

      /// <summary>
      /// Always declines, so adding data never opens this editor by itself.
      /// </summary>
      public bool CanOpenWhenAdded(object objData, string Hint)
      {
         return false;
      }

      public bool CanOpenFromContextMenu(object objData, string Hint)
      {
         // Uses the same external-UI provider test as GetRanking but has no hint or effect checks,
         // so data carrying effects still qualifies.
         return IsSoundstageExtUi(objData as IQueryInterface);
      }

      public string DataName
      {
         get { return AppFramework.WPF.StringTranslator.GetString("SoundStage.ExtUi.Music"); }
      }

      private bool IsSoundstageExtUi(IQueryInterface clip)
      {
         if (clip == null)
         return false;

         var SSvar = clip.As<ISoundstageVariation>();
         if (SSvar == null)
            return false;

         var iss = PublicInterface.Get<ISoundstageService>();
         if (!iss.IsExternalUiProvider(SSvar.ProviderID))
            return false;

         return true;
      }

      public static StateModelCommand NewExtSongCommand
      {
         get { return _NewSongCommand; }
      }

      private static StateModelCommand _NewSongCommand;

      /// <summary>
      /// Finds the asset for the preferred provider and opens it in a nested editor host. The host
      /// is the command parameter if that is one, otherwise the desktop's current editor when that
      /// is one. When no asset or no host is found, the command does nothing.
      /// </summary>
      private static void NewSongCommandExec(object param)
      {
         IDbObject dobj = GetExtSoundstageNewSong();
         if (dobj == null)
         {
            return;
         }

         // OpenObjectEditor takes a list, so the single asset is wrapped in one.
         List<IDbObject> L = new List<IDbObject>();
         L.Add(dobj);

         INestedObjectEditorHost editor = null;
         if (param != null && param is INestedObjectEditorHost)
         {
            editor = param as INestedObjectEditorHost;
         }
         else
         {
            IDesktop desktop = PublicInterface.Get<IDesktop>();
            if (desktop != null)
            {
               if (desktop.CurrentEditor != null)
               {
                  if (desktop.CurrentEditor is INestedObjectEditorHost)
                  {
                     editor = desktop.CurrentEditor as INestedObjectEditorHost;
                  }
               }
            }
         }
         if (editor != null)
         {
            editor.OpenObjectEditor(L, null);
         }
      }

      /// <summary>
      /// Queries assets of type SoundStageExtUi named "internal operator", then returns the first
      /// whose record is a DbFxRecord with EffectGuid equal to the preferred provider, or null when
      /// none match.
      /// </summary>
      private static IDbObject GetExtSoundstageNewSong()
      {
         var qs = string.Concat("<AND><SELECT FIELD=\"DataType\" CONDITION=\"EQU\">", AssetDbHelper.GetTypeId("SoundStageExtUi"),
            "</SELECT><SELECT FIELD=\"Name\" CONDITION=\"EQU\">internal operator</SELECT></AND>"
            );
         var assets = PublicInterface.Get<IAssetDbQuery>().Query(qs);
         if (assets.Any<uint>())
         {
            IAssetDbQuery assetQ = PublicInterface.Get<IAssetDbQuery>();
            if (assetQ != null)
            {
               var updSmartUse = GetPreferredExtProvider();

               foreach (var assetId in assets)
               {
                  IDbObject a = assetQ.GetDbObject(assetId);
                  if (a.Record is DbFxRecord && (a.Record as DbFxRecord).EffectGuid == updSmartUse)
                  {
                     return a;
                  }
               }
            }
         }

         return null;
      }

   }
}
