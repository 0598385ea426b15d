using System.Windows;
using Braveren.AppFramework;

namespace RTStrings {
  /// <summary>
  /// Translates through the string resources that RTStrings merged into the application.
  /// </summary>
  public class StringTranslator: IStringTranslator {
    // A text without a string under keyPrefix + text comes back as it is.
    public string Translate (string text, string keyPrefix) {
      string translated = Application.Current.TryFindResource(keyPrefix + text) as string;
      return translated ?? text;
    }

    public string Translate (string text) {
      return Translate(text, string.Empty);
    }
  }
}
