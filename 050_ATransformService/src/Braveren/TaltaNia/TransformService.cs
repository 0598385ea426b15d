/*
 * Keeps one shared service that holds a list of registered transformer enumerators, lists their
 * transformers and editor descriptions filtered by a chosen target engine and target type, and
 * remembers one enumerator as the current selection. Most work on the current transformer (running
 * it, presets, parameter sets, disk-space estimates, custom XML) is passed to that selected
 * enumerator, with null or false returned when nothing is selected. Enumerators report back
 * through the host methods, which raise the matching public events with this service as sender.
 * Save and Load write the target engine and type, the selected operator id, the transformation
 * type and the path of a temporary collection document to an XML string and read them back. Load
 * clears the selection before it restores the engine, type and operator id, and only then applies
 * the saved parameter set and mark points.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// The constructor is protected, so other code reaches the shared object through Instance;
    /// members that read or change the enumerator list or the selection lock on this object.
    /// </summary>
    public class TransformService : ITransformerService, ITransformerEnumeratorHost, IDisposable
    {
        /// <summary>
        /// Creates the service on first call while holding a lock on the type object, so concurrent
        /// first callers get the same instance; every later call returns that object until Shutdown
        /// clears it.
        /// </summary>
        public static TransformService Instance()
        {
            lock (typeof(TransformService))
            {
                if (_instance == null)
                {
                    _instance = new TransformService();
                }

                return _instance;
            }
        }
        /// <summary>
        /// Disposes the shared instance and forgets it, so the next Instance call builds a new
        /// service with no registered enumerators and no selection; Dispose here does not release
        /// the registered enumerators, which only UnRegisterTransformerEnumerator disposes.
        /// </summary>
        public static void Shutdown()
        {
            lock (typeof(TransformService))
            {
                if (_instance == null)
                {
                    return;
                }
                var service = _instance;
                if (null != service) service.Dispose();
                _instance = null;
            }
        }
        /// <summary>
        /// Guid.Empty means no engine filter: Transformers and EditorDescriptions then include
        /// every enumerator.
        /// </summary>
        public virtual Guid TargetEngine
        {
            get
            {
                return _selectedTargetEngine;
            }
            set
            {
                lock (this)
                {
                    // Setting the same value returns early, so no change events fire for it.
                    if (_selectedTargetEngine == value)
                        return;
                    _selectedTargetEngine = value;
                    // Transformers is announced as changed too, because its contents are filtered
                    // by this engine.
                    OnPropertyChanged("TargetEngine");
                    OnPropertyChanged("Transformers");
                }
            }
        }
        /// <summary>
        /// The target type feeds IsDeviceOrMyDVDType, which decides which operators Transformers
        /// lists.
        /// </summary>
        public virtual Guid TargetType
        {
            get
            {
                return _selectedTargetType;
            }
            set
            {
                lock (this)
                {
                    if (_selectedTargetType == value)
                        return;
                    _selectedTargetType = value;
                    OnPropertyChanged("TargetType");
                    OnPropertyChanged("Transformers");
                }
            }
        }
        /// <summary>
        /// DocumentIdChanged fires on every call, even when the id is unchanged; the result is true
        /// only for a non-zero id, so SetDocument(0) raises the event and returns false.
        /// </summary>
        public virtual bool SetDocument(uint documentId)
        {
            _documentId = documentId;
            OnDocumentIdChanged(new EventArgs());
            return _documentId != 0;
        }
        public virtual uint DocumentId => _documentId;
        /// <summary>
        /// Concatenates the editor descriptions of each enumerator that passes the engine filter,
        /// in registration order; unlike Transformers there is no host or target-type filter, and a
        /// new list is built on each call.
        /// </summary>
        public virtual IList<IOperatorEditorDescription> EditorDescriptions
        {
            get
            {
                lock (this)
                {
                    var ret = new List<IOperatorEditorDescription>();
                    foreach (var enumerator in _transformerEnumerators)
                    {
                        if (_selectedTargetEngine != Guid.Empty)
                        {
                            if (!IsEngineValid(enumerator, _selectedTargetEngine))
                                continue;
                        }
                        foreach (var desc in enumerator.CompatibleEditorDescriptions)
                        {
                            ret.Add(desc);
                        }
                    }
                    return ret;
                }
            }
        }
        /// <summary>
        /// Builds a new list on each call from three filters: the enumerator must support the
        /// target engine (unless it is Guid.Empty), the description must have no host, and its
        /// operator must pass the target-type rule.
        /// </summary>
        public virtual IList<IOperatorTypeDescription> Transformers
        {
            get
            {
                lock (this)
                {
                    var ret = new List<IOperatorTypeDescription>();
                    foreach (var enumerator in _transformerEnumerators)
                    {
                        if (_selectedTargetEngine != Guid.Empty)
                        {
                            if (!IsEngineValid(enumerator, _selectedTargetEngine))
                                continue;
                        }
                        // A plug-in with no transformers gives null, as the CurrentTransformer getter allows.
                        var transformers = enumerator.CompatibleTransformers;
                        if (transformers == null)
                            continue;
                        foreach (var desc in transformers)
                        {

                            // Descriptions that name a host are skipped entirely, whatever their
                            // operator.
                            if (string.IsNullOrEmpty(desc.Host))
                            {
                                if (IsDeviceOrMyDVDType(desc.ID.Operator))
                                    ret.Add(desc);
                            }
                        }
                    }
                    return ret;
                }
            }
        }
        /// <summary>
        /// Returns OperatorId.Empty when nothing is selected or the selected enumerator has a null
        /// or empty transformer list; otherwise the enumerator's own current id.
        /// </summary>
        public virtual OperatorId CurrentTransformer
        {
            get
            {
                var enumerator = _selectedTransformerEnumerator;
                if (enumerator != null &&
                    enumerator.CompatibleTransformers != null &&
                    _selectedTransformerEnumerator.CompatibleTransformers.Count > 0)
                {
                    return _selectedTransformerEnumerator.CurrentTransformer;
                }
                return OperatorId.Empty;
            }
            // Searches every enumerator that supports value.Engine for a description with the same
            // id; a match selects that enumerator, passes the id to it and raises PropertyChanged.
            set
            {
                lock (this)
                {
                    // The short-cut only applies while something is selected; with no selection
                    // the search always runs, which Load relies on after ClearSelect.
                    if (_selectedTransformerEnumerator != null)
                    {
                        if (value == CurrentTransformer)
                        {
                            return;
                        }
                    }
                    // Clearing first means an id that no enumerator offers leaves nothing selected
                    // and raises no event.
                    _selectedTransformerEnumerator = null;
                    foreach (var enumerator in _transformerEnumerators)
                    {
                        // The engine test uses the engine inside the requested id, not
                        // TargetEngine, so a transformer can be selected even when TargetEngine
                        // names a different engine.
                        var transformers = IsEngineValid(enumerator, value.Engine) ? enumerator.CompatibleTransformers : null;
                        if (transformers != null)
                        {
                            foreach (var desc in transformers)
                            {
                                // The loop does not stop on a match: if two enumerators offer the
                                // same id, the later one ends up selected and PropertyChanged
                                // fires once per match.
                                if (desc.ID == value)
                                {
                                    _selectedTransformerEnumerator = enumerator;
                                    enumerator.CurrentTransformer = value;
                                    OnPropertyChanged("CurrentTransformer");
                                }
                            }
                        }
                    }
                }
            }
        }
        public virtual IOperatorTypeDescription CurrentTransformerTypeDescription
        {
            get
            {
                lock (this)
                {
                    var enumerator = _selectedTransformerEnumerator;
                    if (enumerator == null)
                        return null;
                    return enumerator.CurrentTransformerTypeDescription;
                }
            }
        }
        public virtual IOperatorEditorDescription CurrentTransformerEditorDescription
        {
            get
            {
                var enumerator = _selectedTransformerEnumerator;
                if (enumerator == null)
                    return null;
                return enumerator.CurrentTransformerEditorDescription;
            }
        }
        /// <summary>
        /// Reading gives null and writing is silently ignored while no transformer is selected.
        /// </summary>
        public virtual IOperatorProperty CurrentTransformerParameterSet
        {
            get
            {
                var enumerator = _selectedTransformerEnumerator;
                if (enumerator == null)
                    return null;
                return enumerator.CurrentTransformerParameterSet;
            }
            set
            {
                var enumerator = _selectedTransformerEnumerator;
                if (enumerator != null)
                {
                    enumerator.CurrentTransformerParameterSet = value;
                }
            }
        }
        /// <summary>
        /// Gives null, not an empty list, when nothing is selected.
        /// </summary>
        public virtual IList<IOperatorPreset> CurrentTransformerPresets
        {
            get
            {
                lock (this)
                {
                    var enumerator = _selectedTransformerEnumerator;
                    if (enumerator == null)
                        return null;
                    return enumerator.CurrentTransformerPresets;
                }
            }
        }
        /// <summary>
        /// Unlike the other forwarders, both accessors call the selected enumerator directly, so a
        /// transformer must be selected before this property is used.
        /// </summary>
        public virtual PreProcessingType CurrentExportMode
        {
            get
            {
                return _selectedTransformerEnumerator.GetExportMode();
            }
            set
            {
                _selectedTransformerEnumerator.SetExportMode(value);
            }
        }
        /// <summary>
        /// Kept only in this service and not passed to the enumerator; Save writes it as an integer
        /// and Load restores it.
        /// </summary>
        public virtual SmartTransformationType TransformationType
        {
            get
            {
                return _transformationType;
            }
            set
            {
                _transformationType = value;
            }
        }
        /// <summary>
        /// Returns false when no plug-in is selected; pluginInfo is then left empty.
        /// </summary>
        public virtual bool CanDo(out PluginMediaInfo pluginInfo)
        {
            // The out value is assigned before the lock so it is set on every path; the enumerator
            // receives it by ref and may fill it in.
            pluginInfo = new PluginMediaInfo();
            lock (this)
            {
                var enumerator = _selectedTransformerEnumerator;
                if (enumerator != null)
                    return enumerator.CanDo(ref pluginInfo);
                return false;
            }
        }
        /// <summary>
        /// Runs the selected transformer; the flag is marshalled as a one-byte boolean for interop
        /// callers, and false is returned when nothing is selected.
        /// </summary>
        public virtual bool Do([MarshalAs(UnmanagedType.U1)] bool isSourcesChanged)
        {
            lock (this)
            {
                var enumerator = _selectedTransformerEnumerator;
                if (enumerator != null)
                    return enumerator.Do(isSourcesChanged);
                return false;
            }
        }
        /// <summary>
        /// The extension is left unchanged and false returned when nothing is selected.
        /// </summary>
        public virtual bool QueryExtension(ref string extension)
        {
            var enumerator = _selectedTransformerEnumerator;
            if (enumerator != null)
                return enumerator.QueryExtension(ref extension);
            return false;
        }
        public virtual bool SavePreset(string presetName, IOperatorProperty iop)
        {
            var enumerator = _selectedTransformerEnumerator;
            if (enumerator == null)
                return false;
            return enumerator.SavePreset(presetName, iop);
        }
        /// <summary>
        /// Drops the selection without telling the enumerator and without raising PropertyChanged;
        /// Load calls it so the CurrentTransformer setter searches afresh.
        /// </summary>
        public virtual void ClearSelect()
        {
            _selectedTransformerEnumerator = null;
        }
        /// <summary>
        /// Lets callers ask the selected enumerator for an extra interface by type; Load uses it to
        /// reach IExportManagerState on the newly selected enumerator.
        /// </summary>
        public virtual object Get(Type type)
        {
            lock (this)
            {
                var enumerator = _selectedTransformerEnumerator;
                if (enumerator != null)
                    return enumerator.Get(type);
                return null;
            }
        }
        public virtual event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Each raise method copies the delegate to a local first, so an unsubscribe between the
        /// null check and the call cannot leave a null delegate to invoke.
        /// </summary>
        protected virtual void raise_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler propertyChangedEventHandler = this.PropertyChanged;
            if (propertyChangedEventHandler != null)
            {
                propertyChangedEventHandler(sender, e);
            }
        }
        /// <summary>
        /// Raised through OnNotification when an enumerator reports to its host.
        /// </summary>
        public virtual event EventHandler<NotificationEventArgs> Notification;
        protected virtual void raise_Notification(object sender, NotificationEventArgs e)
        {
            EventHandler<NotificationEventArgs> eventHandler = this.Notification;
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }
        public virtual event EventHandler<QueryFilenameEventArgs> QueryFilename;
        protected virtual void raise_QueryFilename(object sender, QueryFilenameEventArgs e)
        {
            EventHandler<QueryFilenameEventArgs> eventHandler = this.QueryFilename;
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }
        public virtual event EventHandler<QueryFolderEventArgs> QueryFolder;
        protected virtual void raise_QueryFolder(object sender, QueryFolderEventArgs e)
        {
            EventHandler<QueryFolderEventArgs> eventHandler = this.QueryFolder;
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }
        public virtual event EventHandler<QueryPathnameEventArgs> QueryPathname;
        protected virtual void raise_QueryPathname(object sender, QueryPathnameEventArgs e)
        {
            EventHandler<QueryPathnameEventArgs> eventHandler = this.QueryPathname;
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }
        public virtual event EventHandler<QueryLoginEventArgs> QueryLogin;
        protected virtual void raise_QueryLogin(object sender, QueryLoginEventArgs e)
        {
            EventHandler<QueryLoginEventArgs> eventHandler = this.QueryLogin;
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }
        public virtual event EventHandler<QuerySettingsEventArgs> QuerySettings;
        protected virtual void raise_QuerySettings(object sender, QuerySettingsEventArgs e)
        {
            EventHandler<QuerySettingsEventArgs> eventHandler = this.QuerySettings;
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }
        public virtual event EventHandler<QueryBitmapBufferEventArgs> QueryBitmapBuffer;
        protected virtual void raise_QueryBitmapBuffer(object sender, QueryBitmapBufferEventArgs e)
        {
            EventHandler<QueryBitmapBufferEventArgs> eventHandler = this.QueryBitmapBuffer;
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }
        public virtual event EventHandler<QueryPreviewEventArgs> QueryPreview;
        protected virtual void raise_QueryPreview(object sender, QueryPreviewEventArgs e)
        {
            EventHandler<QueryPreviewEventArgs> eventHandler = this.QueryPreview;
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }
        public virtual event EventHandler<UpdateEventArgs> Update;
        protected virtual void raise_Update(object sender, UpdateEventArgs e)
        {
            EventHandler<UpdateEventArgs> eventHandler = this.Update;
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }
        public virtual event EventHandler<DisplayErrorEventArgs> DisplayError;
        protected virtual void raise_DisplayError(object sender, DisplayErrorEventArgs e)
        {
            EventHandler<DisplayErrorEventArgs> eventHandler = this.DisplayError;
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }
        /// <summary>
        /// Raised by SetDocument on every call, including from Load.
        /// </summary>
        public virtual event EventHandler<EventArgs> DocumentIdChanged;
        protected virtual void raise_DocumentIdChanged(object sender, EventArgs e)
        {
            EventHandler<EventArgs> eventHandler = this.DocumentIdChanged;
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }
        public virtual event EventHandler<EventArgs> TransformationStarted;
        protected virtual void raise_TransformationStarted(object sender, EventArgs e)
        {
            EventHandler<EventArgs> eventHandler = this.TransformationStarted;
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }
        public virtual event EventHandler<TransformationFinishedEventArgs> TransformationFinished;
        protected virtual void raise_TransformationFinished(object sender, TransformationFinishedEventArgs e)
        {
            EventHandler<TransformationFinishedEventArgs> eventHandler = this.TransformationFinished;
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }
        public virtual event EventHandler<XMLEventArgs> XMLCustomEvent;
        protected virtual void raise_XMLCustomEvent(object sender, XMLEventArgs e)
        {
            EventHandler<XMLEventArgs> eventHandler = this.XMLCustomEvent;
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }
        /// <summary>
        /// Gives null when nothing is selected; otherwise the enumerator's estimate for the
        /// requested type.
        /// </summary>
        public virtual IDiskSpaceEstimation EstimateDiskSpace(DiscSpaceEstimationType estimationType)
        {
            IDiskSpaceEstimation result = null;
            var enumerator = _selectedTransformerEnumerator;
            if (enumerator != null)
            {
                result = enumerator.EstimateDiskSpace(estimationType);
            }
            return result;
        }
        public virtual IOperatorPropertyDescription GetCurrentTransformerParameterSetDescription()
        {
            IOperatorPropertyDescription result = null;
            var enumerator = _selectedTransformerEnumerator;
            if (enumerator != null)
            {
                result = enumerator.GetCurrentTransformerParameterSetDescription();
            }
            return result;
        }
        public virtual IOperatorPropertyDescription GetCurrentTransformerParameterMediaDetails()
        {
            IOperatorPropertyDescription result = null;
            var enumerator = _selectedTransformerEnumerator;
            if (enumerator != null)
            {
                result = enumerator.GetCurrentTransformerParameterMediaDetails();
            }
            return result;
        }
        /// <summary>
        /// The input string is always returned unchanged; whatever the enumerator's call produces
        /// is not used.
        /// </summary>
        public virtual string XMLCustomSet(string arguments)
        {
            var enumerator = _selectedTransformerEnumerator;
            if (enumerator != null)
            {
                enumerator.XMLCustomSet(arguments);
            }
            return arguments;
        }
        /// <summary>
        /// Unlike XMLCustomSet, this returns the enumerator's result, or null when nothing is
        /// selected.
        /// </summary>
        public virtual string AdjustParameters(string arguments)
        {
            var enumerator = _selectedTransformerEnumerator;
            if (enumerator != null)
                return enumerator.AdjustParameters(arguments);
            return null;
        }
        /// <summary>
        /// Saves the document the manager returns from NewCollectionSourceID for the current
        /// document to a temporary .axp file, closes it, and returns XML holding that path and the
        /// selection; null is returned when that document cannot be found or nothing is selected.
        /// </summary>
        public virtual string Save()
        {
            XmlDocument xMLDocument = new XmlDocument();
            XmlElement xMLElement = xMLDocument.CreateElement("TransformService");
            IDocumentManager documentManager = Braveren.AppFramework.PublicInterface.Get<IDocumentManager>();
            IDocument document = documentManager.GetDocument(_documentId);
            uint entryDocID = documentManager.NewCollectionSourceID(document);
            IDocument entry = documentManager.GetDocument(entryDocID);
            
            if (entry != null)
            {

                // The folder is built one level above the temp path by joining with "..", so the
                // file lands beside the temp folder rather than inside it.
                string saveAxpPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "..\\" + "ValmeTo" + "\\" + "TempDoc");
                Guid randomGuid = Guid.NewGuid();
                // A fresh GUID as file name keeps repeated saves from overwriting each other.
                var tmpFilePath = saveAxpPath + "\\" + randomGuid.ToString() + ".axp";
                documentManager.SaveDocument(entry.DocumentId, tmpFilePath, false, true, false);
                documentManager.CloseDocument(entry.DocumentId);

                xMLElement.SetAttribute("DocPath", tmpFilePath);
                xMLElement.SetAttribute("SelectedTargetEngine", _selectedTargetEngine.ToString());
                xMLElement.SetAttribute("SelectedTargetType", _selectedTargetType.ToString());
                // The temporary document has already been saved and closed by this point, even
                // when this check then returns null.
                if (_selectedTransformerEnumerator != null)
                {
                    // The three parts of the operator id are written separately; Load parses them
                    // back and rebuilds the OperatorId in the order engine, operator, UI.
                    xMLElement.SetAttribute("SelectedTransformerEnumerator_Engine", CurrentTransformer.Engine.ToString());
                    xMLElement.SetAttribute("SelectedTransformerEnumerator_Operator", CurrentTransformer.Operator.ToString());
                    xMLElement.SetAttribute("SelectedTransformerEnumerator_UI", CurrentTransformer.UI.ToString());

                    // The enum is stored as its integer value so Load can read it back with
                    // Int32.Parse.
                    xMLElement.SetAttribute("TransformationType", ((int)_transformationType).ToString());
                    xMLDocument.AppendChild(xMLElement);

                    return xMLDocument.OuterXml;
                }
                return null;
            }
            return null;
        }
        /// <summary>
        /// Returns the id of the reopened document, or UInt32.MaxValue when the root element or
        /// DocPath is missing or the document fails to open; a missing or malformed GUID or integer
        /// attribute makes Guid.Parse or Int32.Parse throw.
        /// </summary>
        public virtual uint Load(string str)
        {
            XmlDocument xMLDocument = new XmlDocument();
            xMLDocument.LoadXml(str);
            // Matches only a root element named TransformService, as Save writes it.
            XmlElement xMLElement = xMLDocument.SelectSingleNode("TransformService") as XmlElement;
            if (xMLElement != null)
            {
                IDocumentManager documentManager = Braveren.AppFramework.PublicInterface.Get<IDocumentManager>();

                string docPath = xMLElement.GetAttribute("DocPath");
                if (string.IsNullOrEmpty(docPath))
                {
                    return UInt32.MaxValue;
                }
                uint selectDocumentId = documentManager.OpenDocument(docPath, false);
                if (selectDocumentId == UInt32.MaxValue)
                {
                    return UInt32.MaxValue;
                }
                IDocument selectDocument = documentManager.GetDocument(selectDocumentId);
                // The reopened document's root object is read as an export collection; its
                // parameter set and mark points are applied only after the transformer is selected
                // again.
                IExportCollection exportCollection = selectDocument.GetObject(selectDocument.RootObjectId).As<IExportCollection>();
                IOperatorProperty iop = exportCollection.ParameterSet;

                // The old selection's export state is reset before ClearSelect forgets it.
                IExportManagerState iemsSelect = _selectedTransformerEnumerator as IExportManagerState;
                if (iemsSelect != null)
                {
                    iemsSelect.ResetState();
                }
                ClearSelect();
                string selectedTargetEngine = xMLElement.GetAttribute("SelectedTargetEngine");
                Guid targetEngine = Guid.Parse(selectedTargetEngine);
                // Engine and type go through the properties, so their change events fire when the
                // values differ.
                TargetEngine = targetEngine;
                string selectedTargetType = xMLElement.GetAttribute("SelectedTargetType");
                Guid targetType = Guid.Parse(selectedTargetType);
                TargetType = targetType;
                string selectedTransformerEnumerator_Engine = xMLElement.GetAttribute("SelectedTransformerEnumerator_Engine");
                var selectedTransformerEnumerator_EngineG = Guid.Parse(selectedTransformerEnumerator_Engine);
                string selectedTransformerEnumerator_Operator = xMLElement.GetAttribute("SelectedTransformerEnumerator_Operator");
                var selectedTransformerEnumerator_OperatorG = Guid.Parse(selectedTransformerEnumerator_Operator);
                string selectedTransformerEnumerator_UI = xMLElement.GetAttribute("SelectedTransformerEnumerator_UI");
                var selectedTransformerEnumerator_UIG = Guid.Parse(selectedTransformerEnumerator_UI);

                SetDocument(selectDocumentId);
                OperatorId operatorId = new OperatorId(selectedTransformerEnumerator_EngineG, selectedTransformerEnumerator_OperatorG, selectedTransformerEnumerator_UIG);
                // With the selection cleared, the setter always searches; if no enumerator offers
                // this id, nothing is selected and the steps below are skipped.
                CurrentTransformer = operatorId;
                string transformationType = xMLElement.GetAttribute("TransformationType");
                int trFamat = Int32.Parse(transformationType);
                TransformationType = (SmartTransformationType)trFamat;
                // Goes to whichever enumerator the setter just selected; when none was selected
                // Get gives null, the marks and parameter set are not applied, and the document id
                // is still returned.
                IExportManagerState iems = Get(typeof(IExportManagerState)) as IExportManagerState;
                if (iems != null)
                {
                    iems.SetMarkInOut(exportCollection.MarkIn, exportCollection.MarkOut);
                    iems.SetAsActiveParameterSet(iop);
                }
                return selectDocumentId;

            }
            return UInt32.MaxValue;
        }
        public virtual string Description
        {
            get
            {
                return "Exporter Service";
            }
        }

        /// <summary>
        /// The host callbacks that follow raise the matching event with this service as sender,
        /// whichever enumerator called them.
        /// </summary>
        public virtual void OnNotification(NotificationEventArgs args)
        {
            raise_Notification(this, args);
        }
        public virtual void OnQueryFilename(QueryFilenameEventArgs args)
        {
            raise_QueryFilename(this, args);
        }
        public virtual void OnQueryFolder(QueryFolderEventArgs args)
        {
            raise_QueryFolder(this, args);
        }
        public virtual void OnQueryPathname(QueryPathnameEventArgs args)
        {
            raise_QueryPathname(this, args);
        }
        public virtual void OnQueryLogin(QueryLoginEventArgs args)
        {
            raise_QueryLogin(this, args);
        }
        public virtual void OnQuerySettings(QuerySettingsEventArgs args)
        {
            raise_QuerySettings(this, args);
        }
        public virtual void OnQueryBitmapBuffer(QueryBitmapBufferEventArgs args)
        {
            raise_QueryBitmapBuffer(this, args);
        }
        public virtual void OnQueryPreview(QueryPreviewEventArgs args)
        {
            raise_QueryPreview(this, args);
        }
        public virtual void OnUpdate(UpdateEventArgs args)
        {
            raise_Update(this, args);
        }
        public virtual void OnDisplayError(DisplayErrorEventArgs args)
        {
            raise_DisplayError(this, args);
        }
        public virtual void OnDocumentIdChanged(EventArgs args)
        {
            raise_DocumentIdChanged(this, args);
        }
        public virtual void OnTransformationStarted(EventArgs args)
        {
            raise_TransformationStarted(this, args);
        }
        public virtual void OnTransformationFinished(TransformationFinishedEventArgs args)
        {
            raise_TransformationFinished(this, args);
        }
        public virtual void OnPropertyChanged(string propertyName)
        {
            raise_PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Rejects an enumerator already in the list by reference, and adds it only when its Init,
        /// given this service as host, returns true; Init runs while the lock is held.
        /// </summary>
        public virtual bool RegisterTransformerEnumerator(ITransformerEnumerator enumerator)
        {

            lock (this)
            {
                foreach (ITransformerEnumerator transformerEnumerator in _transformerEnumerators)
                {
                    if (Object.ReferenceEquals(transformerEnumerator, enumerator))
                        return false;
                }
                if (!enumerator.Init(this))
                {
                    return false;
                }
                _transformerEnumerators.Add(enumerator);
                return true;
            }
        }
        /// <summary>
        /// Removes the first entry that is the same instance and disposes it; returns false when
        /// the enumerator was never registered.
        /// </summary>
        public virtual bool UnRegisterTransformerEnumerator(ITransformerEnumerator enumerator)
        {
            lock (this)
            {
                Int32 count = _transformerEnumerators.Count;
                for (Int32 i = 0;i < count; i++)
                {
                    if (Object.ReferenceEquals(enumerator, _transformerEnumerators[i]))
                    {
                        _transformerEnumerators.RemoveAt(i);
                        if (enumerator != null)
                            enumerator.Dispose();
                        return true;
                    }
                }
                return false;
            }

        }
        protected TransformService()
        {
        }
        /// <summary>
        /// True when any of the enumerator's engines equals the given one; an enumerator listing no
        /// engines gives false, so it is skipped whenever an engine filter is set and can never be
        /// chosen by the CurrentTransformer setter.
        /// </summary>
        bool IsEngineValid(ITransformerEnumerator enumerator, Guid engine)
        {
            bool result = false;
            foreach (Guid g in enumerator.CompatibleEngines)
            {
                result |= g.Equals(engine);
            }
            return result;
        }
        /// <summary>
        /// With the target type equal to deviceType, only the three folder operators pass; with
        /// mydvdType, those three are excluded; any other target type lets every operator pass, so
        /// with deviceType selected an operator equal to folderDevice is listed and every other is
        /// dropped.
        /// </summary>
        bool IsDeviceOrMyDVDType(Guid value)
        {
            var deviceType = new global::System.Guid("C636350C-99F2-4A26-A42A-306B91B89712");
            var mydvdType = new global::System.Guid("45525898-7EAA-4CF1-B604-4E03F83F8589");
            var foldertype = new global::System.Guid("3F8E4A0E-5C4D-43CC-85B2-E2573D772744");
            var folderDevice = new global::System.Guid("B23230FE-85C4-48B1-918C-5F0E8D7096C2");
            var folderIPadIPhone = new global::System.Guid("6F65D1B6-D9FC-4CFF-A05D-E1DAABC9DA29");
            if (_selectedTargetType.Equals(deviceType))
            {
                return value.Equals(foldertype) || value == folderDevice || value == folderIPadIPhone;
            }
            else if (_selectedTargetType.Equals(mydvdType))
            {
                return value != foldertype && value != folderDevice && value != folderIPadIPhone;
            }
            return true;
        }
        /// <summary>
        /// Empty, so Dispose releases nothing and only suppresses finalization.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Registered enumerators in registration order; it is the source for the listings and the
        /// selection search.
        /// </summary>
        readonly List<ITransformerEnumerator> _transformerEnumerators = new List<ITransformerEnumerator>();
        /// <summary>
        /// Guarded by the lock on the type object in Instance and Shutdown.
        /// </summary>
        static TransformService _instance;
        /// <summary>
        /// Zero means no document; SetDocument returns false for it.
        /// </summary>
        uint _documentId;
        Guid _selectedTargetEngine;
        Guid _selectedTargetType;
        /// <summary>
        /// Null means no transformer is selected; most forwarding members then return null or
        /// false.
        /// </summary>
        ITransformerEnumerator _selectedTransformerEnumerator;
        SmartTransformationType _transformationType;
    }
}
