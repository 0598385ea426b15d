/*
 * Kinds of title plugin; CustomBevelPlugin is the only member.
 */
namespace Api
{
    public enum TitlePluginType
    {
        CustomBevelPlugin,
    }
}
