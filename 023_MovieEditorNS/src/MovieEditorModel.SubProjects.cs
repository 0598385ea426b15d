using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System;                                                   // Exception
using System.Windows.Media;                                     // BitmapImage
using System.Windows;                                           // Point, Rect
using Braveren.RenroTia.Api;                                        // PlaybackSpeedType
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;     // CurTabType
using Braveren.RenroTia.ElromexTools;                             // EditorModel
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.RenroTia.EditorComponents.Util;
using MovieEditorComponents = Braveren.RenroTia.EditorComponents.MovieEditorComponents;

// -----------------------------------------------------------------------
// MovieEditorModel uses the Pinnacle object model to play a sequence.
// -----------------------------------------------------------------------
namespace MovieEditorNS
{
    public partial class MovieEditorModel : EditorModel, IMovieEditorModel, IPublicInterface, INestedObjectEditorHost, IFeatureService, IExporting, IStuffInsert, ITitleInsert
    {
#if MOVIEEDITOR_NESTED_SUBPROJECTDATA // SubProjectData stands twice; the fuller copy (SubProjectData.cs) is built.
        /// <summary>
        /// 用于记录一个素材编辑器子对象相关的一些信息
        /// </summary>
        class SubProjectData
        {
            /// <summary>
            /// 记录子对象对象所在的DocumentID
            /// </summary>
            public ID DocID;

            /// <summary>
            /// 保存Document被打开的DocumentVersion
            /// </summary>
            public long InitDocumentVersion;

            /// <summary>
            /// 子对象的ObjectID
            /// </summary>
            public ID TargetID;

            /// <summary>
            /// 如果该子对象是由MediaBrowser打开时，那么该值是缓存的DbRecord，否则为null
            /// </summary>
            public DbRecord Record;

            /// <summary>
            /// 当子对象从MediaBrowser打开时，将已该对象所在的Document以供编辑，该值用来标记它们打开的模式
            /// </summary>
            public Guid EditID;

            /// <summary>
            /// 当项目树中的树节点被选中后,会调用commandSequece将控制权到TimeLine中显示对应的片段
            /// </summary>
            public ICommandSequence CommandSequence;

            /// <summary>
            /// 父节点，根节点为空
            /// </summary>
            public SubProjectData Parent = null;

            /// <summary>
            /// 叶子节点列表
            /// </summary>
            public List<SubProjectData> SubProjects = new List<SubProjectData>();

            /// <summary>
            /// 当前子工程的比较状态显示
            /// </summary>
            public VisibleTimespan? VisibleTimespan = null;

            /// <summary>
            /// 增加子节点
            /// </summary>
            public void Add(SubProjectData data)
            {
                data.Parent = this;
                SubProjects.Add(data);
            }

            /// <summary>
            /// 删除任意节点，会删除其下的所有叶子节点
            /// </summary>
            public bool Delete(SubProjectData data)
            {
                data.Parent = null;
                return SubProjects.Remove(data);
            }

            /// <summary>
            /// 查找指定TargetID数据
            /// </summary>
            public SubProjectData FindTargetData(ID id)
            {
                if (TargetID == id)
                {
                    return this;
                }

                foreach (SubProjectData item in SubProjects)
                {
                    SubProjectData ret = item.FindTargetData(id);
                    if (ret != null)
                    {
                        return ret;
                    }
                }

                return null;
            }

            /// <summary>
            /// 删除无效数据节点
            /// </summary>
            public void DeleteInvalidNode(IDocument doc)
            {
                List<SubProjectData> removeList = new List<SubProjectData>();
                foreach (SubProjectData item in SubProjects)
                {
                    if (doc.GetObject(item.TargetID) == null)
                    {
                        removeList.Add(item);
                    }
                    else
                    {
                        item.DeleteInvalidNode(doc);
                    }
                }

                foreach (SubProjectData item in removeList)
                {
                    Delete(item);
                }
            }
        }
#endif

        #region MetaData

        #region TimelineModel
        /// <summary>
        /// 当前正在编辑的子工程
        /// </summary>
        public bool IsDefaultDocData
        {
            get { return _defaultDocData == _currentData; }
        }
        #endregion

        public string SubProjectName
        {
            get
            {
                if (SelectedProject != null)
                {
                    return SelectedProject.Name;
                }
                return null;
            }
        }

        /// <summary>
        /// 当前編輯對象列表
        /// </summary>
        public ObservableCollection<SubProjectStruct> Projects { get { return _projects; } }

        /// <summary>
        /// 項目列表的可見性
        /// </summary>
        public bool IsProjectTabEnable { get { return _projects.Count > 1; } }

