/*
 * Holds constants shared by storyline code.
 */
using System.Runtime.CompilerServices;
using System.Windows;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	using Braveren.RenroTia.Api;

	using System.Windows.Controls;
	using Braveren.TaltaNia;
	using Braveren.AppFramework.WPF;

	public static class StorylineConst
	{
		/// <summary>
		/// 0xffffffff equals uint.MaxValue, the largest value a uint can hold.
		/// </summary>
		public const uint INVALID_INDEX = 0xffffffff;
	}
}
