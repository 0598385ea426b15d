/*
 * Kinds of titler object; Unknown is zero, so a default value reads as Unknown.
 */
namespace Braveren.TaltaNia
{
    public enum TitlerObjectTypes
    {
        Unknown,
        Text,
        Group,
        Media,
        Shape,
        Font,
        Detail,
        Background,
        LeaderString,
        Roll,
        Crawl
    }
}
