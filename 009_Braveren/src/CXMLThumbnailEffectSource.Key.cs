public partial class CXMLThumbnailEffectSource
{
	/// <summary>
	/// The thumbnail's cache key: this source kind and a hash of the operator and its preset.
	/// </summary>
	private void CalcKey()
	{
		_key = new Braveren.AppFramework.CacheKey(GetType(), _effectid.GetHashCode() ^ (_presetId * 397));
	}
}
