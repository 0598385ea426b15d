using System;
using System.Collections.Generic;
using Braveren.TaltaNia;

/// <summary>
/// Part of CEnumeratorModuleManager class. Contains the export thread and the native module state.
/// </summary>
public partial class CEnumeratorModuleManager
{
    private CEnumeratorModuleManager()
    {
        // Notifications are posted to the thread that creates the enumerator, the program's UI thread.
        _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
        _compatibleEngines = new List<Guid> { ExporterDefines.EngineGuid };
    }

    /// <summary>
    /// Replaces the native module definition by one for the current transformer.
    /// </summary>
    private unsafe void _update_module_definition()
    {
        if (_pModuleDefinition != null)
        {
            exporter.ModuleDefinition_delete(_pModuleDefinition);
        }
        _pModuleDefinition = exporter.ModuleDefinition_new(_currentTransformerID.Operator);
    }

    /// <summary>
    /// The export thread: the sequence and the export's parameter set go to the native state, then the
    /// module exports; without an export document (none handed to the service yet) it fails. The done
    /// event is set on every path, so the next Do can start.
    /// </summary>
    private unsafe void ExportThreadProc()
    {
        th_exportSuccess = false;
        try
        {
            lock (_exportingLock)
            {
                _host.OnTransformationStarted(EventArgs.Empty);
                if (_exportDocument != null && OnSetSequenceInfo() && OnSetAsActiveParameterSet())
                {
                    th_exportSuccess = exporter.CModuleManagerState_Export(_pModuleManagerState) >= 0;
                }
            }
        }
        finally
        {
            th_exportDoneEvent.Set();
        }
        _host.OnTransformationFinished(new TransformationFinishedEventArgs(th_exportSuccess, _currentTransformerID));
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Frees the native state and module definition, stops following the host's document and drops the
    /// singleton, so a later Instance() builds a new enumerator.
    /// </summary>
    private unsafe void ReleaseNativeState()
    {
        lock (typeof(CEnumeratorModuleManager))
        {
            _instance = null;
        }
        if (_host != null)
        {
            _host.DocumentIdChanged -= OnHostDocumentIdChanged;
        }
        if (_pModuleDefinition != null)
        {
            exporter.ModuleDefinition_delete(_pModuleDefinition);
            _pModuleDefinition = null;
        }
        if (_pModuleManagerState != null)
        {
            exporter.CModuleManagerState_delete(_pModuleManagerState);
            _pModuleManagerState = null;
        }
    }
}
