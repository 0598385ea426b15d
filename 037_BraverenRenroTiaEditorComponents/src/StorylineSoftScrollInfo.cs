/*
 * Scrolls the storyline sideways by one clip width per line step instead of a fixed amount. The
 * panel that supplies the clip size is a dependency property, so it can be set through a binding.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal class StorylineSoftScrollInfo : SoftScrollInfo
    {
        public static readonly DependencyProperty StorylinePanelProperty;

        static StorylineSoftScrollInfo()
        {
            StorylinePanelProperty = DependencyProperty.Register("StorylinePanel", typeof(IStorylinePanel), typeof(StorylineSoftScrollInfo));
        }
        public IStorylinePanel StorylinePanel
        {

            get { return (IStorylinePanel)GetValue(StorylinePanelProperty); }
            set { SetValue(StorylinePanelProperty, value); }

        }

        /// <summary>
        /// With HorizontalOffset at 300 and a clip width of 120, the new offset is 180. When no
        /// panel is set, nothing happens.
        /// </summary>
        public override void LineLeft()
        {
            if(StorylinePanel != null)
            {
                double newOffset = HorizontalOffset - StorylinePanel.ClipSize.Width;
                this.SetHorizontalOffset(newOffset);
            }
        }

        public override void LineRight()
        {
            if(StorylinePanel != null)
            {
                double newOffset = HorizontalOffset + StorylinePanel.ClipSize.Width;
                this.SetHorizontalOffset(newOffset);
            }
        }
    }
}
