/*
 * Fans a model's connected range out to a set of pins registered by string id. When the model
 * reports a change, RefreshConnection pushes the range to every pin. It then picks a managing pin:
 * the one whose id matches the model's sender id, or else the pin still waiting to sync. That pin
 * translates the range into a point, and the point is synced to all pins. A pin that is not ready
 * is handed a callback and stays pending until SyncPins runs.
 */
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;

using Braveren.AppFramework.WPF;

using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
  public abstract class BaseRangeConnectorView<T> : View
  {
    #region Members

    private readonly Dictionary<string, IViewRangeConnectionPin<T>> _registeredPins;
    private IViewRangeConnectionPin<T> _pendingSyncPin;

    #endregion

    #region Constructors

    protected BaseRangeConnectorView()
    {
      _registeredPins = new Dictionary<string, IViewRangeConnectionPin<T>>();
    }

    #endregion

    #region View methods

    public override void Shutdown()
    {
      // Pins are disconnected before the dictionary is cleared, because afterwards they can no
      // longer be reached.
      Disconnect();

      _registeredPins.Clear();
      _pendingSyncPin = null;

      base.Shutdown();
    }

    #endregion

    #region Interface

    protected IRangeConnectorModel<T>
      ConnectorModel
    {
      // Null when the model does not implement IRangeConnectorModel<T>.
      get { return Model as IRangeConnectorModel<T>; }
    }

    protected void RegisterPinInternal(string pinId, IViewRangeConnectionPin<T> pin)
    {
      // A second registration under the same id replaces the earlier pin instead of throwing.
      if (_registeredPins.ContainsKey(pinId))
      {
        _registeredPins[pinId] = pin;
        return;
      }

      _registeredPins.Add(pinId, pin);
    }

    protected void UnregisterPinInternal(string pinId)
    {
      _registeredPins.Remove(pinId);
    }

    protected IViewRangeConnectionPin<T> FindPin(string pinId)
    {
      if (_registeredPins.ContainsKey(pinId))
      {
        return _registeredPins[pinId];
      }

      return null;
    }

    protected void SetConnectionRange(T connectionStart, T connectionEnd)
    {
      foreach (var kvp in _registeredPins)
      {
        kvp.Value.SetConnectionRange(connectionStart, connectionEnd);
      }
    }

    protected void SyncValue(T value, Point point)
    {
      foreach (var kvp in _registeredPins)
      {
        kvp.Value.SyncValue(value, point);
      }
    }

    protected void Disconnect()
    {
      foreach (var kvp in _registeredPins)
      {
        kvp.Value.Disconnect();
      }
    }

    #endregion

    #region Private

    private void SyncPins(IViewRangeConnectionPin<T> managingPin)
    {
      bool exact;
      T value;
      Point point;

      // The start is translated first, and the code moves on to the end only when the start
      // translates exactly. So the start is synced if it could not be placed exactly, and the end
      // otherwise. Example: if the start is exact and the end is not, the end is synced with its
      // inexact point.
      value = ConnectorModel.ConnectionStart;
      point = managingPin.TranslateValue(value, out exact);

      if (exact)
      {
        value = ConnectorModel.ConnectionEnd;
        point = managingPin.TranslateValue(value, out exact);
      }

      SyncValue(value, point);

      // Clearing this marks the sync as done, so later refreshes without a known sender no longer
      // fall back to this pin.
      _pendingSyncPin = null;
    }

    protected void RefreshConnection()
    {
      bool isConnected = ConnectorModel.IsConnected;

      if (isConnected)
      {
        // Every pin gets the range, even when no managing pin is found below.
        SetConnectionRange(ConnectorModel.ConnectionStart, ConnectorModel.ConnectionEnd);

        IViewRangeConnectionPin<T> managingPin = null;

        // Sender ids set by the model, such as "Timeline" or "Storyline", match pin ids. An id
        // with no registered pin falls back to the pending pin.
        bool senderRegistered = _registeredPins.ContainsKey(ConnectorModel.ConnectionSenderId);
        if (senderRegistered)
        {
          managingPin = FindPin(ConnectorModel.ConnectionSenderId);
        }
        
        if (managingPin == null)
        {
          if (_pendingSyncPin != null)
          {
            managingPin = _pendingSyncPin;
          }
        }

        if (managingPin != null)
        {
          // Kept until SyncPins completes, so a deferred sync survives refreshes that carry no
          // sender.
          _pendingSyncPin = managingPin;

          // The pin receives SyncPins as a callback, and when it reports ready the sync also runs
          // right away here.
          if (managingPin.CheckSyncReady(() =>
            {
              SyncPins(managingPin);
            }))
          {
            SyncPins(managingPin);
          }
        }
      }
    }

    #endregion

    #region View overrides

    public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      base.OnModelPropertyChanged(sender, e);

      // Start or end changes only take effect while connected. An IsConnected change switches
      // between a full refresh and disconnecting every pin.
      switch (e.PropertyName)
      {
        case "ConnectionStart":
        case "ConnectionEnd":
          RefreshConnection();
          break;

        case "IsConnected":
          if (ConnectorModel.IsConnected)
          {
            RefreshConnection();
          }
          else
          {
            Disconnect();
          }

          break;
      }
    }

    #endregion
  }
}
