/*
 * Turns a left click on one motion item into a new list of selected indexes on the enclosing
 * TitleMotionSelectorStackPanel. The item's own Index is offset by the StartIndex of the enclosing
 * TitleMotionSelectorWrapPanel, so stored selections are absolute positions rather than positions
 * within the shown page. Shift extends a run from the last selected index, Ctrl toggles one index,
 * and a plain click replaces the selection. Each path builds a fresh list and assigns it, which
 * raises the property change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Interaction logic for TitleMotionSelectorControl.xaml
    /// </summary>
    public partial class TitleMotionSelectorControl : ItemsPanelControl
    {
        public TitleMotionSelectorControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Null-aware, order-sensitive equality: two nulls match, a single null does not, and lists
        /// holding the same numbers in a different order count as different.
        /// </summary>
        private bool CompareList(List<int> first, List<int> second)
        {
            if (first == null && second == null)
            {
                return true;
            }
            else if (first == null)
            {
                return false;
            }
            else if (second == null)
            {
                return false;
            }
            else if (first.Count != second.Count)
            {
                return false;
            }
            else
            {
                for (int i = 0; i < first.Count; i++)
                {
                    if (first[i] != second[i])
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The click is ignored unless both ancestors are found and the data context is a
            // TitleMotionSelectorItem.
            TitleMotionSelectorWrapPanel panel = this.FindParent<TitleMotionSelectorWrapPanel>();
            TitleMotionSelectorStackPanel selector = this.FindParent<TitleMotionSelectorStackPanel>();
            if (panel != null && selector != null && this.DataContext is TitleMotionSelectorItem)
            {
                bool IsControlDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
                bool IsShiftDown = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
                int selectedIndex = (this.DataContext as TitleMotionSelectorItem).Index;
                // The absolute index is the item's Index plus StartIndex; e.g. item 2 on a page
                // starting at 10 is index 12.
                int startIndex = panel.StartIndex;

                // Shift is checked before Ctrl, so holding both behaves as a Shift click.
                if (IsShiftDown)
                {
                    List<int> selectedIndexes = new List<int>();
                    if (selector.SelectedIndexs != null && selector.SelectedIndexs.Count != 0)
                    {
                        // The anchor is the last entry in the list, which is the most recently
                        // added index and not necessarily the smallest or largest.
                        int LastMemberOfCurrentListOfSelectedItems = selector.SelectedIndexs[selector.SelectedIndexs.Count-1];
                        // The step is +1 or -1 toward the clicked index, or 0 when the anchor
                        // itself was clicked.
                        int SlicedDirection = Math.Sign(selectedIndex + startIndex - LastMemberOfCurrentListOfSelectedItems);
                        selectedIndexes.AddRange(selector.SelectedIndexs);

                        int IndexMemberInSelectedItems = LastMemberOfCurrentListOfSelectedItems;
                        // Steps one index at a time from the anchor to the clicked index, adding
                        // each index not already present. For example, anchor 12 and a click on 15
                        // add 13, 14 and 15, and 15 then becomes the next anchor. With a zero step
                        // the loop runs once, adds nothing and stops.
                        do
                        {
                            IndexMemberInSelectedItems += SlicedDirection;
                            if (!selectedIndexes.Contains(IndexMemberInSelectedItems))
                            {
                                selectedIndexes.Add(IndexMemberInSelectedItems);
                            }

                        } while (IndexMemberInSelectedItems != (selectedIndex + startIndex));
                    }
                    else
                    {
                        selectedIndexes.Add(selectedIndex + startIndex);
                    }

                    selector.SelectedIndexs = selectedIndexes;
                }
                else if (IsControlDown)
                {
                    // Ctrl toggles membership. An absent index is appended, which also makes it
                    // the anchor for a later Shift click; a present index is removed.
                    List<int> selectedIndexes = new List<int>();
                    if (selector.SelectedIndexs != null && selector.SelectedIndexs.Count != 0)
                    {
                        selectedIndexes.AddRange(selector.SelectedIndexs);
                        if (!selectedIndexes.Contains(selectedIndex + startIndex))
                        {
                            selectedIndexes.Add(selectedIndex + startIndex);
                        }
                        else
                        {
                            selectedIndexes.Remove(selectedIndex + startIndex);
                        }
                    }
                    else
                    {
                        selectedIndexes.Add(selectedIndex + startIndex);
                    }

                    // Removing the only selected index leaves an empty list, not null.
                    selector.SelectedIndexs = selectedIndexes;
                }
                else
                {
                    List<int> selectedIndexes = new List<int>();
                    selectedIndexes.Add(selectedIndex + startIndex);
                    // A plain click on the single index that is already selected skips the
                    // assignment, so no change is raised for an equal list.
                    if (!CompareList(selector.SelectedIndexs, selectedIndexes))
                    {
                        selector.SelectedIndexs = selectedIndexes;
                    }
                }
            }
        }
    }
}
