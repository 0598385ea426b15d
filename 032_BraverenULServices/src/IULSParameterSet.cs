using System.Collections.Generic;

namespace Braveren.ULServices
{
    /// <summary>
    /// Named text values of a job or item, such as the provider's transfer parameters.
    /// </summary>
    public interface IULSParameterSet : IEnumerable<IULSParameter>
    {
        bool Mutable { get; }
        void SetNonMutable();
        void ClearAll();
        string GetParameter(string key);
    }
}
