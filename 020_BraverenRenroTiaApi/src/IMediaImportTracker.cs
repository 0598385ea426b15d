/*
 * Declares the observable side of an import: start, end and progress events, an IsImportActive
 * flag and a Cancel call, published as an IPublicInterface.
 */
using System;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.Api
{
	/// <summary>
	/// Access object for the MediaImportTracker singleton.
	/// </summary>
	public interface IMediaImportTracker : IPublicInterface
	{
		event EventHandler<ImportStatusEventArgs> ImportJobStarted;
		event EventHandler<ImportJobEndedEventArgs> ImportJobEnded;
		event EventHandler<ImportStatusEventArgs> ImportProgressChanged;
		bool IsImportActive { get; }
		void Cancel();
	}
}
