using System.Runtime.CompilerServices;
using System.Windows;
using WPFLayoutToolkit;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	using PinnacleServices.Commands.Sequence;
	using Braveren.RenroTia.Api;

	using Braveren.RenroTia.Api.Skin;
	using System.Windows.Controls;
	using Braveren.TaltaNia;
	using Braveren.TaltaNia.BraverenSystem;
	using Braveren.AppFramework.WPF;
	using Braveren.AppFramework.BraverenSystem;
	using Braveren.RenroTia.Api.Preferences;
	using Braveren.TaltaNia.Commands.UserProject;
	using Braveren.TaltaNia.Commands.Bins;
	using Braveren.TaltaNia.AMA;
	using Braveren.TaltaNia.Commands.Apple;

	public static class StorylineConst
	{
		/// <summary>
		/// All bits set, which is uint.MaxValue (4294967295). It serves as the no-index marker
		/// because uint has no -1.
		/// </summary>
		public const uint INVALID_INDEX = 0xffffffff;
	}
}
