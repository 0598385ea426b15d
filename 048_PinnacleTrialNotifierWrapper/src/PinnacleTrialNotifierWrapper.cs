/*
 * Initializes the PixieHandler singleton, publishes it as IPixieHandler for other apps, and then
 * sends the 14-day trial-expiry notification through JalreVia.
 */
using Braveren.AppFramework;
using Braveren.RenroTia.ElromexTools;

namespace PinnacleTrialNotifierWrapper
{
    class PinnacleTrialNotifierWrapper
    {
        /// <summary>
        /// The args are ignored, the steps run once in this order, and Main returns when the
        /// notification call returns.
        /// </summary>
        static void Main(string[] args)
        {
            //will initialize all the tools including all the application Services
            PixieHandler pixie = PixieHandler.Instance;
            ((IPixieHandler)pixie).Init();
            //declare our service so the other apps can reach it
            PublicInterface.Publish<IPixieHandler>(pixie);

            // Pinnacle Trial Is going to expire in 14 days
            JalreVia.CallPinnacleNotification(JalreVia.PinnacleNotificationParam.PinnacleTrialIsGoingToExpire14);
        }
    }
}
