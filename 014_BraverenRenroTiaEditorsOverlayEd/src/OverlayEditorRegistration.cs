/*
 * Registers the overlay editor as an extender. GetDependencies reports fixed dependency and
 * publish lists. Init then merges the editor's XAML resources into the application and, when a
 * rich library model is available, adds a library filter for overlay assets.
 */
namespace Braveren.RenroTia.Editors.OverlayEditor
{
    using System;
    using Braveren.AppFramework;
    using Braveren.RenroTia.Api;
    using Braveren.RenroTia.ElromexTools;
    using System.Windows;
    using Braveren.AppFramework.WPF;

    /// <summary>
    /// The Extender responsible for registering the overlay editor
    /// </summary>
    public class OverlayEditorRegistration : ExtenderRegistration
    {
      private static string[] dependon = new string[] { "IDesktop", "MediaBrowserComponents" };

      private static string[] publish = new string[] { "" };

      /// <summary>
      /// Get dependencies of extender
      /// </summary>
      /// <param name="depending">Interfaces needed</param>
      /// <param name="publishing">Interfaces published</param>
      /// <returns>Possible problem</returns>
      public override ExtenderRegistration.Error GetDependencies(out string[] depending, out string[] publishing)
        {
            // Both arrays are shared static instances, so a caller that modifies them changes what
            // every later call returns.
            depending = dependon;
            publishing = publish;
            return Error.NoError;
        }

      public override ExtenderRegistration.Error Init()
      {
        // Init reports NoError whatever happens here, so any failure in AddRegistrations reaches
        // the caller as an exception rather than as an Error value.
        this.AddRegistrations();

        return Error.NoError;
      }

      private void AddRegistrations()
      {
        // Markup.
        ResourceDictionary resourceDictionaryMarkup = new ResourceDictionary();
        resourceDictionaryMarkup.Source = new Uri("pack://application:,,,/X_OverlayEditor;Component/Resources.xaml", UriKind.Absolute);
        // Merging into the application-wide resources lets anything in the UI resolve the styles
        // and templates defined in the editor's dictionary. It needs Application.Current to exist.
        Application.Current.Resources.MergedDictionaries.Add(resourceDictionaryMarkup);

        // iRichLibraryModel addition for the funnel.
        AssetTypeSet overlayTypeSet = new AssetTypeSet("Overlays", new uint[] { AssetDbHelper.GetTypeId("Overlays") });

        // When no rich library model is available, the filter is skipped and no error is reported,
        // while the merged resources stay in place.
        IRichLibraryModel richLibrary = PublicInterface.Get<IRichLibraryModel>();
        if (richLibrary != null)
        {
          CustomFilterUiHints uiHints = new CustomFilterUiHints(
            StringTranslator.GetString("Braveren.RenroTia.Editors.OverlayEditor.OverlayEditorRegistration.iRichLibraryModel.FilterLabel"),
            "Skin_CreativeElementsOverlay_Geometry",
            StringTranslator.GetString("Braveren.RenroTia.Editors.OverlayEditor.OverlayEditorRegistration.iRichLibraryModel.FilterLabel.ToolTip.Caption"),
            StringTranslator.GetString("Braveren.RenroTia.Editors.OverlayEditor.OverlayEditorRegistration.iRichLibraryModel.FilterLabel.ToolTip.Content"));

          // The filter matches assets whose type id is the one AssetDbHelper gives for the
          // "Overlays" type.
          richLibrary.LibraryModel.RegisterCustomFilter(new CustomFilterDescription(overlayTypeSet, uiHints));
        }
      }
    }
}
