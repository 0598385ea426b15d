/*
 * Holds the options shared by the scene-selection menu dialogs as bindable properties, each
 * raising a change notification on write. Some setters enforce rules between options: optimal
 * positions and linking at timeline markers can't both be off, and turning off chapter-to-button
 * linking clears IsReturnAfterEveryChapter. Outside the constructor, the optimal interval changes
 * only through SetOptimalIntervalCommand, which parses a string parameter.
 */
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    internal class SceneSelCommonModel : CommandEnabledModel
    {
        private ModelCommand _setOptimalIntervalCommand;
        private bool         _isReturnAfterEveryChapter;
        private bool         _useOnlySelectedClips;
        private double       _frameRate;
        private bool         _isLinkAtTimelineMarkersChecked;
        private bool         _isLinkAtClipMarkersChecked;
        private bool         _isLinkAtEveryXSecondsChecked;
        private bool         _returnAfterEveryChapter;


        public ICommand SetOptimalIntervalCommand
        {
            get { return _setOptimalIntervalCommand; }
        }


        /// <summary>
        /// Only string parameters are acted on. Any other parameter, or a string that fails to
        /// parse, leaves OptimalInterval unchanged. For example, "12.5" gives an MTime of 12.5,
        /// parsed with the current culture's number format.
        /// </summary>
        private void ExecuteSetOptimalIntervalCommand(object parameter)
        {
            if (parameter is string)
            {
                try
                {
                    //Conversion from string to double can raise a "FormatException" and  "OverflowException".
                    //These exceptions are unlikely because the user can not input an invalid string, but having
                    //this check is a safeguard after any later changes to the code.
                    //It's not necessary to check that the double parameter is finite, because Convert.ToDouble only accepts values that are inside the valid range.
                    double optimalValue = System.Convert.ToDouble(parameter as string);
                    OptimalInterval = new MTime(optimalValue);

                }
                catch (System.FormatException Fe)
                {
                    ResDebug.wPrintf(RD.User, RD.Error, "invalid value (" + (parameter?.ToString()) + "), given to command ExecuteSetOptimalIntervalCommand, ignoring request. exception = " + Fe + "\n");
                }
                catch (System.OverflowException Oe)
                {
                    ResDebug.wPrintf(RD.User, RD.Error, "invalid value (" + (parameter?.ToString()) + "), given to command ExecuteSetOptimalIntervalCommand, ignoring request. exception = " + Oe + "\n");
                }
            }
        }


        /// <summary>
        /// The command is created before any property is set. LinkChaptersToMenuButtons starts
        /// equal to isMenuPartofSceneSelection, and setting it false here also runs its setter's
        /// clearing of IsReturnAfterEveryChapter.
        /// </summary>
        public SceneSelCommonModel(bool isMenuPartofSceneSelection, MTime defaultOptimalInterval, double frameRate)
        {
            _setOptimalIntervalCommand = new ModelCommand(new ModelCommandExecute(ExecuteSetOptimalIntervalCommand), null);

            IsMenuPartOfSceneSelection = isMenuPartofSceneSelection;
            LinkChaptersToMenuButtons  = isMenuPartofSceneSelection;
            FrameRate = frameRate;
            OptimalInterval = defaultOptimalInterval;
        }


        /// <summary>
        /// Starts true while IsLinkAtTimelineMarkersChecked starts false, so the at-least-one rule
        /// holds from construction.
        /// </summary>
        private bool _isOptimalPositions = true;
        public bool IsOptimalPositions
        {
            get => _isOptimalPositions;
            set
            {
                _isOptimalPositions = value;
                OnPropertyChanged("IsOptimalPositions");

                // The two setters call each other only to write true, and a true write never
                // triggers the other, so this recurses at most one step. Example: with markers
                // off, unchecking this turns markers on.
                if (!_isOptimalPositions &&  //was just unchecked
                    !IsLinkAtTimelineMarkersChecked)
                {
                    //at least one alternative needs to be enabled
                    IsLinkAtTimelineMarkersChecked = true;
                }
            }
        }


        public bool IsMenuPartOfSceneSelection { get; private set; }

        /// <summary>
        /// Always the inverse of UseOnlySelectedClips, computed on each read.
        /// </summary>
        public bool UseAllClips => !UseOnlySelectedClips;

        public bool IsReturnAfterEveryChapter {
            get => _isReturnAfterEveryChapter;
            set
            {
                _isReturnAfterEveryChapter = value;
                OnPropertyChanged("IsReturnAfterEveryChapter");
            }
        }

        public bool UseOnlySelectedClips {
            get => _useOnlySelectedClips;
            set
            {
                _useOnlySelectedClips = value;
                OnPropertyChanged("UseOnlySelectedClips");
            }
        }


        /// <summary>
        /// The 10 default is replaced by the constructor's value. The setter is private, so outside
        /// code changes it only via SetOptimalIntervalCommand.
        /// </summary>
        private MTime _optimalInterval = new MTime(10d);
        public MTime OptimalInterval { get => _optimalInterval; private set  {  _optimalInterval = value;  OnPropertyChanged("OptimalInterval"); } }


        public double FrameRate { get => _frameRate; private set {  _frameRate = value;  OnPropertyChanged("FrameRate"); } }


        /// <summary>
        /// Mirrors the rule in IsOptimalPositions: clearing this while optimal positions are off
        /// switches them back on.
        /// </summary>
        public bool IsLinkAtTimelineMarkersChecked
        {
            get => _isLinkAtTimelineMarkersChecked;
            set
            {
                _isLinkAtTimelineMarkersChecked = value;
                OnPropertyChanged("IsLinkAtTimelineMarkersChecked");

                if (!_isLinkAtTimelineMarkersChecked &&  //was just unchecked
                    !IsOptimalPositions)
                {
                    //at least one alternative needs to be enabled
                    IsOptimalPositions = true;
                }
            }
        }

        public bool IsLinkAtClipMarkersChecked { get => _isLinkAtClipMarkersChecked; set { _isLinkAtClipMarkersChecked = value; OnPropertyChanged("IsLinkAtClipMarkersChecked"); } }

        public bool IsLinkAtEveryXSecondsChecked { get => _isLinkAtEveryXSecondsChecked; set { _isLinkAtEveryXSecondsChecked = value; OnPropertyChanged("IsLinkAtEveryXSecondsChecked");} }

        /// <summary>
        /// Defaults to 30; the setter accepts any int without a range check.
        /// </summary>
        private int _everyXSeconds = 30;
        public int EveryXSeconds { get => _everyXSeconds; set { _everyXSeconds = value; OnPropertyChanged("EveryXSeconds"); } }


        private bool _linkChaptersToMenuButtons = true;
        public bool LinkChaptersToMenuButtons
        {
            get => _linkChaptersToMenuButtons;
            set
            {
                _linkChaptersToMenuButtons = value;
                OnPropertyChanged("LinkChaptersToMenuButtons");

                // Only a false write has an effect; checking it again does not restore
                // IsReturnAfterEveryChapter.
                if (!_linkChaptersToMenuButtons)  //was just unchecked
                {
                    //it no longer makes any sense to be on
                    IsReturnAfterEveryChapter = false;
                }
            }
        }


        /// <summary>
        /// Backed by a field separate from IsReturnAfterEveryChapter. ReturnAtEndOfTimeline is its
        /// inverse, read on demand.
        /// </summary>
        public bool ReturnAfterEveryChapter { get => _returnAfterEveryChapter; set { _returnAfterEveryChapter = value; OnPropertyChanged("ReturnAfterEveryChapter");} }

        public bool ReturnAtEndOfTimeline => !ReturnAfterEveryChapter;
    }
}
