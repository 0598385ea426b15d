/*
 * Drives a media trim dialog: it loads an audio or video file into a production through a COM
 * project-utilities proxy, previews it in a graph manager shown in a caller-given window, and
 * keeps a trim in/out pair no longer than 30 seconds inside the media. Calls must come in order:
 * InitAudioFileModel or InitVideoFileModel creates the production and TrimParameter, then
 * InitGraphManager reads the media times and sets the first trim. Trim times are seconds from
 * media start, slider positions are fractions of total length, and TrimParameter gets absolute
 * times. Every trim change ends in RefreshTrimProperty, which clamps values, refreshes text and
 * raises notifications while _isRefeshing blocks re-entrant setter calls.
 */
using System;

namespace Cyrofen.MyDVDApp.ViewModels.ViewModels
{
    public partial class TrimModel : Cyrofen.MyDVDApp.Utility.BindableBase
    {
        //Const
        const double maxTrimDuration = 30;
    
        //Member Variable
        private DSProjectUtilitiesCOMLib.ICDSProjectUtilitiesProxy m_pProjectUtilitiesProxy = new DSProjectUtilitiesCOMLib.CDSProjectUtilitiesProxyClass();
        /// <summary>
        /// Null until InitGraphManager runs and again after UnLoad; playback and seek methods use
        /// it without a null check.
        /// </summary>
        private GraphBuilderLib.VCEGraphManager m_pGraphManager = null;
        private object m_pProduction = null;
        /// <summary>
        /// Total is end minus start as the graph reports them, treated as seconds by the text
        /// formatting.
        /// </summary>
        private double m_mediaTotalTime = 0;
        private double m_mediaStartTime = 0;
        private double m_mediaEndTime = 0;



        /// <summary>
        /// Stops playback and releases the graph manager; calling it before InitGraphManager or a
        /// second time throws NullReferenceException.
        /// </summary>
        public void UnLoad()
        {
            m_pGraphManager.StopGraph();
            m_pGraphManager = null;
        }

        /// <summary>
        /// Null until an Init*FileModel call succeeds.
        /// </summary>
        private TrimParameter m_parameter;
        public double MaxTrimDuration
        {
            get { return maxTrimDuration; }
        }

        public TrimParameter Parameter
        { 
            get { return m_parameter; }        
        }
        /// <summary>
        /// Splits whole and fractional seconds: 2.5 gives 2 * 1000 + 0.5 * 1000 = 2500.
        /// </summary>
        private double SecondsToMiliSeconds(double seconds)
        {
            int fullseconds = (int)seconds;
            double leftmili = (seconds % 1) * 1000;
            return leftmili + (fullseconds * 1000);
        }

        public void SetCancleImport(bool cancle)
        {
            m_parameter.CancleImport = cancle;
        }

        public void SetApplyType(TrimApplyType type)
        {
            m_parameter.ApplyType = type;
        }
        /// <summary>
        /// On a missing file or failed production it returns false and leaves any earlier parameter
        /// in place.
        /// </summary>
        public bool InitAudioFileModel(string filePath)
        {
            //Has not be created
            if(!System.IO.File.Exists(filePath))
                return false;
            if (!CreateNewAudioProduction(filePath))
                return false;            
            m_parameter = new TrimParameter();
            m_parameter.FilePath = filePath;
            return true;
        }
        public bool InitVideoFileModel(string filePath)
        {
            //Has not be created
            if (!System.IO.File.Exists(filePath))
                return false;
            if (!CreateNewVideoProduction(filePath))
                return false;            
            m_parameter = new TrimParameter();
            m_parameter.FilePath = filePath;
            return true;
        }

        private bool CreateNewAudioProduction(string filePath)
        {
            if (!System.IO.File.Exists(filePath))
                return false;
            // Audio gets a still background image so the production has a picture.
            m_pProduction = m_pProjectUtilitiesProxy.CreateAudioProduction(filePath, GetDefaultBlankBackgroundPath() );
            return m_pProduction != null;
        }
        private bool CreateNewVideoProduction(string filePath)
        {
            if (!System.IO.File.Exists(filePath))
                return false;
            m_pProduction = m_pProjectUtilitiesProxy.CreateVideoProduction(filePath);           

            return m_pProduction != null;
        }

