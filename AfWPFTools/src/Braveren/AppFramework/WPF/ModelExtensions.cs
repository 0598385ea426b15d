using System;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Searches of the model tree for any IModel, whether or not it derives from Model.
    /// </summary>
    public static class ModelExtensions
    {
        /// <summary>
        /// The nearest ancestor of the model (walking ParentModel) that is of the given type; only
        /// the parent is looked at when not recursive. Null when none is.
        /// </summary>
        public static IModel FindParentModel(this IModel model, Type type, bool recursive = true)
        {
            IModel parent = model != null ? model.ParentModel : null;
            while (parent != null)
            {
                if (type.IsInstanceOfType(parent))
                {
                    return parent;
                }
                if (!recursive)
                {
                    return null;
                }
                parent = parent.ParentModel;
            }
            return null;
        }
    }
}
