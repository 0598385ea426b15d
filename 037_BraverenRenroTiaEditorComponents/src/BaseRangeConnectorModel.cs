/*
 * Holds the connected range of a connector model and raises property-change notices as that range
 * changes, so a view can follow it. Subclasses supply RefreshConnectionCore, which works out the
 * range and reports whether a connection exists. RefreshConnection wraps that call so IsConnected
 * drops to false before the new result is set. IsConnectionAllowed gates IsConnected: while it is
 * false, any attempt to set IsConnected to true is ignored.
 */
using System;

using Braveren.AppFramework.WPF;

using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
  public abstract class BaseRangeConnectorModel<T> : Model, IRangeConnectorModel<T>
  {
    #region Members

    private T _connectionStart;
    private T _connectionEnd;
    private string _connectionSenderId;
    private bool _isConnected;
    private bool _isConnectionAllowed;

    #endregion

    #region Interface

    /// <summary>
    /// Runs while IsConnected is false. Its return value becomes IsConnected, unless connection is
    /// not allowed at that moment.
    /// </summary>
    protected abstract bool RefreshConnectionCore();

    #endregion

    #region Properties

    public T ConnectionStart
    {
      get { return _connectionStart; }
      protected set
      {
        if (!_connectionStart.Equals(value))
        {
          _connectionStart = value;

          OnPropertyChanged("ConnectionStart");
        }
      }
    }

    public T ConnectionEnd
    {
      get { return _connectionEnd; }
      protected set
      {
        if (!_connectionEnd.Equals(value))
        {
          _connectionEnd = value;

          OnPropertyChanged("ConnectionEnd");
        }
      }
    }

    public string ConnectionSenderId
    {
      get { return _connectionSenderId; }
      set
      {
        if (_connectionSenderId != value)
        {
          _connectionSenderId = value;

          OnPropertyChanged("ConnectionSender");
        }
      }
    }

    protected bool IsConnectionAllowed
    {
      get
      {
        return _isConnectionAllowed;
      }

      set
      {
        if (_isConnectionAllowed != value)
        {
          _isConnectionAllowed = value;

          // A change in permission re-evaluates the connection with an empty sender id. Turning
          // permission off drops the connection, and turning it on can restore it.
          RefreshConnection("");
        }
      }
    }

    public bool IsConnected
    {
      get { return _isConnected; }

      set
      {
        // Only raising the flag is blocked; clearing it always goes through.
        if (value && !IsConnectionAllowed)
        {
          return;
        }

        if (_isConnected != value)
        {
          _isConnected = value;

          OnPropertyChanged("IsConnected");
        }
      }
    }

    #endregion

    #region Private

    protected void RefreshConnection(string connectionSenderId)
    {
      // Clearing first means a refresh from connected to connected still raises false and then
      // true, so listeners react to the new range. Range changes made by the core land while the
      // model is disconnected.
      IsConnected = false;

      bool isConnected = RefreshConnectionCore();

      // Set before IsConnected turns true, so listeners reacting to that change already see which
      // sender triggered it.
      ConnectionSenderId = connectionSenderId;

      IsConnected = isConnected;
    }

    #endregion
  }
}
