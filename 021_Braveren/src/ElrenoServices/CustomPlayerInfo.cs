/*
 * Wraps a player type. The default constructor sets None, and the copy constructor copies the type
 * and needs a non-null source.
 */
namespace Braveren.TaltaNia
{
    public class CustomPlayerInfo
    {
        public PlayerType PType;

        public CustomPlayerInfo()
        {
            this.PType = PlayerType.None;
        }

        public CustomPlayerInfo(PlayerType pt)
        {
            this.PType = pt;
        }

        public CustomPlayerInfo(CustomPlayerInfo cpi)
        {
            this.PType = cpi.PType;
        }
    }
}
