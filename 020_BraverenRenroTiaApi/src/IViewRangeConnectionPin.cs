namespace Braveren.RenroTia.Api
{
    using System;
    using System.Windows;


    /// <summary>
    /// IViewRangeConnectionPin<typeparamref name="T"/>
    /// 
    /// This interface must be implemented by all connection pins that should
    /// enable connecting and transition editing.
    /// 
    /// The current implementation connects one source pin with one destination pin and enables transition 
    /// editing in the range of interest of both.
    /// The range of interest is specified by a range of values.
    /// The interface is T-generic, and the generic type may be, for example, color or volume map pins.
    /// However, currently it is instantiated only for transition pins, defined in <see cref="PropertySetObserver" /> and <see cref="IPropertySetObserver" />.
    /// If you want to use the interface for other pins, you need to instantiate it with other concrete type.
    /// </summary>
    public interface IViewRangeConnectionPin<in T>
    {
        /// <summary>
        /// Set connection range between this pin and its destination or source pin.
        /// </summary>
        /// <param name="startValue">Start value of the range</param>
        /// <param name="endValue">End value of the range</param>
        void SetConnectionRange(T startValue, T endValue);

        /// <summary>
        /// Disconnects, i.e. clears the connection range and visual representation.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Gets a <see cref="Point"/> describing the location of the connection start point, or (0, 0) if not connected.
        /// </summary>
        Point ConnectionStart { get; }

        /// <summary>
        /// Gets a <see cref="Point"/> describing the location of the connection end point, or (0, 0) if not connected.
        /// </summary>
        Point ConnectionEnd { get; }

        /// <summary>
        /// Check it's ready connection between two ConnectionPins.
        /// If it is disconnected between two ConnectionPins because it is in edit mode,
        /// it will connect untile enter normal mode.  
        /// </summary>
        bool CheckSyncReady(Action syncReadyCallback);

        /// <summary>
        /// Sync value translated from UI to this pin.
        /// The pin with more power sets the other endpoint pin to _matchValue.
        /// </summary>
        /// <param name="value">UI translataed value (x or y for overlap, and alpha for color)</param>
        /// <param name="point">Current UI translataed mosue point</param>
        void SyncValue(T value, Point point);

        /// <summary>
        /// Translate value to UI point.
        /// Return null when the point is out of range.
        /// </summary>
        /// <param name="value">value to translate</param>
        /// <param name="bOutOfView">flag for judge if the point is out of range</param>
        Point TranslateValue(T value, out bool bOutOfView);
    }
}
