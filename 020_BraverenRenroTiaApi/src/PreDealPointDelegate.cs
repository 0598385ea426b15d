/*
 * Gets a point by ref so it can be adjusted before it is handled; returns a bool.
 */
namespace Braveren.RenroTia.Api
{
    using System.Windows;


    public delegate bool PreDealPointDelegate(ref Point pt);
}