        /// <summary>
        /// 設置當前對象
        /// </summary>
        public SubProjectStruct SelectedProject
        {
            get { return _selectedProject; }
            set
            {
                if (_selectedProject != value)
                {
                    _selectedProject = value;
                    // The three steps below run in a fixed order: first the incoming node's
                    // document is refreshed against the outgoing one, then the undo history of the
                    // node being left is merged, and only after that does _currentData move to the
                    // new node. If _currentData were reassigned first, TryMergeDocumentVersion
                    // would merge the history of the wrong node.
                    if (value != null)
                    {
                        RefreshDocument(value.Data, _currentData, false);

                        TryMergeDocumentVersion();
                        _currentData = value.Data;
                        SetTimelineEnableState();
                        ResetDocumentAndSequence();

                        //this is running in ui thread and may take long time
                        RefreshEditorHintText();
                        RefreshTab();
                        RefreshPreviewContent(true);
                    }
                    OnPropertyChanged("SelectedProject");
                }
            }
        }

        /// <summary>
        /// 合并无修改时产生的UndoStack
        /// </summary>
        private void TryMergeDocumentVersion()
        {
            // A merge happens only for a sub-project that shares the root document. The root
            // itself, or a node in another document, keeps all of its undo history.
            if (_currentData != null && _currentData != _defaultDocData && _currentData.DocID == _defaultDocData.DocID)
            {
                // purge between._initialSubDocumentVersion and Document.DocumentVersion
                Document.PurgeBetween(_initialSubDocumentVersion, Document.DocumentVersion);
            }
        }

        /// <summary>
        /// InitDocumentModel时调用，创建根节点
        /// </summary>
        private void CreateRootData(ID objectId)
        {
            // The default node stands for the object the editor was opened on. It records the
            // document version at open time and the command sequence that owns it, so every
            // sub-project opened from it later is laid out against this node.
            _defaultDocData = new SubProjectData();
            _defaultDocData.DocID = Document.DocumentId;
            _defaultDocData.InitDocumentVersion = Document.DocumentVersion;
            _defaultDocData.TargetID = objectId;
            _defaultDocData.CommandSequence = CommandSequence;

            _currentData = _defaultDocData;

            // _rootData is a hidden sentinel whose TargetID is never set, so WalkProjects skips
            // it. The default node and every top-level node opened from the media browser are its
            // children, which keeps them side by side as siblings.
            _rootData = new SubProjectData();
            _rootData.Add(_defaultDocData);

            SetTimelineEnableState();

            RefreshProjects();
            RefreshEditorHintText();
            // A single tab can only be the default node, so it is selected straight away and the
            // tab strip never starts with nothing selected.
            if (Projects.Count == 1)
            {
                SetSelectedProject(Projects[0]);
            }
        }

        /// <summary>
        /// 用于显示当前编辑对象色彩
        /// </summary>
        public string TextBlockDefaultColor
        {
            get { return _textBlockDefaultColor; }
            set
            {
                if (_textBlockDefaultColor != value)
                {
                    _textBlockDefaultColor = value;
                    OnPropertyChanged("TextBlockDefaultColor");
                }
            }
        }

