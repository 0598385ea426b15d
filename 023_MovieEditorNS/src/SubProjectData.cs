/*
 * Keeps the tree of open sub-projects and the tab view model bound to each of them. SubProjectData
 * nodes link parent and child through Add, are found by TargetID with a depth-first search, and
 * are removed by reference with Delete. DeleteInvalidNode prunes nodes whose targets are gone from
 * an IDocument, pointing each surviving node to the clip that now holds its edit. ReplaceDocId
 * pushes a new document id through the whole subtree. SubProjectStruct wraps one node for a tab
 * item, gives save and close commands that call MovieEditorModel, and derives menu visibility from
 * the node's asset record.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.MediaBrowser;
using ICommand = System.Windows.Input.ICommand;

namespace MovieEditorNS
{
    /// <summary>
    /// One node per opened project or nested sub-project; the root has no Parent, which
    /// CanExecuteClose relies on.
    /// </summary>
    public class SubProjectData
    {
        /// <summary>
        /// Compared with a clip sequence's EditGuid in IsSubProjectValid to relocate a sub-project
        /// whose TargetID no longer resolves.
        /// </summary>
        public Guid EditID = Guid.Empty;
        /// <summary>
        /// Holds uint.MaxValue until ReplaceDocId sets it for this node and its descendants.
        /// </summary>
        public uint DocID = uint.MaxValue;

        public Double? VisibleTimespan;

        /// <summary>
        /// Add children through Add rather than this list directly, so that Parent is set.
        /// </summary>
        public List<SubProjectData> SubProjects = new List<SubProjectData>();
        public SubProjectData Parent;

        public uint InitDocumentVersion = uint.MaxValue;
        public ID TargetID;
        public DbRecord Record;
        public ICommandSequence CommandSequence;

        /// <summary>
        /// Pre-order depth-first search: this node is tested first, then each child subtree in list
        /// order. The first hit wins, and null comes back when nothing in the subtree matches.
        /// </summary>
        public SubProjectData FindTargetData(ID objectId)
        {
            if (objectId == this.TargetID)
                return this;
            foreach (SubProjectData data in SubProjects)
            {
                SubProjectData target = data.FindTargetData(objectId);
                if (target != null)
                    return target;
            }
            return null;
        }

        /// <summary>
        /// Sets the back-link before appending; adding the same node twice lists it twice.
        /// </summary>
        public void Add(SubProjectData data)
        {
            data.Parent = this;
            SubProjects.Add(data);
        }

        /// <summary>
        /// Direct children are checked first, then the search recurses. Returning right after
        /// Remove keeps the foreach from going on over the changed list. Only the first occurrence
        /// found is removed, and its Parent field is left unchanged.
        /// </summary>
        public bool Delete(SubProjectData data)
        {
            foreach (SubProjectData child in SubProjects)
            {
                if (child == data)
                {
                    SubProjects.Remove(child);
                    return true;
                }
            }

            foreach (SubProjectData child in SubProjects)
            {
                if (child.Delete(data))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Called on the parent. The child's own TargetID is looked up first. If that fails, every
        /// clip on every track of this node's sequence is scanned for a nested sequence with the
        /// child's EditID. On success, objId receives the id the child should use.
        /// </summary>
        bool IsSubProjectValid(IDocument doc, SubProjectData data, ref ID objId)
        {
            IObjectSnapshot objSnapshot = doc.GetObject(data.TargetID);
            if (objSnapshot != null && objSnapshot.Valid)
            {
                objId = data.TargetID;
                return true;
            }
            objSnapshot = doc.GetObject(this.TargetID);
            // A missing object, or one that is not an ISequence, leaves seq null, and the child
            // then counts as invalid.
            ISequence seq = objSnapshot == null ? null : objSnapshot.As<ISequence>();
            if (seq != null && seq.Valid)
            {
                uint trackCount = seq.GetTrackCount();
                for (uint i = 0; i < trackCount; ++i)
                {
                    ITrack track = seq.GetTrack(i);
                    uint clipCount = track.GetClipCount();
                    for (uint j = 0; j < clipCount; ++j)
                    {
                        IBaseClip clip = track.GetClip(j);
                        ISequence subProject = clip.As<ISequence>();
                        if (subProject == null) continue;
                        if (subProject.EditGuid == data.EditID)
                        {
                            objId = clip.ObjectId;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Does nothing for a null or invalid document. Children at this level are checked first,
        /// and then only the survivors recurse, so removed subtrees are never visited.
        /// </summary>
        public void DeleteInvalidNode(IDocument doc)
        {
            if (doc == null || !doc.IsValid)
                return;

            int i = 0;
            // The index advances only when a node is kept. With children A, B, C and B invalid, i
            // stays 1 after the removal, so C, now at index 1, is checked next.
            while (i < SubProjects.Count)
            {
                ID objId = null;
                if (IsSubProjectValid(doc, SubProjects[i], ref objId))
                {
                    // May swap in the ObjectId of the clip found by EditID, so later
                    // FindTargetData calls find the node under its new id.
                    SubProjects[i].TargetID = objId;
                }
                else
                {
                    SubProjects.RemoveAt(i);
                    continue;
                }
                ++i;
            }

            for (i = 0; i < SubProjects.Count; ++i)
            {
                SubProjects[i].DeleteInvalidNode(doc);
            }
        }

        /// <summary>
        /// Applies the id to this node and every descendant; TargetID is updated too when it
        /// implements IGetDocumentID.
        /// </summary>
        public void ReplaceDocId(uint docId)
        {
            this.DocID = docId;
            IGetDocumentID getIdInterface = TargetID as IGetDocumentID;
            if(getIdInterface != null)
                getIdInterface.ReplaceDocID(docId);
            foreach (SubProjectData data in SubProjects)
                data.ReplaceDocId(docId);
        }
    }

    /// <summary>
    /// Binding source for one sub-project tab; its commands and visibility flags depend on Data and
    /// MovieEditorModel being set.
    /// </summary>
    public class SubProjectStruct : INotifyPropertyChanged
    {
        string _name = string.Empty;
        bool _isCloseEnalbe = true;
        bool _IsContextMenuOpen = false;
        string _openLibraryGroupName = string.Empty;
        BrowserType _openLibraryBrowserType;

        SubProjectData _data;

        ModelCommand _saveCommand;
        ModelCommand _closeCommand;
        ModelCommand _tabItemSaveAsNewShortcut;

        /// <summary>
        /// Default highlight brush for the selected tab, replaceable through SelectedBackground.
        /// </summary>
        SolidColorBrush _SelectedBackground = new SolidColorBrush(Color.FromRgb(111, 166, 210));

        /// <summary>
        /// The shortcut command gets no can-execute callback, unlike save and close.
        /// </summary>
        public SubProjectStruct()
        {
            _saveCommand = new ModelCommand(this.ExecuteSave, this.CanExecuteSave);
            _closeCommand = new ModelCommand(this.ExecuteClose, this.CanExecuteClose);
            _tabItemSaveAsNewShortcut = new ModelCommand(this.ExecuteTabItemSaveAsNewShortcut, null);
        }

        #region Property

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }


        public bool IsCloseEnable
        {
            get { return _isCloseEnalbe; }
            set
            {
                if (_isCloseEnalbe != value)
                {
                    _isCloseEnalbe = value;
                    OnPropertyChanged("IsCloseEnable");
                }
            }
        }

        /// <summary>
        /// Opening the menu raises CanExecuteChanged on the save command, so its menu items ask
        /// CanSaveSubProject again at that moment.
        /// </summary>
        public bool IsContextMenuOpen
        {
            get { return _IsContextMenuOpen; }
            set
            {
                if (_IsContextMenuOpen != value)
                {
                    _IsContextMenuOpen = value;
                    if (_IsContextMenuOpen)
                    {
                        _saveCommand.OnCanExecuteChanged();
                    }
                    OnPropertyChanged("IsContextMenuOpen");
                }
            }
        }

        /// <summary>
        /// This and OpenLibraryBrowserType store their values without raising PropertyChanged.
        /// </summary>
        public string OpenLibraryGroupName
        {
            get { return _openLibraryGroupName; }
            set
            {
                if (_openLibraryGroupName != value)
                {
                    _openLibraryGroupName = value;
                }
            }
        }

        public BrowserType OpenLibraryBrowserType
        {
            get { return _openLibraryBrowserType; }
            set
            {
                if (_openLibraryBrowserType != value)
                {
                    _openLibraryBrowserType = value;
                }
            }
        }

        /// <summary>
        /// True only when Data is set and has no asset Record.
        /// </summary>
        public bool IsSaveMenuItemVis
        {
            get
            {
                if (_data != null && _data.Record == null)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Compares the record's asset type with ids looked up by name from the registry on every
        /// read; any other type, or no Record, gives false.
        /// </summary>
        public bool IsSaveAsNewTitleVis
        {
            get
            {
                if (_data != null && _data.Record != null)
                {
                    uint assetType = _data.Record.AssetType;
                    IAssetTypeRegistry assetRegistry = PublicInterface.Get<IAssetTypeRegistry>();
                    if (assetType == assetRegistry.GetTypeIdByName("Title") ||
                        assetType == assetRegistry.GetTypeIdByName("TitleProject"))
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Same lookup as IsSaveAsNewTitleVis, with the Picture, Audio and Video type names.
        /// </summary>
        public bool IsSaveAsNewShortcutVis
        {
            get
            {
                if (_data != null && _data.Record != null)
                {
                    uint assetType = _data.Record.AssetType;
                    IAssetTypeRegistry assetRegistry = PublicInterface.Get<IAssetTypeRegistry>();
                    if (assetType == assetRegistry.GetTypeIdByName("Picture") ||
                        assetType == assetRegistry.GetTypeIdByName("Audio") ||
                        assetType == assetRegistry.GetTypeIdByName("Video"))
                        return true;
                }
                return false;
            }
        }

        public SolidColorBrush SelectedBackground
        {
            get { return _SelectedBackground; }
            set
            {
                if (_SelectedBackground != value)
                {
                    _SelectedBackground = value;
                    OnPropertyChanged("SelectedBackground");
                }
            }
        }

        public SubProjectData Data
        {
            get { return _data; }
            set
            {
                if (_data != value)
                {
                    // IsSaveMenuItemVis is derived from Data, so its change is announced as well.
                    _data = value;
                    OnPropertyChanged("Data");
                    OnPropertyChanged("IsSaveMenuItemVis");
                }
            }
        }

        public MovieEditorModel MovieEditorModel { get; set; }

        #endregion

        #region UI Command

        public ICommand SaveCommand
        {
            get { return _saveCommand; }
        }

        /// <summary>
        /// The parameter must be a boxed SubProjectSaveType; the unboxing cast throws on anything
        /// else, including null.
        /// </summary>
        protected virtual void ExecuteSave(Object parameter)
        {
            if (this.MovieEditorModel == null)
                return;
            SubProjectSaveType saveType = (SubProjectSaveType)parameter;
            this.MovieEditorModel.SaveSubProject(this, saveType);
        }

        /// <summary>
        /// Without a model the command is disabled; otherwise the model decides for each save type.
        /// </summary>
        protected virtual bool CanExecuteSave(Object parameter)
        {
            if (this.MovieEditorModel == null)
                return false;
            SubProjectSaveType saveType = (SubProjectSaveType)parameter;
            return (this.MovieEditorModel.CanSaveSubProject(this, saveType));
        }

        public ICommand CloseCommand
        {
            get { return _closeCommand; }
        }

        protected virtual void ExecuteClose(Object parameter)
        {
            if (this.MovieEditorModel == null)
                return;
            this.MovieEditorModel.CloseSubProject(this);
        }

        /// <summary>
        /// A tab without Data can always close; otherwise only nodes with a Parent can, so the root
        /// project tab stays open.
        /// </summary>
        protected virtual bool CanExecuteClose(Object parameter)
        {
            if (this.Data == null)
                return true;

            return this.Data.Parent != null;
        }

        public ICommand TabItemSaveAsNewShortcut
        {
            get { return _tabItemSaveAsNewShortcut; }
        }

        /// <summary>
        /// Uses a fixed save type, while SaveCommand takes its type from the parameter.
        /// </summary>
        protected virtual void ExecuteTabItemSaveAsNewShortcut(Object parameter)
        {
            if (this.MovieEditorModel == null)
                return;
            this.MovieEditorModel.SaveSubProject(this, SubProjectSaveType.SaveAsNewShortcut);
        }

        #endregion

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no handler attached, nothing is raised.
        /// </summary>
        public void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }

}
