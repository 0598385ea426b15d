/*
 * Code-behind for a search field that edits the search pattern of the MediaLibraryModel held in
 * DataContext and shows a popup of earlier patterns. Menu handlers insert keywords or qualifiers
 * at the caret, replace the pattern with a history entry, clear it, or switch the keyword
 * conjunction and refresh the view. Typing, clicking the field and losing focus drive the history:
 * the model's filtered history is recomputed, the popup opens only when it has entries, and a
 * non-empty pattern is stored when focus leaves. Window moves, resizes and layout passes nudge the
 * popup offset so it keeps its place.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Interaction logic for SearchBox.xaml
    /// </summary>
    internal partial class SearchBox : UserControl
    {
        MediaLibraryModel LibModel
        {
            get
            {
                return DataContext as MediaLibraryModel;
            }
        }

        public SearchBox()
        {
            InitializeComponent();
        }

        void OnAnyAllMenuOpened(object sender, RoutedEventArgs e)
        {
            // The check marks are synced with the model each time the menu opens; a value other
            // than Any or All leaves both as they were.
            switch (LibModel.SearchPatternKeywordConjunction)
            {
                case BoolConjunction.Any:
                    matchAnyMenuItem.IsChecked = true;
                    matchAllMenuItem.IsChecked = false;
                    break;
                case BoolConjunction.All:
                    matchAnyMenuItem.IsChecked = false;
                    matchAllMenuItem.IsChecked = true;
                    break;
            }
        }

        void OnMatchAnyWordsClicked(object sender, RoutedEventArgs e)
        {
            LibModel.SearchPatternKeywordConjunction = BoolConjunction.Any;
            this.UpdateView();
        }

        void OnMatchAllWordsClicked(object sender, RoutedEventArgs e)
        {
            LibModel.SearchPatternKeywordConjunction = BoolConjunction.All;
            this.UpdateView();
        }

        void OnKeywordItemClicked(object sender, RoutedEventArgs e)
        {
            var item = sender as MenuItem;

            Int32 caretIndex = searchBox.CaretIndex;
            // Splitting at the caret lets the keyword go in place. For example, text "catdog" with
            // caret 3 and header "red" gives before "cat", after "dog", newPattern " red ",
            // pattern "cat red dog" and caret 8, just past the inserted space.
            String before = searchBox.Text.Substring(0, searchBox.CaretIndex);
            String after = searchBox.Text.Substring(caretIndex);

            String newPattern = "";
            if (before.Length > 0 && !before.EndsWith(" "))
                newPattern = " ";
            newPattern += item.Header as String;
            if (after.Length > 0 && !after.StartsWith(" "))
                newPattern += " ";

            LibModel.CurrentViewFilter.SearchPattern = before + newPattern + after;
            searchBox.CaretIndex = caretIndex + newPattern.Length;
        }

        void OnQualifierItemClicked(object sender, RoutedEventArgs e)
        {
            var item = sender as MenuItem;

            Int32 caretIndex = searchBox.CaretIndex;
            String before = searchBox.Text.Substring(0, searchBox.CaretIndex);
            String after = searchBox.Text.Substring(caretIndex);

            String newPattern = "";
            // Unlike a keyword, a qualifier gets no trailing space and no leading space after a
            // colon, so the caret lands right after it, ready for a value to be typed.
            if (before.Length > 0 && !before.EndsWith(" ") && !before.EndsWith(":"))
                newPattern += " ";
            newPattern += item.Header as String;

            LibModel.CurrentViewFilter.SearchPattern = before + newPattern + after;
            searchBox.CaretIndex = caretIndex + newPattern.Length;
        }

        void OnHistoryItemClicked(object sender, RoutedEventArgs e)
        {
            var item = sender as MenuItem;

            LibModel.CurrentViewFilter.SearchPattern = item.Header as String;
            // The caret is placed after the whole text so typing continues at the end.
            searchBox.CaretIndex = searchBox.Text.Length;
        }

        void OnKillSearchTextButtonClicked(object sender, RoutedEventArgs e)
        {
            LibModel.CurrentViewFilter.SearchPattern = "";
        }

        MenuItem CreateMenuItem(String header, RoutedEventHandler handler)
        {
            MenuItem item = new MenuItem();
            item.Header = header;
            // A null handler gives a menu item with no click action.
            if (handler != null)
                item.Click += handler;
            return item;
        }



        void UpdateView()
        {
            if (LibModel != null)
            {
                LibModel.UpdateView(false);
            }
        }

        void HistoryListItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            searchPopup.IsOpen = false;
            if (LibModel != null)
            {
                LibModel.SelectSearchPatternFromHistory((sender as TextBlock).Text);
            }
        }
        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (LibModel != null)
            {
                lb_history.ItemsSource = LibModel.SearchHistoryFilter;
            }

            var win = Window.GetWindow(searchBoxGrid);
            if (win != null)
            {
                // A WPF popup does not follow its owner window by itself, so shifting its offset
                // by a tiny amount and back forces it to reposition on every move or resize.
                win.LocationChanged += (movedWindow, locationArgs) =>
                {
                    double x = searchPopup.HorizontalOffset;  searchPopup.HorizontalOffset = x + .001; searchPopup.HorizontalOffset = x;
                };
                win.SizeChanged += (resizedWindow, sizeArgs) =>
                {
                    double x = searchPopup.HorizontalOffset;  searchPopup.HorizontalOffset = x + .001; searchPopup.HorizontalOffset = x;
                };
            }
        }

        void searchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            searchPopup.IsOpen = false;
            // Empty text leaves the popup closed; otherwise it reopens only when the recomputed
            // history filter has matches.
            if (searchBox.Text.Length > 0)
            {
                LibModel.UpdataHistoryFilter();
                if (LibModel.SearchHistoryFilter.Count > 0)
                    searchPopup.IsOpen = true;
            }
        }

        void searchBoxGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            LibModel.UpdataHistoryFilter();
            if (LibModel.SearchHistoryFilter.Count > 0)
                searchPopup.IsOpen = true;
        }

        void OnSearchBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            searchPopup.IsOpen = false;
            // Only non-empty patterns are saved, so clearing the field and tabbing away adds
            // nothing to the history.
            if (LibModel != null)
                if (searchBox.Text.Length > 0)
                    LibModel.AddCurrentSearchPatternToHistory();
        }

        void searchBox_LayoutUpdated(object sender, EventArgs e)
        {
            //// "hack"
            double x = searchPopup.HorizontalOffset;
            // This is the same nudge used for window moves, applied after each layout pass of the
            // text box.
            searchPopup.HorizontalOffset = x + .001;
            searchPopup.HorizontalOffset = x;
        }

    }

}