        /// <summary>
        /// 更新项目列表视图
        /// </summary>
        private void WalkProjects(SubProjectData data, ObservableCollection<SubProjectStruct> projects, ref int nIndex)
        {
            // Returning here leaves nIndex unchanged, which means RefreshProjects then clears
            // every tab that comes after this point.
            if (projects == null)//视图层必须先拿到对象
                return;

            // The sentinel root gets no tab of its own. Only its descendants are listed, visited
            // in depth-first order.
            if (data != _rootData)
            {
                String projectName = string.Empty;
                bool closeEnable = true;
                bool selectedState = false;

                //刷新子对象名称，并且获取选中状态
                if (data == _defaultDocData)
                {
                    closeEnable = false;
                    projectName = this.Name;
                }
                else
                {
                    // A missing document manager, or an empty name further down, returns without
                    // increasing nIndex. That node and its whole subtree are left out of the tab
                    // list, and leftover tabs are trimmed afterwards.
                    IDocumentManager docMgr = PublicInterface.Get<IDocumentManager>();
                    if (docMgr == null)
                        return;

                    IDocument doc = docMgr.GetDocument(data.DocID);
                    IObjectSnapshot snap = doc == null ? null : doc.GetObject(data.TargetID);
                    IBaseClip seq = snap == null ? null : snap.As<IBaseClip>();
                    IDbObject dbObj = SequenceHelper.GetClipDbObject(seq);

                    int dotPos = -1;
                    // Nodes opened from the media browser take their name from the cached record.
                    // These are also the only nodes that get the highlighted tab colour.
                    if (data.Record != null)
                    {
                        //root and child. use DBRecord in priority
                        selectedState = true;
                        projectName = data.Record.DisplayName;
                    }
                    else if (dbObj != null && dbObj.Record != null)
                    {
                        //use DBRecord in priority
                        dotPos = dbObj.Record.DisplayName.LastIndexOf('.');
                        projectName = dbObj.Record.DisplayName;
                    }
                    else if (snap != null && !string.IsNullOrEmpty(snap.Name))
                    {
                        //use objectSanpShot
                        dotPos = snap.Name.LastIndexOf('.');
                        projectName = snap.Name;
                    }

                    //Remove Suffix
                    projectName = dotPos > -1 ? projectName.Substring(0, dotPos) : projectName;

                    if (string.IsNullOrEmpty(projectName))//if doc is not load OR objSnapshot is not exist, then null
                        return;
                }

                //关联显示对象和内部数据
                if (projects.Count > nIndex)
                {
                    projects[nIndex].Data = data;
                    projects[nIndex].Name = projectName;
                    projects[nIndex].IsCloseEnable = closeEnable;
                    if (data != _defaultDocData)
                    {
                        projects[nIndex].SelectedBackground.Color = selectedState
                            ? Color.FromArgb(0xb2, 33, 255, 0)
                            : Color.FromRgb(0x6f, 0xa6, 0xd2);//启用或者激活文件对象，切换时动态切换辨认颜色
                    }
                    else
                    {
                        projects[nIndex].SelectedBackground.Color = Color.FromRgb(0xfb, 0x83, 0x00);//Object Color
                    }
                }
                else
                {
                    // The library's current group and browser type are captured when the tab is
                    // created, so the tab can later reopen the library in that same state.
                    string group = BrowserModel.LibraryModel.CurrentViewFilterPreset.GroupName;//获取当前显示的，以便打开
                    BrowserType cType = BrowserModel.LibraryModel.GetCurrentBrowserType();//获取当前状态，供SelectedProject使用以便打开初始页面
                    SolidColorBrush color = selectedState
                        ? new SolidColorBrush(Color.FromArgb(0xb2, 33, 255, 0))
                        : new SolidColorBrush(Color.FromRgb(0x6f, 0xa6, 0xd2));

                    projects.Add(new SubProjectStruct()
                        {
                            Data = data,
                            Name = projectName,
                            IsCloseEnable = closeEnable,
                            MovieEditorModel = this,
                            SelectedBackground = color,
                            OpenLibraryBrowserType = cType, OpenLibraryGroupName = group
                        });
                }

                nIndex++;
            }

            foreach (var item in data.SubProjects)
            {
                WalkProjects(item, projects, ref nIndex);
            }
        }

        /// <summary>
        /// 设置editor中的各种关系对象
        /// </summary> 
        private void ResetDocumentAndSequence()
        {
            RefreshProjects();

            // The tab list is rebuilt before this check, so it gets refreshed even when the
            // current object can no longer be resolved.
            if (_currentData == null || Document == null || !Document.IsValid)
            {
                return;
            }

            IObjectSnapshot snap = Document.GetObject(_currentData.TargetID);
            if (snap == null)
            {
                return;
            }

            ISequence seq = snap.As<ISequence>();
            if (seq == null)
            {
                return;
            }

            // A nested node that has no sequence of its own gets a fresh sub-sequence of the
            // root's command sequence on every switch, because the result is never stored back on
            // the node.
            if (_currentData == _defaultDocData || _currentData.CommandSequence != null)
                CommandSequence = _currentData.CommandSequence;
            else
                CommandSequence = _defaultDocData.CommandSequence.CreateCommandSubSequence("SubProjectData " + _currentData.TargetID);

            // This flag is held true only while the player is closed and the tab model and
            // Sequence are re-pointed.
            _isSetDocumentAndSequence = true;
            ClosePlayer();
            if (_movieEditorTabModel != null)
            {
                _movieEditorTabModel.SetDocumentAndSequence(Document, seq);
            }
            RefreshTab();

            Sequence = seq;
            SetDocumentToPlayer();

            // This is the baseline for TryMergeDocumentVersion. Edits made after this point and
            // before the next switch can be purged as a single block.
            _initialSubDocumentVersion = Document.DocumentVersion;

            _isSetDocumentAndSequence = false;

            _timelineModel.TimelineEditTool = TimelineEditTools.Normal;

            if (_currentData.VisibleTimespan.HasValue)
            {
                _timelineModel.VisibleTimespan = _currentData.VisibleTimespan.Value;
            }

            //update timelineModle's currentObject
            foreach (var item in Projects)
            {
                if (item.Data == _currentData)
                {
                    SetSelectedProject(item);
                    return;
                }
            }

            //如果找不到对象，是因为有对象被删除了，默认指定根对象
            if (Projects.Count > 0)
            {
                SetSelectedProject(Projects[0]);
            }
        }

        /// <summary>
        /// 少量改变其变更项目列表的东西使用该方法
        /// </summary>
        private void RefreshProjects()
        {
            int currentIndex = 0;
            WalkProjects(_rootData, _projects, ref currentIndex);

            // Any tabs beyond the nodes that were visited belong to nodes that were closed or
            // dropped, so they are removed from the end.
            while (_projects.Count > currentIndex)
            {
                _projects.RemoveAt(currentIndex);
            }

            OnPropertyChanged("IsProjectTabEnable");
        }

