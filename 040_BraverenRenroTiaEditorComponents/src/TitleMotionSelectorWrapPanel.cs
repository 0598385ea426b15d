/*
 * Turns one piece of title text into a row of selectable controls, each bound to an item object
 * whose IsSelected comes from a shared list of global indices. PanelChildren builds the items for
 * the current SelectType, and RefreshVisualCore reconciles them with the existing children,
 * updating reused controls' data in place so bindings see property changes. StartIndex shifts
 * every local index into the global numbering before the selection test, and ChildCount reports
 * how many global indices this panel uses so a parent can compute the next panel's offset.
 * Changing Text, SelectType, SelectedIndexs or StartIndex triggers a full rebuild.
 */
using Braveren.TaltaNia;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public class TitleMotionSelectorWrapPanel : WrapPanel
    {

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TitleMotionSelectorWrapPanel), new PropertyMetadata(new PropertyChangedCallback(OnTextChanged)));

        public Motion3DSelectType SelectType
        {
            get => (Motion3DSelectType)GetValue(SelectTypeProperty);
            set => SetValue(SelectTypeProperty, value);
        }
        public static readonly DependencyProperty SelectTypeProperty = DependencyProperty.Register("SelectType", typeof(Motion3DSelectType), typeof(TitleMotionSelectorWrapPanel), new PropertyMetadata(Motion3DSelectType.Character, new PropertyChangedCallback(OnSelectTypeChanged)));

        public List<int> SelectedIndexs
        {
            get => (List<int>)GetValue(SelectedIndexsProperty);
            set => SetValue(SelectedIndexsProperty, value);
        }
        public static readonly DependencyProperty SelectedIndexsProperty = DependencyProperty.Register("SelectedIndexs", typeof(List<int>), typeof(TitleMotionSelectorWrapPanel), new PropertyMetadata(new List<int>(), new PropertyChangedCallback(OnSelectedIndexsChanged)));


        public static void OnSelectTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TitleMotionSelectorWrapPanel o)
            {
                o.RefreshVisualCore();
            }
        }
        public static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TitleMotionSelectorWrapPanel o)
            {
                o.RefreshVisualCore();
            }
        }
        public static void OnSelectedIndexsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TitleMotionSelectorWrapPanel o)
            {
                o.RefreshSelectIndexs();
            }
        }


        void RefreshSelectIndexs()
        {
            RefreshVisualCore();
        }

        /// <summary>
        /// Children are matched to items by position: the item at i updates control i if it exists,
        /// otherwise a new control is added with the item as its DataContext.
        /// </summary>
        void RefreshVisualCore()
        {
            var panels = PanelChildren;
            if (panels.Count == 0)
            {
                Children.Clear();
                return;
            }
            for (int i = 0; i < panels.Count; i++)
            {
                if (Children.Count > i)
                {
                    if (Children[i] is TitleMotionSelectorControl sp)
                    {
                        // Index is copied first so Compare inside Merge always matches, and Merge
                        // then copies the remaining fields; a changed Index is announced through
                        // its own setter.
                        var dc = sp.DataContext as TitleMotionSelectorItem;
                        dc.Index = panels[i].Index;
                        dc.Merge(panels[i]);
                    }
                }
                else
                {
                    TitleMotionSelectorControl sp = new TitleMotionSelectorControl();
                    sp.DataContext = panels[i];
                    Children.Add(sp);
                }
            }
            // Drops surplus controls from the end, for example when a shorter text yields fewer
            // items.
            while (Children.Count > panels.Count)
            {
                Children.RemoveAt(panels.Count);
            }
        }

        int _startIndex = 0;
        /// <summary>
        /// A plain property rather than a dependency property, so it cannot be a binding target;
        /// its setter refreshes directly and only when the value changes.
        /// </summary>
        public int StartIndex 
        {
            get => _startIndex;
            set
            {
                if (_startIndex != value)
                {
                    _startIndex = value;
                    RefreshSelectIndexs();
                }
            }
        }

        /// <summary>
        /// Returns a list of new items on each read, or an empty list when Text is empty or
        /// SelectedIndexs is null.
        /// </summary>
        public List<TitleMotionSelectorItem> PanelChildren
        {
            get
            {
                List<TitleMotionSelectorItem> cs = new List<TitleMotionSelectorItem>();
                if (Text == null || Text.Length == 0)
                    return cs;
                if (SelectedIndexs == null)
                    return cs;
                switch (this.SelectType)
                {
                    case Motion3DSelectType.Character:
                        {
                            // Single-character replacements keep the length, so each position in
                            // drawString is the same position in Text.
                            string drawString = Text.Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ');
                            bool spaceOnly = false;
                            int charIndex = 0;
                            for (charIndex = 0; charIndex < drawString.Length; charIndex++)
                            {
                                // Only the first space of a run is added; later spaces are
                                // skipped, but charIndex still advances, so indices stay tied to
                                // positions in Text. Example: "a  b" gives a at 0, one space at 1,
                                // b at 3.
                                if (drawString[charIndex] == ' ')
                                {
                                    if (spaceOnly)
                                        continue;
                                    else
                                        spaceOnly = true;
                                }
                                else
                                {
                                    spaceOnly = false;
                                }
                                // The selection test adds StartIndex to turn the local position
                                // into the global index used in SelectedIndexs.
                                cs.Add(new TitleMotionSelectorItem() 
                                { 
                                    Character = drawString[charIndex], 
                                    Index = charIndex, 
                                    IsSelected = SelectedIndexs.Contains(charIndex + StartIndex), 
                                    SelectType = Motion3DSelectType.Character 
                                });
                            }
                            // After the loop charIndex equals Text.Length, so a final space item
                            // takes that index and is never selected; for "a  b" it has Index 4.
                            cs.Add(new TitleMotionSelectorItem()
                            {
                                Character = ' ',
                                Index = charIndex,
                                IsSelected = false,
                                SelectType = Motion3DSelectType.Character
                            });
                        }
                        break;
                    case Motion3DSelectType.Word:
                        {
                            // RemoveEmptyEntries drops the empties that runs of separators would
                            // produce, so "a  b\r\nc" yields a, b, c at indices 0, 1, 2 before the
                            // StartIndex offset.
                            string[] strs = Text.Split(new string[] { "\r", "\n", "\r\n", " ", "\t" }, System.StringSplitOptions.RemoveEmptyEntries);
                            for (int i = 0; i < strs.Length; i++)
                            {
                                cs.Add(new TitleMotionSelectorItem() { StringValue = strs[i], Index = i, IsSelected = SelectedIndexs.Contains(i + StartIndex), SelectType = Motion3DSelectType.Word });
                            }
                        }
                        break;
                    case Motion3DSelectType.Line:
                        {
                            // "\r\n" comes first so the pair splits once; None keeps empty lines,
                            // which the item then collapses.
                            string[] strs = Text.Split(new string[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.None);
                            for (int i = 0; i < strs.Length; i++)
                            {
                                cs.Add(new TitleMotionSelectorItem() { StringValue = strs[i], Index = i, IsSelected = SelectedIndexs.Contains(i + StartIndex), SelectType = Motion3DSelectType.Line });
                            }
                        }
                        break;
                    case Motion3DSelectType.Layer:
                        // Layer mode yields one item for the whole text and tests index 0 without
                        // adding StartIndex.
                        cs.Add(new TitleMotionSelectorItem() { StringValue = Text, Index = 0, IsSelected = SelectedIndexs.Contains(0), SelectType = Motion3DSelectType.Layer });
                        break;
                }
                return cs;
            }

        }

        /// <summary>
        /// Reports how many global indices this panel consumes, following the same splitting rules
        /// as PanelChildren.
        /// </summary>
        public int ChildCount
        {
            get
            {
                int c = 0;
                if (Text == null || SelectedIndexs == null)
                    return c;
                switch (this.SelectType)
                {
                    case Motion3DSelectType.Character:
                        // Character mode counts every position plus the trailing slot, that is the
                        // highest item Index plus one, not the number of items built: "a  b" gives
                        // 5 although only 4 items exist.
                        return Text.Length + 1;
                    case Motion3DSelectType.Word:
                        {
                            string[] strs = Text.Split(new string[] { "\r", "\n", "\r\n", " ", "\t" }, System.StringSplitOptions.RemoveEmptyEntries);
                            return strs.Length;
                        }
                    case Motion3DSelectType.Line:
                        {
                            string[] strs = Text.Split(new string[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.None);
                            return strs.Length;
                        }
                    case Motion3DSelectType.Layer:
                        return 1;
                    default:
                        return c;
                }
            }
        }
    }
}
