/*
 * Builds a failed edit-action result that carries a translated message. The constructor maps an
 * action and an error type to a text key. Setting that key looks up the message, and setting the
 * action fills in its display name. Every instance reports CanDo as false, and GetProcessor hands
 * the instance to a message processor that can read Message and ActionText from it. The transition
 * subclass sets its key and its action name itself, without going through the action mapping.
 */
using System;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class EditActionMessageError : EditActionResultBase
    {
        #region Members

        private EditActions _action;
        /// <summary>
        /// Display name of the action; protected so the transition subclass can write it directly
        /// instead of going through Action.
        /// </summary>
        protected string _actionText;

        #endregion

        #region properties

        public string Message
        {
            get
            {
                return _message;
            }
        }

        protected string ErrorTextKey
        {
            get { return _errorTextKey; }
            // Setting the key refreshes _message from the translator, so Message follows whichever
            // key was set last.
            set
            {
                _errorTextKey = value;
                StringTranslator.TryGetString(_errorTextKey, out _message);
            }
        }

        protected EditActions Action
        {
            get
            {
                return _action;
            }
            set
            {
                _action = value;
                _actionText = EditActionsHelper.EditActionToString(value);
            }
        }

        public string ActionText
        {
            get
            {
                return _actionText;
            }
        }

        public override string ToString()
        {
            // Example: ActionText "Insert" and message "Track locked" give "Insert: Track locked";
            // with no key set, the part after the colon stays empty.
            return string.Format("{0}: {1}", _actionText, _message);
        }

        #endregion

        protected string _message = string.Empty;
        private string _errorTextKey = string.Empty;

        public EditActionMessageError()
        {
            _canDo = false;
        }

        /// <summary>
        /// Only LockedTrackError on the four listed actions gets a text key; any other pairing
        /// keeps the empty initial message, though the action name is still set.
        /// </summary>
        public EditActionMessageError(EditActionErrorTypes errorType, EditActions action)
            : this()
        {
            Action = action;
            switch (action)
            {
                case EditActions.ClipAdd:
                case EditActions.ClipPreviewSequenceToTimeline:
                    {
                        if (errorType == EditActionErrorTypes.LockedTrackError)
                        {
                            ErrorTextKey = "MECNS.LockedTrackError_ClipInsert";
                        }
                        break;
                    }
                case EditActions.ClipEffect:
                case EditActions.ClipApplyEffectForMulticam:
                    {
                        if (errorType == EditActionErrorTypes.LockedTrackError)
                        {
                            ErrorTextKey = "MECNS.LockedTrackError_EffectAdd";
                        }
                        break;
                    }

            }
        }

        public override IEditActionErrorProcessor GetProcessor()
        {
            return new EditActionErrorMessageProcessor(this);
        }
    }

    public class EditActionTransitionInsertMessageError : EditActionMessageError
    {
        public EditActionTransitionInsertMessageError(EditActionErrorTypes errorType)
        {
            if (errorType == EditActionErrorTypes.LockedTrackError)
            {
                ErrorTextKey = "MECNS.LockedTrackError_TransitionAdd";
            }
            StringTranslator.TryGetString("MECNS.EditAction_TransitionInsert", out _actionText);
        }
    }
}
