/*
 * Empty event arguments: raising the event alone tells that content changed.
 */
using System;



namespace Braveren.TaltaNia.AssetDb
{
	public class DbContentChangedEventArgs : EventArgs
	{
	}
}