        private string GetDefaultBlankBackgroundPath()
        {
            // Expands the environment variable; if it is undefined the text stays literal and the
            // resulting path will not exist.
            string strPath = "%PROGRAMDATA%";
            string strContentPath = Environment.ExpandEnvironmentVariables(strPath);
            string strMandatoryBackgroundFullpath = strContentPath + "\\MyDVD\\Content\\DVD\\Mandatory\\placeholder.png";
            return strMandatoryBackgroundFullpath;
        }

        private void InitTrimData()
        {
            m_trimInPointTime = 0;
            // Trim starts at zero and ends at the shorter of 30 seconds and the media: 12-second
            // media gives out 12, 90-second media gives out 30.
            m_trimOutPointTime = MaxTrimDuration > m_mediaTotalTime ? m_mediaTotalTime : MaxTrimDuration;

            // These values bypass RefreshTrimProperty, so no clamping is applied here.
            RefreshTrimParameter();
            RefreshTrimDurationText();
            RefreshTrimPoint();
            RefreshTrimRange();

            OnPropertyChanged("CanApply");
            OnPropertyChanged("TrimInPointTime");
            OnPropertyChanged("TrimOutPointTime");
            OnPropertyChanged("TrimDuration");
        }
        public double GetProductionDuration()
        {
            return m_pProjectUtilitiesProxy.GetProductionDuration(m_pProduction);
        }

        /// <summary>
        /// The graph manager is created and parented before the production check, so a false return
        /// still leaves it set.
        /// </summary>
        public bool InitGraphManager(IntPtr previewWnd)
        {
            m_pGraphManager = new GraphBuilderLib.VCEGraphManagerClass();
            m_pGraphManager.SetParentWindowEx((int)previewWnd);
            if (m_pProduction == null)
                return false;
            // The production must be set and previewed before InitTimeProperty reads start and end
            // positions, and InitTrimData needs the total length those give.
            m_pGraphManager.SetProduction(m_pProduction, 0, 0);
            m_pGraphManager.Preview(0);
            InitTimeProperty();
            BindingGraphManagerHandlerEvent();
            RefreshModelProperty();
            RefreshDurationText();
            InitTrimData();
            return true;
        }
        private void InitTimeProperty()
        {
            m_pGraphManager.GetGraphStartEndPos(out m_mediaStartTime, out m_mediaEndTime);
            m_mediaTotalTime = m_mediaEndTime - m_mediaStartTime;
        }
        public void SetPreviewWindowRect(System.Windows.Rect rc)
        {
            GraphBuilderLib.tagRECT rect;
            rect = new GraphBuilderLib.tagRECT();
            // Window coordinates are truncated to whole pixels.
            rect.left = (int)rc.Left;
            rect.top = (int)rc.Top;
            rect.bottom = (int)rc.Bottom;
            rect.right = (int)rc.Right;
            m_pGraphManager.Preview(0);
            m_pGraphManager.ResizePreviewWindow(ref rect, 0);
        }

        //Control preview media
        public void Play()
        {
            m_pGraphManager.PlayGraph();
            OnPropertyChanged("MediaPlayState");
        }
        public void Pause()
        {
            m_pGraphManager.PauseGraph();
            OnPropertyChanged("MediaPlayState");
        }
        public void Stop()
        {
            m_pGraphManager.StopGraph();
            OnPropertyChanged("MediaPlayState");
        }
        public void GoStart()
        {
            m_pGraphManager.PauseGraph();
            m_pGraphManager.Seek(1, 0);            
            OnPropertyChanged("MediaPlayState");
        }
        public void GoEnd()
        {
            m_pGraphManager.PauseGraph();
            // Seek takes absolute graph time, so the end is m_mediaEndTime rather than the total
            // length.
            m_pGraphManager.Seek(0, m_mediaEndTime);         
            OnPropertyChanged("MediaPlayState");
        }

        public void SeekToPos(double timePercent)
        {
            // Fraction to absolute time: start 2, total 10 and fraction 0.5 seek to 7.
            double seekPos = (m_mediaTotalTime * timePercent) + m_mediaStartTime;
            m_pGraphManager.Seek(0, seekPos);
        }
        
