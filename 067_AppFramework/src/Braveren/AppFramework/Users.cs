namespace Braveren.AppFramework
{
    /// <summary>
    /// Debug users: the areas trace messages belong to.
    /// </summary>
    public static class Users
    {
        public const uint General = 0u;
        public const uint Commands = 340u;
        public const uint Martin = 341u;
        public const uint TransformService = 650u;
    }
}
