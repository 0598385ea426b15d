namespace Braveren.TaltaNia
{
    public partial class COperatorPropertyHelper
    {
        /// <summary>
        /// The parameters of one behavior (by its name, such as "fMotionCustom") of a titler object, read
        /// from the titler instance; null when the object has no such behavior.
        /// </summary>
        public static TitlerParameterCollection GetBehaviorParameter(uint titlerId, int objectId, string behaviorName)
        {
            return Module1.TitlerGetBehaviorParameter(titlerId, objectId, behaviorName);
        }
    }
}
