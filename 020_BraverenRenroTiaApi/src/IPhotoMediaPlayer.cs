/*
 * Extends the media player contract with a settable display duration as a TimeSpan.
 */
using Braveren.RenroTia.Api;
using System;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.Api
{
	public interface IPhotoMediaPlayer : IMediaPlayer, System.ComponentModel.INotifyPropertyChanged
	{
		TimeSpan DisplayDuration{get; set;}
        
	}
}
