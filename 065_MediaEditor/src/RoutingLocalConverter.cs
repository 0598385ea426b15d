/*
 * Two WPF value converters for the media editor views. RoutingLocalConverter turns a collection of
 * Routings values into display strings built from translated resource keys, and
 * MediaEditorCommandToIconConverter maps a command's registered digit shortcut key to a number
 * icon geometry from the application resources.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Data;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace MediaEditor
{
    [ValueConversion(typeof(String), typeof(String))]
    public class RoutingLocalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Input that is null or not a Routings collection yields an empty list rather than
            // null.
            ICollection<Routings> routings = value as ICollection<Routings>;
            List<String> converted = new List<string>();
            string keycategory = parameter as string;
            if (routings != null)
            {
                foreach (Routings routing in routings)
                {
                    // Each entry is a translated category prefix chosen by the converter
                    // parameter, then one space, then the translated routing name; for parameter P
                    // and routing R the keys are 'MediaEditor_P' and 'MediaEditor.Routings.R'.
                    String converRouting = StringTranslator.GetString("MediaEditor_" + keycategory) + " " + StringTranslator.GetString("MediaEditor.Routings." + routing.ToString());
                    converted.Add(converRouting);
                }
            }
            return converted;
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // No text is parsed back: the value is returned only if it already is a Routings
            // collection, otherwise null.
            ICollection<Routings> routings = value as ICollection<Routings>;
            return routings;
        }
    }


    [ValueConversion(typeof(RemoteModelCommand), typeof(System.Windows.Media.Geometry))]
    public class MediaEditorCommandToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects a RemoteModelCommand or null; null leaves the target unchanged via
            // Binding.DoNothing.
            RemoteModelCommand cmd = (RemoteModelCommand)value;
            if (cmd == null)
                return Binding.DoNothing;

            // The shortcut is looked up in the default context only; a command without a gesture
            // there gets no icon.
            ContextGesture cg = CommandRegistry.GetContextGesture(cmd.RemoteCommandName, CommandRegistry.DefaultContext);
            if (cg == null)
                return Binding.DoNothing;

            // Only the top-row digit keys 1 to 9 have icons; key D3, for example, picks the
            // 'SkinToolNumber3Geometry' resource.
            switch (cg.Key)
            {
                case System.Windows.Input.Key.D1:
                    return System.Windows.Application.Current.Resources["SkinToolNumber1Geometry"];
                case System.Windows.Input.Key.D2:
                    return System.Windows.Application.Current.Resources["SkinToolNumber2Geometry"];
                case System.Windows.Input.Key.D3:
                    return System.Windows.Application.Current.Resources["SkinToolNumber3Geometry"];
                case System.Windows.Input.Key.D4:
                    return System.Windows.Application.Current.Resources["SkinToolNumber4Geometry"];
                case System.Windows.Input.Key.D5:
                    return System.Windows.Application.Current.Resources["SkinToolNumber5Geometry"];
                case System.Windows.Input.Key.D6:
                    return System.Windows.Application.Current.Resources["SkinToolNumber6Geometry"];
                case System.Windows.Input.Key.D7:
                    return System.Windows.Application.Current.Resources["SkinToolNumber7Geometry"];
                case System.Windows.Input.Key.D8:
                    return System.Windows.Application.Current.Resources["SkinToolNumber8Geometry"];
                case System.Windows.Input.Key.D9:
                    return System.Windows.Application.Current.Resources["SkinToolNumber9Geometry"];
            }

            // Any other key, such as a letter or a numpad digit, leaves the binding target
            // unchanged.
            return Binding.DoNothing;
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: converting back never updates the source.
            return Binding.DoNothing;
        }
    }
}
