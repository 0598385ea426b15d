/*
 * Path group: its ID, its parameter ID, and dependency parameter IDs.
 */
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    public interface IOperatorEditorPathGroupDescription
    {
        int ID { get; }
        int ParameterID { get; }
        List<int> DependencyParameters { get; }
    }
}
