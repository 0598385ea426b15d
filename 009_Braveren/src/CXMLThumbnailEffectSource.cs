/*
 * Identifies an effect preset thumbnail by its operator and preset. The cache key is derived once
 * in the constructor, after both values are stored.
 */
using System;
using Braveren.AppFramework;
using Braveren.TaltaNia;

public partial class CXMLThumbnailEffectSource
{
    private int _presetId;

    private ValueType _effectid;

    private CacheKey _key;

    public CXMLThumbnailEffectSource(OperatorId operatorId, int presetId)
    {
        // The operator id is stored boxed as a ValueType.
        _effectid = operatorId;
        _presetId = presetId;
        CalcKey();
    }

    public int PresetId => _presetId;

    public CacheKey CacheKey => _key;
}
