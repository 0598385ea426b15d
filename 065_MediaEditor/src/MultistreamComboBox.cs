/*
 * Extends the enum combo box with three bindable dependency properties: a caption text, a video
 * check flag and a command for the check action.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using ICommand = System.Windows.Input.ICommand;


namespace MediaEditor
{
    public class MultistreamComboBox : BraverenComboBoxEnum
    {
        /// <summary>
        /// Caption defaults to an empty string for every instance.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(MultistreamComboBox), new UIPropertyMetadata(String.Empty));

        public string Caption
        {
            get
            {
                return (string)GetValue(CaptionProperty);
            }
            set
            {
                SetValue(CaptionProperty, value);
            }
        }

        /// <summary>
        /// Registered under the name 'bVideoChecked' so it matches the CLR wrapper below; its
        /// default is true, meaning checked until a binding or setter changes it.
        /// </summary>
        public static readonly DependencyProperty VideoChackedProperty = DependencyProperty.Register("bVideoChecked", typeof(bool), typeof(MultistreamComboBox), new UIPropertyMetadata(true));

        public bool bVideoChecked
        {
            get
            {
                return (bool)GetValue(VideoChackedProperty);
            }
            set
            {
                SetValue(VideoChackedProperty, value);
            }
        }

        /// <summary>
        /// The command defaults to null, and nothing in this class executes it.
        /// </summary>
        public static readonly DependencyProperty ChenkCommandProperty = DependencyProperty.Register("CheckCommand", typeof(ICommand), typeof(MultistreamComboBox), new UIPropertyMetadata(null));
        public ICommand CheckCommand
        {
            get
            {
                return (ICommand)GetValue(ChenkCommandProperty);
            }
            set
            {
                SetValue(ChenkCommandProperty, value);
            }
        }

    }
}
