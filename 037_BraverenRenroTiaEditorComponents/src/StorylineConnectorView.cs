/*
 * Storyline connector view that shows a StorylineConnectorViewControl tied to itself. It registers
 * a storyline pin as the top pin and a timeline pin as the bottom pin.
 */
using System.Windows;

using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
  public class StorylineConnectorView : BaseTopBottomRangeConnectorView<MTime>, IStorylineConnectorView
  {
    #region Members

    private FrameworkElement _userControl;

    #endregion

    #region Constructor

    public StorylineConnectorView()
    {
      _userControl = new StorylineConnectorViewControl();
      // Bindings in the control resolve against this view's properties.
      _userControl.DataContext = this;
    }

    #endregion

    #region IView

    public override FrameworkElement UIElement
    {
      get { return _userControl; }
    }

    #endregion

    #region IView

    public override string ViewName
    {
      get { return "StorylineConnectorView"; }
    }

    #endregion

    #region IStorylineConnectorView

    public void SetConnectionPins(
      IViewRangeConnectionPin<MTime> storylinePin,
      IViewRangeConnectionPin<MTime> timelinePin)
    {
      // These ids match the sender ids the storyline connector model sets, which is how a refresh
      // finds its managing pin.
      RegisterTopPin("Storyline", storylinePin);
      RegisterBottomPin("Timeline", timelinePin);
    }

    #endregion
  }
}
