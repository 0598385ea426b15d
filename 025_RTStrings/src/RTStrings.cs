using System;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace RTStrings {
  public class RTStrings: ExtenderRegistration {
    // override the GetDependencies method to return a string
    // array naming the components on which this depends and
    // a string array naming the components which this publishes 
    public override ExtenderRegistration.Error GetDependencies (out string[] depending, out string[] publishing) {
      depending = dependon;
      publishing = publish;
      return Error.Ok;
    }

    //
    // this component relies on skin elements, so it declares a dependency on ISkin.
    //
    public override ExtenderRegistration.Error Init () {
      // Let's load the string resources in now so we can serve them to others
      // if you change a resource path in the project, make sure to change it here too!
      string theResPath = "pack://application:,,,/R_RTStrings;component/EFfextXMLStrings.xaml";
      //
      // the second resource file contains our own strings
      //
      string myResPath = "pack://application:,,,/R_RTStrings;component/OtherRTStrings.xaml";
      // One try covers both loads, so if the first fails the second is never merged; the failure
      // is only logged and startup continues.
      try {
        ResourceDictionary theMainRes = new ResourceDictionary();
        theMainRes.Source = new Uri(theResPath, UriKind.Absolute);
        Application.Current.Resources.MergedDictionaries.Add(theMainRes);

        // The second dictionary is merged after the first, so where both define the same key,
        // lookups resolve to the value in this one.
        ResourceDictionary myStrRes = new ResourceDictionary();
        myStrRes.Source = new Uri(myResPath, UriKind.Absolute);
        Application.Current.Resources.MergedDictionaries.Add(myStrRes);
      }
      catch (Exception fileEx) {
        string theMessage = "Exception while loading RT string resources : " + fileEx.Message + "\n";
        ResDebug.wPrintf(201u, 30u, theMessage);
      }

      // The translator is published even when loading failed, so its lookups may find no strings.
      st = new StringTranslator();

      PublicInterface.Publish<IStringTranslator>(st);
      return Error.Ok;
    }

    public override ExtenderRegistration.Error ShutDown () {
      // Revokes the same instance published in Init; if Init never ran, st is still null here.
      PublicInterface.Revoke<IStringTranslator>(st);
      return Error.Ok;
    }

    /// <summary>
    /// These names must match the keys other components publish and look up.
    /// </summary>
    private static string[] dependon = new string[] { "ISkin" };
    private static string[] publish = new string[] { "IStringTranslator" };

    private StringTranslator st;
  }
}
