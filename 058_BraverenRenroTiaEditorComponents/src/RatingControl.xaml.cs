/*
 * Lets the rating filter mode be chosen through a routed command and shown as text. RatingControl
 * binds CmdSetRatingFilterMode to a handler that writes the command parameter into the rating mode
 * of the current view filter of the MediaLibraryModel in its DataContext, and does nothing when no
 * such model is set. RatingModeToStringConverter turns a RatingMode into a translated label taken
 * from a static dictionary.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Interaction logic for RatingControl.xaml
    /// </summary>
    internal partial class RatingControl : UserControl
    {
        public static RoutedCommand CmdSetRatingFilterMode = new RoutedCommand();

        MediaLibraryModel LibModel
        {
            get
            {
                return DataContext as MediaLibraryModel;
            }
        }

        public RatingControl()
        {
            InitializeComponent();
            // Because the binding sits on the control itself, the command reaches this handler
            // when it is invoked from the control or any element inside it.
            CommandBindings.Add(new CommandBinding(
                CmdSetRatingFilterMode,
                ExecuteSetRatingFilterMode));
        }


        void ExecuteSetRatingFilterMode(object sender, ExecutedRoutedEventArgs e)
        {
            MediaLibraryModel libModel = this.LibModel;
            if (libModel != null)
            {
                // The parameter must be a boxed RatingMode; any other type makes this cast throw.
                libModel.CurrentViewFilter.RatingMode = (RatingMode)e.Parameter;
            }
        }
    }

    [ValueConversion(typeof(RatingMode), typeof(String))]
    public class RatingModeToStringConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            String result = null;
            // A mode missing from the dictionary leaves result null, so the converter returns null
            // rather than throwing.
            NameDictionary.TryGetValue((RatingMode)value, out result);

            return result;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }

        static private Dictionary<RatingMode, string> s_Dict;
        static private Dictionary<RatingMode, string> NameDictionary
        {
            get
            {
                // The translated strings are read once, on the first conversion, and reused
                // afterwards.
                if (s_Dict == null)
                {
                    s_Dict = new Dictionary<RatingMode, string>();
                    s_Dict.Add(RatingMode.Minimum, AppFramework.WPF.StringTranslator.GetString("RatingMode.LessOrEqual"));
                    s_Dict.Add(RatingMode.Equals, AppFramework.WPF.StringTranslator.GetString("RatingMode.Equal"));
                    s_Dict.Add(RatingMode.Maximum, AppFramework.WPF.StringTranslator.GetString("RatingMode.GreaterOrEqual"));
                }
                return s_Dict;
            }
        }
    }
}
