using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.TaltaNia;

/// <summary>
/// The default operator properties new media gets: the engine's default corrections of each asset
/// type and its default format, made by the operator manager with their default values.
/// </summary>
internal class CEffectPropertyHelper : IEffectPropertyHelper
{
	private readonly Dictionary<uint, List<IOperatorProperty>> _defaultCorrections = new Dictionary<uint, List<IOperatorProperty>>();

	private OperatorId _defaultFormatId = OperatorId.Empty;

	public virtual string Description => "Effect Property Helper";

	/// <summary>
	/// Reads the engine's default corrections of each asset type and its default format; an
	/// operator the operator manager does not know is left out.
	/// </summary>
	public void InitDefaultCorrections()
	{
		IOperatorManager manager = PublicInterface.Get<IOperatorManager>();
		lock (_defaultCorrections)
		{
			_defaultCorrections.Clear();
			foreach (KeyValuePair<uint, OperatorId[]> entry in NativeMethods.GetDefaultCorrectionOperators())
			{
				List<IOperatorProperty> corrections = new List<IOperatorProperty>();
				foreach (OperatorId id in entry.Value)
				{
					IOperatorProperty property = manager == null ? null : manager.GetOperatorProperties(id);
					if (property != null)
					{
						corrections.Add(property);
					}
				}
				_defaultCorrections[entry.Key] = corrections;
			}
			_defaultFormatId = NativeMethods.GetDefaultFormatOperator();
		}
	}

	/// <summary>
	/// A list of its own for each caller (callers reorder it); empty for an asset type without
	/// default corrections.
	/// </summary>
	public virtual List<IOperatorProperty> GetDefaultCorrections(uint assetType)
	{
		lock (_defaultCorrections)
		{
			List<IOperatorProperty> corrections;
			if (!_defaultCorrections.TryGetValue(assetType, out corrections))
			{
				return new List<IOperatorProperty>();
			}
			return new List<IOperatorProperty>(corrections);
		}
	}

	/// <summary> The default format's properties, new on each call; null when the engine names none. </summary>
	public virtual IOperatorProperty GetDefaultFormat()
	{
		IOperatorManager manager = PublicInterface.Get<IOperatorManager>();
		if (manager == null || _defaultFormatId.IsEmpty)
		{
			return null;
		}
		return manager.GetOperatorProperties(_defaultFormatId);
	}
}
