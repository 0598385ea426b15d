/*
 * Preview model for one trim side, holding its track, monitor position, trim type, trimmed object
 * and trimmed time; TrimmedFrames is read-only here.
 */
using System;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public interface ITrimPreviewModel : IGenericPreviewModel
	{
		bool IsOverTrimPoint { get; }
		uint TrackIndex { get; set; }
		MTime TrimMonitorPosition { get; set; }
		TrimType TrimType { get; set; }
		ID TrimObjectId { get; set; }
		MTime TrimmedTime { get; set; }
		Int32 TrimmedFrames { get; }
	}
}