        /// <summary>
        /// 查找用于子对象的所属节点
        /// </summary>
        private SubProjectData FindTargetData(ID objectId)
        {
            if (_rootData != null)
                return _rootData.FindTargetData(objectId);

            return null;
        }

        #region 数据变更的响应
        /// <summary>
        /// 只要触发该事件，都认为使用新的对象进行编辑
        /// </summary>
        public bool OnOpenSubProject(IObjectsInDocument ids)
        {
            IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();
            if (!pixieHandler.IsFeatureEnabled(PixieFeatureenum.Movie_Editor_Support_Nest_Project))
                return false;

            ObjectsInDocument objs = ids as ObjectsInDocument;
            // Only the first object of the request is opened. An empty or non-ObjectsInDocument
            // request is rejected before any command runs.
            if (objs == null || objs.Document == null || objs.AllObjects.Count() == 0)
                return false;

            IObjectSnapshot snap = objs.Document.GetObject(objs.AllObjects[0]);
            if (snap == null)
                return false;

            ISequence seq = snap.As<ISequence>();
            if (seq == null)
                return false;

            Guid editId = Guid.NewGuid();
            //先准备好，commandsequence
            ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
            ISequenceSetIsEditCommand setEditCMD = registry.CreateCommand<ISequenceSetIsEditCommand>();//用于切换文件状态，打开新文件
            setEditCMD.SetEditMode(SequenceEditMode.Edit);
            setEditCMD.SetSequence(seq.ObjectId);
            setEditCMD.EditID = editId;
            // The edit-mode command runs only if the context lock is acquired. Either way, the
            // node is still opened below.
            if (CommandSequence.TryLockContext(setEditCMD))//已经占据1资源，
            {
                CommandSequence.Execute(setEditCMD);
            }
            //刷新文档，否则创建新数据（日志）时，不会从数据库中取得最新数据，造成异常
            Document.Refresh();
            // The new node is nested under the current one (addToRoot false) and shares its
            // command sequence through a sub-sequence.
            return RefreshCurrentData(seq.ObjectId, editId, null, false);
        }

        /// <summary>
        /// 关闭子对象，与保存不同，强制对象在关闭时只能保存一次
        /// 但如果只是改变名称的情况，不会保存模板更改
        /// </summary>
        public void CloseSubProject(SubProjectStruct project)
        {
            // The default node cannot be closed, which matches its tab being built with
            // IsCloseEnable false.
            if (project.Data == _defaultDocData)
                return;

            bool cancel,isVariation,isSaveAsNew;
            String strTemplateNmme;
            // If the user cancels the save prompt, the whole close is aborted before any state
            // changes.
            AskMediaToSave(project, out cancel,out isVariation, out isSaveAsNew,out strTemplateNmme);
            if (cancel) return;

            //先执行对相关资源的变更
            if (project.Data == _currentData)
            {
                TryMergeDocumentVersion();
                // A node that has no Record is nested, so focus returns to its parent. A
                // browser-opened top-level node passes focus to the sibling before it, or to the
                // default node if it is the first one.
                if (project.Data.Record == null)
                {
                    //关闭二级对象马上退出
                    _currentData = _currentData.Parent;
                }
                else
                {
                    //关闭一级对象，需要到下一个一级对象
                    int indexOfRootChild = _rootData.SubProjects.IndexOf(_currentData);
                    _currentData = indexOfRootChild - 1 >= 0 ? _rootData.SubProjects[indexOfRootChild - 1] : _defaultDocData;
                }
                SetTimelineEnableState();
            }

            IAssetTypeRegistry legalAssetTypes = PublicInterface.Get<IAssetTypeRegistry>();
            // These saves run before the node is removed from the tree, because they still read
            // its data.
            if (project.Data.DocID != _defaultDocData.DocID
                && project.Data.Record != null)
            {
                // Media must be checked for changes before removing the data from _rootData.SubProjects
                // Title requires detail to restore the document
                if (IsTitleType(project.Data.Record.AssetType))
                {
                    SaveTitleAs(true, true);
                }
                else if (isVariation && IsMediaType(project.Data.Record.AssetType))
                {
                    SaveVariation(project.Data);
                }
                else if (isSaveAsNew && IsMediaType(project.Data.Record.AssetType))
                {
                    SaveNewVariation(project.Data, true, strTemplateNmme);
                }             
            }
            // The argument order is reversed compared with SelectedProject: here the destination
            // comes first and the node being closed second.
            RefreshDocument(_currentData, project.Data, true);

            // Delete searches the whole tree, so a nested node is removed from its own parent's
            // child list too.
            _rootData.Delete(project.Data);

            // Closing a node from another document requires re-pointing the document and sequence.
            // For the same document, only the tabs are rebuilt.
            if (project.Data.DocID != _defaultDocData.DocID)
            {
                ResetDocumentAndSequence();
            }
            else
            {
                RefreshProjects();
            }

            RefreshPreviewContent(false);

            //this is running in ui thread and may take long time
            RefreshEditorHintText();
        }

