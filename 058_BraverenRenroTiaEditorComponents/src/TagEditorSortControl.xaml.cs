/*
 * Presents a sort-order combo box for the tag editor's tag list and keeps it in step with the
 * model. On load it fills the combo with an alphabetical entry, adds a relevance entry when
 * HasElastic is set, selects the index matching the model's ActiveSortOrder, subscribes to the
 * model and applies the initial sort. Sorting works on the default collection view of the model's
 * Tags, so every control bound to that collection sees the same ordering. Combo selection calls
 * SortView, which writes ActiveSortOrder back, and a PropertyChanged for that property moves the
 * combo index; unloading removes the model subscriptions.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetDb;
using System.ComponentModel;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public partial class TagEditorSortControl : UserControl
    {
        /// <summary>
        /// Only read when the combo is filled on load, so HasElastic has to be set before then;
        /// changing it afterwards does not add or remove the relevance entry.
        /// </summary>
        private bool _hasElastic = false;
        /// <summary>
        /// Yields null when DataContext is not a TagEditorModel, which the load and selection
        /// handlers check for.
        /// </summary>
        private TagEditorModel TagEditorModel
        {
            get { return DataContext as TagEditorModel; }
        }

        public bool HasElastic
        {
            get { return _hasElastic; }
            set { _hasElastic = value; }
        }

        public TagEditorSortControl()
        {
            InitializeComponent();
        }

        private void OnComboBoxLoaded(object sender, RoutedEventArgs e)
        {
            // Nothing is filled or subscribed until the control's arrange pass is valid.
            if (!IsArrangeValid)
                return;

            // Clearing first keeps a repeated Loaded event from adding the same entries twice.
            sortCombo.Items.Clear();
            sortCombo.Items.Add(StringTranslator.GetString("tagEditorSortOptionAbcString"));

            if (HasElastic)
            {
                sortCombo.Items.Add(StringTranslator.GetString("tagEditorSortOptionRelevanceString"));
            }
 
            if (TagEditorModel != null)
            {
                // The cast uses the enum value as the item index, so TagListSortOrder values must
                // match the order items are added: Abc first at 0, then the relevance entry for
                // Elastic.
                sortCombo.SelectedIndex = (int)TagEditorModel.ActiveSortOrder;
                TagEditorModel.PropertyChanged += OnTagEditorModelPropertyChanged;
                TagEditorModel.TagCountsUpdated += OnTagEditorModelTagCountsUpdated;

                // apply initial sort
                SortView(TagEditorModel.ActiveSortOrder);
            }
        }

        private void OnComboBoxUnloaded(object sender, RoutedEventArgs e)
        {
            if (TagEditorModel != null)
            {
                TagEditorModel.PropertyChanged -= OnTagEditorModelPropertyChanged;
                TagEditorModel.TagCountsUpdated -= OnTagEditorModelTagCountsUpdated;
            }
        }

        private void OnTagEditorModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActiveSortOrder")
            {
                sortCombo.SelectedIndex = (int)TagEditorModel.ActiveSortOrder;
            }
        }

        private void OnTagEditorModelTagCountsUpdated(object sender, EventArgs e)
        {
            // Alphabetical order depends only on labels, so new counts only need a re-sort when
            // sorting by MatchingCount.
            if (TagEditorModel.ActiveSortOrder != TagListSortOrder.Abc)
            {
                SortView(TagEditorModel.ActiveSortOrder);
            }
        }

        public void InitCustomSort()
        {
            TagListSortOrder sortOrder = TagEditorModel.ActiveSortOrder;
        }


        private void SortView(TagListSortOrder order)
        {
            // Clearing the default view's descriptions replaces whatever sort was applied to the
            // same Tags collection before.
            ICollectionView sortedView = CollectionViewSource.GetDefaultView(TagEditorModel.Tags);
            sortedView.SortDescriptions.Clear();
            switch (order)
            {
                case TagListSortOrder.Abc:
                    {
                        sortedView.SortDescriptions.Add(new SortDescription("Label", ListSortDirection.Ascending));
                    }
                    break;

                case TagListSortOrder.Elastic:
                    {
                        // Highest MatchingCount first, ties broken by Label: tags "b" 3, "a" 3,
                        // "c" 5 show as c, a, b.
                        sortedView.SortDescriptions.Add(new SortDescription("MatchingCount", ListSortDirection.Descending));
                        sortedView.SortDescriptions.Add(new SortDescription("Label", ListSortDirection.Ascending));
                    }
                    break;
            }
            // Refresh re-applies the new descriptions to the items already in the view.
            sortedView.Refresh();
 
            // Stores the applied order on the model, where the load and count-update handlers read
            // it back.
            TagEditorModel.ActiveSortOrder = order;
         }

        private void OnSortSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (TagEditorModel == null)
                return;  // in design mode

            // Any other index, such as -1 after Items.Clear, matches no case and leaves the sort
            // unchanged.
            switch (sortCombo.SelectedIndex)
            {
                case (int)TagListSortOrder.Abc:
                    {
                        SortView(TagListSortOrder.Abc);
                    }
                    break;

                case (int)TagListSortOrder.Elastic:
                    {
                        SortView(TagListSortOrder.Elastic);
                    }
                    break;

            }
        }

        private void InitCustomSortFromCurrentSort()
        {
            int tagPosition = 0;

            // Initialize the custom sort positions to be the sequential values,
            // starting from the current sort of the view
            ICollectionView sortedView = CollectionViewSource.GetDefaultView(TagEditorModel.Tags);
            // Positions follow the view's current order: a view showing c, a, b gives them 0, 1,
            // 2.
            foreach (Tag tag in sortedView)
            {
                tag.CustomSortPosition = tagPosition++;
            }
            // Marks on the model that the positions just written exist.
            TagEditorModel.HasCustomTagSortPositions = true;
        }

        private void ApplySortByPropertyName(string sortPropertyName)
        {
        }
    }
}
