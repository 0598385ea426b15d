/*
 * Holds two contracts. IMovieEditorModel exposes an edit session's sequence, its id, frame length
 * and video format, and the browser, timeline, preview, tab, TFP editor and panorama sub-models,
 * plus dual-viewer state and a few commands. IMovieEditorModelFactory combines editor-factory,
 * public-interface and async-init contracts and exposes the command for editing a movie.
 */
using System.Collections;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.Api
{
	public interface IMovieEditorModel
	{
		ISequence Sequence { get; } // putting segment in for now to determine initial acceptance of the idea
        ID SequenceId { get; }

        void PlayPauseSelectedSourceClip();

		MTime FrameLength { get; }

        IRichLibraryModel BrowserModel
        {
            get;
        }

        ITimelineModel TimelineModel
        {
            get;
        }

        VideoFormat VideoFormat
        {
            get;
        }

        bool IsAuthoringActive
        {
            get;
            set;
        }

        ITimelineEditorPreviewModel TimelinePreviewModel
        {
            get;
        }

        IEditorModel MovieTabModel
        {
            get;
        }

        #region DualMode
        /// <summary>
        /// Dual-mode state appears three ways: a settable flag, a read-only list of viewer modes
        /// and a settable current mode; the contract itself does not link them.
        /// </summary>
        bool IsDualMode { get; set; }
        IList<PlayerBarViewModes> ActiveViewers { get; }
        PlayerBarViewModes ViewerMode { get; set; }
        #endregion

        ITFPEditorModel TFPEditorModel
        {
            get;
        }
        ICommandSequence CommandSequence
        {
            get;
        }//data preloader 20130830.

        IPanoramaPreviewModel PanoramaSubModel
        {
            get;
        }

        MTime OrigionSequenceDuration { get; }

        bool IsDefaultDocData { get; }

		string SubProjectName { get; }

		bool NeedAdjustTitleScrubberTime { get; set; }

		/// <summary>
		/// Returns nothing, so a caller gets any result only from the parameter object or from
		/// state the call changes.
		/// </summary>
		void QueryCommand(ValuePropertyQueryCommandBaseParameter p);

		/// <summary>
		/// Rotate clockwise when value > 0, anticlockwise when value < 0
		/// </summary>
		/// <param name="r">The step angle</param>
		void Rotate(double r);
        void SetCurrentTabTypeToEditorDefault();

        void SuspendOthersViewer();
	}

	public interface IMovieEditorModelFactory : IEditorModelFactory, IPublicInterface, IAsycInitModel
	{
		StateModelCommand EditMovieCommand { get; }
	}
}
