// Stand-in for the 3D titler adapter: the built-in bevel shapes, in the order the bevel panel lists them.
namespace Title3DAdapter
{
    public enum BevelMode
    {
        None,
        Flat,
        Round,
        Chiseled,
        RoundChiseled,
        ChiseledRound,
    }
}
