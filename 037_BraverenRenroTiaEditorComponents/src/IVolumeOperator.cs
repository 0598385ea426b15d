/*
 * Volume and mute state, with change notification through INotifyPropertyChanged.
 */
using System;

using System.ComponentModel;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public interface IVolumeOperator : INotifyPropertyChanged
	{
		Double Volume { set; get; }
		Boolean IsMuted { set; get; }
	}
}
