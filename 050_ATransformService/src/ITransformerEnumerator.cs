using System;
using System.Collections.Generic;
using Braveren.TaltaNia;

/// <summary>
/// Enumerates the transformers compatible with a host and drives the selected one.
/// </summary>
public interface ITransformerEnumerator : IDisposable
{
	/// <summary> Gets the descriptions of the compatible transformers.</summary>
	IList<IOperatorTypeDescription> CompatibleTransformers { get; }

	/// <summary> Gets the editor descriptions of the compatible transformers.</summary>
	IList<IOperatorEditorDescription> CompatibleEditorDescriptions { get; }

	/// <summary> Gets or sets the current transformer.</summary>
	OperatorId CurrentTransformer { get; set; }

	/// <summary> Gets the editor description of the current transformer.</summary>
	IOperatorEditorDescription CurrentTransformerEditorDescription { get; }

	/// <summary> Gets the type description of the current transformer.</summary>
	IOperatorTypeDescription CurrentTransformerTypeDescription { get; }

	/// <summary> Gets or sets the parameter set of the current transformer.</summary>
	IOperatorProperty CurrentTransformerParameterSet { get; set; }

	/// <summary> Gets the presets of the current transformer.</summary>
	IList<IOperatorPreset> CurrentTransformerPresets { get; }

	/// <summary> Gets the identifiers of the compatible engines.</summary>
	IList<Guid> CompatibleEngines { get; }

	/// <summary> Initializes the enumerator for the given host.</summary>
	bool Init(ITransformerEnumeratorHost host);

	/// <summary> Applies custom settings given as XML.</summary>
	bool XMLCustomSet(string arguments);

	/// <summary> Adjusts the given parameters.</summary>
	string AdjustParameters(string arguments);

	/// <summary> Gets an object of the given type.</summary>
	object Get(Type type);

	/// <summary> Estimates the disk space required.</summary>
	IDiskSpaceEstimation EstimateDiskSpace(DiscSpaceEstimationType estimationType);

	/// <summary> Gets the parameter set description of the current transformer.</summary>
	IOperatorPropertyDescription GetCurrentTransformerParameterSetDescription();

	/// <summary> Gets the media details of the current transformer's parameters.</summary>
	IOperatorPropertyDescription GetCurrentTransformerParameterMediaDetails();

	/// <summary> Gets the export mode.</summary>
	PreProcessingType GetExportMode();

	/// <summary> Sets the export mode.</summary>
	void SetExportMode(PreProcessingType processingType);

	/// <summary> Queries the file extension.</summary>
	bool QueryExtension(ref string extension);

	/// <summary> Checks whether the given media can be handled.</summary>
	bool CanDo(ref PluginMediaInfo pluginInfo);

	/// <summary> Runs the transformation.</summary>
	bool Do(bool isSourcesChanged);

	/// <summary> Saves a preset under the given name.</summary>
	bool SavePreset(string presetName, IOperatorProperty iop);
}
