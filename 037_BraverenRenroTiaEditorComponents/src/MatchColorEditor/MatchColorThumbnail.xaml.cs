/*
 * Lets a thumbnail mark its clip as the reference or the target. It does this by calling the bound
 * input's SetAsReferenceOrTarget, chosen by the clicked button's name.
 */
using Braveren.AppFramework.WPF;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents.MatchColorEditor
{
    /// <summary>
    /// Interaction logic for MatchColorThumbnail.xaml
    /// </summary>
    public partial class MatchColorThumbnail : UserControl
    {
        public MatchColorThumbnail()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A sender that is not a StateButton, a DataContext that is not an InputValueProperty, or
        /// a button with another name does nothing.
        /// </summary>
        void Button_Click(object sender, RoutedEventArgs e)
        {
            StateButton stateBtn = sender as StateButton;
            if (stateBtn == null)
                return;
           
            if (!(DataContext is InputValueProperty))
                return;
            InputValueProperty property = DataContext as InputValueProperty;
            if (stateBtn.Name.Equals("ReferenceBtn"))
            {
                // The argument is true for the reference button and false for the target button.
                property.SetAsReferenceOrTarget(true);
            }
            else if(stateBtn.Name.Equals("TargetBtn"))
            {
                property.SetAsReferenceOrTarget(false);
            }

        }
    }
}
