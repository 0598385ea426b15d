using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using Braveren.AppFramework.WPF;

using Braveren.RenroTia.Api;

using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Interaction logic for FilterBarControl.xaml
    /// </summary>
    public partial class FilterBarControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public string FilterText
        {
            get
            {
                return _filterText;
            }
            set
            {
                // Listeners are notified only on a real change.
                if (_filterText != value)
                {
                    _filterText = value;
                    NotifyPropertyChanged("FilterText");
                }
            }
        }

        public int RatingValue
        {
            get
            {
                return _ratingValue;
            }
            set
            {
                if(_ratingValue != value)
                {
                    _ratingValue = value;
                    NotifyPropertyChanged("RatingValue");
                    // StringRatingValue is derived from the rating, so its binding is notified
                    // too.
                    NotifyPropertyChanged("StringRatingValue");
                }
                
            }
        }

        public bool UserRatingActive
        {
            get
            {
                return _userRatingActive;
            }
            set
            {
                if(_userRatingActive != value)
                {
                    _userRatingActive = value;
                    NotifyPropertyChanged("UserRatingActive");
                }
            }
        }

        public string StringRatingValue
        {
            get
            {
                // A rating of 0, or of 5 and above, gives empty text.
                if (_ratingValue > 0 && _ratingValue < 5 )
                    return string.Format("({0} {1})", _ratingValue.ToString(), StringTranslator.GetString("suffixRating"));
                else
                    return "";
            }
        }

        #region Methods: Construction
        public FilterBarControl()
        {
            InitializeComponent();

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }
        #endregion

        #region Methods: Event Handling
        /// <summary>
        /// Initialize when our window is ready to get these events.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Marks an update as running. UpdateFromFilterState clears the flag, so later filter
            // changes can queue their own update.
            _filterChangePending = true;
            UpdateFromFilterState();

            RichLibraryModel richLibraryModel = this.DataContext as RichLibraryModel;
            // Loaded can fire again after Unloaded, and each pair subscribes and unsubscribes
            // once. DataContext must be a RichLibraryModel here, or this throws.
            richLibraryModel.LibraryModel.CurrentViewFilter.PropertyChanged += new PropertyChangedEventHandler(OnFilterChanged);
        }

        /// <summary>
        /// Stop listening to changes of the filter state.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            RichLibraryModel richLibraryModel = this.DataContext as RichLibraryModel;
            // A new delegate still removes the handler, because delegates compare equal by target
            // and method.
            richLibraryModel.LibraryModel.CurrentViewFilter.PropertyChanged -= new PropertyChangedEventHandler(OnFilterChanged);
        }

        /// <summary>
        /// The filter state object has changed, delay to a batch UI update.
        /// </summary>
        private void OnFilterChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_filterChangePending)
            {
                _filterChangePending = true;
                // Many filter properties can change in one pass. Only the first change queues an
                // update, so the bar is rebuilt once after the batch. The flag is cleared when
                // that update runs.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(UpdateFromFilterState));
            }
        }

        /// <summary>
        /// The xxBinModel has determined that a change is needed to the 
        /// filter control. We may need to show or hide based on whether 
        /// filtering is now in place.
        /// 
        /// This control doesn't animate its opening if the grid is hidden, 
        /// as this is done primarily for setting the initial state and 
        /// the control starts off collapsed.
        /// </summary>
        private void UpdateFromFilterState()
        {
            _filterChangePending = false;

            RichLibraryModel richLibraryModel = this.DataContext as RichLibraryModel;
            // While the model is initializing, the bar snaps to its state instead of animating.
            bool animate = !richLibraryModel.IsInitializing;

            if (richLibraryModel.HasActiveFilters)
            {
                SetFilterText(richLibraryModel.LibraryModel.CurrentViewFilter);
                // Open and close run only when the state changes, so repeated updates do not
                // restart a storyboard. The text above is still refreshed every time.
                if (!_isOpen)
                {
                    if (animate)
                        AnimateOpen();
                    else
                        SetOpen();
                }
            }
            else
            {
                if (_isOpen)
                {
                    if (animate)
                        AnimateClose();
                    else
                        SetClosed();
                }
            }
        }

        /// <summary>
        /// Git some UI text set and possibly display if we find this
        /// is a search to do with s3d settings. 
        /// 
        /// Need to test the conjunction type (bool) of the search pattern
        /// to get the grammar correct for multiple search terms.
        /// </summary>
        /// <param name="filter"></param>
        private void SetFilterText(IAssetFilter filter)
        {
            // A scene view replaces all other filter text and hides the rating and 3D parts. If
            // the master record is not found, FilterText keeps its earlier value.
            if (filter.ScenesViewMasterRecordId != DbRecord.InvalidId)
            {
                RichLibraryModel richLibraryModel = this.DataContext as RichLibraryModel;

                IDbObject masterFormat = richLibraryModel.LibraryModel.GetDbObject(filter.ScenesViewMasterRecordId);
                if (masterFormat != null)
                {
                    FilterText = String.Format(StringTranslator.GetString("FilterBarControl.filterByScenesString"), masterFormat.Record.DisplayName);
                }

                UserRatingActive = false;
                filterByText.Visibility = Visibility.Collapsed;
                s3DTextBlock.Visibility = Visibility.Collapsed;
                return;
            }

            filterByText.Visibility = Visibility.Visible;
            List<string> filterStrings = new List<string>();
            if (filter.HasNamedPatterns("tags:"))
            {
                List<string> tagList = new List<string>();

                foreach (string patt in filter.GetNamedPatterns("tags:"))
                {
                    //this pattern actually means NONE, as in "not any"
                    if (patt == "not tag:*")
                    {
                        tagList.Add(StringTranslator.GetString("FilterBarControl.filterByTagsNotTaggedString"));
                        continue;        //most common method seems to be "not foo", no qualifier in front, but allow it anyways
                    }

                    if (patt.StartsWith("not "))
                    {
                        string negTag = String.Format(StringTranslator.GetString("FilterBarControl.filterByTagsNotThisTagString"), 
                                                      AssetFilter.ExtractExactPattern(SearchQualifierFlags.Tag, patt.Substring(4)));
                        tagList.Add(negTag);
                    }
                    else
                    {
                        tagList.Add(AssetFilter.ExtractExactPattern(SearchQualifierFlags.Tag, patt));
                    }
                }

                filterStrings.Add(StringTranslator.GetString("FilterBarControl.filterByTagsString") + " " + String.Join(", ", tagList.ToArray()));
            }

            if (!string.IsNullOrEmpty(filter.SearchPattern))
            {
                // Trailing spaces are trimmed so that "cat " counts as one keyword, while "cat
                // dog" takes the AND or OR wording.
                string searchString = filter.SearchPattern.TrimEnd(' ');
                if (!searchString.Contains(' '))
                {   // there is only one valid keyword in the search string, don't need all the junk about AND and OR!
                    filterStrings.Add(String.Format(StringTranslator.GetString("FilterBarControl.filterBySearchOneKeywordString"), searchString));
                }
                else if (filter.SearchPatternFlags == BoolConjunction.AND)
                {   // must have ALL the listed words to be in the search
                    filterStrings.Add(String.Format(StringTranslator.GetString("FilterBarControl.filterBySearchAndString"), searchString));
                }
                else
                {   // must have ANY of the listed words to show up in a search
                    filterStrings.Add(String.Format(StringTranslator.GetString("FilterBarControl.filterBySearchOrString"), searchString));
                }
            }

            // Check for rating filters
            if (filter.Rating > 0 && filter.IsRatingModifiable)
            {
                UserRatingActive = true;
                RatingValue = filter.Rating;
            }
            else
            {
                UserRatingActive = false;
            }

            // Check for s3d filters
            if (!filter.IsS3DContent)
            {
                s3DTextBlock.Visibility = Visibility.Collapsed;
            }
            else
            {
                s3DTextBlock.Visibility = Visibility.Visible;
                // The parts appear in the order rating, 3D, then FilterText. A separator goes
                // before the 3D text only when rating text precedes it.
                s3DTextBlock.Text = UserRatingActive ? ";   " : String.Empty;
                s3DTextBlock.Text += StringTranslator.GetString("FilterBarControl.filterBy3DString");
            }


            // A separator is needed only when rating or 3D text precedes this text. With a rating,
            // 3D and a tag filter, the line reads rating, separator, 3D, separator, tags.
            FilterText = ((UserRatingActive || filter.IsS3DContent) && filterStrings.Count > 0) ? ";   " : "";
            FilterText += String.Join(";   ", filterStrings.ToArray()); 
        }

        private void OnClearFiltersButtonClicked(object sender, RoutedEventArgs e)
        {
            RichLibraryModel richLibraryModel = this.DataContext as RichLibraryModel;

            // In a scene view the first click only leaves that view. The other filters stay until
            // a later click resets them.
            if (richLibraryModel.LibraryModel.IsScenesViewActive)
            {
                richLibraryModel.LibraryModel.IsScenesViewActive = false;
            }
            else
            {
                richLibraryModel.ResetFilters();
            }
        }
        #endregion

        #region Methods: Implementation
        private void SetOpen()
        {
            // FindResource throws if the key is missing, and the cast requires the resource to be
            // a double.
            double height = (double)FindResource( "Skin02_Browser_FilterBarHeight");
            // Height is set through a zero-length animation, because a Height held by an earlier
            // animation takes precedence over a local value.
            BeginAnimation(HeightProperty, new DoubleAnimation(height, _zeroDuration));

            _isOpen = true;
        }

        private void SetClosed()
        {
            BeginAnimation(HeightProperty, new DoubleAnimation(0, _zeroDuration));
            _isOpen = false;
        }

        private void AnimateOpen()
        {
            Storyboard storyboard = FindResource("Skin02_Browser_FilterBarOpenStoryboard") as Storyboard;
            storyboard.Begin(this);
            // _isOpen flips when the storyboard starts, not when it completes, so a change during
            // the animation is judged against the target state.
            _isOpen = true;
        }

        private void AnimateClose()
        {
            Storyboard storyboard = FindResource("Skin02_Browser_FilterBarCloseStoryboard") as Storyboard;
            storyboard.Begin(this);
            _isOpen = false;
        }
        #endregion

        #region Data
        /// <summary>
        /// A zero duration makes an animation apply its value at once.
        /// </summary>
        static Duration _zeroDuration = new Duration(new TimeSpan(0));

        private bool _userRatingActive;
        private string _filterText;
        private int _ratingValue;

        bool      _isOpen              = false;
        bool      _filterChangePending = false;
        #endregion
    }
}