        public bool CanSaveSubProject(SubProjectStruct project, SubProjectSaveType saveType)
        {
            if (project == null || project.Data == null || Document == null || !Document.IsValid)
                return false;

            if (project.Data == _defaultDocData)
                return true;

            //media need to be save back if we need to reload later
            if (saveType != SubProjectSaveType.Save)
                return true;

            IObjectSnapshot snap = Document.GetObject(project.Data.TargetID);
            ISequence seq = snap == null ? null : snap.As<ISequence>();
            IBaseClip clip = seq == null ? null : seq.As<IBaseClip>();
            IDbObject dbObj = SequenceHelper.GetClipDbObject(clip);
            DbFileRecord fileRec = dbObj == null ? null : dbObj.Record as DbFileRecord;

            if (fileRec == null)
                return false;

            IDocumentManager docMgr = PublicInterface.Get<IDocumentManager>();
            if (!docMgr.IsDocumentEdited(fileRec.FullPath))
                return true;

            return false;
        }

        public void SaveSubProject(SubProjectStruct project, SubProjectSaveType saveType)
        {
            if (project == null || project.Data == null || Document == null || !Document.IsValid)
                return;

            //用于保存顶层的对象
            if (project.Data == _defaultDocData)
            {
                //执行save的默认动作，保存主对象
                if (saveType == SubProjectSaveType.SaveAs)
                {
                    SaveAsCommand.Execute(null);
                }
                else if (saveType == SubProjectSaveType.Save)
                {
                    SaveCommand.Execute(null);
                }
            }
            else //用于保存二级对象，二级对象将替代为被修改的对象
            {
                IObjectSnapshot snap = Document.GetObject(project.Data.TargetID);
                ISequence seq = snap == null ? null : snap.As<ISequence>();
                if (seq == null)
                {
                    return;
                }


                if (saveType == SubProjectSaveType.SaveAs)
                {
                    //use base SaveDialog to get Path info
                    string path = String.Empty;
                    // The prompt's default name comes from SelectedProject and not from the
                    // project argument.
                    if (!AskNewLocation(String.Empty, ref path, true, SelectedProject.Name))
                        return;

                    // The import runs only after a successful save, so a failed save never adds a
                    // library entry.
                    if (!SaveSequenceToLibrary(seq, path))
                        return;

                    //use the AmeAdapter to import it to library （如果保存的目标与当前视图都是在“最新集”下，不应该显示）
                    bool refresh = !IsCurrentViewFilterIsLatestCollection();
                    ImportFile(path, refresh);
                }
                else if (saveType == SubProjectSaveType.Save)
                {
                    SaveSequenceToLibrary(seq, String.Empty);
                    //没有更改路径，应该不需要加载
                }
                else if (saveType == SubProjectSaveType.SaveAsNewTitle)
                {
                    SaveTitleAs(true, false);
                }
                else if (saveType == SubProjectSaveType.SaveAsNewShortcut)
                {
                    string strName = createSaveAsName(project);

                    SaveDialogNS.SaveDialog dialog = new SaveDialogNS.SaveDialog(true, project.Name, false, true, strName, true);
                    dialog.ShowDialog();
                    string name = dialog.SaveName;
                    bool canceled = dialog.WasCanceled;
                    if (!canceled)
                        SaveNewVariation(project.Data, true, name);
                }
            }
        }
        public string createSaveAsName(SubProjectStruct project)
        {
            string strName = project.Name;

            IDocumentManager docMgr = PublicInterface.Get<IDocumentManager>();
            if (docMgr != null)
            {
                DbRecord record = project.Data.Record;

                //获取记录的那个媒体文件，查看其子媒体文件的数量
                int subCount = record == null ? 0 : docMgr.GetSubClipCounts(record.Guid);

                if (subCount == 0)
                {
                    return strName;
                }

                // The count goes before the first dot. For example, with 2 sub-clips "Clip.mov"
                // becomes "Clip(2).mov", and "Clip" becomes "Clip(2)".
                int dot = strName.IndexOf('.');
                string suffix = String.Format("({0})", subCount);

                if (dot >= 0)
                {
                    strName = strName.Insert(dot, suffix);
                }
                else
                {
                    strName += suffix;
                }
            }
            return strName;
        }
        /// <summary>
        /// 保存工程到库中
        /// </summary>
        private bool SaveSequenceToLibrary(ISequence seq, string path)
        {
            String newPath = String.Empty;
            // An empty path means saving back to the clip's own file. That fails when the clip has
            // no file record.
            if (String.IsNullOrEmpty(path))
            {
                IBaseClip clip = seq == null ? null : seq.As<IBaseClip>();
                IDbObject dbObj = SequenceHelper.GetClipDbObject(clip);
                DbFileRecord fileRec = dbObj == null ? null : dbObj.Record as DbFileRecord;

                if (fileRec == null)
                    return false;

                newPath = fileRec.FullPath;
            }
            else
            {
                newPath = path;
            }

            IDocumentManager docMgr = PublicInterface.Get<IDocumentManager>();
            if (docMgr.IsDocumentEdited(newPath))//如果文档已经被其他应用修改，那么将失败
            {
                string message = StringTranslator.GetString("MNS.NestedProject.WarnSaveError");
                string caption = StringTranslator.GetString("Desktop.RuntimeSettings.Header");
                Braveren.AppFramework.WPF.BraverenMessageBox.Show(message, caption, MessageBoxButton.OK);
                return false;
            }

            return docMgr.SaveDocument(seq.ObjectId, newPath, false, true, false);
        }
        #endregion

