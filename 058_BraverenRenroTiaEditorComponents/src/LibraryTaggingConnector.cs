/*
 * Keeps a tag editor model and a media library model in step in both directions. Tag filter
 * selections and the filter mode become "tags:" named patterns on the library's current view
 * filter. Tag patterns set elsewhere are parsed back into the editor's filter selection and check
 * mode, and two flags stop each direction from echoing into the other. The editor's tag selection,
 * add and delete commands add or remove tags on library items. Library hover, selection, view and
 * record changes feed the editor's highlights and its selected and filtered objects. Call Shutdown
 * to detach every handler the constructor attaches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;

using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetDb;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	/// <summary>
	/// the first library tagging connector creates associations between the
	/// model-derived tagging editor model and the library model
	/// </summary>
	public class LibraryTaggingConnector
	{
		Braveren.RenroTia.Api.IMediaLibraryModel _libraryModel;
		TagEditorModel _tagEditorModel;

		/// <summary>
		/// Set while this connector writes the tag filter into the library view filter, so
		/// OnLibraryViewFilterChanged does not parse that same change back into the editor.
		/// </summary>
		private bool _inUpdateFromTagEditor;
		/// <summary>
		/// Set while UpdateTaggingModelFromFilter rebuilds the editor's filter selection, so
		/// OnTagFilterSelectionChanged does not write those selection changes back into the view
		/// filter.
		/// </summary>
		private bool _inUpdateFromFilter;

		/// <summary>
		/// When null or empty, hover highlighting uses a record's plain tags; otherwise it uses
		/// only the record's system tags of this class.
		/// </summary>
		private string _systemTagClassId;

		/// <summary>
		/// Created on the first hover change; it delays tag highlighting by 250 ms and stops itself
		/// after one tick.
		/// </summary>
		DispatcherTimer _highlightTimer;
		/// <summary>
		/// May be null, in which case hover match simulation is skipped.
		/// </summary>
		IAssetDbQuery _assetDbQuery;

		public LibraryTaggingConnector(
			TagEditorModel taggingModel,
			Braveren.RenroTia.Api.IMediaLibraryModel libModel, 
			string sysTagClassId)
		{
			_tagEditorModel = taggingModel;
			_libraryModel	= libModel;
			_systemTagClassId	= sysTagClassId;
			
			// The editor is given the library's current view filter object before Initialize runs.
			_tagEditorModel.Filter = _libraryModel.CurrentViewFilter;
			_tagEditorModel.Initialize();
			_tagEditorModel.PropertyChanged	 += OnTagEditorPropertyChanged;
			_tagEditorModel.AddTagExecuted   += OnAddTagExecuted;
			_tagEditorModel.DeleteTagsExecuted	+= OnRemoveTagExecuted;

			_tagEditorModel.ManagerSelectionModel.SelectedItems.CollectionChanged
				+= OnTagSelectionChanged;
			_tagEditorModel.FilterSelectionModel.SelectedItems.CollectionChanged
				+= OnTagFilterSelectionChanged;
			
			_libraryModel.PropertyChanged	 += OnLibraryPropertyChanged;
			_libraryModel.CurrentViewFilter.PropertyChanged
				+= OnLibraryViewFilterChanged;
			_libraryModel.BrowserSelectionChanged 
				+= OnBrowserSelectionChanged;
			_libraryModel.RecordChanged			  
				+= OnBrowserRecordChanged;
			
			_assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
		}

		/// <summary>
		/// Detaches each of the nine handlers the constructor attached; until this is called, both
		/// models keep references to this connector.
		/// </summary>
		public void Shutdown()
		{
			_tagEditorModel.PropertyChanged	 -= OnTagEditorPropertyChanged;
			_tagEditorModel.ManagerSelectionModel.SelectedItems.CollectionChanged
				-= OnTagSelectionChanged;
			_tagEditorModel.FilterSelectionModel.SelectedItems.CollectionChanged
				-= OnTagFilterSelectionChanged;
			_tagEditorModel.AddTagExecuted -= OnAddTagExecuted;
			_tagEditorModel.DeleteTagsExecuted -= OnRemoveTagExecuted;
			_libraryModel.PropertyChanged	 -= OnLibraryPropertyChanged;
			_libraryModel.CurrentViewFilter.PropertyChanged 
				-= OnLibraryViewFilterChanged;
			_libraryModel.BrowserSelectionChanged 
				-= OnBrowserSelectionChanged;
			_libraryModel.RecordChanged
				-= OnBrowserRecordChanged;
		}

		void OnTagEditorPropertyChanged(object sender, 
			PropertyChangedEventArgs e)
		{
			HandleTagEditorPropertyChange(e);
		}

		/// <summary>
		///  called to clear the selection set used for filtering against the MatchMissing tag
		/// </summary>
		public void ClearTagEditorFilterSelection()
		{
			// Set around the clear and mode change so that view filter notifications they cause
			// are treated as coming from the editor; MatchMissing is reset to MatchAny together
			// with the cleared selection.
			_inUpdateFromTagEditor = true;
			_tagEditorModel.FilterSelectionModel.SelectedItems.Clear();

			if (_tagEditorModel.FilterMode == TagFilterMode.MatchMissing)
			{
				_tagEditorModel.FilterMode = TagFilterMode.MatchAny;
			}
			
			_inUpdateFromTagEditor = false;
		}
			

		private void HandleTagEditorPropertyChange(PropertyChangedEventArgs e)
		{
			            
			_inUpdateFromTagEditor = true;

			// FilterMode changes rewrite the tag patterns and persist the view options.
			// IsFilterActive changes only rewrite the patterns. Tags changes rewrite them only
			// when some tags are selected for filtering.
			if (e.PropertyName == "FilterMode")
			{
				UpdateViewFilter(_libraryModel.CurrentViewFilter, 
					_tagEditorModel.FilterSelectionModel.SelectedItems);
				_libraryModel.SaveOptions(LibraryOptionsBlock.View);
			}
			else if (e.PropertyName == "HoverTag")
			{
				if (_tagEditorModel.WantSimulatedMatchStats)
				{
					SimulateFilterChangeOnHover();
				}
			}
			else if (e.PropertyName == "IsFilterActive")
			{
				UpdateViewFilter(_libraryModel.CurrentViewFilter,
					_tagEditorModel.FilterSelectionModel.SelectedItems);
			}
			else if (e.PropertyName == "Tags")
			{
				if (_tagEditorModel.FilterSelectionModel.SelectedItems.Count > 0)
				{
					UpdateViewFilter(_libraryModel.CurrentViewFilter,
						_tagEditorModel.FilterSelectionModel.SelectedItems);
				}
			}

			_inUpdateFromTagEditor = false;
		}

		/// <summary>
		/// Previews the effect of adding the hovered tag. A copy of the current view filter gets
		/// the selected filter tags plus the hover tag and is run through the asset query. The
		/// matching objects are then handed to UpdateTagMatchStats.
		/// </summary>
		private void SimulateFilterChangeOnHover()
		{
			if (_assetDbQuery == null) return;

			// A hovered tag that is already in the filter selection would not change the result,
			// so no query is run.
			if (_tagEditorModel.FilterSelectionModel.IsSelected(
				_tagEditorModel.HoverTag))
				return;

			IAssetFilter filter = new AssetFilter();
			filter.CopyFrom(_libraryModel.CurrentViewFilter);

			List<Tag> temp = new List<Tag>(
				_tagEditorModel.FilterSelectionModel.SelectedItems);
			if (_tagEditorModel.HoverTag != null)
			{
				temp.Add(_tagEditorModel.HoverTag);
			}
			UpdateViewFilter(filter, temp);

			List<uint> matchingRecordIds = _assetDbQuery.Query(filter.XmlQuery);

			List<IDbObject> matchingItems = new List<IDbObject>();
			foreach (uint id in matchingRecordIds)
			{
				matchingItems.Add(_libraryModel.GetDbObject(id));
			}

			_tagEditorModel.UpdateTagMatchStats(matchingItems);
		}

		/// <summary>
		/// Writes the labels of selectedTags and the editor's FilterMode into the given filter.
		/// When the editor's filter is inactive, it instead clears the "tags:" pattern group on the
		/// library's current view filter, whichever filter was passed in, and ignores selectedTags.
		/// </summary>
		private void UpdateViewFilter(IAssetFilter filter, 
			IList<Tag> selectedTags)
		{
			if (!_tagEditorModel.IsFilterActive)
			{
				_libraryModel.CurrentViewFilter.ClearNamedPatternGroup(
					"tags:", true);
				return;
			}

			List<string> selectedTagNames = new List<string>();
			foreach (Tag tag in selectedTags)
			{
				selectedTagNames.Add(tag.Label);
			}

			filter.SetTags(selectedTagNames, _tagEditorModel.FilterMode);
		}

		public void OnLibraryPropertyChanged(Object sender, 
			PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "HoverRecord")
			{
				// Hover changes only start the timer; highlights are worked out on its tick.
				TriggerHighlightTagChange(_libraryModel.HoverRecord);
			}
			else if (e.PropertyName == "AssetRecordView")
			{
				// A new record view hands the library's selected objects and visible objects to
				// the editor.
				_tagEditorModel.SelectedDbObjects = 
					_libraryModel.SelectedDbObjects;
				_tagEditorModel.FilteredDbObjects = 
					_libraryModel.AssetRecordViewDbObjects;
			}
		}
		
		public void OnLibraryViewFilterChanged(Object sender, 
			PropertyChangedEventArgs e)
		{
			// Only "NamedPatterns" changes made outside this connector's own writes are mirrored
			// back into the editor.
			if (e.PropertyName == "NamedPatterns" &&
				_inUpdateFromTagEditor == false)
			{
				UpdateTaggingModelFromFilter(_libraryModel.CurrentViewFilter);
			}
		}
		
		/// <summary>
		/// when the library view filter changes first from elsewhere, 
		/// reconstruct our state to match.  this can happen via smartbins
		/// work etc.
		/// </summary>
		private void UpdateTaggingModelFromFilter(IAssetFilter filter)
		{
			_inUpdateFromFilter = true;

			// Each clause is one of three forms. "not tag:*" sets MatchMissing. "not
			// tag:exact:"x"" or "tag:exact:"x"" sets MatchPresent and filter-selects tag x.
			// CheckMode is rebuilt from None as an OR of these flags.
			IEnumerable<String> tagClauses = 
				filter.GetNamedPatterns("tags:");

			_tagEditorModel.CheckMode = TagCheckMode.None;
			_tagEditorModel.FilterSelectionModel.SelectedItems.Clear();

			foreach (string clause in tagClauses)
			{
				if (clause == _notTaggedPattern)
				{
					_tagEditorModel.CheckMode |= TagCheckMode.MatchMissing;
				}
				else
				{
					_tagEditorModel.CheckMode |= TagCheckMode.MatchPresent;
				
					// Negated clauses are unwrapped with the longer prefix "not tag:". For
					// example, not tag:exact:"foo" gives foo.
					if (clause.StartsWith(_notPrefix))
					{
						_tagEditorModel.FilterSelectTag(
							UnwrapExactTagPattern(_notPrefix + 
							_tagQualifierPrefix, clause));
					}
					else
					{
						_tagEditorModel.FilterSelectTag(
							UnwrapExactTagPattern(_tagQualifierPrefix, 
							clause));
					}
				}
			}			
			_inUpdateFromFilter = false;
		}



		/// <summary>
		/// The timer is created on first use and shared by all later hover changes.
		/// </summary>
		private void TriggerHighlightTagChange(uint recordId)
		{
			if (_highlightTimer == null)
			{
				_highlightTimer = new DispatcherTimer();
				_highlightTimer.Tick += OnHighlightTimerTick;
				_highlightTimer.Interval = TimeSpan.FromMilliseconds(250);
			}
			_highlightTimer.Start();
		}

		private void OnHighlightTimerTick(object sender, 
			EventArgs e)
		{
			// Old highlights are cleared first, so only the current hover record's tags stay lit;
			// nothing is lit for an invalid id or a missing db object.
			ClearTagHighlights();

			if (_libraryModel.HoverRecord != DbRecord.InvalidId)
			{
				IDbObject hoverItem = 
					_libraryModel.GetDbObject(_libraryModel.HoverRecord);
				if (hoverItem != null)
				{
					IEnumerable<string> tagList;
					if (string.IsNullOrEmpty(_systemTagClassId))
					{
						tagList = hoverItem.Record.Tags;
					}
					else
					{
						tagList = hoverItem.Record.GetSystemTags(
							_systemTagClassId);
					}

					foreach (string tag in tagList)
					{
						_tagEditorModel.HighlightTag.Execute(tag);
					}
				}
			}
			// Stopping here makes each Start produce a single tick.
			_highlightTimer.Stop();
		}

		private void ClearTagHighlights()
		{
			// Names are copied first, so unhighlighting does not alter the collection being
			// enumerated.
			List<string> temp = new List<string>();
			foreach (string tagName in _tagEditorModel.HighlightedTags)
			{
				temp.Add(tagName);
			}
			foreach (string name in temp)
			{
				_tagEditorModel.UnhighlightTag.Execute(name);
			}
		}
		
		public void OnBrowserSelectionChanged(object sender, 
			BrowserSelectionChangedEventArgs e)
		{
			UpdateTagMatchesAndSelection(e.SelectedDbObjects);
		}

		/// <summary>
		/// model changed or browser selection changed, update display
		/// </summary>
		/// <param name="selectedDbObjects"></param>
		private void UpdateTagMatchesAndSelection(
			IList<IDbObject> selectedDbObjects)
		{
			_tagEditorModel.SelectedDbObjects = selectedDbObjects;
		}

		/// <summary>
		/// Refreshes the editor only when at least one changed record is currently selected.
		/// </summary>
		public void OnBrowserRecordChanged(object sender, 
							AssetDbChangedEventArgs e)
		{
			// if our tags matter..
			if (_libraryModel.SelectedRecords.Intersect(e.RecordIds).Count() > 0)
			{
				UpdateTagMatchesAndSelection(_libraryModel.SelectedDbObjects);
			}
		}

		public void OnTagFilterSelectionChanged(object sender, 
			NotifyBraverenCollectionChangedEventArgs e)
		{
			// Selection changes made while parsing the view filter must not be written back into
			// it.
			if (_inUpdateFromFilter) return;

			_inUpdateFromTagEditor = true;
			UpdateViewFilter(_libraryModel.CurrentViewFilter,
				_tagEditorModel.FilterSelectionModel.SelectedItems);
			_inUpdateFromTagEditor = false;
			_libraryModel.SaveOptions(LibraryOptionsBlock.View);
		}
		
		public void OnTagSelectionChanged(object sender, 
			NotifyBraverenCollectionChangedEventArgs e)
		{
			if (_tagEditorModel.InUpdateSelectionFromMatches)
			{
				// ignore notification when updating tag selection based 
				// on record selection
				return;
			}

			List<string> selectedTags = new List<string>();
			// we have to handle add and remove here, it's too costly in this 
			// case (e.g. shift-selecting 50 things one by one) to remove and
			// re-add the tags in bulk

			if (e.Action == NotifyBraverenCollectionChangedAction.Add &&
				e.NewItems != null)
			{
				foreach (Tag tag in e.NewItems)
				{
					selectedTags.Add(tag.Label);
				}
				if (selectedTags.Count > 0)
				{
					_libraryModel.AddTagsToSelectedItems(selectedTags);
				}
			}
			else if (e.Action == NotifyBraverenCollectionChangedAction.Remove &&
				e.OldItems != null)
			{
				foreach (Tag tag in e.OldItems)
				{
					selectedTags.Add(tag.Label);
				}
				if (selectedTags.Count > 0)
				{
					_libraryModel.RemoveTagsFromSelectedItems(selectedTags);
				}
			}

			// Match stats get null rather than an empty list when nothing is selected in the
			// library.
			IList<IDbObject> selectedItems = _libraryModel.SelectedDbObjects;
			_tagEditorModel.UpdateTagMatchStats(
				(selectedItems.Count > 0) ? selectedItems : null);
		}

		/// <summary>
		/// Adds the one new tag to selected items under the sending editor's SystemTagClassId, not
		/// under this connector's _systemTagClassId.
		/// </summary>
		public void OnAddTagExecuted(object sender, AddTagEventArgs e)
		{
			TagEditorModel tagModel = sender as TagEditorModel;
			List<string> tagNames = new List<string>();
			tagNames.Add(e.TagName);
			_libraryModel.AddTagsToSelectedItems(tagModel.SystemTagClassId, tagNames);
		}

		/// <summary>
		/// Removes the named tags from the objects carried in the event args rather than from the
		/// current selection.
		/// </summary>
		public void OnRemoveTagExecuted(object sender, DeleteTagsEventArgs e)
		{
			TagEditorModel tagModel = sender as TagEditorModel;
			_libraryModel.RemoveTagsFromItems(tagModel.SystemTagClassId, 
				e.TagNames, e.DbRecords);
		}

		
		/// <summary>
		/// Builds patterns of the form prefix + exact:"tag"; for example, ("tag:", "foo") gives
		/// tag:exact:"foo".
		/// </summary>
		private string WrapExactTagIntoPattern(string tagPrefix, string tag)
		{
			return tagPrefix + "exact:\"" + tag + "\"";
		}

		/// <summary>
		/// Inverse of WrapExactTagIntoPattern: skips the prefix plus the 7 characters of exact:"
		/// and drops the closing quote. For tag:exact:"foo" (length 15) with prefix tag: this is
		/// Substring(11, 3), giving foo. Input must have exactly this shape, or Substring throws.
		/// </summary>
		private string UnwrapExactTagPattern(string tagPrefix, string tagPattern)
		{
			return tagPattern.Substring(tagPrefix.Length + 7,
				tagPattern.Length - tagPrefix.Length - 8);
		}

		private static string _tagQualifierPrefix = "tag:";
		private static string _notPrefix = "not ";
		/// <summary>
		/// Filter clause matching items that carry no tag at all: "not tag:*".
		/// </summary>
		private static string _notTaggedPattern = _notPrefix + 
			_tagQualifierPrefix + "*";
	}
}
