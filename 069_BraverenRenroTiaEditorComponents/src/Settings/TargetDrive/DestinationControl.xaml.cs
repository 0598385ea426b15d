using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive
{
}
