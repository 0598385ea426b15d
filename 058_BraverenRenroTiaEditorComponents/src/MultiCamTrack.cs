/*
 * A user control for one track row in a multi-camera view, made of a fixed-size head with a number
 * and an icon, and a body that accepts drag and drop. The body's drag events are passed on to the
 * three public delegate fields. An owner assigns handlers to those fields and calls SetAllowDrop
 * before any drop can arrive.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// MultiCamTrack.xaml 的交互逻辑
    /// </summary>
    public partial class MultiCamTrack : UserControl, INotifyPropertyChanged
    {
        public delegate void OnDragDelegate(object sender, DragEventArgs e);
        /// <summary>
        /// Unassigned fields stay null, and the handlers below then ignore the event.
        /// </summary>
        public OnDragDelegate OnDragEnterEvent = null;
        public OnDragDelegate OnDragLeaveEvent = null;
        public OnDragDelegate OnDropEvent = null;

        private string _TrackHeadTooltip = string.Empty;

        public MultiCamTrack()
        {
            InitializeComponent();
            // Makes the control its own binding source, so XAML bindings such as TrackHeadTooltip
            // read these properties.
            this.DataContext = this;
        }

        private void TrackBody_DragEnter(object sender, DragEventArgs e)
        {
            if (OnDragEnterEvent != null) OnDragEnterEvent(sender, e);
        }

        private void TrackBody_Drop(object sender, DragEventArgs e)
        {
            if (OnDropEvent != null) OnDropEvent(sender, e);
        }

        private void TrackBody_DragLeave(object sender, DragEventArgs e)
        {
            if (OnDragLeaveEvent != null) OnDragLeaveEvent(sender, e); 
        }

        /// <summary>
        /// Height is fixed at 70 and head width at 78, and only the body and panel take twidth, so
        /// Refresh(500) gives a 78 by 70 head beside a 500 by 70 body.
        /// </summary>
        public void Refresh(double twidth)
        {
            double tHeight = 70;
            double theadwidth = 78;

            TrackHead.Width = theadwidth;
            TrackHead.Height = tHeight;
            TrackBody.Width = twidth;
            TrackBody.Height = tHeight;
            MyPanel.Width = twidth;
            MyPanel.Height = tHeight;
        }

        public void SetAllowDrop(bool value)
        {
            TrackBody.AllowDrop = value;
        }

        public void SetTrackNum(string Num)
        {
            TrackNum.Text = Num;
        }

        public void SetTrackIcon(string res)
        {
            // A key that does not resolve to a StreamGeometry yields null, which leaves the icon
            // without geometry.
            MyPath.Data = Application.Current.Resources[res] as StreamGeometry;
        }


        public string TrackHeadTooltip
        {
            get { return _TrackHeadTooltip; }
            set
            {
                // Only a real change notifies bindings.
                if (_TrackHeadTooltip != value)
                {
                    _TrackHeadTooltip = value;
                    this.OnPropertyChanged("TrackHeadTooltip");
                }
            }
        }


        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
