namespace Braveren.TaltaNia
{
    /// <summary>
    /// The helper's calls in the shorter form the editors use.
    /// </summary>
    public static class OperatorPropertyHelperExtensions
    {
        /// <summary>
        /// Without a snap tolerance: each action's key is taken at its exact time.
        /// </summary>
        public static IOperatorProperty ModifyOperator(this IOperatorPropertyHelper helper, IOperatorProperty target, OperatorInterpolationAction[] actions)
        {
            return helper.ModifyOperator(target, actions, MTime.Zero);
        }
    }
}
