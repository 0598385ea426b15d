using System.Collections.Generic;
using System.Xml;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Describes the results of an operator list change.
    /// </summary>
    public enum OperatorChangedAction
    {
        /// <summary>
        /// An operator is added to the list.
        /// </summary>
        Add,

        /// <summary>
        /// An existing operator is updated.
        /// </summary>
        Update,

        /// <summary>
        /// An operator is deleted from the list.
        /// </summary>
        Delete,

        /// <summary>
        /// The whole list is reset.
        /// </summary>
        ResetAll,
    };

    /// <summary>
    /// Priority for loading operators.
    /// </summary>
    public enum OperatorLoadingPriority
    {
        /// <summary>
        /// System operator group.
        /// </summary>
        System = 1,

        /// <summary>
        /// Content operator group.
        /// </summary>
        Content,
    };

    /// <summary>
    /// This delegate is used by the Changed event.
    /// </summary>
    /// <param name="sender">The object on which the event occurred.</param>
    /// <param name="action">The action performed on the list.</param>
    /// <param name="EffectTypeDescription">The operator that triggered the event.</param>
    public delegate void OperatorManagerChangedEventHandler(object sender, OperatorChangedAction action, IOperatorTypeDescription EffectTypeDescription);

    /// <summary>
    /// This delegate is used by the PrioGroupInitialized event.
    /// </summary>
    /// <param name="sender">The object on which the event occurred.</param>
    /// <param name="prio">The loading priority group being initialized.</param>
    public delegate void OperatorManagerPrioGroupInitializedHandler(object sender, OperatorLoadingPriority prio,List<string> directories, ref bool bContinue);

    /// <summary>
    /// This defines the base interface for the operator managers.  The operator managers may not 
    /// necessarily be a COM objects but they can be accessed with the same methods as a 
    /// COM object. The idea is to have IEffectManager and IVideoOperatorManager objects which are
    /// derived from this.
    /// </summary>
    public interface IOperatorBaseManager
    {
        /// <summary>
        /// Returns the description of an effect/operator.
        /// </summary>
        /// <param name="ID">The operator ID.</param>
        /// <returns>Returns the IOperatorTypeDescription object for the specified ID, otherwise exception is thrown.</returns>
        IOperatorTypeDescription GetOperatorTypeDescription(OperatorId ID);

        /// <summary>
        /// Returns the default editor description of the specified operator.
        /// </summary>
        /// <param name="ID">Me Operator ID</param>
        /// <returns>Returns the default IOperatorEditorDescription object for the specified ID, otherwise exception is thrown.</returns>
        IOperatorEditorDescription GetEditorDescription(OperatorId ID);

        /// <summary>
        /// Returns the editor description of the specified operator and preset ID.
        /// </summary>
        /// <param name="ID">Me Operator ID</param>
        /// <param name="EditorID">The Editor ID</param>
        /// <returns>Returns the IOperatorEditorDescription object for the specified IDs, otherwise exception is thrown.</returns>
        IOperatorEditorDescription GetEditorDescription(OperatorId ID, int EditorID);

        /// <summary>
        /// Returns operator properties.
        /// </summary>
        /// <param name="ID">Me operator ID</param>
        /// <returns>Returns the IOperatorInputs object for the specified ID, otherwise null is returned.</returns>
        IOperatorProperty GetOperatorProperties(OperatorId ID);

        /// <summary>
        /// Returns operator properties.
        /// </summary>
        /// <param name="ID">Me operator ID</param>
        /// <param name="PresetID">The preset to be used.</param>
        /// <returns>Returns the IOperatorInputs object for the specified ID, otherwise null is returned.</returns>
        IOperatorProperty GetOperatorProperties(OperatorId ID, int PresetID);

        /// <summary>
        /// Returns operator inputs.
        /// </summary>
        /// <param name="ID">Me operator ID</param>
        /// <returns>Returns the IOperatorInputs object for the specified ID, otherwise null is returned.</returns>
        IOperatorInputs GetOperatorInputs(OperatorId ID);

        /// <summary>
        /// Returns the operator's initialization data.
        /// </summary>
        /// <param name="ID">Me operator ID</param>
        /// <returns>Returns the IOperatorInitializationData object for the specified ID, otherwise exception is thrown.</returns>
        IOperatorInitializationData GetInitializationData(OperatorId ID);

        /// <summary>
        /// Returns the operator's preset specified by preset ID.
        /// </summary>
        /// <param name="ID">Me operator ID</param>
        /// <param name="PresetID">The preset ID</param>
        /// <returns>Returns IOperatorPreset object for the specified ID, otherwise exception is thrown.</returns>
        IOperatorPreset GetPreset(OperatorId ID, int PresetID);

        /// <summary>
        /// Returns the operator's preset ID or 0 if the operator currently uses no preset.
        /// </summary>
        /// <param name="iOP">Operator properties (Me operator ID)</param>
        /// <returns>Returns the operator's preset ID, or 0 if the operator currently uses no preset.</returns>
        int IsPresetOrDefault(IOperatorProperty iOP);

        /// <summary>
        /// Returns the operator's preset ID or 0 if the operator currently uses no preset.
        /// </summary>
        /// <param name="iOP">Operator properties (Me operator ID)</param>
        /// <param name="IgnoreParameterIds">The parameters to be ignored in the details.</param>
        /// <returns>Returns the operator's preset ID, or 0 if the operator currently uses no preset.</returns>
        int IsPresetOrDefault(IOperatorProperty iOP, int[] IgnoreParameterIds);

        /// <summary>
        /// These are fixed, read-only plugin and content paths. Directories and
        /// InitializeDirectories below handle the configurable list.
        /// </summary>
        string V1PluginPath { get; }
        string V2PluginPath { get; }
        string SystemAudioPath { get; }
        string VSTPath { get; }
        string SmartPath { get; }
        string ContentPath { get; }

        /// <summary>
        /// The list is exposed as IList, so callers get a mutable interface to it.
        /// </summary>
        IList<string> Directories { get; }

        /// <summary>
        /// This sets the directory list as a whole, while UpdateDirectory takes a single path.
        /// </summary>
        void InitializeDirectories(IList<string> Pathes);

        void UpdateDirectory(string Path);

        /// <summary>
        /// ReEnumerateOperators neither takes nor returns anything, so results are seen through the
        /// Changed event and the getters.
        /// </summary>
        void ReEnumerateOperators();

        /// <summary>
        /// Handlers receive the priority group and its directory list, and can set bContinue
        /// through the ref parameter. PostPrioGroupInitialized uses the same delegate.
        /// </summary>
        event OperatorManagerPrioGroupInitializedHandler PrioGroupInitialized;
        event OperatorManagerPrioGroupInitializedHandler PostPrioGroupInitialized;
        /// <summary>
        /// Changed passes the action and the operator description as separate arguments, not in an
        /// EventArgs object.
        /// </summary>
        event OperatorManagerChangedEventHandler Changed;

        /// <summary>
        /// This lets callers check whether a group such as System or Content is loaded before
        /// relying on its operators.
        /// </summary>
        bool IsPrioGroupInitialized(OperatorLoadingPriority prio);
    }

    /// <summary>
    /// This defines the interface for the operator manager.  The operator manager may 
    /// not necessarily be a COM object but it can be accessed with the same methods 
    /// as a COM object using an adapter class.  This operator manager interface deals with only the
    /// operator portion of an effect.  If only deal with operators you would use this interface.
    /// </summary>
    public interface IOperatorManager : IOperatorBaseManager, IPublicInterface
    {
        /// <summary>
        /// Returns operator properties.
        /// </summary>
        /// <param name="xml">The XML document with an operator.</param>
        /// <param name="bWritable">Is Me properties writable?</param>
        /// <returns>Returns the IOperatorProperty object for the specified ID, otherwise exception is thrown.</returns>
        IOperatorProperty GetOperatorProperties(XmlDocument xml, bool bWritable);

        /// <summary>
        /// Returns an updated operator property.
        /// properties with the new updates.
        /// </summary>
        /// <param name="inProp">Input operator properties.</param>
        /// <returns>If failed empty IOperatorProperty object.</returns>
        IOperatorProperty GetUpdatedOperatorProperties(IOperatorProperty inProp);

        /// <summary>
        /// Returns an updated operator property with default opearator properties as baseline.
        /// </summary>
        /// <param name="inProp">Input operator properties.</param>
        /// <param name="defaultProp">Default operator properties (it should be NEW default operator properties).</param>
        /// <returns>Updated operator proeprties that contains the old properties values with the new updates.</returns>
        IOperatorProperty GetUpdatedOperatorProperties(IOperatorProperty inProp, IOperatorProperty defaultProp);

        /// <summary>
        /// Returns the default operator editor parameter description from the operator xml.
        /// </summary>
        /// <returns>IOperatorEditorDescription if successful.</returns>
        IOperatorEditorDescription GetOperatorEditorDescription(XmlDocument xml);

        /// <summary>
        /// Returns the operator type description from the operator xml file.
        /// </summary>
        /// <param name="xml">XmlDocument class represent the operator xml file.</param>
        /// <returns>OperatorTypeDescription if successful, else null.</returns>
        IOperatorTypeDescription GetOperatorTypeDescription(XmlDocument xml);

        /// <summary>
        /// Returns the operator's input slot.
        /// </summary>
        /// <param name="xml">XmlDocument class represent the operator xml file.</param>
        /// <returns>IOperatorInputs if successful.</returns>
        IOperatorInputs GetOperatorInputs(XmlDocument xml);

        /// <summary>
        /// Like the other XmlDocument overloads, this reads buttons straight from operator XML
        /// rather than from an OperatorId.
        /// </summary>
        IOperatorButtons GetOperatorButtons(XmlDocument xml);
    }
}
