using System;
using System.Collections.Generic;
using Braveren.TaltaNia;

/// <summary>
/// Part of CEnumeratorSmartManager class. Contains the work with the native smart host.
/// </summary>
public partial class CEnumeratorSmartManager
{
    /// <summary>
    /// The transformer whose native plug-in the smart host holds; Empty while none is loaded.
    /// </summary>
    private OperatorId _loadedTransformer = OperatorId.Empty;

    private CEnumeratorSmartManager()
    {
        _smartHostHolder = new NativeHostHandle();
        _managedPluginsLoader = new ManagedPluginsLoader();
        _compatibleEngines = new List<Guid> { SmartGeneratorDefines.ManagedEngineGuid, SmartGeneratorDefines.UnmanagedEngineGuid };
        InitTransformersEnumeration();
    }

    /// <summary>
    /// Starts the three parallel lists anew, with no transformer chosen.
    /// </summary>
    private void InitTransformersEnumeration()
    {
        lock (this)
        {
            _transformers = new List<IOperatorTypeDescription>();
            _supportedTransformEditorDescriptions = new List<IOperatorEditorDescription>();
            _supportedTransformParameterSets = new List<IOperatorProperty>();
            _currentTransformerIndex = 0;
            _currentTransformerID = OperatorId.Empty;
        }
    }

    private bool IsCurrentTransformerLoaded()
    {
        return _loadedTransformer != OperatorId.Empty && _loadedTransformer == CurrentTransformer;
    }

    private unsafe bool LoadUnmanagedPlugin()
    {
        string pluginPath = GetPluginPath(CurrentTransformerEditorDescription.CustomModule);
        if (!exporter.SmartHostHolder_LoadPlugin(NativeHostHandle.op_MemberSelection(_smartHostHolder), pluginPath))
        {
            return false;
        }
        _loadedTransformer = CurrentTransformer;
        return true;
    }

    /// <summary>
    /// Hands the document's smart collection, with the project's video settings as parameters, to the
    /// loaded plug-in.
    /// </summary>
    private unsafe bool InitTransformation(ref DisplayErrorType errorType)
    {
        ISmartCollection collection = GetRootSmartCollection();
        if (collection == null ||
            !exporter.SmartHostHolder_InitTransformation(NativeHostHandle.op_MemberSelection(_smartHostHolder),
                _host.DocumentId, GetAdditionalParameters(collection), th_filename))
        {
            errorType = DisplayErrorType.Smart_PluginInitializationFailed;
            return false;
        }
        return true;
    }

    private unsafe bool DoTransformation()
    {
        _host.OnTransformationStarted(EventArgs.Empty);
        return exporter.SmartHostHolder_DoTransformation(NativeHostHandle.op_MemberSelection(_smartHostHolder));
    }

    /// <summary>
    /// Reports the stage to the host, the position as a per mille of the range Started gave.
    /// </summary>
    private void Progress(UpdateEventArgs.SMARTStage stage, uint position)
    {
        if (_host == null)
        {
            return;
        }
        uint range = _dwMax > _dwMin ? _dwMax - _dwMin : 1;
        uint done = Math.Min(Math.Max(position, _dwMin), _dwMax) - _dwMin;
        _host.OnUpdate(new UpdateEventArgs(stage, "", (uint)((ulong)done * 1000 / range), done, range, 0, ""));
    }

    /// <summary>
    /// Explicit dispose: the host drops its plug-in, the managed plug-ins are released and the singleton
    /// is cleared, under the type lock that Instance takes.
    /// </summary>
    private unsafe void CloseModuleManual()
    {
        lock (typeof(CEnumeratorSmartManager))
        {
            exporter.SmartHostHolder_Close(NativeHostHandle.op_MemberSelection(_smartHostHolder));
            _loadedTransformer = OperatorId.Empty;
            if (_managedPluginsLoader != null)
            {
                _managedPluginsLoader.Dispose();
            }
            _managedPluginsLoader = null;
            _instance = null;
        }
    }
}
