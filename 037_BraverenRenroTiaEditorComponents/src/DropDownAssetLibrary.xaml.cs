using Braveren.RenroTia.Api;
using System.Windows;
using System.Windows.Controls;

using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class DropDownAssetLibrary
    {
    }
}
