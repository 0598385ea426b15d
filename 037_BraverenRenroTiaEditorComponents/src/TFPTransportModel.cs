/*
 * A transport model for the TFP editor that drives two nested players, left and right. A
 * subscriber to OnStartPlayback can veto a playback toggle. A change of playback display mode is
 * broadcast through the event aggregator once per player job and applied to both players before
 * being stored in the base model. SetNestedPlayers must be called before display-mode changes take
 * effect; Shutdown drops both players again.
 */
using System;

using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.Util.AggregatorEventArgs;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

using Braveren.AppFramework.WPF.EventAggregator;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal class TFPEditorTransportModel : TransportModel, ITrimEditorTransportModel
    {
        #region OnStartPlayback

        /// <summary>
        /// A multicast Func&lt;bool&gt; returns only the last handler's result, so with several
        /// subscribers only the last one decides whether playback toggles.
        /// </summary>
        public event Func<bool> OnStartPlayback;

        #endregion

        #region SetNestedPlayers

        public void SetNestedPlayers(Braveren.TaltaNia.IPlayer leftPlayer, Braveren.TaltaNia.IPlayer rightPlayer)
        {
            _leftPlayer = leftPlayer;
            _rightPlayer = rightPlayer;
        }

        #endregion

        #region Shutdown

        public override bool Shutdown()
        {
            _leftPlayer = null;
            _rightPlayer = null;
            return base.Shutdown();
        }

        #endregion

        #region Overrides
        protected override void ExecuteTogglePlay(object parameter)
        {
            bool cancel = false;
            // With no subscriber, cancel stays false and the toggle always goes through to the
            // base.
            if (OnStartPlayback != null)
            {
                // 'cancel' needs exactly the opposite value of what the callback deliveres (true for allowing the playback change, false for not).
                cancel = !OnStartPlayback();
            }

            if (cancel)
            {
                return;
            }

            base.ExecuteTogglePlay(parameter);
        }

        public override Braveren.TaltaNia.PlaybackDisplayMode PlaybackDisplayMode
        {
            get
            {
                return base.PlaybackDisplayMode;
            }

            set
            {
                // Without both players the whole setter is skipped, including the base value and
                // the notification, so reading the property still returns the previous mode.
                if (_leftPlayer == null || _rightPlayer == null)
                {
                    return;
                }

                var eventAggregator = EventAggregator.GetInstance();
                if (eventAggregator != null)
                {
                    eventAggregator.GetEvent<OnPlayerModeChanged>().Publish(new OnPlayerModeChangedArgs(value, _leftPlayer.JobID));
                    eventAggregator.GetEvent<OnPlayerModeChanged>().Publish(new OnPlayerModeChangedArgs(value, _rightPlayer.JobID));
                }
                // The base setter is also called, so the value read back matches these assignments.
                _leftPlayer.Playback_DisplayMode = value;
                _rightPlayer.Playback_DisplayMode = value;
                base.PlaybackDisplayMode = value;

                OnPropertyChanged("PlaybackDisplayMode");
            }
        }
        #endregion

        #region Private Member
        private IPlayer _leftPlayer;
        private IPlayer _rightPlayer;
        #endregion
    }
}
