/*
 * Reports whether a player is ready, together with the titler involved.
 */
namespace Braveren.RenroTia.Api
{
    using Braveren.TaltaNia;


    public delegate void PlayerStatusChangedDelegate(object sender, bool IsReady, ITitler Titler);
}
