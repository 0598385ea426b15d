/*
 * Full description of an operator's editor: validity and emptiness flags, operator and editor IDs,
 * nested elements and path groups, presets, supported source categories, custom editor settings
 * and theme data. Elements form a tree, since the group and tools elements hold their own Elements
 * lists. GetPresets picks path preset data by ID and group path type.
 */
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    public interface IOperatorEditorDescription
    {
        /// <summary>
        /// true for valid descriptions
        /// </summary>
        bool IsValid { get; }
        /// <summary>
        /// true if there are no editors
        /// </summary>
        bool IsEmpty { get; }

        OperatorId ID { get; }
        int EditorID { get; }
        string name { get; }
        IList<IOperatorEditorPathGroupDescription> PathGroups { get; }
        IList<GroupPathDependentParameter> PathPresets { get; }
        IList<IOperatorPreset> Presets { get; }
        IList<IOperatorEditorElement> Elements { get; }
        SourceCategories SupportedSourceCategories { get; }
        CustomEditorType CustomEditor { get; }
        bool IsAutomaticActive { get; }
        bool IsStabilizeActive { get; }

        string CustomModule { get; }
        string Theme { get; }
        string DemoMovie { get; }
        string host { get; }

        GroupPathDependentParameter GetPresets(int id, GroupPathType type);
    }
}
