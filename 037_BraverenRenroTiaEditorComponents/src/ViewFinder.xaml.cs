/*
 * Draggable viewfinder over a panorama overview canvas that maps between a pan/tilt angle and a
 * marker position. The Angle setter and canvas resizes place the marker from the angle. Mouse
 * drags move the marker, wrap it at the edges and convert the position back into pan and tilt.
 * While the player plays, a pan timer samples the mouse and feeds angles to the player between
 * StartPan and EndPan; otherwise MouseMove updates the angle and the timer pushes it to the inlay.
 * Releasing the mouse updates key frames and, about half a second later, asks the player to update
 * the editor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Windows.Threading;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class ViewFinder : UserControl, INotifyPropertyChanged
    {
        public ViewFinder(PanoramaPlayer player, PanoramaInlay inlay)
        {
            InitializeComponent();
            _inlay = inlay;
            _player = player;
            // timer acts as a one-shot delay: it starts on mouse release and stops itself in
            // OnTimerTick, so UpdateEditor runs once about 0.5 s after a drag ends.
            timer = new DispatcherTimer();
            timer.Tick += OnTimerTick;
            timer.Interval = TimeSpan.FromSeconds(0.5);

        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Hover switches the stroke to red and leaving restores white; StrokeBrush raises
        /// PropertyChanged only when the brush object actually changes.
        /// </summary>
        private Brush _mouseOverBrush = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
        private Brush _origionBrush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        private Brush _strokeBrush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        public Brush StrokeBrush
        {
            get { return _strokeBrush; }
            set
            {
                if (_strokeBrush != value)
                {
                    _strokeBrush = value;
                    this.OnPropertyChanged("StrokeBrush");
                }
            }
        }

        private Point _countDownPos = new Point(0,0);
        public Point CountDownPos
        {
            get
            {
                return _countDownPos;
            }
            set
            {
                _countDownPos = value;
                this.OnPropertyChanged("CountDownPos");
            }
        }

        private Point _canvasPos = new Point(0,0);
        public Point CanvasPosition
        {
            get
            {
                return _canvasPos;
            }
            set
            {
                _canvasPos = value;
                this.OnPropertyChanged("CanvasPosition");
            }
        }

        #endregion

        /// <summary>
        /// Pan spans -180 to 180 across the canvas width and tilt -90 to 90 across its height, with
        /// higher tilt placed nearer the top.
        /// </summary>
        private double _minPan = -180;
        private double _maxPan = 180;
        private double _minTilt = -90;
        private double _maxTilt = 90;
        private double _minFov = 30;
        private double _maxFov = 165;

        /// <summary>
        /// Offset is subtracted when turning an angle into a position and added back when turning a
        /// position into an angle, so the two mappings stay inverse.
        /// </summary>
        static double Offset = 20;
        private PanoramaAngle _angle = new PanoramaAngle();
        public PanoramaAngle Angle
        {
            get
            {
                return _angle;
            }
            set
            {
                // Ignored during a drag so that outside angle updates do not move the marker away
                // from the mouse.
                if (_isDragging)
                {
                    return;
                }

                _angle = value;
                // On a 360 by 180 canvas, pan 0 gives X = 180/360*360 - 20 = 160, and tilt 45
                // gives Y = (-45+90)/180*180 - 20 = 25.
                double centerX = (_angle.Pan - _minPan) / (_maxPan - _minPan) * MainCanvas.ActualWidth - Offset;
                double centerY = (-_angle.Tilt - _minTilt) / (_maxTilt - _minTilt) * MainCanvas.ActualHeight - Offset;

                if (CanvasPosition.X != centerX || CanvasPosition.Y != centerY)
                {
                    CanvasPosition = new Point(centerX, centerY);
                }
            }
        }

        private PanoramaPlayer _player;
        private PanoramaInlay _inlay;
        private DispatcherTimer _panTimer;
        private DispatcherTimer timer;

        private void Canvas_MouseEnter(object sender, MouseEventArgs e)
        {
            StrokeBrush = _mouseOverBrush;
        }

        private void Canvas_MouseLeave(object sender, MouseEventArgs e)
        {
            StrokeBrush = _origionBrush;
        }

        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Ignored while seeking. Capture keeps mouse events coming to PositionCanvas while the
            // button is held, even outside the canvas.
            if (this._player.State == PanoramaStates.Seeking)
            {
                return;
            }

            PositionCanvas.CaptureMouse();

            _position = e.GetPosition(MainCanvas);
            _isDragging = true;

            int tick = 0;
            if (this._player.State == PanoramaStates.Playing)
            {
                this._player.StartPan();
                // When playing, the pan timer ticks once per frame plus 1 ms: 25 fps gives
                // (int)(1/25*1000)+1 = 41 ms. Otherwise it ticks every 51 ms.
                tick = (int)(1.0 / this._player.FrameRate * 1000) + 1;
            }
            else
            {
                tick = 51;
            }
            this._panTimer = new DispatcherTimer();
            this._panTimer.Interval = new TimeSpan(0, 0, 0, 0, tick);
            this._panTimer.Tick += this.PanTimer_Tick;
            this._panTimer.Start();
        }
        
        private void PanTimer_Tick(object sender, EventArgs e)
        {
            if (!_isDragging)
            {
                return;
            }

            // MouseMove returns early while playing, so this tick reads the mouse itself, moves by
            // the delta since the last sample and sends the resulting angle to AddPan.
            if (this._player.State == PanoramaStates.Playing)
            {
                Point pos = Mouse.GetPosition(this.MainCanvas);
                double NewX = this.CanvasPosition.X + pos.X - this._position.X;
                double NewY = this.CanvasPosition.Y + pos.Y - this._position.Y;
                // Horizontally, passing either edge (shifted by Offset) moves X by one canvas
                // width. Vertically, the band reaches half a height above and below the canvas,
                // and leaving it moves Y by two heights.
                if (NewX < -ViewFinder.Offset)
                {
                    NewX += this.MainCanvas.ActualWidth;
                }
                else if (NewX > this.MainCanvas.ActualWidth - ViewFinder.Offset)
                {
                    NewX -= this.MainCanvas.ActualWidth;
                }
                if (NewY < -(ViewFinder.Offset + this.MainCanvas.ActualHeight / 2))
                {
                    NewY += this.MainCanvas.ActualHeight * 2;
                }
                else if (NewY > this.MainCanvas.ActualHeight / 2 * 3 - ViewFinder.Offset)
                {
                    NewY -= this.MainCanvas.ActualHeight * 2;
                }
                if (this.CanvasPosition.X != NewX || this.CanvasPosition.Y != NewY)
                {
                    this.CanvasPosition = new Point(NewX, NewY);
                    
                    // Inverse of the Angle setter: X 160 on a 360-wide canvas gives pan
                    // 360*(160+20)/360 - 180 = 0, and Y 25 on a 180-high canvas gives tilt 180*(1
                    // - 45/180) - 90 = 45.
                    this._angle.Pan = (this._maxPan - this._minPan) * (NewX + ViewFinder.Offset) / this.MainCanvas.ActualWidth + this._minPan;
                    this._angle.Tilt = (this._maxTilt - this._minTilt) * (1.0 - (NewY + ViewFinder.Offset) / this.MainCanvas.ActualHeight) + this._minTilt;
                    this._player.AddPan(this._angle.Pan, this._angle.Tilt);
                }
                this._position = pos;
                return;
            }

            // When not playing, the angle last set by MouseMove is applied to the inlay and, if
            // present, to its child.
            this._inlay.UpdateView(this._angle);
            
            if (this._inlay.Child != null)
            {
                this._inlay.Child.SetView(this._angle);
            }
        }
        
        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_isDragging)
            {
                return;
            }

            // Stops the pan timer before EndPan so no AddPan follows it. UpdateKeyFrames runs in
            // every state, then capture is released and the delayed editor update is scheduled.
            _panTimer.Stop();

            if (this._player.State == PanoramaStates.Playing)
            {
                this._player.EndPan();
            }
            this._player.UpdateKeyFrames(false, true);

            PositionCanvas.ReleaseMouseCapture();
            _isDragging = false;
            this.timer.Start();
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // Expects DataContext to be a PanoramaPreviewModel; stopping the timer here makes each
            // start fire only once.
            PanoramaPreviewModel model = this.DataContext as PanoramaPreviewModel;
            model.Player.UpdateEditor();
            this.timer.Stop();
 
        }

        private bool _isDragging;
        private Point _position;

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Handles only drags that are not playing and not closed; drags during playback go
            // through PanTimer_Tick instead.
            if (!_isDragging || _player.State == PanoramaStates.Playing || _player.State == PanoramaStates.Closed || _inlay == null)
            {
                return;
            }

            Point pos = e.GetPosition(MainCanvas);

            double NewX = CanvasPosition.X + pos.X - _position.X; 
            double NewY = CanvasPosition.Y + pos.Y - _position.Y;

            // Uses the same wrapping rules as PanTimer_Tick.
            if (NewX < -Offset)
            {
                NewX += MainCanvas.ActualWidth;
            }
            else if (NewX > MainCanvas.ActualWidth - Offset)
            {
                NewX -= MainCanvas.ActualWidth;
            }

            if (NewY < -(Offset + MainCanvas.ActualHeight / 2))
            {
                NewY += MainCanvas.ActualHeight * 2;
            }
            else if (NewY > MainCanvas.ActualHeight / 2 * 3 - Offset)
            {
                NewY -= MainCanvas.ActualHeight * 2;
            }

            if (CanvasPosition.X != NewX || CanvasPosition.Y != NewY)
            {
                CanvasPosition = new Point(NewX, NewY);

                _angle.Pan = (_maxPan - _minPan) * (NewX + Offset) / MainCanvas.ActualWidth + _minPan;
                _angle.Tilt = (_maxTilt - _minTilt) * (1.0 - (NewY + Offset) / MainCanvas.ActualHeight) + _minTilt;
            }

            // Stores the sample so the next move uses the delta since this one.
            _position = pos;
        }

        private void MainCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Re-places the marker from the stored angle so it keeps the same pan and tilt when
            // the canvas is resized.
            double centerX = (_angle.Pan - _minPan) / (_maxPan - _minPan) * MainCanvas.ActualWidth - Offset;
            double centerY = (-_angle.Tilt - _minTilt) / (_maxTilt - _minTilt) * MainCanvas.ActualHeight - Offset;

            if (CanvasPosition.X != centerX || CanvasPosition.Y != centerY)
            {
                CanvasPosition = new Point(centerX, centerY);
            }

            if (CountDownPos.X != centerX || CountDownPos.Y != centerY)
            {
                // The countdown is placed 25 units above the marker position.
                CountDownPos = new Point(centerX, centerY - 25);
            }
        }

        public void CountDownStart()
        {
            // Starts the embedded countdown in its five-to-zero mode.
            this.Countdown.CountdownStart(CountdownControl.CountdownView.FivetoZero);
        }
	}
}
