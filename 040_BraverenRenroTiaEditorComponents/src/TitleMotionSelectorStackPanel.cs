/*
 * Splits a title string into pieces and shows each piece as a child wrap panel. Any change to
 * Text, SelectType or SelectedIndexs runs one rebuild that reuses existing children by position,
 * pushes the current settings into each, adds missing ones and removes extras from the end.
 * Selection indices are global across the whole text: each child gets a StartIndex equal to the
 * sum of the ChildCount values of the children before it, so one SelectedIndexs list can mark
 * pieces on any line.
 */
using Braveren.TaltaNia;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public class TitleMotionSelectorStackPanel : StackPanel
    {

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TitleMotionSelectorStackPanel), new PropertyMetadata(new PropertyChangedCallback(OnTextChanged)));

        public Motion3DSelectType SelectType
        {
            get => (Motion3DSelectType)GetValue(SelectTypeProperty);
            set => SetValue(SelectTypeProperty, value);
        }
        public static readonly DependencyProperty SelectTypeProperty = DependencyProperty.Register("SelectType", typeof(Motion3DSelectType), typeof(TitleMotionSelectorStackPanel), new PropertyMetadata(new PropertyChangedCallback(OnSelectTypeChanged)));

        public List<int> SelectedIndexs
        {
            get => (List<int>)GetValue(SelectedIndexsProperty);
            set => SetValue(SelectedIndexsProperty, value);
        }
        /// <summary>
        /// The changed callback runs only when a different list object is assigned; adding to or
        /// removing from the current list in place raises nothing and leaves the display unchanged.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexsProperty = DependencyProperty.Register("SelectedIndexs", typeof(List<int>), typeof(TitleMotionSelectorStackPanel), new PropertyMetadata(new List<int>(), new PropertyChangedCallback(OnSelectedIndexsChanged)));


        public static void OnSelectTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TitleMotionSelectorStackPanel o)
            {
                o.RefreshVisualCore();
            }
        }
        public static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TitleMotionSelectorStackPanel o)
            {
                o.RefreshVisualCore();
            }
        }
        public static void OnSelectedIndexsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TitleMotionSelectorStackPanel o)
            {
                o.RefreshSelectIndexs();
            }
        }


        void RefreshSelectIndexs()
        {
            RefreshVisualCore();
        }

        /// <summary>
        /// Walks the pieces in order, carrying the running offset sindex into each child's
        /// StartIndex.
        /// </summary>
        void RefreshVisualCore()
        {
            var panels = PanelChildren;
            if (panels.Count == 0)
            {
                Children.Clear();
                return;
            }
            int sindex = 0;
            for (int i = 0; i < panels.Count; i++)
            {
                if (Children.Count > i)
                {
                    if (Children[i] is TitleMotionSelectorWrapPanel sp)
                    {
                        if (sp.SelectType != SelectType)
                        {
                            sp.SelectType = SelectType;
                        }
                        // List comparison is by reference, so a child already holding the same
                        // list object is not reassigned.
                        if (sp.SelectedIndexs != SelectedIndexs)
                        {
                            sp.SelectedIndexs = SelectedIndexs;
                        }
                        // StartIndex is set before Text, so a child whose offset and text both
                        // change refreshes twice; ChildCount is read only after Text, so the
                        // offset passed on reflects the new text.
                        if (sp.StartIndex != sindex)
                        {
                            sp.StartIndex = sindex;
                        }
                        if (sp.Text != panels[i])
                        {
                            sp.Text = panels[i];
                        }
                        // Example in Character mode: text "ab\ncd" gives lines "ab" and "cd" with
                        // ChildCount 3 each (length plus one), so the second child starts at 3 and
                        // global index 4 marks its 'd'.
                        sindex += sp.ChildCount;
                    }
                }
                else
                {
                    // A new child gets its settings before Text; until Text is set its piece list
                    // is empty, so only the final assignment builds its items.
                    TitleMotionSelectorWrapPanel sp = new TitleMotionSelectorWrapPanel();
                    sp.SelectType = this.SelectType;
                    sp.SelectedIndexs = this.SelectedIndexs;
                    sp.StartIndex = sindex;
                    sp.Text = panels[i];
                    Children.Add(sp);
                    sindex += sp.ChildCount;
                }
            }
            // Removes surplus children from the end so Children ends with exactly one entry per
            // piece.
            while (Children.Count > panels.Count)
            {
                Children.RemoveAt(panels.Count);
            }
        }
        /// <summary>
        /// Returns nothing when the text is empty or the selection list is null, which clears all
        /// children; an empty selection still shows every piece.
        /// </summary>
        List<string> PanelChildren 
        {
            get
            {
                List<string> cs = new List<string>();
                if (Text == null || Text.Length == 0)
                    return cs;
                if (SelectedIndexs == null)
                    return cs;
                switch (this.SelectType)
                {
                    case Motion3DSelectType.Character:
                    case Motion3DSelectType.Line:
                    case Motion3DSelectType.Word:
                        {
                            // Character, Word and Row all split into lines first; "\r\n" is
                            // listed first, so the pair ends one line.
                            string[] strs = Text.Split(new string[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.None);
                            for (int i = 0; i < strs.Length; i++)
                            {
                                cs.Add(strs[i]);
                            }
                        }
                        break;
                    // Layer mode keeps the whole text, line breaks included, as one piece with
                    // offset 0.
                    case Motion3DSelectType.Layer:
                        cs.Add(Text);
                        break;
                }
                return cs;
            }
        }
    }
}
