/*
 * Wraps the PanoramaPlayer it is handed for one 360-degree preview. It re-raises the player's
 * change notices as its own and forwards range, property and position edits to the player. In view
 * mode, UpdateProperty first calls OpenClip. OpenClip reopens the player only when it is closed or
 * the clip's media, range or Idx changed, then reapplies the stored video format so the open
 * player gets its view size. In view mode, a "ChangePresetToCustom" notice from the player is
 * passed to the editor through PanoramaEffectChanged with the player's current property.
 */
using System;
using System.ComponentModel;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The 360-degree clip's preview. The editor shares one PanoramaPlayer between two of these:
    /// the source preview and the view mode preview (the one that opens the clip and reports
    /// edits of the view through PanoramaEffectChanged). The countdown before playback is on
    /// outside view mode.
    /// </summary>
    public class PanoramaPreviewModel : Model, IPanoramaPreviewModel
    {
        private PanoramaPlayer _player;
        private bool _isViewMode;
        private bool _isCountDownOn;
        private bool _isDualMode = true;
        private double _curTime;
        private IBaseClip _panoramaClip;
        /// <summary>
        /// Key of the media last opened with success: path, start, end and Idx joined by "|"; null
        /// once the clip is cleared.
        /// </summary>
        private string _openedFile;
        private VideoFormat _videoFormat;

        public PanoramaPreviewModel(PanoramaPlayer player, bool isViewMode, bool isCountDownOn)
        {
            _player = player;
            _isViewMode = isViewMode;
            _isCountDownOn = isCountDownOn;
            _player.PropertyChanged += OnPlayerPropertyChanged;
        }

        public PanoramaPlayer Player
        {
            get { return _player; }
        }

        public bool IsViewMode
        {
            get { return _isViewMode; }
        }

        public bool IsCountDownOn
        {
            get { return _isCountDownOn; }
        }

        /// <summary>
        /// Hands the player's changes on; in view mode a change of the view made here also goes
        /// to the editor as the effect's new property.
        /// </summary>
        private void OnPlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Re-raising under the same name lets bindings to this model follow the player's
            // properties.
            OnPropertyChanged(e.PropertyName);
            if (_isViewMode && e.PropertyName == "ChangePresetToCustom" && PanoramaEffectChanged != null)
            {
                PanoramaEffectChanged(_player.Property);
            }
        }

        public double StartPos
        {
            get { return _player.StartPos; }
            set { _player.StartPos = value; }
        }

        public double EndPos
        {
            get { return _player.EndPos; }
            set { _player.EndPos = value; }
        }

        public double CurTime
        {
            get { return _curTime; }
            set
            {
                if (_curTime != value)
                {
                    _curTime = value;
                    // The time is stored and announced in every state, but a seek is made only
                    // while the player is neither playing nor closed.
                    if (_player.State != PanoramaStates.Playing && _player.State != PanoramaStates.Closed)
                    {
                        _player.Seek(_curTime);
                    }
                    OnPropertyChanged("CurTime");
                }
            }
        }

        public ISequence Sequence { get; set; }

        public uint TrackIndex { get; set; }

        public uint ClipIndex { get; set; }

        public bool IsDualMode
        {
            get { return _isDualMode; }
            set
            {
                if (_isDualMode != value)
                {
                    _isDualMode = value;
                    OnPropertyChanged("IsDualMode");
                }
            }
        }

        public int Idx { get; set; }

        public ID EffectId { get; set; }

        public VideoFormat VideoFormat
        {
            get { return _videoFormat; }
            set
            {
                _videoFormat = value;
                // A format set while the player is closed is only stored; OpenClip applies it
                // after the next successful open.
                if (_player.State == PanoramaStates.Closed)
                    return;
                // A standard format gets a 320 by 240 view, any other format 320 by 180.
                if (VideoFormatPresets.IsStandard(_videoFormat))
                {
                    _player.SetViewDim(320, 240);
                }
                else
                {
                    _player.SetViewDim(320, 180);
                }
            }
        }

        public IBaseClip PanoramaClip
        {
            get { return _panoramaClip; }
            set
            {
                if (_panoramaClip != value)
                {
                    _panoramaClip = value;
                    OnPropertyChanged("PanoramaClip");
                }
            }
        }

        /// <summary>
        /// The property is held by the player, not by this model.
        /// </summary>
        public IOperatorProperty Property
        {
            get { return _player.Property; }
            set { _player.Property = value; }
        }

        public ICommandSequence CommandSequence { get; set; }

        public PanoramaEffectChangedEventHandler PanoramaEffectChanged { get; set; }

        /// <summary>
        /// Takes the effect's property; the view mode preview (re)opens the clip's media in the
        /// shared player first when the clip or its range changed, once the clip's settings are set.
        /// </summary>
        public void UpdateProperty(IOperatorProperty property)
        {
            if (_isViewMode)
            {
                OpenClip();
            }
            // The property is set after OpenClip, so it reaches the player as just opened.
            Property = property;
            _player.UpdateInlayView(property);
        }

        private void OpenClip()
        {
            // With no clip, the player is closed and the key forgotten, so the next clip is always
            // opened.
            if (_panoramaClip == null)
            {
                _player.Close();
                _openedFile = null;
                return;
            }
            IMediaExtern mediaExtern = _panoramaClip.As<IMediaExtern>();
            ICategories cate = _panoramaClip.As<ICategories>();
            // Without either interface, the player is left as it is.
            if (mediaExtern == null || cate == null)
                return;
            SourceCategories categories = cate.Categories;
            // If Virtual is among the clip's flags, only Virtual is asked for, not the combined
            // flags.
            if ((categories & SourceCategories.Virtual) > 0)
            {
                categories = SourceCategories.Virtual;
            }
            IMediaObject mediaObj = mediaExtern.GetMediaObject(categories);
            if (mediaObj == null)
                return;
            // For example, path "a.mp4", StartPos 0, EndPos 5 and Idx 1 give "a.mp4|0|5|1"; a
            // change to any part forces a reopen.
            string key = mediaObj.TargetPath + "|" + StartPos + "|" + EndPos + "|" + Idx;
            if (_player.State != PanoramaStates.Closed && key == _openedFile)
                return;
            _player.Close();
            // A result of zero or more counts as success; on failure the key is not recorded.
            if (_player.Open(mediaObj.TargetPath, EffectId, CommandSequence, Idx) >= 0)
            {
                _openedFile = key;
                VideoFormat = _videoFormat;
            }
        }

        public void UpdatePropertyFormat(IOperatorProperty property)
        {
            // Hands the incoming property and the player's current one to the formatter support to
            // update the 360 effect's video format.
            ICustomFormatterSupport icf = PublicInterface.Get<ICustomFormatterSupport>();
            icf.Update360EffectVideoFormat(property, Property);
        }

        public void Stop()
        {
            // Only a playing player is stopped.
            if (_player.State == PanoramaStates.Playing)
            {
                _player.Stop();
            }
        }

        public void RefreshTimefreeze()
        {
            // Raises only a change notice for "TimeFreezes", so bound views read it again.
            OnPropertyChanged("TimeFreezes");
        }

        public void IsCountDownOnTrue(bool isOn)
        {
            // No change notice is raised for this flag.
            _isCountDownOn = isOn;
        }

        public bool IsPlayerClose
        {
            get { return _player.State == PanoramaStates.Closed; }
        }

        public void OnSliderDragStarted()
        {
            // Starts the player's zoom tick when a slider drag begins; OnSliderDragCompleted ends
            // it.
            _player.StartZoomTick();
        }

        public void OnSliderDragCompleted()
        {
            _player.EndZoomTick();
        }
    }
}
