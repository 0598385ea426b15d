/*
 * Extends the shared transport model for a trim editor that drives two nested players, a left one
 * and a right one. SetNestedPlayers must run before display-mode changes take effect, and Shutdown
 * clears both references before the base shutdown. Toggling playback first asks the
 * OnStartPlayback handler, which can veto it. Setting PlaybackDisplayMode publishes a player-mode
 * event for each player's job, applies the mode to both players and to the base model, and then
 * raises change notification.
 */
using Braveren.AppFramework.WPF;
using Braveren.AppFramework.WPF.EventAggregator;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.Util.AggregatorEventArgs;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using System;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal class TrimEditorTransportModel : TransportModel, ITrimEditorTransportModel
    {
        private IPlayer _leftPlayer = null;
        private IPlayer _rightPlayer = null;

        /// <summary>
        /// If several handlers are attached, invoking the delegate returns only the last handler's
        /// result.
        /// </summary>
        public event Func<bool> OnStartPlayback;

        public void SetNestedPlayers(IPlayer leftPlayer, IPlayer rightPlayer)
        {
            _leftPlayer = leftPlayer;
            _rightPlayer = rightPlayer;
        }

        public override bool Shutdown()
        {
            _leftPlayer = null;
            _rightPlayer = null;

            return base.Shutdown();
        }

        protected override void ExecuteTogglePlay(object parameter)
        {
            bool cancel = false;
            if (OnStartPlayback != null)
            {
                // A handler returning false cancels the toggle. With no handler attached, playback
                // toggles as usual.
                cancel = !OnStartPlayback();
            }

            if (cancel)
            {
                return;
            }

            base.ExecuteTogglePlay(parameter);
        }

        public override PlaybackDisplayMode PlaybackDisplayMode
        {
            get
            {
                return base.PlaybackDisplayMode;
            }
            set
            {
                // Until both players are set, or after Shutdown, the new value is dropped
                // entirely: neither the base value nor the notification changes.
                if(_leftPlayer == null || _rightPlayer == null)
                {
                    return;
                }

                IEventAggregator eventAggregator = Braveren.AppFramework.WPF.EventAggregator.EventAggregator.GetInstance();

                // The events are skipped when no aggregator instance exists, but the players still
                // get the new mode.
                if (eventAggregator != null)
                {
                    eventAggregator.GetEvent<OnPlayerModeChanged>().Publish(new OnPlayerModeChangedArgs(value, _leftPlayer.JobID));
                    eventAggregator.GetEvent<OnPlayerModeChanged>().Publish(new OnPlayerModeChangedArgs(value, _rightPlayer.JobID));
                }

                _leftPlayer.Playback_DisplayMode = value;
                _rightPlayer.Playback_DisplayMode = value;
                base.PlaybackDisplayMode = value;

                OnPropertyChanged("PlaybackDisplayMode");
            }
        }
    }
}