        //Media property
        private bool _isPlaying;
        public bool IsPlaying
        {
            get
            {
                return _isPlaying;
            }
           
        }
        private double _curPos;
        public double CurPosition
        {
            get
            {
                return _curPos;
            }
            set
            {
                // Only seeks; _curPos changes when OnGraphManagerCurPosChanged reports the new
                // position.
                SeekToPos(value);
            }
        }
        private double _trimInPos;
        public double CurTrimInPosition
        {
            get { return _trimInPos; }
            set
            {
                SetTrimInPosition(value);
                // The seek uses the requested fraction, not the value after any clamping by the
                // trim setter.
                SeekToPos(value);
            }
        }
        private double _trimOutPos;
        public double CurTrimOutPosition
        {
            get { return _trimOutPos; }
            set
            {
                SetTrimOutPosition(value);
                SeekToPos(value);
            }
        }
        private double _trimRange;
        public double TrimRange
        {
            get { return _trimRange; }
        }
        private string _curPositionText;
        public string CurPositionText
        {
            get { return _curPositionText; }
        }
        private string _durationText;
        public string DurationText
        {
            get { return _durationText; }
        }
        //Trim property

        private double m_trimInPointTime;
        public double TrimInPointTime
        {
            get { return m_trimInPointTime; }
            set { SetTrimInTime(value); }
        }
        private double m_trimOutPointTime;
        public double TrimOutPointTime
        {
            get { return m_trimOutPointTime; }
            set { SetTrimOutTime(value); }
        }
        public double TrimDuration
        {
            // Can be zero, but RefreshTrimProperty keeps it from being negative.
            get { return (m_trimOutPointTime - m_trimInPointTime); }
        }
        public bool CanApply
        {
            get
            {
                return (m_trimOutPointTime - m_trimInPointTime > 0);
            }
        }

        private string m_trimDurationText;
        public string TrimDurationText
        {
            get { return m_trimDurationText; }
        }

        private void RefreshTrimParameter()
        {
            // Trim points are stored relative to media start, so in 3 with start 2 becomes 5 here.
            m_parameter.TrimInPointTime = m_mediaStartTime + m_trimInPointTime;
            m_parameter.TrimOutPointTime = m_mediaStartTime + m_trimOutPointTime;
        }
        public void RefreshModelProperty()
        {
            _isPlaying = IsMediaPlayerRuning();
            OnPropertyChanged("IsPlaying");
        }
        public void RefreshDurationText()
        {
            DateTime t = new DateTime();
            double milliseconds = SecondsToMiliSeconds(m_mediaTotalTime);
            t = t.AddMilliseconds(milliseconds);
            // Formats as hours, minutes, seconds and hundredths, so 75.5 seconds reads
            // 00:01:15:50; hours wrap after 24.
            _durationText = t.ToString("HH:mm:ss:ff");
            OnPropertyChanged("DurationText");
        }

        private void RefreshCurPos(double dblPos)
        {            
            // Absolute position to fraction; with zero-length media the division gives NaN or
            // infinity.
            _curPos = (dblPos - m_mediaStartTime)/m_mediaTotalTime;
            OnPropertyChanged("CurPosition");
        }
        private void RefreshCurPosText()
        {
            DateTime t = new DateTime();
            double milliseconds = SecondsToMiliSeconds(_curPos*m_mediaTotalTime);
            t = t.AddMilliseconds(milliseconds);
            _curPositionText = t.ToString("HH:mm:ss:ff");         
            OnPropertyChanged("CurPositionText");
        }
        private bool IsMediaPlayerRuning()
        {
            uint state;
            m_pGraphManager.GetGraphState(out state);
            // A graph state of 1 is what this class treats as playing.
            return state == 1;
        }
        private void RefreshTrimProperty()
        {
            // While set, the trim setters return early, so bindings reacting to the notifications
            // below cannot feed values back in.
            _isRefeshing = true;
            if (!IsTrimDataValid())
                AdjustTrimDataValid();
            RefreshTrimDurationText();
            RefreshTrimParameter();
            RefreshTrimPoint();
            OnPropertyChanged("CanApply");
            OnPropertyChanged("TrimInPointTime");
            OnPropertyChanged("TrimOutPointTime");
            OnPropertyChanged("TrimDuration");
            _isRefeshing = false;
        }
        private void RefreshTrimPoint()
        {
            _trimInPos = PosTimeToPosPercent(m_trimInPointTime);
            _trimOutPos = PosTimeToPosPercent(m_trimOutPointTime);
            OnPropertyChanged("CurTrimInPosition");
            OnPropertyChanged("CurTrimOutPosition");
        }
        private void RefreshTrimRange()
        {
            // Slider span a trim can cover: 120-second media gives 30 / 120 = 0.25, 20-second
            // media gives 1.
            _trimRange = m_mediaTotalTime > MaxTrimDuration ? PosTimeToPosPercent(MaxTrimDuration) : PosTimeToPosPercent(m_mediaTotalTime);
            OnPropertyChanged("TrimRange");
        }
        private void RefreshTrimDurationText()
        {
            DateTime t = new DateTime();
            double milliseconds = SecondsToMiliSeconds(TrimDuration);
            t = t.AddMilliseconds(milliseconds);
            m_trimDurationText = t.ToString("HH:mm:ss:ff");       
            OnPropertyChanged("TrimDurationText");
        }

