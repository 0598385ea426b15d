/*
 * Fills the transformer lists from the operator manager by one of two routes. First it reads asset
 * database records of the "SmartMovie" type. Only if that adds nothing does it subscribe to the
 * manager's Changed event, ask for re-enumeration and unsubscribe, so operators reported during
 * that call arrive through OnOperatorManagerChanged. Both routes accept only operators of the
 * managed or unmanaged smart engine and add them through AddTransformer, which keeps the three
 * parallel lists aligned and free of duplicate editor names.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using SmartInterfaces;
using System.Collections;
using Braveren.TaltaNia.AssetDb;
using System.Runtime.InteropServices;

/// <summary>
/// Part of CEnumeratorSmartManager class. Contains all methods for work with OperatorManager.
/// </summary>
public partial class CEnumeratorSmartManager
{
    /// <summary>
    /// Nothing is enumerated when no operator manager is registered; InitTransformersEnumeration
    /// runs before either route.
    /// </summary>
    private void InvokeEnumeration()
    {
        _operatorManager = PublicInterface.Get<IOperatorManager>();
        if (_operatorManager != null)
        {
            InitTransformersEnumeration();
            //Try to enumerate transformers from DB
            if (!EnumerateOperatorsFromDB())
            {
                Braveren.AppFramework.DebugLog.Traceln(Users.TransformService, Levels.Warn, "No transformers were loaded from DB!!! Trying to ReEnumerateOperators...", new object[0]);

                // Register event handler
                _operatorManager.Changed += new OperatorManagerChangedEventHandler(OnOperatorManagerChanged);

                if (_operatorManager != null)
                {
                    // The handler is attached only around this call, so only Add events raised
                    // during re-enumeration are acted on.
                    _operatorManager.ReEnumerateOperators();
                }

                // Unregister event handler
                _operatorManager.Changed -= new OperatorManagerChangedEventHandler(OnOperatorManagerChanged);
            }
        }
    }

    /// <summary>
    /// Returns true only if at least one transformer was added. Returns false when the manager, the
    /// database query or the type registry is missing, or when every record was skipped. Records
    /// that are not DbFxRecord, whose ID is empty, that the manager does not know, or that belong
    /// to another engine are skipped.
    /// </summary>
    bool EnumerateOperatorsFromDB()
    {
        bool transformersWasLoaded = false;

        if (_operatorManager == null)
            return false;

        IAssetDbQuery assetDbInterface = PublicInterface.Get<IAssetDbQuery>();
        if (assetDbInterface == null)
            return false;
        IAssetTypeRegistry assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
        if (assetTypeRegistry == null)
            return false;

        uint type = assetTypeRegistry.GetTypeIdByName("SmartMovie");
        // Selects assets whose DataType field equals the type ID; for an ID of 7 the text is
        // <SELECT FIELD="DataType" CONDITION="EQU">7</SELECT>.
        string strType = "<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">" + type + "</SELECT>";

        List<uint> assets = new List<uint>(assetDbInterface.Query(strType));

        foreach (uint assetId in assets)
        {
            DbRecord primaryRecord = assetDbInterface.GetDbObject(assetId).Record;

            if (primaryRecord == null)
                continue;

            DbFxRecord partypeNode = primaryRecord as DbFxRecord;
            if (partypeNode != null)
            {
                Guid UIGuid = partypeNode.UIGuid;
                Guid OperatorGuid = partypeNode.EffectGuid;
                Guid EngineGuid = partypeNode.EngineGuid;

                // The ID is built from the three GUIDs stored on the record, in engine, operator,
                // UI order.
                OperatorId operatorId = new OperatorId(EngineGuid, OperatorGuid, UIGuid);

                if (operatorId != OperatorId.Empty)
                {
                    IOperatorTypeDescription currentTransformerTypeDescription = _operatorManager.GetOperatorTypeDescription(operatorId);

                    if (currentTransformerTypeDescription != null)
                    {
                        // A rejected add, such as one whose editor name is already listed, does
                        // not make the result true.
                        if (currentTransformerTypeDescription.ID.Engine == SmartGeneratorDefines.ManagedEngineGuid ||
                            currentTransformerTypeDescription.ID.Engine == SmartGeneratorDefines.UnmanagedEngineGuid)

                            if (AddTransformer(currentTransformerTypeDescription))
                                transformersWasLoaded = true;
                    }
                }
            }
        }
        return transformersWasLoaded;
    }

    /// <summary>
    /// Only Add actions for the two smart engines are passed on; other actions are logged and
    /// ignored.
    /// </summary>
    private void OnOperatorManagerChanged(
                            object sender,
                            OperatorChangedAction action,
                            IOperatorTypeDescription operatorTypeDescription)
    {
        // A reset of the whole list (ResetAll) names no operator.
        if (operatorTypeDescription == null)
            return;
        Braveren.AppFramework.DebugLog.Traceln(Users.TransformService, Levels.Verbose, "Action:{0}, Name: {1} EngineGuid: {2} OperatorGuid: {3} UIGuid: {4}",
                    action.ToString(),
                    operatorTypeDescription.name,
                    operatorTypeDescription.ID.Engine.ToString(),
                    operatorTypeDescription.ID.Operator.ToString(),
                    operatorTypeDescription.ID.UI);
        if (action == OperatorChangedAction.Add)
        {
            //for the moment only smart generators are of interest
            if (operatorTypeDescription.ID.Engine == SmartGeneratorDefines.ManagedEngineGuid ||
                operatorTypeDescription.ID.Engine == SmartGeneratorDefines.UnmanagedEngineGuid)
            {
                AddTransformer(operatorTypeDescription);
            }
        }
    }

    /// <summary>
    /// Adds nothing and returns false when the manager is missing, or when it gives no editor
    /// description or no properties for the ID. It also returns false when an editor description of
    /// the same name is already listed; duplicates are found by name, not by ID. The host is
    /// notified on every add, which needs Init to have set _host before enumeration.
    /// </summary>
    private bool AddTransformer(IOperatorTypeDescription operatorTypeDescription)
    {
        Braveren.AppFramework.DebugLog.Traceln(Users.TransformService, Levels.Track, "Accepted Name: {0} EngineGuid: {1} OperatorGuid: {2} UIGuid: {3}",
                        operatorTypeDescription.name,
                        operatorTypeDescription.ID.Engine.ToString(),
                        operatorTypeDescription.ID.Operator.ToString(),
                        operatorTypeDescription.ID.UI);

        if (_operatorManager == null)
            return false;

        IOperatorEditorDescription operatorEditorDescription =
            _operatorManager.GetEditorDescription(operatorTypeDescription.ID);
        if (operatorEditorDescription == null)
            return false;

        bool find = false;
        using (IEnumerator<IOperatorEditorDescription> enumerator = _supportedTransformEditorDescriptions.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.name.Equals(operatorEditorDescription.name))
                {
                    find = true;
                    break;
                }
            }
        }
        if (find)
            return false;

        IOperatorProperty operatorProperty =
            _operatorManager.GetOperatorProperties(operatorTypeDescription.ID);
        if (operatorProperty == null)
            return false;

        // All three entries are appended together, after every check, so one index addresses the
        // same transformer in each list, which CurrentTransformer and the Current properties rely
        // on.
        _transformers.Add(operatorTypeDescription);
        _supportedTransformEditorDescriptions.Add(operatorEditorDescription);
        _supportedTransformParameterSets.Add(operatorProperty);

            Braveren.AppFramework.DebugLog.Traceln(Users.TransformService, Levels.Track, "Smart transformer was added: {0}", operatorTypeDescription.name);

            _host.OnPropertyChanged("Transformers");

        return true;
    }
}
