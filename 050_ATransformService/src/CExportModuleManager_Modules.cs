using System;
using System.Collections.Generic;
using System.Xml;
using Braveren.AppFramework;
using Braveren.TaltaNia;

/// <summary>
/// Part of CExportModuleManager class. Contains the enumeration of the export modules and the release of
/// the native feature manager.
/// </summary>
public partial class CExportModuleManager
{
    /// <summary>
    /// Rebuilds the three lists from the UI descriptions of the installed export modules, ordered by
    /// priority; the editor description and parameter set of a transformer go to its index, so the lists
    /// stay parallel. Without an operator manager the lists stay empty.
    /// </summary>
    public unsafe void EnumerateTransformers()
    {
        lock (this)
        {
            _transformers = new List<IOperatorTypeDescription>();
            _supportedTransformParameterSets = new List<IOperatorProperty>();
            _supportedTransformEditorDescriptions = new List<IOperatorEditorDescription>();

            IOperatorManager operatorManager = PublicInterface.Get<IOperatorManager>();
            if (operatorManager == null)
            {
                return;
            }

            foreach (string description in exporter.ModuleManager_GetModuleDescriptions(_pFeatureManager))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(description);
                IOperatorTypeDescription transformer = operatorManager.GetOperatorTypeDescription(doc);
                if (transformer == null)
                {
                    continue;
                }

                int index = AddTransformer(transformer);
                _supportedTransformEditorDescriptions.Insert(index, operatorManager.GetOperatorEditorDescription(doc));
                _supportedTransformParameterSets.Insert(index, operatorManager.GetOperatorProperties(doc, false));
            }
        }
    }

    private unsafe void DisposeUnmanaged()
    {
        if (_pFeatureManager != null)
        {
            ((CExportFeatureManager*)_pFeatureManager)->Destruct();
            Module1.delete(_pFeatureManager, 24);
            _pFeatureManager = null;
        }

        IUnknown.Release(_pModuleManager);
        _pModuleManager = null;
    }
}