        private void AdjustTrimDataValid()
        {
            // A point outside the media resets the whole trim; otherwise a span over 30 seconds is
            // cut by moving the out point, and a negative span is collapsed onto the in point.
            if (!IsTimePosValid(m_trimInPointTime) || !IsTimePosValid(m_trimOutPointTime))
            { 
                InitTrimData();
                return;
            }
            if (m_trimOutPointTime - m_trimInPointTime > maxTrimDuration)
                m_trimOutPointTime = m_trimInPointTime + maxTrimDuration;
            if (m_trimOutPointTime - m_trimInPointTime < 0)
                m_trimOutPointTime = m_trimInPointTime;
        }
        private bool IsTrimDataValid()
        {
            if (!IsTimePosValid(m_trimInPointTime) || !IsTimePosValid(m_trimOutPointTime))
                return false;
            // Valid means both points inside the media and a span from 0 to 30 seconds inclusive.
            return  (m_trimOutPointTime - m_trimInPointTime <= maxTrimDuration && m_trimOutPointTime - m_trimInPointTime >= 0);
        }

        private bool IsTimePosValid(double time)
        {
            // Bounds are inclusive, so both 0 and the total length are allowed.
            return time >= 0 && time <= m_mediaTotalTime; 
        }
      
        private void OnGraphManagerStateChanged(uint dwGraphType, uint dwGraphState)
        {
            RefreshModelProperty();
        }
        private void OnGraphManagerCurPosChanged(uint dwGraphType, double dblPos)
        {
            RefreshCurPos(dblPos);
            RefreshCurPosText();
        }



        //This method will trimin and trimout with current position
        //Exception situation is (cur position +trimoutpoint - trimin) > position range so adjust the two value together 
        public void SetCurPosToTrimIn()
        {
            // Moves the in point to the playhead and keeps the span, shortening it at the media
            // end: total 60, span 20 and playhead 50 give in 50, out 60.
            double curPos = PospercentToPosTime(CurPosition);
            if (!IsTimePosValid(curPos))
                return;   
            double outOffset = m_trimOutPointTime - m_trimInPointTime;

            if (curPos + outOffset > m_mediaTotalTime)
                outOffset = m_mediaTotalTime - curPos;
            //This method can be failed if to and from values are adjust depend on values errors, so set a temp same value.
            m_trimInPointTime = m_mediaTotalTime;
            m_trimOutPointTime = m_mediaTotalTime;

            RefreshTrimProperty();
            // The second refresh validates and publishes the final pair.
            m_trimInPointTime = curPos;
            m_trimOutPointTime = curPos + outOffset;
            RefreshTrimProperty(); 
        }
        public void SetCurPosToTrimOut()
        {
            // Moves the out point to the playhead and keeps the span, shortening it at zero:
            // playhead 5 and span 20 give in 0, out 5.
            double curPos = PospercentToPosTime(CurPosition);
            if (!IsTimePosValid(curPos))
                return;
            double inOffset = m_trimOutPointTime - m_trimInPointTime;
            if (curPos - inOffset < 0)
                inOffset = curPos;
            m_trimOutPointTime = curPos;
            m_trimInPointTime = curPos - inOffset;
            RefreshTrimProperty();
        }

