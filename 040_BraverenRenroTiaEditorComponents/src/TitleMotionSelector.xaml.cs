/*
 * A user control whose code-behind does nothing except expose three bindable properties: a text
 * value, a list of selected indexes and a motion select type. None of them has a default or a
 * change callback, so any reaction to them comes from bindings in the markup.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public partial class TitleMotionSelector : UserControl
    {
        public TitleMotionSelector()
        {
            this.InitializeComponent();
        }

        public static readonly DependencyProperty TextProperty
            = DependencyProperty.Register("Text",
                                          typeof(string),
                                          typeof(TitleMotionSelector));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Registered without a default, so the value is null until a list is assigned. Replacing
        /// the list object raises a property change; adding to the same list does not.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexsProperty
            = DependencyProperty.Register("SelectedIndexs",
                                          typeof(List<int>),
                                          typeof(TitleMotionSelector));

        public List<int> SelectedIndexs
        {
            get { return (List<int>)GetValue(SelectedIndexsProperty); }
            set { SetValue(SelectedIndexsProperty, value); }
        }

        public static readonly DependencyProperty SelectTypeProperty
            = DependencyProperty.Register("SelectType",
                                          typeof(Motion3DSelectType),
                                          typeof(TitleMotionSelector));

        public Motion3DSelectType SelectType
        {
            get { return (Motion3DSelectType)GetValue(SelectTypeProperty); }
            set { SetValue(SelectTypeProperty, value); }
        }
    }
}
