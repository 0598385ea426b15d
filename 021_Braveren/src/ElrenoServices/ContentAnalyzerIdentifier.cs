/*
 * Picks a content analyzer; VideoSceneDetector is zero, the rest count upward.
 */
namespace Braveren.TaltaNia
{
	public enum ContentAnalyzerIdentifier
	{
	    VideoSceneDetector = 0,
	    AudioBeatDetector,
        ImageROIDetector,
	}
}