        /// <summary>
        /// 如果当前处于Default状态，那么自动检查失效的project
        /// </summary>
        private void CheckSubProjectValid()
        {
            // Pruning is done only while the default object is being edited, so the current node
            // is never removed from under the timeline.
            if (IsDefaultDocData)
            {
                _defaultDocData.DeleteInvalidNode(Document);
                RefreshProjects();
            }
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <returns>假如无法将对象设置为当前对象，返回false表示可能存在错误</returns>
        private bool RefreshCurrentData(ID objectID, Guid editID, DbRecord record, bool addToRoot)
        {
            // Reopening an object that is already in the tree reuses its node, only updating the
            // edit ID, so the same object never appears twice.
            SubProjectData data = FindTargetData(objectID);//新建一个ID相同也可以，判断是否已经打开
            if (data != null)//已经打开对象
            {
                data.EditID = editID;
                _currentData = data;
                SetTimelineEnableState();
                ResetDocumentAndSequence();

                //this is running in ui thread and may take long time
                RefreshEditorHintText();

                return true;
            }

            data = new SubProjectData();
            data.DocID = Document.DocumentId;
            data.InitDocumentVersion = Document.DocumentVersion;
            data.Record = record;
            data.EditID = editID;
            data.TargetID = objectID;
            // Top-level nodes get their own new "LibraryEditor" command sequence. Nested nodes get
            // a sub-sequence later, in ResetDocumentAndSequence.
            if (addToRoot)
            {
                CreateCommandSequence("LibraryEditor", null);
                data.CommandSequence = CommandSequence;
                _rootData.Add(data);
            }
            else
            {
                _currentData.Add(data);
            }
            _currentData = data;
            SetTimelineEnableState();
            ResetDocumentAndSequence();

            //this is running in ui thread and may take long time
            RefreshEditorHintText();

            return true;

        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Create the metadata bag for this view
        /// </summary>
        protected virtual ValuePropertyBag CreateMetaDataBag()
        {
            // Create a new bag for this view
            ValuePropertyBag viewBag = new ValuePropertyBag("MovieEditorModel");
            // Add / Attach all contained properties to this bag
            ValuePropertyString valueString = new ValuePropertyString(
                "NavigationMode", "Navigation Mode", "Hint", string.Empty, false, true, false, false, string.Empty);
            valueString.Value = NavigationMode;
            viewBag.AddProperty(valueString);

            // The height is stored only when it has been set, which means an unset NaN is never
            // written to the metadata.
            if (!double.IsNaN(NavigationHeight))
            {
                ValuePropertyDouble height = new ValuePropertyDouble("NavigationHeight", "", 0d, double.MaxValue, 0d, 0.01d, true, true, false, null);
                height.Value = NavigationHeight;
                viewBag.AddProperty(height);
            }

            // Create a bag for the metadata that the database cares about
            ValuePropertyBag databaseBag = new ValuePropertyBag(MOVIEEDITORMETADATATAG);
            // Add the view to the top level
            databaseBag.Add(viewBag);

            return databaseBag;
        }

        /// <summary>
        /// 可见性，用于子对象中
        /// </summary>
        public virtual ToolBarVisibleItemsCollection ToolBarVisibleItems
        {
            get
            {
                if (_toolBarVisibleItems == null)
                {
                    _toolBarVisibleItems = new ToolBarVisibleItemsCollection("MovieToolbarVisibleItems")
                    {
                        Items =
                    {
                        {"ChapterName", false},
                        {"CreateChapterMarker", false}
                    }
                    };
                }

                return _toolBarVisibleItems;
            }
        }
        #endregion


        #region EditActions
        private bool IsPointInPreviewItem(Point pt, Rect contentRect, uint uTrackIndex, uint uClipIndex)
        {
            IReCalcSplitGraphCommand reCalcCommand = CreateCommand<IReCalcSplitGraphCommand>();

            List<TGPoint> areaPointList = new List<TGPoint>();
            // When the track has a split-screen area polygon, the hit test uses that polygon and
            // skips the rectangle test. The point is normalised to 0..1 of the content rect, so
            // for example (320,180) in a 640x360 rect becomes (0.5,0.5).
            if (reCalcCommand.GetAreaByTrackIndex(Document,
                                                  Sequence.ObjectId,
                                                  uTrackIndex,
                                                  ref areaPointList)
                && areaPointList.Count > 0)
            {
                return reCalcCommand.IsPointInPolygon(
                    new TGPoint(pt.X / contentRect.Width,
                              pt.Y / contentRect.Height),
                              areaPointList,
                              contentRect.Width,
                              contentRect.Height);
            }

            ITrack curTrack = Sequence.GetTrack(uTrackIndex);
            IBaseClip curClip = curTrack.GetClip(uClipIndex);
            PropertyParam paramPip = new PropertyParam();
            PipRectParam paramPipRect = new PipRectParam();

            if (curTrack == null || !SequenceHelper.GetProperty(curTrack, uClipIndex,
                SequenceHelper.TimelineTimeToClipTime(TimelineModel.ScrubberTime, curTrack, uClipIndex),
                ref paramPip))
                return false;

            //有效性判断
            bool ret = SequenceHelper.CalcuFrame(curClip, contentRect.X, contentRect.Y, contentRect.Width,
                                                    contentRect.Height, paramPip, ref paramPipRect, false);
            if (ret == false)
            {
                return false;
            }

            // 将坐标旋转回去
            Point pointAfterRotate = SequenceHelper.RotationPoint(
                new Point(pt.X - paramPipRect.CenterPoint.X,
                          pt.Y - paramPipRect.CenterPoint.Y),
                paramPip.Rotation / 180.0 * Math.PI);

            //判断归一化坐标是否在矩形区域中
            if (Math.Abs(pointAfterRotate.X) < paramPipRect.Width / 2.0 && Math.Abs(pointAfterRotate.Y) < paramPipRect.Height / 2.0)
                return true;

            return false;
        }

        public void OnTimeLinePreviewDoubleClick(Point pt, Rect contentRect)
        {
            uint csClipCount = Sequence.GetTrackCount();
            // Tracks are scanned from index 0 upward, and the first clip hit wins, so a lower
            // track index takes precedence over a higher one where clips overlap.
            for (uint i = 0; i < csClipCount; i++)
            {
                if (Sequence.IsTrackCollapsed(i))
                    continue;

                IList<uint> clipIndexLst = GetClip(i, TimelineModel.ScrubberTime);
                foreach (uint val in clipIndexLst)
                {
                    if (IsPointInPreviewItem(pt, contentRect, i, val))
                    {
                        //选中对应的clip，触发PreviewView的选择事件
                        TimelineModel.DoEditAction(
                            EditActions.Timeline,
                            EditActionType.LeftMouseSingleClick,
                            new MovieEditorComponents.EditActionParameterSelect(i, i, TimelineModel.ScrubberTime,
                                                                               TimelineModel.ScrubberTime,
                                                                               SelectionType.Replace, true));

                        //这个地方需要使用无超时的Document.Refresh()
                        List<ObjectChangedInfo> list = Document.Refresh();
                        // A null result is retried every 100 ms with no limit, so the UI thread
                        // blocks until the refresh succeeds. This keeps the selection visible in
                        // the document before the mode switches to PiP.
                        while (list == null)
                        {
                            System.Threading.Thread.Sleep(100);
                            list = Document.Refresh();
                        }

                        //切换为编辑Pip模式
                        if (TimelineModel.PipEditMode == PipEditMode.None)
                            TimelineModel.PipEditMode = PipEditMode.Scale;

                        return;
                    }
                }
            }
        }

        private void OnTabModelCurTabChanged()
        {
            if (Sequence == null || Document == null || !Sequence.Valid ||
                !Document.IsValid)
                return;

            List<PipInfo> list = SelectedClipList;
            if (list.Count == 0)
                return;

            ITrack curTrack = Sequence.GetTrack(list[0].TrackIndex);
            IBaseClip curClip = curTrack.GetClip(list[0].ClipIndex);
            bool curClipIsEffect = (curClip.As<IEffectSource>() != null);

            bool changeSel = false;

            //在Pip状态切换不需要改变选中状态
            if (curClipIsEffect && _movieEditorTabModel.CurTab == CurTabType.Editor)
            {
                changeSel = true;
            }

            // The scan below runs only when the effect tab is opened while an effect clip is
            // selected.
            if (!changeSel)
                return;

            uint nTrackCount = Sequence.GetTrackCount();
            PropertyParam paramPip = new PropertyParam();
            for (uint i = 0; i < nTrackCount; i++)
            {
                curTrack = Sequence.GetTrack(i);
                if (curTrack == null || Sequence.IsTrackCollapsed(i))
                    continue;

                //没指定目标就跳过
                IList<uint> clipIndexLst = GetClip(i, TimelineModel.ScrubberTime);
                foreach (uint val in clipIndexLst)
                {
                    curClip = curTrack.GetClip(val);
                    //当前为效果控制界面，则
                    if (
                        curClipIsEffect &&
                        curClip.As<IEffectSource>() == null &&
                        SequenceHelper.GetProperty(curTrack, val,
                                                   SequenceHelper.TimelineTimeToClipTime(TimelineModel.ScrubberTime, curTrack, val), ref paramPip))
                    {
                        //选中对应的clip，触发PreviewView的选择事件
                        TimelineModel.DoEditAction(
                            EditActions.Timeline,
                            EditActionType.LeftMouseSingleClick,
                            new MovieEditorComponents.EditActionParameterSelect(i, i, TimelineModel.ScrubberTime,
                                                                                TimelineModel.ScrubberTime,
                                                                                SelectionType.Replace, true));
                        return;
                    }

                    //如果当前状态非效果，直接点亮有效果的素材，防止上次选择的素材无效果，导致效果界面无素材可用，选第一个有效果的素材
                    if (!curClipIsEffect && curClip.As<IEffectSource>() != null)
                    {
                        //选中对应的clip，触发PreviewView的选择事件
                        TimelineModel.DoEditAction(
                           EditActions.Timeline,
                           EditActionType.LeftMouseSingleClick,
                           new MovieEditorComponents.EditActionParameterSelect(i, i, TimelineModel.ScrubberTime,
                                                                               TimelineModel.ScrubberTime,
                                                                               SelectionType.Replace, true));
                        return;
                    }
                }
            }
        }

        #endregion

        #region Edit
        /// <summary>
        /// pip选项事件
        /// </summary>
        public void OnTurnOnPip()
        {
            uint csTrackCount = Sequence.GetTrackCount();
            PropertyParam paramPip = new PropertyParam();

            //先找选中状态的pip对象
            for (uint i = 0; i < csTrackCount; i++)
            {
                ITrack track = Sequence.GetTrack(i);
                if (track == null || Sequence.IsTrackCollapsed(i) || track.GetTrackType() == TrackType.Effect) continue;

                IList<uint> clipIndexLst = GetClip(i, TimelineModel.ScrubberTime);
                foreach (uint val in clipIndexLst)
                {
                    // If a selected PiP-capable clip is already under the scrubber, the current
                    // selection is kept.
                    if (track.IsSelected(val) && SequenceHelper.GetProperty(track, val,
                        SequenceHelper.TimelineTimeToClipTime(TimelineModel.ScrubberTime, track, val), ref paramPip))
                    {
                        return;
                    }
                }
            }

            //如果没有，就将顶层的对象选中
            for (uint i = 0; i < csTrackCount; i++)
            {
                ITrack track = Sequence.GetTrack(i);
                if (track == null || Sequence.IsTrackCollapsed(i) || track.GetTrackType() == TrackType.Effect)
                    continue;

                IList<uint> clipIndexLst = GetClip(i, TimelineModel.ScrubberTime);
                foreach (uint val in clipIndexLst)
                {
                    if (SequenceHelper.GetProperty(track, val,
                        SequenceHelper.TimelineTimeToClipTime(TimelineModel.ScrubberTime, track, val), ref paramPip))
                    {
                        //选中对应的clip，触发PreviewView的选择事件
                        TimelineModel.DoEditAction(
                            EditActions.Timeline,
                            EditActionType.LeftMouseSingleClick,
                            new MovieEditorComponents.EditActionParameterSelect(i, i, TimelineModel.ScrubberTime,
                                                                               TimelineModel.ScrubberTime,
                                                                               SelectionType.Replace, true));
                        return;
                    }
                }
            }


        }
        #endregion

        public void QueryCommand(ValuePropertyQueryCommandBaseParameter p)
        {
            // Only the add-LUT query is handled here. Any other parameter type is ignored
            // silently.
            if (p is ValuePropertyQueryCommand_AddLUTGUID)
            {
                QueryCommand_AddLUTGUID(p as ValuePropertyQueryCommand_AddLUTGUID);
            }
        }

        private void QueryCommand_AddLUTGUID(ValuePropertyQueryCommand_AddLUTGUID p)
        {
            ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
            ISequenceAddLUTCommand cmd = registry.CreateCommand<ISequenceAddLUTCommand>();
            cmd.IsSubcommand = p.IsSubcommand;
            cmd.GuidContent = p.Guid;
            cmd.File = p.File;
            cmd.SetSequence(this.Sequence.ObjectId);
            cmd.SetEditMode(SequenceEditMode.Edit);
            // This runs on the command sequence of the current node, so the LUT change lands in
            // that sub-project's undo history.
            CommandSequence.Execute(cmd);
        }

    }
}
