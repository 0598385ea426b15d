/*
 * Kinds of title plugin change; ValueChanged is the only member.
 */
namespace Api
{
    public enum TitlePluginTypeChangedAction
    {
        ValueChanged,
    }
}