        //Slider has two type, one is drag handle if there is auto adjust case, the other is edit directly, can only adjust item directly.        
        public void SetTrimInTimeAutoAdjust(double time)
        {
            //When drag handler must stop media;
            Pause();
            // An out-of-range time falls back to the current in point.
            if (!IsTimePosValid(time))
                time = m_trimInPointTime;
            double intervalTime = m_trimOutPointTime - m_trimInPointTime;
            // Dragging past the out point moves the whole window, keeping its span but stopping at
            // the media end.
            if (time > m_trimOutPointTime)
            {
                double intervalTime1 = m_trimOutPointTime - m_trimInPointTime;
                m_trimInPointTime = time;
                m_trimOutPointTime = (m_trimInPointTime + intervalTime1) > m_mediaTotalTime ? m_mediaTotalTime : m_trimInPointTime + intervalTime1;
            }
            else if (m_trimOutPointTime - time > maxTrimDuration)
            {
                m_trimInPointTime = time;
                m_trimOutPointTime = time + intervalTime;
            }
            else
                m_trimInPointTime = time;
            RefreshTrimProperty();
        }
        public void SetTrimInTime(double time)
        {
            // Ignores calls made while a refresh is publishing values.
            if (_isRefeshing)
                return;
            Pause();
            if (!IsTimePosValid(time))
                time = m_trimInPointTime;
            double intervalTime = m_trimOutPointTime - m_trimInPointTime;
            // Past the out point the in point stops at it, leaving a zero span; a span over 30
            // pulls the out point in, so in 10, out 35, set to 3 gives in 3, out 33.
            if (time > m_trimOutPointTime)
            {
                m_trimInPointTime = m_trimOutPointTime;
            }  
            else if ( m_trimOutPointTime - time > maxTrimDuration)
            {
                m_trimInPointTime = time;
                m_trimOutPointTime = time +  maxTrimDuration;
            }
            else
                m_trimInPointTime = time;
            RefreshTrimProperty();
        }

        //Slider has two type, one is drag handle if there is auto adjust case, the other is edit directly, can only adjust item directly.        
        public void SetTrimOutTimeAutoAdjust(double time)
        {
            //When drag handler must stop media;
            Pause();
            // An out-of-range time falls back to the current out point.
            if (!IsTimePosValid(time))
                time = m_trimOutPointTime;
            double outIntervalTime = m_trimOutPointTime - m_trimInPointTime;
            // Dragging before the in point moves the whole window left, keeping its span with the
            // in point floored at 0.
            if (time < m_trimInPointTime)
            {                
                double intervalTime = m_trimOutPointTime - m_trimInPointTime; 
                m_trimOutPointTime = time;
                m_trimInPointTime = m_trimOutPointTime - intervalTime > 0 ? m_trimOutPointTime - intervalTime : 0;                
            }
            else if (time - m_trimInPointTime > maxTrimDuration)
            {
                m_trimOutPointTime = time;
                m_trimInPointTime = time - outIntervalTime;
            }
            else
                m_trimOutPointTime = time;
            RefreshTrimProperty();
        }
        public void SetTrimOutTime(double time)
        {
            if (_isRefeshing)
                return;
            Pause();

            if (!IsTimePosValid(time))
                time = m_trimOutPointTime;
            double intervalTime = m_trimOutPointTime - m_trimInPointTime;
            // Before the in point the out point stops at it; a span over 30 pulls the in point
            // along, so in 10, out 20, set to 50 gives in 20, out 50.
            if (time < m_trimInPointTime)
            {
                m_trimOutPointTime = m_trimInPointTime;
            }            
            else if (time - m_trimInPointTime > maxTrimDuration)
            {
                m_trimOutPointTime = time;
                m_trimInPointTime = time - maxTrimDuration;
            }   
            else
                m_trimOutPointTime = time;     
            RefreshTrimProperty();
        }      
        
        

        public void SetTrimInPosition(double posPercent)
        {
            if (_isRefeshing)
                return;
            // Converts the slider fraction to seconds from media start before applying it.
            double posTime = PospercentToPosTime(posPercent);
            SetTrimInTime(posTime);
        }
        public void SetTrimOutPosition(double posPercent)
        {
            if (_isRefeshing)
                return;
            double posTime = PospercentToPosTime(posPercent);
            SetTrimOutTime(posTime);
        }
        private double PospercentToPosTime(double posPercent)
        {
            // Fraction to seconds from media start: 0.25 of 80 seconds is 20.
            return posPercent * m_mediaTotalTime;
        }
        private double PosTimeToPosPercent(double posTime)
        {
            return posTime / m_mediaTotalTime;
        }
        /// <summary>
        /// Re-entrancy guard set only during RefreshTrimProperty.
        /// </summary>
        private bool _isRefeshing = false;
        
    }
}
