/*
 * Service giving default correction operator properties for an asset type, plus a default format
 * property.
 */
using System.Collections.Generic;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    public interface IEffectPropertyHelper : IPublicInterface
    {
        List<IOperatorProperty> GetDefaultCorrections(uint assetType);
        IOperatorProperty GetDefaultFormat();
    }
}
