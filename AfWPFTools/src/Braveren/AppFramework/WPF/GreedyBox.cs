using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A box that takes all the room it is given.
    /// </summary>
    public class GreedyBox : ContentControl
    {

    }
}
