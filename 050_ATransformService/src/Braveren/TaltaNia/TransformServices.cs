/*
 * Lets the host dump its current document to an XML file, wraps a native login object for uploads,
 * and registers these services with the application. The XML enumerator is a singleton created on
 * first request. Its transformer lists are built on first read from a fixed UI description. Do
 * starts a background export thread, and a manual-reset event tracks whether that thread is still
 * running. Registration.Init registers the enumerators and publishes the services, and ShutDown
 * stops and stores the task manager, unregisters and revokes them, then shuts the transform
 * service down.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using System.Xml;
using Braveren.AppFramework;
using Braveren.TaltaNia;

#pragma warning disable 114, 108

/// <summary>
/// Offers at most one transformer. Its type description, editor description and parameter set sit
/// at the same index in three parallel lists, and _currentTransformerIndex selects that entry.
/// </summary>
internal class CEnumeratorTransformerXML : BaseTransformerEnumerator
{
  /// <summary>
  /// These fields are written by Do before the export thread starts, and the thread reads them;
  /// th_exportSuccess is written back by that thread.
  /// </summary>
  private uint th_DocId;
  private Thread th_exporterThread;
  /// <summary>
  /// Signalled while no dump runs. Do resets it before starting the thread, and the thread sets it
  /// again in its finally block.
  /// </summary>
  private ManualResetEvent th_exportDoneEvent;
  private bool th_exportSuccess;
  private string th_filename;
  private static CEnumeratorTransformerXML _instance;

  private CEnumeratorTransformerXML()
  {
    // The dump names no engine, so a listing for an export engine leaves it out.
    _compatibleEngines = new List<Guid>();
  }

  public override IList<IOperatorTypeDescription> CompatibleTransformers
  {
    get
    {
      // The lock keeps two first readers from enumerating the lists twice.
      lock (this)
      {
        // Enumerated on first use, when the operator manager is published.
        if (_transformers == null)
        {
          EnumerateTransformers();
        }
        return _transformers;
      }
    }
  }

  public override IList<IOperatorEditorDescription> CompatibleEditorDescriptions
  {
    get
    {
      lock (this)
      {
        // Enumerated on first use, as the transformer list is.
        if (_supportedTransformEditorDescriptions == null)
        {
          EnumerateTransformers();
        }
        return _supportedTransformEditorDescriptions;
      }
    }
  }

  public override OperatorId CurrentTransformer
  {
    get
    {
      lock (this)
      {
        return _currentTransformerID;
      }
    }
    set
    {
      lock (this)
      {
        // With no transformer enumerated, the setter ignores the value. It does not enumerate the
        // lists itself.
        if (_transformers == null || _transformers.Count == 0)
        {
          return;
        }

        // Only a value naming the single transformer's operator is accepted, and only when it
        // differs from the current ID. The stored ID is the list entry's own ID, not the value
        // passed in.
        if (value.Operator == _transformers[0].ID.Operator && value != _currentTransformerID)
        {
          _currentTransformerIndex = 0;
          _currentTransformerID = _transformers[0].ID;
          _host.OnPropertyChanged("CurrentTransformer");
        }
      }
    }
  }

  public override IOperatorEditorDescription CurrentTransformerEditorDescription
  {
    // These three accessors take no lock and need the lists enumerated first through
    // CompatibleTransformers or CompatibleEditorDescriptions.
    get { return _supportedTransformEditorDescriptions[_currentTransformerIndex]; }
  }

  public override IOperatorTypeDescription CurrentTransformerTypeDescription
  {
    get { return _transformers[_currentTransformerIndex]; }
  }

  public override IOperatorProperty CurrentTransformerParameterSet
  {
    get { return _supportedTransformParameterSets[_currentTransformerIndex]; }
    set { _supportedTransformParameterSets[_currentTransformerIndex] = value; }
  }

  public static CEnumeratorTransformerXML Instance()
  {
    lock (typeof(CEnumeratorTransformerXML))
    {
      if (_instance == null)
      {
        _instance = new CEnumeratorTransformerXML();
      }
      return _instance;
    }
  }

  public override bool Init(ITransformerEnumeratorHost host)
  {
    _host = host;
    // Created signalled, so the first Do sees no dump running.
    th_exportDoneEvent = new ManualResetEvent(true);
    th_exportSuccess = false;
    return true;
  }

  public override bool CanDo(ref PluginMediaInfo pluginInfo)
  {
    return true;
  }

  /// <summary>
  /// Dumps the host's document into an XML file on a thread of its own; false while a dump runs.
  /// </summary>
  public override bool Do(bool isSourcesChanged)
  {
    lock (this)
    {
      // A zero timeout makes this a non-blocking check: if a dump is still running, Do returns
      // false at once instead of waiting.
      if (!th_exportDoneEvent.WaitOne(0))
      {
        return false;
      }
      // The document ID and filename are read here, on the caller's thread, before the export
      // thread sees them.
      th_DocId = _host.DocumentId;
      QueryFilenameEventArgs query = new QueryFilenameEventArgs("xml", string.Empty, true);
      _host.OnQueryFilename(query);
      th_filename = query.FileName;
      th_exportSuccess = false;
      th_exporterThread = new Thread(ExportThreadProc);
      th_exporterThread.IsBackground = true;
      // Resetting before Start means a second Do, even one racing the new thread's startup, finds
      // the dump busy.
      th_exportDoneEvent.Reset();
      th_exporterThread.Start();
      return true;
    }
  }

  private void ExportThreadProc()
  {
    try
    {
      _host.OnTransformationStarted(EventArgs.Empty);
      IDocumentManager documentManager = PublicInterface.Get<IDocumentManager>();
      // An ID of zero or a missing document manager yields no document, so nothing is written.
      IDocument document = documentManager != null && th_DocId != 0 ? documentManager.GetDocument(th_DocId) : null;
      // If there is no document or no filename, no file is written and th_exportSuccess stays
      // false from Do.
      if (document != null && !string.IsNullOrEmpty(th_filename))
      {
        // The dump holds one root element; the document's data appears only as its attributes.
        XmlDocument dump = new XmlDocument();
        XmlElement root = dump.CreateElement("Document");
        root.SetAttribute("Name", document.Name);
        root.SetAttribute("FileName", document.FileName);
        root.SetAttribute("DocumentId", document.DocumentId.ToString());
        root.SetAttribute("Version", document.DocumentVersion.ToString());
        dump.AppendChild(root);
        dump.Save(th_filename);
        th_exportSuccess = true;
      }
    }
    catch (Exception)
    {
      th_exportSuccess = false;
    }
    finally
    {
      // Setting the event before the finished notification lets a handler of that notification
      // start a new dump at once.
      th_exportDoneEvent.Set();
    }
    _host.OnTransformationFinished(new TransformationFinishedEventArgs(th_exportSuccess, _currentTransformerID));
  }

  private void ReleaseInstance()
  {
    lock (typeof(CEnumeratorTransformerXML))
    {
      // The singleton is cleared before the busy check, so a later Instance() call builds a fresh
      // object even when this call throws.
      _instance = null;
      if (!th_exportDoneEvent.WaitOne(0))
      {
        throw new InvalidOperationException("Export Still in Progress!!!");
      }
    }
  }

  private void EnumerateTransformers()
  {
    IOperatorManager operatorManager = PublicInterface.Get<IOperatorManager>();
    XmlDocument doc = new XmlDocument();
    // The lists are always replaced with empty ones, so the lazy getters stop calling this method
    // even when no operator manager exists.
    _transformers = new List<IOperatorTypeDescription>();
    _supportedTransformEditorDescriptions = new List<IOperatorEditorDescription>();
    _supportedTransformParameterSets = new List<IOperatorProperty>();
    if (operatorManager != null)
    {
      string uiDescription =
        "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
        "<UIDescription EngineGuid=\"BE012069-CEBA-4290-BD43-0E7D3674D9EB\" EffectGuid=\"A6D3B9E6-7B39-4935-8E15-62811556A04F\" UIGuid=\"A6D3B9E6-7B39-4935-8E15-62811556A04F\" Name=\"Xml File Dump\"" +
        " Category=\"Transformer\" CategoryGroup=\"\" CategoryGrouporder=\"0\" Start=\"0\" End=\"0\">" +
        "  <UIDesc/>" +
        "  <Preset name=\"XML Dump\"/>" +
        "  <Property/>" +
        "  <Library behavior=\"Transformer\" media=\"Video;Audio\" name=\"XML Dumpster\" group=\"\"/>" +
        "  <Editor name=\"XML\"/>" +
        "</UIDescription>";
      try
      {
        doc.LoadXml(uiDescription);
        IOperatorTypeDescription typeDescription = operatorManager.GetOperatorTypeDescription(doc);
        IOperatorEditorDescription editorDescription = operatorManager.GetOperatorEditorDescription(doc);
        // All three lookups run before anything is added, so an exception leaves the lists empty
        // rather than partly filled.
        IOperatorProperty parameterSet = operatorManager.GetOperatorProperties(doc, true);
        // Without a type description, nothing is added, and the getters return empty lists.
        if (typeDescription != null)
        {
          _transformers.Add(typeDescription);
          _supportedTransformEditorDescriptions.Add(editorDescription);
          _supportedTransformParameterSets.Add(parameterSet);
        }
        _currentTransformerIndex = 0;
      }
      catch (XmlException)
      {
      }
      catch (NullReferenceException)
      {
      }
    }
  }

  protected override void Dispose(bool disposing)
  {
    try
    {
      ReleaseInstance();
    }
    finally
    {
      // The base dispose runs even when ReleaseInstance throws because a dump is still running.
      base.Dispose(disposing);
    }
  }
}

/// <summary>
/// Passes upload login and progress calls through to a native object. The pointer is dereferenced
/// on every call, so it must stay valid for as long as this wrapper is used.
/// </summary>
public unsafe class CUploadLogin : IUploadLogin
{
  private exporter.IDoLogin* m_pDoLogin;

  public CUploadLogin(exporter.IDoLogin* pDoLogin)
  {
    m_pDoLogin = pDoLogin;
  }

  public UploadLoginResult DoLogin(string URL, string username, string password)
  {
    // The native result is cast straight to UploadLoginResult, so both must use the same numeric
    // values.
    return (UploadLoginResult)exporter.IDoLogin_DoLogin(m_pDoLogin, URL, username, password);
  }

  public void UpdateProgress(int state, int progress, string watchURL)
  {
    exporter.IDoLogin_UpdateProgress(m_pDoLogin, state, progress, watchURL);
  }
}

namespace Braveren.TaltaNia
{
  public class Registration : Braveren.AppFramework.ExtenderRegistration
  {
    public override ExtenderRegistration.Error GetDependencies(out string[] depending, out string[] publishing)
    {
      // The service named here is published by this extender; the two names in depending must be
      // available before Init runs.
      publishing = new string[] { "TransformService" };
      depending = new string[] { "ISystem", "RTFX2Wrapper" };
      return Braveren.AppFramework.ExtenderRegistration.Error.NoError;
    }

    public override ExtenderRegistration.Error Init()
    {
      // If no transform service exists, Init stops with a generic error before anything is
      // published.
      Braveren.TaltaNia.TransformService aTransformService = Braveren.TaltaNia.TransformService.Instance();
      if (aTransformService == null)
      {
        return Braveren.AppFramework.ExtenderRegistration.Error.Generic;
      }

      aTransformService.RegisterTransformerEnumerator(CEnumeratorModuleManager.Instance());
      aTransformService.RegisterTransformerEnumerator(CEnumeratorTransformerXML.Instance());
      aTransformService.RegisterTransformerEnumerator(CEnumeratorSmartManager.Instance());
      PublicInterface.Publish<ITransformerService>(aTransformService);

      ExportTaskManager taskMgr = new ExportTaskManager();
      // Saved tasks are loaded before the manager is published, so the manager's first users see
      // them.
      taskMgr.Load();
      PublicInterface.Publish<IExportTaskManager>(taskMgr);
      // Publishes the concrete type to use for IExportTask.
      ClassTypeImplementingInterface.Publish<IExportTask>(typeof(CExportTask));

      PublicInterface.Publish<Braveren.TaltaNia.IExportModuleManager>(CExportModuleManager.Instance());

      return Braveren.AppFramework.ExtenderRegistration.Error.NoError;
    }

    public override ExtenderRegistration.Error ShutDown()
    {
      ExportTaskManager mgr = Braveren.AppFramework.PublicInterface.Get<IExportTaskManager>() as ExportTaskManager;
      if (mgr != null)
      {
        // Tasks are stopped before the store, so the saved state no longer changes while it is
        // written.
        mgr.Stop();
        mgr.Store();
      }

      Braveren.TaltaNia.TransformService svc = Braveren.TaltaNia.TransformService.Instance();
      if (svc != null)
      {
        svc.UnRegisterTransformerEnumerator(CEnumeratorModuleManager.Instance());
        svc.UnRegisterTransformerEnumerator(CEnumeratorTransformerXML.Instance());
        svc.UnRegisterTransformerEnumerator(CEnumeratorSmartManager.Instance());
        PublicInterface.Revoke<ITransformerService>(svc);
        CExportModuleManager exportMgr = CExportModuleManager.Instance();

        PublicInterface.Revoke<Braveren.TaltaNia.IExportModuleManager>(exportMgr);


        // Parameter sets are cleared before the export module manager is disposed.
        if (exportMgr.GetParameterSets() != null)
        {
          exportMgr.GetParameterSets().Clear();
        }
        if (exportMgr != null)
        {
          ((IDisposable)exportMgr).Dispose();
        }
      }
      // Runs even when no service instance was found.
      TransformService.Shutdown();
      return Braveren.AppFramework.ExtenderRegistration.Error.NoError;
    }
  }
}
