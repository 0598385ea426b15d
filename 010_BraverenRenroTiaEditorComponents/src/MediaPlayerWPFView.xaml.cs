/*
 * Hosts the slideshow output as a user control: it keeps a back-reference to the attached player
 * and exposes the transition view into which the player places each loaded image.
 */
using System.Windows;
using System.Windows.Controls;

using Braveren.RenroTia.Api;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaPlayer
{
    public partial class MediaPlayerWPFView : UserControl, IVideoOutput
    {
        private IMediaPlayer m_MediaPlayer;

        public MediaPlayerWPFView()
        {
            InitializeComponent();
        }

        public IMediaPlayer MediaPlayer
        {
            get { return m_MediaPlayer; }
            set { m_MediaPlayer = value; }
        }

        public TransitionView TransitionView { get { return m_TransitionView; } }
    }
}
