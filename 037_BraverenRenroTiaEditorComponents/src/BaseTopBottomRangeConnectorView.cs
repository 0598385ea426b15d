/*
 * Keeps at most one top pin and one bottom pin on a range connector view, and each is also
 * registered in the base pin set under its id. Registering a new top or bottom pin disconnects and
 * unregisters the pin it replaces. It then raises a change notice for TopPin or BottomPin.
 */
using System.Collections.Generic;

using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
  public abstract class BaseTopBottomRangeConnectorView<T> : BaseRangeConnectorView<T>
  {
    private KeyValuePair<string, IViewRangeConnectionPin<T>> _topPin;
    private KeyValuePair<string, IViewRangeConnectionPin<T>> _bottomPin;

    public override void Shutdown()
    {
      // Reset before the base clears the pin set, so TopPin and BottomPin read null afterwards.
      _topPin = default(KeyValuePair<string, IViewRangeConnectionPin<T>>);
      _bottomPin = default(KeyValuePair<string, IViewRangeConnectionPin<T>>);

      base.Shutdown();
    }

    public IViewRangeConnectionPin<T> TopPin { get { return _topPin.Value; } }
    public IViewRangeConnectionPin<T> BottomPin { get { return _bottomPin.Value; } }

    public void RegisterTopPin(string pinId, IViewRangeConnectionPin<T> pin)
    {
      // The default pair holds a null pin, so the first registration skips this block.
      // Unregistering the old id before adding also covers re-registering under the same id.
      if (_topPin.Value != null)
      {
        _topPin.Value.Disconnect();
        UnregisterPinInternal(_topPin.Key);
      }

      RegisterPinInternal(pinId, pin);

      _topPin = new KeyValuePair<string, IViewRangeConnectionPin<T>>(pinId, pin);

      OnPropertyChanged("TopPin");
    }

    public void RegisterBottomPin(string pinId, IViewRangeConnectionPin<T> pin)
    {
      if (_bottomPin.Value != null)
      {
        _bottomPin.Value.Disconnect();
        UnregisterPinInternal(_bottomPin.Key);
      }

      RegisterPinInternal(pinId, pin);

      _bottomPin = new KeyValuePair<string, IViewRangeConnectionPin<T>>(pinId, pin);

      OnPropertyChanged("BottomPin");
    }
  }
}
