// Stand-in for the licence library's beta state: this stand-in is no beta build.
namespace Braveren.Pixie
{
    public enum BetaState
    {
        BP_NOTBETA = 0,
        bsNotBetaBuild = BP_NOTBETA,
        Period = 1,
        Expired = 2,
        Release = 3
    }
}
