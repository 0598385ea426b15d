/*
 * Builds a property bag describing the selected assets for an inspector view and turns edits in
 * that bag into asset-database commands. Setting Assets first commits any in-progress edits, then
 * rebuilds the bag. Each asset's display-info XML is parsed into typed properties, and when
 * several assets are selected only properties with the same type and text in all of them survive.
 * Rebuilds and refreshes are scheduled through a 500 ms DelayedInvoke when one is assigned, and
 * are skipped at the Static level of detail. While tracking is on, database changes to the first
 * asset's record re-read its properties and copy changed values into the existing bag in place.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// PropertyBag exposes _bag to the view: a rebuild replaces it and raises PropertyChanged,
    /// while a refresh patches its properties in place.
    /// </summary>
    public class AssetInspectorModel : CommandEnabledModel, IAssetInspectorModel
    {
        public string Description
        {
            get
            {
                return "AssetInspectorModel";
            }
        }

        public ValuePropertyBag PropertyBag
        {
            get
            {
                return _bag;
            }
        }

        private delegate ValuePropertyBase GetPropertyDelegate(object asset, ValuePropertyBase mergedProp, object param);




        /// <summary>
        /// Order matters here. Pending edits are committed while _assets still holds the old
        /// selection, so they reach the records that were being edited. The edit command is
        /// re-queried last because its availability depends on FirstAsset.
        /// </summary>
        public IList<object> Assets
        {
            set
            {
                CommitPendingBagEntries();
                _assets = value;
                OnPropertyChanged("FirstAsset");
                CreatePropertyBag();
                _EditItemCommand.OnCanExecuteChanged();
            }
        }
        /// <summary>
        /// Null both for a null list and for an empty one.
        /// </summary>
        public object FirstAsset
        {
            get
            {
                if (_assets == null || _assets.Count <= 0)
                    return null;
                return _assets[0];
            }
        }
        /// <summary>
        /// Only a real change re-registers the database listener and rebuilds, because the level
        /// decides both listening and the XML detail requested.
        /// </summary>
        public AssetInspectorLevelOfDetail Detail
        {
            get
            {
                return _lod;
            }
            set
            {
                if (_lod != value)
                {
                    _lod = value;
                    UpdateDbListener();
                    CreatePropertyBag();
                }
            }
        }

        /// <summary>
        /// When no DelayedInvoke is set, rebuilds and refreshes run synchronously on the calling
        /// thread.
        /// </summary>
        public DelayedInvoke DelayedInvoke
        {
            set
            {
                _delayedInvoke = value;
            }
        }

        /// <summary>
        /// Returning early on an unchanged value keeps the handler from being attached twice or
        /// removed when it was never attached.
        /// </summary>
        public bool IsTrackingDbChanges
        {
            set
            {
                if (_isTrackingDbChanges == value)
                    return;

                _isTrackingDbChanges = value;
                if (_isTrackingDbChanges)
                    _assetDbQuery.AssetDbChanged += OnAssetDbChanged;
                else
                    _assetDbQuery.AssetDbChanged -= OnAssetDbChanged;
            }
        }
        /// <summary>
        /// _stereoscopic holds a translated label that AddInfoXmlProperties compares with property
        /// ids to hide that row when its feature is disabled.
        /// </summary>
        public AssetInspectorModel()
        {
            _assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            _infoProvider = PublicInterface.Get<IObjectToDisplayInfo>();
            _EditItemCommand=new ModelCommand(EditItemCommandExecute, EditItemCommandCanExecute);
            _stereoscopic = StringTranslator.GetString("__AUTO__Stereoscopic");
        }

        /// <summary>
        /// Does nothing unless tracking is on. It unsubscribes first so the handler is never
        /// attached twice, then re-attaches unless the level is Static, so a Static inspector
        /// ignores database changes.
        /// </summary>
        private void UpdateDbListener()
        {
            if (!_isTrackingDbChanges)
                return;

            _assetDbQuery.AssetDbChanged -= OnAssetDbChanged;
            bool isDbType = _assets != null && _assets.Any(o => o is IDbObject);

            if (_lod != AssetInspectorLevelOfDetail.Static)
                _assetDbQuery.AssetDbChanged += OnAssetDbChanged;
        }

        /// <summary>
        /// Turning tracking off detaches OnAssetDbChanged from the database query service.
        /// </summary>
        public override bool Shutdown()
        {
            base.Shutdown();
            IsTrackingDbChanges = false;
            return true;
        }
        /// <summary>
        /// At Static level the existing bag is kept unchanged. Otherwise the rebuild goes through
        /// the 500 ms DelayedInvoke when one is assigned.
        /// </summary>
        private void CreatePropertyBag()
        {
            if (_lod == AssetInspectorLevelOfDetail.Static)
                return;

            if (_delayedInvoke != null)
            {
                _delayedInvoke.Trigger(TimeSpan.FromMilliseconds(500), DoCreatePropertyBag);
            }
            else
            {
                DoCreatePropertyBag();
            }
        }

        /// <summary>
        /// The top level is always expanded and cannot collapse. The bag goes by ref because
        /// FillBasicBag assigns the intersection result back to it. It is published only after it
        /// is filled, so the view never binds a half-built bag.
        /// </summary>
        private void DoCreatePropertyBag()
        {
            ValuePropertyBag bag = new ValuePropertyBag();
            bag.CanCollapse = false;
            bag.IsExpanded = true;
            FillBasicBag(ref bag);
            _bag = bag;
            OnPropertyChanged("PropertyBag");
        }

        /// <summary>
        /// Same scheduling rules as CreatePropertyBag, but it patches values instead of replacing
        /// the bag.
        /// </summary>
        private void UpdatePropertyBag()
        {
            if (_lod == AssetInspectorLevelOfDetail.Static)
                return;

            if (_delayedInvoke != null)
            {
                _delayedInvoke.Trigger(TimeSpan.FromMilliseconds(500), DoUpdatePropertyBag);
            }
            else
            {
                DoUpdatePropertyBag();
            }
        }

        /// <summary>
        /// Removing the first asset's cache entry forces its XML to be read again. Only the first
        /// asset is re-read, and the fresh values are merged into the bag the view already shows.
        /// </summary>
        private void DoUpdatePropertyBag()
        {
            if (_assets == null || _assets.Count == 0)
                return;

            if (_bag == null)
                DoCreatePropertyBag();

            _objectPropBags.Remove(_assets[0]);
            ValuePropertyBag newbag = GetObjectInfoBag(_assets[0]);
            DoUpdatePropertyBag(newbag);
        }

        /// <summary>
        /// Walks nested groups recursively and matches each leaf with a property of the same ID in
        /// _bag. A value is copied only when the type matches and the text differs, so existing
        /// property objects and their event subscriptions survive. IDs absent from _bag are
        /// ignored, so a refresh never adds or removes rows.
        /// </summary>
        private void DoUpdatePropertyBag(ValuePropertyBag newbag)
        {
            foreach (ValuePropertyBase prop in newbag)
            {
                if (prop is ValuePropertyBag)
                {
                    DoUpdatePropertyBag(prop as ValuePropertyBag);
                    continue;
                }

                ValuePropertyBase cProp = _bag.GetProperty<ValuePropertyBase>(prop.ID);
                if (cProp != null && cProp.GetType() == prop.GetType() && cProp.ValueToText() != prop.ValueToText())
                {
                    cProp.Assign(prop);
                }
            }
        }

        /// <summary>
        /// The first asset's properties go straight into basicBag. Every further asset's bag is
        /// intersected with it. For example, A {Rating=3, Title=x} and B {Rating=3, Title=y} leave
        /// only Rating=3.
        /// </summary>
        private void FillBasicBag(ref ValuePropertyBag basicBag)
        {
            if (_assets == null || _assets.Count == 0)
                return;

            AddObjectInfoToBag(basicBag, _assets[0]);

            for (int j = 1; j < _assets.Count; j++)
            {
                ValuePropertyBag bag = GetObjectInfoBag(_assets[j]);
                basicBag = IntersectBags(basicBag, bag);
            }
            // The cache is emptied after each build, so a later refresh reads every asset's XML
            // again.
            _objectPropBags.Clear();
        }

        /// <summary>
        /// Mutates and returns bag1. A null side yields the other one, and two nulls yield an empty
        /// bag. A property stays only if bag2 has the same ID with the same type and, for leaves,
        /// equal text.
        /// </summary>
        private ValuePropertyBag IntersectBags(ValuePropertyBag bag1, ValuePropertyBag bag2)
        {
            if (bag2 == null && bag1 == null)
                return new ValuePropertyBag();

            if (bag1 == null)
                return bag2;

            if (bag2 == null)
                return bag1;

            // Walks backward so that removing index i does not shift the entries still to be
            // visited.
            for (int i = bag1.ValuePropertyList.Count - 1; i >= 0; i--)
            {
                ValuePropertyBase prop = bag1.ValuePropertyList[i];
                ValuePropertyBase otherProp = bag2.GetProperty(prop.ID);
                if (otherProp == null)
                {
                    bag1.RemoveProperty(prop);
                    continue;
                }

                if (prop.GetType() != otherProp.GetType())
                {
                    bag1.RemoveProperty(prop);
                }
                else if (prop is ValuePropertyBag)
                {
                    // A group is kept with its intersected contents, and a group left empty is
                    // removed entirely.
                    ValuePropertyBag result = IntersectBags(prop as ValuePropertyBag, otherProp as ValuePropertyBag);
                    if (result.ValuePropertyList.Count > 0)
                        bag1.ValuePropertyList[i] = result;
                    else
                        bag1.RemoveAtProperty(i);
                }
                else if (prop.ValueToText() != otherProp.ValueToText())
                {
                    bag1.RemoveProperty(prop);
                }
            }
            return bag1;
        }
        /// <summary>
        /// Caches one parsed bag per asset object, so each asset's XML is parsed at most once
        /// between cache clears.
        /// </summary>
        private ValuePropertyBag GetObjectInfoBag(object asset)
        {
            ValuePropertyBag bag = null;
            if (!_objectPropBags.TryGetValue(asset, out bag))
            {
                bag = new ValuePropertyBag();
                AddObjectInfoToBag(bag, asset);
                _objectPropBags.Add(asset, bag);
            }

            return bag;
        }
        /// <summary>
        /// Compact requests Short display info; every other level requests Full. Any exception
        /// while loading or walking the XML is swallowed, so the bag keeps whatever properties were
        /// added before it.
        /// </summary>
        private void AddObjectInfoToBag(ValuePropertyBag bag, object asset)
        {
            String xmlInfo = _infoProvider.GetDisplayInfoXml(asset, _lod == AssetInspectorLevelOfDetail.Compact ? DisplayInfoDetailLevel.Short : DisplayInfoDetailLevel.Full);

            if (!string.IsNullOrEmpty(xmlInfo))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(xmlInfo);
                    XmlNode n = doc.FirstChild;
                    AddInfoXmlProperties(n, bag);
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Walks the children of the root element. A Prop child becomes a property and a Header
        /// child starts a group. Only in WideFormat does a Header create a collapsible sub-bag that
        /// receives the following properties. Otherwise all properties stay flat in the given bag.
        /// </summary>
        private void AddInfoXmlProperties(XmlNode node, ValuePropertyBag bag)
        {
            String curGroup = "";
            String displayName = StringTranslator.GetString("Info_Title");
            ValuePropertyBag newBag = null;

            foreach (XmlNode n in node.ChildNodes)
            {
                ValuePropertyBase prop = null;
                String compoundName, value;

                if (n.Name == "Prop")
                {
                    value = n.InnerText;
                    XmlAttribute unit = n.Attributes["Unit"];
                    XmlAttribute typeHint = n.Attributes["TypeHint"];
                    XmlAttribute editHint = n.Attributes["EditHint"];
                    // A property is editable only if its XML carries an EditHint and a
                    // CommandSequence is available to run the resulting commands.
                    bool isEditable = (editHint != null) && (CommandSequence != null);
                    // A Prop without a Name attribute throws here, which ends parsing in
                    // AddObjectInfoToBag's catch with the properties collected so far.
                    String id = n.Attributes["Name"].InnerXml;
                    // An editable property is labelled with its EditHint text. Others are labelled
                    // with the current header text directly followed by the id, with no separator.
                    String label = isEditable ? editHint.InnerXml : (curGroup + id);

                    // Ratings are integers from 0 to 5. A value that int.Parse rejects throws and
                    // ends parsing the same way.
                    if (typeHint != null && typeHint.InnerXml == "rating")
                    {
                        prop = new ValuePropertyInt(label, id, 0, 5, int.Parse(value));
                        prop.CustomizedControlType = "rating";
                        prop.Enabled = isEditable;
                    }
                    else if (typeHint != null && typeHint.InnerXml == "Tags")
                    {
                        // With this feature disabled, the tags row is left out entirely.
                        if (!IsFeatureEnabled[PixieFeatureenum.AssetInspector_TagAndMarkEditable.ToString()])
                        {
                            continue;
                        }  

                        // Splits on ';', drops empty pieces, then trims. For example, "a; b;;c"
                        // gives "a", "b", "c".
                        List<String> tags = new List<string>(value.Split(';').Where(tag => tag != ""));
                        for (int i = 0; i < tags.Count; i++)
                        { 
                            tags[i] = tags[i].Trim();
                        }
                        // WideFormat edits tags inline; the other levels use a popup control.
                        if (Detail == AssetInspectorLevelOfDetail.WideFormat)
                        {
                            prop = new ValuePropertyMultiEntryString(label, id, null,(IList<String>) tags, true, true, false, null, 0);
                        }
                        else
                        {
                            prop = new ValuePropertyMultiEntryString(label, id, null, tags, true, true, false, "multientrystringInPopup", 3);

                            
                        }
                        string newEntry = StringTranslator.GetString("AssetInfoPanel.EnterNewTagString");
                        (prop as ValuePropertyMultiEntryString).NewEntryText = newEntry;
                        (prop as ValuePropertyMultiEntryString).PredefinedEntries = new List<String>(_assetDbQuery.Tags);
                        prop.Enabled = isEditable;
                    }
                    else if (typeHint != null && typeHint.InnerXml == "EditBox")
                    {
                        // Only the property whose id equals the translated Info_Title string is
                        // limited to FileUtil.MaxFileNameLength; others pass 0.
                        int maxLength = (id == displayName) ? FileUtil.MaxFileNameLength : 0;
                        prop = new ValuePropertyString(label, id, null, value, true, isEditable, false, false, null, 1, 0, maxLength);
                    }
                    else if (typeHint != null && typeHint.InnerXml == "MultiLineEditBox")
                    {
                        if (Detail == AssetInspectorLevelOfDetail.WideFormat)
                        {
                            prop = new ValuePropertyString(label, id, null, value,
                                                                                true,
                                                                                true,
                                                                                false,
                                                                                false,
                                                                                null,
                                                                                3, 0, 0);
                        }
                        else {
                            prop = new ValuePropertyString(label, id, null, value,
                                                                                true,
                                                                                true,
                                                                                false,
                                                                                false,
                                                                                "textInPopup",
                                                                                3, 0, 0);
                        }

                        prop.Enabled = isEditable;
                    }
                    else
                    {
                        // Read-only values carry their unit after a space, so "42" with Unit "MB"
                        // shows "42 MB".
                        if (unit != null)
                            value = value + " " + unit.InnerXml;

                        // The stereoscopic row is dropped unless its feature is enabled.
                        if (id == _stereoscopic)
                        {
                            if (!IsFeatureEnabled[PixieFeatureenum.Metadatainspector_card_3dtype_panel.ToString()])
                            {
                                continue;
                            }
                        }

                        prop = new ValuePropertyLabel(label, id, "", value,
                                                                              true,
                                                                              true);
                    }

                    // Only editable properties report changes, so only they can produce database
                    // commands.
                    if (isEditable)
                    {
                        prop.UpDateOnEveryKey = true; // Yes, we do want incremental update, but we still need the "Changing" property for delayed batch updates

                        prop.ChangeEvent += new ValuePropertyBase.ChangeEventHandler(OnBagPropertyChanged);
                    }

                    // newBag is only ever set in WideFormat, so in other modes everything lands in
                    // the top-level bag.
                    if (newBag != null)
                        newBag.AddProperty(prop);
                    else
                        bag.AddProperty(prop);
                }
                else if (n.Name == "Header")
                {
                    value = n.InnerText;
                    // The key "Type" + header text matches the key OnBagPropertyChanged builds
                    // from the bag's Name, which ties the saved collapse state to the header.
                    compoundName = "Type" + value;

                    if (Detail == AssetInspectorLevelOfDetail.WideFormat)
                    {
                        newBag = new ValuePropertyBag(value);
                        newBag.IsExpanded = true;
                        // The stored state survives rebuilds. A header seen for the first time
                        // starts expanded and is recorded as expanded.
                        if (ExpandedState.ContainsKey(compoundName))
                        {
                            newBag.IsExpanded = ExpandedState[compoundName];
                        }
                        else
                        {
                            newBag.IsExpanded = true;
                            ExpandedState[compoundName] = true;
                        }
                        newBag.Enabled = true;
                        newBag.CanCollapse = true;
                        // Subscribed so that expanding or collapsing the group is saved into
                        // ExpandedState.
                        newBag.ChangeEvent += new ValuePropertyBase.ChangeEventHandler(OnBagPropertyChanged);
                        bag.AddProperty(newBag);
                    }
                    // Every later non-editable label is prefixed with this header text, whatever
                    // the level of detail.
                    curGroup = value;
                }
            }
        }

        /// <summary>
        /// Lives as long as the model and is never cleared, so collapse choices persist across
        /// selections.
        /// </summary>
        private Dictionary<string, bool> ExpandedState = new Dictionary<string, bool>() ;

        /// <summary>
        /// An IsExpanded change on a group is only recorded. Any other change collects the records
        /// of selected assets that are IDbObject, from a snapshot copy of _assets, and stops if
        /// there are none. Each recognised ID becomes one command applied to every collected
        /// record.
        /// </summary>
        private void OnBagPropertyChanged(ValuePropertyBase sender, String propertyName)
        {
            if (sender is ValuePropertyBag && propertyName == "IsExpanded")
            {
                ExpandedState["Type" + (sender as ValuePropertyBag).Name] = (sender as ValuePropertyBag).IsExpanded;
                return;
            }

            List<DbRecord> dbRecords = new List<DbRecord>();
            List<object> copyOfAssets = new List<object>(_assets);
            foreach (object asset in copyOfAssets)
            {
                IDbObject dbObj = asset as IDbObject;
                if (dbObj != null)
                    dbRecords.Add(dbObj.Record);
            }

            if (dbRecords == null || dbRecords.Count == 0)
                return;

            // If a property with delayed batch update is being edited, we should wait until the
            // update is done.
            if (sender.Changing)
                return;

            // Tags are replaced rather than diffed. Every tag of the first asset is removed from
            // all records, then the edited list is added to all. For example, with the first asset
            // at {a,b} edited to {b,c}, every record loses a and b and gains b and c, while a tag
            // found only on another record stays.
            if (sender.ID == "Tags")
            {
                IDbObject firstAsset = FirstAsset as IDbObject;
                if (firstAsset == null)
                    return;

                List<string> tags = new List<string>(firstAsset.Record.Tags);
                
                if (tags.Count > 0)
                {
                    IAssetDbRecordRemoveTagsCmd cmd = CreateCommand<IAssetDbRecordRemoveTagsCmd>();
                    foreach (DbRecord record in dbRecords)
                    {
                        cmd.Records.Add(record);
                    }
                    cmd.Tags = tags;
                    CommandSequence.Execute(cmd);
                }

                IList<string> newTags = (sender as ValuePropertyMultiEntryString).Value;

                if (newTags.Count > 0)
                {
                    IAssetDbRecordAddTagsCmd cmdAdd = CreateCommand<IAssetDbRecordAddTagsCmd>();
                    foreach (DbRecord record in dbRecords)
                    {
                        cmdAdd.Records.Add(record);
                    }
                    cmdAdd.Tags = newTags;
                    CommandSequence.Execute(cmdAdd);
                }
            }
            else if (sender.ID == "Rating")
            {
                // The new rating is applied to every selected database record.
                int rating = (sender as ValuePropertyInt).Value;

                IAssetDbRecordSetRatingCmd cmdSetRating = CreateCommand<IAssetDbRecordSetRatingCmd>();
                cmdSetRating.Rating = rating;

                cmdSetRating.Records.Clear();
                foreach (DbRecord record in dbRecords)
                {
                    cmdSetRating.Records.Add(record);
                }

                CommandSequence.Execute(cmdSetRating);
            }
            else if (sender.ID == "Title")
            {
                // An emptied title is not saved. The field is reset to the first record's
                // DisplayName and no command is issued.
                string title = (sender as ValuePropertyString).Value;
                if (String.IsNullOrEmpty(title) && dbRecords[0] != null)
                {
                    (sender as ValuePropertyString).Value = dbRecords[0].DisplayName;
                    return;
                }

                IAssetDbRecordSetTitleCmd cmdSetTitle = CreateCommand<IAssetDbRecordSetTitleCmd>();
                cmdSetTitle.Title = title;

                cmdSetTitle.Records.Clear();
                foreach (DbRecord record in dbRecords)
                {
                    cmdSetTitle.Records.Add(record);
                }

                CommandSequence.Execute(cmdSetTitle);
            }
            else if (sender.ID == "Comment")
            {
                // Unlike the title, an empty comment is written as is.
                string comment = (sender as ValuePropertyString).Value;

                IAssetDbRecordSetCommentCmd cmdSetComment = CreateCommand<IAssetDbRecordSetCommentCmd>();
                cmdSetComment.Comment = comment;

                cmdSetComment.Records.Clear();
                foreach (DbRecord record in dbRecords)
                {
                    cmdSetComment.Records.Add(record);
                }

                CommandSequence.Execute(cmdSetComment);
            }
        }

        /// <summary>
        /// Detaches the handler from the bag, then handles each leaf still marked Changing. The
        /// leaf is detached and its flag cleared so the handler's Changing check lets it through.
        /// The handler is then called directly, which writes the edit before the selection changes.
        /// </summary>
        private void CommitPendingBagEntries(ValuePropertyBag bag)
        {
            bag.ChangeEvent -= OnBagPropertyChanged;

            foreach (ValuePropertyBase prop in bag)
            {
                if (prop is ValuePropertyBag)
                {
                    CommitPendingBagEntries(prop as ValuePropertyBag);
                    continue;
                }

                if (prop.Changing)
                {
                    prop.ChangeEvent -= OnBagPropertyChanged;
                    prop.Changing = false;
                    OnBagPropertyChanged(prop, "Value");
                }
            }
        }
        /// <summary>
        /// Nothing to commit without a selection or a bag.
        /// </summary>
        private void CommitPendingBagEntries()
        {
            if (_assets == null || _bag == null)
                return;

            CommitPendingBagEntries(_bag);
        }

        /// <summary>
        /// Reacts only to object and tag changes whose record IDs include the first asset's record.
        /// A first asset that is not an IDbObject never triggers a refresh. The refresh also runs
        /// only when a DelayedInvoke is assigned. It then reloads every selected database object
        /// from the event before patching the bag.
        /// </summary>
        public void OnAssetDbChanged(object sender, AssetDbChangedEventArgs e)
        {
            if (_assets == null || _assets.Count == 0)
                return;

            if (e.Action == AssetDbChangedAction.ObjectsChanged
                || e.Action == AssetDbChangedAction.TagsModified
                || e.Action == AssetDbChangedAction.TagsAdded
                || e.Action == AssetDbChangedAction.TagsRemoved)
            {
                // Only changes that include the first asset's record cause a refresh; a first
                // asset that is not an IDbObject never refreshes.
                IDbObject firstDbObject = _assets[0] as IDbObject;
                if (firstDbObject == null || e.RecordIds == null || !e.RecordIds.Contains(firstDbObject.Record.Id))
                    return;

                if (_assets != null && _delayedInvoke != null)
                {
                    //repopulate _objectPropBags no matter the assets has changed or not
                    foreach (IDbObject o in _assets.OfType<IDbObject>())
                    {
                        if (o != null)
                            _assetDbQuery.RefreshDbObject(o, e);
                    }

                    UpdatePropertyBag();
                }
            }
        }

        #region Bindings
        /// <summary>
        /// Editing needs a parent media-library model, a first asset that is an IDbObject, and that
        /// library's approval of the item.
        /// </summary>
        private bool EditItemCommandCanExecute(object Parameter)
        {
            IMediaLibraryModel mediaLibraryModel = ParentModel as IMediaLibraryModel;
            if (mediaLibraryModel == null)
            {
                return false;
            }
            IDbObject dbObject = FirstAsset as IDbObject;
            if (dbObject == null)
            {
                return false;
            }

            return mediaLibraryModel.IsItemEditable(dbObject, null);
        }
        /// <summary>
        /// Checks again at execution time, because the selection may have changed since the command
        /// was last queried.
        /// </summary>
        private void EditItemCommandExecute(object Parameter)
        {
            if (!EditItemCommandCanExecute(Parameter))
            {
                return;
            }
            IMediaLibraryModel mediaLibraryModel = ParentModel as IMediaLibraryModel;
            IDbObject dbObject = FirstAsset as IDbObject;
            mediaLibraryModel.TriggerBrowserItemExecute(dbObject.Record.Id);
        }




        public ModelCommand EditItemCommand
        {
            get { return _EditItemCommand; }
        }
        #endregion Bindings        
        private IList<object> _assets;
        private ValuePropertyBag _bag = new ValuePropertyBag();
        private AssetInspectorLevelOfDetail _lod;
        private DelayedInvoke _delayedInvoke;
        /// <summary>
        /// Per-asset parsed bags, keyed by the asset object itself and cleared after every full
        /// build.
        /// </summary>
        private Dictionary<object, ValuePropertyBag> _objectPropBags = new Dictionary<object, ValuePropertyBag>();
        private IObjectToDisplayInfo _infoProvider;
        private IAssetDbQuery _assetDbQuery;
        private bool _isTrackingDbChanges = false;
        private ModelCommand _EditItemCommand;

        private IPixieHelper _isFetureEnabled;
        /// <summary>
        /// Looked up on first use and kept afterwards.
        /// </summary>
        public IPixieHelper IsFeatureEnabled => _isFetureEnabled ??  (_isFetureEnabled = PublicInterface.Get<IPixieHelper>());
        private String _stereoscopic;
    }


}
